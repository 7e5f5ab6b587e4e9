namespace Flow
{
	/// <summary>
	/// Base of the expressions with two operands: holds the operands and the operator, and writes
	/// the source text.
	/// </summary>
	public abstract class BinaryExpr : Expression
	{
		protected Expression left, right;
		protected Operator op;

		protected BinaryExpr(Expression left, OpType type, Expression right) {
			this.left=left;
			this.op=new Operator(type);
			this.right=right;
		}

		public bool Contains(Variable var) {
			return left.Contains(var) || right.Contains(var);
		}

		/// <summary>
		/// "left op right". A left operand of lower precedence and a right operand of lower or
		/// equal precedence are parenthesized, since the parser groups left to right.
		/// </summary>
		public override string ToString() {
			return Wrap(left, op.Precedence)+" "+op+" "+Wrap(right, op.Precedence+1);
		}

		/// <summary>
		/// The text of e, in parentheses if it is a binary expression of precedence below prec.
		/// </summary>
		public static string Wrap(Expression e, int prec) {
			BinaryExpr b=e as BinaryExpr;
			if (b!=null && b.op.Precedence<prec) return "("+e+")";
			return e.ToString();
		}
	}
}
