namespace Flow
{
	/// <summary>
	/// A BoolExpr encapsulates a boolean value.
	/// </summary>
	public interface BoolExpr : Expression
	{
		/// <summary>
		/// Implementers provide the boolean result of evaluating the expression.
		/// </summary>
		bool BoolVal {get;}

	}
} // End of namespace Flow
