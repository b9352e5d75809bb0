/*
 * Modal About dialog with a fixed layout and one OK button that both accepts and cancels; the
 * version line comes from the running assembly.
 */
namespace DebugDemo
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// The About box.
	/// </summary>
	public class CompanyInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbProduct;
		private System.Windows.Forms.Label lbVersion;
		private System.Windows.Forms.Label lbDescription;
		private System.Windows.Forms.Button btOK;

		public CompanyInfo()
		{
			InitializeComponent();
			lbVersion.Text = "Version " + GetType().Assembly.GetName().Version;
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.lbProduct = new System.Windows.Forms.Label();
			this.lbVersion = new System.Windows.Forms.Label();
			this.lbDescription = new System.Windows.Forms.Label();
			this.btOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbProduct
			// 
			this.lbProduct.AutoSize = true;
			this.lbProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
			this.lbProduct.Location = new System.Drawing.Point(12, 12);
			this.lbProduct.Name = "lbProduct";
			this.lbProduct.Text = "VelneNo Scripter - Script Runner";
			// 
			// lbVersion
			// 
			this.lbVersion.AutoSize = true;
			this.lbVersion.Location = new System.Drawing.Point(14, 40);
			this.lbVersion.Name = "lbVersion";
			// 
			// lbDescription
			// 
			this.lbDescription.Location = new System.Drawing.Point(14, 62);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new System.Drawing.Size(300, 40);
			this.lbDescription.Text = "A small script IDE built on ScriptRun and ScriptDebugger: edit, run and debug C# and VB.NET scripts.";
			// 
			// btOK
			// 
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(239, 110);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 0;
			this.btOK.Text = "OK";
			// 
			// CompanyInfo
			// 
			this.AcceptButton = this.btOK;
			this.CancelButton = this.btOK;
			this.ClientSize = new System.Drawing.Size(326, 145);
			this.Controls.Add(this.lbProduct);
			this.Controls.Add(this.lbVersion);
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CompanyInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
