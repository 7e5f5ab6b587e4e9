namespace Flow
{
	/// <summary>
	/// Writes a prompt, then reads a value into a variable.
	/// </summary>
	public class Input : Statement
	{
		private ExpressionList prompt;
		private Variable var;
		public ExpressionList Prompt { get { return prompt; } }
		public Variable Variable { get { return var; } }

		public Input(ExpressionList prompt, Variable var) {
			this.prompt=prompt;
			this.var=var;
		}

		public bool Contains(Variable var) {
			return this.var==var || prompt.Contains(var);
		}

		/// <summary>
		/// For example "Input x: "Enter x"".
		/// </summary>
		public override string ToString() {
			return "Input "+var+": "+prompt;
		}
	}
}
