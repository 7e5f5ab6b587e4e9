/*
 * Checks the expression parser and variables: evaluation and operator grouping, ToString round
 * trips, error messages with their spans, variable-name checks, and errors for undefined variables
 * and wrong types. Every Parse builds its own environment through Env, so no test sees values left
 * by another.
 */
using Xunit;

namespace Flow.Tests
{
	public class ExpressionTests
	{
		/// <summary>
		/// Numbers a, b, c (1, 2, 4), booleans p, q (true, false) and an undefined number u.
		/// </summary>
		static Environment Env()
		{
			// A new environment on each call, so a test that changes a variable affects only the
			// environment it holds.
			Environment env = new Environment(null, null);
			foreach (string n in new[] { "a", "b", "c" }) env.Add(new DoubleVar(n));
			env["a"].Value = new DoubleLit(1);
			env["b"].Value = new DoubleLit(2);
			env["c"].Value = new DoubleLit(4);
			env.Add(new BoolVar("p"));
			env.Add(new BoolVar("q"));
			env["p"].Value = new BoolLit(true);
			env["q"].Value = new BoolLit(false);
			// u gets no value and stays undefined, so any expression that reads it throws
			// UndefinedVarException.
			env.Add(new DoubleVar("u"));
			return env;
		}

		static Expression Parse(string s)
		{
			return new Parser(s, Env()).Parse();
		}

		static object Eval(string s)
		{
			Expression e = Parse(s);
			// The result type is tested as number, then string; anything else is cast to BoolExpr,
			// so an expression of none of the three types fails with InvalidCastException.
			if (e is DoubleExpr) return ((DoubleExpr)e).DoubleVal;
			if (e is StringExpr) return ((StringExpr)e).StringVal;
			return ((BoolExpr)e).BoolVal;
		}

		/// <summary>
		/// Left-to-right grouping: "2 - 3 - 4" is (2 - 3) - 4 = -5, where right grouping would give
		/// 3; "-b - -c * a" is -2 - (-4 * 1) = 2.
		/// </summary>
		[Theory]
		[InlineData("1 + 2 * 3", 7)]
		[InlineData("2 * 3 + 4 * 5", 26)]
		[InlineData("1 + 2 * 3 - 4", 3)]
		[InlineData("8 / 4 / 2", 1)]
		[InlineData("2 - 3 - 4", -5)]
		[InlineData("1 + 10 % 4", 3)]
		[InlineData("-b - -c * a", 2)]
		[InlineData("(a + b) * (c - 1)", 9)]
		public void PrecedenceAndLeftToRightGrouping(string text, double value)
		{
			Assert.Equal(value, Eval(text));
		}

		/// <summary>
		/// "7 % 3 * 6 / 4 - 1" is ((1 * 6) / 4) - 1 = 0.5. "B" &lt; "a" is true and "B" = "b"
		/// false, as with a case-sensitive ordinal comparison. "p or p and q" is p or (p and q),
		/// true, since and binds tighter. !, &amp;&amp;, || and == are accepted, and keywords in
		/// any case.
		/// </summary>
		[Theory]
		[InlineData("7 % 3 * 6 / 4 - 1", 0.5)]
		[InlineData("1.5e2 + .5 + 25E-1", 153.0)]
		[InlineData("\"ab\" + \"c\"", "abc")]
		[InlineData("2 < 10", true)]
		[InlineData("2 > 2", false)]
		[InlineData("2 <= 2", true)]
		[InlineData("1 >= 2", false)]
		[InlineData("\"B\" < \"a\"", true)]
		[InlineData("\"B\" = \"b\"", false)]
		[InlineData("p != q", true)]
		[InlineData("p = (1 < 2)", true)]
		[InlineData("p or p and q", true)]
		[InlineData("not p or not q", true)]
		[InlineData("!q && (1 == 1 || q)", true)]
		[InlineData("TRUE AND Not False", true)]
		public void OperatorsEvaluate(string text, object value)
		{
			Assert.Equal(value, Eval(text));
		}

		[Fact]
		public void PlusOfMixedTypesWarnsAndJoinsText()
		{
			object value = null;
			// A warning dialog is expected while the mixed expression is read, and the value still
			// comes out as joined text, 2 giving "2".
			Assert.Equal(new[] { "Warning" }, Ui.Modal(() => value = Eval("\"n=\" + 2")));
			Assert.Equal("n=2", value);
		}

		/// <summary>
		/// Parentheses are kept only where grouping needs them: "((a + b)) - c" shows as "a + b -
		/// c" because left grouping gives the same tree. Parsing the shown text again must give the
		/// same text.
		/// </summary>
		[Theory]
		[InlineData("a - (b - c)", "a - (b - c)")]
		[InlineData("(a + b) * c", "(a + b) * c")]
		[InlineData("-(a + b)", "-(a + b)")]
		[InlineData("not (p or q)", "not (p or q)")]
		[InlineData("q = (a < b)", "q = (a < b)")]
		[InlineData("((a + b)) - c", "a + b - c")]
		[InlineData("\"say \\\"hi\\\" \\\\ bye\"", "\"say \\\"hi\\\" \\\\ bye\"")]
		public void ToStringParsesBackToSameText(string text, string shown)
		{
			string once = Parse(text).ToString();
			Assert.Equal(shown, once);
			Assert.Equal(once, Parse(once).ToString());
		}

