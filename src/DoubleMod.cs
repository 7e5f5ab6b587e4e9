namespace Flow
{
	/// <summary>
	/// C# remainder, whose sign follows the left operand, so -7 mod 3 is -1.
	/// </summary>
	public class DoubleMod : BinaryExpr, DoubleExpr
	{
		public DoubleMod(DoubleExpr left, DoubleExpr right) : base(left, OpType.mod, right) {
		}

		public double DoubleVal {
			get { return ((DoubleExpr)left).DoubleVal%((DoubleExpr)right).DoubleVal; }
		}
	}
}
