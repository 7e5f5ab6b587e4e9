namespace Flow
{
	/// <summary>
	/// A string constant.
	/// </summary>
	public class StringLit : StringExpr
	{
		private string val;
		public string StringVal { get { return val; } }

		public StringLit(string val) {
			this.val=val;
		}

		public bool Contains(Variable var) {
			return false;
		}

		/// <summary>
		/// The value in double quotes, with '"' and '\' escaped by a backslash.
		/// </summary>
		public override string ToString() {
			return "\""+val.Replace("\\", "\\\\").Replace("\"", "\\\"")+"\"";
		}
	}
}
