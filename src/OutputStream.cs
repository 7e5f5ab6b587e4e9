namespace Flow
{
	/// <summary>
	/// An output stream is iostream generalization.
	/// It supports the << output operators.
	/// </summary>
	public interface OutputStream 
	{
		/// <summary>
		/// When endl is true, the output is followed by a line end.
		/// </summary>
		void Output (Expression expr, bool endl);
		void Output (ExpressionList exprlist, bool endl);
	}
}
