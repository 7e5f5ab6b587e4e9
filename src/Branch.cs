using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
namespace Flow
{
    /// <summary>
    /// Decision: the entrance leads to the test, yes goes down through the yes arm, and no goes
    /// right and down, through the no arm of a two-way branch, then back left to meet the yes arm
    /// at the exit. A one-way branch has no statements on its no arm.
    /// </summary>
    public class Branch : FlowStatement
    {
        private Test test;
        private FlowSequence yesbody, nobody;

        private Arrow entrance_arrow;
        private Arrow toyes, fromyes;
        private Arrow fromtest, tono, fromno, bendin;
        private Arrow exit_arrow;
        private ArrowLabel yes, no;

        public Branch() : this(false) { }
        public Branch(bool oneway) : this(null, null, null, oneway) { }
        /// <summary>
        /// The test and arms are cloned, and the arrows are rebuilt by the constructor.
        /// </summary>
        public override FlowBase Clone()
        {
            return new Branch((Test)test.Clone(), (FlowSequence)yesbody.Clone(),
                nobody == null ? null : (FlowSequence)nobody.Clone(), nobody == null);
        }

        public override void WriteXML1(XmlTextWriter xout)
        {
            xout.WriteStartElement("branch");
            test.WriteXML1(xout);
            yesbody.WriteXML1(xout);
            if (nobody != null) nobody.WriteXML1(xout);
            xout.WriteEndElement();
        }
        /// <summary>
        /// The test, the yes arm, and for a two-way branch the no arm, in that order.
        /// </summary>
        public static Branch ReadXML1(XmlTextReader xin, Environment env)
        {
            if (xin.NodeType != XmlNodeType.Element || xin.Name != "branch")
                throw new System.Exception("Expected branch on line " + xin.LineNumber);

            FlowMain.Read(xin);
            Test test = Test.ReadXML1(xin, env);
            FlowMain.Read(xin);
            FlowSequence yesbody = FlowSequence.ReadXML1(xin, env, false);
            FlowSequence nobody = null;
            FlowMain.Read(xin);
            if (xin.NodeType == XmlNodeType.Element)
            {
                nobody = FlowSequence.ReadXML1(xin, env, false);
                FlowMain.Read(xin);
            }
            if (xin.NodeType != XmlNodeType.EndElement)
                throw new System.Exception("Expected end of branch on line " + xin.LineNumber);
            return new Branch(test, yesbody, nobody, nobody == null);
        }

        public Branch(Test c, FlowSequence y, FlowSequence n, bool oneway)
        {
            ResizeRedraw = true;
            SuspendLayout();

            yes = new ArrowLabel(true);
            no = new ArrowLabel(false);
            entrance_arrow = new Arrow();
            entrance_arrow.Point = true;
            this.entrance = entrance_arrow;
            if (c == null) { test = new Test(); } else test = c;

            toyes = new Arrow();
            fromyes = new Arrow(); fromyes.Half = true;
            yesbody = Arm(y, new ArrowGroup(toyes, yes), fromyes);

            fromtest = new Arrow(Direction.None, Direction.Right, Direction.None);
            tono = new Arrow(Direction.Right, Direction.Down, Direction.None);
            fromno = new Arrow(Direction.None, Direction.Down, Direction.Left);
            fromno.Half = true;
            bendin = new Arrow(Direction.None, Direction.Left, Direction.Down);
            exit_arrow = new Arrow();
            exit_arrow.Half = true;
            // Without a no arm, the whole no path leads to the exit.
            if (oneway)
                this.exit = new ArrowGroup(fromtest, tono, fromno, bendin, exit_arrow, no);
            else
            {
                nobody = Arm(n, new ArrowGroup(fromtest, tono, no), new ArrowGroup(fromno, bendin));
                this.exit = exit_arrow;
            }

            // The yes arm's last arrow is placed ahead of bendin so that it is drawn over the
            // corner where the two paths meet.
            Controls.AddRange(new Control[]{ yes, no, entrance_arrow, test, toyes, yesbody, fromyes,
                                             fromtest, tono, fromno, bendin, exit_arrow});
            if (nobody != null) Controls.Add(nobody);
            ResumeLayout();
        }
        /// <summary>
        /// A new arm holds an empty command; a given one has its ends replaced with this branch's
        /// arrows.
        /// </summary>
        private static FlowSequence Arm(FlowSequence arm, ArrowCtrl front, ArrowCtrl back)
        {
            if (arm == null) return new FlowSequence(front, back, null);
            arm.Front = front;
            arm.Back = back;
            return arm;
        }
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Parent == null) return;
            Parent.SuspendLayout();

