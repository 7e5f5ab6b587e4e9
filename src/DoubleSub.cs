namespace Flow
{
	/// <summary>
	/// Left minus right; BinaryExpr.ToString writes a nested right subtraction as a - (b - c).
	/// </summary>
	public class DoubleSub : BinaryExpr, DoubleExpr
	{
		public DoubleSub(DoubleExpr left, DoubleExpr right) : base(left, OpType.minus, right) {
		}

		public double DoubleVal {
			get { return ((DoubleExpr)left).DoubleVal-((DoubleExpr)right).DoubleVal; }
		}
	}
}
