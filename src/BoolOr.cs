/*
 * Logical or; when the left operand is true, the right is never evaluated.
 */
namespace Flow
{
	public class BoolOr : BinaryExpr, BoolExpr
	{
		public BoolOr(BoolExpr left, BoolExpr right) : base(left, OpType.or, right) {
		}

		public bool BoolVal {
			get { return ((BoolExpr)left).BoolVal||((BoolExpr)right).BoolVal; }
		}
	}
}
