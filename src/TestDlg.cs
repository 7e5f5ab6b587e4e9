/*
 * A dialog for editing a boolean test as text. The TestExpr setter fills the box from an
 * expression. OK parses the box against the environment passed to the constructor and keeps the
 * result only if it is boolean.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Flow {
	public class TestDlg : System.Windows.Forms.Form {
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbTest;
		private Environment env;
		private BoolExpr testexpr;
		public BoolExpr TestExpr {
			get {
				return testexpr;
			}
			set {
				testexpr = value;
				tbTest.Text = testexpr.ToString();
			}
		}
		private System.ComponentModel.Container components = null;

		public TestDlg(Environment env) {
			InitializeComponent();
			this.env = env;
		}
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.tbTest = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tbTest
			// 
			this.tbTest.Location = new System.Drawing.Point(24, 48);
			this.tbTest.Name = "tbTest";
			this.tbTest.Size = new System.Drawing.Size(352, 20);
			this.tbTest.TabIndex = 0;
			this.tbTest.Text = "";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnOK.Location = new System.Drawing.Point(224, 90);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(312, 90);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(172, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "Test whether the following is true:";
			// 
			// TestDlg
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 128);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbTest);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TestDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Test";
			this.ResumeLayout(false);
		}
		private void btnOK_Click(object sender, System.EventArgs e) {
			Expression expr;
			try {
				Parser p = new Parser(tbTest.Text, env);
				expr = p.Parse();
			} catch (ParseException ex) {
				MessageBox.Show(this, ex.Message, "Error");
				tbTest.Focus();
				// Selects the span the parser reported so the user can correct it in place.
				tbTest.Select(ex.Start, ex.Length);
				return;
			}
			testexpr = expr as BoolExpr;
			if (testexpr == null) {
				MessageBox.Show(this, "Not a boolean expression", "Error");
				tbTest.Focus();
				tbTest.Select(0, tbTest.Text.Length);
				return;
			}
			// Setting DialogResult closes the modal dialog, while the early returns above keep it
			// open.
			DialogResult = DialogResult.OK;
		}
	}
}
