using System;
using System.Collections;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Matches tokens to create expression tree.
	/// </summary>
	public class Parser
	{
		private Environment env;	// For looking up variables
		private string source;		// Source string
		private int pos;			// Current location in source
		private Token curtok;		// Lookahead token

		/// <summary>
		/// Creates a parser to parse the specified source string.
		/// </summary>
		/// <param name="s">The string to parse</param>
		/// <param name="e">The environment to use for variable lookup</param>
		public Parser(string s, Environment e)
		{
			env = e;
			source = s;
			// pos starts at the end so that no tokens are read until Parse or ParseList resets it
			// to zero.
			pos = s.Length;
			curtok = null;
		}

		/// <summary>
		/// Returns a numeric token starting at current position.
		/// </summary>
		/// <returns>Properly constructed DoubleTok object</returns>
		private Token GetNumToken()
		{
			int oldpos = this.pos;

			// Reading stops at the end of the string through an index exception rather than a
			// length check; the token then covers whatever digits were read.
			try
			{
				// Read leading digits
				while (char.IsDigit(source, pos))
				{
					pos++;
				}

				// Handle decimal point
				if (source[pos] == '.')
				{
					pos++;

					// Read digits after decimal point
					while (char.IsDigit(source, pos))
					{
						pos++;
					}
				}

				// Handle exponent
				if (source[pos] == 'e' || source[pos] == 'E')
				{
					// An 'e' counts as an exponent only when a digit, or a sign and then a digit,
					// follows it; otherwise "2e" reads as the number 2 followed by an identifier.
					if (char.IsDigit(source, pos + 1) ||
						(source[pos + 1] == '-' || source[pos + 1] == '+') &&
						 char.IsDigit(source, pos + 2))
					{
						pos++;

						if (source[pos] == '-' || source[pos] == '+')
						{
							pos++;
						}

						while (char.IsDigit(source, pos))
						{
							pos++;
						}
					}
				}
			}
			catch (IndexOutOfRangeException)
			{
				// Just let index out of range through; armed
				// with its knowledge, the next token will
				// boost out of the loop and all will be fine.
			}
			catch (ArgumentOutOfRangeException)
			{
				// For some reason, this is what happens at the
				// end of string if the double ends the string.
			}

			return new DoubleTok(source, oldpos, pos - oldpos);
		}

		/// <summary>
		/// Returns a string token starting at current position.
		/// </summary>
		/// <returns>Properly constructed StringTok object</returns>
		private Token GetStringToken()
		{
			// Skips the opening quote, so oldpos is the first character of the content.
			int oldpos = ++pos;
			System.Text.StringBuilder s = new System.Text.StringBuilder();

			try
			{
				while (source[pos] != '"')
				{
					// The inner test looks at the same character as the outer one, so it only
					// matches the backslash again; the backslash is stepped over and the next
					// character is appended as it stands.
					if (source[pos] == '\\')
					{
						if (source[pos] == '"' || source[pos] == '\\')
						{
							pos++;
						}
					}

					s.Append(source[pos++]);
				}

				// Skip closing quote
				pos++;
			}
			catch (IndexOutOfRangeException)
			{
				throw new ParseException("String missing closing quotation marks", oldpos, pos - oldpos);
			}
			catch (ArgumentOutOfRangeException)
			{
				throw new ParseException("String missing closing quotation marks", oldpos, pos - oldpos);
			}

			// The length leaves out the closing quote; for "ab" it is 2.
			return new StringTok(s.ToString(), oldpos, pos - oldpos - 1);
		}

		/// <summary>
		/// Returns an identifier or special operator token starting at current position.
		/// </summary>
		/// <returns>Properly constructed IdTok, BoolTok, or OpTok object</returns>
		private Token GetIdToken()
		{
			int oldpos = pos;

			try
			{
				// Read leading letter and trailing (letters, digits, underscores)
				while (char.IsLetterOrDigit(source, pos) || source[pos] == '_')
				{
					pos++;
				}
			}
			catch (IndexOutOfRangeException)
			{
			}
			catch (ArgumentOutOfRangeException)
			{
			}

			// Names are lowercased, so "TRUE", "True" and "true" all give the same literal, and
			// operator words are matched with any case.
			String name = source.Substring(oldpos, pos - oldpos).ToLower();

			// See if it is a constant or an operator
			switch (String.IsInterned(name))
			{
			case "true":
				return new BoolTok(true, oldpos, pos - oldpos);
			case "false":
				return new BoolTok(false, oldpos, pos - oldpos);

			case "and":
				return new OpTok(OpType.and, oldpos, pos - oldpos);
			case "or":
				return new OpTok(OpType.or, oldpos, pos - oldpos);
			case "not":
				return new OpTok(OpType.not, oldpos, pos - oldpos);
			}

			return new IdTok(source, oldpos, pos - oldpos);
		}

		/// <summary>
		/// Returns an operator token starting at current position.
		/// </summary>
		/// <returns>Properly constructed OpTok object</returns>
		private Token GetOpToken()
		{
			int oldpos = this.pos;
			// last is true when the operator is the last character, so the two-character checks
			// below never read past the end.
			bool last = (pos == source.Length - 1);

			switch (source[this.pos])
			{
			case '+':
				pos++;
				return new OpTok(OpType.plus, oldpos, 1);
			case '-':
				pos++;
				return new OpTok(OpType.minus, oldpos, 1);
			case '*':
				pos++;
				return new OpTok(OpType.times, oldpos, 1);
			case '/':
				pos++;
				return new OpTok(OpType.divide, oldpos, 1);
			case '%':
				pos++;
				return new OpTok(OpType.mod, oldpos, 1);

			case '(':
				pos++;
				return new OpTok(OpType.lparen, oldpos, 1);
			case ',':
				pos++;
				return new OpTok(OpType.delim, oldpos, 1);
			case ')':
				pos++;
				return new OpTok(OpType.rparen, oldpos, 1);

			case '<': // <, <=
				pos++;
				if (last || source[pos] != '=')
				{
					return new OpTok(OpType.lt, oldpos, 1);
				}
				else
				{
					pos++;
					return new OpTok(OpType.le, oldpos, 2);
				}
			case '>': // >, >=
				pos++;
				if (last || source[pos] != '=')
				{
					return new OpTok(OpType.gt, oldpos, 1);
				}
				else
				{
					pos++;
					return new OpTok(OpType.ge, oldpos, 2);
				}
			// '=' and '==' both mean equality.
			case '=': // =, ==
				pos++;
				if (last || source[pos] != '=')
				{
					return new OpTok(OpType.eq, oldpos, 1);
				}
				else
				{
					pos++;
					return new OpTok(OpType.eq, oldpos, 2);
				}
			case '!': // !, !=
				pos++;
				if (last || source[pos] != '=')
				{
					return new OpTok(OpType.not, oldpos, 1);
				}
				else
				{
					pos++;
					return new OpTok(OpType.ne, oldpos, 2);
				}
			// A single '&' or '|' is not an operator and is reported as an unknown character at
			// the position after it.
			case '&': // & (&&)
				pos++;
				if (last || source[pos] != '&')
				{
					goto default;
				}
				else
				{
					pos++;
					return new OpTok(OpType.and, oldpos, 2);
				}
			case '|': // | (||)
				pos++;
				if (last || source[pos] != '|')
				{
					goto default;
				}
				else
				{
					pos++;
					return new OpTok(OpType.or, oldpos, 2);
				}

			default:
				throw new ParseException("Unknown character", pos, 1);
			}
		}

		/// <summary>
		/// Reads in next token from source string and sets curtok to point at it.
		/// If unused curtok token already exists, does nothing.
		/// </summary>
		private void NextToken()
		{
			// Whitespace is skipped only while no lookahead is waiting, so a pending token is
			// never passed over.
			while (curtok == null && pos < source.Length && char.IsWhiteSpace(source, pos))
			{
				pos++;
			}

			if (curtok == null)
			{
				if (pos >= source.Length)
				{
					// A null curtok signals end of input to every caller.
					curtok = null;
				}
				else if (char.IsDigit(source, pos) || source[pos] == '.')
				{
					curtok = GetNumToken();
				}
				else if (source[pos] == '\"')
				{
					curtok = GetStringToken();
				}
				else if (char.IsLetter(source, pos))
				{
					curtok = GetIdToken();
				}
				else
				{
					curtok = GetOpToken();
				}
			}
		}

		/// <summary>
		/// Marks the current token as processed.
		/// </summary>
		private void UseToken()
		{
			curtok = null;
		}

		/// <summary>
		/// Gets left hand side of binary operator or operand of unary operator.
		/// </summary>
		/// <returns>Appropriate Expression object.</returns>
		private Expression GetOperand()
		{
			NextToken();
			// With the input used up, the error is placed just past the end of the source.
			if (curtok == null)
			{
				throw new ParseException("Expecting a value", source.Length, 1);
			}

			OpTok optok;
			if ((optok = (curtok as OpTok)) != null)
			{
				if (optok.Type == OpType.plus)
				{
					UseToken();
					Expression e1 = GetOperand();
					// Unary plus and minus accept only numeric operands, and 'not' or '!' accept
					// only boolean ones; the type is checked while parsing, not at run time.
					if (e1 is DoubleExpr)
					{
						// Here curtok is already null from the recursive call, so this second
						// UseToken changes nothing.
						UseToken();
						return e1;
					}
					else
					{
						throw new ParseException("Wrong argument type for operator", optok.Start, optok.Length);
					}
				}
				else if (optok.Type == OpType.minus)
				{
					UseToken();
					Expression e1 = GetOperand();
					if (e1 is DoubleExpr)
					{
						UseToken();
						return new DoubleNeg((DoubleExpr)e1);
					}
					else
					{
						throw new ParseException("Wrong argument type for operator", optok.Start, optok.Length);
					}
				}
				else if (optok.Type == OpType.not)
				{
					UseToken();
					Expression e1 = GetOperand();
					if (e1 is BoolExpr)
					{
						UseToken();
						return new BoolNot((BoolExpr)e1);
					}
					else
					{
						throw new ParseException("Wrong argument type for operator", optok.Start, optok.Length);
					}
				}
				else if (optok.Type == OpType.lparen)
				{
					UseToken();
					// The inner GetExpression leaves the ')' unused so that it can be checked
					// here.
					Expression e1 = GetExpression();
					NextToken();
					if (curtok == null)
					{
						throw new ParseException("Expecting closing parenthesis", source.Length, 1);
					}
					else if ((optok = (curtok as OpTok)) == null || optok.Type != OpType.rparen)
					{
						throw new ParseException("Expecting closing parenthesis", curtok.Start, curtok.Length);
					}
					else
					{
						UseToken();
						return e1;
					}
				}
				else
				{
					throw new ParseException("Found operator when expecting a value", curtok.Start, curtok.Length);
				}
			}
			DoubleTok numtok;
			if ((numtok = (curtok as DoubleTok)) != null)
			{
				UseToken();
				return new DoubleLit(numtok.DoubleVal);
			}
			StringTok strtok;
			if ((strtok = (curtok as StringTok)) != null)
			{
				UseToken();
				return new StringLit(strtok.StringVal);
			}
			BoolTok booltok;
			if ((booltok = (curtok as BoolTok)) != null)
			{
				UseToken();
				return new BoolLit(booltok.BoolVal);
			}
			IdTok idtok;
			if ((idtok = (curtok as IdTok)) != null)
			{
				// The operand is the environment's own variable object, looked up by name, so an
				// unknown name fails at parse time.
				if (env.Contains(idtok.Name))
				{
					UseToken();
					return env[idtok.Name];
				}
				else
				{
					throw new ParseException("Unknown variable: " + idtok.Name, idtok.Start, idtok.Length);
				}
			}

			// Should not happen; there should only be 5 token classes and we've covered them all.
			throw new ParseException("Programmer error--unknown token type", curtok.Start, curtok.Length);
		}

		/// <summary>
		/// Takes two operands and creates a new expression of the form
		/// [op1] [op] [op2].
		/// </summary>
		/// <param name="lhs">First operand</param>
		/// <param name="op">Operator</param>
		/// <param name="rhs">Second operand</param>
		/// <returns>Expression object if all types are good.</returns>
		private Expression CombineBinary(Expression lhs, OpTok op, Expression rhs)
		{
			DoubleExpr dlhs = lhs as DoubleExpr, drhs = rhs as DoubleExpr;
			StringExpr slhs = lhs as StringExpr, srhs = rhs as StringExpr;
			BoolExpr blhs = lhs as BoolExpr, brhs = rhs as BoolExpr;

			// Both operands have the same type
			bool same = (dlhs != null && drhs != null) ||
				(slhs != null && srhs != null) ||
				(blhs != null && brhs != null);

			switch (op.Type)
			{
			case OpType.plus:
				if (dlhs != null && drhs != null)
				{
					return new DoubleAdd(dlhs, drhs);
				}

				if (slhs != null && srhs != null)
				{
					return new StringConcat(lhs, rhs);
				}

				// Mixed-type concatenation is still allowed, but discouraged
				MessageBox.Show("It is recommended that you not use the concatenation operator (+) unless both operands are strings.\nThis operation will not be allowed in future versions of OverFlow.",
					"Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return new StringConcat(lhs, rhs);

			case OpType.minus: // dlhs && drhs
				if (dlhs != null && drhs != null)
				{
					return new DoubleSub(dlhs, drhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.times: // dlhs && drhs
				if (dlhs != null && drhs != null)
				{
					return new DoubleMult(dlhs, drhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.divide: // same as above
				if (dlhs != null && drhs != null)
				{
					return new DoubleDiv(dlhs, drhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.mod: // same as above
				if (dlhs != null && drhs != null)
				{
					return new DoubleMod(dlhs, drhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.eq: // same
				if (same)
				{
					return new CompareEq(lhs, rhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.ne: // same as above
				if (same)
				{
					return new CompareNe(lhs, rhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.lt: // same && !blhs
				if (same && blhs == null)
				{
					return new CompareLt(lhs, rhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.gt: // same as above
				if (same && blhs == null)
				{
					return new CompareGt(lhs, rhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.le: // same as above
				if (same && blhs == null)
				{
					return new CompareLe(lhs, rhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.ge: // same as above
				if (same && blhs == null)
				{
					return new CompareGe(lhs, rhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.and: // blhs && brhs
				if (blhs != null && brhs != null)
				{
					return new BoolAnd(blhs, brhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			case OpType.or: // same as above
				if (blhs != null && brhs != null)
				{
					return new BoolOr(blhs, brhs);
				}
				throw new ParseException("Wrong operand types for operator", op.Start, op.Length);

			default:
				// Should not happen--none of the ops listed as "binary" are binary,
				// which is strictly a programmer issue.
				throw new ParseException("Programmer error--unable to combine expression", op.Start, op.Length);
			}
		}

		/// <summary>
		/// Gets expression. Implements an operator precedence algorithm.
		/// </summary>
		/// <returns>Appropriate Expression object.</returns>
		private Expression GetExpression()
		{
			Stack estack = new Stack();
			Stack optstack = new Stack();

			// Precedence climbing: each operand is pushed, and before an operator is pushed,
			// pending operators of equal or higher precedence are folded first, so operators of
			// the same precedence group left to right.
			Expression operand = GetOperand();
			OpTok optok;
			NextToken();

			// Accounts for numtok, strtok, idtok
			if (curtok == null)
			{
				return operand;
			}
			// Should not happen since GetOperand() covers optoks
			else if ((optok = (curtok as OpTok)) == null || optok.Type == OpType.lparen)
			{
				throw new ParseException("Expecting operator", curtok.Start, curtok.Length);
			}

			// If right paren or delim, no operator was entered, so return
			if (optok.Type == OpType.rparen || optok.Type == OpType.delim)
			{
				return operand;
			}

			UseToken();
			estack.Push(operand);
			operand = GetOperand();
			NextToken();

			while (curtok != null)
			{
				optstack.Push(optok);

				// Since GetOperand() covers all non-OPTOK things, they should
				// not be encountered here.
				if ((optok = (curtok as OpTok)) == null || optok.Type == OpType.lparen)
				{
					throw new ParseException("Expecting operator", curtok.Start, curtok.Length);
				}
				else if (optok.Type == OpType.rparen || optok.Type == OpType.delim)
				{
					// A closing paren or comma ends this expression; the operator just pushed is
					// popped back so the final fold below handles it together with the last
					// operand, and the token is left unused for the caller.
					optok = (OpTok)optstack.Pop();
					break;
				}

				UseToken();
				estack.Push(operand);
				operand = GetOperand();

				// Uses >= rather than >, so "a - b - c" becomes (a - b) - c and "8 / 4 / 2" gives
				// 1, not 4.
				while (optstack.Count > 0 && (((OpTok)optstack.Peek()).Precedence >= optok.Precedence))
				{
					Expression right = (Expression)estack.Pop();
					Expression left = (Expression)estack.Pop();
					estack.Push(CombineBinary(left, (OpTok)optstack.Pop(), right));
				}

				NextToken();
			}

			// On exit, operand holds the last right-hand value and optok the last operator read,
			// which was never pushed in the loop; both must go on the stacks before the last fold.
			estack.Push(operand);
			optstack.Push(optok);

			while (optstack.Count > 0)
			{
				Expression right = (Expression)estack.Pop();
				Expression left = (Expression)estack.Pop();
				estack.Push(CombineBinary(left, (OpTok)optstack.Pop(), right));
			}

			return (Expression)estack.Pop();
		}

		/// <summary>
		/// Parses the source and returns an Expresion representing that source.
		/// </summary>
		/// <returns>The Expression representing the source.</returns>
		public Expression Parse()
		{
			// Resets the position so the same Parser can parse its source more than once.
			pos = 0;
			curtok = null;

			Expression expr = GetExpression();

			// Make sure no tokens are left that haven't been used.
			NextToken();
			// A leftover token such as ')' or ',' means the input went on past one complete
			// expression.
			if (curtok != null)
			{
				throw new ParseException("Extra tokens at end of expression", curtok.Start, curtok.Length);
			}

			return expr;
		}

		/// <summary>
		/// Parses a comma separated list of expressions and returns an ExpressionList
		/// representing that source.
		/// </summary>
		/// <returns>The ExpressionList</returns>
		public ExpressionList ParseList()
		{
			pos = 0;
			curtok = null;

			ArrayList list = new ArrayList();

			list.Add(GetExpression());
			NextToken();

			while (curtok != null)
			{
				OpTok optok;
				// Between list items only a comma is allowed; anything else is reported as extra
				// tokens.
				if ((optok = curtok as OpTok) == null || optok.Type != OpType.delim)
				{
					throw new ParseException("Extra tokens at end of expression", curtok.Start, curtok.Length);
				}

				UseToken();

				list.Add(GetExpression());
				NextToken();
			}

			return new ExpressionList(list);
		}

		/// <summary>
		/// Parses a variable declarator.
		/// </summary>
		/// <returns>A string with the name, or null if name refers to the
		/// current variable, cur.</returns>
		public String ParseVarName(String cur)
		{
			// Scans the whole text once: leading and trailing whitespace is allowed, but the name
			// must be one run of a letter followed by letters, digits or underscores.
			bool beginning = false;		// Found start of a name
			int start = 0;				// Location of beginning of name
			bool ending = false;		// Found non-whitespace after name
			int end = source.Length;	// Marks end of name

			// Run character-by-character through string to test it
			for (int index = 0; index < source.Length; ++index)
			{
				// Hit whitespace
				if (char.IsWhiteSpace(source, index))
				{
					// Check to see if we're passed the end of the name
					if (beginning && !ending)
					{
						ending = true;
						end = index;
					}
				}
				else if (ending)
				{
					throw new ParseException("Variable name cannot contain spaces", end, index - end);
				}
				else if (!beginning)
				{
					if (!char.IsLetter(source, index))
					{
						throw new ParseException("Variable name must begin with a letter", index, 1);
					}

					beginning = true;
					start = index;
				}
				// letter_or_digit | '_'
				else if (!char.IsLetterOrDigit(source, index) && source[index] != '_')
				{
					throw new ParseException("Variable name contains invalid character", index, 1);
				}
			}

			if (!beginning)
			{
				throw new ParseException("Please enter a variable name", 0, source.Length);
			}

			String ret = source.Substring(start, end - start);
			String lret = ret.ToLower();

			// Make sure it's not used as a reserved word
			if (lret == "true" || lret == "false" || lret == "and" || lret == "or" || lret == "not")
			{
				throw new ParseException("Cannot use reserved word as variable name", 0, source.Length);
			}

			// Check to see if we're overwriting another variable
			if (cur == null || lret != cur.ToLower())
			{
				// The lowercased name is what gets looked up here.
				if (env.Contains(lret))
				{
					throw new ParseException("Varaible with this name already exists", 0, source.Length);
				}
			}

			// Success
			return ret;
		}
	}
}
