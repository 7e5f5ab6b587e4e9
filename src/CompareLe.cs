namespace Flow
{
	/// <summary>
	/// True when Compare finds the left operand at most the right.
	/// </summary>
	public class CompareLe : Comparison
	{
		public CompareLe(Expression left, Expression right) : base(left, OpType.le, right) {
		}

		public override bool BoolVal { get { return Compare()<=0; } }
	}
}
