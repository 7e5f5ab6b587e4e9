using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace Flow
{
	/// <summary>
	/// A FlowControl diamond that holds the condition of a loop or branch
	/// </summary>
	public class Test : FlowControl
	{
		int textwidth;
		int textheight;
		BoolExpr testexpr;

		/// <summary>
		/// Gets or sets the condition; null while the test is empty
		/// </summary>
		public BoolExpr TestExpr
		{
			get { return testexpr; }

			set
			{
				testexpr = value;
				Text = value == null ? "" : value.ToString();
				CalculateSize();
				Invalidate();
			}
		}

		/// <summary>
		/// Creates a new empty test
		/// </summary>
		public Test() : base()
		{
			ContextMenu = FlowMain.TestMenu;
		}

		///<inheritdoc/>
		public override FlowBase Clone()
		{
			Test x = new Test();
			x.TestExpr = testexpr;
			return x;
		}

		/// <summary>
		/// Sizes the diamond so that the wrapped text fits inside it
		/// </summary>
		private void CalculateSize()
		{
			if (Parent == null)
			{
				return;
			}

			Graphics grfx = CreateGraphics();
			SizeF tsize = grfx.MeasureString(Text, Font, FlowMain.MaxWidth);
			textwidth = (int)tsize.Width;
			textheight = (int)tsize.Height;
			grfx.Dispose();

			Parent.SuspendLayout();

			// The text box fits in the diamond when its width over the diamond's width and its
			// height over the diamond's height add up to at most one.
			Height = System.Math.Max(3 * FlowMain.Space, textheight + 2 * FlowMain.Space);
			Width = System.Math.Max(6 * FlowMain.Space, textwidth * Height / (Height - textheight) + FlowMain.Space);
			Center = Width/2;

			Parent.ResumeLayout();
		}

		/// <summary>
		/// Writes XML programming format v1.0; an empty test is an empty element
		/// </summary>
		public override void WriteXML1(XmlTextWriter xout)
		{
			xout.WriteStartElement("test");
			if (testexpr != null)
			{
				xout.WriteString(testexpr.ToString());
			}
			xout.WriteEndElement();
		}

		/// <summary>
		/// Reads XML programming format v1.0 from the specified stream
		/// </summary>
		/// <exception cref="System.Exception">The XML is invalid or not well-formed</exception>
		public static Test ReadXML1(XmlTextReader xin, Environment env)
		{
			Test test = new Test();

			if (xin.NodeType != XmlNodeType.Element || xin.Name != "test")
			{
				throw new System.Exception("Expected test on line " + xin.LineNumber);
			}

			if (!xin.IsEmptyElement)
			{
				FlowMain.Read(xin);

				if (xin.NodeType == XmlNodeType.Text)
				{
					BoolExpr expr = new Parser(xin.Value, env).Parse() as BoolExpr;

					if (expr == null)
					{
						throw new System.Exception("Not a boolean expression on line " + xin.LineNumber);
					}

					test.TestExpr = expr;
					FlowMain.Read(xin);
				}

				if (xin.NodeType != XmlNodeType.EndElement)
				{
					throw new System.Exception("Expected end of test on line " + xin.LineNumber);
				}
			}

			return test;
		}

		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged(e);
			CalculateSize();
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
			DrawSelf(pea.Graphics, this.LineColor, this.TextColor, this.InnerColor);
			base.OnPaint(pea);
		}

		public override void DrawImage(Graphics grfx)
		{
			DrawSelf(grfx, Color.Black, Color.Black, Color.White);
		}

		/// <summary>
		/// Draws the diamond and its text
		/// </summary>
		protected void DrawSelf(Graphics grfx, Color line, Color text, Color inner)
		{
			Point[] pts = new Point[] {
				new Point(Width/2, 0), new Point(Width - 1, Height/2),
				new Point(Width/2, Height - 1), new Point(0, Height/2)};

			Pen lp = new Pen(line);
			Brush tb = new SolidBrush(text);
			Brush ib = new SolidBrush(inner);

			grfx.FillPolygon(ib, pts);
			grfx.DrawPolygon(lp, pts);

			StringFormat sf = new StringFormat();
			sf.Alignment = sf.LineAlignment = StringAlignment.Center;

			Rectangle tr = new Rectangle((Width - textwidth)/2, (Height - textheight)/2, textwidth + 1, textheight + 1);
			grfx.DrawString(Text, Font, tb, tr, sf);
			lp.Dispose(); tb.Dispose(); ib.Dispose(); sf.Dispose();
		}

		/// <summary>
		/// Cuts this test's statement from the program
		/// </summary>
		public void Cut()
		{
			FlowStatement s = Parent as FlowStatement;

			if (s != null)
			{
				s.Remove();
				FlowMain.Clipboard = s;
			}
		}

		/// <summary>
		/// Copies this test's statement to the clipboard
		/// </summary>
		public void Copy()
		{
			FlowStatement s = Parent as FlowStatement;

			if (s != null)
			{
				FlowMain.Clipboard = s;
			}
		}

		/// <summary>
		/// Deletes this test's statement
		/// </summary>
		public void Delete()
		{
			if (testexpr != null && MessageBox.Show(this, "Delete this statement?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
			{
				return;
			}

			FlowStatement s = Parent as FlowStatement;

			if (s != null)
			{
				s.Remove();
			}
		}

		/// <summary>
		/// Clears the condition
		/// </summary>
		public void Clear()
		{
			TestExpr = null;
		}

		/// <summary>
		/// Edits the condition
		/// </summary>
		public void Edit()
		{
			TestDlg dlg = new TestDlg(ContainingEnvironment);

			if (testexpr != null)
			{
				dlg.TestExpr = testexpr;
			}

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				TestExpr = dlg.TestExpr;
			}
		}

		/// <summary>
		/// Rebuilds the text after a variable in the condition was renamed
		/// </summary>
		public void UpdateText()
		{
			TestExpr = TestExpr;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (e.Button == MouseButtons.Left)
			{
				DoDragDrop(new DataObject("Flow.FlowStatement", Parent), DragDropEffects.Move | DragDropEffects.Copy);
			}
		}

		protected override void OnDoubleClick(System.EventArgs e)
		{
			base.OnDoubleClick(e);
			Edit();
		}

		/// <summary>
		/// The statement of a focused test is marked
		/// </summary>
		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);
			((FlowStatement)Parent).Mark = true;
		}

		protected override void OnLostFocus(System.EventArgs e)
		{
			base.OnLostFocus(e);
			((FlowStatement)Parent).Mark = false;
		}
	}
}
