/*
 * Negates a number operand each time its value is read.
 */
namespace Flow
{
	/// <summary>
	/// Unary minus.
	/// </summary>
	public class DoubleNeg : DoubleExpr
	{
		private DoubleExpr expr;

		public DoubleNeg(DoubleExpr expr) {
			this.expr=expr;
		}

		public double DoubleVal { get { return -expr.DoubleVal; } }

		public bool Contains(Variable var) {
			return expr.Contains(var);
		}

		public override string ToString() {
			// Wrap with int.MaxValue parenthesizes a binary operand, giving -(a + b) rather than
			// -a + b, which would mean something else.
			return "-"+BinaryExpr.Wrap(expr, int.MaxValue);
		}
	}
}
