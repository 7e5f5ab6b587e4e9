using System;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Base class of every statement in a flow sequence. A statement is entered through its
	/// entrance arrow and left through its exit arrow; the sequence joins these to its neighbours.
	/// </summary>
	public abstract class FlowStatement : FlowBase
	{
		protected ArrowCtrl entrance, exit;
		private bool mark = false, cut = false;

		public ArrowCtrl Entrance { get { return entrance; } }
		public ArrowCtrl Exit { get { return exit; } }

		/// <summary>
		/// Mark is shown while the statement's test has focus; Cut while it is cut.
		/// </summary>
		public bool Mark { get { return mark; } set { mark = value; Invalidate(false); } }
		public bool Cut { get { return cut; } set { cut = value; Invalidate(false); } }

		/// <summary>
		/// Runs one step of the statement. The focused control tells where the step starts.
		/// </summary>
		public abstract void Execute(Control focus);

		/// <summary>
		/// Called by a contained sequence when its last statement has run.
		/// </summary>
		public virtual void SequenceDone() { }

		/// <summary>
		/// Calls action for each command or test in the statement that uses var.
		/// </summary>
		public virtual void FindAllContaining(Variable var, EventHandler action) { }

		public void Remove() { ((FlowSequence)Parent).Remove(this); }

		public void Transform(FlowStatement newstmt) { ((FlowSequence)Parent).Transform(this, newstmt); }

		/// <summary>
		/// The focused chart control in this statement, looking into nested sequences, or null.
		/// </summary>
		public FlowControl GetFocusedControl()
		{
			foreach (Control child in Controls)
			{
				if (child.Focused) return child as FlowControl;
				FlowSequence seq = child as FlowSequence;
				if (seq != null && seq.ContainsFocus) return seq.GetFocusedControl();
			}
			return null;
		}
	}
}
