using System;

namespace Flow
{
	/// <summary>
	/// Thrown when the value of an undefined variable is read.
	/// </summary>
	public class UndefinedVarException : ApplicationException
	{
		private Variable var;
		public Variable Variable { get { return var; } }

		public UndefinedVarException(Variable var) : base("Variable "+var.Name+" is undefined") {
			this.var=var;
		}
	}
}
