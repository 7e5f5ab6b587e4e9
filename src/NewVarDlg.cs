/*
 * Modal dialog that asks for the name and data type of a new variable. OK stays disabled until the
 * name has been typed into and a type is chosen. Clicking it runs the name through
 * Parser.ParseVarName against env, replaces the text with the parsed name and closes with
 * DialogResult.OK, while a parse error selects the faulty range. VarName and VarType give the
 * results.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Flow
{
	public class NewVarDlg : Form
	{
		private Environment env;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.ComboBox cbType;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NewVarDlg(Environment env) {
			InitializeComponent();
			this.env=env;
			// Preselects Number; the name is still empty at this point, so OK is enabled only by
			// the first edit of the name.
			cbType.SelectedIndex=0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components!=null) components.Dispose();
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.cbType = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(40, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name:";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(88, 16);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(192, 20);
			this.tbName.TabIndex = 1;
			this.tbName.Text = "";
			this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
			// 
			// cbType
			// 
			this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbType.Items.AddRange(new object[] {
														"Number",
														"Text",
														"Boolean"});
			this.cbType.Location = new System.Drawing.Point(88, 48);
			this.cbType.Name = "cbType";
			this.cbType.Size = new System.Drawing.Size(192, 21);
			this.cbType.TabIndex = 2;
			this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbType_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(59, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Data Type:";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(146, 88);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(234, 88);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// NewVarDlg
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(322, 120);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cbType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "NewVarDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Variable";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, EventArgs e) {
			try {
				Parser p=new Parser(tbName.Text, env);
				// Writes back the name as the parser returns it, so VarName reports that form.
				tbName.Text=p.ParseVarName(null);
			} catch (ParseException ee) {
				MessageBox.Show(this, ee.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				tbName.Focus();
				// Highlights the span the parser rejected so it can be retyped.
				tbName.Select(ee.Start, ee.Length);
				return;
			}
			if (cbType.SelectedItem==null) {
				MessageBox.Show(this, "Please select a variable type", "Error",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Setting DialogResult closes the modal dialog.
			DialogResult=DialogResult.OK;
		}

		private void tbName_TextChanged(object sender, EventArgs e) {
			// Enables OK only when a type is also chosen.
			if (cbType.SelectedItem!=null) btnOK.Enabled=true;
		}

		private void cbType_SelectedIndexChanged(object sender, EventArgs e) {
			if (tbName.Text!="") btnOK.Enabled=true;
		}

		public string VarName {
			get { return tbName.Text; }
		}

		public string VarType {
			get { return (string) cbType.SelectedItem; }
		}
	}
}