            entrance_arrow.Length = FlowMain.Space;
            exit_arrow.Length = FlowMain.Half;

            // The yes arm runs down the center; the no arm's line runs right of whatever the test
            // and yes arm take up.
            Center = Math.Max(test.Center, yesbody.Center) + FlowMain.Half;
            int nocenter = Center + Math.Max(test.Width - test.Center, yesbody.Width - yesbody.Center)
                + FlowMain.Space + FlowMain.Half + (nobody == null ? 0 : nobody.Center);
            Width = nocenter + (nobody == null ? FlowMain.Pad + 1 : nobody.Width - nobody.Center) + FlowMain.Half;

            entrance_arrow.Top = 0;
            entrance_arrow.Left = Center - entrance_arrow.Center;
            test.Top = entrance_arrow.Bottom;
            test.Left = Center - test.Center;
            toyes.Top = test.Bottom;
            toyes.Left = Center - toyes.Center;
            yes.Top = test.Bottom;
            yes.Left = toyes.Right - FlowMain.Pad;
            yesbody.Top = toyes.Bottom;
            yesbody.Left = Center - yesbody.Center;

            fromtest.Top = test.Top + test.Height/2 - FlowMain.Pad;
            fromtest.Left = test.Right;
            fromtest.Length = nocenter - FlowMain.Pad - test.Right;
            no.Left = test.Right;
            no.Top = fromtest.Top - no.Height + FlowMain.Pad;
            tono.Top = fromtest.Top;
            tono.Left = nocenter - FlowMain.Pad;
            tono.Length = yesbody.Top - tono.Top - FlowMain.Pad;
            int nobottom = tono.Bottom;
            if (nobody != null)
            {
                nobody.Top = tono.Bottom;
                nobody.Left = nocenter - nobody.Center;
                nobottom = nobody.Bottom;
            }

            // The paths meet on the line of bendin, below the longer arm.
            int join = Math.Max(yesbody.Bottom, nobottom) + FlowMain.Half;
            fromyes.Top = yesbody.Bottom;
            fromyes.Left = Center - fromyes.Center;
            fromyes.Length = join - yesbody.Bottom;
            fromno.Top = nobottom;
            fromno.Left = nocenter - FlowMain.Pad;
            fromno.Length = join - nobottom + 1;
            bendin.Top = join - FlowMain.Pad;
            bendin.Left = Center - FlowMain.Pad;
            bendin.Length = nocenter - Center - FlowMain.Pad;
            exit_arrow.Top = bendin.Bottom;
            exit_arrow.Left = Center - exit_arrow.Center;
            Height = exit_arrow.Bottom;

            Parent.ResumeLayout();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            yes.Font = no.Font = new Font(Font.FontFamily, (float)(Font.SizeInPoints * 0.7));
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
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
        public override void FindAllContaining(Variable var, EventHandler action)
        {
            if ((test.TestExpr != null) && test.TestExpr.Contains(var))
                action(test, EventArgs.Empty);
            yesbody.FindAllContaining(var, action);
            if (nobody != null) nobody.FindAllContaining(var, action);
        }
        /// <summary>
        /// Focus marks the step position: from the entrance, evaluate the test next; from an arm's
        /// first arrow, run that arm; from the arrows after the arms, leave the branch. Otherwise
        /// the test itself is evaluated.
        /// </summary>
        public override void Execute(Control focus)
        {
            if (focus == entrance_arrow)
            {
                test.Focus();
                return;
            }
            if (focus == toyes || focus == yes)
            {
                EnterArm(yesbody);
                return;
            }
            if (nobody != null && (focus == fromtest || focus == tono || focus == no))
            {
                EnterArm(nobody);
                return;
            }
            if (focus != test)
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
                    EnterArm(test.TestExpr.BoolVal ? yesbody : nobody);
                }
                catch (UndefinedVarException ex)
                {
                    MessageBox.Show(this, "Unable to execute because " + ex.Variable + " is undefined",
                        "Undefined Variable", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// An arm that is missing or empty is passed over.
        /// </summary>
        private void EnterArm(FlowSequence arm)
        {
            if (arm != null && arm.Controls.Count > 0)
                arm.Focus();
            else
                ((FlowSequence)Parent).MoveToNext(this);
        }
        /// <summary>
        /// When an arm finishes, the branch is done.
        /// </summary>
        public override void SequenceDone()
        {
            ((FlowSequence)Parent).MoveToNext(this);
        }
    }
}
