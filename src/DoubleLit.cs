using System.Globalization;

namespace Flow
{
	/// <summary>
	/// A number constant.
	/// </summary>
	public class DoubleLit : DoubleExpr
	{
		private double val;
		public double DoubleVal { get { return val; } }

		public DoubleLit(double val) {
			this.val=val;
		}

		public bool Contains(Variable var) {
			return false;
		}

		/// <summary>
		/// Round-trip form with a '.' decimal point, as the parser reads numbers, e.g. 0.5 or 1E+20.
		/// </summary>
		public override string ToString() {
			return val.ToString("R", CultureInfo.InvariantCulture);
		}
	}
}
