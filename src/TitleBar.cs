using System;
using System.Drawing;
using System.Windows.Forms;
namespace Flow
{
	/// <summary>
	/// Title bar of a panel, with a close box at its right end.
	/// </summary>
	public class TitleBar : UserControl , Flashable
	{
		protected string title;
		protected int titlemargin;
		protected CloseBox cb;
		public bool flash = false;

		public TitleBar()
		{
			BackColor = SystemColors.ActiveCaption;
			ForeColor = SystemColors.ActiveCaptionText;

			// ResizeRedraw repaints the etched border at the new size when the bar is resized.
			ResizeRedraw = true;
			SetStyle (ControlStyles.DoubleBuffer, true);
			SetStyle (ControlStyles.AllPaintingInWmPaint, true);
			SetStyle (ControlStyles.UserPaint, true);
			// Without focus, clicking the bar leaves focus where it was.
			SetStyle (ControlStyles.Selectable, false);
			cb = new CloseBox();
			cb.Parent = this;
			// Right anchoring keeps the close box at the right end when the bar's width changes
			// after this layout.
			cb.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cb.Click += new System.EventHandler(CloseBoxClick);
			}
		protected override void OnFontChanged (EventArgs e)
			{
			base.OnFontChanged (e);

			Graphics g = CreateGraphics ();
			SizeF sizef = g.MeasureString ("Xy", Font);
			// With a text height of 20.0, titlemargin is (int)(0.3*20.5) = 6 and Height is 20 +
			// 2*6 = 32.
			titlemargin = (int) (0.3 * (sizef.Height + 0.5));
			Height = (int)(sizef.Height + 0.5) + 2 * titlemargin;
			g.Dispose ();

			// The close box is a third of the bar's height, sits a third down and leaves a third
			// as a gap on the right. With Height 32 it is 10 square, at Top 10 and Left Width-21.
			cb.Left = Width -2*Height/3;
			cb.Top = Height/3;
			cb.Width = cb.Height = Height /3; 
			}
		
	protected override void OnPaint(PaintEventArgs e)
		{
		base.OnPaint(e);
		Graphics g = e.Graphics;
		StringFormat sf = new StringFormat();
		sf.LineAlignment = StringAlignment.Center;
		Brush back = new SolidBrush(BackColor), fore = new SolidBrush(ForeColor);
		g.FillRectangle(back, 0, 0, Width, Height);
		ControlPaint.DrawBorder3D(g, 0, 0, Width, Height,
		Border3DStyle.Etched, Border3DSide.Bottom);
		ControlPaint.DrawBorder3D(g, 0, 0, Width, Height,
		Border3DStyle.Etched, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right);

		// The text area is Width-Height wide, so the title stops short of the close box.
		g.DrawString(title, Font, fore,
		 new Rectangle(titlemargin, 0, Width - Height, Height), sf);
		back.Dispose(); fore.Dispose(); sf.Dispose();
		}



		// Accessor for the title property
	public string Title
	{
		get
			{
			return title;
			}
		set
			{
			title = value;
			Invalidate();
			}
		}

		// Close box "click" (effect: close the panel):
	protected void CloseBoxClick(object sender, System.EventArgs e)
		{
		((WindowPanel)this.Parent).ClosePanel();
		}

	/**
	 * Implementation of Flashable.SwitchFlash() - highlights the title bar
	 * while flashing is on.
	 */
	public void SwitchFlash(bool on)
		{
		flash = on;
		// When flashing stops, the bar goes back to the system caption colour.
		BackColor = flash ? Color.DarkOrange : SystemColors.ActiveCaption;
		}

	} // End of class TitleBar
} // End of namespace Flow
