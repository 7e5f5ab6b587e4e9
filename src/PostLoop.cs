/*
 * Draws and steps through a post-test loop in a flowchart: the body runs first, then the test, and
 * a true result jumps back along a left-hand arrow to the body's start. The constructor wires a
 * body sequence, a test and a set of arrows into child controls. OnLayout stacks them top to
 * bottom around a shared Center column, and Execute moves focus one element at a time.
 * Serialization writes the test before the body, and ReadXML1 reads them back in that order, so
 * the two must change together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Flow
{
	public class PostLoop : FlowStatement
	{
		#region Instance Variables

		private Test test;			// Test/condition

		private FlowSequence body;	// Body executes if test succeeds

		// Flow Arrows
		private Arrow entrance_arrow,
			tobody, frombody,
			fromtest, loopback, toentrance, exit_arrow;

		private ArrowLabel yes, no;	// Labels for conditional results

		#endregion

		/// <summary>
		/// Null arguments make the main constructor create a fresh Test and an empty FlowSequence.
		/// </summary>
		public PostLoop() : this(null, null) { }

		#region Cloning Methods

		public override FlowBase Clone()
		{
			// Copies go through the two-argument constructor, which reattaches the cloned body's
			// front and back to the new loop's own arrows.
			return new PostLoop((Test)test.Clone(), (FlowSequence)body.Clone());
		}

		#endregion

		#region Serialization Methods

		public override void WriteXML1(XmlTextWriter xout)
		{
			xout.WriteStartElement("postloop");
			test.WriteXML1(xout);
			body.WriteXML1(xout);
			xout.WriteEndElement();
		}

		public static PostLoop ReadXML1(XmlTextReader xin, Environment env)
		{
			if (xin.NodeType != XmlNodeType.Element || xin.Name != "postloop")
			{
				throw new Exception("Expected postloop on line " + xin.LineNumber);
			}

			// The reader must start on the postloop element; each FlowMain.Read advances past one
			// node so the next ReadXML1 call starts on its own element.
			FlowMain.Read(xin);	// Skip postloop

			Test exp = Test.ReadXML1(xin, env);
			FlowMain.Read(xin);	// Skip expression

			FlowSequence fseq = FlowSequence.ReadXML1(xin, env, false);

			PostLoop pl = new PostLoop(exp, fseq);

			// After the body, the next node must be the closing postloop tag, otherwise the input
			// is rejected with its line number.
			FlowMain.Read(xin);

			if (xin.NodeType != XmlNodeType.EndElement)
			{
				throw new Exception("Expected end of postloop on line " + xin.LineNumber);
			}

			return pl;
		}

		#endregion

		#region Initialization and Layout

		public PostLoop(Test c, FlowSequence b)
		{
			ResizeRedraw = true;
			SuspendLayout();

			yes = new ArrowLabel(true);
			no = new ArrowLabel(false);

			// Initialize test
			if (c == null)
			{
				test = new Test();
			}
			else
			{
				test = c;
			}

			// Initialize arrows
			entrance_arrow = new Arrow();
			entrance_arrow.Point = true;
			entrance = entrance_arrow;

			fromtest = new Arrow(Direction.None, Direction.Left, Direction.None);
			fromtest.Half = true;

			loopback = new Arrow(Direction.Left, Direction.Up, Direction.Right);
			toentrance = new Arrow(Direction.None, Direction.Right, Direction.Down);

			toentrance.Half = true;

			tobody = new Arrow();
			tobody.Half = true;

			frombody = new Arrow();
			frombody.Point = true;

			// Add body
			ArrowCtrl body_group = new ArrowGroup(fromtest, loopback, toentrance, tobody, yes);

			if (b == null)
			{
				body = new FlowSequence(body_group, frombody, null);
			}
			else
			{
				body = b;			// Body already exists; use that
				// A supplied body keeps its statements but has its front and back replaced so it
				// connects to this loop's arrows.
				body.Front = body_group;	// Update front (loop)
				body.Back = frombody;		// Update back (exit)
			}

			fromtest.Pair = toentrance;
			toentrance.Pair = fromtest;

			exit_arrow = new Arrow();
			// entrance and exit are not declared in this class; they are assigned here so the loop
			// presents its first and last arrows to whatever contains it.
			exit = new ArrowGroup(exit_arrow, no);

			// Add controls to group
			Controls.AddRange(new Control[] {
												yes, no,		// Yes/no labels
												entrance_arrow, tobody, body, frombody, // Main portion of flow
												test, fromtest,	// Test
												loopback, toentrance, exit_arrow		// Jump portions
											});

			ResumeLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Layout suspends and resumes the parent's layout, so nothing is placed until the loop
			// has a parent.
			if (Parent == null)
			{
				return;
			}

			Parent.SuspendLayout();

			// Resize arrows
			entrance_arrow.Length = FlowMain.Space;
			exit_arrow.Length = FlowMain.Space;
			// The jump arrow must clear the wider of body and test; e.g. body.Center 40,
			// test.Center 30 and Half 10 give toentrance 50 and fromtest 50 - 30 - 1 = 19.
			toentrance.Length = Math.Max(body.Center, test.Center) + FlowMain.Half;
			fromtest.Length = toentrance.Length - test.Center - 1;
			// The loopback spans from the test's midline up past the body, the frombody arrow and
			// the entrance gap.
			loopback.Length = FlowMain.Space + body.Height + frombody.Height + test.Height / 2 + 2;

			// Find width
			Center = loopback.Width + fromtest.Width + test.Center + FlowMain.Half;
			Width = Center + Math.Max(body.Width - body.Center, test.Width - test.Center) + FlowMain.Space;

			// Move arrows
			entrance_arrow.Top = 0;
			entrance_arrow.Left = Center - entrance_arrow.Center;

			toentrance.Top = entrance_arrow.Bottom - FlowMain.Pad;

			tobody.Top = toentrance.Bottom;
			tobody.Left = Center - tobody.Center;

			// Body
			body.Top = tobody.Bottom;
			body.Left = Center - body.Center;

			frombody.Top = body.Bottom;
			frombody.Left = Center - frombody.Center;

			// Test
			test.Top = frombody.Bottom;
			test.Left = Center - test.Center;

			fromtest.Top = test.Top + (test.Height / 2) - FlowMain.Pad;
			fromtest.Left = test.Left - fromtest.Width;

			yes.Left = test.Left - yes.Width;
			yes.Top = fromtest.Bottom - FlowMain.Pad;

			loopback.Top = fromtest.Bottom - loopback.Height;
			loopback.Left = fromtest.Left - loopback.Width;
			toentrance.Left = loopback.Right;

			exit_arrow.Top = test.Bottom;
			exit_arrow.Left = Center - exit_arrow.Center;
			no.Top = test.Bottom;
			no.Left = exit_arrow.Right - FlowMain.Pad;

			// Resize this
			Height = exit_arrow.Bottom;

			Parent.ResumeLayout();
		}
		#endregion

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			// Portray arms as being more important by making them bigger.
			yes.Font = no.Font = new Font(this.Font.FontFamily, (float)(this.Font.SizeInPoints * .7));
		}

		/// <summary>
		/// Highlights statement when search or cut results mark it.
		/// </summary>
		/// <param name="e">Event arguments--has Graphics object for PostLoop's area</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (!Mark && !Cut)
			{
				return;
			}

			Graphics g = e.Graphics;
			// Mark wins over Cut when both are set, so search highlighting shows blue.
			Pen mark = new Pen(Mark ? Color.MediumBlue : Color.Red);

			mark.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			g.DrawRectangle(mark, 0, 0, Width - 1, Height - 1);
			mark.Dispose();
		}

		/// <summary>
		/// Searches for variable and executes delegate if found
		/// </summary>
		/// <param name="var">Variable to search for</param>
		/// <param name="action">Method to call if variable found</param>
		public override void FindAllContaining(Variable var, EventHandler action)
		{
			if (test.TestExpr != null && test.TestExpr.Contains(var))
			{
				// The test control itself is reported as the match; the body is searched whether
				// or not the test matched.
				action(test, EventArgs.Empty);
			}
			body.FindAllContaining(var, action);
		}

		#region Execution and Interaction Methods

		/// <summary>
		/// Executes a single step of a post-test loop and shifts focus correctly
		/// </summary>
		/// <param name="focus">Currently focused control</param>
		public override void Execute(Control focus)
		{
			// Focus on any arrow or label leading into the body moves straight into the body;
			// frombody leads to the test, and the exit arrow or no label leaves the loop.
			if (focus == entrance_arrow || focus == tobody ||
				focus == fromtest || focus == loopback ||
				focus == toentrance || focus == yes)
			{
				body.Focus();
			}
			else if (focus == frombody)
			{
				test.Focus();
			}
			else if (focus == exit_arrow || focus == no)
			{
				((FlowSequence)Parent).MoveToNext(this);
			}
			else
			{
				// Any other focus, such as the test itself, evaluates the condition.
				if (test.TestExpr == null)
				{
					MessageBox.Show(this, "Unable to execute because condition not specified",
						"Empty Test", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					try
					{
						bool t = test.TestExpr.BoolVal;
						if (t)
						{
							// An empty body has nothing to focus, so a true result returns to the
							// test, which the next step evaluates again.
							if (body.Controls.Count > 0)
							{
								body.Focus();
							}
							else
							{
								test.Focus();
							}
						}
						else
						{
							((FlowSequence)Parent).MoveToNext(this);
						}
					}
					catch (UndefinedVarException ud)
					{
						MessageBox.Show(this, "Unable to execute because " + ud.Variable
							+ " is undefined", "Undefined Variable", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		public override void SequenceDone()
		{
			// Called when the body's last statement finishes, so control passes to the test,
			// matching the post-test order.
			test.Focus();
		}

		#endregion
	}
}
