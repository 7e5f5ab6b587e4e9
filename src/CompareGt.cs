namespace Flow
{
	/// <summary>
	/// True when Compare finds the left operand strictly above the right.
	/// </summary>
	public class CompareGt : Comparison
	{
		public CompareGt(Expression left, Expression right) : base(left, OpType.gt, right) {
		}

		public override bool BoolVal { get { return Compare()>0; } }
	}
}
