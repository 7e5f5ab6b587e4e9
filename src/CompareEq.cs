/*
 * True when Compare finds the operands equal; two NaN numbers count as equal.
 */
namespace Flow
{
	public class CompareEq : Comparison
	{
		public CompareEq(Expression left, Expression right) : base(left, OpType.eq, right) {
		}

		public override bool BoolVal { get { return Compare()==0; } }
	}
}
