/*
 * Draws a rectangular flowchart box that shows a Statement's text and sizes itself from that text.
 * It reads and writes the statement as a "command" XML element whose type attribute selects
 * output, input or assignment. Editing, cut, copy, delete and transform act on the parent
 * FlowStatement rather than on the box itself. Dragging with the left button carries that parent,
 * and focus sets or clears Mark on the enclosing FlowSequence.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace Flow
{
	/// <summary>
	/// A FlowControl rectangle that contains a statement
	/// </summary>
	public class Command : FlowControl
	{
		int textwidth;
		int textheight;
		Statement statement;

		/// <summary>
		/// Gets or sets the statement contained within the command
		/// </summary>
		public Statement Statement
		{
			get { return statement; }

			set
			{
				statement = value;

				// A null statement leaves empty text, so the box falls back to its minimum size.
				if (value == null)
				{
					Text = "";
				}
				else
				{
					Text = value.ToString();
				}

				// CalculateSize returns early while there is no Parent. A statement set before the
				// command is added keeps its old size until the font changes or the statement is
				// set again.
				CalculateSize();
				Invalidate();
			}
		}

		/// <summary>
		/// Creates a new command with no statement
		/// </summary>
		public Command() : base()
		{
			ContextMenu = FlowMain.CommandMenu;
		}

		///<inheritdoc/>
		public override FlowBase Clone()
		{
			Command x = new Command();
			// The clone holds the same Statement instance, not a copy of it.
			x.Statement = statement;
			return x;
		}

		/// <summary>
		/// Calculates the size of the box, given the statement text
		/// </summary>
		private void CalculateSize()
		{
			if (Parent == null)
			{
				return;
			}

			Graphics grfx = CreateGraphics();

			// FlowMain.MaxWidth is the wrap width, so long text wraps onto more lines and the box
			// grows taller instead of wider.
			SizeF tsize = grfx.MeasureString(Text, Font, FlowMain.MaxWidth);
			textwidth = (int)tsize.Width;
			textheight = (int)tsize.Height;

			grfx.Dispose();

			Parent.SuspendLayout();

			// Padding is one Space on each side, with a minimum of 6 by 3 Spaces. With Space 10,
			// text 35 wide gives max(60, 55) = 60, and text 100 wide gives 120.
			Width = System.Math.Max(6 * FlowMain.Space, (int)tsize.Width + 2 * FlowMain.Space);
			Center = Width/2;
			Height = System.Math.Max(3 * FlowMain.Space, (int)tsize.Height + 2 * FlowMain.Space);
			
			Parent.ResumeLayout();
		}

		/// <summary>
		/// Writes XML programming format v1.0
		/// </summary>
		/// <param name="xout">Stream to write XML to</param>
		/// <exception cref="System.IO.IOException">A streaming error occurred</exception>
		/// <exception cref="System.Xml.XmlException">The XML is not well-formed</exception>
		public override void WriteXML1(XmlTextWriter xout)
		{
			xout.WriteStartElement("command");

			// Only Output, Input and Assignment write content. A null or other statement writes an
			// empty command element with no type attribute.
			if (statement is Output)
			{
				Output output = (Output)statement;
				xout.WriteAttributeString("type", "output");
				// Endl is written lowercased as "true" or "false". ReadXML1 treats any value other
				// than "false" as true.
				xout.WriteAttributeString("endl", output.Endl.ToString().ToLower());
				xout.WriteElementString("value", output.Values.ToString());
			}
			else if (statement is Input)
			{
				Input input = (Input)statement;
				xout.WriteAttributeString("type", "input");
				xout.WriteElementString("prompt", input.Prompt.ToString());
				xout.WriteElementString("variable", input.Variable.ToString());
			}
			else if (statement is Assignment)
			{
				Assignment asn = (Assignment)statement;
				xout.WriteAttributeString("type", "assignment");
				xout.WriteElementString("lvalue", asn.LValue.ToString());
				xout.WriteElementString("rvalue", asn.RValue.ToString());
			}

			xout.WriteEndElement();
		}

		/// <summary>
		/// Reads XML programming format v1.0 from the specified stream
		/// </summary>
		/// <exception cref="System.Exception">The XML is invalid or not well-formed</exception>
		public static Command ReadXML1(XmlTextReader xin, Environment env)
		{
			Parser parser;
			Command com = new Command();

			// The reader must be positioned on the command start element. On success it is left on
			// the command's end element, or on the empty element itself.
			if (xin.NodeType != XmlNodeType.Element || xin.Name != "command")
			{
				throw new System.Exception("Expected command on line " + xin.LineNumber);
			}

			// An empty element yields a command with no statement. This matches what WriteXML1
			// writes for a null statement.
			if (!xin.IsEmptyElement)
			{
				switch(xin["type"])
				{
					case "output":
					{
						bool endl = xin["endl"] != "false";

						FlowMain.Read(xin);

						if (xin.NodeType != XmlNodeType.Element || xin.Name != "value")
						{
							throw new System.Exception("Expected value on line " + xin.LineNumber);
						}

						// ReadElementString consumes the whole child element, end tag included, so
						// the next FlowMain.Read reaches the following sibling.
						parser = new Parser(xin.ReadElementString(), env);

						com.Statement = new Output(parser.ParseList(), endl);
					}
						break;

					case "input":
					{
						FlowMain.Read(xin);

						if (xin.NodeType != XmlNodeType.Element || xin.Name != "prompt")
						{
							throw new System.Exception("Expected prompt on line " + xin.LineNumber);
						}

						parser = new Parser(xin.ReadElementString(), env);
						ExpressionList prompt = parser.ParseList();

						FlowMain.Read(xin);

						if (xin.NodeType != XmlNodeType.Element || xin.Name != "variable")
						{
							throw new System.Exception("Expected variable on line " + xin.LineNumber);
						}

						parser = new Parser(xin.ReadElementString(), env);
						// The as-cast gives null for any expression that is not a bare variable,
						// such as "x+1", and that case is reported as an error.
						Variable var = parser.Parse() as Variable;

						if (var == null)
						{
							throw new System.Exception("Not a variable on line " + xin.LineNumber);
						}

						com.Statement = new Input(prompt, var);
					}
						break;

					case "assignment":
					{
						FlowMain.Read(xin);

						if (xin.NodeType != XmlNodeType.Element || xin.Name != "lvalue")
						{
							throw new System.Exception("Expected lvalue on line " + xin.LineNumber);
						}

						parser = new Parser(xin.ReadElementString(), env);
						Variable lval = parser.Parse() as Variable;

						if (lval == null)
						{
							throw new System.Exception("Not a variable on line " + xin.LineNumber);
						}

						FlowMain.Read(xin);

						if (xin.NodeType != XmlNodeType.Element || xin.Name != "rvalue")
						{
							throw new System.Exception("Expected rvalue on line " + xin.LineNumber);
						}

						parser = new Parser(xin.ReadElementString(), env);
						Expression rval = parser.Parse();

						// The variable and expression types must match pairwise.
						// CommandStatement.Execute relies on this when it casts RValue to the type
						// that matches LValue. For example, a DoubleVar with a StringExpr is
						// rejected.
						if ((lval is DoubleVar && rval is DoubleExpr) ||
							(lval is StringVar && rval is StringExpr) ||
							(lval is BoolVar && rval is BoolExpr))
						{
							com.Statement = new Assignment(lval, rval);
						}
						else
						{
							throw new System.Exception("Type mismatch on line " + xin.LineNumber);
						}
					}
						break;

					default:
						throw new System.Exception("Unknown command type on line " + xin.LineNumber);
				}

				// After the last child element, the next node must close the command.
				FlowMain.Read(xin);

				if (xin.NodeType != XmlNodeType.EndElement)
				{
					throw new System.Exception("Expected end of command on line " + xin.LineNumber);
				}
			}

			// The returned command has no Parent yet, so its size is not computed here.
			return com;
		}

		/// <summary>
		/// Adjusts the size of the box
		/// </summary>
		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged(e);
			CalculateSize();
		}
	
		///<inheritdoc />
		protected override void OnPaint(PaintEventArgs pea)
		{
			DrawSelf(pea.Graphics, this.LineColor, this.TextColor, this.InnerColor);
			base.OnPaint(pea);
		}

		///<inheritdoc />
		public override void DrawImage(Graphics grfx)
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
 
			grfx.FillRectangle(ib, 0, 0, Width - 1, Height - 1);
			grfx.DrawRectangle(lp, 0, 0, Width - 1, Height - 1);

			StringFormat sf = new StringFormat();
			sf.Alignment = sf.LineAlignment = StringAlignment.Center;

			// The text rectangle is centred from the measured size. The extra pixel makes up for
			// the int truncation in CalculateSize.
			Rectangle tr = new Rectangle((Width - textwidth)/2, (Height - textheight)/2, textwidth + 1, textheight + 1);
			grfx.DrawString(Text, Font, tb, tr, sf);
			lp.Dispose(); tb.Dispose(); ib.Dispose(); sf.Dispose();
		}

		/// <summary>
		/// Cuts this statement from the program
		/// </summary>
		public void Cut()
		{
			// The parent FlowStatement is the unit that is removed and put on the clipboard.
			FlowStatement s = Parent as FlowStatement;

			if (s != null)
			{
				s.Remove();

				FlowMain.Clipboard = s;
			}
		}

		/// <summary>
		/// Copies this command to the clipboard
		/// </summary>
		public void Copy()
		{
			FlowStatement s = Parent as FlowStatement;

			if (s != null)
			{
				// Copy stores the live parent statement, not a clone.
				FlowMain.Clipboard = s;
			}
		}

		/// <summary>
		/// Deletes this command
		/// </summary>
		public void Delete()
		{
			// An empty command is deleted without confirmation.
			if (statement != null && MessageBox.Show(this, "Delete this statement?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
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
		/// Clears the current contents of this command
		/// </summary>
		public void Clear()
		{
			Statement = null;
		}

		/// <summary>
		/// Transforms this command into a non-command statement
		/// </summary>
		/// <param name="newstmt">New statement</param>
		public void Transform(FlowStatement newstmt)
		{
			// An empty command is transformed without confirmation.
			if (statement != null && MessageBox.Show(this, "Delete the contents of this command?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
			{
				return;
			}

			FlowStatement s = Parent as FlowStatement;

			if (s != null)
			{
				s.Transform(newstmt);
			}
		}

		/// <summary>
		/// Edits this command
		/// </summary>
		public void Edit()
		{
			// The dialog works against the containing environment, and the statement is replaced
			// only when the user chooses OK.
			CommandDlg dlg = new CommandDlg(ContainingEnvironment);

			if (statement != null)
			{
				dlg.Statement = statement;
			}

			if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				Statement = dlg.Statement;
			}
		}

		/// <summary>
		/// Updates any variables referenced in this command's statement
		/// </summary>
		public void UpdateText()
		{
			// Assigning the property to itself reruns the setter, which rebuilds Text from the
			// statement and resizes the box.
			Statement = Statement;
		}

		///<inheritdoc />
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (e.Button == MouseButtons.Left)
			{
				// The drag carries the parent statement under the "Flow.FlowStatement" format, not
				// the command.
				DataObject d = new DataObject("Flow.FlowStatement", Parent);

				DoDragDrop(d, DragDropEffects.Move | DragDropEffects.Copy);
			}
		}

		///<inheritdoc />
		protected override void OnDoubleClick(System.EventArgs e)
		{
			base.OnDoubleClick(e);
			Edit();
		}

		///<inheritdoc/>
		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);

			// Parent.Parent skips the command's own FlowStatement to reach the sequence holding
			// it.
			FlowSequence s = Parent.Parent as FlowSequence;
			if (s != null)
			{
				s.Mark = true;
			}
		}

		///<inheritdoc/>
		protected override void OnLostFocus(System.EventArgs e)
		{
			base.OnLostFocus(e);

			FlowSequence s = Parent.Parent as FlowSequence;
			if (s != null)
			{
				s.Mark = false;
			}
		}
	}
}
