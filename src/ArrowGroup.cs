using System;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// Joins arrows, labels and other groups into one connection between statements. The members
	/// are highlighted, focused and flashed together, and an insertion on any member goes to the
	/// nearest group up the Group chain that has an insert request.
	/// </summary>
	public class ArrowGroup : ArrowCtrl
	{
		private ArrowCtrl[] members;
		private ArrowGroup group;
		private FlowSequence.InsertRequest toinsert;
		private bool highlight = false, focus = false, flash = false;

		public event EventHandler MouseEnter, MouseLeave, GotFocus, LostFocus, DoubleClick;

		public ArrowGroup(params ArrowCtrl[] members)
		{
			this.members = members;
			foreach (ArrowCtrl m in members)
			{
				m.Group = this;
				m.MouseEnter += new EventHandler(ArrowOnMouseEnter);
				m.MouseLeave += new EventHandler(ArrowOnMouseLeave);
				m.GotFocus += new EventHandler(ArrowOnGotFocus);
				m.LostFocus += new EventHandler(ArrowOnLostFocus);
				m.DoubleClick += new EventHandler(ArrowOnDoubleClick);
			}
		}

		/// <summary>
		/// Undoes the join: the members leave the group, no longer show its highlight or focus,
		/// and are no longer heard.
		/// </summary>
		public void Dispose()
		{
			ShowHighlight = ShowFocus = false;
			foreach (ArrowCtrl m in members)
			{
				if (m.Group == this) m.Group = null;
				m.MouseEnter -= new EventHandler(ArrowOnMouseEnter);
				m.MouseLeave -= new EventHandler(ArrowOnMouseLeave);
				m.GotFocus -= new EventHandler(ArrowOnGotFocus);
				m.LostFocus -= new EventHandler(ArrowOnLostFocus);
				m.DoubleClick -= new EventHandler(ArrowOnDoubleClick);
			}
		}

		public ArrowGroup Group { get { return group; } set { group = value; } }

		public FlowSequence.InsertRequest ToInsert { get { return toinsert; } set { toinsert = value; } }

		public bool ShowHighlight
		{
			get { return highlight; }
			set { highlight = value; foreach (ArrowCtrl m in members) m.ShowHighlight = value; }
		}

		public bool ShowFocus
		{
			get { return focus; }
			set { focus = value; foreach (ArrowCtrl m in members) m.ShowFocus = value; }
		}

		public bool ShowFlash
		{
			get { return flash; }
			set { flash = value; foreach (ArrowCtrl m in members) m.ShowFlash = value; }
		}

		public void Attach(ArrowCtrl arrow, FlowSequence.InsertRequest insert)
		{
			new ArrowGroup(new ArrowCtrl[]{this, arrow});
			Group.ToInsert = insert;
		}

		public void Disolve()
		{
			if (Group != null) Group.Dispose();
		}

		public void Paste()
		{
			if (FlowMain.Clipboard != null) InsertRequest()((FlowStatement)FlowMain.Clipboard.Clone());
		}

		public void Insert()
		{
			InsertRequest()(new CommandStatement());
		}

		/// <summary>
		/// The insert request of this group or of the nearest group above it.
		/// </summary>
		private FlowSequence.InsertRequest InsertRequest()
		{
			ArrowGroup g = this;
			while (g.ToInsert == null) g = g.Group;
			return g.ToInsert;
		}

		// A member's event goes up to the outermost group, which shows it on the whole connection.

		public void ArrowOnMouseEnter(object sender, EventArgs e)
		{
			if (MouseEnter != null) MouseEnter(this, e); else ShowHighlight = true;
		}

		public void ArrowOnMouseLeave(object sender, EventArgs e)
		{
			if (MouseLeave != null) MouseLeave(this, e); else ShowHighlight = false;
		}

		private void ArrowOnGotFocus(object sender, EventArgs e)
		{
			if (GotFocus != null) GotFocus(this, e); else ShowFocus = true;
		}

		private void ArrowOnLostFocus(object sender, EventArgs e)
		{
			if (LostFocus != null) LostFocus(this, e); else ShowFocus = false;
		}

		/// <summary>
		/// A double-click inserts a command at the nearest insertion point.
		/// </summary>
		private void ArrowOnDoubleClick(object sender, EventArgs e)
		{
			Insert();
		}

		/// <summary>
		/// Spreads a member's flash to the whole connection.
		/// </summary>
		public void SwitchFlash(ArrowCtrl sender, bool on)
		{
			if (group != null) group.SwitchFlash(this, on); else ShowFlash = on;
		}
	}
}
