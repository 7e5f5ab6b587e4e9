/*
 * Sum of two number operands, evaluated left then right on every read.
 */
namespace Flow
{
	public class DoubleAdd : BinaryExpr, DoubleExpr
	{
		public DoubleAdd(DoubleExpr left, DoubleExpr right) : base(left, OpType.plus, right) {
		}

		public double DoubleVal {
			get { return ((DoubleExpr)left).DoubleVal+((DoubleExpr)right).DoubleVal; }
		}
	}
}
