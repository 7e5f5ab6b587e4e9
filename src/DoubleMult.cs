namespace Flow
{
	/// <summary>
	/// Product of two number operands, recomputed from their current values on each read.
	/// </summary>
	public class DoubleMult : BinaryExpr, DoubleExpr
	{
		public DoubleMult(DoubleExpr left, DoubleExpr right) : base(left, OpType.times, right) {
		}

		public double DoubleVal {
			get { return ((DoubleExpr)left).DoubleVal*((DoubleExpr)right).DoubleVal; }
		}
	}
}
