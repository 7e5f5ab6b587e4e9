namespace Flow
{
	/// <summary>
	/// OpType enumerates the types of operators.  They are used in
	/// the oplist and the opstack.
	/// </summary>
	/// 
	public enum OpType {
		/// <summary>
		/// The order of these values is shared by the oplist and the opstack.
		/// </summary>
		unknown, lparen, rparen, delim, 
		neg, pos,
		plus, minus, times, divide, mod,
		eq, ne, lt, gt, le, ge,
		and, or, not };

} // End of namespace Flow
