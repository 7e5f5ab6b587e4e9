using System;

namespace Flow
{
	/// <summary>
	/// A Double expression encapsulates a double value.
	/// </summary>
	public interface DoubleExpr : Expression
	{
		/// <summary>
		/// Implementers provide the double result of evaluating the expression.
		/// </summary>
		double DoubleVal {get;}
	}
} // End of namespace Flow
