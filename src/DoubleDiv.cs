namespace Flow
{
	/// <summary>
	/// Quotient; dividing by zero gives Infinity or NaN, for example 0/0, rather than an exception.
	/// </summary>
	public class DoubleDiv : BinaryExpr, DoubleExpr
	{
		public DoubleDiv(DoubleExpr left, DoubleExpr right) : base(left, OpType.divide, right) {
		}

		public double DoubleVal {
			get { return ((DoubleExpr)left).DoubleVal/((DoubleExpr)right).DoubleVal; }
		}
	}
}
