/*
 * Shows and steps through a loop that checks its test before each pass. The test sits at the top,
 * a yes arrow leads down into a body sequence, and a group of arrows under the body runs back up
 * to the entrance. A no arrow leaves the test to the right and bends down to the exit. The body
 * gets the yes arrow as its Front and the loop-back group as its Back, so those arrows also act as
 * insertion points. Execute uses the focused part to decide the next step, and SequenceDone sends
 * control back to the test after the body's last statement.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
namespace Flow
{
    public class PreLoop : FlowStatement
    {        
        private Test test;
        private FlowSequence body;

        private Arrow entrance_arrow;
        private Arrow tobody, bodyhalf, frombody, loopback, toentrance;
        private Arrow fromtest, loopout, bendout;
        private Arrow exit_arrow;
        private ArrowLabel yes, no;

        public PreLoop() : this(null, null) { }
        /// <summary>
        /// Clones the test and body, then builds the loop around the copies; the constructor
        /// replaces the body's caps with this loop's arrows.
        /// </summary>
        public override FlowBase Clone() { return new PreLoop((Test)test.Clone(), (FlowSequence)body.Clone()); }

        public override void WriteXML1(XmlTextWriter xout)
        {
            xout.WriteStartElement("preloop");
            test.WriteXML1(xout);
            body.WriteXML1(xout);
            xout.WriteEndElement();
        }
        /// <summary>
        /// Reads the element children in a fixed order: a test, then the body sequence, then the
        /// preloop end tag. Anything else raises an exception with the line number. The body is
        /// read as a non-root sequence, so it keeps no environment of its own.
        /// </summary>
        public static PreLoop ReadXML1(XmlTextReader xin, Environment env)
        {
            if (xin.NodeType != XmlNodeType.Element || xin.Name != "preloop")
                throw new System.Exception("Expected preloop on line " + xin.LineNumber);

            FlowMain.Read(xin);
            Test test = Test.ReadXML1(xin, env);
            FlowMain.Read(xin);
            FlowSequence body = FlowSequence.ReadXML1(xin, env, false);
            PreLoop ploop = new PreLoop(test, body);
            FlowMain.Read(xin);
            if (xin.NodeType != XmlNodeType.EndElement)
                throw new System.Exception("Expected end of preloop on line " + xin.LineNumber);
            return ploop;
            
        }
        
        /// <summary>
        /// A null test or body is replaced by a new blank one.
        /// </summary>
        public PreLoop(Test c, FlowSequence b)
        {
            ResizeRedraw = true;
            SuspendLayout();

            yes = new ArrowLabel(true);
            no = new ArrowLabel(false);
            entrance_arrow = new Arrow();
            entrance_arrow.Point = true;
            this.entrance = entrance_arrow;
            if (c == null) { test = new Test(); } else test = c;
            tobody = new Arrow(); ArrowCtrl _yes = new ArrowGroup(tobody, yes);
            bodyhalf = new Arrow(); bodyhalf.Half = true;
            frombody = new Arrow(Direction.Down, Direction.Left, Direction.None);
            loopback = new Arrow(Direction.Left, Direction.Up, Direction.Right);
            toentrance = new Arrow(Direction.None, Direction.Right, Direction.None);
            toentrance.Half = true; toentrance.Point = true;
            // frombody and toentrance are each other's Pair, as are fromtest and bendout below.
            frombody.Pair = toentrance; toentrance.Pair = frombody;
            if (b == null)
                this.body = new FlowSequence(_yes,
                    new ArrowGroup(bodyhalf, frombody, loopback, toentrance), null);
            else 
            { 
                body = b; 
                // Assigning through Front and Back removes any start and stop caps from the body
                // and links the body's first and last statements to this loop's arrows.
                body.Front = _yes;
                body.Back = new ArrowGroup(bodyhalf, frombody, loopback, toentrance);
            }
                        
            fromtest = new Arrow(Direction.None, Direction.Right, Direction.None);
            loopout = new Arrow(Direction.Right, Direction.Down, Direction.Left);
            bendout = new Arrow(Direction.None, Direction.Left, Direction.Down);
            fromtest.Pair = bendout; bendout.Pair = fromtest;
            exit_arrow = new Arrow();
            exit_arrow.Half = true;
            this.exit = new ArrowGroup(fromtest, loopout, bendout, exit_arrow, no);
            // The labels come first in child order and so sit above the arrows in z-order. The
            // ArrowGroups are not added; only the arrows inside them are.
            Controls.AddRange(new Control[]{ yes, no,
                                             toentrance, entrance_arrow,
                                             test, tobody, body, bodyhalf, frombody, loopback,
                                             fromtest, loopout, bendout, exit_arrow});
            ResumeLayout();
        }
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Parent == null) return;
            Parent.SuspendLayout();

            entrance_arrow.Length = FlowMain.Space + FlowMain.Half;
            exit_arrow.Length = FlowMain.Half;

            // The loop-back path must clear whichever of the body and test reaches farther left of
            // center. frombody is one pixel longer so the two ends overlap.
            toentrance.Length = Math.Max(body.Center, test.Center) + FlowMain.Half;
            frombody.Length = toentrance.Length + 1;
            // The vertical loop-back edge spans every part stacked from the test down to the
            // bottom of the body's back arrows, plus padding.
            loopback.Length = FlowMain.Half + test.Height +
                tobody.Height + body.Height + bodyhalf.Height + FlowMain.Pad + 1;
            
            
            // The exit path must clear the body's right part. Example: body Width 80, Center 30
            // gives bendout length 50 + Half. A test with Width 60 and Center 30 then gives
            // fromtest length 20 + Half, so the test's right part plus fromtest covers the same
            // distance as bendout.
            bendout.Length = Math.Max(0, body.Width - body.Center) + FlowMain.Half;
            fromtest.Length = bendout.Length - (test.Width - test.Center);
            loopout.Length = test.Height/2 + tobody.Height + body.Height + bodyhalf.Height + frombody.Height + 2*FlowMain.Pad;

            // The left extent comes from the loop-back arrows and the right extent from the exit
            // arrows, so the test and body can be centered between them.
            Center = loopback.Width + frombody.Width - FlowMain.Pad + FlowMain.Half - 1;
            Width = Center + bendout.Width - FlowMain.Pad + loopout.Width + FlowMain.Half;
            
            entrance_arrow.Top = 0;
            entrance_arrow.Left = Center - entrance_arrow.Center;
            test.Top = entrance_arrow.Bottom;
            test.Left = Center - test.Center;
            tobody.Top = test.Bottom;
            tobody.Left = Center - tobody.Center;
            yes.Top = test.Bottom;
            yes.Left = tobody.Right - FlowMain.Pad;
            body.Top = tobody.Bottom;
            body.Left = Center - body.Center;
            bodyhalf.Top = body.Bottom;
            bodyhalf.Left = Center - bodyhalf.Center;
            frombody.Top = bodyhalf.Bottom;
            frombody.Left = Center - frombody.Width + FlowMain.Pad + 1;
            loopback.Top = frombody.Bottom - loopback.Height;
            loopback.Left = frombody.Left - loopback.Width;
            toentrance.Top = loopback.Top;
            toentrance.Left = Center - toentrance.Width;
            
            // fromtest leaves from the vertical middle of the test, and the no label sits just
            // above it.
            fromtest.Top = test.Top + test.Height/2 - FlowMain.Pad;
            fromtest.Left = test.Right;
            no.Left = test.Right;
            no.Top = fromtest.Top - no.Height + FlowMain.Pad;
            loopout.Top = fromtest.Top;
            loopout.Left = fromtest.Right;
            bendout.Left = Center - FlowMain.Pad;
            bendout.Top = loopout.Bottom - bendout.Height;
            exit_arrow.Top = bendout.Bottom;
            exit_arrow.Left = Center - exit_arrow.Center;
            Height = exit_arrow.Bottom;

            Parent.ResumeLayout();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Shrinks the yes and no labels to 70 percent of the statement font. Example: 10 pt
            // text gives 7 pt labels.
            yes.Font = no.Font = new Font(Font.FontFamily, (float)(Font.SizeInPoints * 0.7));
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws a dashed outline around the whole loop: blue when marked, red when only cut.
            if (Mark || Cut)
            {
                Graphics g = e.Graphics;
                using (Pen p = new Pen(Mark?Color.MediumBlue:Color.Red))
                {
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
                }
            }
        }
        /// <summary>
        /// Reports the test when its expression uses the variable, then searches the body.
        /// </summary>
        public override void FindAllContaining(Variable var, EventHandler action)
        {
            if ((test.TestExpr != null) && test.TestExpr.Contains(var))
                action(test, EventArgs.Empty);
            body.FindAllContaining(var, action);
        }
        /// <summary>
        /// Steps execution from whatever part of the loop has focus. The entrance and loop-back
        /// arrows lead to the test. The yes arrow leads into the body. The no and exit arrows hand
        /// control to the next statement in the parent sequence. Only a focused test is evaluated.
        /// </summary>
        public override void Execute(Control focus)
        {
            if (focus == entrance_arrow || focus == bodyhalf || focus == frombody || focus == loopback || focus == toentrance)
            {
                test.Focus();
                return;
            }
            if (focus == tobody || focus == yes)
            {
                body.Focus();
                return;
            }
            if (focus == fromtest || focus == loopout || focus == bendout || focus == exit_arrow || focus == no)
            {
                ((FlowSequence)Parent).MoveToNext(this);
                return;
            }
            
            if (test.TestExpr == null)
                MessageBox.Show(this, "Unable to execute because condition not specified", "Empty Test",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
            {
                try
                {
                    // A true result enters the body, whose Focus starts at its first statement. An
                    // empty body returns straight to the test. A false result leaves the loop.
                    bool test_result = test.TestExpr.BoolVal;
                    if (test_result)
                    {
                        if (body.Controls.Count > 0)
                            body.Focus();
                        else
                            this.test.Focus();
                    }
                    else
                        ((FlowSequence)Parent).MoveToNext(this);
                }
                catch (UndefinedVarException ex)
                {
                    MessageBox.Show(this, "Unable to execute because " + ex.Variable + " is undefined",
                        "Undefined Variable", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Called by the body's MoveToNext after its last statement; focusing the test again starts
        /// the next check.
        /// </summary>
        public override void SequenceDone()
        {
            test.Focus();
        }
    }
}
