namespace Flow
{
	/// <summary>
	/// A statement held by a command box. Its ToString is the text the box shows.
	/// </summary>
	public interface Statement
	{
		/// <summary>
		/// True if the given variable occurs anywhere in this statement.
		/// </summary>
		bool Contains(Variable var);
	}
}
