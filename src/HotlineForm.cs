/*
 * Shows an install-failure dialog with hotline contacts. The constructor builds the window, then
 * writes the text for each nonzero exit code into its label. The e-mail link starts a mailto
 * address and OK closes the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SQLExpr.De.BradeFen.SQLExpr2019.Forms
{
	public class HotlineForm : Form
	{
		private System.ComponentModel.IContainer components;

		private LabelControl lcHotline;

		private LabelControl lcContactInfos;

		private LabelControl lcFehlerInstall;

		private LabelControl lcSqlServerExitCode;

		private LabelControl lcSsmsExitCode;

		private PanelControl panelControl1;

		private PanelControl panelControl2;

		private SimpleButton btnOK;

		private LabelControl lcEMail;

		private LinkLabel linklbEMail;

		public HotlineForm(int sqlServerExitCode, int ssmsExitCode)
		{
			InitializeComponent();
			CenterToParent();
			string sqlServerText = "Installation SQL-Server 2025- Exit Code: " + sqlServerExitCode.ToString();
			string ssmsText = "Installation SQL Server Management Studio 21.4.8 - Exit Code: " + ssmsExitCode.ToString();
			// Each code is checked on its own. For example, codes 1 and 0 update only the SQL
			// Server label.
			if (sqlServerExitCode != 0 && ssmsExitCode != 0)
			{
				// This keeps the SSMS line one row below the SQL Server line, which sits at y 46.
				lcSsmsExitCode.Location = new Point(12, 65);
				lcSqlServerExitCode.Text = sqlServerText;
				lcSsmsExitCode.Text = ssmsText;
			}
			else
			{
				if (sqlServerExitCode != 0)
				{
					lcSqlServerExitCode.Text = sqlServerText;
				}
				if (ssmsExitCode != 0)
				{
					lcSsmsExitCode.Text = ssmsText;
				}
			}
		}

		private void LinklbEMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("mailto:hotline@helpdesk.example");
		}

		private void BtnOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			// The null check is needed because InitializeComponent never assigns components.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// panelControl1 fills the form and holds the exit-code labels, the e-mail link and the
		/// bottom button panel.
		/// </summary>
		private void InitializeComponent()
		{
		    lcHotline = new LabelControl();
		    lcContactInfos = new LabelControl();
		    lcFehlerInstall = new LabelControl();
		    lcSqlServerExitCode = new LabelControl();
		    lcSsmsExitCode = new LabelControl();
		    panelControl1 = new PanelControl();
		    lcEMail = new LabelControl();
		    linklbEMail = new LinkLabel();
		    panelControl2 = new PanelControl();
		    btnOK = new SimpleButton();
		    ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
		    panelControl1.SuspendLayout();
		    ((System.ComponentModel.ISupportInitialize)panelControl2).BeginInit();
		    panelControl2.SuspendLayout();
		    SuspendLayout();
		    lcHotline.Appearance.Font = new Font("Tahoma", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
		    lcHotline.Appearance.Options.UseFont = true;
		    lcHotline.Location = new Point(12, 95);
		    lcHotline.Name = "lcHotline";
		    lcHotline.Size = new Size(171, 14);
		    lcHotline.TabIndex = 0;
		    lcHotline.Text = "Sie erreichen unsere Hotline";
		    lcContactInfos.AllowHtmlString = true;
		    lcContactInfos.Location = new Point(12, 115);
		    lcContactInfos.Name = "lcContactInfos";
		    lcContactInfos.Size = new Size(191, 78);
		    lcContactInfos.TabIndex = 2;
		    lcContactInfos.Text = "Montag - Donnerstag 08:00 - 16:00 Uhr\r\n\r\nFreitag 08:00 - 13:00 Uhr\r\n\r\nTel.: (01 23) 45 67 - 890\r\nFax: (01 23) 45 67 - 891";
		    lcFehlerInstall.Appearance.Font = new Font("Tahoma", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
		    lcFehlerInstall.Appearance.Options.UseFont = true;
		    lcFehlerInstall.Location = new Point(12, 12);
		    lcFehlerInstall.Name = "lcFehlerInstall";
		    lcFehlerInstall.Size = new Size(296, 28);
		    lcFehlerInstall.TabIndex = 3;
		    lcFehlerInstall.Text = "Es ist ein Fehler bei der Installation aufgetreten, \r\nbitte kontaktieren Sie die Hotline:";
		    lcSqlServerExitCode.Location = new Point(12, 46);
		    lcSqlServerExitCode.Name = "lcSqlServerExitCode";
		    lcSqlServerExitCode.Size = new Size(110, 13);
		    lcSqlServerExitCode.TabIndex = 4;
		    lcSqlServerExitCode.Text = "SQL Server - Exit Code";
		    lcSsmsExitCode.Location = new Point(12, 65);
		    lcSsmsExitCode.Name = "lcSsmsExitCode";
		    lcSsmsExitCode.Size = new Size(82, 13);
		    lcSsmsExitCode.TabIndex = 5;
		    lcSsmsExitCode.Text = "SSMS - Exit Code";
		    panelControl1.Controls.Add(lcSqlServerExitCode);
		    panelControl1.Controls.Add(lcSsmsExitCode);
		    panelControl1.Controls.Add(lcEMail);
		    panelControl1.Controls.Add(linklbEMail);
		    panelControl1.Controls.Add(panelControl2);
		    panelControl1.Dock = DockStyle.Fill;
		    panelControl1.Location = new Point(0, 0);
		    panelControl1.Name = "panelControl1";
		    panelControl1.Size = new Size(373, 274);
		    panelControl1.TabIndex = 6;
		    lcEMail.Location = new Point(12, 202);
		    lcEMail.Name = "lcEMail";
		    lcEMail.Size = new Size(76, 13);
		    lcEMail.TabIndex = 2;
		    lcEMail.Text = "oder per E-Mail:";
		    linklbEMail.AutoSize = true;
		    linklbEMail.Location = new Point(89, 202);
		    linklbEMail.Name = "linklbEMail";
		    linklbEMail.Size = new Size(135, 13);
		    linklbEMail.TabIndex = 1;
		    linklbEMail.TabStop = true;
		    linklbEMail.Text = "hotline@helpdesk.example";
		    linklbEMail.LinkClicked += LinklbEMail_LinkClicked;
		    panelControl2.Controls.Add(btnOK);
		    panelControl2.Dock = DockStyle.Bottom;
		    panelControl2.Location = new Point(2, 231);
		    panelControl2.Name = "panelControl2";
		    panelControl2.Size = new Size(369, 41);
		    panelControl2.TabIndex = 0;
		    btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		    btnOK.Location = new Point(289, 6);
		    btnOK.Name = "btnOK";
		    btnOK.Size = new Size(75, 30);
		    btnOK.TabIndex = 0;
		    btnOK.Text = "&OK";
		    btnOK.Click += BtnOK_Click;
		    AutoScaleDimensions = new SizeF(6f, 13f);
		    AutoScaleMode = AutoScaleMode.Font;
		    ClientSize = new Size(373, 274);
		    Controls.Add(lcFehlerInstall);
		    Controls.Add(lcContactInfos);
		    Controls.Add(lcHotline);
		    Controls.Add(panelControl1);
		    MaximizeBox = false;
		    MinimizeBox = false;
		    Name = "HotlineForm";
		    ShowIcon = false;
		    Text = "Hotline";
		    ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
		    panelControl1.ResumeLayout(false);
		    panelControl1.PerformLayout();
		    ((System.ComponentModel.ISupportInitialize)panelControl2).EndInit();
		    panelControl2.ResumeLayout(false);
		    ResumeLayout(false);
		    PerformLayout();
		}
	}
}
