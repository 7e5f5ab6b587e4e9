using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// This class displays the little box that is clicked to close a panel.
	/// It really doesn't close anything - you need to attach it to a panel.
	/// </summary>
	public class CloseBox : UserControl
		{
		/// <summary>
		/// True while the mouse is over the box. An outline is then drawn around the cross.
		/// </summary>
		private bool bold = false;

		public CloseBox() 
			{
			ResizeRedraw = true;
			SetStyle (ControlStyles.DoubleBuffer, true);
			SetStyle (ControlStyles.AllPaintingInWmPaint, true);
			SetStyle (ControlStyles.UserPaint, true);
			SetStyle (ControlStyles.Selectable, false);
			}

		protected override void OnMouseEnter(EventArgs e)
			{
			base.OnMouseEnter (e);
			bold = true;
			Invalidate();
			}

		protected override void OnMouseLeave(EventArgs e)
			{
			base.OnMouseLeave (e);
			bold = false;
			Invalidate();
			}

		protected override void OnPaint(PaintEventArgs e)
			{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Pen p = new Pen(ForeColor);
			Brush b = new SolidBrush(BackColor);
			g.FillRectangle (b, 0, 0, Width, Height);
			if (bold)
				g.DrawRectangle (p, 0, 0, Width-1, Height-1);
			// The two diagonals are inset by one pixel so they stay inside the outline.
			g.DrawLine (p, 1, 1, Width-2, Height-2);
			g.DrawLine (p, 1, Height-2, Width-2, 1);
			p.Dispose ();
			b.Dispose ();
			}
		} // End of class CloseBox
} // End of namespace Flow
