namespace Flow
{
	/// <summary>
	/// This interface defines Expressions.  An expression can tell
	/// whether it contains a given variable ("Contains").
	/// </summary>
	public interface Expression
		{
		/// <summary>
		/// True if the given variable occurs anywhere in this expression.
		/// </summary>
		bool Contains (Variable var);
		}
}