		/// <summary>
		/// Start is the offset of the first bad character and Length their count: in "1 + zz" the
		/// span 4, 2 covers "zz"; in "\"abc" the span 1, 3 covers abc after the opening quote.
		/// </summary>
		[Theory]
		[InlineData("1 + zz", "Unknown variable: zz", 4, 2)]
		[InlineData("(1 + 2", "Expecting closing parenthesis", 6, 1)]
		[InlineData("(1 + 2, 3)", "Expecting closing parenthesis", 6, 1)]
		[InlineData("a - \"x\"", "Wrong operand types for operator", 2, 1)]
		[InlineData("p < q", "Wrong operand types for operator", 2, 1)]
		[InlineData("not a", "Wrong argument type for operator", 0, 3)]
		[InlineData("1 # 2", "Unknown character", 2, 1)]
		[InlineData("1 + 2)", "Extra tokens at end of expression", 5, 1)]
		[InlineData("1 2", "Expecting operator", 2, 1)]
		[InlineData("1 *", "Expecting a value", 3, 1)]
		[InlineData("\"abc", "String missing closing quotation marks", 1, 3)]
		public void ParseErrorsGiveSpan(string text, string message, int start, int length)
		{
			ParseException e = Assert.Throws<ParseException>(() => Parse(text));
			Assert.Equal(message, e.Message);
			Assert.Equal(start, e.Start);
			Assert.Equal(length, e.Length);
		}

		[Fact]
		public void ParseListSplitsOnCommas()
		{
			ExpressionList l = new Parser("a, (b + c) * 2, \"x\"", Env()).ParseList();
			Assert.Equal(3, l.Count);
			Assert.Equal("a, (b + c) * 2, \"x\"", l.ToString());
			// Two values without an operator or comma between them are refused in a list too.
			Assert.Throws<ParseException>(() => new Parser("a, b c", Env()).ParseList());
		}

		/// <summary>
		/// The argument "a" is the variable's own current name. "B" clashes with b in another case,
		/// and "Or" is refused as a reserved word in any case. Only the end of each message is
		/// checked.
		/// </summary>
		[Theory]
		[InlineData("2nd", "Variable name must begin with a letter", 0, 1)]
		[InlineData("my var", "Variable name cannot contain spaces", 2, 1)]
		[InlineData("a-b", "Variable name contains invalid character", 1, 1)]
		[InlineData(" ", "Please enter a variable name", 0, 1)]
		[InlineData("Or", "Cannot use reserved word as variable name", 0, 2)]
		[InlineData("B", "with this name already exists", 0, 1)]
		public void ParseVarNameRefuses(string text, string message, int start, int length)
		{
			ParseException e = Assert.Throws<ParseException>(() => new Parser(text, Env()).ParseVarName("a"));
			Assert.EndsWith(message, e.Message);
			Assert.Equal(start, e.Start);
			Assert.Equal(length, e.Length);
		}

		[Fact]
		public void ParseVarNameTrimsAndKeepsOwnNameInOtherCase()
		{
			Assert.Equal("Count_2", new Parser("  Count_2 ", Env()).ParseVarName(null));
			// A null own name stands for a new variable; spaces around the name are trimmed, and
			// renaming a to A is no clash with itself.
			Assert.Equal("A", new Parser("A", Env()).ParseVarName("a"));
		}

		[Fact]
		public void ReadingUndefinedVariableThrowsNamingIt()
		{
			Environment env = Env();
			// The exception names u, and the failed assignment leaves a at its old value 1.
			UndefinedVarException e = Assert.Throws<UndefinedVarException>(() => env["a"].Value = new Parser("u + 1", env).Parse());
			Assert.Same(env["u"], e.Variable);
			Assert.Contains("u", e.Message);
			Assert.Equal(1.0, ((DoubleVar)env["a"]).DoubleVal);
		}

		[Fact]
		public void ValueOfWrongTypeThrowsTypeMismatch()
		{
			Environment env = Env();
			Assert.Throws<TypeMismatchException>(() => env["a"].Value = new StringLit("1"));
			Assert.Throws<TypeMismatchException>(() => env["p"].Value = new DoubleLit(1));
			Assert.Throws<TypeMismatchException>(() => new StringVar("s").Value = new BoolLit(true));
			// After the refused assignments the values stand unchanged, shown as the literals "1"
			// and "true".
			Assert.Equal("1", env["a"].Value.ToString());
			Assert.Equal("true", env["p"].Value.ToString());
		}

		[Fact]
		public void RenamedVariableIsFoundUnderNewNameInAnyCase()
		{
			Environment env = Env();
			Variable v = env["c"];
			// After the rename the environment finds the variable by its new name in any case, no
			// longer by c, refuses another variable whose name differs only in case, and parses
			// total_2 * 2 as 4 * 2 = 8.
			v.Name = "Total_2";
			Assert.Same(v, env["TOTAL_2"]);
			Assert.False(env.Contains("c"));
			Assert.False(env.Add(new StringVar("total_2")));
			Assert.Equal(8.0, ((DoubleExpr)new Parser("total_2 * 2", env).Parse()).DoubleVal);
		}
	}
}
