namespace Flow
{
	/// <summary>
	/// A StringExpr encapsulates a string expression.
	/// </summary>
	public interface StringExpr : Expression
	{
		/// <summary>
		/// Implementers provide the string result of evaluating the expression.
		/// </summary>
		string StringVal {get;}
	}
}
