namespace Flow
{
	/// <summary>
	/// True when Compare finds the left operand at least the right.
	/// </summary>
	public class CompareGe : Comparison
	{
		public CompareGe(Expression left, Expression right) : base(left, OpType.ge, right) {
		}

		public override bool BoolVal { get { return Compare()>=0; } }
	}
}
