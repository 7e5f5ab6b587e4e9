using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	public class Screen : UserControl
	{
		/// <summary>
		/// A run of text drawn with one brush. endl ends the line after it.
		/// </summary>
		protected struct Segment {
			public String str;
			public SizeF size;
			public Brush brush;
			public bool endl;
		}

		protected ArrayList segs;
		protected Size caretsize;
		protected int charcount, linecount;

		public Screen() {
			TabStop=false;
			AutoScroll=true;
			ResizeRedraw=true;
			BackColor=Color.Black;
			ForeColor=Color.White;
			Font=new Font(FontFamily.GenericMonospace, 12);
			segs=new ArrayList();
			charcount=linecount=0;
		}

		public void Clear() {
			segs.Clear();
			charcount=linecount=0;
			Invalidate();
		}

		/// <summary>
		/// Appends the value of expr as text, ending the line after it when endl is true, and
		/// scrolls to the bottom. The value is read first, so an undefined variable changes nothing.
		/// </summary>
		public void Output(Expression expr, bool endl, Brush brush) {
			Segment seg;
			seg.str=StringConcat.Text(expr);
			seg.brush=brush;
			seg.endl=endl;
			Graphics gr=CreateGraphics();
			// Trailing spaces count, so a prompt such as "x: " keeps its gap before the next text.
			seg.size=gr.MeasureString(seg.str, Font, PointF.Empty, new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
			gr.Dispose();
			segs.Add(seg);
			// Same layout as OnPaint: lines advance by the tallest segment so far.
			float x=0, w=0, y=0, h=0;
			foreach (Segment s in segs) {
				h=Math.Max(h, s.size.Height);
				x+=s.size.Width;
				w=Math.Max(w, x);
				if (s.endl) {
					x=0;
					y+=h;
				}
			}
			if (!endl) y+=h;
			AutoScrollMinSize=new Size((int)Math.Ceiling(w), (int)Math.Ceiling(y));
			AutoScrollPosition=new Point(0, AutoScrollMinSize.Height);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);
			Graphics gr=e.Graphics;
			float x=AutoScrollPosition.X;
			// Text is anchored to the bottom. When the content is shorter than the control,
			// drawing starts lower so the last line sits at the bottom edge.
			float y=Math.Max(0, Height-AutoScrollMinSize.Height)+AutoScrollPosition.Y;
			if (HScroll) y-=SystemInformation.HorizontalScrollBarHeight;
			float h=0;
			Segment seg;
			int i;
			for (i=0; i<segs.Count; i++) {
				seg=(Segment) segs[i];
				gr.DrawString(seg.str, Font, seg.brush, x, y);
				h=Math.Max(h, seg.size.Height);
				if (seg.endl) {
					x=AutoScrollPosition.X;
					y+=h;
				} else x+=seg.size.Width;
			}
		}
	}
}
