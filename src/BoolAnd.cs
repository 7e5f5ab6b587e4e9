/*
 * Logical and; when the left operand is false, the right one is never evaluated.
 */
namespace Flow
{
	public class BoolAnd : BinaryExpr, BoolExpr
	{
		public BoolAnd(BoolExpr left, BoolExpr right) : base(left, OpType.and, right) {
		}

		public bool BoolVal {
			get { return ((BoolExpr)left).BoolVal&&((BoolExpr)right).BoolVal; }
		}
	}
}
