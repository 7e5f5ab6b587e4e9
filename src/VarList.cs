/*
 * A scrolling column of VarItem rows, one per variable of an Environment, stacked top to bottom in
 * the environment's Order. The scroll height grows and shrinks by each row's height as rows are
 * added or removed. Dragging a row ends in Reposition, which restacks the rows and writes the new
 * order back to the environment. XWidth, measured from the font, sets the swatch width every row
 * draws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow {
	public class VarList : System.Windows.Forms.UserControl {
		/// <summary>
		/// The width of "X" in the current font, set in OnFontChanged.
		/// </summary>
		public int XWidth;
		public ContextMenu ItemContextMenu;

		protected Environment env;
		public Environment Environment {
			get {
				return env;
			}
			set {
				// The old rows are detached all at once, then released.
				Control[] rows = new Control[Controls.Count];
				Controls.CopyTo(rows, 0);
				Controls.Clear();
				foreach (Control row in rows) {
					row.Dispose();
				}
				TabStop = false;
				AutoScrollMinSize = new Size(0, 0);
				env = value;
				// Rebuilds the rows in the new environment's Order.
				foreach (string name in value.Order) {
					AddExisting(value[name]);
				}
			}
		}
		protected FlowSequence main;
		public FlowSequence Main {
			get {
				return main;
			}
			set {
				main = value;
			}
		}

		public VarList() {
			BackColor = Color.White;
			AutoScroll = true;
			TabStop = false;
		}
		public void Add(Variable var) {
			// A row is created only when env.Add returns true.
			if (env.Add(var)) {
				AddExisting(var);
			}
		}
		protected void AddExisting(Variable var) {
			VarItem vi = new VarItem(var);
			vi.Parent = this;
			vi.ContextMenu = ItemContextMenu;
			vi.Left = AutoScrollPosition.X;
			// Setting Parent appended the new row, so it is the last child and is placed under the
			// previous last row; a count of 1 means it is the only row.
			vi.Top = Controls.Count == 1 ? 0 : ((VarItem)Controls[Controls.Count - 2]).Bottom;
			vi.Width = Width;
			PerformLayout();
			vi.Focus();
			AutoScrollMinSize = new Size(0, AutoScrollMinSize.Height + vi.Height);
			TabStop = true;
		}
		public void Reposition(VarItem pos) {
			string[] o = new string[Controls.Count];
			// Moves the dragged row to the end so that the first loop walks the others; it is then
			// placed at the first slot whose midpoint is below its top, or last if there is none.
			pos.SendToBack();
			int y = AutoScrollPosition.Y;
			int j;
			VarItem c;
			// Example: rows A, B and C, each 30 high at 0, 30 and 60, with C dropped at top 20.
			// A's midpoint at 15 is not below 20, so A stays at 0. B's midpoint at 45 is, so C
			// goes to slot 1 at 30 and B moves to 60, giving the order A, C, B.
			for (j = 0; j < Controls.Count - 1; j++) {
				c = (VarItem)Controls[j];
				if (pos.Top < y + c.Height / 2) {
					Controls.SetChildIndex(pos, j);
					pos.Top = y;
					y += pos.Height;
					pos.TabIndex = j;
					o[j] = pos.Variable.Name;
					j++;
					break;
				}
				c.Top = y;
				y += c.Height;
				c.TabIndex = j;
				o[j] = c.Variable.Name;
			}
			for (; j < Controls.Count; j++) {
				c = (VarItem)Controls[j];
				c.Top = y;
				y += c.Height;
				c.TabIndex = j;
				o[j] = c.Variable.Name;
			}
			// The names collected in o follow the final child order.
			env.Order = o;
			pos.Focus();
		}
		public Variable GetFocusedVariable() {
			foreach (VarItem v in this.Controls) {
				if (v.ContainsFocus) {
					return v.Variable;
				}
			}
			return null;
		}
		public TextBox GetFocusedTextBox() {
			foreach (VarItem i in this.Controls) {
				TextBox tb;
				if ((tb = i.GetFocusedTextBox()) != null) {
					return tb;
				}
			}
			return null;
		}
		public void Remove(Variable var) {
			VarItem vi = null;
			// If several rows hold the same variable, the last one found is removed.
			foreach (VarItem i in Controls) {
				if (i.Variable == var) {
					vi = i;
				}
			}
			if (vi == null)
				return;
			
			SuspendLayout();
			AutoScrollMinSize = new Size(0, AutoScrollMinSize.Height - vi.Height);
			this.Controls.Remove(vi);
			vi.Dispose();
			env.Remove(var.Name);
			int y = AutoScrollPosition.Y;
			for (int i = 0; i < this.Controls.Count; i++) {
				VarItem c = (VarItem)this.Controls[i];
				// Restacks from the scrolled top, as Reposition does.
				c.Top = y;
				y += c.Height;
			}
			ResumeLayout();
			// The list takes tab focus only while it has rows.
			TabStop = Controls.Count > 0;
		}
		public void Reset() {
			foreach (VarItem vi in Controls) {
				vi.Variable.Value = null;
			}
		}
		protected override Size DefaultSize {
			get {
				return new Size(0, 0);
			}
		}
		protected override void OnFontChanged(EventArgs e) {
			SuspendLayout();
			Graphics g = CreateGraphics();
			SizeF s = g.MeasureString("X", this.Font);
			// XWidth is measured before the base handler runs, which can lay the rows out with the
			// new width.
			XWidth = (int)s.Width;
			g.Dispose();
			base.OnFontChanged(e);
			int y = AutoScrollPosition.Y;
			for (int i = 0; i < Controls.Count; i++) {
				VarItem vi = (VarItem)Controls[i];
				vi.Top = y;
				y += vi.Height;
			}
			ResumeLayout();
		}
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			// Rows leave room for the vertical scroll bar when it is shown.
			int w = Width - (VScroll ? SystemInformation.VerticalScrollBarWidth : 0);
			foreach (VarItem vi in Controls) {
				vi.Width = w;
			}
		}
	}
}
