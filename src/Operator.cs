namespace Flow
{
	/// <summary>
	/// An operator of the expression language, with its precedence and source symbol.
	/// </summary>
	public class Operator
	{
		// Both tables follow the order of OpType.
		private static readonly string[] symbols={"", "(", ")", ",", "-", "+",
			"+", "-", "*", "/", "%", "=", "!=", "<", ">", "<=", ">=", "and", "or", "not"};
		/// <summary>
		/// Higher binds tighter: or 1, and 2, comparisons 3, plus and minus 4, times, divide and
		/// mod 5; the others are not folded as binary operators and get 0.
		/// </summary>
		private static readonly int[] precedences={0, 0, 0, 0, 0, 0,
			4, 4, 5, 5, 5, 3, 3, 3, 3, 3, 3, 2, 1, 0};

		private OpType type;
		public OpType OpType { get { return type; } }
		public int Precedence { get { return precedences[(int)type]; } }

		public Operator(OpType type) {
			this.type=type;
		}

		/// <summary>
		/// The operator as written in source text, such as "&lt;=" or "and".
		/// </summary>
		public override string ToString() {
			return symbols[(int)type];
		}
	}
}
