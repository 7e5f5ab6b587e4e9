/*
 * Defines the token classes a lexer produces, each recording the start offset and length of its
 * text in the source. ParseException carries the offset and length of the faulty text so a caller
 * can select it.
 */
using System;

namespace Flow
{
	#region Token subclasses

	public abstract class Token
	{
		protected int start, len;
		public int Start { get { return start; } }
		public int Length { get { return len; } }

		public Token(int start, int len) {
			this.start=start;
			this.len=len;
		}
	}

	public class DoubleTok : Token
	{
		private double val;
		public double DoubleVal { get { return val; } }

		public DoubleTok(string source, int start, int len) : base(start, len) {
			try {
				val=double.Parse(source.Substring(start, len));
			} catch (OverflowException) {
				// A numeric literal too large for double becomes double.MaxValue instead of
				// failing.
				val=double.MaxValue;
			}
		}
	}

	public class StringTok : Token
	{
		public const int MaxLength=256;
		private string val;
		public string StringVal { get { return val; } }

		public StringTok(string source, int start, int len) : base(start, len) {
			// A literal longer than 256 characters is cut to 256, and the stored Length shrinks
			// with it.
			if (len>MaxLength) this.len=len=MaxLength;
			val=source;
		}
	}

	public class BoolTok : Token
	{
		private bool val;
		public bool BoolVal { get { return val; } }

		public BoolTok(bool v, int start, int len) : base(start, len) {
			val=v;
		}
	}

	public class IdTok : Token
	{
		public const int MaxLength=32;
		private string name;
		public string Name { get { return name; } }

		public IdTok(string source, int start, int len) : base(start, len) {
			// Names longer than 32 characters are truncated, so two long names sharing their first
			// 32 characters yield the same Name.
			if (len>MaxLength) this.len=len=MaxLength;
			name=source.Substring(start, len);
		}
	}

	public class OpTok : Token
	{
		private Operator op;
		
		public Operator Op {
			get { return op; }
		}

		public OpType Type {
			get { return op.OpType; }
		}

		public int Precedence {
			get { return op.Precedence; }
		}

		public OpTok(OpType t, int start, int len) : base(start, len) {
			// Type and Precedence are both read from the Operator built here.
			op=new Operator(t);
		}
	}

	public class ParseException : ApplicationException
	{
		private int start;
		private int length;
		public int Start { get { return start; } }
		public int Length { get { return length; } }

		public ParseException(string message, int start, int length) : base(message) {
			this.start=start;
			this.length=length;
		}
	}
	#endregion
}
