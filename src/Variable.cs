using System;

namespace Flow
{
	/// <summary>
	/// A named variable. It starts undefined; reading an undefined value throws
	/// UndefinedVarException.
	/// </summary>
	public abstract class Variable : Expression
	{
		private string name;
		private bool defined=false;

		/// <summary>
		/// Raised on every change of the value, including a change to undefined.
		/// </summary>
		public event EventHandler ValueChanged;

		protected Variable(string name) {
			this.name=name;
		}

		public string Name {
			get { return name; }
			set { name=value; }
		}

		/// <summary>
		/// A literal of the current value, or null while undefined. Setting null makes the
		/// variable undefined; setting an expression evaluates it, which throws
		/// TypeMismatchException if its type differs and UndefinedVarException if it uses an
		/// undefined variable.
		/// </summary>
		public Expression Value {
			get { return defined ? Literal() : null; }
			set {
				if (value==null) Changed(false);
				else Assign(value);
			}
		}

		/// <summary>
		/// A literal holding the current value, which is defined.
		/// </summary>
		protected abstract Expression Literal();

		/// <summary>
		/// Evaluates expr into the variable through the typed setter.
		/// </summary>
		protected abstract void Assign(Expression expr);

		/// <summary>
		/// Throws UndefinedVarException while the variable is undefined.
		/// </summary>
		protected void CheckDefined() {
			if (!defined) throw new UndefinedVarException(this);
		}

		/// <summary>
		/// Records whether a value is defined and raises ValueChanged.
		/// </summary>
		protected void Changed(bool defined) {
			this.defined=defined;
			if (ValueChanged!=null) ValueChanged(this, EventArgs.Empty);
		}

		public bool Contains(Variable var) {
			return var==this;
		}

		public override string ToString() {
			return name;
		}
	}
}
