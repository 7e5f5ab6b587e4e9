/*
 * A string variable: reading StringVal throws while it is undefined, setting it marks it defined
 * and raises ValueChanged, and assigning any non-string expression throws TypeMismatchException.
 */
namespace Flow
{
	public class StringVar : Variable, StringExpr
	{
		private string val;

		public StringVar(string name) : base(name) {
		}

		public string StringVal {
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
			return new StringLit(val);
		}

		protected override void Assign(Expression expr) {
			StringExpr e=expr as StringExpr;
			if (e==null) throw new TypeMismatchException("a string");
			StringVal=e.StringVal;
		}
	}
}
