/*
 * A dockable frame with a title bar, an optional toolbar and a contents control, laid out by hand
 * from top to bottom inside a raised 3D border. DockPanel attaches the panel and its own splitter
 * to the parent and dock side given to the constructor, and ClosePanel detaches both. Flashing is
 * passed on to the title bar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow {
	public class WindowPanel : System.Windows.Forms.Panel, Flashable {
		protected System.Windows.Forms.Splitter spl;
		protected TitleBar title;
		protected System.Windows.Forms.ToolBar tb;
		protected System.Windows.Forms.Control pnl;
		protected System.Windows.Forms.Control parent;
		protected System.Windows.Forms.DockStyle dock;

		protected System.Windows.Forms.Timer flashTimer;
		protected int flashCount;
		public WindowPanel(System.Windows.Forms.Control parent, System.Windows.Forms.DockStyle dock) {
			this.parent = parent;
			this.dock = dock;
			ResizeRedraw = true;
			spl = new Splitter();
			title = new TitleBar();
			title.Parent = this;
		}
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			title.Font = new Font(Font.FontFamily, (float)(Font.SizeInPoints * 0.8));
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Graphics g = e.Graphics;
			ControlPaint.DrawBorder3D(g, 0, 0, Width, Height, Border3DStyle.Raised);
		}
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			title.Left = title.Top = 0;
			title.Width = Width;
			if (tb != null) {
				tb.Top = title.Height;
				tb.Left = 2;
				tb.Width = Width - 4;
			}
			if (pnl != null) {
				pnl.SuspendLayout();
				pnl.Top = tb != null ? tb.Bottom : title.Height;
				pnl.Left = 2;
				pnl.Width = Width - 4;
				// Example: a height of 300, a 20-high title and a 28-high toolbar give contents
				// 250 high, leaving 2 pixels for the bottom border; 2 pixels are also inset on
				// each side.
				pnl.Height = Height - title.Height - (tb != null ? tb.Height : 0) - 2;
				pnl.ResumeLayout();
			}
		}
		public string Title {
			get {
				return title.Title;
			}
			set {
				title.Title = value;
			}
		}
		public ToolBar ToolBar {
			get {
				return tb;
			}
			set {
				if (tb != null)
					tb.Parent = null;
				tb = value;
				tb.Parent = this;
				// Dock is cleared so that OnLayout, not docking, places the control; Contents does
				// the same below.
				tb.Dock = DockStyle.None;
			}
		}
		public Control Contents {
			get {
				return pnl;
			}
			set {
				if (pnl != null)
					pnl.Parent = null;
				pnl = value;
				pnl.Parent = this;
				pnl.Dock = DockStyle.None;
			}
		}
		public void DockPanel() {
			parent.SuspendLayout();
			spl.Dock = dock;
			// The splitter is parented before the panel, both on the same dock side.
			spl.Parent = parent;
			Dock = dock;
			Parent = parent;
			if (pnl != null) {
				pnl.PerformLayout();
			}
			parent.ResumeLayout();
		}
		public void ClosePanel() {
			// This uses the current Parent, so the panel must be docked when it is called.
			Control p = Parent;
			p.SuspendLayout();
			spl.Parent = null;
			Parent = null;
			p.ResumeLayout();
		}
		public void MoveToIndex(int i) {
			if (Parent != null) {
				Parent.Controls.SetChildIndex(this, i);
				// The panel is placed first and the splitter second, just in front of the panel:
				// at the same index, or one lower when it comes from below the panel.
				Parent.Controls.SetChildIndex(spl, Parent.Controls.GetChildIndex(spl) < i ? i - 1 : i);
			}
		}

		// Implements Flashable

		public void SwitchFlash(bool on) {
			// Only the title bar changes colour; the contents are left as they are.
			title.SwitchFlash(on);
		}
	}
}
