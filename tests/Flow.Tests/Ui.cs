using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flow.Tests
{
	/// <summary>
	/// Drives the program's main window as a user does: through its menu handlers, with modal
	/// boxes answered from a timer.
	/// </summary>
	public class Ui : IDisposable
	{
		public readonly FlowMain Form = new FlowMain();

		public Ui()
		{
			Form.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			Form.Dispose();
		}

		public T Field<T>(string name)
		{
			return Get<T>(Form, name);
		}

		public static T Get<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		public FlowSequence Main { get { return Field<FlowSequence>("main"); } }
		public VarList Vars { get { return Field<VarList>("pnlVars"); } }
		public Environment Env { get { return Vars.Environment; } }

		/// <summary>
		/// Calls a private handler of the main window, such as "MenuExecuteClick".
		/// </summary>
		public void Menu(string handler)
		{
			Call(Form, handler, null, EventArgs.Empty);
			Application.DoEvents();
		}

		public static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		public Variable AddVariable(Variable v)
		{
			Vars.Add(v);
			return v;
		}

		/// <summary>
		/// Runs action; each modal form that opens meanwhile is handed to answer (by default it is
		/// closed). Returns the captions of the forms seen.
		/// </summary>
		public static List<string> Modal(Action action, Action<Form> answer = null)
		{
			List<string> seen = new List<string>();
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate {
				foreach (Form f in new List<Form>(OpenForms()))
					if (f.Modal && !seen.Contains(f.Text + "#" + f.GetHashCode())) {
						seen.Add(f.Text + "#" + f.GetHashCode());
						if (answer != null) answer(f); else f.Close();
					}
			};
			t.Start();
			try { action(); }
			finally { t.Stop(); t.Dispose(); }
			return seen.ConvertAll(s => s.Substring(0, s.LastIndexOf('#')));
		}

		static IEnumerable<Form> OpenForms()
		{
			foreach (Form f in Application.OpenForms) yield return f;
		}

		/// <summary>
		/// The focused chart control, as the Edit and Run menus find it.
		/// </summary>
		public FlowControl Focused { get { return Main.GetFocusedControl(); } }

		/// <summary>
		/// Presses F10 n times.
		/// </summary>
		public void Step(int n = 1)
		{
			for (int i = 0; i < n; i++) Menu("MenuExecuteClick");
		}
	}
}
