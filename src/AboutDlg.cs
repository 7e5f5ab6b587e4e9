/*
 * Builds the program's About box. The constructor lays out the controls through
 * InitializeComponent, then replaces the placeholder caption and title with the application's
 * product name and a version string formatted by FlowMain.PublicVersion. The OK button is both the
 * accept and the cancel button, so Enter or Escape closes the dialog with DialogResult.OK.
 * Clicking the link label opens the default mail client through a mailto link.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Flow
{
	/// <summary>
	/// Dialog box class for the program's About box
	/// </summary>
	public class AboutDlg : Form
	{
		/// <summary>
		/// InitializeComponent creates and places these controls; only lblTitle is changed
		/// afterwards.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.LinkLabel linkEmail;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The constructor initializes the control values to the application informationw
		/// </summary>
		public AboutDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// This must run after InitializeComponent, which sets a placeholder caption that this
			// replaces.
			this.Text = "About " + Application.ProductName;
			lblTitle.Text = Application.ProductName + " v" + FlowMain.PublicVersion(Application.ProductVersion);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on explicit disposal, not when called from the
			// finalizer.
			if( disposing )
			{
				// InitializeComponent never assigns components, so this check keeps Dispose from
				// failing.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(AboutDlg));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.lblTitle = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.linkEmail = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(16, 24);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(108, 200);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(83, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(68, 24);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(116, 25);
			this.lblTitle.TabIndex = 2;
			this.lblTitle.Text = "Title/Version";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(72, 72);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(163, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Written by Brilanex Zalvoria ©2005";
			// 
			// label3
			// 
			this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(72, 152);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(113, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "For feedback write to:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(72, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(164, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Flow chart creation && simulation";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(72, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(107, 16);
			this.label4.TabIndex = 7;
			this.label4.Text = "All Rights Reserved.";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(72, 112);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(216, 32);
			this.label5.TabIndex = 8;
			this.label5.Text = "This program may be freely distributed and used for educational purposes only.";
			// 
			// linkEmail
			// 
			this.linkEmail.AutoSize = true;
			this.linkEmail.Location = new System.Drawing.Point(96, 168);
			this.linkEmail.Name = "linkEmail";
			this.linkEmail.Size = new System.Drawing.Size(106, 16);
			this.linkEmail.TabIndex = 9;
			this.linkEmail.TabStop = true;
			this.linkEmail.Text = "gfoust@zenlerix.edu";
			this.linkEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEmail_LinkClicked);
			// 
			// AboutDlg
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(298, 240);
			this.ControlBox = false;
			this.Controls.Add(this.linkEmail);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AboutDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "This program may be freely distributed and used for educational purposes only.";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Launches the default email client when the user clicks the email hyperlink
		/// </summary>
		/// <param name="sender">unused</param>
		/// <param name="e">unused</param>
		private void linkEmail_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// launch the default email client to send a feedback message
			System.Diagnostics.Process.Start("mailto:gfoust@zenlerix.edu");
		}
	}
}
