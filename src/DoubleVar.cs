/*
 * Number variable: reads go through CheckDefined, and writes, whether direct or through Assign,
 * store the value and call Changed(true).
 */
namespace Flow
{
	public class DoubleVar : Variable, DoubleExpr
	{
		private double val;

		public DoubleVar(string name) : base(name) {
		}

		public double DoubleVal {
			get {
				CheckDefined();
				return val;
			}
			set {
				val=value;
				Changed(true);
			}
		}

		protected override Expression Literal() {
			return new DoubleLit(val);
		}

		protected override void Assign(Expression expr) {
			DoubleExpr e=expr as DoubleExpr;
			// Any non-number expression is refused, and val keeps its old value.
			if (e==null) throw new TypeMismatchException("a number");
			DoubleVal=e.DoubleVal;
		}
	}
}
