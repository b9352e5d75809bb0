/*
 * Builds a fixed, centred dialog with one public text box; Enter and Escape act as OK and Cancel,
 * and each button closes the dialog with its own DialogResult.
 */
namespace DebugDemo
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Asks for a watch expression; frmMain reads tbWatch after OK.
	/// </summary>
	public class frmWatch : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbWatch;
		public System.Windows.Forms.TextBox tbWatch;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btCancel;

		public frmWatch()
		{
			InitializeComponent();
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.lbWatch = new System.Windows.Forms.Label();
			this.tbWatch = new System.Windows.Forms.TextBox();
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbWatch
			// 
			this.lbWatch.AutoSize = true;
			this.lbWatch.Location = new System.Drawing.Point(12, 9);
			this.lbWatch.Name = "lbWatch";
			this.lbWatch.Text = "Expression:";
			// 
			// tbWatch
			// 
			this.tbWatch.Location = new System.Drawing.Point(12, 28);
			this.tbWatch.Name = "tbWatch";
			this.tbWatch.Size = new System.Drawing.Size(300, 20);
			this.tbWatch.TabIndex = 0;
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(156, 60);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(237, 60);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 2;
			this.btCancel.Text = "Cancel";
			// 
			// frmWatch
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(324, 95);
			this.Controls.Add(this.lbWatch);
			this.Controls.Add(this.tbWatch);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmWatch";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Watch";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
