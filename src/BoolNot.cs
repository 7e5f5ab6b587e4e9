/*
 * Inverts the value of a boolean operand each time it is read.
 */
namespace Flow
{
	/// <summary>
	/// Logical not.
	/// </summary>
	public class BoolNot : BoolExpr
	{
		private BoolExpr expr;

		public BoolNot(BoolExpr expr) {
			this.expr=expr;
		}

		public bool BoolVal { get { return !expr.BoolVal; } }

		public bool Contains(Variable var) {
			return expr.Contains(var);
		}

		public override string ToString() {
			// Wrap with int.MaxValue puts a binary operand in parentheses, so a or b is written
			// not (a or b).
			return "not "+BinaryExpr.Wrap(expr, int.MaxValue);
		}
	}
}
