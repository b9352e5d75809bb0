// Stand-in for the maker's separate code-editor product: the find / replace and go-to-line
// dialogs and the printing of a SyntaxEdit, on the framework's forms, print document and print
// dialogs.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
	public class Printing
	{
		private readonly SyntaxEdit owner;
		private readonly PrintDocument document = new PrintDocument();
		private int line;

		internal Printing(SyntaxEdit owner)
		{
			this.owner = owner;
			document.BeginPrint += delegate { line = 0; };
			document.PrintPage += PrintPage;
		}

		/// <summary>
		/// Prints on the printer chosen in the framework's print dialog; with no printer, says so.
		/// The print and preview dialogs each leave a controller of their own on the document, so
		/// both give it back the one it had before.
		/// </summary>
		public void Print()
		{
			PrintController controller = document.PrintController;
			using (PrintDialog dialog = new PrintDialog { Document = document, UseEXDialog = true })
				if (dialog.ShowDialog() == DialogResult.OK)
					try
					{
						document.Print();
					}
					catch (InvalidPrinterException e)
					{
						MessageBox.Show(e.Message);
					}
					finally
					{
						document.PrintController = controller;
					}
		}

		public DialogResult ExecutePrintPreviewDialog()
		{
			PrintController controller = document.PrintController;
			using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = document })
				try
				{
					return dialog.ShowDialog();
				}
				finally
				{
					document.PrintController = controller;
				}
		}

		public DialogResult ExecutePageSetupDialog()
		{
			using (PageSetupDialog dialog = new PageSetupDialog { Document = document })
				return dialog.ShowDialog();
		}

		private void PrintPage(object sender, PrintPageEventArgs e)
		{
			TextLines lines = owner.Lines;
			float height = owner.Font.GetHeight(e.Graphics);
			for (float y = e.MarginBounds.Top; line < lines.Count && y + height <= e.MarginBounds.Bottom; line++, y += height)
				e.Graphics.DrawString(lines[line].Replace("\t", "    "), owner.Font, Brushes.Black, e.MarginBounds.Left, y);
			e.HasMorePages = line < lines.Count;
		}
	}

	public class GotoLineDialog : Form
	{
		private readonly NumericUpDown number = new NumericUpDown { Location = new Point(100, 10), Width = 150 };

		public GotoLineDialog()
		{
			Text = "Go To Line";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(260, 80);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(94, 45) };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, 45) };
			Controls.AddRange(new Control[] { new Label { Text = "Line number:", Location = new Point(10, 13), AutoSize = true }, number, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Asks for a line from 1 to lineCount; line is 0-based on entry and on return.
		/// </summary>
		public DialogResult Execute(SyntaxEdit edit, int lineCount, ref int line)
		{
			number.Minimum = 1;
			number.Maximum = Math.Max(1, lineCount);
			number.Value = Math.Max(1, Math.Min(line + 1, number.Maximum));
			number.Select(0, number.Text.Length);
			DialogResult result = ShowDialog(edit.TopLevelControl);
			if (result == DialogResult.OK)
				line = (int)number.Value - 1;
			return result;
		}
	}

	public class SearchDialog : Form
	{
		private readonly TextBox find = new TextBox { Location = new Point(90, 8), Width = 170 };
		private readonly TextBox replace = new TextBox { Location = new Point(90, 36), Width = 170 };
		private readonly Label replaceLabel = new Label { Text = "Replace with:", Location = new Point(8, 39), AutoSize = true };
		private readonly CheckBox matchCase = new CheckBox { Text = "Match case", Location = new Point(8, 66), AutoSize = true };
		private readonly Button replaceOne = new Button { Text = "Replace", Location = new Point(270, 35), Width = 85 };
		private readonly Button replaceAll = new Button { Text = "Replace All", Location = new Point(270, 63), Width = 85 };
		private SyntaxEdit edit;

		public SearchDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(363, 124);
			Button next = new Button { Text = "Find Next", Location = new Point(270, 7), Width = 85 };
			Button close = new Button { Text = "Close", Location = new Point(270, 91), Width = 85 };
			Controls.AddRange(new Control[] { new Label { Text = "Find what:", Location = new Point(8, 11), AutoSize = true },
				find, replaceLabel, replace, matchCase, next, replaceOne, replaceAll, close });
			next.Click += delegate { FindNext(); };
			replaceOne.Click += delegate { ReplaceOne(); };
			replaceAll.Click += delegate { ReplaceAll(); };
			close.Click += delegate { Close(); };
			AcceptButton = next;
			CancelButton = close;
		}

		/// <summary>
		/// Shows the find, or with replace the find and replace, dialog for the edit. Its search
		/// starts with the edit's one-line selection.
		/// </summary>
		public void Execute(SyntaxEdit edit, bool modal, bool replace)
		{
			this.edit = edit;
			Text = replace ? "Replace" : "Find";
			this.replace.Visible = replaceLabel.Visible = replaceOne.Visible = replaceAll.Visible = replace;
			SyntaxSource source = edit.Source;
			if (source.HasSelection && source.SelStart.Y == source.SelEnd.Y)
				find.Text = source.SelectedText;
			find.SelectAll();
			if (modal)
				ShowDialog(edit.TopLevelControl);
			else if (Visible)
				Activate();
			else
				Show(edit.TopLevelControl);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// A modeless dialog is kept for the next Execute.
			if (!Modal && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		private StringComparison Comparison
		{
			get { return matchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase; }
		}

		/// <summary>
		/// Selects the next match after the selection, going round to the top.
		/// </summary>
		private bool FindNext()
		{
			SyntaxSource source = edit.Source;
			string text = source.Text;
			int index = find.Text.Length == 0 ? -1 : text.IndexOf(find.Text, source.ToIndex(source.SelEnd), Comparison);
			if (index < 0 && find.Text.Length > 0)
				index = text.IndexOf(find.Text, Comparison);
			if (index < 0)
			{
				MessageBox.Show(this, string.Format("'{0}' was not found.", find.Text), Text);
				return false;
			}
			source.Select(source.ToPoint(index), source.ToPoint(index + find.Text.Length));
			edit.MakeVisible(source.Position, true);
			return true;
		}

		private void ReplaceOne()
		{
			if (string.Equals(edit.Source.SelectedText, find.Text, Comparison) && find.Text.Length > 0)
				edit.Selection.Insert(replace.Text, false);
			FindNext();
		}

		private void ReplaceAll()
		{
			SyntaxSource source = edit.Source;
			if (find.Text.Length == 0)
				return;
			string text = Regex.Replace(source.Text, Regex.Escape(find.Text), m => replace.Text,
				matchCase.Checked ? RegexOptions.None : RegexOptions.IgnoreCase);
			if (text == source.Text)
				return;
			Point caret = source.Position;
			source.Replace(Point.Empty, source.Clamp(new Point(int.MaxValue, int.MaxValue)), text, false);
			source.Position = caret;
		}
	}
}
