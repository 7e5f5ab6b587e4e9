using System;

namespace Flow
{
	/// <summary>
	/// Thrown when a value of the wrong type is given to a variable.
	/// </summary>
	public class TypeMismatchException : ApplicationException
	{
		/// <param name="expected">The type wanted, such as "a number"</param>
		public TypeMismatchException(string expected) : base("Type mismatch: "+expected+" is expected") {
		}
	}
}
