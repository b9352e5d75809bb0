/*
 * Drives the debugger demo's main form from xUnit. Each test calls Run, which gives the demo a
 * copy of the sample scripts, shows frmMain and polls modal dialogs with a WinForms timer. The
 * body then clicks menu items reached through private fields and asserts on the form's lists,
 * editors and status panels. F, Protected and Click reach private fields and protected event
 * methods, while Type and Gutter feed keystrokes and mouse clicks. WaitFor pumps the message loop
 * until a condition holds, which the debugger steps need because stops arrive through events. Each
 * test's answer callback either keeps a dialog open for a later tick by returning true, or has it
 * closed by returning false.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DebugDemo;
using Microsoft.Win32;
using VelneNo.Editor;
using VelneNo.Scripter;
using VelneNo.Scripter.Debugger;
using Xunit;

namespace VelneNo.Tests
{
	/// <summary>
	/// The debugger demo driven through frmMain's menu items, its lists and the
	/// debugger's events; each modal dialog that opens is answered and closed by a timer.
	/// </summary>
	public class DemoTests
	{
		/// <summary>
		/// Every reflection lookup below uses these flags, so designer-generated private fields and
		/// protected On... methods are both found.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		/// <summary>
		/// Reads an instance field by name. An unknown name makes GetField return null, so the call
		/// fails with a NullReferenceException, and a field of another type fails the cast.
		/// </summary>
		static T F<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, Any).GetValue(o);
		}

		/// <summary>
		/// The overload is chosen by the exact runtime type of e, so a KeyPressEventArgs picks
		/// OnKeyPress(KeyPressEventArgs). Invoking it makes the control act as if it had raised
		/// that event itself.
		/// </summary>
		static void Protected(Control c, string method, EventArgs e)
		{
			c.GetType().GetMethod(method, Any, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		static void Click(frmMain f, string item)
		{
			F<ToolStripMenuItem>(f, item).PerformClick();
		}

		/// <summary>
		/// Assumes the active MDI child is a DebugDemo.Editor: the cast throws for any other form
		/// and fails when no child is open.
		/// </summary>
		static SyntaxEdit Edit(frmMain f)
		{
			return ((DebugDemo.Editor)f.ActiveMdiChild).SyntaxEdit;
		}

		/// <summary>
		/// Characters go one at a time through OnKeyPress, so a "\r" in the text acts as an Enter
		/// key press, as the VB edit in a later test relies on.
		/// </summary>
		static void Type(SyntaxEdit edit, string text)
		{
			foreach (char c in text)
				Protected(edit, "OnKeyPress", new KeyPressEventArgs(c));
		}

		/// <summary>
		/// A left click in the gutter beside the line, with the text scrolled to the top.
		/// </summary>
		static void Gutter(SyntaxEdit edit, int line)
		{
			edit.MakeVisible(System.Drawing.Point.Empty, false);
			Protected(edit, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 2, line * edit.Font.Height + 2, 0));
		}

		/// <summary>
		/// Returns the zero-based index of the first line containing text, or -1. Debugger
		/// positions are one-based, which is why the tests compare stops with Line(...) + 1.
		/// </summary>
		static int Line(SyntaxEdit edit, string text)
		{
			for (int i = 0; i < edit.Lines.Count; i++)
				if (edit.Lines[i].Contains(text))
					return i;
			return -1;
		}

		/// <summary>
		/// Polls every 10 ms while pumping messages, so that UI updates and event handlers
		/// marshalled to this thread can run. done is checked once more after the loop, so a
		/// condition met right at the deadline still passes. The caller's line number in the
		/// message names which wait timed out.
		/// </summary>
		static void WaitFor(Func<bool> done, int seconds = 60, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done(), "waited at line " + line);
		}

		/// <summary>
		/// Writes the text to a unique .cs file in the temp folder; the calling test deletes it
		/// afterwards.
		/// </summary>
		static string Script(string text)
		{
			string file = Path.Combine(Path.GetTempPath(), "demo" + Guid.NewGuid().ToString("N") + ".cs");
			File.WriteAllText(file, text);
			return file;
		}

		/// <summary>
		/// Starts the demo as Main does, Load opening the sample project; the body runs while each
		/// modal form of this thread goes, tick after tick until it closes, to answer. The test
		/// host's folder has no sample, so a copy goes to the first place the demo looks: the
		/// Documents "public" folder named in the registry.
		/// </summary>
		static void Run(Func<Form, bool> answer, Action<frmMain> body)
		{
			// documents is a fresh folder set as the Personal shell folder. The sample files keep
			// their relative paths under it: Substring(scripts.Length + 1) strips the Scripts
			// folder and the separator after it.
			string documents = Path.Combine(Path.GetTempPath(), "demo" + Guid.NewGuid().ToString("N"));
			string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts");
			foreach (string file in Directory.GetFiles(scripts, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(documents, "public", "Quantum Whale", "Scripter", "Scripts", file.Substring(scripts.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			// CreateSubKey opens the key or creates it. The Personal value written here is deleted
			// again in the finally block.
			RegistryKey folders = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
			folders.SetValue("Personal", documents);
			frmMain f = new frmMain();
			TextWriter console = Console.Out;
			// Tick runs on the UI thread, and it also fires inside the message loop that
			// ShowDialog runs, so a dialog can be answered while the body is still blocked in the
			// PerformClick that opened it.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// LastOrDefault picks the most recently opened modal form of this thread, for
				// example a message box shown over another dialog. Modeless windows such as the
				// search dialog are left alone.
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && !x.InvokeRequired);
				if (dialog != null && !answer(dialog))
					dialog.Close();
			};
			timer.Start();
			try
			{
				// Without a window manager nothing maximises the window: it is kept on screen
				// instead of cascading off it, since hovering moves the real pointer.
				f.StartPosition = FormStartPosition.Manual;
				f.Location = System.Drawing.Point.Empty;
				f.Show();
				Application.DoEvents();
				// Load gives the dialogs a folder that the sample lacks; Mono's dialog then starts in
				// its last folder, or if that is gone, on a Desktop that may not exist, and saves nothing.
				foreach (string dialog in new[] { "openFileDialog", "saveFileDialog", "openFileDialog1" })
					F<FileDialog>(f, dialog).InitialDirectory = Path.GetTempPath();
				body(f);
			}
			finally
			{
				// The timer is disposed first so that no tick acts on forms while they close.
				// Console output is restored, and the form is closed only if miExit has not
				// already disposed it.
				timer.Dispose();
				Console.SetOut(console);
				if (!f.IsDisposed)
					f.Close();
				f.Dispose();
				folders.DeleteValue("Personal");
				folders.Close();
				Directory.Delete(documents, true);
			}
		}

		/// <summary>
		/// Accelerator marks are stripped before comparing, so "&amp;OK" matches "OK". The result
		/// tells whether a button was found, which lets answers chain several Press calls with ||.
		/// </summary>
		static bool Press(Form dialog, string text)
		{
			Button button = All(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
			if (button != null)
				button.PerformClick();
			return button != null;
		}

		/// <summary>
		/// Depth-first and recursive: every nested control appears, each parent before its
		/// children.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> All(Control c)
		{
			return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		/// <summary>
		/// Types the name into Mono's file dialog and accepts it.
		/// </summary>
		static bool FileDialog(Form dialog, string file)
		{
			// The name box is taken to be the only editable control whose type is exactly
			// ComboBox. Returning false when there is none lets answer callbacks fall through to
			// Press for dialogs that are not file dialogs.
			ComboBox name = All(dialog).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList);
			if (name == null)
				return false;
			name.Text = file;
			((Button)dialog.AcceptButton).PerformClick();
			return true;
		}

		[Fact]
		public void FileMenuOpensTheSampleProjectNewSaveAsSaveOpenCloseProjectAndExit()
		{
			// A single answer serves both dialogs: Open gets the current value of open, which
			// changes during the test, and Save gets saved.
			string saved = Path.Combine(Path.GetTempPath(), "demo" + Guid.NewGuid().ToString("N") + ".cs");
			string open = null;
			Run(d => FileDialog(d, d.Text == "Open" ? open : saved), f =>
			{
				string main = f.ActiveMdiChild.Text;
				Assert.Equal("Program.cs", Path.GetFileName(main));
				Assert.True(Line(Edit(f), "static void Main(string[] args)") > 0);
				string project = Path.Combine(Path.GetDirectoryName(main), "DebuggerTest.csproj");

				// The first New entry opens an unsaved editor titled Noname2. Its first Save has
				// to go through the save dialog, and the second Save writes both edits to that
				// same file.
				F<ToolStripMenuItem>(f, "miNew").DropDownItems[0].PerformClick();
				Assert.Equal("Noname2", f.ActiveMdiChild.Text);
				Type(Edit(f), "// saved");
				Click(f, "miSave");
				Assert.Equal(saved, f.ActiveMdiChild.Text);
				Assert.Equal("// saved", File.ReadAllText(saved));
				Type(Edit(f), "!");
				Click(f, "miSave");
				Assert.Equal("// saved!", File.ReadAllText(saved));

				open = Path.Combine(Path.GetDirectoryName(main), "Calculator.cs");
				Click(f, "miOpen");
				Assert.Equal(open, f.ActiveMdiChild.Text);
				// Three children are expected: the sample's Program.cs, the saved editor and
				// Calculator.cs.
				Assert.Equal(3, f.MdiChildren.Length);

				Click(f, "miCloseProject");
				Assert.Empty(f.MdiChildren);
				open = project;
				Click(f, "miOpenProject");
				Assert.Equal(main, f.ActiveMdiChild.Text);
				// A unit added to a project that was not loaded goes in the project's namespace.
				new ScriptProject(project).AddUnit(Path.Combine(Path.GetDirectoryName(project), "Added.cs"));
				Assert.Contains("<Compile Include=\"Added.cs\" />", File.ReadAllText(project));

				// Exit is expected to dispose the form itself, which is why Run's finally block
				// checks IsDisposed before closing it.
				Click(f, "miExit");
				Assert.True(f.IsDisposed);
			});
			File.Delete(saved);
		}

		[Fact]
		public void EditMenuCutUndoRedoPasteAndTheStatusBar()
		{
			// An answer of false closes any dialog as soon as it appears.
			Run(d => false, f =>
			{
				SyntaxEdit edit = Edit(f);
				int lines = edit.Lines.Count;
				Click(f, "miSelectAll");
				Click(f, "miCopy");
				Assert.Contains("static void Main(string[] args)", Clipboard.GetText());
				// Cutting everything leaves one empty line, and the status bar then shows Modified
				// and the caret at 0, 0.
				Click(f, "miCut");
				Assert.Equal(1, edit.Lines.Count);
				Assert.Equal("Modified", F<StatusBarPanel>(f, "sbpModified").Text);
				Assert.Equal("Line: 0, Char: 0", F<StatusBarPanel>(f, "sbpPosition").Text);
				Click(f, "miUndo");
				Assert.Equal(lines, edit.Lines.Count);
				Click(f, "miRedo");
				Assert.Equal(1, edit.Lines.Count);
				Click(f, "miPaste");
				Assert.Equal(lines, edit.Lines.Count);
				// After the paste, the position panel shows the caret's Y and X as line and
				// character.
				Assert.Equal(string.Format("Line: {0}, Char: {1}", edit.Position.Y, edit.Position.X), F<StatusBarPanel>(f, "sbpPosition").Text);
				Protected(edit, "OnKeyDown", new KeyEventArgs(Keys.Insert));
				Assert.Equal("Overwrite", F<StatusBarPanel>(f, "sbpOverwrite").Text);
				// A message built for the editor's handle with 'f' as wParam is expected to pass
				// PreProcessMessage unhandled.
				Message typed = Message.Create(edit.Handle, 0x102, (IntPtr)'f', IntPtr.Zero);
				Assert.False(edit.PreProcessMessage(ref typed));
			});
		}

		[Fact]
		public void SearchMenuFindsReplacesAndGoesToALine()
		{
			Run(d =>
			{
				All(d).OfType<NumericUpDown>().First().Value = 20;
				return Press(d, "OK");
			}, f =>
			{
				SyntaxEdit edit = Edit(f);
				Click(f, "miFind");
				// The search dialog is shown modeless (Visible, not Modal), so the timer never
				// closes it and the test drives it directly.
				Form search = edit.SearchDialog;
				Assert.True(search.Visible);
				All(search).OfType<TextBox>().First().Text = "calculator.Add";
				Press(search, "Find Next");
				Assert.Equal(Line(edit, "calculator.Add"), edit.Position.Y);
				search.Close();

				Click(f, "miReplace");
				// Replace reuses the same search form: the first text box holds the text to find
				// and the second its replacement.
				TextBox[] boxes = All(search).OfType<TextBox>().ToArray();
				boxes[0].Text = "stepCount";
				boxes[1].Text = "counter";
				Press(search, "Replace All");
				Assert.Equal(-1, Line(edit, "stepCount"));
				Assert.True(Line(edit, "counter++;") > 0);
				search.Close();

				Click(f, "miGoto");
				Assert.Equal(19, edit.Position.Y);
			});
		}

		[Fact]
		public void WindowMenuSplitsAndLaysOutTheEditorsWithATabEach()
		{
			Run(d => false, f =>
			{
				DebugDemo.Editor first = (DebugDemo.Editor)f.ActiveMdiChild;
				Click(f, "miSplit");
				Assert.True(first.pnSplitEdit.Visible);
				// Both halves of a split editor share one text source.
				Assert.Same(first.SyntaxEdit.Source, first.SyntaxEditSplit.Source);
				Assert.Equal("Remove S&plit", F<ToolStripMenuItem>(f, "miSplit").Text);
				Click(f, "miSplit");
				Assert.False(first.pnSplitEdit.Visible);

				F<ToolStripMenuItem>(f, "miNew").DropDownItems[0].PerformClick();
				TabControl tabs = F<TabControl>(f, "tbcEditorNames");
				Assert.Equal(new[] { "Program.cs", "Noname2" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
				Form second = f.ActiveMdiChild;
				Click(f, "miTileVert");
				// Vertical tiling puts the editors side by side, with the same top and different
				// lefts; horizontal tiling stacks them.
				Assert.Equal(first.Top, second.Top);
				Assert.NotEqual(first.Left, second.Left);
				Click(f, "miTileHorz");
				Assert.Equal(first.Left, second.Left);
				Assert.NotEqual(first.Top, second.Top);
				Click(f, "miCascade");
				Assert.NotEqual(first.Left, second.Left);
				Assert.NotEqual(first.Top, second.Top);
				Click(f, "miArrangeIcons");
				// Arranging icons leaves the second editor's tab selected, and picking tab 0
				// activates the first editor again.
				Assert.Equal(1, tabs.SelectedIndex);
				tabs.SelectedIndex = 0;
				Assert.Same(first, f.ActiveMdiChild);
			});
		}

		[Fact]
		public void PrintPreviewPageSetupAndPrintOpenForTheActiveEditor()
		{
			System.Drawing.Printing.PrintDocument previewed = null;
			string seen = "";
			Run(d =>
			{
				if (d is PrintPreviewDialog)
					previewed = ((PrintPreviewDialog)d).Document;
				else if (!seen.EndsWith(d.Text + "|"))
					seen += d.Text + "|";
				return Press(d, d.Text == "Print" ? "OK" : "Cancel") || Press(d, "OK");
			}, f =>
			{
				Click(f, "miPrintPreview");
				Assert.NotNull(previewed);
				Click(f, "miPageSetup");
				Click(f, "miPrint");
				// The last distinct dialog must have been Print, and after printing the document
				// is expected to use a StandardPrintController.
				Assert.EndsWith("Print|", seen);
				Assert.IsType<System.Drawing.Printing.StandardPrintController>(previewed.PrintController);
			});
		}

		[Fact]
		public void CodeExplorerShowsTheModuleAndTypesOfTheRunScript()
		{
			Run(d => false, f =>
			{
				// Running in process lets the explorer tree show the loaded module. The filter on
				// TreeNode.Tag keeps only the nodes that stand for types.
				F<ToolStripMenuItem>(f, "miSeparateProcess").Checked = false;
				Click(f, "miStartWithoutDebug");
				TreeView tree = F<TreeView>(f, "tvSyntax");
				Assert.Equal(1, tree.Nodes.Count);
				Assert.Equal(new[] { "Program", "Calculator" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Where(n => n.Tag is Type).Select(n => n.Text));
				Click(f, "miCodeExplorer");
				Assert.False(F<GroupBox>(f, "grExplorer").Visible);
				Assert.Equal("Open Code Explorer", F<ToolStripMenuItem>(f, "miCodeExplorer").Text);
			});
		}

		[Fact]
		public void RunAndStartWithoutDebuggingInAndOutOfProcess()
		{
			string vb = Path.Combine(Path.GetTempPath(), "demo" + Guid.NewGuid().ToString("N") + ".vb");
			File.WriteAllText(vb, "Module M\nSub Main()\nSystem.Console.WriteLine(\"From VB\")\nEnd Sub\nEnd Module\n");
			// The file dialog gets the VB file, and any other dialog, such as a prompt to save, is
			// answered with Yes.
			Run(d => FileDialog(d, vb) || Press(d, "Yes"), f =>
			{
				ToolStripMenuItem separate = F<ToolStripMenuItem>(f, "miSeparateProcess");
				ListBox output = F<ListBox>(f, "lbOutput");
				Assert.True(separate.Checked);
				separate.PerformClick();
				Assert.False(separate.Checked);
				Click(f, "miScriptRun");
				Click(f, "miStartWithoutDebug");
				// Run and Start Without Debugging each print the Step 5 line once, so two copies
				// are expected. Output items keep their trailing newline.
				Assert.Equal(2, output.Items.Cast<string>().Count(l => l.StartsWith("Step 5: total = 15")));
				Assert.Contains("Started in " + Application.StartupPath + "\n", output.Items.Cast<string>());

				SyntaxEdit edit = Edit(f);
				// With a breakpoint set, Run stops at it.
				ScriptDebugger debugger = (ScriptDebugger)f.GetType().GetProperty("Debugger", Any).GetValue(f);
				int stopped = 0, add = Line(edit, "total = calculator.Add");
				debugger.ExecutionStopped += (s, e) => stopped = e.Position.StartLine;
				Gutter(edit, add);
				Click(f, "miScriptRun");
				WaitFor(() => stopped != 0);
				Assert.Equal(add + 1, stopped);
				Click(f, "miStopDebug");
				WaitFor(() => !debugger.IsDebugging);
				// A second click on the same gutter row removes the breakpoint again.
				Gutter(edit, add);

				separate.PerformClick();
				Click(f, "miStartWithoutDebug");
				// Out of process, the script is built into an executable on disk. /proc is scanned
				// for a command line that names it, and entries that cannot be read count as no
				// match.
				string exe = F<ScriptRun>(f, "scriptRun").Host.ExecutableModulePath;
				Assert.True(File.Exists(exe));
				WaitFor(() => Directory.GetDirectories("/proc").Any(p => { try { return File.ReadAllText(p + "/cmdline").Contains(exe); } catch { return false; } }), 20);

				// A VB file opened without a project runs as VB.
				separate.PerformClick();
				Click(f, "miCloseProject");
				Click(f, "miOpen");
				Click(f, "miScriptRun");
				Assert.Contains("From VB\n", output.Items.Cast<string>());
				// Saved when asked, the edited text is what runs.
				Edit(f).Position = new System.Drawing.Point(0, 2);
				Type(Edit(f), "System.Console.WriteLine(\"Edited\")\r");
				Click(f, "miScriptRun");
				Assert.Contains("Edited\n", output.Items.Cast<string>());
			});
			File.Delete(vb);
		}

		[Fact]
		public void DebuggingFromTheMenusWithBreakpointsStepsStackLocalsWatchesAndEvaluation()
		{
			// watch names the variable used by the first Add Watch, and the test changes it later.
			string evaluated = null, watch = "stepCount";
			Run(d =>
			{
				if (d is frmWatch)
				{
					((frmWatch)d).tbWatch.Text = ((frmWatch)d).tbWatch.Text == "" ? watch : "total";
					return Press(d, "OK");
				}
				TreeView result = All(d).OfType<TreeView>().First();
				TextBox expression = All(d).OfType<TextBox>().First();
				if (expression.Text == "")
				{
					expression.Text = "calculator";
					return Press(d, "Evaluate");
				}
				if (result.Nodes.Count == 0)
					return true;
				evaluated = string.Join("|", new[] { result.Nodes[0] }.Concat(result.Nodes[0].Nodes.Cast<TreeNode>()).Select(n => n.Text));
				return false;
			}, f =>
			{
				SyntaxEdit edit = Edit(f);
				ScriptDebugger debugger = (ScriptDebugger)f.GetType().GetProperty("Debugger", Any).GetValue(f);
				int stops = 0, switched = 0;
				// Counters are updated with Interlocked because the debugger may raise these
				// events off the UI thread.
				debugger.ExecutionStopped += delegate { Interlocked.Increment(ref stops); };
				debugger.StackFrameSwitched += delegate { Interlocked.Increment(ref switched); };
				// pos holds the current one-based stop line; it reads -1 once debugging has
				// stopped.
				Func<int> stopLine = () => F<ExecutionPosition>(f, "pos").StartLine;
				// Calls the non-public BookMarks.At for a line and returns the marks found there
				// as an array.
				Func<SyntaxEdit, int, int[]> marks = (e, l) => ((System.Collections.Generic.IEnumerable<int>)typeof(VelneNo.Editor.TextSource.BookMarks)
					.GetMethod("At", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(e.Source.BookMarks, new object[] { l })).ToArray();
				int add = Line(edit, "total = calculator.Add"), average = Line(edit, "double average");
				// An unsaved editor's gutter toggles too, and the stops below look past its tab.
				F<ToolStripMenuItem>(f, "miNew").DropDownItems[0].PerformClick();
				Gutter(Edit(f), 0);
				Gutter(Edit(f), 0);
				F<TabControl>(f, "tbcEditorNames").SelectedIndex = 0;
				Gutter(edit, add);
				Gutter(edit, average);
				Assert.Equal(new[] { "line " + (add + 1), "line " + (average + 1) },
					F<ListView>(f, "lvBreakpoints").Items.Cast<ListViewItem>().Select(i => i.Text));
				// Before debugging, the breakpoint line has style 1; while execution is stopped on
				// it, the style reads 0.
				Assert.Equal(1, edit.Source.LineStyles.GetLineStyle(add));

				Click(f, "miStartDebug");
				WaitFor(() => stops == 1);
				Assert.Equal(add + 1, stopLine());
				Assert.Equal(0, edit.Source.LineStyles.GetLineStyle(add));
				WaitFor(() => F<ListBox>(f, "lbOutput").Items.Contains("Hello from the debugger test"));

				// Stepping into Calculator.Add opens Calculator.cs, and stepping over then moves
				// exactly one line.
				Click(f, "miStepInto");
				WaitFor(() => stops == 2);
				Assert.Equal(new[] { int.MaxValue }, marks(edit, add));
				Assert.EndsWith("Calculator.cs", f.ActiveMdiChild.Text);
				int entered = stopLine();
				Click(f, "miStepOver");
				WaitFor(() => stops == 3);
				Assert.Equal(entered + 1, stopLine());
				SyntaxEdit calc = Edit(f);
				// calcA is the line before the first "return (double)" line and calcB is that
				// line, and both get breakpoints.
				int calcA = Line(calc, "return (double)") - 1, calcB = calcA + 1;
				Gutter(calc, calcA);
				Gutter(calc, calcB);

				TabControl tabs = F<TabControl>(f, "tcBottom");
				ListView breakpoints = F<ListView>(f, "lvBreakpoints");
				// The bottom tabs used here are 1 breakpoints, 2 call stack, 3 locals, 4 watches
				// and 5 errors.
				tabs.SelectedIndex = 1;
				breakpoints.Items.Cast<ListViewItem>().First(i => ((Breakpoint)i.Tag).Line == average + 1).Selected = true;
				// A few lines high, the editor has to scroll to the breakpoint's line.
				f.MdiChildren.First(c => c.Text.EndsWith("Program.cs")).Height = 150;
				edit.MakeVisible(System.Drawing.Point.Empty, false);
				Protected(breakpoints, "OnDoubleClick", EventArgs.Empty);
				Assert.EndsWith("Program.cs", f.ActiveMdiChild.Text);
				// top is the first visible line after the double click. Resetting the scroll and
				// calling MakeVisible on the average line must give the same top, so the double
				// click scrolled the same way.
				int top = edit.ScreenToText(0, 2).Y;
				edit.MakeVisible(System.Drawing.Point.Empty, false);
				edit.MakeVisible(new System.Drawing.Point(0, average), true);
				Assert.Equal(edit.ScreenToText(0, 2).Y, top);

				ListView stack = F<ListView>(f, "lvCallStack");
				tabs.SelectedIndex = 2;
				// Two frames are listed, Add above Main, and SortOrder.None keeps that
				// innermost-first order.
				WaitFor(() => stack.Items.Count == 2);
				Assert.Equal(SortOrder.None, stack.Sorting);
				Assert.Equal("Name: DebuggerTest.Calculator.Add", stack.Items[0].Text);
				stack.Items[0].Selected = true;
				Protected(stack, "OnDoubleClick", EventArgs.Empty);
				WaitFor(() => switched == 1);
				// Picking the current frame leaves no separate frame line (-1). Picking Main's
				// frame then sets stackFrameLine to the zero-based add line and brings Program.cs
				// forward.
				Assert.Equal(-1, F<int>(f, "stackFrameLine"));
				Assert.Equal(0, calc.Source.LineStyles.GetLineStyle(stopLine() - 1));
				stack.Items[1].Selected = true;
				Protected(stack, "OnDoubleClick", EventArgs.Empty);
				WaitFor(() => F<int>(f, "stackFrameLine") == add);
				Assert.EndsWith("Program.cs", f.ActiveMdiChild.Text);

				TreeView locals = F<TreeView>(f, "tvLocals");
				tabs.SelectedIndex = 3;
				WaitFor(() => locals.Nodes.Cast<TreeNode>().Any(n => n.Text == "System.Int32 total = 0"));
				// A value below the first level (args.SyncRoot) is fetched as it is expanded.
				Func<TreeView, TreeNode> nested = t => t.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith("System.String[] args")).Nodes.Cast<TreeNode>().First(n => n.Nodes.Count > 0);
				// The wait for the tree to match the locals list makes sure it is fully built
				// before a nested node is picked and expanded.
				WaitFor(() => locals.Nodes.Count == F<System.Collections.Generic.IList<WatchInfo>>(f, "locals").Count);
				TreeNode expanded = nested(locals);
				expanded.Expand();
				WaitFor(() => expanded.Nodes.Cast<TreeNode>().Any(n => n.Text == "System.Int32 Length = 1"));

				TreeView watches = F<TreeView>(f, "tvWatches");
				ContextMenuStrip menu = F<ContextMenuStrip>(f, "cmWatches");
				tabs.SelectedIndex = 4;
				// Add Watch opens frmWatch, answered with stepCount; Edit replaces it with total;
				// Delete clears the tree.
				F<ToolStripMenuItem>(f, "cmiAddWatch").PerformClick();
				WaitFor(() => watches.Nodes.Count == 1 && watches.Nodes[0].Text == "System.Int32 stepCount = 0");
				watches.SelectedNode = watches.Nodes[0];
				menu.Show(watches, 0, 0);
				F<ToolStripMenuItem>(f, "cmiEditWatch").PerformClick();
				WaitFor(() => watches.Nodes.Count == 1 && watches.Nodes[0].Text == "System.Int32 total = 0");
				watches.SelectedNode = watches.Nodes[0];
				menu.Show(watches, 0, 0);
				F<ToolStripMenuItem>(f, "cmiDeleteWatch").PerformClick();
				Assert.Empty(watches.Nodes);
				watch = "args";
				F<ToolStripMenuItem>(f, "cmiAddWatch").PerformClick();
				WaitFor(() => watches.Nodes.Count == 1);
				expanded = nested(watches);
				// Deleting a child below the args watch leaves the root watch in place, and
				// expanding that node still fetches its values.
				watches.SelectedNode = expanded.Nodes[0];
				menu.Show(watches, 0, 0);
				F<ToolStripMenuItem>(f, "cmiDeleteWatch").PerformClick();
				Assert.Single(watches.Nodes);
				expanded.Expand();
				WaitFor(() => expanded.Nodes.Cast<TreeNode>().Any(n => n.Text == "System.Int32 Length = 1"));

				Click(f, "miEvaluate");
				// The expected text is the evaluated calculator root followed by its two members,
				// as the answer joined them.
				Assert.Equal("DebuggerTest.Calculator calculator = {DebuggerTest.Calculator}|System.Int32 calls = 0|System.String Name = \"Calculator\"", evaluated);

				string hovered = null;
				debugger.ExpressionEvaluationComplete += (s, e) => hovered = e.Result.Name + "=" + e.Result.Value;
				edit = Edit(f);
				edit.MakeVisible(new System.Drawing.Point(0, add), true);
				// The pixel row is found by scanning for the add line, plus 2. The column is one
				// character into "total", so the hover lands on that word.
				int y = Enumerable.Range(0, edit.Height).First(v => edit.ScreenToText(0, v).Y == add) + 2;
				System.Drawing.Point word = new System.Drawing.Point(Enumerable.Range(0, edit.Width).First(x => edit.ScreenToText(x, y).X == edit.Lines[add].IndexOf("total") + 1), y);
				// The real pointer is moved as well as sending the mouse move, since hovering
				// reads the pointer.
				Cursor.Position = edit.PointToScreen(word);
				Protected(edit, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, word.X, word.Y, 0));
				WaitFor(() => hovered == "total=0");

				// With the add breakpoint removed, the new run is broken into by hand (stop 4) and
				// then continued to the average breakpoint (stop 5).
				Gutter(edit, add);
				Click(f, "miStartDebug");
				WaitFor(() => F<ToolStripMenuItem>(f, "miDebugBreak").Enabled);
				Click(f, "miDebugBreak");
				WaitFor(() => stops == 4);
				Assert.True(F<ToolStripButton>(f, "ContinueButton").Enabled);
				F<ToolStripButton>(f, "ContinueButton").PerformClick();
				WaitFor(() => stops == 5);
				Assert.Equal(average + 1, stopLine());

				Click(f, "miStopDebug");
				WaitFor(() => !debugger.IsDebugging && F<ToolStripButton>(f, "StartDebuggingButton").Enabled);
				// After stopping, the average line shows its breakpoint style again and pos reads
				// -1.
				Assert.Equal(1, edit.Source.LineStyles.GetLineStyle(average));
				Assert.Equal(-1, stopLine());
				ListBox output = F<ListBox>(f, "lbOutput");
				Assert.Contains("Step 5: total = 15", output.Items.Cast<string>());

				// Again, to Calculator's breakpoints, each time with Main's frame picked.
				Gutter(edit, average);
				Click(f, "miStartDebug");
				WaitFor(() => stops == 6);
				tabs.SelectedIndex = 2;
				WaitFor(() => stack.Items.Count == 2 && stack.Items[0].Text.EndsWith("Average"));
				ListViewItem caller = stack.Items[1];
				caller.Selected = true;
				Protected(stack, "OnDoubleClick", EventArgs.Empty);
				WaitFor(() => switched == 3);
				F<ToolStripButton>(f, "ContinueButton").PerformClick();
				// The wait for new stack items makes sure the stop at calcB is shown. calcA, which
				// is not the stop line, keeps its breakpoint style.
				WaitFor(() => stops == 7 && stack.Items.Count == 2 && stack.Items[1] != caller);
				Assert.Equal(1, calc.Source.LineStyles.GetLineStyle(calcA));
				stack.Items[1].Selected = true;
				Protected(stack, "OnDoubleClick", EventArgs.Empty);
				WaitFor(() => switched == 4);
				Click(f, "miStopDebug");
				WaitFor(() => F<ToolStripButton>(f, "StartDebuggingButton").Enabled);
				Assert.Equal(-1, edit.Source.LineStyles.GetLineStyle(average));
				// Exactly one greeting line is expected in the output after all three debug runs.
				Assert.Single(output.Items.Cast<string>(), m => m == "Hello from the debugger test");
			});
		}

		[Fact]
		public void UnhandledExceptionStopsAndOpensItsEvaluation()
		{
			string file = Script("class P { static void Main(string[] args) { throw new System.InvalidOperationException(\"sample failure\"); } }");
			string asked = null, evaluated = null, stopped = null;
			// opened starts at the first time the evaluate form is seen, so the form gets at most
			// 20 seconds to show a result.
			DateTime opened = DateTime.MaxValue;
			Run(d =>
			{
				if (d is EvaluateExpressionForm)
				{
					TreeView result = All(d).OfType<TreeView>().First();
					opened = opened == DateTime.MaxValue ? DateTime.Now : opened;
					if (result.Nodes.Count == 0 && DateTime.Now < opened.AddSeconds(20))
						return true;
					evaluated = result.Nodes.Count > 0 ? result.Nodes[0].Text : "";
					return false;
				}
				// The file dialog gets the script. Any other dialog's title is kept in asked and
				// the dialog is answered with Yes.
				if (FileDialog(d, file))
					return true;
				asked = d.Text;
				return Press(d, "Yes");
			}, f =>
			{
				((ScriptDebugger)f.GetType().GetProperty("Debugger", Any).GetValue(f)).ExecutionStopped +=
					(s, e) => stopped = e.StopReason + " " + e.Exception.ExceptionType + " " + e.Exception.Message;
				Click(f, "miCloseProject");
				Click(f, "miOpen");
				Click(f, "miStartDebug");
				WaitFor(() => evaluated != null);
				Assert.Equal("Exception System.InvalidOperationException sample failure", stopped);
				Assert.Equal("Unhandled exception", asked);
				Assert.StartsWith("System.InvalidOperationException $exception = ", evaluated);
			});
			File.Delete(file);
		}

		[Fact]
		public void CompileErrorIsListedAndDoubleClickGoesToItsLine()
		{
			// The error is on the fifth line, zero-based index 4, which is why Position.Y may be 4
			// or 5 after the double click.
			string file = Script("class P\n{\n\tstatic void Main(string[] args)\n\t{\n\t\tint x = ;\n\t}\n}\n");
			Run(d => FileDialog(d, file) || Press(d, "Yes"), f =>
			{
				Click(f, "miCloseProject");
				Click(f, "miOpen");
				Click(f, "miStartDebug");
				ListView errors = F<ListView>(f, "lvErrorList");
				WaitFor(() => errors.Items.Count > 0);
				// A failed compile switches to the errors tab (index 5) and leaves Start Debugging
				// enabled.
				Assert.Equal(5, F<TabControl>(f, "tcBottom").SelectedIndex);
				Assert.True(F<ToolStripMenuItem>(f, "miStartDebug").Enabled);
				errors.Items[0].Selected = true;
				Protected(errors, "OnDoubleClick", EventArgs.Empty);
				// The line is selected, the caret at its end: the start of the next line.
				Assert.InRange(Edit(f).Position.Y, 4, 5);

				// What the script throws in an in-process run is listed too.
				F<ToolStripMenuItem>(f, "miSeparateProcess").Checked = false;
				// Selecting all and typing replaces the whole script, so the next run uses the new
				// text.
				Click(f, "miSelectAll");
				Type(Edit(f), "class P { public static void Main() { throw new System.Exception(\"run failure\"); } }");
				Click(f, "miScriptRun");
				Assert.Equal("run failure", errors.Items[0].Text);
			});
			File.Delete(file);
		}

		[Fact]
		public void HelpAboutShowsTheAboutBox()
		{
			Form shown = null;
			Run(d =>
			{
				// The answer records the dialog and presses OK, so the about box has closed by the
				// time Click returns.
				shown = d;
				return Press(d, "OK");
			}, f =>
			{
				Click(f, "miAbout");
				Assert.IsType<CompanyInfo>(shown);
				Assert.False(shown.Visible);
			});
		}
	}
}
