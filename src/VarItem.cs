/*
 * A single row of the variable list, with a colour swatch for the variable's type, an editable
 * name and an editable value. It must be hosted in a VarList, whose XWidth, Environment and Main
 * it reads and whose Reposition it calls when a drag ends. Edits are checked through Parser when a
 * box loses focus or Enter is pressed. Changes to the variable, coming from its ValueChanged
 * event, rewrite the value box and can start a Flasher on the row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Flow {
	public class VarItem : System.Windows.Forms.UserControl, Flashable {
		protected Variable var;
		public Variable Variable { get { return var; } }

		protected System.Windows.Forms.TextBox tbName;
		protected System.Windows.Forms.TextBox tbValue;
		/// <summary>
		/// The swatch colour, chosen once in the constructor from the variable's runtime type, with
		/// grey for any other type.
		/// </summary>
		protected Color typecolor;

		protected System.Windows.Forms.Timer flashTimer;
		protected int flashCount;

		protected bool dragging = false;
		/// <summary>
		/// The mouse Y within the row at the moment of press, so the row moves by the mouse's delta
		/// rather than jumping to the cursor.
		/// </summary>
		protected int dragfrom = 0;

		protected bool flash = false;
		/// <summary>
		/// Set by every change to tbValue's text, including changes made in code. OnTextBoxValidate
		/// reparses the value only while it is set, and clears it after a successful check.
		/// </summary>
		protected bool editing = false;

		public VarItem(Variable var) {
			this.var = var;
			var.ValueChanged += new EventHandler(OnValueChanged);
			BackColor = Color.White;
			if (var is DoubleVar) {
				typecolor = Color.PowderBlue;
			} else if (var is StringVar) {
				typecolor = Color.LemonChiffon;
			} else if (var is BoolVar) {
				typecolor = Color.PaleGreen;
			} else {
				typecolor = Color.LightGray;
			}

			tbName = new TextBox();
			tbName.BackColor = Color.White;
			tbName.BorderStyle = BorderStyle.None;
			tbName.TabStop = false;
			tbName.Text = var.Name;
			tbName.CausesValidation = true;
			tbName.Validating += new CancelEventHandler(OnTextBoxValidate);
			tbName.KeyPress += new KeyPressEventHandler(OnNameKeyPress);

			tbValue = new TextBox();
			tbValue.BackColor = Color.White;
			tbValue.BorderStyle = BorderStyle.FixedSingle;
			Expression e = var.Value;
			tbValue.Text = e == null ? "Undefined" : e.ToString();
			tbValue.CausesValidation = true;
			tbValue.Validating += new CancelEventHandler(OnTextBoxValidate);
			tbValue.KeyPress += new KeyPressEventHandler(OnValueKeyPress);
			tbValue.TextChanged += new EventHandler(OnValueTextChange);

			Controls.AddRange(new System.Windows.Forms.Control[] { tbName, tbValue });
		}
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			// The value box uses 80% of the row's font, so a 10 pt row font gives an 8 pt value
			// box.
			tbValue.Font = new Font(Font.FontFamily, (float)(Font.SizeInPoints * 0.8));
		}
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			if (Parent == null) {
				return;
			}
			VarList l = (VarList)Parent;
			l.SuspendLayout();
			// Example: with Pad 2, boxes 20 and 16 high and XWidth 8, the row is 40 high and the
			// name box starts at x = 12, past the swatch and padding.
			Height = tbName.Height + tbValue.Height + 2 * FlowMain.Pad;
			tbName.Left = 2 * FlowMain.Pad + l.XWidth;
			tbName.Top = FlowMain.Pad;
			tbName.Width = Width - tbName.Left - 2 * FlowMain.Pad;
			tbValue.Left = tbName.Left;
			tbValue.Top = tbName.Bottom;
			tbValue.Width = tbName.Width;
			Parent.ResumeLayout();
		}
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseDown(e);
			dragging = true;
			dragfrom = e.Y;
			BringToFront();
		}
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseMove(e);
			if (dragging) {
				VarList parent = (VarList)Parent;
				// AutoScrollPosition.Y is zero or negative, so sY..eY is the content's extent in
				// client coordinates. For example, scrolled down by 40 with a content height of
				// 200, a 30-high row can sit between -40 and 130.
				int sY = parent.AutoScrollPosition.Y;
				int eY = sY + parent.AutoScrollMinSize.Height;
				int top = Top + e.Y - dragfrom;
				if (top + Height > eY) {
					top = eY - Height;
				}
				if (top < sY) {
					top = sY;
				}
				Top = top;
			}
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
			base.OnMouseUp(e);
			if (dragging) {
				// VarList.Reposition snaps the dropped row into a slot and writes the new variable
				// order.
				StopDragging();
			}
		}
		protected void StopDragging() {
			dragging = false;
			((VarList)Parent).Reposition(this);
		}
		protected override void OnClick(EventArgs e) {
			base.OnClick(e);
			tbValue.Focus();
		}

		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);
			BackColor = tbName.BackColor = Color.SteelBlue;
			tbName.ForeColor = Color.White;
			// Handlers are attached only while the row holds focus, so the yellow text on entering
			// the name box appears only in the selected row. The matching -= in OnLeave works
			// because delegates to the same method and target compare equal.
			tbName.Enter += new EventHandler(OnTextBoxEnter);
			tbName.Leave += new EventHandler(OnTextBoxLeave);
		}
		protected override void OnLeave(EventArgs e) {
			base.OnLeave(e);
			BackColor = tbName.BackColor = Color.White;
			tbName.ForeColor = Color.Black;
			tbName.Enter -= new EventHandler(OnTextBoxEnter);
			tbName.Leave -= new EventHandler(OnTextBoxLeave);
			// Losing focus in the middle of a drag still snaps the row back into the list.
			if (dragging) {
				StopDragging();
			}
		}
		protected void OnTextBoxEnter(object sender, EventArgs e) {
			TextBox t = (TextBox)sender;
			t.ForeColor = Color.Yellow;
		}
		protected void OnTextBoxLeave(object sender, EventArgs e) {
			TextBox t = (TextBox)sender;
			t.ForeColor = Color.White;
		}
		protected void OnNameKeyPress(object sender, KeyPressEventArgs e) {
			if (e.KeyChar == '\n' || e.KeyChar == '\r') {
				tbValue.Focus();
			} else if (e.KeyChar == 0x1b) {
				tbName.Text = var.Name;
				tbValue.Focus();
			}
		}
		protected void OnValueKeyPress(object sender, KeyPressEventArgs e) {
			if (e.KeyChar == '\n' || e.KeyChar == '\r') {
				// Enter commits the value at once instead of waiting for focus to leave the box.
				CheckValue();
			} else if (e.KeyChar == 0x1b) {
				tbValue.Text = var.Value == null ? "Undefined" : var.Value.ToString();
			}
		}
		protected void OnValueTextChange(object sender, EventArgs e) {
			editing = true;
		}
		protected void OnTextBoxValidate(object sender, CancelEventArgs e) {
			// Under Mono a row removed from its list is still validated as the focus leaves it;
			// with no list there is nothing to check its boxes against.
			if (Parent == null) {
				return;
			}
			// A cancelled Validating event keeps focus in the box until the text parses.
			if (sender == tbName) {
				if (!CheckName()) {
					e.Cancel = true;
				} else {
					editing = false;
				}
			} else if (sender == tbValue) {
				if (!editing) {
					return;
				}
				if (!CheckValue()) {
					e.Cancel = true;
				} else {
					editing = false;
				}
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			// Under Mono a row removed from its list can still be sent a paint.
			if (Parent == null) {
				return;
			}
			Graphics g = e.Graphics;
			int w = ((VarList)Parent).XWidth;
			// The swatch is XWidth wide and fills the row's height inside the padding.
			Rectangle rect = new Rectangle(FlowMain.Pad, FlowMain.Pad, w, Height - 2 * FlowMain.Pad);
			g.FillRectangle(new SolidBrush(typecolor), rect);
			g.DrawRectangle(Pens.Black, rect);
			base.OnPaint(e);
		}

		protected bool CheckName() {
			try {
				Parser p = new Parser(tbName.Text, ((VarList)Parent).Environment);
				// If parsing changes the name, every command or test that uses the variable is
				// found through Main and has its displayed text refreshed by UpdateText.
				string name = p.ParseVarName(var.Name);
				if (name != var.Name) {
					var.Name = name;
					VarList l = (VarList)Parent;
					l.Main.FindAllContaining(var, new EventHandler(UpdateText));
				}
				return true;
			} catch (ParseException e) {
				MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				tbName.Focus();
				tbName.Select(e.Start, e.Length);
			}
			return false;
		}
		protected bool CheckValue() {
			try {
				// Any capitalisation of "undefined" clears the value, and the box is rewritten in
				// one fixed spelling.
				if (tbValue.Text.ToLower() == "undefined") {
					var.Value = null;
					tbValue.Text = "Undefined";
					return true;
				}
				Parser p = new Parser(tbValue.Text, ((VarList)Parent).Environment);
				var.Value = p.Parse();
				// Rewrites the box with the stored value's own text form.
				tbValue.Text = var.Value.ToString();
				return true;
			} catch (ParseException e) {
				MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				tbValue.Focus();
				tbValue.Select(e.Start, e.Length);
			} catch (UndefinedVarException e) {
				MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			} catch (TypeMismatchException e) {
				MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}
		protected void UpdateText(object sender, EventArgs e) {
			// The sender is either a Command or a Test; any other sender is ignored.
			Command c = sender as Command;
			if (c != null) {
				c.UpdateText();
				return;
			}
			Test t = sender as Test;
			if (t != null) {
				t.UpdateText();				
			}
		}

		/// <summary>
		/// expr must be of the kind matching the variable's type (DoubleExpr for DoubleVar, and so
		/// on); otherwise the cast throws InvalidCastException.
		/// </summary>
		public void Change(Expression expr) {
			if (var is DoubleVar) {
				((DoubleVar)var).DoubleVal = ((DoubleExpr)expr).DoubleVal;
			} else if (var is StringVar) {
				((StringVar)var).StringVal = ((StringExpr)expr).StringVal;
			} else if (var is BoolVar) {
				((BoolVar)var).BoolVal = ((BoolExpr)expr).BoolVal;
			}
			tbValue.Text = var.Value.ToString();
		}
		// implements Flashable

		public void OnValueChanged(object sender, EventArgs e) {
			tbValue.Text = var.Value == null ? "Undefined" : var.Value.ToString();
			// The flash is started only when FlowMain.Flash is set.
			if (FlowMain.Flash) {
				Flasher f = new Flasher(this);
				f.Flash();
			}
		}
		public void SwitchFlash(bool on) {
			flash = on;
			if (flash) {
				tbName.BackColor = BackColor = Color.DarkOrange;
				tbName.ForeColor = ForeColor = Color.Black;
			} else {
				// Turning off restores the same colours OnEnter or OnLeave would have set,
				// depending on whether the row holds focus.
				if (ContainsFocus) {
					tbName.BackColor = BackColor = Color.SteelBlue;
					tbName.ForeColor = ForeColor = Color.White;
				} else {
					tbName.BackColor = BackColor = Color.White;
					tbName.ForeColor = ForeColor = Color.Black;
				}
			}
		}
		public TextBox GetFocusedTextBox() {
			if (tbName.ContainsFocus) {
				return tbName;
			} else if (tbValue.ContainsFocus) {
				return tbValue;
			} else {
				return null;
			}
		}
	}
}
