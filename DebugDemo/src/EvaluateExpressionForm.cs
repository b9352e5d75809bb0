/*
 * Modal dialog that sends the typed expression to a ScriptDebugger and shows the answer as a
 * one-level tree, with the result as root and its children beneath. Debugger must be set before
 * the form is shown, because OnLoad subscribes to it. Results arrive asynchronously through the
 * completion event and are drawn on the form's thread.
 */
namespace DebugDemo
{
	using System;
	using System.Windows.Forms;

	using VelneNo.Scripter.Debugger;

	/// <summary>
	/// Evaluates an expression in the stopped script and shows the result with its children.
	/// </summary>
	public class EvaluateExpressionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lbExpression;
		private System.Windows.Forms.TextBox tbExpression;
		private System.Windows.Forms.Button btEvaluate;
		private System.Windows.Forms.TreeView tvResult;
		private System.Windows.Forms.Button btClose;

		public EvaluateExpressionForm()
		{
			InitializeComponent();
		}

		public ScriptDebugger Debugger { get; set; }

		/// <summary>
		/// When set, the exception that stopped the script is evaluated as the form opens.
		/// </summary>
		public bool EvaluateCurrentException { get; set; }

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.lbExpression = new System.Windows.Forms.Label();
			this.tbExpression = new System.Windows.Forms.TextBox();
			this.btEvaluate = new System.Windows.Forms.Button();
			this.tvResult = new System.Windows.Forms.TreeView();
			this.btClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbExpression
			// 
			this.lbExpression.AutoSize = true;
			this.lbExpression.Location = new System.Drawing.Point(12, 9);
			this.lbExpression.Name = "lbExpression";
			this.lbExpression.Text = "Expression:";
			// 
			// tbExpression
			// 
			this.tbExpression.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbExpression.Location = new System.Drawing.Point(12, 28);
			this.tbExpression.Name = "tbExpression";
			this.tbExpression.Size = new System.Drawing.Size(360, 20);
			this.tbExpression.TabIndex = 0;
			// 
			// btEvaluate
			// 
			this.btEvaluate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btEvaluate.Location = new System.Drawing.Point(378, 26);
			this.btEvaluate.Name = "btEvaluate";
			this.btEvaluate.Size = new System.Drawing.Size(75, 23);
			this.btEvaluate.TabIndex = 1;
			this.btEvaluate.Text = "Evaluate";
			this.btEvaluate.Click += new System.EventHandler(this.btEvaluate_Click);
			// 
			// tvResult
			// 
			this.tvResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tvResult.Location = new System.Drawing.Point(12, 58);
			this.tvResult.Name = "tvResult";
			this.tvResult.Size = new System.Drawing.Size(441, 240);
			this.tvResult.TabIndex = 2;
			// 
			// btClose
			// 
			this.btClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Location = new System.Drawing.Point(378, 306);
			this.btClose.Name = "btClose";
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.TabIndex = 3;
			this.btClose.Text = "Close";
			// 
			// EvaluateExpressionForm
			// 
			this.AcceptButton = this.btEvaluate;
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(465, 341);
			this.Controls.Add(this.lbExpression);
			this.Controls.Add(this.tbExpression);
			this.Controls.Add(this.btEvaluate);
			this.Controls.Add(this.tvResult);
			this.Controls.Add(this.btClose);
			this.MinimizeBox = false;
			this.Name = "EvaluateExpressionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Evaluate Expression";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Subscribed only while the form is open. Any evaluation that finishes on this
			// debugger in that time is drawn here, including ones requested by other windows.
			Debugger.ExpressionEvaluationComplete += Debugger_ExpressionEvaluationComplete;
			if (EvaluateCurrentException)
			{
				// The exception text is placed in the box and sent at once, so the user can also
				// edit it and evaluate again.
				tbExpression.Text = ScriptDebugger.CurrentException;
				Evaluate();
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Debugger.ExpressionEvaluationComplete -= Debugger_ExpressionEvaluationComplete;
			base.OnFormClosed(e);
		}

		private void Evaluate()
		{
			tvResult.Nodes.Clear();
			// Whitespace-only input sends nothing and leaves the tree empty. The debugger receives
			// the trimmed text.
			if (tbExpression.Text.Trim() != string.Empty)
				Debugger.EvaluateExpression(tbExpression.Text.Trim(), true);
		}

		private void btEvaluate_Click(object sender, EventArgs e)
		{
			Evaluate();
		}

		private static TreeNode NodeOf(ExpressionEvaluationResult result)
		{
			if (result.ErrorMessage != null)
				return new TreeNode(result.Name + ": " + result.ErrorMessage);
			return new TreeNode(result.Type + " " + result.Name + " = " + result.Value);
		}

		/// <summary>
		/// Raised on the debugger's thread, so the tree is filled on the form's thread.
		/// </summary>
		private void Debugger_ExpressionEvaluationComplete(object sender, ExpressionEvaluationCompleteEventArgs e)
		{
			// A result that arrives before the window handle exists is dropped, because
			// BeginInvoke needs a handle.
			if (!IsHandleCreated)
				return;
			BeginInvoke(new Action(() =>
			{
				tvResult.BeginUpdate();
				tvResult.Nodes.Clear();
				// A null Result means the whole evaluation failed. Children are added only one
				// level deep and cannot be expanded further here.
				TreeNode node = e.Result != null ? NodeOf(e.Result) : new TreeNode("Error: " + e.ErrorMessage);
				tvResult.Nodes.Add(node);
				if (e.Children != null)
					foreach (ExpressionEvaluationResult child in e.Children)
						node.Nodes.Add(NodeOf(child));
				node.Expand();
				tvResult.EndUpdate();
			}));
		}
	}
}
