namespace Flow
{
	/// <summary>
	/// Sets a variable to the value of an expression of its type.
	/// </summary>
	public class Assignment : Statement
	{
		private Variable lvalue;
		private Expression rvalue;
		public Variable LValue { get { return lvalue; } }
		public Expression RValue { get { return rvalue; } }

		public Assignment(Variable lvalue, Expression rvalue) {
			this.lvalue=lvalue;
			this.rvalue=rvalue;
		}

		public bool Contains(Variable var) {
			return lvalue==var || rvalue.Contains(var);
		}

		/// <summary>
		/// For example "x = 2 * y".
		/// </summary>
		public override string ToString() {
			return lvalue+" = "+rvalue;
		}
	}
}
