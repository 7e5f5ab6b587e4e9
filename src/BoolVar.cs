/*
 * Boolean variable whose reads go through CheckDefined and whose writes, directly or through
 * Assign, call Changed(true).
 */
namespace Flow
{
	public class BoolVar : Variable, BoolExpr
	{
		private bool val;

		public BoolVar(string name) : base(name) {
		}

		public bool BoolVal {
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
			return new BoolLit(val);
		}

		protected override void Assign(Expression expr) {
			BoolExpr e=expr as BoolExpr;
			// A non-boolean value is refused before val is touched.
			if (e==null) throw new TypeMismatchException("a boolean");
			BoolVal=e.BoolVal;
		}
	}
}
