/*
 * Lets the user pick an assignment, an output or an input, fill in its variable and text, and turn
 * that text into a Statement. Setting Statement loads an existing one into the controls. The three
 * radio buttons share one handler, which enables only the fields that their kind uses. OK parses
 * the text against the Environment whose names fill the variable list, and stores the built
 * statement before it sets DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Flow {
	/// <summary>
	/// Modal dialog that edits the statement of a command: an assignment, an output or an input.
	/// The caller reads Statement after DialogResult.OK.
	/// </summary>
	public class CommandDlg : System.Windows.Forms.Form {
		private System.Windows.Forms.RadioButton rbAssign;
		private System.Windows.Forms.RadioButton rbOutput;
		private System.Windows.Forms.RadioButton rbInput;
		private System.Windows.Forms.Label lblVar;
		private System.Windows.Forms.ComboBox cbVar;
		private System.Windows.Forms.Label lblExpr;
		private System.Windows.Forms.TextBox tbExpr;
		private System.Windows.Forms.CheckBox chkEndl;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private Environment env;
		private Statement statement;
		public Statement Statement {
			get {
				return statement;
			}
			// Only the controls for the statement's own kind are filled, and the other fields keep
			// their current contents; a statement of any other type is stored without changing a
			// control.
			set {
				statement = value;
				Assignment a;
				Output o;
				Input i;
				if ((a = value as Assignment) != null) {
					rbAssign.Checked = true;
					cbVar.SelectedItem = a.LValue.Name;
					tbExpr.Text = a.RValue.ToString();
				} else if ((o = value as Output) != null) {
					rbOutput.Checked = true;
					tbExpr.Text = o.Values.ToString();
					chkEndl.Checked = o.Endl;
				} else if ((i = value as Input) != null) {
					rbInput.Checked = true;
					cbVar.SelectedItem = i.Variable.Name;
					tbExpr.Text = i.Prompt.ToString();
				}
			}
		}
		private System.ComponentModel.Container components = null;

		public CommandDlg(Environment env) {
			InitializeComponent();
			this.env = env;
			// The list holds names, not Variable objects, so the setter selects by name and OK
			// looks the variable up again in env.
			cbVar.Items.AddRange(env.Order);
			// Checking rbAssign changes its state, which runs rb_CheckedChanged and sets which
			// fields start out enabled.
			rbAssign.Checked = true;
		}
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.rbAssign = new System.Windows.Forms.RadioButton();
			this.rbOutput = new System.Windows.Forms.RadioButton();
			this.rbInput = new System.Windows.Forms.RadioButton();
			this.lblVar = new System.Windows.Forms.Label();
			this.cbVar = new System.Windows.Forms.ComboBox();
			this.lblExpr = new System.Windows.Forms.Label();
			this.tbExpr = new System.Windows.Forms.TextBox();
			this.chkEndl = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rbAssign
			// 
			this.rbAssign.Location = new System.Drawing.Point(16, 16);
			this.rbAssign.Name = "rbAssign";
			this.rbAssign.Size = new System.Drawing.Size(104, 24);
			this.rbAssign.TabIndex = 0;
			this.rbAssign.Text = "Assignment";
			this.rbAssign.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// rbOutput
			// 
			this.rbOutput.Location = new System.Drawing.Point(136, 16);
			this.rbOutput.Name = "rbOutput";
			this.rbOutput.Size = new System.Drawing.Size(104, 24);
			this.rbOutput.TabIndex = 1;
			this.rbOutput.Text = "Output";
			this.rbOutput.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// rbInput
			// 
			this.rbInput.Location = new System.Drawing.Point(256, 16);
			this.rbInput.Name = "rbInput";
			this.rbInput.Size = new System.Drawing.Size(104, 24);
			this.rbInput.TabIndex = 2;
			this.rbInput.Text = "Input";
			this.rbInput.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
			// 
			// lblVar
			// 
			this.lblVar.AutoSize = true;
			this.lblVar.Location = new System.Drawing.Point(16, 56);
			this.lblVar.Name = "lblVar";
			this.lblVar.TabIndex = 3;
			this.lblVar.Text = "Variable:";
			// 
			// cbVar
			// 
			this.cbVar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVar.Location = new System.Drawing.Point(104, 52);
			this.cbVar.Name = "cbVar";
			this.cbVar.Size = new System.Drawing.Size(272, 21);
			this.cbVar.TabIndex = 4;
			// 
			// lblExpr
			// 
			this.lblExpr.AutoSize = true;
			this.lblExpr.Location = new System.Drawing.Point(16, 88);
			this.lblExpr.Name = "lblExpr";
			this.lblExpr.TabIndex = 5;
			this.lblExpr.Text = "Expression:";
			// 
			// tbExpr
			// 
			this.tbExpr.Location = new System.Drawing.Point(104, 84);
			this.tbExpr.Name = "tbExpr";
			this.tbExpr.Size = new System.Drawing.Size(272, 20);
			this.tbExpr.TabIndex = 6;
			this.tbExpr.Text = "";
			// 
			// chkEndl
			// 
			this.chkEndl.Location = new System.Drawing.Point(104, 112);
			this.chkEndl.Name = "chkEndl";
			this.chkEndl.Size = new System.Drawing.Size(272, 24);
			this.chkEndl.TabIndex = 7;
			this.chkEndl.Text = "New line after the output";
			this.chkEndl.Checked = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnOK.Location = new System.Drawing.Point(224, 148);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(312, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "Cancel";
			// 
			// CommandDlg
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 184);
			this.ControlBox = false;
			this.Controls.Add(this.rbAssign);
			this.Controls.Add(this.rbOutput);
			this.Controls.Add(this.rbInput);
			this.Controls.Add(this.lblVar);
			this.Controls.Add(this.cbVar);
			this.Controls.Add(this.lblExpr);
			this.Controls.Add(this.tbExpr);
			this.Controls.Add(this.chkEndl);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CommandDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Command";
			this.ResumeLayout(false);
		}
		/// <summary>
		/// An output takes a list of values and an input a list for its prompt; both of the others
		/// take a variable.
		/// </summary>
		private void rb_CheckedChanged(object sender, System.EventArgs e) {
			cbVar.Enabled = !rbOutput.Checked;
			chkEndl.Enabled = rbOutput.Checked;
			lblExpr.Text = rbAssign.Checked ? "Expression:" : rbOutput.Checked ? "Values:" : "Prompt:";
		}
		/// <summary>
		/// The dialog closes only when a statement can be made of what was entered; on any error
		/// it stays open, with the bad span selected where there is one.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e) {
			Variable var = null;
			if (!rbOutput.Checked) {
				if (cbVar.SelectedItem == null) {
					MessageBox.Show(this, "Please select a variable", "Error");
					cbVar.Focus();
					return;
				}
				var = env[(string)cbVar.SelectedItem];
			}
			try {
				Parser p = new Parser(tbExpr.Text, env);
				if (rbAssign.Checked) {
					Expression rval = p.Parse();
					// The same rule as Command.ReadXML1: the value has the variable's type.
					if (!((var is DoubleVar && rval is DoubleExpr) ||
						(var is StringVar && rval is StringExpr) ||
						(var is BoolVar && rval is BoolExpr))) {
						MessageBox.Show(this, "Type mismatch: the value does not have the variable's type", "Error");
						tbExpr.Focus();
						// A type mismatch has no single bad span, so the whole text is selected,
						// for example when a number variable is given the value a and b.
						tbExpr.Select(0, tbExpr.Text.Length);
						return;
					}
					statement = new Assignment(var, rval);
				} else if (rbOutput.Checked) {
					// var stays null here, since an output writes values and names no variable.
					statement = new Output(p.ParseList(), chkEndl.Checked);
				} else {
					statement = new Input(p.ParseList(), var);
				}
			} catch (ParseException ex) {
				MessageBox.Show(this, ex.Message, "Error");
				tbExpr.Focus();
				// ParseException carries the start and length of the text that the parser
				// rejected.
				tbExpr.Select(ex.Start, ex.Length);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
