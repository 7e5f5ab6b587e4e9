using System;

namespace Flow
{
	/// <summary>
	/// Base of the comparisons. Both operands have one type: numbers, strings (compared
	/// ordinally) or, for = and != only, booleans.
	/// </summary>
	public abstract class Comparison : BinaryExpr, BoolExpr
	{
		protected Comparison(Expression left, OpType type, Expression right) : base(left, type, right) {
		}

		public abstract bool BoolVal { get; }

		/// <summary>
		/// Negative, zero or positive as the left operand is below, equal to or above the right.
		/// </summary>
		protected int Compare() {
			if (left is DoubleExpr) return ((DoubleExpr)left).DoubleVal.CompareTo(((DoubleExpr)right).DoubleVal);
			if (left is StringExpr) return String.CompareOrdinal(((StringExpr)left).StringVal, ((StringExpr)right).StringVal);
			return ((BoolExpr)left).BoolVal.CompareTo(((BoolExpr)right).BoolVal);
		}
	}
}
