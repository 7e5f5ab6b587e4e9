namespace Flow
{
	/// <summary>
	/// True when Compare finds any difference between the two operands.
	/// </summary>
	public class CompareNe : Comparison
	{
		public CompareNe(Expression left, Expression right) : base(left, OpType.ne, right) {
		}

		public override bool BoolVal { get { return Compare()!=0; } }
	}
}
