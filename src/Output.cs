namespace Flow
{
	/// <summary>
	/// Writes a list of values to the output, with a line end after them when Endl is true.
	/// </summary>
	public class Output : Statement
	{
		private ExpressionList values;
		private bool endl;
		public ExpressionList Values { get { return values; } }
		public bool Endl { get { return endl; } }

		public Output(ExpressionList values, bool endl) {
			this.values=values;
			this.endl=endl;
		}

		public bool Contains(Variable var) {
			return values.Contains(var);
		}

		/// <summary>
		/// For example "Output: a, "b"", or "Output line: a, "b"" when Endl is true.
		/// </summary>
		public override string ToString() {
			return (endl ? "Output line: " : "Output: ")+values;
		}
	}
}
