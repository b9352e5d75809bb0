namespace DebugDemo
{
	using VelneNo.Editor;
	using VelneNo.Scripter;

	/// <summary>
	/// An MDI child showing one script file. SyntaxEditSplit sits in the hidden pnSplitEdit above
	/// the hidden splitter1; frmMain shows both and gives SyntaxEditSplit the main view's source
	/// to split the view.
	/// </summary>
	public class Editor : System.Windows.Forms.Form
	{
		public SyntaxEdit SyntaxEdit;
		public SyntaxEdit SyntaxEditSplit;
		public System.Windows.Forms.Panel pnSplitEdit;
		public System.Windows.Forms.Splitter splitter1;
		private VelneNo.Scripter.ScriptRun scriptRun;
		private System.ComponentModel.IContainer components;

		public Editor()
		{
			InitializeComponent();
			// Mono leaves the children of a hidden panel at their old size when the panel is
			// resized, so the split view is laid out again when the panel is shown.
			this.pnSplitEdit.VisibleChanged += delegate { this.pnSplitEdit.PerformLayout(); };
		}

		public ScriptRun ScriptRun
		{
			get { return scriptRun; }
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SyntaxEdit = new VelneNo.Editor.SyntaxEdit();
			this.SyntaxEditSplit = new VelneNo.Editor.SyntaxEdit();
			this.pnSplitEdit = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.scriptRun = new VelneNo.Scripter.ScriptRun(this.components);
			this.pnSplitEdit.SuspendLayout();
			this.SuspendLayout();
			// 
			// SyntaxEdit
			// 
			this.SyntaxEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SyntaxEdit.Name = "SyntaxEdit";
			this.SyntaxEdit.TabIndex = 2;
			// 
			// SyntaxEditSplit
			// 
			this.SyntaxEditSplit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SyntaxEditSplit.Name = "SyntaxEditSplit";
			this.SyntaxEditSplit.TabIndex = 0;
			// 
			// pnSplitEdit
			// 
			this.pnSplitEdit.Controls.Add(this.SyntaxEditSplit);
			this.pnSplitEdit.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnSplitEdit.Height = 150;
			this.pnSplitEdit.Name = "pnSplitEdit";
			this.pnSplitEdit.TabIndex = 0;
			this.pnSplitEdit.Visible = false;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Name = "splitter1";
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			this.splitter1.Visible = false;
			// 
			// Editor
			// 
			this.ClientSize = new System.Drawing.Size(600, 400);
			// The fill view is added first so that the panel and splitter dock above it.
			this.Controls.Add(this.SyntaxEdit);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.pnSplitEdit);
			this.Name = "Editor";
			this.Text = "Editor";
			this.pnSplitEdit.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
