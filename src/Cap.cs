using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	/// <summary>
	/// An oval FlowControl that says "Start" or "Stop" and is clickable
	/// </summary>
	public class Cap : FlowControl
	{
		///<summary>
		///Start or Stop
		///</summary>
		public enum CapType { Start, Stop };

		private CapType type;

		/// <summary>
		/// Gets the type of cap
		/// </summary>
		public CapType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Creates a new cap of the specified type
		/// </summary>
		public Cap(CapType type)
		{
			this.type = type;

			if (type == CapType.Start)
			{
				Text = "Start";
			}
			else
			{
				Text = "Stop";
			}
		}

		/// <summary>
		/// Adjusts the size of the cap when the font changes
		/// </summary>
		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged(e);

			Graphics grfx = CreateGraphics();

			// Width and height are measured from "Start" for both cap types, so Start and Stop
			// ovals always come out the same size whatever Text holds.
			SizeF tsize = grfx.MeasureString("Start", Font);
			SizeF xsize = grfx.MeasureString("X", Font);

			// One "X" width of padding on each side of the word keeps the text clear of the curved
			// ends of the ellipse.
			Width = (int)(tsize.Width + 2 * xsize.Width);
			// Center marks the horizontal midpoint that the containing statement lines up with its
			// arrows.
			Center = Width/2;
			Height = (int)(1.5 * tsize.Height);

			grfx.Dispose();
		}

		/// <summary>
		/// Paints the cap
		/// </summary>
		/// <param name="pea">Event args</param>
		protected override void OnPaint(PaintEventArgs pea)
		{
			DrawSelf(pea.Graphics, this.LineColor, this.TextColor, this.InnerColor);
			base.OnPaint(pea);
		}

		///<inheritdoc/>
		public override void DrawImage(System.Drawing.Graphics grfx)
		{
			DrawSelf(grfx, Color.Black, Color.Black, Color.White);
		}

		/// <summary>
		/// Does actual drawing
		/// </summary>
		/// <param name="grfx">Graphics context</param>
		/// <param name="line">Line color</param>
		/// <param name="text">Text color</param>
		/// <param name="inner">Inner color</param>
		protected void DrawSelf(Graphics grfx, Color line, Color text, Color inner)
		{
			Pen lp = new Pen(line);
			Brush tb = new SolidBrush(text);
			Brush ib = new SolidBrush(inner);
			// The width and height are one pixel smaller so the outline's right and bottom edges
			// fall inside the client area and are not clipped.
			Rectangle ec = new Rectangle(0, 0, Width - 1, Height - 1);
			StringFormat sf = new StringFormat();
			sf.Alignment = sf.LineAlignment = StringAlignment.Center;

			grfx.FillEllipse(ib, ec);
			grfx.DrawEllipse(lp, ec);
			grfx.DrawString(Text, Font, tb, ec, sf);
			lp.Dispose(); tb.Dispose(); ib.Dispose(); sf.Dispose();
		}
	}
}
