/*
 * Lets the user pick a file and computes its MD5 and/or SHA-1 digest on a background worker,
 * showing each as uppercase hex. Choose fills in the path and clears old results. Compute checks
 * that a path and at least one algorithm are set, disables the controls, and starts the worker
 * with the path as its argument. The worker returns a two-slot string array, with MD5 at index 0
 * and SHA-1 at index 1. The completion handler re-enables the controls and copies in the slots for
 * the checked boxes, or shows the error message instead.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Cryptography;

namespace hashverify
{
	public class frmMain : Form
	{
		private IContainer components = null;
		private CheckBox chkComputeMD5;
		private CheckBox chkComputeSHA1;
		private OpenFileDialog openFileDialog1;
		private TextBox txtFile;
		private Button btnChoose;
		private Label lblChooseFile;
		private TextBox txtMD5;
		private TextBox txtSHA1;
		private Button btnCompute;
		private Label lblMD5Hash;
		private Label lblSHA1Hash;
		private GroupBox gbOutput;
		private Label lblStatus;
		private BackgroundWorker bwComputeHash;
		private LinkLabel llHome;

		public frmMain()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clears both hash boxes before the dialog opens, so old digests never sit beside a new
		/// path; a cancelled dialog keeps the previous path.
		/// </summary>
		private void btnChoose_Click(object sender, EventArgs e)
		{
			txtMD5.Text = "";
			txtSHA1.Text = "";
			openFileDialog1.Title = "Choose File to compute hash";
			openFileDialog1.FileName = "";
			if (openFileDialog1.ShowDialog() == DialogResult.OK) {
				txtFile.Text = openFileDialog1.FileName;
			}
			lblStatus.Text = "Please click Compute";
		}

		private void btnCompute_Click(object sender, EventArgs e)
		{
			// Only emptiness is checked here; a missing or unreadable path fails inside the
			// worker, and its message reaches the status label.
			if (txtFile.Text != "") {
				if (chkComputeSHA1.Checked || chkComputeMD5.Checked) {
					lblStatus.Text = "Calculating Hash ";
					txtMD5.Text = "";
					txtSHA1.Text = "";
					// A new worker is made on each click; Compute and the check boxes stay disabled
					// until it completes, so only one run goes at a time.
					btnCompute.Enabled = chkComputeMD5.Enabled = chkComputeSHA1.Enabled = false;
					bwComputeHash = new BackgroundWorker();
					bwComputeHash.DoWork += bwComputeHash_DoWork;
					bwComputeHash.RunWorkerAsync(txtFile.Text);
					bwComputeHash.RunWorkerCompleted += bwComputeHash_RunWorkerCompleted;
				} else {
					lblStatus.Text = "Please select MD5 or SHA1 above to calculate a Hash";
				}
			} else {
				lblStatus.Text = "Please Choose a File, and then click Compute";
			}
		}

		private void bwComputeHash_DoWork(object sender, DoWorkEventArgs e)
		{
			// A slot stays null when its box is unchecked.
			string[] results = new string[2];

			if (chkComputeMD5.Checked) {
				StringBuilder sb = new StringBuilder();
				using (MD5 md5 = MD5.Create())
				using (FileStream fs = File.OpenRead((string)e.Argument)) {
					// Each algorithm opens its own stream, so with both boxes checked the file is
					// read twice. Each byte becomes two hex digits, so MD5's 16 bytes give 32
					// characters and SHA-1's 20 give 40; for example, byte 0x0a becomes "0a", then
					// "0A" after ToUpper.
					foreach (byte b in md5.ComputeHash(fs)) {
						sb.Append(b.ToString("x2"));
					}
				}
				results[0] = sb.ToString().ToUpper();
			}

			if (chkComputeSHA1.Checked) {
				StringBuilder sb = new StringBuilder();
				using (SHA1 sha1 = SHA1.Create())
				using (FileStream fs = File.OpenRead((string)e.Argument)) {
					foreach (byte b in sha1.ComputeHash(fs)) {
						sb.Append(b.ToString("x2"));
					}
				}
				results[1] = sb.ToString().ToUpper();
			}


			e.Result = results;
		}

		private void bwComputeHash_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			btnCompute.Enabled = chkComputeMD5.Enabled = chkComputeSHA1.Enabled = true;
			// An exception thrown in DoWork arrives here as e.Error, and reading e.Result in that
			// case would throw, so the handler returns early.
			if (e.Error != null) {
				lblStatus.Text = e.Error.Message;
				return;
			}
			lblStatus.Text = "Hash complete ";
			string[] results = (string[])e.Result;

			// The check boxes are read again here; they were disabled during the run, so they
			// still name what was computed.
			if (chkComputeMD5.Checked) {
				txtMD5.Text = results[0];
			}
			if (chkComputeSHA1.Checked) {
				txtSHA1.Text = results[1];
			}

		}

		private void llHome_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try {
				Process.Start("iexplore.exe", "http://www.hashtools.example/");
			} catch (Exception) {
				return;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both check boxes start checked, so a first Compute runs both algorithms.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.chkComputeMD5 = new System.Windows.Forms.CheckBox();
			this.chkComputeSHA1 = new System.Windows.Forms.CheckBox();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnChoose = new System.Windows.Forms.Button();
			this.lblChooseFile = new System.Windows.Forms.Label();
			this.txtMD5 = new System.Windows.Forms.TextBox();
			this.txtSHA1 = new System.Windows.Forms.TextBox();
			this.btnCompute = new System.Windows.Forms.Button();
			this.lblMD5Hash = new System.Windows.Forms.Label();
			this.lblSHA1Hash = new System.Windows.Forms.Label();
			this.gbOutput = new System.Windows.Forms.GroupBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.bwComputeHash = new System.ComponentModel.BackgroundWorker();
			this.llHome = new System.Windows.Forms.LinkLabel();
			this.gbOutput.SuspendLayout();
			this.SuspendLayout();
			this.chkComputeMD5.AutoSize = true;
			this.chkComputeMD5.Checked = true;
			this.chkComputeMD5.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkComputeMD5.Location = new System.Drawing.Point(252, 51);
			this.chkComputeMD5.Name = "chkComputeMD5";
			this.chkComputeMD5.Size = new System.Drawing.Size(49, 17);
			this.chkComputeMD5.TabIndex = 0;
			this.chkComputeMD5.Text = "MD5";
			this.chkComputeMD5.UseVisualStyleBackColor = true;
			this.chkComputeSHA1.AutoSize = true;
			this.chkComputeSHA1.Checked = true;
			this.chkComputeSHA1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkComputeSHA1.Location = new System.Drawing.Point(307, 51);
			this.chkComputeSHA1.Name = "chkComputeSHA1";
			this.chkComputeSHA1.Size = new System.Drawing.Size(57, 17);
			this.chkComputeSHA1.TabIndex = 1;
			this.chkComputeSHA1.Text = "SHA-1";
			this.chkComputeSHA1.UseVisualStyleBackColor = true;
			this.openFileDialog1.FileName = "openFileDialog1";
			this.txtFile.Location = new System.Drawing.Point(55, 17);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(309, 20);
			this.txtFile.TabIndex = 2;
			this.btnChoose.Location = new System.Drawing.Point(373, 13);
			this.btnChoose.Name = "btnChoose";
			this.btnChoose.Size = new System.Drawing.Size(62, 27);
			this.btnChoose.TabIndex = 3;
			this.btnChoose.Text = "Choose";
			this.btnChoose.UseVisualStyleBackColor = true;
			this.btnChoose.Click += new System.EventHandler(this.btnChoose_Click);
			this.lblChooseFile.AutoSize = true;
			this.lblChooseFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.lblChooseFile.Location = new System.Drawing.Point(18, 20);
			this.lblChooseFile.Name = "lblChooseFile";
			this.lblChooseFile.Size = new System.Drawing.Size(31, 13);
			this.lblChooseFile.TabIndex = 4;
			this.lblChooseFile.Text = "File:";
			this.txtMD5.Location = new System.Drawing.Point(96, 20);
			this.txtMD5.Name = "txtMD5";
			this.txtMD5.Size = new System.Drawing.Size(327, 20);
			this.txtMD5.TabIndex = 5;
			this.txtSHA1.Location = new System.Drawing.Point(96, 50);
			this.txtSHA1.Name = "txtSHA1";
			this.txtSHA1.Size = new System.Drawing.Size(327, 20);
			this.txtSHA1.TabIndex = 6;
			this.btnCompute.Location = new System.Drawing.Point(373, 45);
			this.btnCompute.Name = "btnCompute";
			this.btnCompute.Size = new System.Drawing.Size(62, 27);
			this.btnCompute.TabIndex = 7;
			this.btnCompute.Text = "Compute";
			this.btnCompute.UseVisualStyleBackColor = true;
			this.btnCompute.Click += new System.EventHandler(this.btnCompute_Click);
			this.lblMD5Hash.AutoSize = true;
			this.lblMD5Hash.Location = new System.Drawing.Point(10, 23);
			this.lblMD5Hash.Name = "lblMD5Hash";
			this.lblMD5Hash.Size = new System.Drawing.Size(66, 13);
			this.lblMD5Hash.TabIndex = 8;
			this.lblMD5Hash.Text = "MD5 Hash";
			this.lblSHA1Hash.AutoSize = true;
			this.lblSHA1Hash.Location = new System.Drawing.Point(10, 53);
			this.lblSHA1Hash.Name = "lblSHA1Hash";
			this.lblSHA1Hash.Size = new System.Drawing.Size(72, 13);
			this.lblSHA1Hash.TabIndex = 9;
			this.lblSHA1Hash.Text = "SHA1 Hash";
			this.gbOutput.Controls.Add(this.lblMD5Hash);
			this.gbOutput.Controls.Add(this.lblSHA1Hash);
			this.gbOutput.Controls.Add(this.txtSHA1);
			this.gbOutput.Controls.Add(this.txtMD5);
			this.gbOutput.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.gbOutput.Location = new System.Drawing.Point(12, 78);
			this.gbOutput.Name = "gbOutput";
			this.gbOutput.Size = new System.Drawing.Size(429, 88);
			this.gbOutput.TabIndex = 10;
			this.gbOutput.TabStop = false;
			this.gbOutput.Text = "Output Hash";
			this.lblStatus.AutoSize = true;
			this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.lblStatus.ForeColor = System.Drawing.Color.ForestGreen;
			this.lblStatus.Location = new System.Drawing.Point(13, 173);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(172, 13);
			this.lblStatus.TabIndex = 11;
			this.lblStatus.Text = "Please choose a file to verify";
			this.llHome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.llHome.AutoSize = true;
			this.llHome.Location = new System.Drawing.Point(332, 173);
			this.llHome.Name = "llHome";
			this.llHome.Size = new System.Drawing.Size(103, 13);
			this.llHome.TabIndex = 12;
			this.llHome.TabStop = true;
			this.llHome.Text = "www.hashtools.example";
			this.llHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llHome_LinkClicked);
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(453, 196);
			this.Controls.Add(this.llHome);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.gbOutput);
			this.Controls.Add(this.btnCompute);
			this.Controls.Add(this.lblChooseFile);
			this.Controls.Add(this.btnChoose);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.chkComputeSHA1);
			this.Controls.Add(this.chkComputeMD5);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMain";
			this.Text = "MD5 and SHA1 File Verification by Sample Soft";
			this.gbOutput.ResumeLayout(false);
			this.gbOutput.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

}
