/*
 * Holds a fixed boolean that refers to no variable, and BoolVar.Literal builds one from a
 * variable's current value.
 */
namespace Flow
{
	/// <summary>
	/// A boolean constant.
	/// </summary>
	public class BoolLit : BoolExpr
	{
		private bool val;
		public bool BoolVal { get { return val; } }

		public BoolLit(bool val) {
			this.val=val;
		}

		public bool Contains(Variable var) {
			return false;
		}

		public override string ToString() {
			return val ? "true" : "false";
		}
	}
}
