namespace Flow
{
	/// <summary>
	/// Joins the values of two operands as text; the operands may be of any type.
	/// </summary>
	public class StringConcat : BinaryExpr, StringExpr
	{
		public StringConcat(Expression left, Expression right) : base(left, OpType.plus, right) {
		}

		public string StringVal { get { return Text(left)+Text(right); } }

		/// <summary>
		/// The value of e as plain text: a number by its ToString, a bool as True or False, a
		/// string as it is.
		/// </summary>
		public static string Text(Expression e) {
			if (e is DoubleExpr) return ((DoubleExpr)e).DoubleVal.ToString();
			if (e is BoolExpr) return ((BoolExpr)e).BoolVal.ToString();
			return ((StringExpr)e).StringVal;
		}
	}
}
