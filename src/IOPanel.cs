/*
 * Hosts a Screen for program output and, while an input is pending, a text box and a button along
 * the bottom edge. Input stores the target variable and callback, shows that row and scrolls the
 * screen to the end. Enter, leaving the box or ProcessInput then run ValidateInput, which parses
 * the text by the variable's type, stores it, echoes it in the input brush and calls the callback.
 * A parse error keeps the row open and refocuses the box. Output docks the parent WindowPanel when
 * it has no parent, and Output and Clear flash it when FlowMain.Flash is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flow
{
	public class IOPanel : Panel, InputStream, OutputStream
	{
		protected Screen screen;
		protected TextBox tbInput;
		protected Button btnSubmit;
		protected Brush brDefault, brInput;
		/// <summary>
		/// True only between Input and FinishInput or CancelInput; ValidateInput does nothing while
		/// it is false, so a Leave that fires after the row is hidden submits nothing.
		/// </summary>
		protected bool input=false;
		protected Variable invar=null;
		protected InputFinishedHandler indone=null;

		public IOPanel() : base() {
			screen=new Screen();
			tbInput=new TextBox();
			tbInput.KeyPress+=new KeyPressEventHandler(InputKeyPress);
			tbInput.Leave+=new EventHandler(ValidateInput);
			tbInput.Visible=false;
			btnSubmit=new Button();
			btnSubmit.Text="Submit";
			btnSubmit.Visible=false;
			brDefault=new SolidBrush(Color.White);
			brInput=new SolidBrush(Color.Goldenrod);
			Controls.AddRange(new Control[] {screen, tbInput, btnSubmit});
		}

		public Screen Screen {
			get { return screen; }
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged (e);
			// Gives both bottom-row controls the taller of their two heights so OnLayout can place
			// them on one row.
			tbInput.Height=btnSubmit.Height=Math.Max(tbInput.Height, btnSubmit.Height);
		}

		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout (levent);
			// With the input row shown, the screen shrinks to the space above it; otherwise it
			// fills the panel.
			if (btnSubmit.Visible) {
				btnSubmit.Left=Width-btnSubmit.Width;
				btnSubmit.Top=Height-btnSubmit.Height;
				tbInput.Left=0;
				tbInput.Top=btnSubmit.Top;
				tbInput.Width=btnSubmit.Left;
				screen.Left=screen.Top=0;
				screen.Width=Width;
				screen.Height=btnSubmit.Top;
			} else {
				screen.Left=screen.Top=0;
				screen.Width=Width;
				screen.Height=Height;
			}
		}

		public void Input(Variable var, InputFinishedHandler handler) {
			input=true;
			invar=var;
			indone=handler;

			SuspendLayout();
			btnSubmit.Visible=true;
			tbInput.Text="";
			tbInput.Visible=true;
			tbInput.Focus();
			ResumeLayout();
			// Scrolls after layout resumes so the newest output stays in view above the input row.
			screen.AutoScrollPosition=new Point(0, screen.AutoScrollMinSize.Height);
		}

		public void CancelInput() {
			if (!input) return;
			input=false;
			SuspendLayout();
			btnSubmit.Visible=false;
			tbInput.Visible=false;
			ResumeLayout();
		}

		protected void FinishInput(string str) {
			input=false;
			SuspendLayout();
			btnSubmit.Visible=false;
			tbInput.Visible=false;
			ResumeLayout();
			// Echoes the accepted text in brInput and ends the line, then notifies the handler if
			// one was given.
			screen.Output(new StringLit(str), true, brInput);
			if (indone!=null) indone(this);
		}

		public void ProcessInput() {
			ValidateInput(tbInput, EventArgs.Empty);
		}

		public void Output(Expression expr, bool endl) {
			screen.Output(expr, endl, brDefault);
			WindowPanel p=(WindowPanel) Parent;
			// Parent must be a WindowPanel for this cast; one with no parent of its own is docked
			// before the output shows.
			if (p.Parent==null) p.DockPanel();
			if (FlowMain.Flash) new Flasher(p).Flash();
		}

		public void Output(ExpressionList exprlist, bool endl) {
			int i;
			// All but the last expression stay on the current line; only the last one takes endl.
			for (i=0; i<exprlist.Count-1; i++) screen.Output(exprlist[i], false, brDefault);
			screen.Output(exprlist[exprlist.Count-1], endl, brDefault);
			WindowPanel p=(WindowPanel) Parent;
			if (p.Parent==null) p.DockPanel();
			if (FlowMain.Flash) new Flasher(p).Flash();
		}

		public void Clear() {
			screen.Clear();
			if (FlowMain.Flash) new Flasher((WindowPanel) Parent).Flash();
		}

		protected void InputKeyPress(object sender, KeyPressEventArgs e) {
			if (e.KeyChar=='\n' || e.KeyChar=='\r') ValidateInput(sender, EventArgs.Empty);
		}

		protected void ValidateInput(object sender, EventArgs e) {
			if (!input) return;
			DoubleVar dvar;
			StringVar svar;
			BoolVar bvar;
			if ((dvar=invar as DoubleVar)!=null) {
				try {
					dvar.DoubleVal=double.Parse(tbInput.Text);
					// Echoes the parsed number rather than the raw text, so " 3.50" is shown as
					// 3.5.
					FinishInput(dvar.DoubleVal.ToString());
				} catch (FormatException) {
					MessageBox.Show(this, "Invalid number", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					tbInput.Focus();
				} catch (OverflowException) {
					MessageBox.Show(this, "Number too big", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					tbInput.Focus();
				}
			} else if ((svar=invar as StringVar)!=null) {
				svar.StringVal=tbInput.Text;
				FinishInput(tbInput.Text);
			} else if ((bvar=invar as BoolVar)!=null) {
				try {
					// bool.Parse ignores case and surrounding spaces, so "true " is stored and
					// echoed as True.
					bvar.BoolVal=bool.Parse(tbInput.Text);
					FinishInput(bvar.BoolVal.ToString());
				} catch (FormatException) {
					MessageBox.Show(this, "Invalid boolean", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					tbInput.Focus();
				}
			} else FinishInput(tbInput.Text);
		}

		public TextBox GetFocusedTextBox() {
			// Returns the input box only while it holds focus, and null otherwise.
			if (tbInput.ContainsFocus) return tbInput;
			return null;
		}
	}
}
