using System.Collections;

namespace Flow
{
	/// <summary>
	/// The variables of a program, in panel order, and its input and output streams. Names match
	/// without regard to case.
	/// </summary>
	public class Environment
	{
		private InputStream stdin;
		private OutputStream stdout;
		// Looked up by their current names, so a renamed variable is found under its new name.
		private ArrayList vars=new ArrayList();

		public Environment(InputStream stdin, OutputStream stdout) {
			this.stdin=stdin;
			this.stdout=stdout;
		}

		public InputStream Stdin { get { return stdin; } }
		public OutputStream Stdout { get { return stdout; } }

		/// <summary>
		/// Adds var at the end, unless a variable of that name exists; returns whether it was added.
		/// </summary>
		public bool Add(Variable var) {
			if (Contains(var.Name)) return false;
			vars.Add(var);
			return true;
		}

		public void Remove(string name) {
			vars.Remove(this[name]);
		}

		public bool Contains(string name) {
			return this[name]!=null;
		}

		/// <summary>
		/// The variable of that name, or null if there is none.
		/// </summary>
		public Variable this[string name] {
			get {
				name=name.ToLower();
				foreach (Variable v in vars) if (v.Name.ToLower()==name) return v;
				return null;
			}
		}

		/// <summary>
		/// The names in panel order. Setting it reorders the variables; it must name them all.
		/// </summary>
		public string[] Order {
			get {
				string[] o=new string[vars.Count];
				for (int i=0; i<o.Length; i++) o[i]=((Variable)vars[i]).Name;
				return o;
			}
			set {
				ArrayList l=new ArrayList();
				foreach (string name in value) l.Add(this[name]);
				vars=l;
			}
		}
	}
}
