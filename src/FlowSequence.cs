/*
 * Holds a vertical chain of flow statements as child controls, in order from first to last, and
 * keeps their arrows linked as statements are inserted, removed, replaced or read from XML. Each
 * end of the chain is either an arrow handed in by the owning statement (Front, Back) or a start
 * or stop cap added inside the sequence. Every link gets an InsertRequest delegate that knows the
 * sequence and its position, so using an arrow later calls back into InsertFront, InsertBack or
 * InsertAfter. OnLayout stacks the children on a shared center line. MoveToNext and SequenceDone
 * carry step-by-step execution from one statement to the next and out to the parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
namespace Flow
{
    public class FlowSequence : FlowBase
    {
        /// <summary>
        /// Mark and Cut only store display state; setting either one forces a repaint, and Cut also
        /// greys the background.
        /// </summary>
        private bool mark = false, cut = false;

        protected Environment env;

        public bool Mark { get { return mark; } set { mark = value; Invalidate(false); } }
        public bool Cut { get { return cut; } set { cut = value; if (cut) BackColor = Color.LightGray; else ResetBackColor(); Invalidate(false); } }
        /// <summary>
        /// Controls also holds the start cap when Front is null and the stop cap when Back is null,
        /// so each missing end arrow takes one off the total; the result never goes below zero.
        /// </summary>
        public int Count { get { int count = Controls.Count; if (Front == null) count--; if (Back == null) count--; return count < 0 ? 0 : count; } }

        /// <summary>
        /// Looks for the child statement that holds the focus and asks it for its own focused
        /// control; returns null if no child has focus.
        /// </summary>
        public FlowControl GetFocusedControl()
        {
            foreach (Control child in Controls)
                if (child.ContainsFocus) return ((FlowStatement)child).GetFocusedControl();
            return null;
        }

        /// <summary>
        /// A sequence built with an environment uses that one; otherwise it falls back to the base
        /// lookup. ReadXML1 gives an environment only to the root sequence.
        /// </summary>
        public override Environment ContainingEnvironment
        {
            get
            {
                if (env != null) return env;
                return base.ContainingEnvironment;
            }
        }

        private CapStatement startcap, stopcap;

        private ArrowCtrl front, back;
        /// <summary>
        /// Swapping the front arrow rewires the first link. A non-null value replaces either the
        /// old arrow or the start cap (whose exit is dissolved and which is removed). Null
        /// dissolves the arrow and puts the start cap back at index 0.
        /// </summary>
        public ArrowCtrl Front
        {
            get { return front; }
            set
            {
                if (front != value)
                {
                    SuspendLayout();
                    if (value != null)
                    {
                        if (front != null)
                            front.Disolve();
                        else
                        {
                            startcap.Exit.Disolve();
                            Controls.Remove(startcap);
                        }
                        front = value;
                        // With the start cap removed, Controls[0] is the first statement, or the
                        // stop cap. If no controls are left, the new front links straight to the
                        // back arrow.
                        if (Controls.Count > 0)
                        {
                            FlowStatement next = (FlowStatement)Controls[0];
                            front.Attach(next.Entrance, FrontInsertion());
                        }
                        else
                            front.Attach(back, FrontInsertion());
                    }
                    else
                    {
                        front.Disolve();
                        front = value;
                        startcap.Parent = this;
                        // BringToFront puts the cap at child index 0, so the statement that used
                        // to be first is now at index 1.
                        startcap.BringToFront();
                        if (Controls.Count > 1)
                        {
                            FlowStatement next = (FlowStatement)Controls[1];
                            startcap.Exit.Attach(next.Entrance, MidInsertion(startcap));
                        }
                        else
                            startcap.Exit.Attach(back, BackInsertion());
                    }
                    ResumeLayout();
                }
            }
        }
        /// <summary>
        /// Mirrors Front for the bottom end. A new arrow replaces the old one or the stop cap; null
        /// restores the stop cap as the last child and links the statement before it.
        /// </summary>
        public ArrowCtrl Back
        {
            get { return back; }
            set
            {
                if (back != value)
                {
                    SuspendLayout();
                    if (value != null)
                    {
                        if (back != null)
                            back.Disolve();
                        else
                        {
                            stopcap.Entrance.Disolve();
                            Controls.Remove(stopcap);
                        }
                        back = value;
                        if (Controls.Count > 0)
                        {
                            FlowStatement next = (FlowStatement)Controls[Controls.Count - 1];
                            next.Exit.Attach(back, BackInsertion());
                        }
                        else
                            front.Attach(back, FrontInsertion());
                    }
                    else
                    {
                        back.Disolve();
                        back = value;
                        stopcap.Parent = this;
                        // SendToBack makes the stop cap the last child, so the statement that used
                        // to be last is now at Count - 2.
                        stopcap.SendToBack();
                        if (Controls.Count > 1)
                        {
                            FlowStatement prev = (FlowStatement)Controls[Controls.Count - 2];
                            prev.Exit.Attach(stopcap.Entrance, MidInsertion(prev));
                        }
                        else
                            front.Attach(stopcap.Entrance, FrontInsertion());
                    }
                    ResumeLayout();
                }
            }
        }

        public FlowSequence(ArrowCtrl front, ArrowCtrl back, Environment env) : this(front, back, env, false) { }
        /// <summary>
        /// Sets Parent in the order start cap, placeholder command, stop cap, so the child order
        /// matches the top-to-bottom order. A missing end arrow is replaced by its cap. Unless
        /// empty is true, one blank command is put between the ends.
        /// </summary>
        public FlowSequence(ArrowCtrl front, ArrowCtrl back, Environment env, bool empty)
        {
            SuspendLayout();
            this.env = env;
            Width = 0; Height = 0;
            startcap = new CapStatement(Cap.CapType.Start);
            stopcap = new CapStatement(Cap.CapType.Stop);
            if (front == null)
                startcap.Parent = this;
            else
                this.front = front;
            CommandStatement empty_command = null;
            if (!empty)
            {
                empty_command = new CommandStatement();
                empty_command.Parent = this;
            }
            if (back == null)
                stopcap.Parent = this;
            else
                this.back = back;
            if (!empty)
            {
                if (Front != null)
                    front.Attach(empty_command.Entrance, FrontInsertion());
                else
                    startcap.Exit.Attach(empty_command.Entrance, MidInsertion(startcap));
                if (Back != null)
                    empty_command.Exit.Attach(Back, BackInsertion());
                else
                    empty_command.Exit.Attach(stopcap.Entrance, MidInsertion(empty_command));
            }
            else
            {
                // In an empty sequence the two ends link directly, which gives four cases
                // depending on which end arrows were passed in.
                if ((Front != null) && (Back != null))
                    Front.Attach(Back, FrontInsertion());
                else if ((Front != null) && (Back == null))
                    Front.Attach(stopcap.Entrance, FrontInsertion());
                else if (Back != null)
                    startcap.Exit.Attach(Back, BackInsertion());
                else
                    startcap.Exit.Attach(stopcap.Entrance, MidInsertion(startcap));
            }
            ResumeLayout();
        }
        /// <summary>
        /// Deep copy. Every statement except the caps is cloned and chained from a fresh start cap
        /// to a fresh stop cap. The copy therefore always begins with both caps and no end arrows;
        /// a caller such as PreLoop.Clone can then swap in arrows through Front and Back.
        /// </summary>
        public FlowSequence(FlowSequence copy, Environment env)
        {
            SuspendLayout();
            this.env = env;
            Width = 0; Height = 0;
            startcap = new CapStatement(Cap.CapType.Start);
            stopcap = new CapStatement(Cap.CapType.Stop);
            startcap.Parent = this;
            FlowStatement prev = startcap;
            foreach (FlowStatement stmt in copy.Controls)
            {
                if ((stmt != copy.startcap) && (stmt != copy.stopcap))
                {
                    FlowStatement child = (FlowStatement)stmt.Clone();
                    child.Parent = this;
                    prev.Exit.Attach(child.Entrance, MidInsertion(prev));
                    prev = child;
                }
            }
            stopcap.Parent = this;
            prev.Exit.Attach(stopcap.Entrance, MidInsertion(prev));
            ResumeLayout();
        }

        /// <summary>
        /// Centers all statements on one vertical line. Center is the widest left part and Width
        /// adds the widest right part. Example: children with (Center 20, Width 50) and (Center 30,
        /// Width 40) give Center 30 and Width 30 + max(30, 10) = 60, and the first child gets Left
        /// 10.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs lea)
        {
            base.OnLayout(lea);
            if (Parent == null) return;
            // The parent's layout is suspended while this sequence changes its own size, and
            // resumed at the end.
            Parent.SuspendLayout();
            int height = 0, center = 0, ch_width = 0;
            FlowStatement child;
            foreach (Control ctrl in Controls)
                if ((child = ctrl as FlowStatement) != null)
                {
                    center = Math.Max(child.Center, center);
                    ch_width = Math.Max(child.Width - child.Center, ch_width);
                    height += child.Height;
                }
            Center = center;
            Width = center + ch_width;
            Height = height;
            height = 0;
            foreach (Control ctrl in Controls)
                if ((child = ctrl as FlowStatement) != null)
                {
                    child.Left = Center - child.Center;
                    child.Top = height;
                    height += child.Height;
                }
            Parent.ResumeLayout();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            // Layout is suspended while the base handler passes the font change on, so the
            // children are rearranged once when it resumes.
            SuspendLayout();
            base.OnFontChanged(e);
            ResumeLayout();
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A click on the sequence's own area does not call base; focus moves to NextFocus when
            // that is set.
            Control ctrl;
            if ((ctrl = NextFocus) != null)
                ctrl.Focus();
        }
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
        /// <summary>
        /// Focusing the sequence starts it at its first statement, as on its first entry, and
        /// not at the statement focused in it last (which Mono keeps as the ActiveControl).
        /// </summary>
        public new bool Focus()
        {
            return SelectNextControl(null, true, true, true, false) || base.Focus();
        }

        /// <summary>
        /// Copies with this sequence's own environment field, not the inherited one.
        /// </summary>
        public override FlowBase Clone() { return new FlowSequence(this, env); }

        public override void WriteXML1(XmlTextWriter xout)
        {
            // Caps are not written, so only real statements reach the XML. WriteFullEndElement
            // always writes a separate end tag, even for an empty sequence.
            xout.WriteStartElement("sequence");
            foreach (FlowStatement fs in Controls)
                if (fs != startcap && fs != stopcap) fs.WriteXML1(xout);
            xout.WriteFullEndElement();
        }
        public static FlowSequence ReadXML1(XmlTextReader xin, Environment env, bool root)
        {
            if (xin.NodeType != XmlNodeType.Element || xin.Name != "sequence")
                throw new System.Exception("Expected sequence on line " + xin.LineNumber);
            // Constructing with null ends and empty false gives start cap, blank command, stop
            // cap; the blank command at index 1 is removed at once. Only the root sequence keeps
            // the environment, but the statements read below still get env.
            FlowSequence fseq = new FlowSequence(null, null, root ? env : null);
            fseq.Remove((FlowStatement)fseq.Controls[1]);
            FlowStatement prev = fseq.startcap;
            // Reads sibling elements until the sequence's end tag. Each statement is placed after
            // the previous one, starting just after the start cap, so document order is kept.
            while (FlowMain.Read(xin) && xin.NodeType != XmlNodeType.EndElement)
            {
                FlowStatement fs;
                switch (xin.Name)
                {
                    case "command": fs = CommandStatement.ReadXML1(xin, env); break;
                    case "branch": fs = Branch.ReadXML1(xin, env); break;
                    case "preloop": fs = PreLoop.ReadXML1(xin, env); break;
                    case "postloop": fs = PostLoop.ReadXML1(xin, env); break;
                    default: throw new System.Exception("Unknown statement type on line " + xin.LineNumber);
                }
                fseq.InsertAfter(fs, prev);
                prev = fs;
            }
            return fseq;
        }

        //delegate calls
        public delegate void InsertRequest(FlowStatement statement);
        /// <summary>
        /// Binds a sequence and, for middle links, the statement before the link. Each arrow's
        /// delegate then inserts at the place where that arrow sits.
        /// </summary>
        private class Insertion
        {
            private readonly FlowSequence owner;
            private readonly FlowStatement after;
            public Insertion(FlowSequence owner, FlowStatement after)
            {
                this.owner = owner;
                this.after = after;
            }
            public void CallInsertFront(FlowStatement statement) { owner.InsertFront(statement); }
            public void CallInsertBack(FlowStatement statement) { owner.InsertBack(statement); }
            public void CallInsertAfter(FlowStatement statement) { owner.InsertAfter(statement, after); }
        }

        //Used to change the contents of the sequence. Adjust size and keep all arrowctrl's connected.
        public void InsertFront(FlowStatement insert)
        {
            if (front == null) return;
            SuspendLayout();
            front.Disolve();
            insert.Parent = this;
            insert.BringToFront();
            // BringToFront moved insert to index 0, so Controls[1] is the old first child. When
            // nothing else is there, insert links straight to the back arrow.
            if (Controls.Count > 1)
            {
                FlowStatement next = (FlowStatement)Controls[1];
                insert.Exit.Attach(next.Entrance, MidInsertion(insert));
            }
            else insert.Exit.Attach(back, BackInsertion());
            front.Attach(insert.Entrance, FrontInsertion());
            ResumeLayout();
            UpdateTabIndexes();
            insert.Focus();
            TabStop = true;
        }
        public void InsertBack(FlowStatement insert)
        {
            // Mirrors InsertFront: does nothing while the stop cap holds the bottom. Otherwise
            // insert becomes the last child and links between the old last child and the back
            // arrow.
            if (back == null) return;
            SuspendLayout();
            back.Disolve();
            insert.Parent = this;
            insert.SendToBack();
            if (Controls.Count > 1)
            {
                FlowStatement prev = (FlowStatement)Controls[Controls.Count - 2];
                prev.Exit.Attach(insert.Entrance, MidInsertion(prev));
            }
            else front.Attach(insert.Entrance, FrontInsertion());
            insert.Exit.Attach(back, BackInsertion());
            ResumeLayout();
            UpdateTabIndexes();
            insert.Focus();
            TabStop = true;
        }
        /// <summary>
        /// Expects a control after `after`, which Controls[index + 1] reads; in ReadXML1 the stop
        /// cap is always that control. Setting Parent adds insert at the end, so SetChildIndex then
        /// moves it to just after `after`.
        /// </summary>
        public void InsertAfter(FlowStatement insert, FlowStatement after)
        {
            SuspendLayout();
            int index = Controls.GetChildIndex(after);
            FlowStatement next = (FlowStatement)Controls[index + 1];
            after.Exit.Disolve();
            insert.Parent = this;
            after.Exit.Attach(insert.Entrance, MidInsertion(after));
            insert.Exit.Attach(next.Entrance, MidInsertion(insert));
            Controls.SetChildIndex(insert, index+1);
            ResumeLayout();
            UpdateTabIndexes();
            insert.Focus();
            TabStop = true;
        }
        /// <summary>
        /// Makes tab order follow child order, so tabbing walks the chain from top to bottom.
        /// </summary>
        public void UpdateTabIndexes()
        {
            int tabindex = 0;
            foreach (Control ctrl in this.Controls) ctrl.TabIndex = tabindex++;
        }
        /// <summary>
        /// The index is read before the statement leaves Controls. The neighbours are then relinked
        /// by position: the only child links front to back; the first child links front to the
        /// next; the last links the previous to back; a middle child links its two neighbours.
        /// </summary>
        public void Remove(FlowStatement stmt)
        {
            SuspendLayout();
            int index = Controls.GetChildIndex(stmt);
            stmt.Entrance.Disolve();
            stmt.Exit.Disolve();
            if (Controls.Count == 1)
                front.Attach(back, FrontInsertion());
            else if (index == 0)
            {
                FlowStatement next = (FlowStatement)Controls[1];
                front.Attach(next.Entrance, FrontInsertion());
            }
            else if (index == Controls.Count - 1)
            {
                FlowStatement prev = (FlowStatement)Controls[Controls.Count - 2];
                prev.Exit.Attach(back, BackInsertion());
            }
            else
            {
                FlowStatement prev = (FlowStatement)Controls[index - 1], next = (FlowStatement)Controls[index + 1];
                prev.Exit.Attach(next.Entrance, MidInsertion(prev));
            }
            stmt.Parent = null;
            // After removal the control that followed now sits at the same index and gets the
            // focus; otherwise the new last child gets it, or the parent when the sequence is
            // empty.
            if (Controls.Count > index) Controls[index].Focus();
            else if (Controls.Count > 0) Controls[Controls.Count-1].Focus();
            else Parent.Focus();
            ResumeLayout();
            TabStop = Controls.Count > 0;
        }
        /// <summary>
        /// Replaces a statement in place, keeping its index and tab index, and relinks it to its
        /// neighbours. Caps are never replaced. Index 0 and the last index use Front and Back.
        /// </summary>
        public void Transform(FlowStatement stmt, FlowStatement newstmt)
        {
            if (stmt == startcap || stmt == stopcap) return;
            SuspendLayout();
            int index = Controls.GetChildIndex(stmt);
            stmt.Entrance.Disolve();
            stmt.Exit.Disolve();
            Controls.Remove(stmt);
            Controls.Add(newstmt);
            Controls.SetChildIndex(newstmt, index);
            newstmt.TabIndex = index;
            if (index == 0)
                Front.Attach(newstmt.Entrance, FrontInsertion());
            else
            {
                FlowStatement prev = (FlowStatement)Controls[index - 1];
                prev.Exit.Attach(newstmt.Entrance, MidInsertion(prev));
            }
            if (index == Controls.Count - 1)
                newstmt.Exit.Attach(Back, BackInsertion());
            else
            {
                FlowStatement next = (FlowStatement)Controls[index + 1];
                newstmt.Exit.Attach(next.Entrance, MidInsertion(newstmt));
            }
            ResumeLayout();
            newstmt.Focus();
        }
        /// <summary>
        /// Each call makes a new Insertion, so every arrow keeps its own delegate. The front and
        /// back ones ignore the `after` statement.
        /// </summary>
        private InsertRequest FrontInsertion() { return new InsertRequest(new Insertion(this, null).CallInsertFront); }
        private InsertRequest BackInsertion() { return new InsertRequest(new Insertion(this, null).CallInsertBack); }
        private InsertRequest MidInsertion(FlowStatement after) { return new InsertRequest(new Insertion(this, after).CallInsertAfter); }

        /// <summary>
        /// Passes the search to every child, caps included.
        /// </summary>
        public void FindAllContaining(Variable var, EventHandler action)
        {
            foreach (FlowStatement stmt in Controls)
                stmt.FindAllContaining(var, action);
        }

        /// <summary>
        /// Finds the position after stmt; when stmt is the last child, the parent statement is told
        /// that the sequence is done (PreLoop goes back to its test). Otherwise the next child gets
        /// the focus. If stmt is not a child, index stays 0, so the first child gets it.
        /// </summary>
        public void MoveToNext(FlowStatement stmt)
        {
            int index = 0;
            for (int i = 0; i < Controls.Count; i++)
                if (Controls[i] == stmt)
                    index = i + 1;
            if (index == Controls.Count)
            {
                ((FlowStatement)Parent).SequenceDone();
                return;
            }
            Controls[index].Focus();
        }
    }
}
