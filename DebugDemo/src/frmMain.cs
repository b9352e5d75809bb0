/*
 * Main window of a script IDE: an MDI host whose Editor children each hold one file, with one tab
 * per editor in tbcEditorNames kept in MdiChildren order. A single shared ScriptRun backs both
 * plain runs and a lazily created ScriptDebugger, and SetScriptFiles loads it from the open
 * project or the active tab before each start. Debugger events are marshalled to the form's
 * thread. They switch the Start, Stop, Break and Step controls between idle, running and paused,
 * mark the stop line with line style 0, and fill the call stack, locals and watch panes. One
 * completion handler routes every expression result to a hover hint, an expanding node, the
 * watches or the locals.
 */
namespace DebugDemo
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Forms;

	using VelneNo.Common;
	using VelneNo.Syntax;
	using VelneNo.Editor;
	using VelneNo.Editor.TextSource;
	using VelneNo.Scripter;
	using VelneNo.Scripter.Debugger;
	using VelneNo.Syntax.CodeCompletion;
	
	/// <summary>
	/// Several fields act as markers shared between debugger handlers: pos and editor for the stop
	/// highlight, stackFrameLine and stackFrameEditor for a picked frame, and curWatch with the
	/// processed counters for evaluations still pending.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
#region LanguageInfo
		/// <summary>
		/// One row of LangItems. FileType and FileExt make up the dialog filter text, FileExt
		/// drives FindLangByExt, and Description is matched by FindLangByDesc.
		/// </summary>
		private struct LanguageInfo
		{
			public string FileType;
			public string FileExt;
			public string Description;
			public string SchemeName;
			public string FileName;

			/// <summary>
			/// Every field is assigned here, the two not passed in as empty strings.
			/// </summary>
			public LanguageInfo(string AFileType, string AFileExt, string ADescription)
			{
				FileType = AFileType;
				FileExt = AFileExt;
				Description = ADescription;
				FileName = string.Empty;
				SchemeName = string.Empty;
			}
		}
#endregion
		/// <summary>
		/// Order matters. Entries 0 to 2 select the lexer in UpdateLexer and the language in
		/// NewFile. A dialog FilterIndex is the entry position plus 1, and the last entry is the
		/// Save As default.
		/// </summary>
		LanguageInfo[] LangItems = new LanguageInfo[]
			{
				new LanguageInfo("csharp_script", "*.cs", "C# File"),
				new LanguageInfo("vb_script_NET", "*.vb", "VB.NET File"),
				new LanguageInfo("java_script_NET", "*.js", "Java.NET File"),
				new LanguageInfo("text", "*.txt", "Text files"),
				new LanguageInfo("all", "*.*", "All files")
			};

#region Explorer
		/// <summary>
		/// Tree of the modules and types the running script has loaded, built by reflection from
		/// the runner's host.
		/// </summary>
		public class Explorer
		{
			/// <summary>
			/// Indexes into the image list attached to the explorer tree; AddModule uses cModImage
			/// for module nodes.
			/// </summary>
			private const int cTypeImage = 0;
			private const int cConstImage = 1;
			private const int cDelegateImage = 2;
			private const int cEnumImage = 3;
			private const int cEventImage = 4;
			private const int cFieldImage = 5;
			private const int cInterfaceImage = 6;
			private const int cMethodImage = 7;
			private const int cPropImage = 8;
			private const int cStructImage = 9;
			private const int cEnumFieldImage = 40;
			private const int cModImage = 41;

			private const int cRegionImage = 42;
	
			private const int cImageDelta = 10;

			/// <summary>
			/// Null until frmMain_Load assigns ExplorerTree. While it is null, UpdateExplorer
			/// returns at once without touching the runner.
			/// </summary>
			private TreeView explorer;

			#region Update

			/// <summary>
			/// FullPath of the selected and top visible nodes, captured by BeforeRefresh and looked
			/// for again by AfterRefresh after the rebuild. Empty means there was none.
			/// </summary>
			private string selectedNode = string.Empty;
			private string topNode = string.Empty;

			/// <summary>
			/// Records only expanded nodes, by FullPath. Children of a collapsed node are not
			/// visited, so their state is not kept.
			/// </summary>
			private void BeforeRefresh(System.Collections.ArrayList AList, TreeNodeCollection nodes)
			{
				foreach (TreeNode node in nodes)
				{
					// FullPath joins node texts with the tree's path separator, backslash by
					// default. A type "Program" under module "a.dll" is saved as "a.dll\Program".
					if (node.IsExpanded)
					{
						AList.Add(node.FullPath);
						BeforeRefresh(AList, node.Nodes);
					}
				}
			}

			private void BeforeRefresh(System.Collections.ArrayList AList)
			{
				// Read before the tree is cleared, since TopNode and SelectedNode no longer point
				// anywhere once the nodes are gone.
				topNode = explorer.TopNode != null ? explorer.TopNode.FullPath : string.Empty;
				selectedNode = explorer.SelectedNode != null ? explorer.SelectedNode.FullPath : string.Empty;
				// The caller passes a fresh list, but it is emptied anyway so only this walk's
				// paths are kept.
				AList.Clear();
				BeforeRefresh(AList, explorer.Nodes);
			}

			/// <summary>
			/// Nodes are matched by FullPath after the rebuild. Two nodes with the same path share
			/// one expanded state, and the first node with the old selected or top path is used.
			/// </summary>
			private void AfterRefresh(System.Collections.ArrayList AList, TreeNodeCollection nodes, ref TreeNode SelNode, ref TreeNode TopNode)
			{
				foreach (TreeNode node in nodes)
				{
					string nodeFullPath = node.FullPath;
					if (SelNode == null && nodeFullPath == selectedNode)
						SelNode = node;
					if (TopNode == null && nodeFullPath == topNode)
						TopNode = node;
					// A saved path is expanded again only if the rebuilt node has children; a node
					// that is now a leaf has nothing to show.
					if (node.Nodes.Count > 0 && AList.IndexOf(nodeFullPath) >= 0)
						node.Expand();
					// Unlike BeforeRefresh, this walk also enters collapsed nodes, so the old
					// selected or top node is found at any depth.
					AfterRefresh(AList, node.Nodes, ref SelNode, ref TopNode);
				}
			}

			private void AfterRefresh(System.Collections.ArrayList AList)
			{
				TreeNode SelNode = null;
				TreeNode TopNode = null;
				AfterRefresh(AList, explorer.Nodes, ref SelNode, ref TopNode);
				// Selection is restored only when a node with the old path still exists; otherwise
				// the tree keeps whatever selection the rebuild left.
				if (SelNode != null)
					explorer.SelectedNode = SelNode;
				// EnsureVisible scrolls just far enough to show the old top node, so the view
				// comes close to the previous scroll position without being pinned to it.
				if (TopNode != null)
					TopNode.EnsureVisible();
			}
			#endregion

			#region AddMember

			private void AddType(TreeNodeCollection Nodes, System.Type type)
			{
				// Without DeclaredOnly these flags also return inherited public members, so every
				// type lists members such as ToString and GetHashCode.
				System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Public |
					System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
				if (IsTypeExist(explorer.Nodes, type))
					return;
				if (!IsValidNodeName(type.Name))
					return;
				// Image 30 marks the type. Its members use 35 for fields, 37 for methods and 38
				// for properties.
				TreeNode node = new TreeNode(type.Name, 30, 30);
				node.Tag = type;
				Nodes.Add(node);
				System.Reflection.FieldInfo[] fields = type.GetFields(bindingFlags);
				foreach (System.Reflection.MemberInfo member in fields)
					AddMember(node.Nodes, member, 35);
				// GetMethods also returns property accessors such as get_Name, so a property
				// appears once as a property node and again through its accessor methods.
				System.Reflection.MethodInfo[] methods = type.GetMethods(bindingFlags);
				foreach (System.Reflection.MemberInfo member in methods)
					AddMember(node.Nodes, member, 37);
				System.Reflection.PropertyInfo[] props = type.GetProperties(bindingFlags);
				foreach (System.Reflection.MemberInfo member in props)
					AddMember(node.Nodes, member, 38);
			}

			private void AddModule(TreeNodeCollection Nodes, System.Reflection.Module mod)
			{
				if (!IsValidNodeName(mod.Name))
					return;
				TreeNode node = new TreeNode(mod.Name, cModImage, cModImage);
				node.Tag = mod;
				Nodes.Add(node);
				// On a Module, GetFields and GetMethods return only global members, not members of
				// its types; the types are added next through AddType.
				System.Reflection.FieldInfo[] fields = mod.GetFields();
				foreach (System.Reflection.FieldInfo member in fields)
					AddMember(node.Nodes, member, 0);
				System.Reflection.MethodInfo[] methods = mod.GetMethods();
				foreach (System.Reflection.MethodInfo member in methods)
					AddMember(node.Nodes, member, 0);
				// GetTypes can throw ReflectionTypeLoadException if some types fail to load.
				// UpdateExplorer's finally block still restores the saved tree state.
				System.Type[] types = mod.GetTypes();
				foreach (System.Type type in types)
					AddType(node.Nodes, type);
			}

			private void AddMember(TreeNodeCollection Nodes, System.Reflection.MemberInfo member, int Index)
			{
				if (!IsValidNodeName(member.Name))
					return;
				if (member is System.Reflection.MethodInfo)
				{
					System.Reflection.MethodInfo method = (System.Reflection.MethodInfo)member;
					if ((method.Attributes & System.Reflection.MethodAttributes.Public) == 0)
						return;
				}
				// Tag holds the MemberInfo itself. IsTypeExist reads Tag in the same way to
				// recognise type nodes.
				TreeNode node = new TreeNode(member.Name, Index, Index);
				node.Tag = member;
				Nodes.Add(node);
			}
			#endregion

			#region Utils
			/// <summary>
			/// Searches the whole tree from the root. A type already placed under a module is not
			/// added again at top level.
			/// </summary>
			private bool IsTypeExist(TreeNodeCollection Nodes, System.Type type)
			{
				bool result = false;
				for (int I = 0; I < Nodes.Count; I++)
				{
					// Type equality compares runtime types, so the same type reached through a
					// module and again through ScriptTypes counts as one.
					if (Nodes[I].Tag is System.Type && type.Equals((System.Type)Nodes[I].Tag))
						return true;
					else
						result |= IsTypeExist(Nodes[I].Nodes, type);
				}
				return result;
			}

			/// <summary>
			/// Members whose names start with "_" or "RefEmit_" are not shown.
			/// </summary>
			private bool IsValidNodeName(string Name)
			{
				return !Name.StartsWith("_") && !Name.StartsWith("RefEmit_");
			}
			#endregion

			/// <summary>
			/// Nothing happens until ExplorerTree has been set. The expanded and selected state is
			/// captured before the clear and restored in finally, even if reflection throws.
			/// </summary>
			public void UpdateExplorer(ScriptRun runner)
			{
				if (explorer == null)
					return;

				// Repainting stops while the tree is rebuilt. The matching EndUpdate is in
				// finally, so the tree never stays frozen after an exception.
				explorer.BeginUpdate();
				ArrayList expandedNodesList = new ArrayList();
				// The state must be captured before Clear, which is why this call comes before the
				// try.
				BeforeRefresh(expandedNodesList);
				
				try 
				{
					explorer.Nodes.Clear();

					// With no runner or no host, the tree is left empty and the saved state finds
					// nothing to restore.
					if (runner != null &&
						(runner.Host != null))
					{
						// Modules are added before loose types so that a type already shown under
						// its module is seen as a duplicate and skipped.
						if (runner.Host.ScriptModules != null)
						{
							foreach (System.Reflection.Module mod in runner.Host.ScriptModules)
								AddModule(explorer.Nodes, mod);
						}

						if (runner.Host.ScriptTypes != null)
						{
							foreach (System.Type type in runner.Host.ScriptTypes)
								AddType(explorer.Nodes, type);
						}
					}
				}
				finally
				{
					AfterRefresh(expandedNodesList);
					explorer.EndUpdate();
				}
			}

			#region properties
			/// <summary>
			/// frmMain_Load sets this to tvSyntax. Assigning another tree makes later refreshes
			/// draw into that tree.
			/// </summary>
			public TreeView ExplorerTree
			{
				get { return explorer; }
				set { explorer = value; }
			}
			#endregion
		}
#endregion
		/// <summary>
		/// Looked up by DefaultFontIndex among the installed font families.
		/// </summary>
		private const string sDefaultFontName = "Courier New";
		/// <summary>
		/// Caption of the single New submenu entry, which opens an empty editor through NewClick.
		/// </summary>
		private const string sBlank = "Blank File";

		/// <summary>
		/// The Split menu caption also records the split state. DoSplit compares miSplit.Text with
		/// sSplit, so these two captions must stay different.
		/// </summary>
		private const string sSplit = "S&plit";
		private const string sRemoveSplit = "Remove S&plit";

		/// <summary>
		/// {0} is filled with "Open" or "Close" by OpenExplorer, giving the action the next click
		/// will take.
		/// </summary>
		private const string sOpenExplorer = "{0} Code Explorer";

		Explorer explorer;

		private System.Windows.Forms.ToolStripMenuItem miFile;
		private System.Windows.Forms.ToolStripMenuItem miNew;
		private System.Windows.Forms.ToolStripMenuItem miOpen;
		private System.Windows.Forms.ToolStripMenuItem miSave;
		private System.Windows.Forms.ToolStripMenuItem miSaveAs;
		private System.Windows.Forms.ToolStripMenuItem miWindow;
		private System.ComponentModel.IContainer components;

		// back up
		string Dir = System.Windows.Forms.Application.StartupPath + @"\..\..\";

		private System.Windows.Forms.ToolStripMenuItem miCascade;
		private System.Windows.Forms.ToolStripMenuItem miArrangeIcons;
		private System.Windows.Forms.ToolStripMenuItem miTileHorz;
		private System.Windows.Forms.ToolStripMenuItem miTileVert;
		private System.Windows.Forms.ToolStripMenuItem miEdit;
		private System.Windows.Forms.ToolStripMenuItem miUndo;
		private System.Windows.Forms.ToolStripMenuItem miRedo;
		private System.Windows.Forms.ToolStripMenuItem miCut;
		private System.Windows.Forms.ToolStripMenuItem miCopy;
		private System.Windows.Forms.ToolStripMenuItem miPaste;
		private System.Windows.Forms.ToolStripMenuItem miSelectAll;
		private System.Windows.Forms.ToolStripMenuItem miSearch;
		private System.Windows.Forms.ToolStripMenuItem miFind;
		private System.Windows.Forms.ToolStripMenuItem miReplace;
		private System.Windows.Forms.ToolStripMenuItem miGoto;
		private System.Windows.Forms.ToolStripMenuItem miExit;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton tbbNew;
		private System.Windows.Forms.ToolBarButton tbbOpen;
		private System.Windows.Forms.ToolBarButton tbbSave;
		private System.Windows.Forms.ToolBarButton tbbCut;
		private System.Windows.Forms.ToolBarButton tbbCopy;
		private System.Windows.Forms.ToolBarButton tbbPaste;
		private System.Windows.Forms.ToolBarButton tbbUndo;
		private System.Windows.Forms.ToolBarButton tbbRedo;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton tbbFind;
		private System.Windows.Forms.ToolBarButton tbbReplace;
		private System.Windows.Forms.ToolBarButton tbbGoto;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.TabControl tbcEditorNames;
		private System.Windows.Forms.ToolStripMenuItem miSplit;
		private System.Windows.Forms.ToolStripMenuItem miPrint;
		private System.Windows.Forms.ToolStripMenuItem miPrintPreview;
		private System.Windows.Forms.ToolStripMenuItem miPageSetup;
		private System.Windows.Forms.ToolStripMenuItem miHelp;
		private System.Windows.Forms.ToolStripMenuItem miAbout;
		private System.Windows.Forms.ToolBarButton tbbPrintPreview;
		private System.Windows.Forms.ToolBarButton tbbPrint;
		private System.Windows.Forms.ToolBarButton toolBarButton6;
		private System.Windows.Forms.ContextMenuStrip cmMain;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem9;
		private System.Windows.Forms.ToolStripMenuItem cmiCut;
		private System.Windows.Forms.ToolStripMenuItem cmiCopy;
		private System.Windows.Forms.ToolStripMenuItem cmiPaste;
		private System.Windows.Forms.ToolStripMenuItem cmiOpen;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem11;
		private System.Windows.Forms.ToolStripMenuItem cmiFind;
		private System.Windows.Forms.ToolStripMenuItem cmiGoto;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem15;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem17;
		private System.Windows.Forms.ToolStripMenuItem cmiSplit;
		private System.Windows.Forms.ImageList imMenu;
		private System.Windows.Forms.ToolStripMenuItem miCodeExplorer;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.GroupBox grExplorer;
		private System.Windows.Forms.TreeView tvSyntax;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ContextMenu mnuFiles;
		private System.Windows.Forms.MenuStrip mainMenu;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.ToolStripMenuItem cmiReplace;
		private System.Windows.Forms.ToolBar tlbStandard;
		private System.Windows.Forms.StatusBarPanel sbpPosition;
		private System.Windows.Forms.StatusBarPanel sbpModified;
		private System.Windows.Forms.StatusBarPanel sbpOverwrite;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem5;
		private System.Windows.Forms.ToolStripMenuItem cmiAbout;
		/// <summary>
		/// Created on the first About click and then reused. A form shown with ShowDialog is
		/// hidden, not disposed, when closed, so it can be shown again.
		/// </summary>
		private CompanyInfo companyInfo;
		/// <summary>
		/// Reused like companyInfo. WatchDlg resets its text box before each showing.
		/// </summary>
		private frmWatch watchDlg;
		private System.Windows.Forms.ToolBarButton tbbScriptRun;
		private System.Windows.Forms.ToolStripMenuItem miRunner;
		private System.Windows.Forms.ToolStripMenuItem miScriptRun;

		/// <summary>
		/// Ends in a backslash, so relative folders are appended by plain concatenation, as
		/// frmMain_Load does with "scripts\cs\button".
		/// </summary>
		private string publicDir = string.Empty;
		/// <summary>
		/// An empty FileNames list means no project is open; SetScriptFiles and
		/// miFile_DropDownOpened both test for this.
		/// </summary>
		private ScriptProject project = new ScriptProject();
		/// <summary>
		/// Tab text (full path) of the project's first file. Closing that editor closes the whole
		/// project through MdiFormClosed.
		/// </summary>
		private string mainProjectFile = string.Empty;
		/// <summary>
		/// The one runner behind GetActiveScriptRun and the debugger. Each Editor also has its own
		/// ScriptRun, which this form reads only for its Language.
		/// </summary>
		private VelneNo.Scripter.ScriptRun scriptRun = new ScriptRun{Language = ScriptLanguage.CSharp};
		/// <summary>
		/// The parsers are shared by every editor of a language; UpdateLexer assigns the same
		/// instance to each.
		/// </summary>
		private VelneNo.Syntax.Parsers.CsParser csParser1;
		private VelneNo.Syntax.Parsers.VbParser vbParser1;
		private VelneNo.Syntax.Parsers.JScriptNETParser jScriptNETParser1;
		private ToolStrip toolStrip1;
		private ToolStripButton StartDebuggingButton;
		private ToolStripButton StopDebuggingButton;
		private ToolStripButton BreakButton;
		private ToolStripButton ContinueButton;
		private ToolStripButton StepIntoButton;
		private ToolStripButton StepOverButton;
		private ToolStripButton EvaluateExpressionButton;
		private ToolStripMenuItem miDebug;
		private ToolStripMenuItem miStartDebug;
		private ToolStripMenuItem miStopDebug;
		private ToolStripMenuItem miDebugBreak;
		private ToolStripMenuItem miStepInto;
		private ToolStripMenuItem miStepOver;
		private ToolStripMenuItem miEvaluate;
		private TabControl tcBottom;
		private TabPage tpOutput;
		private TabPage tpBreakpoints;
		private ListView lvBreakpoints;
		private ColumnHeader columnHeader1;
		private ListBox lbOutput;
		private TabPage tpCallStack;
		private TabPage tpLocals;
		private TabPage tpWatch;
		private ListView lvWatch;
		private ColumnHeader columnHeader8;
		private ColumnHeader columnHeader9;
		private ColumnHeader columnHeader10;
		private ToolBarButton toolBarButton4;
		private ListView lvCallStack;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ToolBarButton tbbStopDebug;
		private ToolBarButton tbbStartDebug;
		private ToolBarButton tbbBreak;
		private ToolBarButton tbbStepInto;
		private ToolBarButton tbbStepOver;
		private ContextMenuStrip cmWatches;
		private ToolStripMenuItem cmiAddWatch;
		private ToolStripMenuItem cmiEditWatch;
		private ToolStripMenuItem cmiDeleteWatch;
		private TreeView tvWatches;
		/// <summary>
		/// Created in frmMain_Load. Order matters, because the completion handler pairs watch
		/// results with watches by position.
		/// </summary>
		private IList<WatchInfo> watches;
		private TreeView tvLocals;
		private ToolStripMenuItem miSeparateProcess;
		private ToolStripMenuItem miStartWithoutDebug;
		private ToolStripMenuItem miOpenProject;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem miCloseProject;
		private OpenFileDialog openFileDialog1;
		private TabPage tpErrors;
		private ListView lvErrorList;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader7;
		private ColumnHeader columnHeader11;
		private ColumnHeader columnHeader12;
		/// <summary>
		/// Rebuilt on every VariablesRetrievalComplete. Results are paired with locals by name.
		/// </summary>
		private IList<WatchInfo> locals;
		private bool projectIsClosing = false;

		public frmMain()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// The explorer is created here but gets its tree only in frmMain_Load; until then
			// UpdateExplorer does nothing.
			explorer = new Explorer();
			// publicDir stays empty if the key or the "Personal" value is missing, and callers
			// check for string.Empty.
			Microsoft.Win32.RegistryKey shellFolders = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
			// OpenSubKey returns null when the key is absent, and publicDir then stays empty.
			if (shellFolders != null)
			{
				object valueFolder = shellFolders.GetValue("Personal");
				// The key is closed as soon as the value has been read.
				shellFolders.Close();
				if (valueFolder != null)
				{
					publicDir = valueFolder.ToString() + @"\public\Quantum Whale\Scripter\";
				}
			}
		}
		/// <summary>
		/// Search order: the Documents "public" folder, then beside the exe, then two and three
		/// levels up, and finally the bare name beside the exe. The last path is returned even if
		/// it does not exist.
		/// </summary>
		private string GetScriptFilePath(string fileName)
		{
			string result = string.Empty;
			if (publicDir != string.Empty)
			{
				// The subfolder and the file name are joined by concatenation before Path.Combine
				// puts them under publicDir.
				result = System.IO.Path.Combine(publicDir, @"Scripts\cs\debuggerTest\" + fileName);
				if (System.IO.File.Exists(result))
					return result;
			}
			result = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, @"Scripts\cs\debuggerTest\" + fileName);
			if (!System.IO.File.Exists(result))
				result = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, @"..\..\Scripts\cs\debuggerTest\" + fileName);
			if (!System.IO.File.Exists(result))
				result = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, @"..\..\..\Scripts\cs\debuggerTest\" + fileName);
			if (!System.IO.File.Exists(result))
				result = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, fileName);
			return result;
		}

		private void LoadDebuggerTestScript()
		{
			// Called from frmMain_Load, so the demo's test project is opened when the window
			// loads.
			string script = GetScriptFilePath(@"DebuggerTest.csproj");
			OpenProject(script);
		}

		#region Dispose
		/// <summary>
		/// components owns the image lists and context menus created with it in
		/// InitializeComponent; the base class disposes the controls on the form.
		/// </summary>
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
		/// <summary>
		/// Layout generated by the designer. The handler names wired here are defined further down,
		/// and the toolbar buttons get their actions later from UpdateToolBar through their Tag.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.mainMenu = new System.Windows.Forms.MenuStrip();
			this.miFile = new System.Windows.Forms.ToolStripMenuItem();
			this.miNew = new System.Windows.Forms.ToolStripMenuItem();
			this.miOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.miOpenProject = new System.Windows.Forms.ToolStripMenuItem();
			this.miCloseProject = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.miSave = new System.Windows.Forms.ToolStripMenuItem();
			this.miSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.miPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.miPrint = new System.Windows.Forms.ToolStripMenuItem();
			this.miPageSetup = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.miCodeExplorer = new System.Windows.Forms.ToolStripMenuItem();
			this.miExit = new System.Windows.Forms.ToolStripMenuItem();
			this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.miUndo = new System.Windows.Forms.ToolStripMenuItem();
			this.miRedo = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.miCut = new System.Windows.Forms.ToolStripMenuItem();
			this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.miSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.miSearch = new System.Windows.Forms.ToolStripMenuItem();
			this.miFind = new System.Windows.Forms.ToolStripMenuItem();
			this.miReplace = new System.Windows.Forms.ToolStripMenuItem();
			this.miGoto = new System.Windows.Forms.ToolStripMenuItem();
			this.miWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.miSplit = new System.Windows.Forms.ToolStripMenuItem();
			this.miCascade = new System.Windows.Forms.ToolStripMenuItem();
			this.miArrangeIcons = new System.Windows.Forms.ToolStripMenuItem();
			this.miTileHorz = new System.Windows.Forms.ToolStripMenuItem();
			this.miTileVert = new System.Windows.Forms.ToolStripMenuItem();
			this.miDebug = new System.Windows.Forms.ToolStripMenuItem();
			this.miStartDebug = new System.Windows.Forms.ToolStripMenuItem();
			this.miStartWithoutDebug = new System.Windows.Forms.ToolStripMenuItem();
			this.miStopDebug = new System.Windows.Forms.ToolStripMenuItem();
			this.miDebugBreak = new System.Windows.Forms.ToolStripMenuItem();
			this.miStepInto = new System.Windows.Forms.ToolStripMenuItem();
			this.miStepOver = new System.Windows.Forms.ToolStripMenuItem();
			this.miEvaluate = new System.Windows.Forms.ToolStripMenuItem();
			this.miSeparateProcess = new System.Windows.Forms.ToolStripMenuItem();
			this.miRunner = new System.Windows.Forms.ToolStripMenuItem();
			this.miScriptRun = new System.Windows.Forms.ToolStripMenuItem();
			this.miHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.tlbStandard = new System.Windows.Forms.ToolBar();
			this.tbbNew = new System.Windows.Forms.ToolBarButton();
			this.mnuFiles = new System.Windows.Forms.ContextMenu();
			this.tbbOpen = new System.Windows.Forms.ToolBarButton();
			this.tbbSave = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.tbbCut = new System.Windows.Forms.ToolBarButton();
			this.tbbCopy = new System.Windows.Forms.ToolBarButton();
			this.tbbPaste = new System.Windows.Forms.ToolBarButton();
			this.tbbUndo = new System.Windows.Forms.ToolBarButton();
			this.tbbRedo = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.tbbFind = new System.Windows.Forms.ToolBarButton();
			this.tbbReplace = new System.Windows.Forms.ToolBarButton();
			this.tbbGoto = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.tbbPrintPreview = new System.Windows.Forms.ToolBarButton();
			this.tbbPrint = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
			this.tbbScriptRun = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.tbbStartDebug = new System.Windows.Forms.ToolBarButton();
			this.tbbStopDebug = new System.Windows.Forms.ToolBarButton();
			this.tbbBreak = new System.Windows.Forms.ToolBarButton();
			this.tbbStepInto = new System.Windows.Forms.ToolBarButton();
			this.tbbStepOver = new System.Windows.Forms.ToolBarButton();
			this.imMenu = new System.Windows.Forms.ImageList(this.components);
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.tbcEditorNames = new System.Windows.Forms.TabControl();
			this.cmMain = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiCut = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiCopy = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiPaste = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiFind = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiReplace = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiGoto = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem15 = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem17 = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiSplit = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.sbpPosition = new System.Windows.Forms.StatusBarPanel();
			this.sbpModified = new System.Windows.Forms.StatusBarPanel();
			this.sbpOverwrite = new System.Windows.Forms.StatusBarPanel();
			this.grExplorer = new System.Windows.Forms.GroupBox();
			this.tvSyntax = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.StartDebuggingButton = new System.Windows.Forms.ToolStripButton();
			this.StopDebuggingButton = new System.Windows.Forms.ToolStripButton();
			this.BreakButton = new System.Windows.Forms.ToolStripButton();
			this.ContinueButton = new System.Windows.Forms.ToolStripButton();
			this.StepIntoButton = new System.Windows.Forms.ToolStripButton();
			this.StepOverButton = new System.Windows.Forms.ToolStripButton();
			this.EvaluateExpressionButton = new System.Windows.Forms.ToolStripButton();
			this.tcBottom = new System.Windows.Forms.TabControl();
			this.tpOutput = new System.Windows.Forms.TabPage();
			this.lbOutput = new System.Windows.Forms.ListBox();
			this.tpBreakpoints = new System.Windows.Forms.TabPage();
			this.lvBreakpoints = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.tpCallStack = new System.Windows.Forms.TabPage();
			this.lvCallStack = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.tpLocals = new System.Windows.Forms.TabPage();
			this.tvLocals = new System.Windows.Forms.TreeView();
			this.cmWatches = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmiAddWatch = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiEditWatch = new System.Windows.Forms.ToolStripMenuItem();
			this.cmiDeleteWatch = new System.Windows.Forms.ToolStripMenuItem();
			this.tpWatch = new System.Windows.Forms.TabPage();
			this.tvWatches = new System.Windows.Forms.TreeView();
			this.lvWatch = new System.Windows.Forms.ListView();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.tpErrors = new System.Windows.Forms.TabPage();
			this.lvErrorList = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.csParser1 = new VelneNo.Syntax.Parsers.CsParser();
			this.vbParser1 = new VelneNo.Syntax.Parsers.VbParser();
			this.jScriptNETParser1 = new VelneNo.Syntax.Parsers.JScriptNETParser();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu.SuspendLayout();
			this.cmMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sbpPosition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpModified)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpOverwrite)).BeginInit();
			this.grExplorer.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.tcBottom.SuspendLayout();
			this.tpOutput.SuspendLayout();
			this.tpBreakpoints.SuspendLayout();
			this.tpCallStack.SuspendLayout();
			this.tpLocals.SuspendLayout();
			this.cmWatches.SuspendLayout();
			this.tpWatch.SuspendLayout();
			this.tpErrors.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFile,
            this.miEdit,
            this.miSearch,
            this.miWindow,
            this.miDebug,
            this.miRunner,
            this.miHelp});
			this.mainMenu.Location = new System.Drawing.Point(0, 0);
			this.mainMenu.MdiWindowListItem = this.miWindow;
			this.mainMenu.Name = "mainMenu";
			this.mainMenu.Size = new System.Drawing.Size(892, 24);
			this.mainMenu.TabIndex = 4;
			this.mainMenu.Text = "mainMenu";
			// 
			// miFile
			// 
			this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNew,
            this.miOpen,
            this.miOpenProject,
            this.miCloseProject,
            this.toolStripSeparator1,
            this.miSave,
            this.miSaveAs,
            this.toolStripSeparator2,
            this.miPrintPreview,
            this.miPrint,
            this.miPageSetup,
            this.toolStripSeparator3,
            this.miCodeExplorer,
            this.miExit});
			this.miFile.Name = "miFile";
			this.miFile.Size = new System.Drawing.Size(37, 20);
			this.miFile.Text = "&File";
			this.miFile.DropDownOpened += new System.EventHandler(this.miFile_DropDownOpened);
			// 
			// miNew
			// 
			this.miNew.Image = ((System.Drawing.Image)(resources.GetObject("miNew.Image")));
			this.miNew.Name = "miNew";
			this.miNew.Size = new System.Drawing.Size(179, 22);
			this.miNew.Text = "&New";
			// 
			// miOpen
			// 
			this.miOpen.Image = ((System.Drawing.Image)(resources.GetObject("miOpen.Image")));
			this.miOpen.Name = "miOpen";
			this.miOpen.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
			this.miOpen.Size = new System.Drawing.Size(179, 22);
			this.miOpen.Text = "&Open";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// miOpenProject
			// 
			this.miOpenProject.Image = ((System.Drawing.Image)(resources.GetObject("miOpenProject.Image")));
			this.miOpenProject.Name = "miOpenProject";
			this.miOpenProject.Size = new System.Drawing.Size(179, 22);
			this.miOpenProject.Text = "Open Project";
			this.miOpenProject.Click += new System.EventHandler(this.miOpenProject_Click);
			// 
			// miCloseProject
			// 
			this.miCloseProject.Image = ((System.Drawing.Image)(resources.GetObject("miCloseProject.Image")));
			this.miCloseProject.ImageTransparentColor = System.Drawing.Color.Black;
			this.miCloseProject.Name = "miCloseProject";
			this.miCloseProject.Size = new System.Drawing.Size(179, 22);
			this.miCloseProject.Text = "Close Project";
			this.miCloseProject.Click += new System.EventHandler(this.miCloseProject_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(176, 6);
			// 
			// miSave
			// 
			this.miSave.Image = ((System.Drawing.Image)(resources.GetObject("miSave.Image")));
			this.miSave.Name = "miSave";
			this.miSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.miSave.Size = new System.Drawing.Size(179, 22);
			this.miSave.Text = "&Save";
			this.miSave.Click += new System.EventHandler(this.miSave_Click);
			// 
			// miSaveAs
			// 
			this.miSaveAs.Name = "miSaveAs";
			this.miSaveAs.Size = new System.Drawing.Size(179, 22);
			this.miSaveAs.Text = "Save &As";
			this.miSaveAs.Click += new System.EventHandler(this.miSaveAs_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(176, 6);
			// 
			// miPrintPreview
			// 
			this.miPrintPreview.Image = ((System.Drawing.Image)(resources.GetObject("miPrintPreview.Image")));
			this.miPrintPreview.Name = "miPrintPreview";
			this.miPrintPreview.Size = new System.Drawing.Size(179, 22);
			this.miPrintPreview.Text = "Print Preview";
			this.miPrintPreview.Click += new System.EventHandler(this.miPrintPreview_Click);
			// 
			// miPrint
			// 
			this.miPrint.Image = ((System.Drawing.Image)(resources.GetObject("miPrint.Image")));
			this.miPrint.Name = "miPrint";
			this.miPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.miPrint.Size = new System.Drawing.Size(179, 22);
			this.miPrint.Text = "Print";
			this.miPrint.Click += new System.EventHandler(this.miPrint_Click);
			// 
			// miPageSetup
			// 
			this.miPageSetup.Name = "miPageSetup";
			this.miPageSetup.Size = new System.Drawing.Size(179, 22);
			this.miPageSetup.Text = "Page Setup";
			this.miPageSetup.Click += new System.EventHandler(this.miPageSetup_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(176, 6);
			// 
			// miCodeExplorer
			// 
			this.miCodeExplorer.Name = "miCodeExplorer";
			this.miCodeExplorer.Size = new System.Drawing.Size(179, 22);
			this.miCodeExplorer.Text = "Close Code Explorer";
			this.miCodeExplorer.Click += new System.EventHandler(this.miCodeExplorer_Click);
			// 
			// miExit
			// 
			this.miExit.Name = "miExit";
			this.miExit.Size = new System.Drawing.Size(179, 22);
			this.miExit.Text = "E&xit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// miEdit
			// 
			this.miEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miUndo,
            this.miRedo,
            this.toolStripSeparator4,
            this.miCut,
            this.miCopy,
            this.miPaste,
            this.toolStripSeparator5,
            this.miSelectAll});
			this.miEdit.Name = "miEdit";
			this.miEdit.Size = new System.Drawing.Size(39, 20);
			this.miEdit.Text = "&Edit";
			// 
			// miUndo
			// 
			this.miUndo.Image = ((System.Drawing.Image)(resources.GetObject("miUndo.Image")));
			this.miUndo.Name = "miUndo";
			this.miUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
			this.miUndo.Size = new System.Drawing.Size(164, 22);
			this.miUndo.Text = "Undo";
			this.miUndo.Click += new System.EventHandler(this.miUndo_Click);
			// 
			// miRedo
			// 
			this.miRedo.Image = ((System.Drawing.Image)(resources.GetObject("miRedo.Image")));
			this.miRedo.Name = "miRedo";
			this.miRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
			this.miRedo.Size = new System.Drawing.Size(164, 22);
			this.miRedo.Text = "Redo";
			this.miRedo.Click += new System.EventHandler(this.miRedo_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(161, 6);
			// 
			// miCut
			// 
			this.miCut.Image = ((System.Drawing.Image)(resources.GetObject("miCut.Image")));
			this.miCut.Name = "miCut";
			this.miCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.miCut.Size = new System.Drawing.Size(164, 22);
			this.miCut.Text = "Cut";
			this.miCut.Click += new System.EventHandler(this.miCut_Click);
			// 
			// miCopy
			// 
			this.miCopy.Image = ((System.Drawing.Image)(resources.GetObject("miCopy.Image")));
			this.miCopy.Name = "miCopy";
			this.miCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.miCopy.Size = new System.Drawing.Size(164, 22);
			this.miCopy.Text = "Copy";
			this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
			// 
			// miPaste
			// 
			this.miPaste.Image = ((System.Drawing.Image)(resources.GetObject("miPaste.Image")));
			this.miPaste.Name = "miPaste";
			this.miPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.miPaste.Size = new System.Drawing.Size(164, 22);
			this.miPaste.Text = "Paste";
			this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(161, 6);
			// 
			// miSelectAll
			// 
			this.miSelectAll.Name = "miSelectAll";
			this.miSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.miSelectAll.Size = new System.Drawing.Size(164, 22);
			this.miSelectAll.Text = "Select All";
			this.miSelectAll.Click += new System.EventHandler(this.miSelectAll_Click);
			// 
			// miSearch
			// 
			this.miSearch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFind,
            this.miReplace,
            this.miGoto});
			this.miSearch.Name = "miSearch";
			this.miSearch.Size = new System.Drawing.Size(54, 20);
			this.miSearch.Text = "&Search";
			// 
			// miFind
			// 
			this.miFind.Image = ((System.Drawing.Image)(resources.GetObject("miFind.Image")));
			this.miFind.Name = "miFind";
			this.miFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
			this.miFind.Size = new System.Drawing.Size(217, 22);
			this.miFind.Text = "Find";
			this.miFind.Click += new System.EventHandler(this.miFind_Click);
			// 
			// miReplace
			// 
			this.miReplace.Image = ((System.Drawing.Image)(resources.GetObject("miReplace.Image")));
			this.miReplace.Name = "miReplace";
			this.miReplace.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
			this.miReplace.Size = new System.Drawing.Size(217, 22);
			this.miReplace.Text = "Replace";
			this.miReplace.Click += new System.EventHandler(this.miReplace_Click);
			// 
			// miGoto
			// 
			this.miGoto.Image = ((System.Drawing.Image)(resources.GetObject("miGoto.Image")));
			this.miGoto.Name = "miGoto";
			this.miGoto.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
			this.miGoto.Size = new System.Drawing.Size(217, 22);
			this.miGoto.Text = "Go to Line Number";
			this.miGoto.Click += new System.EventHandler(this.miGoto_Click);
			// 
			// miWindow
			// 
			this.miWindow.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miSplit,
            this.miCascade,
            this.miArrangeIcons,
            this.miTileHorz,
            this.miTileVert});
			this.miWindow.Name = "miWindow";
			this.miWindow.Size = new System.Drawing.Size(63, 20);
			this.miWindow.Text = "&Window";
			// 
			// miSplit
			// 
			this.miSplit.Name = "miSplit";
			this.miSplit.Size = new System.Drawing.Size(151, 22);
			this.miSplit.Text = global::DebugDemo.frmMain.sSplit;
			this.miSplit.Click += new System.EventHandler(this.miSplit_Click);
			// 
			// miCascade
			// 
			this.miCascade.Name = "miCascade";
			this.miCascade.Size = new System.Drawing.Size(151, 22);
			this.miCascade.Text = "Cascade";
			this.miCascade.Click += new System.EventHandler(this.miCascade_Click);
			// 
			// miArrangeIcons
			// 
			this.miArrangeIcons.Name = "miArrangeIcons";
			this.miArrangeIcons.Size = new System.Drawing.Size(151, 22);
			this.miArrangeIcons.Text = "Arrange Icons";
			this.miArrangeIcons.Click += new System.EventHandler(this.miArrangeIcons_Click);
			// 
			// miTileHorz
			// 
			this.miTileHorz.Name = "miTileHorz";
			this.miTileHorz.Size = new System.Drawing.Size(151, 22);
			this.miTileHorz.Text = "Tile Horizontal";
			this.miTileHorz.Click += new System.EventHandler(this.miTileHorz_Click);
			// 
			// miTileVert
			// 
			this.miTileVert.Name = "miTileVert";
			this.miTileVert.Size = new System.Drawing.Size(151, 22);
			this.miTileVert.Text = "Tile Vertical";
			this.miTileVert.Click += new System.EventHandler(this.miTileVert_Click);
			// 
			// miDebug
			// 
			this.miDebug.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miStartDebug,
            this.miStartWithoutDebug,
            this.miStopDebug,
            this.miDebugBreak,
            this.miStepInto,
            this.miStepOver,
            this.miEvaluate,
            this.miSeparateProcess});
			this.miDebug.Name = "miDebug";
			this.miDebug.Size = new System.Drawing.Size(54, 20);
			this.miDebug.Text = "Debug";
			// 
			// miStartDebug
			// 
			this.miStartDebug.Image = ((System.Drawing.Image)(resources.GetObject("miStartDebug.Image")));
			this.miStartDebug.ImageTransparentColor = System.Drawing.Color.Black;
			this.miStartDebug.Name = "miStartDebug";
			this.miStartDebug.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.miStartDebug.Size = new System.Drawing.Size(211, 22);
			this.miStartDebug.Text = "Start Debugging";
			this.miStartDebug.Click += new System.EventHandler(this.miStartDebug_Click);
			// 
			// miStartWithoutDebug
			// 
			this.miStartWithoutDebug.Image = ((System.Drawing.Image)(resources.GetObject("miStartWithoutDebug.Image")));
			this.miStartWithoutDebug.ImageTransparentColor = System.Drawing.Color.Black;
			this.miStartWithoutDebug.Name = "miStartWithoutDebug";
			this.miStartWithoutDebug.Size = new System.Drawing.Size(211, 22);
			this.miStartWithoutDebug.Text = "Start Without Debugging";
			this.miStartWithoutDebug.Click += new System.EventHandler(this.miStartWithoutDebug_Click);
			// 
			// miStopDebug
			// 
			this.miStopDebug.Enabled = false;
			this.miStopDebug.Image = ((System.Drawing.Image)(resources.GetObject("miStopDebug.Image")));
			this.miStopDebug.Name = "miStopDebug";
			this.miStopDebug.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F5 | System.Windows.Forms.Keys.Shift)));
			this.miStopDebug.Size = new System.Drawing.Size(211, 22);
			this.miStopDebug.Text = "Stop Debugging";
			this.miStopDebug.Click += new System.EventHandler(this.miStopDebugging_Click);
			// 
			// miDebugBreak
			// 
			this.miDebugBreak.Enabled = false;
			this.miDebugBreak.Image = ((System.Drawing.Image)(resources.GetObject("miDebugBreak.Image")));
			this.miDebugBreak.Name = "miDebugBreak";
			this.miDebugBreak.Size = new System.Drawing.Size(211, 22);
			this.miDebugBreak.Text = "Break";
			this.miDebugBreak.Click += new System.EventHandler(this.miDebugBreak_Click);
			// 
			// miStepInto
			// 
			this.miStepInto.Image = ((System.Drawing.Image)(resources.GetObject("miStepInto.Image")));
			this.miStepInto.Name = "miStepInto";
			this.miStepInto.ShortcutKeys = System.Windows.Forms.Keys.F11;
			this.miStepInto.Size = new System.Drawing.Size(211, 22);
			this.miStepInto.Text = "Step Into";
			this.miStepInto.Click += new System.EventHandler(this.miStepInto_Click);
			// 
			// miStepOver
			// 
			this.miStepOver.Image = ((System.Drawing.Image)(resources.GetObject("miStepOver.Image")));
			this.miStepOver.Name = "miStepOver";
			this.miStepOver.ShortcutKeys = System.Windows.Forms.Keys.F10;
			this.miStepOver.Size = new System.Drawing.Size(211, 22);
			this.miStepOver.Text = "Step Over";
			this.miStepOver.Click += new System.EventHandler(this.miStepOver_Click);
			// 
			// miEvaluate
			// 
			this.miEvaluate.Enabled = false;
			this.miEvaluate.Name = "miEvaluate";
			this.miEvaluate.Size = new System.Drawing.Size(211, 22);
			this.miEvaluate.Text = "Evaluate";
			this.miEvaluate.Click += new System.EventHandler(this.miEvaluateExpression_Click);
			// 
			// miSeparateProcess
			// 
			this.miSeparateProcess.Checked = true;
			this.miSeparateProcess.CheckOnClick = true;
			this.miSeparateProcess.CheckState = System.Windows.Forms.CheckState.Checked;
			this.miSeparateProcess.Name = "miSeparateProcess";
			this.miSeparateProcess.Size = new System.Drawing.Size(211, 22);
			this.miSeparateProcess.Text = "Separate Process";
			// 
			// miRunner
			// 
			this.miRunner.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miScriptRun});
			this.miRunner.Name = "miRunner";
			this.miRunner.Size = new System.Drawing.Size(57, 20);
			this.miRunner.Text = "Runner";
			this.miRunner.Click += new System.EventHandler(this.miRunner_Select);
			// 
			// miScriptRun
			// 
			this.miScriptRun.Image = ((System.Drawing.Image)(resources.GetObject("miScriptRun.Image")));
			this.miScriptRun.ImageTransparentColor = System.Drawing.Color.Black;
			this.miScriptRun.Name = "miScriptRun";
			this.miScriptRun.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5)));
			this.miScriptRun.Size = new System.Drawing.Size(174, 22);
			this.miScriptRun.Text = "Run Script";
			this.miScriptRun.Click += new System.EventHandler(this.miScriptRun_Click);
			// 
			// miHelp
			// 
			this.miHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAbout});
			this.miHelp.Name = "miHelp";
			this.miHelp.Size = new System.Drawing.Size(44, 20);
			this.miHelp.Text = "&Help";
			// 
			// miAbout
			// 
			this.miAbout.Image = ((System.Drawing.Image)(resources.GetObject("miAbout.Image")));
			this.miAbout.Name = "miAbout";
			this.miAbout.Size = new System.Drawing.Size(107, 22);
			this.miAbout.Text = "About";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.FileName = "doc1";
			// 
			// tlbStandard
			// 
			this.tlbStandard.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tlbStandard.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbbNew,
            this.tbbOpen,
            this.tbbSave,
            this.toolBarButton1,
            this.tbbCut,
            this.tbbCopy,
            this.tbbPaste,
            this.tbbUndo,
            this.tbbRedo,
            this.toolBarButton2,
            this.tbbFind,
            this.tbbReplace,
            this.tbbGoto,
            this.toolBarButton3,
            this.tbbPrintPreview,
            this.tbbPrint,
            this.toolBarButton6,
            this.tbbScriptRun,
            this.toolBarButton4,
            this.tbbStartDebug,
            this.tbbStopDebug,
            this.tbbBreak,
            this.tbbStepInto,
            this.tbbStepOver});
			this.tlbStandard.DropDownArrows = true;
			this.tlbStandard.ImageList = this.imMenu;
			this.tlbStandard.Location = new System.Drawing.Point(0, 24);
			this.tlbStandard.Name = "tlbStandard";
			this.tlbStandard.ShowToolTips = true;
			this.tlbStandard.Size = new System.Drawing.Size(892, 28);
			this.tlbStandard.TabIndex = 1;
			this.tlbStandard.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.tlbStandard.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tlbStandard_ButtonClick);
			// 
			// tbbNew
			// 
			this.tbbNew.DropDownMenu = this.mnuFiles;
			this.tbbNew.ImageIndex = 0;
			this.tbbNew.Name = "tbbNew";
			this.tbbNew.Tag = "";
			this.tbbNew.ToolTipText = "New";
			// 
			// tbbOpen
			// 
			this.tbbOpen.ImageIndex = 1;
			this.tbbOpen.Name = "tbbOpen";
			this.tbbOpen.ToolTipText = "Open";
			// 
			// tbbSave
			// 
			this.tbbSave.ImageIndex = 2;
			this.tbbSave.Name = "tbbSave";
			this.tbbSave.ToolTipText = "Save";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Name = "toolBarButton1";
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbCut
			// 
			this.tbbCut.ImageIndex = 3;
			this.tbbCut.Name = "tbbCut";
			this.tbbCut.ToolTipText = "Cut";
			// 
			// tbbCopy
			// 
			this.tbbCopy.ImageIndex = 4;
			this.tbbCopy.Name = "tbbCopy";
			this.tbbCopy.ToolTipText = "Copy";
			// 
			// tbbPaste
			// 
			this.tbbPaste.ImageIndex = 5;
			this.tbbPaste.Name = "tbbPaste";
			this.tbbPaste.ToolTipText = "Paste";
			// 
			// tbbUndo
			// 
			this.tbbUndo.ImageIndex = 6;
			this.tbbUndo.Name = "tbbUndo";
			this.tbbUndo.ToolTipText = "Undo";
			// 
			// tbbRedo
			// 
			this.tbbRedo.ImageIndex = 7;
			this.tbbRedo.Name = "tbbRedo";
			this.tbbRedo.ToolTipText = "Redo";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Name = "toolBarButton2";
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbFind
			// 
			this.tbbFind.ImageIndex = 8;
			this.tbbFind.Name = "tbbFind";
			this.tbbFind.ToolTipText = "Find";
			// 
			// tbbReplace
			// 
			this.tbbReplace.ImageIndex = 9;
			this.tbbReplace.Name = "tbbReplace";
			this.tbbReplace.ToolTipText = "Replace";
			// 
			// tbbGoto
			// 
			this.tbbGoto.ImageIndex = 10;
			this.tbbGoto.Name = "tbbGoto";
			this.tbbGoto.ToolTipText = "Goto";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Name = "toolBarButton3";
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbPrintPreview
			// 
			this.tbbPrintPreview.ImageIndex = 11;
			this.tbbPrintPreview.Name = "tbbPrintPreview";
			// 
			// tbbPrint
			// 
			this.tbbPrint.ImageIndex = 12;
			this.tbbPrint.Name = "tbbPrint";
			// 
			// toolBarButton6
			// 
			this.toolBarButton6.Name = "toolBarButton6";
			this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbbScriptRun
			// 
			this.tbbScriptRun.Enabled = false;
			this.tbbScriptRun.ImageIndex = 14;
			this.tbbScriptRun.Name = "tbbScriptRun";
			this.tbbScriptRun.Visible = false;
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Name = "toolBarButton4";
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.toolBarButton4.Visible = false;
			// 
			// tbbStartDebug
			// 
			this.tbbStartDebug.ImageIndex = 19;
			this.tbbStartDebug.Name = "tbbStartDebug";
			this.tbbStartDebug.ToolTipText = "Start Debugging";
			// 
			// tbbStopDebug
			// 
			this.tbbStopDebug.Enabled = false;
			this.tbbStopDebug.ImageIndex = 16;
			this.tbbStopDebug.Name = "tbbStopDebug";
			this.tbbStopDebug.ToolTipText = "Stop Debugging";
			// 
			// tbbBreak
			// 
			this.tbbBreak.Enabled = false;
			this.tbbBreak.ImageIndex = 15;
			this.tbbBreak.Name = "tbbBreak";
			this.tbbBreak.ToolTipText = "Break";
			// 
			// tbbStepInto
			// 
			this.tbbStepInto.ImageIndex = 17;
			this.tbbStepInto.Name = "tbbStepInto";
			this.tbbStepInto.ToolTipText = "Step Into";
			// 
			// tbbStepOver
			// 
			this.tbbStepOver.ImageIndex = 18;
			this.tbbStepOver.Name = "tbbStepOver";
			this.tbbStepOver.ToolTipText = "Step Over";
			// 
			// imMenu
			// 
			this.imMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imMenu.ImageStream")));
			this.imMenu.TransparentColor = System.Drawing.Color.Red;
			this.imMenu.Images.SetKeyName(0, "image0.bmp");
			this.imMenu.Images.SetKeyName(1, "image1.bmp");
			this.imMenu.Images.SetKeyName(2, "image2.bmp");
			this.imMenu.Images.SetKeyName(3, "image3.bmp");
			this.imMenu.Images.SetKeyName(4, "image4.bmp");
			this.imMenu.Images.SetKeyName(5, "image5.bmp");
			this.imMenu.Images.SetKeyName(6, "image6.bmp");
			this.imMenu.Images.SetKeyName(7, "image7.bmp");
			this.imMenu.Images.SetKeyName(8, "image8.bmp");
			this.imMenu.Images.SetKeyName(9, "image9.bmp");
			this.imMenu.Images.SetKeyName(10, "image10.bmp");
			this.imMenu.Images.SetKeyName(11, "image11.bmp");
			this.imMenu.Images.SetKeyName(12, "image12.bmp");
			this.imMenu.Images.SetKeyName(13, "image13.bmp");
			this.imMenu.Images.SetKeyName(14, "image14.bmp");
			this.imMenu.Images.SetKeyName(15, "image15.bmp");
			this.imMenu.Images.SetKeyName(16, "image16.bmp");
			this.imMenu.Images.SetKeyName(17, "image17.bmp");
			this.imMenu.Images.SetKeyName(18, "image18.bmp");
			this.imMenu.Images.SetKeyName(19, "StartDebug1.bmp");
			this.imMenu.Images.SetKeyName(20, "StartWithoutDebug.bmp");
			this.imMenu.Images.SetKeyName(21, "image0.bmp");
			// 
			// fontDialog
			// 
			this.fontDialog.Color = System.Drawing.SystemColors.ControlText;
			// 
			// tbcEditorNames
			// 
			this.tbcEditorNames.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tbcEditorNames.Dock = System.Windows.Forms.DockStyle.Top;
			this.tbcEditorNames.HotTrack = true;
			this.tbcEditorNames.Location = new System.Drawing.Point(0, 52);
			this.tbcEditorNames.Name = "tbcEditorNames";
			this.tbcEditorNames.SelectedIndex = 0;
			this.tbcEditorNames.ShowToolTips = true;
			this.tbcEditorNames.Size = new System.Drawing.Size(892, 22);
			this.tbcEditorNames.TabIndex = 6;
			this.tbcEditorNames.Visible = false;
			this.tbcEditorNames.SelectedIndexChanged += new System.EventHandler(this.tbcEditorNames_SelectedIndexChanged);
			// 
			// cmMain
			// 
			this.cmMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiCut,
            this.cmiCopy,
            this.cmiPaste,
            this.ToolStripMenuItem9,
            this.cmiOpen,
            this.ToolStripMenuItem11,
            this.cmiFind,
            this.cmiReplace,
            this.cmiGoto,
            this.ToolStripMenuItem15,
            this.ToolStripMenuItem17,
            this.cmiSplit,
            this.ToolStripMenuItem5,
            this.cmiAbout});
			this.cmMain.Name = "cmMain";
			this.cmMain.Size = new System.Drawing.Size(218, 312);
			// 
			// cmiCut
			// 
			this.cmiCut.Name = "cmiCut";
			this.cmiCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
			this.cmiCut.Size = new System.Drawing.Size(217, 22);
			this.cmiCut.Text = "Cut";
			this.cmiCut.Click += new System.EventHandler(this.miCut_Click);
			// 
			// cmiCopy
			// 
			this.cmiCopy.Name = "cmiCopy";
			this.cmiCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
			this.cmiCopy.Size = new System.Drawing.Size(217, 22);
			this.cmiCopy.Text = "Copy";
			this.cmiCopy.Click += new System.EventHandler(this.miCopy_Click);
			// 
			// cmiPaste
			// 
			this.cmiPaste.Name = "cmiPaste";
			this.cmiPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
			this.cmiPaste.Size = new System.Drawing.Size(217, 22);
			this.cmiPaste.Text = "Paste";
			this.cmiPaste.Click += new System.EventHandler(this.miPaste_Click);
			// 
			// ToolStripMenuItem9
			// 
			this.ToolStripMenuItem9.Name = "ToolStripMenuItem9";
			this.ToolStripMenuItem9.Size = new System.Drawing.Size(217, 22);
			this.ToolStripMenuItem9.Text = "-";
			// 
			// cmiOpen
			// 
			this.cmiOpen.Name = "cmiOpen";
			this.cmiOpen.Size = new System.Drawing.Size(217, 22);
			this.cmiOpen.Text = "Open";
			this.cmiOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// ToolStripMenuItem11
			// 
			this.ToolStripMenuItem11.Name = "ToolStripMenuItem11";
			this.ToolStripMenuItem11.Size = new System.Drawing.Size(217, 22);
			this.ToolStripMenuItem11.Text = "-";
			// 
			// cmiFind
			// 
			this.cmiFind.Name = "cmiFind";
			this.cmiFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
			this.cmiFind.Size = new System.Drawing.Size(217, 22);
			this.cmiFind.Text = "Find";
			this.cmiFind.Click += new System.EventHandler(this.miFind_Click);
			// 
			// cmiReplace
			// 
			this.cmiReplace.Name = "cmiReplace";
			this.cmiReplace.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
			this.cmiReplace.Size = new System.Drawing.Size(217, 22);
			this.cmiReplace.Text = "Replace";
			this.cmiReplace.Click += new System.EventHandler(this.miReplace_Click);
			// 
			// cmiGoto
			// 
			this.cmiGoto.Name = "cmiGoto";
			this.cmiGoto.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
			this.cmiGoto.Size = new System.Drawing.Size(217, 22);
			this.cmiGoto.Text = "Go to Line Number";
			this.cmiGoto.Click += new System.EventHandler(this.miGoto_Click);
			// 
			// ToolStripMenuItem15
			// 
			this.ToolStripMenuItem15.Name = "ToolStripMenuItem15";
			this.ToolStripMenuItem15.Size = new System.Drawing.Size(217, 22);
			this.ToolStripMenuItem15.Text = "-";
			// 
			// ToolStripMenuItem17
			// 
			this.ToolStripMenuItem17.Name = "ToolStripMenuItem17";
			this.ToolStripMenuItem17.Size = new System.Drawing.Size(217, 22);
			this.ToolStripMenuItem17.Text = "-";
			// 
			// cmiSplit
			// 
			this.cmiSplit.Name = "cmiSplit";
			this.cmiSplit.Size = new System.Drawing.Size(217, 22);
			this.cmiSplit.Text = "Split";
			this.cmiSplit.Click += new System.EventHandler(this.miSplit_Click);
			// 
			// ToolStripMenuItem5
			// 
			this.ToolStripMenuItem5.Name = "ToolStripMenuItem5";
			this.ToolStripMenuItem5.Size = new System.Drawing.Size(217, 22);
			this.ToolStripMenuItem5.Text = "-";
			// 
			// cmiAbout
			// 
			this.cmiAbout.Name = "cmiAbout";
			this.cmiAbout.Size = new System.Drawing.Size(217, 22);
			this.cmiAbout.Text = "About";
			this.cmiAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 571);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbpPosition,
            this.sbpModified,
            this.sbpOverwrite});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(892, 22);
			this.statusBar1.TabIndex = 12;
			// 
			// sbpPosition
			// 
			this.sbpPosition.Name = "sbpPosition";
			// 
			// sbpModified
			// 
			this.sbpModified.Name = "sbpModified";
			// 
			// sbpOverwrite
			// 
			this.sbpOverwrite.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbpOverwrite.Name = "sbpOverwrite";
			this.sbpOverwrite.Width = 675;
			// 
			// grExplorer
			// 
			this.grExplorer.Controls.Add(this.tvSyntax);
			this.grExplorer.Dock = System.Windows.Forms.DockStyle.Left;
			this.grExplorer.Location = new System.Drawing.Point(0, 74);
			this.grExplorer.Name = "grExplorer";
			this.grExplorer.Size = new System.Drawing.Size(208, 497);
			this.grExplorer.TabIndex = 13;
			this.grExplorer.TabStop = false;
			this.grExplorer.Text = "Explorer";
			// 
			// tvSyntax
			// 
			this.tvSyntax.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvSyntax.ImageIndex = 0;
			this.tvSyntax.ImageList = this.imageList;
			this.tvSyntax.Location = new System.Drawing.Point(3, 16);
			this.tvSyntax.Name = "tvSyntax";
			this.tvSyntax.SelectedImageIndex = 0;
			this.tvSyntax.Size = new System.Drawing.Size(202, 478);
			this.tvSyntax.TabIndex = 2;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			this.imageList.Images.SetKeyName(2, "");
			this.imageList.Images.SetKeyName(3, "");
			this.imageList.Images.SetKeyName(4, "");
			this.imageList.Images.SetKeyName(5, "");
			this.imageList.Images.SetKeyName(6, "");
			this.imageList.Images.SetKeyName(7, "");
			this.imageList.Images.SetKeyName(8, "");
			this.imageList.Images.SetKeyName(9, "");
			this.imageList.Images.SetKeyName(10, "");
			this.imageList.Images.SetKeyName(11, "");
			this.imageList.Images.SetKeyName(12, "");
			this.imageList.Images.SetKeyName(13, "");
			this.imageList.Images.SetKeyName(14, "");
			this.imageList.Images.SetKeyName(15, "");
			this.imageList.Images.SetKeyName(16, "");
			this.imageList.Images.SetKeyName(17, "");
			this.imageList.Images.SetKeyName(18, "");
			this.imageList.Images.SetKeyName(19, "");
			this.imageList.Images.SetKeyName(20, "");
			this.imageList.Images.SetKeyName(21, "");
			this.imageList.Images.SetKeyName(22, "");
			this.imageList.Images.SetKeyName(23, "");
			this.imageList.Images.SetKeyName(24, "");
			this.imageList.Images.SetKeyName(25, "");
			this.imageList.Images.SetKeyName(26, "");
			this.imageList.Images.SetKeyName(27, "");
			this.imageList.Images.SetKeyName(28, "");
			this.imageList.Images.SetKeyName(29, "");
			this.imageList.Images.SetKeyName(30, "");
			this.imageList.Images.SetKeyName(31, "");
			this.imageList.Images.SetKeyName(32, "");
			this.imageList.Images.SetKeyName(33, "");
			this.imageList.Images.SetKeyName(34, "");
			this.imageList.Images.SetKeyName(35, "");
			this.imageList.Images.SetKeyName(36, "");
			this.imageList.Images.SetKeyName(37, "");
			this.imageList.Images.SetKeyName(38, "");
			this.imageList.Images.SetKeyName(39, "");
			this.imageList.Images.SetKeyName(40, "");
			this.imageList.Images.SetKeyName(41, "");
			this.imageList.Images.SetKeyName(42, "");
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(208, 74);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 497);
			this.splitter1.TabIndex = 14;
			this.splitter1.TabStop = false;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StartDebuggingButton,
            this.StopDebuggingButton,
            this.BreakButton,
            this.ContinueButton,
            this.StepIntoButton,
            this.StepOverButton,
            this.EvaluateExpressionButton});
			this.toolStrip1.Location = new System.Drawing.Point(216, 50);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(676, 25);
			this.toolStrip1.TabIndex = 16;
			this.toolStrip1.Text = "toolStrip1";
			this.toolStrip1.Visible = false;
			// 
			// StartDebuggingButton
			// 
			this.StartDebuggingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.StartDebuggingButton.Image = ((System.Drawing.Image)(resources.GetObject("StartDebuggingButton.Image")));
			this.StartDebuggingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.StartDebuggingButton.Name = "StartDebuggingButton";
			this.StartDebuggingButton.Size = new System.Drawing.Size(97, 22);
			this.StartDebuggingButton.Text = "Start Debugging";
			this.StartDebuggingButton.Click += new System.EventHandler(this.StartDebuggingButton_Click);
			// 
			// StopDebuggingButton
			// 
			this.StopDebuggingButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.StopDebuggingButton.Enabled = false;
			this.StopDebuggingButton.Image = ((System.Drawing.Image)(resources.GetObject("StopDebuggingButton.Image")));
			this.StopDebuggingButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.StopDebuggingButton.Name = "StopDebuggingButton";
			this.StopDebuggingButton.Size = new System.Drawing.Size(97, 22);
			this.StopDebuggingButton.Text = "Stop Debugging";
			this.StopDebuggingButton.Click += new System.EventHandler(this.StopDebuggingButton_Click);
			// 
			// BreakButton
			// 
			this.BreakButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.BreakButton.Enabled = false;
			this.BreakButton.Image = ((System.Drawing.Image)(resources.GetObject("BreakButton.Image")));
			this.BreakButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.BreakButton.Name = "BreakButton";
			this.BreakButton.Size = new System.Drawing.Size(40, 22);
			this.BreakButton.Text = "Break";
			this.BreakButton.Click += new System.EventHandler(this.BreakButton_Click);
			// 
			// ContinueButton
			// 
			this.ContinueButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.ContinueButton.Enabled = false;
			this.ContinueButton.Image = ((System.Drawing.Image)(resources.GetObject("ContinueButton.Image")));
			this.ContinueButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.ContinueButton.Name = "ContinueButton";
			this.ContinueButton.Size = new System.Drawing.Size(60, 22);
			this.ContinueButton.Text = "Continue";
			this.ContinueButton.Click += new System.EventHandler(this.ContinueButton_Click);
			// 
			// StepIntoButton
			// 
			this.StepIntoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.StepIntoButton.Enabled = false;
			this.StepIntoButton.Image = ((System.Drawing.Image)(resources.GetObject("StepIntoButton.Image")));
			this.StepIntoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.StepIntoButton.Name = "StepIntoButton";
			this.StepIntoButton.Size = new System.Drawing.Size(58, 22);
			this.StepIntoButton.Text = "Step Into";
			this.StepIntoButton.Click += new System.EventHandler(this.StepIntoButton_Click);
			// 
			// StepOverButton
			// 
			this.StepOverButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.StepOverButton.Image = ((System.Drawing.Image)(resources.GetObject("StepOverButton.Image")));
			this.StepOverButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.StepOverButton.Name = "StepOverButton";
			this.StepOverButton.Size = new System.Drawing.Size(62, 22);
			this.StepOverButton.Text = "Step Over";
			this.StepOverButton.Click += new System.EventHandler(this.StepOverButton_Click);
			// 
			// EvaluateExpressionButton
			// 
			this.EvaluateExpressionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.EvaluateExpressionButton.Enabled = false;
			this.EvaluateExpressionButton.Image = ((System.Drawing.Image)(resources.GetObject("EvaluateExpressionButton.Image")));
			this.EvaluateExpressionButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.EvaluateExpressionButton.Name = "EvaluateExpressionButton";
			this.EvaluateExpressionButton.Size = new System.Drawing.Size(113, 22);
			this.EvaluateExpressionButton.Text = "Evaluate Expression";
			this.EvaluateExpressionButton.Click += new System.EventHandler(this.EvaluateExpressionButton_Click);
			// 
			// tcBottom
			// 
			this.tcBottom.Controls.Add(this.tpOutput);
			this.tcBottom.Controls.Add(this.tpBreakpoints);
			this.tcBottom.Controls.Add(this.tpCallStack);
			this.tcBottom.Controls.Add(this.tpLocals);
			this.tcBottom.Controls.Add(this.tpWatch);
			this.tcBottom.Controls.Add(this.tpErrors);
			this.tcBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tcBottom.Location = new System.Drawing.Point(216, 357);
			this.tcBottom.Name = "tcBottom";
			this.tcBottom.SelectedIndex = 0;
			this.tcBottom.Size = new System.Drawing.Size(676, 214);
			this.tcBottom.TabIndex = 36;
			this.tcBottom.SelectedIndexChanged += new System.EventHandler(this.tcBottom_SelectedIndexChanged);
			// 
			// tpOutput
			// 
			this.tpOutput.Controls.Add(this.lbOutput);
			this.tpOutput.Location = new System.Drawing.Point(4, 22);
			this.tpOutput.Name = "tpOutput";
			this.tpOutput.Padding = new System.Windows.Forms.Padding(3);
			this.tpOutput.Size = new System.Drawing.Size(668, 188);
			this.tpOutput.TabIndex = 0;
			this.tpOutput.Text = "Output";
			this.tpOutput.UseVisualStyleBackColor = true;
			// 
			// lbOutput
			// 
			this.lbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbOutput.FormattingEnabled = true;
			this.lbOutput.Location = new System.Drawing.Point(3, 3);
			this.lbOutput.Name = "lbOutput";
			this.lbOutput.Size = new System.Drawing.Size(662, 182);
			this.lbOutput.TabIndex = 2;
			// 
			// tpBreakpoints
			// 
			this.tpBreakpoints.Controls.Add(this.lvBreakpoints);
			this.tpBreakpoints.Location = new System.Drawing.Point(4, 22);
			this.tpBreakpoints.Name = "tpBreakpoints";
			this.tpBreakpoints.Padding = new System.Windows.Forms.Padding(3);
			this.tpBreakpoints.Size = new System.Drawing.Size(668, 188);
			this.tpBreakpoints.TabIndex = 1;
			this.tpBreakpoints.Text = "Breakpoints";
			this.tpBreakpoints.UseVisualStyleBackColor = true;
			// 
			// lvBreakpoints
			// 
			this.lvBreakpoints.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lvBreakpoints.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvBreakpoints.FullRowSelect = true;
			this.lvBreakpoints.GridLines = true;
			this.lvBreakpoints.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvBreakpoints.Location = new System.Drawing.Point(3, 3);
			this.lvBreakpoints.MultiSelect = false;
			this.lvBreakpoints.Name = "lvBreakpoints";
			this.lvBreakpoints.Size = new System.Drawing.Size(662, 182);
			this.lvBreakpoints.SmallImageList = this.imageList;
			this.lvBreakpoints.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvBreakpoints.TabIndex = 3;
			this.lvBreakpoints.UseCompatibleStateImageBehavior = false;
			this.lvBreakpoints.View = System.Windows.Forms.View.Details;
			this.lvBreakpoints.DoubleClick += new System.EventHandler(this.lvBreakpoints_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 900;
			// 
			// tpCallStack
			// 
			this.tpCallStack.Controls.Add(this.lvCallStack);
			this.tpCallStack.Location = new System.Drawing.Point(4, 22);
			this.tpCallStack.Name = "tpCallStack";
			this.tpCallStack.Padding = new System.Windows.Forms.Padding(3);
			this.tpCallStack.Size = new System.Drawing.Size(668, 188);
			this.tpCallStack.TabIndex = 3;
			this.tpCallStack.Text = "Call Stack";
			this.tpCallStack.UseVisualStyleBackColor = true;
			// 
			// lvCallStack
			// 
			this.lvCallStack.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
			this.lvCallStack.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvCallStack.FullRowSelect = true;
			this.lvCallStack.GridLines = true;
			this.lvCallStack.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvCallStack.Location = new System.Drawing.Point(3, 3);
			this.lvCallStack.MultiSelect = false;
			this.lvCallStack.Name = "lvCallStack";
			this.lvCallStack.Size = new System.Drawing.Size(662, 182);
			this.lvCallStack.SmallImageList = this.imageList;
			this.lvCallStack.TabIndex = 6;
			this.lvCallStack.UseCompatibleStateImageBehavior = false;
			this.lvCallStack.View = System.Windows.Forms.View.Details;
			this.lvCallStack.DoubleClick += new System.EventHandler(this.lvCallStack_DoubleClick);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Name";
			this.columnHeader2.Width = 620;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Line";
			this.columnHeader3.Width = 300;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Index";
			this.columnHeader4.Width = 900;
			// 
			// tpLocals
			// 
			this.tpLocals.Controls.Add(this.tvLocals);
			this.tpLocals.Location = new System.Drawing.Point(4, 22);
			this.tpLocals.Name = "tpLocals";
			this.tpLocals.Padding = new System.Windows.Forms.Padding(3);
			this.tpLocals.Size = new System.Drawing.Size(668, 188);
			this.tpLocals.TabIndex = 4;
			this.tpLocals.Text = "Locals";
			this.tpLocals.UseVisualStyleBackColor = true;
			// 
			// tvLocals
			// 
			this.tvLocals.ContextMenuStrip = this.cmWatches;
			this.tvLocals.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvLocals.Location = new System.Drawing.Point(3, 3);
			this.tvLocals.Name = "tvLocals";
			this.tvLocals.Size = new System.Drawing.Size(662, 182);
			this.tvLocals.TabIndex = 7;
			this.tvLocals.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvWatches_BeforeExpand);
			// 
			// cmWatches
			// 
			this.cmWatches.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiAddWatch,
            this.cmiEditWatch,
            this.cmiDeleteWatch});
			this.cmWatches.Name = "cmWatches";
			this.cmWatches.Size = new System.Drawing.Size(145, 70);
			this.cmWatches.Opening += new System.ComponentModel.CancelEventHandler(this.cmWatches_Opening);
			// 
			// cmiAddWatch
			// 
			this.cmiAddWatch.Name = "cmiAddWatch";
			this.cmiAddWatch.Size = new System.Drawing.Size(144, 22);
			this.cmiAddWatch.Text = "Add Watch";
			this.cmiAddWatch.Click += new System.EventHandler(this.cmiAddWatch_Click);
			// 
			// cmiEditWatch
			// 
			this.cmiEditWatch.Enabled = false;
			this.cmiEditWatch.Name = "cmiEditWatch";
			this.cmiEditWatch.Size = new System.Drawing.Size(144, 22);
			this.cmiEditWatch.Text = "Edit Watch";
			this.cmiEditWatch.Click += new System.EventHandler(this.cmiEditWatch_Click);
			// 
			// cmiDeleteWatch
			// 
			this.cmiDeleteWatch.Enabled = false;
			this.cmiDeleteWatch.Name = "cmiDeleteWatch";
			this.cmiDeleteWatch.Size = new System.Drawing.Size(144, 22);
			this.cmiDeleteWatch.Text = "Delete Watch";
			this.cmiDeleteWatch.Click += new System.EventHandler(this.cmiDeleteWatch_Click);
			// 
			// tpWatch
			// 
			this.tpWatch.Controls.Add(this.tvWatches);
			this.tpWatch.Controls.Add(this.lvWatch);
			this.tpWatch.Location = new System.Drawing.Point(4, 22);
			this.tpWatch.Name = "tpWatch";
			this.tpWatch.Padding = new System.Windows.Forms.Padding(3);
			this.tpWatch.Size = new System.Drawing.Size(668, 188);
			this.tpWatch.TabIndex = 5;
			this.tpWatch.Text = "Watch";
			this.tpWatch.UseVisualStyleBackColor = true;
			// 
			// tvWatches
			// 
			this.tvWatches.ContextMenuStrip = this.cmWatches;
			this.tvWatches.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvWatches.Location = new System.Drawing.Point(3, 3);
			this.tvWatches.Name = "tvWatches";
			this.tvWatches.Size = new System.Drawing.Size(662, 182);
			this.tvWatches.TabIndex = 6;
			this.tvWatches.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvWatches_BeforeExpand);
			// 
			// lvWatch
			// 
			this.lvWatch.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader10});
			this.lvWatch.ContextMenuStrip = this.cmWatches;
			this.lvWatch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvWatch.FullRowSelect = true;
			this.lvWatch.GridLines = true;
			this.lvWatch.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvWatch.Location = new System.Drawing.Point(3, 3);
			this.lvWatch.MultiSelect = false;
			this.lvWatch.Name = "lvWatch";
			this.lvWatch.Size = new System.Drawing.Size(662, 182);
			this.lvWatch.SmallImageList = this.imageList;
			this.lvWatch.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvWatch.TabIndex = 5;
			this.lvWatch.UseCompatibleStateImageBehavior = false;
			this.lvWatch.View = System.Windows.Forms.View.Details;
			this.lvWatch.Visible = false;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Name";
			this.columnHeader8.Width = 120;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Value";
			this.columnHeader9.Width = 300;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "Type";
			this.columnHeader10.Width = 900;
			// 
			// tpErrors
			// 
			this.tpErrors.Controls.Add(this.lvErrorList);
			this.tpErrors.Location = new System.Drawing.Point(4, 22);
			this.tpErrors.Name = "tpErrors";
			this.tpErrors.Size = new System.Drawing.Size(668, 188);
			this.tpErrors.TabIndex = 6;
			this.tpErrors.Text = "Error List";
			this.tpErrors.UseVisualStyleBackColor = true;
			// 
			// lvErrorList
			// 
			this.lvErrorList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader11,
            this.columnHeader12});
			this.lvErrorList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvErrorList.FullRowSelect = true;
			this.lvErrorList.GridLines = true;
			this.lvErrorList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvErrorList.Location = new System.Drawing.Point(0, 0);
			this.lvErrorList.MultiSelect = false;
			this.lvErrorList.Name = "lvErrorList";
			this.lvErrorList.Size = new System.Drawing.Size(668, 188);
			this.lvErrorList.SmallImageList = this.imageList;
			this.lvErrorList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvErrorList.TabIndex = 8;
			this.lvErrorList.UseCompatibleStateImageBehavior = false;
			this.lvErrorList.View = System.Windows.Forms.View.Details;
			this.lvErrorList.DoubleClick += new System.EventHandler(this.lvErrorList_DoubleClick);
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Description";
			this.columnHeader6.Width = 620;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "File";
			this.columnHeader7.Width = 600;
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "Line";
			this.columnHeader11.Width = 100;
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "Column";
			this.columnHeader12.Width = 900;
			// 
			// csParser1
			// 
			this.csParser1.DefaultState = 0;
			this.csParser1.Options = ((VelneNo.Syntax.SyntaxOptions)(((((VelneNo.Syntax.SyntaxOptions.Outline | VelneNo.Syntax.SyntaxOptions.SmartIndent) 
            | VelneNo.Syntax.SyntaxOptions.CodeCompletion) 
            | VelneNo.Syntax.SyntaxOptions.SyntaxErrors) 
            | VelneNo.Syntax.SyntaxOptions.QuickInfoTips)));
			this.csParser1.ParseInterval = 1000;
			// 
			// vbParser1
			// 
			this.vbParser1.DefaultState = 0;
			this.vbParser1.Options = ((VelneNo.Syntax.SyntaxOptions)(((((((VelneNo.Syntax.SyntaxOptions.Outline | VelneNo.Syntax.SyntaxOptions.SmartIndent) 
            | VelneNo.Syntax.SyntaxOptions.CodeCompletion) 
            | VelneNo.Syntax.SyntaxOptions.SyntaxErrors) 
            | VelneNo.Syntax.SyntaxOptions.FormatCase) 
            | VelneNo.Syntax.SyntaxOptions.QuickInfoTips) 
            | VelneNo.Syntax.SyntaxOptions.FormatSpaces)));
			this.vbParser1.ParseInterval = 1000;
			// 
			// jScriptNETParser1
			// 
			this.jScriptNETParser1.CodeCompletionChars = new char[] {
        '.',
        '(',
        ',',
        '/'};
			this.jScriptNETParser1.DefaultState = 0;
			this.jScriptNETParser1.Options = ((VelneNo.Syntax.SyntaxOptions)(((((VelneNo.Syntax.SyntaxOptions.Outline | VelneNo.Syntax.SyntaxOptions.SmartIndent) 
            | VelneNo.Syntax.SyntaxOptions.CodeCompletion) 
            | VelneNo.Syntax.SyntaxOptions.SyntaxErrors) 
            | VelneNo.Syntax.SyntaxOptions.QuickInfoTips)));
			this.jScriptNETParser1.ParseInterval = 1000;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(892, 593);
			this.Controls.Add(this.tcBottom);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.grExplorer);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.tbcEditorNames);
			this.Controls.Add(this.tlbStandard);
			this.Controls.Add(this.mainMenu);
			this.IsMdiContainer = true;
			this.Name = "frmMain";
			this.Text = "Script Runner";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closed += new System.EventHandler(this.frmMain_Closed);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.MdiChildActivate += new System.EventHandler(this.frmMain_MdiChildActivate);
			this.mainMenu.ResumeLayout(false);
			this.mainMenu.PerformLayout();
			this.cmMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sbpPosition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpModified)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbpOverwrite)).EndInit();
			this.grExplorer.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.tcBottom.ResumeLayout(false);
			this.tpOutput.ResumeLayout(false);
			this.tpBreakpoints.ResumeLayout(false);
			this.tpCallStack.ResumeLayout(false);
			this.tpLocals.ResumeLayout(false);
			this.cmWatches.ResumeLayout(false);
			this.tpWatch.ResumeLayout(false);
			this.tpErrors.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Windows Forms dialogs and the clipboard need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Run blocks until this form closes, so the form's lifetime is the application's.
			System.Windows.Forms.Application.Run(new frmMain());
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// From here on, UpdateExplorer rebuilds tvSyntax from the shared runner.
			explorer.ExplorerTree = tvSyntax;
            
			// Probes for a "scripts" folder two levels up, then beside the exe, then at a fixed
			// relative path. Dir is only used for the dialogs' start folder and is reset
			// afterwards.
			if (!new System.IO.DirectoryInfo(Dir + @"scripts").Exists)
				Dir = System.Windows.Forms.Application.StartupPath + @"\";
			if (!new System.IO.DirectoryInfo(Dir + @"scripts").Exists)
				Dir = System.Windows.Forms.Application.StartupPath + @"\..\Demo\Runner\";

			// Both dialogs start in the same folder: the public one when the registry gave a
			// Documents path, otherwise the probed Dir.
			if (publicDir != string.Empty)
			{
				// DirectoryInfo.FullName resolves the ".." parts into an absolute path, so
				// StartupPath\..\..\scripts\cs\button becomes a folder two levels above the
				// executable.
				openFileDialog.InitialDirectory = new System.IO.DirectoryInfo(publicDir + @"scripts\cs\button").FullName;
				saveFileDialog.InitialDirectory = new System.IO.DirectoryInfo(publicDir + @"scripts\cs\button").FullName;
			}
			else
			{
				openFileDialog.InitialDirectory = new System.IO.DirectoryInfo(Dir + @"scripts\cs\button").FullName;
				saveFileDialog.InitialDirectory = new System.IO.DirectoryInfo(Dir + @"scripts\cs\button").FullName;
			}
			// set back up
			Dir = System.Windows.Forms.Application.StartupPath + @"\";

			// The only entry under New. NewClick names the new editor from the child count.
			miNew.DropDownItems.Add(sBlank, null, new System.EventHandler(NewClick));

			string Str = string.Empty;
			for (int i = 0; i < LangItems.Length; i++)
			{
				// The last pair gets no trailing '|'. One would leave an unmatched part and make
				// the filter invalid. An entry reads, for example, "text files (*.txt)|*.txt".
				if (i != LangItems.Length - 1)
					Str = Str + string.Format("{0} files ({1})|{1}|", LangItems[i].FileType, LangItems[i].FileExt);
				else
					Str = Str + string.Format("{0} files ({1})|{1}", LangItems[i].FileType, LangItems[i].FileExt);
			}

			openFileDialog.Filter = Str;
			saveFileDialog.Filter = Str;

			// The project dialog has its own single-entry filter; the semicolon separates the two
			// patterns within that entry.
			openFileDialog1.Filter = "All project files (*.csproj; *.vbproj)|*.csproj; *.vbproj";

			openFileDialog.FilterIndex = 1;
			saveFileDialog.FilterIndex = 1;
			openFileDialog1.FilterIndex = 1;

			// Must run before any toolbar click, because tlbStandard_ButtonClick finds each
			// button's action in its Tag.
			UpdateToolBar();
			LoadDebuggerTestScript();

			watches = new List<WatchInfo>();
			locals = new List<WatchInfo>();
			// Reading Debugger here creates it if it does not exist yet, bound to scriptRun.
			// DoError therefore hears the errors of every run on that runner, debug or plain. Load
			// runs once, so the handler is attached once.
			Debugger.Script.ScriptError += new ScriptErrorEvent(DoError);
		}

		/// <summary>
		/// Cuts at the last dot, so "a.b.cs" becomes "a.b". A name without a dot comes back
		/// unchanged.
		/// </summary>
		private string RemoveFileExt(string FileName)
		{
			int I = FileName.LastIndexOf(".");
			if (I >= 0)
				return FileName.Substring(0, I);
			else
				return FileName;
		}

		/// <summary>
		/// An empty name is handled here because FileInfo rejects an empty path.
		/// </summary>
		private string ExtractFileName(string FileName)
		{
			if (FileName != string.Empty)
			{
				// Name is the last part of the path, so "C:\s\Program.cs" gives "Program.cs". The
				// file does not have to exist.
				System.IO.FileInfo Info = new System.IO.FileInfo(FileName);
				return Info.Name;
			}
			else
				return string.Empty;
		}

		private string ExtractFileExt(string FileName)
		{
			if (FileName != string.Empty)
			{
				// Extension includes the dot, for example ".cs", and is empty for a name without
				// one such as "Noname1".
				System.IO.FileInfo Info = new System.IO.FileInfo(FileName);
				return Info.Extension;
			}
			else
				return string.Empty;
		}

		/// <summary>
		/// The comparison ignores case, so "CSHARP_SCRIPT" gives 0. The result is -1 when nothing
		/// matches.
		/// </summary>
		private int FindLangByName(string Name)
		{
			for (int I = 0; I < LangItems.Length; I++)
				if (string.Compare(LangItems[I].FileType, Name, true) == 0)
					return I;
			return -1;
		}

		/// <summary>
		/// Matches Description ignoring case, so "vb.net file" gives 1; -1 when nothing matches.
		/// </summary>
		private int FindLangByDesc(string Desc)
		{
			for (int I = 0; I < LangItems.Length; I++)
				if (string.Compare(LangItems[I].Description, Desc, true) == 0)
					return I;
			return -1;
		}

		/// <summary>
		/// Substring match of the extension inside the pattern, so ".vb" finds "*.vb". An empty
		/// extension matches at position 0 of the first entry, so a file without one is treated as
		/// C#.
		/// </summary>
		private int FindLangByExt(string Ext)
		{
			for (int I = 0; I < LangItems.Length; I++)
				if (LangItems[I].FileExt.ToLower().IndexOf(Ext.ToLower()) >= 0)
					return I;
			return -1;
		}

		/// <summary>
		/// Entries 0 to 2 of LangItems map to the three parsers. Any other index, including -1,
		/// leaves Editor.Source.Lexer as it was.
		/// </summary>
		private void UpdateLexer(int Index, SyntaxEdit Editor)
		{
			switch (Index)
			{
				case 0:
					Editor.Source.Lexer = csParser1;
					break;
				case 1:
					Editor.Source.Lexer = vbParser1;
					break;
				case 2:
					Editor.Source.Lexer = jScriptNETParser1;
					break;
			}
		}

		/// <summary>
		/// Index -1 means "pick by extension". An index of 3 or more, or -1 left unmatched, gives
		/// ScriptLanguage.None and leaves the lexer unset.
		/// </summary>
		private Editor NewFile(string FileName, int Index)
		{
			if (Index == -1)
				Index = FindLangByExt(ExtractFileExt(FileName));

			Editor Child = new Editor();
			// Setting MdiParent makes the editor an MDI child, so it is counted in MdiChildren and
			// listed in the Window menu, which the main menu uses as its window list.
			Child.MdiParent = this;
			Child.SyntaxEdit.ContextMenuStrip = cmMain;
            // Only the main view gets the breakpoint gutter, the two debug line styles and the
            // hover lookup; SyntaxEditSplit is not passed through InitializeEditor.
            InitializeEditor(Child.SyntaxEdit);
			Child.SyntaxEditSplit.ContextMenuStrip = cmMain;
			UpdateLexer(Index, Child.SyntaxEdit);
			Child.SyntaxEdit.CodeCompletionBox.Images = imageList;
			Child.SyntaxEditSplit.CodeCompletionBox.Images = imageList;
			UpdateEdit(Child);
			// Load is raised by Show, so AddPage adds the tab only once the editor is shown, not
			// when it is built here.
			Child.Load += new System.EventHandler(AddPage);
			// RemovePage keeps the tab strip in step with MdiChildren when an editor closes.
			Child.Closed += new System.EventHandler(RemovePage);
			Child.SyntaxEdit.SourceStateChanged += new NotifyEvent(SourceStateChanged);
			Child.SyntaxEditSplit.SourceStateChanged += new NotifyEvent(SourceStateChanged);
			Child.SyntaxEdit.Selection.SelectionChanged += new System.EventHandler(SelectionChanged);
			Child.SyntaxEditSplit.Selection.SelectionChanged += new System.EventHandler(SelectionChanged);
            // ScriptRunning comes from the editor's own runner. When it fires, DoInit refreshes
            // the explorer from the shared runner instead.
            Child.ScriptRun.ScriptRunning += new System.EventHandler(DoInit);

			// This editor language is what SetScriptFiles later copies onto the shared runner when
			// this file is the one being run.
			switch (Index)
			{
				case 0:
					Child.ScriptRun.Language = ScriptLanguage.CSharp;
					break;
				case 1:
					Child.ScriptRun.Language = ScriptLanguage.VB;
					break;
				case 2:
					Child.ScriptRun.Language = ScriptLanguage.JScriptNET;
					break;
				default:
					Child.ScriptRun.Language = ScriptLanguage.None;
					break;
			}
			return Child;
		}

		private Editor NewEmptyFile(string FileName, int Index)
		{
			Editor Child = NewFile(FileName, Index);
			Child.Text = FileName;
			// Show raises Load, so AddPage has already added the tab by the time UpdatePages sets
			// every tab title.
			Child.Show();
			UpdateControls();
			UpdatePages();

			return Child;
		}

		private void OpenFile(string FileName, int Index)
		{
			Editor Child = NewFile(FileName, Index);
			((IImport)(Child.SyntaxEdit.Source)).LoadFile(FileName);
			// FileName is set after loading so that Save writes back to the same path without
			// asking.
			Child.SyntaxEdit.Source.FileName = FileName;
			// The title is the full path. FindEditorByFileName, SetScriptFiles and the breakpoint
			// code all read this text as the file's path.
			Child.Text = FileName;
			// Only editors opened from files get MdiFormClosed, so closing a new empty editor
			// neither resets the runner nor can close the project.
			Child.FormClosed += new System.Windows.Forms.FormClosedEventHandler(MdiFormClosed);
			Child.Show();
			UpdateControls();
			UpdatePages();
		}

		/// <summary>
		/// Resets the shared runner whenever an editor closes. While CloseProject is closing
		/// editors it returns early, because CloseProject already does the rest.
		/// </summary>
		private void MdiFormClosed(object sender, FormClosedEventArgs e)
		{
			// The runner is reset even while CloseProject is closing editors; only the steps after
			// the early return are skipped.
			ScriptRun runner = GetActiveScriptRun();
			if (runner != null)
				runner.Reset();
			if (projectIsClosing) return;
			// The next start re-initialises the debugger, and the explorer stays empty until a
			// later run fills it.
			Debugger.NeedReInitialize = true;
			explorer.ExplorerTree.Nodes.Clear();
			// Closing the tab of the project's main file closes the whole project. The sender is
			// passed so CloseProject does not try to close it a second time.
			if (sender is System.Windows.Forms.Form &&
				((System.Windows.Forms.Form)sender).Text.Equals(mainProjectFile))
				CloseProject((System.Windows.Forms.Form)sender);
			UpdateControls();
		}

		private void OpenFile(string FileName)
		{
			OpenFile(FileName, -1);
		}

		/// <summary>
		/// Only the first file of the project is opened, and it becomes the main file.
		/// SetScriptFiles later uses it as the entry script and adds the others as extra files.
		/// </summary>
		private void OpenProject(string fileName)
		{
			// Cleared first, so a failed or empty load does not leave the previous project's files
			// behind.
			project.FileNames.Clear();
			project.LoadProject(fileName);
			// A project with no files opens nothing and leaves mainProjectFile unchanged.
			if (project.FileNames.Count > 0)
			{
				mainProjectFile = project.FileNames[0];
				OpenFile(project.FileNames[0]);
			}
		}

		private void CloseProject()
		{
			CloseProject(null);
		}

		/// <summary>
		/// projectIsClosing makes MdiFormClosed skip its own cleanup for each editor closed here.
		/// The finally block clears the flag even if a Close throws.
		/// </summary>
		private void CloseProject(System.Windows.Forms.Form closedForm)
		{
			projectIsClosing = true;
			try
			{
				project.FileNames.Clear();
				mainProjectFile = string.Empty;
				explorer.ExplorerTree.Nodes.Clear();

				Debugger.NeedReInitialize = true;
				ScriptRun runner = GetActiveScriptRun();
				if (runner != null)
				{
					// Files holds the extra files added by SetScriptFiles. ScriptFile itself is
					// not cleared here.
					runner.Files.Clear();
				}
				// MdiChildren hands back an array, so closing forms inside the loop does not
				// disturb the iteration.
				foreach (System.Windows.Forms.Form form in MdiChildren)
				{
					// closedForm is already closing and is skipped. With null, every child is
					// closed.
					if (closedForm == null || !closedForm.Equals(form))
					{
						form.Close();
					}
				}
			}
			finally
			{
				projectIsClosing = false;
			}
		}

		/// <summary>
		/// Named from the child count. With two editors open the new one is "Noname3".
		/// </summary>
		private void NewClick(object sender, System.EventArgs e)
		{
			NewEmptyFile("Noname" + (MdiChildren.Length + 1).ToString(), -1);
		}

		private void miOpen_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// The language is picked from the file's extension, because OpenFile passes index
				// -1.
				OpenFile(openFileDialog.FileName);
				// Clearing InitialDirectory after the first use lets later dialogs open in the
				// folder the user last chose.
				openFileDialog.InitialDirectory = string.Empty;
			}
		}

		private SyntaxEdit GetActiveSyntaxEdit()
		{
			// Null when no child is active or the active child is not an Editor; every command
			// handler checks for null before using it.
			if (ActiveMdiChild is Editor)
				return ((Editor)ActiveMdiChild).SyntaxEdit;
			else
				return null;
		}

		/// <summary>
		/// Always the single form-level runner, whichever editor is active. Each Editor's own
		/// ScriptRun is not returned here.
		/// </summary>
		private ScriptRun GetActiveScriptRun()
		{
			return scriptRun;
		}

		/// <summary>
		/// ScriptRunning may be raised off the UI thread, so the explorer refresh is marshalled
		/// with Invoke.
		/// </summary>
		private void DoInit(object sender, System.EventArgs e)
		{
			this.Invoke(new System.Threading.ThreadStart(UpdateCodeExplorer));
		}

		/// <summary>
		/// Raised for script errors such as compile failures. It restores the Start controls that
		/// StartDebug disabled, ends any session and shows the Error List tab (index 5).
		/// </summary>
		private void DoError(object sender, ScriptErrorArgs e)
		{
			this.Invoke(new Action(() =>
			{
				StartDebuggingButton.Enabled = true;
				miStartDebug.Enabled = true;
				tbbStartDebug.Enabled = true;
				// Ends a session that this run may have started, so DebuggingStopped returns the
				// debug controls to idle.
				if (Debugger.IsDebugging)
					Debugger.StopDebugging();
				tcBottom.SelectedIndex = 5;
				// A compile failure arrives as a collection of CompilerError objects, one row per
				// error.
				if (e.Errors != null)
				{
					lvErrorList.BeginUpdate();
					lvErrorList.Items.Clear();
					for (int i = 0; i < e.Errors.Count; ++i)
					{
						System.CodeDom.Compiler.CompilerError error = (System.CodeDom.Compiler.CompilerError)e.Errors[i];
						string file = error.FileName;
						int line = error.Line - 1;
						int column = error.Column;
						error.Line = line;
						string message = error.ErrorText;
						string[] items = new string[] { string.Format("{0}", message), string.Format("{0}", file),
							string.Format("{0}", line), string.Format("{0}", column) };
						ListViewItem item = new ListViewItem(items);
						item.ImageIndex = -1;
						// The CompilerError itself goes into Tag for lvErrorList_DoubleClick.
						item.Tag = error;
						lvErrorList.Items.Add(item);
					}
					lvErrorList.EndUpdate();
				}
				else
					lvErrorList.Items.Add(new ListViewItem(new string[] { e.ErrorMessage, "", "", "" }));
			}));
		}

		/// <summary>
		/// An editor with no file name yet is sent to Save As.
		/// </summary>
		private void miSave_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
			{
				// Writes through the source's IExport to its own path without showing a dialog.
				if (Editor.Source.FileName != string.Empty)
					((IExport)(Editor.Source)).SaveFile(Editor.Source.FileName);
				else
					miSaveAs_Click(sender, e);
			}
		}

		private void miSaveAs_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
			{
				// Defaults to the last filter, then moves to the file's own language when its
				// extension is known.
				saveFileDialog.FilterIndex = LangItems.Length;
				string PrevExt = string.Empty;
				// A null FileName skips the preselection. An empty one still goes through: its
				// extension is "", which matches entry 0, so filter 1 (C#) is preselected.
				if (Editor.Source.FileName != null)
				{
					saveFileDialog.FileName = Editor.Source.FileName;
					PrevExt = ExtractFileExt(Editor.Source.FileName);
					int Index = FindLangByExt(PrevExt);
					if (Index >= 0)
						saveFileDialog.FilterIndex = Index + 1;
				}
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					string FileName = saveFileDialog.FileName;
					// Cleared after the first save so later dialogs open where the user last
					// saved, as miOpen_Click does for opening.
					saveFileDialog.InitialDirectory = string.Empty;
					((IExport)(Editor.Source)).SaveFile(FileName);
					Editor.Source.FileName = FileName;
					// The window title and the tab are renamed to the new full path, keeping the
					// rule that the tab text is the file path.
					ActiveMdiChild.Text = FileName;
					// SelectedTab is the active editor's tab, because MdiChildActivate keeps the
					// selection in step.
					UpdatePage(tbcEditorNames.SelectedTab, FileName);
					string FExt = ExtractFileExt(Editor.Source.FileName);
					// The lexer changes only if the extension changed, ignoring case. An unknown
					// extension gives -1, and UpdateLexer then keeps the current lexer.
					if (string.Compare(FExt, PrevExt, true) != 0)
					{
						int Index = FindLangByExt(FExt);
						UpdateLexer(Index, Editor);
					}
				}
			}
		}

		private void SelectionChanged(object sender, System.EventArgs e)
		{
			// Caret, selection and text changes all refresh the menus, toolbar and status bar, so
			// enabled states follow the active editor.
			UpdateControls();
		}

		private void SourceStateChanged(object sender, NotifyEventArgs e)
		{
			UpdateControls();
		}

		private void OpenExplorer()
		{
			// The caption names the action of the next click: after the explorer is hidden it
			// reads "Open Code Explorer".
			if (grExplorer.Visible)
				miCodeExplorer.Text = string.Format(sOpenExplorer, "Open");
			else
				miCodeExplorer.Text = string.Format(sOpenExplorer, "Close");
			grExplorer.Visible = !grExplorer.Visible;
		}

		private void miCascade_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.Cascade);
		}

		private void miArrangeIcons_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.ArrangeIcons);
		}

		private void miTileHorz_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.TileHorizontal);
		}

		private void miTileVert_Click(object sender, System.EventArgs e)
		{
			LayoutMdi(MdiLayout.TileVertical);
		}

		private void miUndo_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			// CanUndo is checked first, so a click with nothing to undo does nothing.
			if (Editor != null && ((IUndo)(Editor.Source)).CanUndo())
				((IUndo)(Editor.Source)).Undo();
		}

		private void miRedo_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && ((IUndo)(Editor.Source)).CanRedo())
				((IUndo)(Editor.Source)).Redo();
		}

		private void frmMain_MdiChildActivate(object sender, System.EventArgs e)
		{
			UpdateControls();
			// Keeps the tab strip on the active editor's tab. Changing SelectedIndex raises
			// tbcEditorNames_SelectedIndexChanged, which activates that same child.
			tbcEditorNames.SelectedIndex = GetActiveMdiChildIndex();
		}

		/// <summary>
		/// One tab per editor, added when the editor loads, so tab order follows MdiChildren order.
		/// GetActiveMdiChildIndex and UpdatePages depend on this.
		/// </summary>
		private void AddPage(object sender, System.EventArgs e)
		{
			tbcEditorNames.Visible = true;
			// The Run button becomes usable as soon as any editor exists.
			tbbScriptRun.Enabled = true;
			TabPage NewPage = new TabPage();
			// While loading there may be no active child yet, so the newest child's title is used.
			UpdatePage(NewPage, (ActiveMdiChild != null) ? ActiveMdiChild.Text : MdiChildren[MdiChildren.Length - 1].Text);
			tbcEditorNames.TabPages.Add(NewPage);
			tbcEditorNames.SelectedIndex = GetActiveMdiChildIndex();
		}

		private void RemovePage(object sender, System.EventArgs e)
		{
			// Tabs and the Run button stay only while more than one child is counted.
			tbcEditorNames.Visible = (MdiChildren.Length > 1);
			tbbScriptRun.Enabled = (MdiChildren.Length > 1);
			// Removes the selected tab; the closing editor is expected to be the active one, whose
			// tab MdiChildActivate keeps selected.
			tbcEditorNames.TabPages.Remove(tbcEditorNames.TabPages[tbcEditorNames.SelectedIndex]);
			tbcEditorNames.SelectedIndex = GetActiveMdiChildIndex();
		}

		private void UpdatePage(TabPage page, string FileName)
		{
			// The tab shows the bare name, for example "Program.cs", and its tooltip the full
			// path.
			page.Text = ExtractFileName(FileName);
			page.ToolTipText = FileName;
		}

		private void UpdateCodeExplorer()
		{
			// Always reflects the shared runner, whichever editor is active.
			explorer.UpdateExplorer(GetActiveScriptRun());
		}

		private void UpdatePages()
		{
			// Tab i takes child i's title. This relies on the tabs and MdiChildren having the same
			// order and count.
			for (int i = 0; i < MdiChildren.Length; i++)
				UpdatePage(tbcEditorNames.TabPages[i], MdiChildren[i].Text);
		}

		/// <summary>
		/// With no active child, the index of the last child. If the active child is not found, -1.
		/// </summary>
		private int GetActiveMdiChildIndex()
		{
			if (ActiveMdiChild == null)
				return MdiChildren.Length - 1;

			for (int i = 0; i < MdiChildren.Length; i++)
				if (MdiChildren[i] == ActiveMdiChild)
					return i;

			return -1;
		}

		private void UpdateMenu()
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			// State means an editor is active and has a selection object; every editor-bound
			// command is enabled only then.
			bool State = Editor != null && Editor.Selection != null;

			miSave.Enabled = State;
			miSaveAs.Enabled = State;
			miFind.Enabled = State;
			cmiFind.Enabled = State;
			miReplace.Enabled = State;
			cmiReplace.Enabled = State;
			miGoto.Enabled = State;
			cmiGoto.Enabled = State;
			miSplit.Enabled = State;
			cmiSplit.Enabled = State;
			miArrangeIcons.Enabled = State;
			miCascade.Enabled = State;
			miTileHorz.Enabled = State;
			miTileVert.Enabled = State;
			miSelectAll.Enabled = State;
			// && short-circuits, so Selection and Source are only read when an editor exists.
			miCut.Enabled = State && Editor.Selection.CanCut();
			cmiCut.Enabled = State && Editor.Selection.CanCut();
			miCopy.Enabled = State && Editor.Selection.CanCopy();
			cmiCopy.Enabled = State && Editor.Selection.CanCopy();
			miPaste.Enabled = State && Editor.Selection.CanPaste();
			cmiPaste.Enabled = State && Editor.Selection.CanPaste();
			miUndo.Enabled = State && ((IUndo)(Editor.Source)).CanUndo();
			miRedo.Enabled = State && ((IUndo)(Editor.Source)).CanRedo();

			// Start, step and evaluate depend only on State; Stop and Break also need a live
			// session. Reading Debugger here creates it on first use.
			miStartDebug.Enabled = State;
			miStartWithoutDebug.Enabled = State;
			miStopDebug.Enabled = State && Debugger.IsDebugging;
			miDebugBreak.Enabled = State && Debugger.IsDebugging;
			miStepInto.Enabled = State;
			miStepOver.Enabled = State;
			miEvaluate.Enabled = State;

			UpdateSplit();
		}

		/// <summary>
		/// Keeps the Split caption matching the active editor's panel when switching editors, since
		/// DoSplit decides by that caption.
		/// </summary>
		private void UpdateSplit()
		{
			if (ActiveMdiChild != null)
			{
				// The active child is cast to Editor without a check; every child this form opens
				// is an Editor.
				System.Windows.Forms.Panel Panel = ((Editor)ActiveMdiChild).pnSplitEdit;
				miSplit.Text = (Panel.Visible) ? sRemoveSplit : sSplit;
				cmiSplit.Text = (Panel.Visible) ? sRemoveSplit : sSplit;
			}
		}

		private void miFind_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			// miReplace_Click makes the same call with the last argument true.
			if (Editor != null)
				Editor.SearchDialog.Execute(Editor, false, false);
		}

		private void miReplace_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
				Editor.SearchDialog.Execute(Editor, false, true);
		}

		private void miGoto_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
			{
				// Line starts at the caret's line; the dialog can change it through ref, and the
				// caret moves only on OK.
				int Line = Editor.Position.Y;
				if (Editor.GotoLineDialog.Execute(Editor, Editor.Lines.Count, ref Line) == DialogResult.OK)
					Editor.MoveToLine(Line);
			}
		}

		private void miCut_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && Editor.Selection.CanCut())
				Editor.Selection.Cut();
		}

		private void miCopy_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && Editor.Selection.CanCopy())
			{
				Editor.Selection.Copy();
			}
		}

		private void miPaste_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && Editor.Selection.CanPaste())
				Editor.Selection.Paste();
		}

		private void miSelectAll_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
				Editor.Selection.SelectAll();
		}

		private void miExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void miFont_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && fontDialog.ShowDialog() == DialogResult.OK)
				Editor.Font = fontDialog.Font;
		}

		private void tlbStandard_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// PerformClick runs the menu item's Click handlers, so a toolbar button and its menu
			// item share one code path.
			if (e.Button.Tag is System.Windows.Forms.ToolStripMenuItem)
			{
				// menu items
				ToolStripMenuItem MenuItem = (ToolStripMenuItem)e.Button.Tag;
				MenuItem.PerformClick();
			}
			else
			{
				// other items
				if (e.Button == tbbNew)
					NewEmptyFile("Noname" + (MdiChildren.Length + 1).ToString(), -1);
			}
		}

		/// <summary>
		/// A toolbar button runs the menu item stored in its Tag. tbbNew has no Tag and is handled
		/// directly in tlbStandard_ButtonClick.
		/// </summary>
		private void UpdateToolBar()
		{
			tbbOpen.Tag = miOpen;
			tbbSave.Tag = miSave;
			tbbCut.Tag = miCut;
			tbbCopy.Tag = miCopy;
			tbbPaste.Tag = miPaste;
			tbbUndo.Tag = miUndo;
			tbbRedo.Tag = miRedo;
			tbbFind.Tag = miFind;
			tbbReplace.Tag = miReplace;
			tbbGoto.Tag = miGoto;
			tbbPrintPreview.Tag = miPrintPreview;
			tbbPrint.Tag = miPrint;
			tbbScriptRun.Tag = miScriptRun;
			tbbStartDebug.Tag = miStartDebug;
			tbbStopDebug.Tag = miStopDebug;
			tbbBreak.Tag = miDebugBreak;
			tbbStepInto.Tag = miStepInto;
			tbbStepOver.Tag = miStepOver;
		}

		private void UpdateControls()
		{
			UpdateMenu();
			UpdateToolBarButtons();
			UpdateStatusBar();
		}

		private void UpdateToolBarButtons()
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			// tbbStopDebug and tbbBreak also need a live session, like their menu items.
			bool State = Editor != null && Editor.Selection != null && Editor.Source != null;
			tbbSave.Enabled = State;
			tbbCut.Enabled = State && Editor.Selection.CanCut();
			tbbCopy.Enabled = State && Editor.Selection.CanCopy();
			tbbPaste.Enabled = State && Editor.Selection.CanPaste();
			tbbUndo.Enabled = State && ((IUndo)(Editor.Source)).CanUndo();
			tbbRedo.Enabled = State && ((IUndo)(Editor.Source)).CanRedo();
			tbbFind.Enabled = State;
			tbbReplace.Enabled = State;
			tbbGoto.Enabled = State;
			tbbStartDebug.Enabled = State;
			tbbStopDebug.Enabled = State && Debugger.IsDebugging;
			tbbBreak.Enabled = State && Debugger.IsDebugging;
			tbbStepInto.Enabled = State;
			tbbStepOver.Enabled = State;
		}

		private int DefaultFontIndex
		{
			get
			{
				// The comparison is case-sensitive against the installed family names; the result
				// is -1 if the font is not installed.
				System.Drawing.FontFamily[] List = System.Drawing.FontFamily.Families;
				for (int I = 0; I < List.Length; I++)
					if (string.Compare(sDefaultFontName, List[I].Name) == 0)
						return I;
				return -1;
			}
		}

		/// <summary>
		/// The index is range-checked because the tab count and MdiChildren can differ while
		/// editors are being added or closed.
		/// </summary>
		private void tbcEditorNames_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (tbcEditorNames.SelectedIndex > -1 && tbcEditorNames.SelectedIndex < MdiChildren.Length)
				MdiChildren[tbcEditorNames.SelectedIndex].Activate();
			// Every tab switch also refreshes the explorer tree and the breakpoints list.
			UpdateCodeExplorer();
			UpdateWindows();
		}

		private void miSplit_Click(object sender, System.EventArgs e)
		{
            DoSplit();
		}

        private void DoSplit()
        {
			if (ActiveMdiChild == null) return;
			// The editor's client height is read before the panel is shown; the split pane takes
			// half of it.
			int Height = ActiveMdiChild.ClientSize.Height;
			System.Windows.Forms.Panel SplitPanel = ((Editor)ActiveMdiChild).pnSplitEdit;
			System.Windows.Forms.Splitter Splitter = ((Editor)ActiveMdiChild).splitter1;

			// The split state is read from the menu text, which UpdateSplit keeps in step with the
			// panel. The split view shares the main view's Source, so both show one document. It
			// is detached with null when the split is removed.
			if (string.Compare(sSplit, miSplit.Text) == 0)
			{
				miSplit.Text = sRemoveSplit;
				cmiSplit.Text = sRemoveSplit;
				// For example, a 600-pixel client area gives a 300-pixel split pane.
				SplitPanel.Height = Height / 2;
				SplitPanel.Visible = true;
				Splitter.Visible = true;
				((Editor)ActiveMdiChild).SyntaxEditSplit.Source = ((Editor)ActiveMdiChild).SyntaxEdit.Source;
			}
			else
			{
				miSplit.Text = sSplit;
				cmiSplit.Text = sSplit;
				SplitPanel.Visible = false;
				Splitter.Visible = false;
				((Editor)ActiveMdiChild).SyntaxEditSplit.Source = null;
			}
		}

		private void UpdateEdits()
		{
			for (int i = 0; i < MdiChildren.Length; i++)
				UpdateEdit((Editor)MdiChildren[i]);
		}

		private void UpdateEdit(Editor AEditor)
		{
		}

		private void miPrintPreview_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
				Editor.Printing.ExecutePrintPreviewDialog();
		}

		private void miPrint_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
				Editor.Printing.Print();
		}

		private void miPageSetup_Click(object sender, System.EventArgs e)
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null)
				Editor.Printing.ExecutePageSetupDialog();
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			if (companyInfo == null)
				companyInfo = new CompanyInfo();
			companyInfo.ShowDialog();
		}

		private void miCodeExplorer_Click(object sender, System.EventArgs e)
		{
			OpenExplorer();
		}

		public void UpdateStatusBar()
		{
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && Editor.Source != null)
			{
				// Shows the source position as the editor stores it.
				sbpPosition.Text = string.Format("Line: {0}, Char: {1}", Editor.Source.Position.Y, Editor.Source.Position.X);
				// ReadOnly takes precedence over Modified; a clean, writable source clears the
				// panel.
				if (Editor.Source.ReadOnly)
					sbpModified.Text = "ReadOnly";
				else
					if (Editor.Source.Modified)
					sbpModified.Text = "Modified";
				else
					sbpModified.Text = string.Empty;
				if (Editor.Source.Overwrite)
					sbpOverwrite.Text = "Overwrite";
				else
					sbpOverwrite.Text = string.Empty;
			}
		}

		private void frmMain_Closed(object sender, System.EventArgs e)
		{
			System.IO.DirectoryInfo Info = new System.IO.DirectoryInfo(Dir);
		}

		/// <summary>
		/// With a project open, file 0 is the script and files 1 to n are added after clearing.
		/// Without a project, the active tab's text is used only if it names an existing file, so
		/// an unsaved "NonameN" editor leaves ScriptFile as it was. Callers must make sure an
		/// Editor is active.
		/// </summary>
		private void SetScriptFiles(ScriptRun script)
		{
			if (project.FileNames.Count > 0)
			{
				script.ScriptFile = project.FileNames[0];
				// Files is cleared after ScriptFile is set and then refilled from the project, so
				// extra files from an earlier run do not remain.
				script.Files.Clear();
				for (int i = 1; i < project.FileNames.Count; i++)
					script.AddFile(project.FileNames[i]);
			}
			else 
			{
				script.Files.Clear();
				// The cast assumes the active child is an Editor. A text that is not an absolute
				// path is resolved against the working folder.
				if(new System.IO.FileInfo(((Editor)ActiveMdiChild).Text).Exists)
					script.ScriptFile = ((Editor)ActiveMdiChild).Text;
			}
			// The run takes the language of the file it runs, as that file's editor has it.
			foreach (System.Windows.Forms.Form form in MdiChildren)
				if (form.Text == script.ScriptFile)
					script.Language = ((Editor)form).ScriptRun.Language;
		}

		/// <summary>
		/// Returns every line of the file. On any I/O error it shows the message and returns an
		/// empty list rather than throwing.
		/// </summary>
		private IList<string> LoadFile(string fileName)
		{
			IList<string> strings = new List<string>();
			try
			{
				// FileShare.ReadWrite lets the file be read while another handle has it open for
				// writing.
				System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open,
					System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				try
				{
					// StreamReader detects a byte order mark and otherwise reads UTF-8.
					System.IO.TextReader reader = new System.IO.StreamReader(stream);
					try
					{
						strings = LoadStream(reader);
					}
					finally
					{
						// Closing the reader also closes the stream beneath it; the outer Close
						// then has nothing left to do.
						reader.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (System.Exception ex)
			{
				// A failure after some lines were read still returns an empty list, because
				// strings is assigned only when LoadStream returns.
				if (ex.Message != string.Empty)
					MessageBox.Show(ex.Message);
			}
			return strings;
		}

		private IList<string> LoadStream(System.IO.TextReader reader)
		{
			IList<string> strings = new List<string>();
			string Str = string.Empty;
			// ReadLine strips line endings and returns null at the end, so an empty file gives an
			// empty list.
			while ((Str = reader.ReadLine()) != null)
				strings.Add(Str);
			return strings;
		}

		/// <summary>
		/// A line-by-line text scan, not a parse. It stops at the first line where "Main" is
		/// followed on the same line by "string" or "String" and by "[]" or "()". For example,
		/// "static void Main(string[] args)" returns true and "static void Main()" returns false.
		/// An unreadable file gives false.
		/// </summary>
		private bool MainHasArgs(string fileName)
		{
			IList<string> strings = LoadFile(fileName);
			for (int i = 0; i < strings.Count; i++)
			{
				string str = strings[i];
				if (str.Contains("Main"))
				{
					// Only the text after the first "Main" on the line is tested, so "static void
					// Main(string[] args)" leaves "(string[] args)".
					int index = str.IndexOf("Main") + "Main".Length;
					str = str.Substring(index, str.Length - index);
					if (str.Contains("string") || str.Contains("String"))
					{
						if (str.Contains("[]") || str.Contains("()"))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Asks once per modified editor and saves to the path in its tab text. A save marks the
		/// debugger for re-initialisation and resets the runner, so the next run or start sees the
		/// new text.
		/// </summary>
		private void CheckFilesModified()
		{
			foreach (System.Windows.Forms.Form form in MdiChildren)
			{
				if (form is Editor)
				{
					SyntaxEdit syntaxEdit = ((Editor)form).SyntaxEdit;
					if (syntaxEdit.Source.Modified)
					{
						if (MessageBox.Show(string.Format("Save changes in the form {0}?", form.Text), "", MessageBoxButtons.YesNo) ==
							DialogResult.Yes)
						{
							// Saves to form.Text, the tab's path, not to Source.FileName.
							syntaxEdit.SaveFile(form.Text);
							this.Debugger.NeedReInitialize = true;
							GetActiveScriptRun().Reset();
						}
					}
				}
			}
		}

		/// <summary>
		/// Errors from the previous run are cleared first. With debug set and at least one
		/// breakpoint, the run goes through the debugger so the breakpoints can stop it. Otherwise
		/// the script runs plainly, with the startup path as its only argument when Main takes one.
		/// </summary>
		private void RunScript(bool debug)
		{
			lvErrorList.Items.Clear();
				ScriptRun Runner = GetActiveScriptRun();
				SyntaxEdit Editor = GetActiveSyntaxEdit();
				if (Editor != null && Runner != null)
				{
					// Read on every run, so toggling Separate Process takes effect at the next
					// start.
					Runner.RunInSeparateProcess = miSeparateProcess.Checked;
					// The debug path passes breakOnStart false, so the script runs until it
					// reaches a breakpoint.
					if (debug && Debugger.Breakpoints.Breakpoints.Length > 0)
					{
						StartDebug(false);
					}
					else
					{
						// The entry script is set before saving, so MainHasArgs reads the saved
						// text of the same file.
						SetScriptFiles(Runner);
						// Modified editors are saved before MainHasArgs reads the script from
						// disk.
						CheckFilesModified();
						// The script's console lines go to Output; a separate process keeps its own
						// console.
						Console.SetOut(new ControlStreamWriter(lbOutput));
						// Main(string[] args) receives a single argument, the IDE's startup
						// folder, which the test Program prints on its "Started in" line.
						if (MainHasArgs(Runner.ScriptFile))
						{
							string[] startupParam = { Application.StartupPath };
							Runner.Run(startupParam);
						}
						else
							Runner.Run();
						// After the run, the explorer shows whatever modules and types the
						// runner's host now lists.
						UpdateCodeExplorer();
					}
				}
		}

		private void miScriptRun_Click(object sender, System.EventArgs e)
		{
			RunScript(true);
		}
		
		/// <summary>
		/// Created on first use, and its events are wired exactly once. It is bound to the
		/// form-wide scriptRun, so every editor debugs through the same runner. OnClosed touches
		/// this property too, so a debugger is created there if it was never used.
		/// </summary>
		private VelneNo.Scripter.Debugger.ScriptDebugger Debugger
		{
			get
			{
				if (_debugger == null)
				{
					_debugger = new ScriptDebugger();
					// Bound to the shared runner once. It is not rebound later, so every session
					// debugs scriptRun.
					_debugger.Script = GetActiveScriptRun();
					// Most handlers below marshal to the form's thread with Invoke. The watch and
					// local bookkeeping in the completion handler and VariablesRetrievalComplete
					// run on the raising thread.
					_debugger.DebuggingStarted += new EventHandler<DebuggingStartedEventArgs>(Debugger_DebuggingStarted);
					_debugger.DebuggingStopped += new EventHandler<DebuggingStoppedEventArgs>(Debugger_DebuggingStopped);
					_debugger.ExecutionResumed += new EventHandler<ExecutionResumedEventArgs>(Debugger_ExecutionResumed);
					_debugger.ExecutionStopped += new EventHandler<ExecutionStoppedEventArgs>(Debugger_ExecutionStopped);
					_debugger.ExpressionEvaluationComplete += new EventHandler<ExpressionEvaluationCompleteEventArgs>(Debugger_ExpressionEvaluationComplete);
					_debugger.StackFramesRetrievalComplete += new EventHandler<StackFramesRetrievalCompleteEventArgs>(Debugger_StackFramesRetrievalComplete);
					_debugger.StackFrameSwitched += new EventHandler<StackFrameSwitchedEventArgs>(Debugger_StackFrameSwitched);
					_debugger.LogMessageReceived += new EventHandler<LogMessageReceivedEventArgs>(Debugger_LogMessageReceived);
					_debugger.VariablesRetrievalComplete += new EventHandler<VariablesRetrievalCompleteEventArgs>(Debugger_VariablesRetrievalComplete);
				}
				return _debugger;
			}
		}

		private void miRunner_Select(object sender, System.EventArgs e)
		{
			// Run Script is enabled whenever any child exists at the moment the Runner menu is
			// clicked.
			miScriptRun.Enabled = (MdiChildren.Length > 0);
		}

		#region debug

        /// <summary>
        /// Line style 0 (first added) marks the current statement and stack frame lines, and style
        /// 1 marks breakpoint lines. The ToggleLineStyle and SetLineStyle calls elsewhere depend on
        /// this order of adding.
        /// </summary>
        private void InitializeEditor(SyntaxEdit edit)
        {
            edit.Gutter.Images.Images[10] = DebugDemo.Properties.Resources.Breakpoint;
            // Gutter clicks must be allowed for Edit_GutterClick to toggle breakpoints.
            edit.Gutter.Options |= GutterOptions.AllowClick;
            edit.GutterClick += new EventHandler(Edit_GutterClick);
            // Hover requests arrive here as code completion of type QuickInfo, and
            // Edit_CodeCompletion turns them into debugger evaluations.
            edit.NeedCodeCompletion += new CodeCompletionEvent(Edit_CodeCompletion);
            edit.LineStyles.Add(new EditLineStyle(edit)
            {
                BackColor = Color.Black,
                ForeColor = Color.FromArgb(255, 241, 129)
            });
            edit.LineStyles.Add(new EditLineStyle(edit)
            {
                BackColor = Color.Black,
                ForeColor = Color.FromArgb(171, 97, 107)
            });
        }

		/// <summary>
		/// Start while already debugging behaves as Continue. The Start button stays disabled until
		/// DebuggingStopped or DoError enables it again.
		/// </summary>
		private void StartDebug(bool breakOnStart)
		{
			if (Debugger.IsDebugging)
			{
                DebugContinue();
				return;
			}

			// Modified editors are offered for saving first, so the session starts from the saved
			// files.
			CheckFilesModified();
            StartDebuggingButton.Enabled = false;
			ScriptRun Runner = GetActiveScriptRun();
			SyntaxEdit Editor = GetActiveSyntaxEdit();
			if (Editor != null && Runner != null)
			{
                Runner.RunInSeparateProcess = miSeparateProcess.Checked;
                // Sets the entry script and extra files on the shared runner the debugger is bound
                // to.
                SetScriptFiles(Runner);
                lvErrorList.Items.Clear();
				// Forces re-initialisation on every start so changed files and settings are picked
				// up.
				Debugger.NeedReInitialize = true;
				// The same argument rule as RunScript applies: one argument, the startup folder,
				// when Main takes one.
				if (MainHasArgs(Runner.ScriptFile))
				{
					string[] startupParam = { Application.StartupPath };
					Debugger.StartDebugging(new VelneNo.Scripter.Debugger.StartDebuggingOptions()
					{
						BreakOnStart = breakOnStart,
						Arguments = startupParam
					});
				}
				else
				{
					Debugger.StartDebugging(new VelneNo.Scripter.Debugger.StartDebuggingOptions()
					{
						BreakOnStart = breakOnStart
					});
				}
				// The explorer is refreshed from the runner once the start request has been made.
				UpdateCodeExplorer();
			}
		}

		/// <summary>
		/// Controls are disabled before the call so a second click cannot repeat it.
		/// DebuggingStopped sets the final state.
		/// </summary>
		private void StopDebug()
		{
			StopDebuggingButton.Enabled = false;
			miStopDebug.Enabled = false;
			tbbStopDebug.Enabled = false;

			Debugger.StopDebugging();
		}

		private void DebugBreak()
		{
			// The Break controls go off at once; ExecutionStopped then sets the paused state.
			BreakButton.Enabled = false;
			miDebugBreak.Enabled = false;
			tbbBreak.Enabled = false;

			Debugger.Break();
		}

		private void DebugContinue()
		{
			// Only the toolstrip Continue button is disabled here; ExecutionResumed sets the rest.
			ContinueButton.Enabled = false;

			Debugger.Continue();
		}

		void StepInto()
		{
			// Stepping with no session starts one that breaks on entry, so the first step lands at
			// the start of the script.
			if (!Debugger.IsDebugging)
			{
				StartDebug(true);
				return;
			}

			// These controls stay off until ExecutionStopped enables them again after the step
			// lands.
			StepIntoButton.Enabled = false;
			miStepInto.Enabled = false;
			tbbStepInto.Enabled = false;

			Debugger.StepInto();
		}

		/// <summary>
		/// Same as StepInto: with no session it starts one that breaks at the start.
		/// </summary>
		void StepOver()
		{
			if (!Debugger.IsDebugging)
			{
				StartDebug(true);
				return;
			}

			StepOverButton.Enabled = false;
			miStepOver.Enabled = false;
			tbbStepOver.Enabled = false;

			Debugger.StepOver();
		}

		void EvaluateExpression()
		{
			// A new dialog each time; it subscribes to the shared debugger when it loads and
			// unsubscribes when it closes.
			EvaluateExpressionForm EvaluateExpressionForm = new EvaluateExpressionForm();
			EvaluateExpressionForm.Debugger = Debugger;
			EvaluateExpressionForm.ShowDialog();
		}

		void GetStackFrames()
		{
			// The request is asynchronous; the frames arrive in
			// Debugger_StackFramesRetrievalComplete.
			if (Debugger.IsDebugging)
				Debugger.GetStackFrames();
		}

		/// <summary>
		/// The list is cleared even when an error is reported, so stale frames are not shown. Only
		/// script frames are listed, and frames whose name contains "Internal" are left out.
		/// </summary>
		void Debugger_StackFramesRetrievalComplete(object sender, StackFramesRetrievalCompleteEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				lvCallStack.Items.Clear();
				if (e.ErrorMessage != null)
				{
					MessageBox.Show(e.ErrorMessage);
					return;
				}
				lvCallStack.BeginUpdate();
				lvCallStack.Items.Clear();
				IList<StackFrame> scriptFrames = new List<StackFrame>();
				for (int i = 0; i < e.Frames.Count(); i++)
				{
					if (e.Frames[i].IsScript)
						scriptFrames.Add(e.Frames[i]);
				}
				for (int i = 0; i < scriptFrames.Count; i++)
				{
					if (!scriptFrames[i].Name.Contains("Internal"))
					{
						string[] items = new string[] { string.Format("Name: {0}", scriptFrames[i].Name),
							string.Format("Line: {0}", scriptFrames[i].Line),
							string.Format("Index: {0}", scriptFrames[i].Index) };
						ListViewItem item = new ListViewItem(items);
						item.ImageIndex = -1;
						// The StackFrame goes into Tag, and double-clicking the row switches to it
						// through lvCallStack_DoubleClick.
						item.Tag = scriptFrames[i];
						lvCallStack.Items.Add(item);
					}
				}

				lvCallStack.EndUpdate();
			}));
		}

		void UpdateWindows()
		{
            UpdateBreakpoints();
		}

        void UpdateBreakpoints()
        {
            lvBreakpoints.BeginUpdate();
            try
            {
                lvBreakpoints.Items.Clear();
                VelneNo.Scripter.Debugger.Breakpoint[] breakpoints = Debugger.Breakpoints.Breakpoints;
				for (int i = 0; i < breakpoints.Length; i++)
                {
                    // Only the line is shown; the file is in the Breakpoint kept in Tag.
                    string[] items = new string[] { string.Format("line {0}", breakpoints[i].Line.ToString()) };
                    ListViewItem item = new ListViewItem(items);
                    item.ImageIndex = -1;
                    item.Tag = breakpoints[i];
                    lvBreakpoints.Items.Add(item);
                }
            }
            finally
            {
                lvBreakpoints.EndUpdate();
            }
		}

        /// <summary>
        /// Index of the watch that the next completion result belongs to; EvaluateWatchExpressions
        /// resets it to 0.
        /// </summary>
        int curWatch = 0;
        /// <summary>
        /// Results received since the last round of requests. When it reaches watches.Count, the
        /// watch tree is redrawn.
        /// </summary>
        int watchProcessed = 0;

        /// <summary>
        /// The same count for locals, compared against locals.Count.
        /// </summary>
        int localProcessed = 0;

		/// <summary>
		/// Requests one evaluation per watch. The answers arrive later through
		/// Debugger_ExpressionEvaluationComplete, so nothing is drawn here.
		/// </summary>
		void EvaluateWatchExpressions()
		{
			if (Debugger.IsDebugging)
			{
                // The counters must be reset before any request goes out. The completion handler
                // indexes watches by curWatch, and a leftover value would pair results with the
                // wrong watch.
                curWatch = 0;
                watchProcessed = 0;
				for (int i = 0; i < watches.Count; i++)
				{
                    // An exception from one expression is dropped so the remaining watches are
                    // still requested.
                    try
                    {
						// The second argument is true for the watch, local, expand and
						// evaluate-form requests and false only for the hover lookup.
						Debugger.EvaluateExpression(watches[i].Name, true);
                    }
                    catch 
                    {
                    }
				}
			}
		}

        /// <summary>
        /// Same pattern as the watches, but results are paired back by variable name, so only the
        /// processed count is reset.
        /// </summary>
        void EvaluateLocalExpressions()
        {
            // The count restarts for each new set of names; each local's result is found by name,
            // not by order.
            localProcessed = 0;
            for (int i = 0; i < locals.Count; i++)
            {
                try
                {
					Debugger.EvaluateExpression(locals[i].Name, true);
                }
                catch
                {
                }
            }
        }

        void GetLocalVars()
        {
            if (Debugger.IsDebugging)
            {
				// Asynchronous; the names arrive in Debugger_VariablesRetrievalComplete, which
				// then asks for each value.
				Debugger.GetVariablesInScope();
            }
        }

        /// <summary>
        /// Backing field of the Debugger property. Use the property so the event handlers get
        /// wired.
        /// </summary>
        private VelneNo.Scripter.Debugger.ScriptDebugger _debugger;

        TreeNode GetNodeFromResult(VelneNo.Scripter.Debugger.ExpressionEvaluationResult result)
        {
			TreeNode node = new TreeNode();
			// Only a successful result is stored in Tag. An error row has no Tag, which
			// GetSelectedWatch reads as "no name".
			if (result.ErrorMessage != null)
			{
				// An error row reads, for example, "int x = <ERROR>".
				node.Text = result.Type + " " + result.Name + " = <ERROR>";
			}
			else
			{
				node.Text = result.Type + " " + result.Name + " = " + result.Value;
				node.Tag = result;
			}
            return node;
        }

        /// <summary>
        /// Watch-tree node waiting for its members. tvWatches_BeforeExpand sets it, and the next
        /// evaluation result consumes and clears it.
        /// </summary>
        TreeNode _evaluationParentNode;

        /// <summary>
        /// With no parentNode a new root node is added to the tree. With one, the children are
        /// added under that existing node instead.
        /// </summary>
        void UpdateWatch(TreeView treeView, TreeNode parentNode, WatchInfo watch)
        {
            TreeNode node = null;
            if (parentNode == null)
            {
                // A failed root shows as an error row. A watch with neither an error nor a value,
                // not yet evaluated, adds no row.
                if (watch.ErrorMessage != null)
                {
                    node = new TreeNode("Error: " + watch.ErrorMessage);
                }
                else if (watch.Value != null)
                {
				    node = GetNodeFromResult(watch.Value);
                }
                if (node != null && treeView != null && treeView.Nodes != null)
    			    treeView.Nodes.Add(node);
            }
            else
            {
                // When a node is expanded, its members go under it; the caller has already removed
                // the placeholder.
                node = parentNode;
            }

			if (watch.Children != null && node != null)
			{
				foreach (VelneNo.Scripter.Debugger.ExpressionEvaluationResult result in watch.Children)
				{
					TreeNode resultNode = GetNodeFromResult(result);
					if (resultNode != null)
					{
						node.Nodes.Add(resultNode);
					}
					// A placeholder child tagged "dummy" gives expandable values an expand marker
					// before their members are fetched.
					if (result.CanExpand)
						resultNode.Nodes.Add(new TreeNode() { Tag = "dummy" });
				}
			}
			if (node != null)
			{
				// Root and expanded nodes are opened so their children show at once.
				node.Expand();
			}
        }

        /// <summary>
        /// A node still holding the "dummy" placeholder asks for its members: its name chain joined
        /// with "." is evaluated, and Debugger_ExpressionEvaluationComplete fills the node.
        /// </summary>
        private void tvWatches_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count == 1 && "dummy".Equals(e.Node.Nodes[0].Tag))
            {
                // Builds the dotted path up to the root, so a node "Name" under "calculator" is
                // evaluated as "calculator.Name".
                string name = ((VelneNo.Scripter.Debugger.ExpressionEvaluationResult)e.Node.Tag).Name;
                for (TreeNode node = e.Node.Parent; node != null; node = node.Parent)
                    name = ((VelneNo.Scripter.Debugger.ExpressionEvaluationResult)node.Tag).Name + "." + name;
                // The tree that raised the event decides which pending slot is set, so the member
                // list returns to the same tree.
                if (sender == tvWatches)
                    _evaluationParentNode = e.Node;
                else
                    _localEvaluationParentNode = e.Node;
                Debugger.EvaluateExpression(name, true);
            }
        }

        void UpdateWatches()
        {
            // Invoke blocks the caller until the tree has been rebuilt on the form's thread.
            this.Invoke(new Action(() =>
            {
                tvWatches.BeginUpdate();
                try
                {
                    tvWatches.Nodes.Clear();
                    // Null makes UpdateWatch add each watch as a new root, and it also drops any
                    // expansion still pending in this tree.
                    _evaluationParentNode = null;
                    for (int i = 0; i < watches.Count; i++)
                        UpdateWatch(tvWatches, _evaluationParentNode, watches[i]);
                }
                finally
                {
                    tvWatches.EndUpdate();
                }
            }));
        }

        /// <summary>
        /// The locals tree's counterpart of _evaluationParentNode.
        /// </summary>
        TreeNode _localEvaluationParentNode;

        void UpdateLocalVars(bool onlyClear)
        {
            this.Invoke(new Action(() =>
            {
                tvLocals.BeginUpdate();
                try
                {
                    tvLocals.Nodes.Clear();
                    // With onlyClear the tree is left empty; every call in this form passes false.
                    if (!onlyClear)
                    {
                        _localEvaluationParentNode = null;
                        for (int i = 0; i < locals.Count; i++)
                            UpdateWatch(tvLocals, _localEvaluationParentNode, locals[i]);
                    }
                }
                finally
                {
                    tvLocals.EndUpdate();
                }
            }));
        }

        private void StartDebuggingButton_Click(object sender, EventArgs e)
		{
			StartDebug(false);
		}

        /// <summary>
        /// Converts the mouse position from screen to client to text coordinates. An active editor
        /// is required. GetWord gives an inclusive end, so start 4 and end 9 take 6 characters.
        /// </summary>
        string GetTextAtCursor(out Point pt)
        {
            SyntaxEdit Editor = GetActiveSyntaxEdit();
            // Cursor.Position is in screen pixels. PointToClient and then ScreenToText give a
            // character column in X and a line in Y.
            pt = Editor.PointToClient(System.Windows.Forms.Cursor.Position);
            pt = Editor.ScreenToText(pt.X, pt.Y);

            string Line = Editor.Lines[pt.Y];
            string Word = string.Empty;
            int StartPos, EndPos;

            if (Editor.Lines.GetWord(pt.Y, pt.X, out StartPos, out EndPos))
                Word = Line.Substring(StartPos, EndPos - StartPos + 1).Trim();
            return Word;
        }

		/// <summary>
		/// While quickInfoName is not empty, no new hover lookup starts. It is emptied again once
		/// the hint has been shown.
		/// </summary>
		string quickInfoName = string.Empty;
		string quickInfoValue = string.Empty;
        /// <summary>
        /// Set just before a hover evaluation is sent, so the next result is routed to the hint;
        /// cleared when that result arrives.
        /// </summary>
        bool isQuickInfo = false;

		/// <summary>
		/// Hover values are only looked up while debugging. The evaluation answers asynchronously,
		/// and Debugger_ExpressionEvaluationComplete shows the hint.
		/// </summary>
		void Edit_CodeCompletion(object sender, VelneNo.Syntax.CodeCompletionArgs e)
		{
			// Only QuickInfo requests are handled; other completion types pass through untouched.
			if (e.CompletionType == VelneNo.Syntax.CodeCompletionType.QuickInfo)
			{
				Point pt = Point.Empty;
				if (quickInfoName == string.Empty)
				{
					string str = GetTextAtCursor(out pt);
					if (str != string.Empty)
					{
						if (Debugger.IsDebugging)
						{
							isQuickInfo = true;
							Debugger.EvaluateExpression(str, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Editor that holds the current stop highlight. ClearOldStyles and DebuggingStopped remove
		/// marks in this editor, not in whichever editor is active.
		/// </summary>
		Editor editor;
		/// <summary>
		/// Bookmark index for the current-statement mark. Breakpoints use int.MaxValue, so the two
		/// kinds can be cleared independently.
		/// </summary>
		int traceBookmark = 12;
		/// <summary>
		/// Bookmark index for the frame line marked by Debugger_StackFrameSwitched.
		/// </summary>
		int stackBookmark = 12;
		/// <summary>
		/// The last stop position. StartLine of -1 (ClearPos) means none is shown.
		/// </summary>
		VelneNo.Scripter.Debugger.ExecutionPosition pos = new VelneNo.Scripter.Debugger.ExecutionPosition();
        /// <summary>
        /// 0-based editor line of the marked frame in stackFrameEditor.
        /// </summary>
        int stackFrameLine = -1;
        Editor stackFrameEditor = null;

		/// <summary>
		/// line is 1-based, as the debugger's breakpoints are, while editor lines, styles and
		/// bookmarks are 0-based, hence every line - 1 below. The file key is the tab text turned
		/// into a full local path (an unsaved "NonameN" tab's in the working folder), and removal
		/// matches on that key and the line together.
		/// </summary>
		void TryToggleBookmark(int line)
		{
			string file = new Uri(System.IO.Path.GetFullPath(ActiveMdiChild.Text)).LocalPath;
			SyntaxEdit activeEditor = GetActiveSyntaxEdit();

			// A breakpoint exists when one matches both the full file path and the 1-based line.
			if (Debugger.Breakpoints.Breakpoints.Any(x => x.File == file && x.Line == line))
			{
				Debugger.Breakpoints.RemoveBreakpoint(new Breakpoint() { File = file, Line = line });

				// Removing a breakpoint also drops whatever style is on that line and the bookmark
				// at index int.MaxValue, the index used for breakpoint marks throughout this form.
				int lineStyle = activeEditor.Source.LineStyles.GetLineStyle(line - 1);
				// Any style above 0 on the line is toggled off together with the breakpoint.
				if (lineStyle > 0)
					activeEditor.Source.LineStyles.ToggleLineStyle(line - 1, lineStyle);

				activeEditor.Source.BookMarks.ClearBookMark(line - 1, int.MaxValue);
			}
			else
			{
				Debugger.Breakpoints.AddBreakpoint(new Breakpoint() { File = file, Line = line });

				int lineStyle = activeEditor.Source.LineStyles.GetLineStyle(line - 1);
				// On the current stop line (style 0) only the breakpoint is recorded;
				// ClearOldStyles draws its mark once the stop moves on.
				if (lineStyle != 0)
				{
					activeEditor.Source.BookMarks.ToggleBookMark(line - 1, int.MaxValue);
					activeEditor.Source.LineStyles.ToggleLineStyle(line - 1, 1);
				}
			}
		}

		void Edit_GutterClick(object sender, EventArgs e)
		{
            ScriptRun script = GetActiveScriptRun();
            // The runner also picks up the Separate Process check on every gutter click.
            script.RunInSeparateProcess = miSeparateProcess.Checked;
			SyntaxEdit activeEditor = GetActiveSyntaxEdit();

			var line = activeEditor.Position.Y + 1;

			TryToggleBookmark(line);

			// The breakpoint list is rebuilt right away, so the Breakpoints tab shows the change.
			UpdateBreakpoints();
		}

		private void StopDebuggingButton_Click(object sender, EventArgs e)
		{
			StopDebug();
		}

		void BreakButton_Click(object sender, EventArgs e)
		{
			DebugBreak();
		}

		private void ContinueButton_Click(object sender, EventArgs e)
		{
			DebugContinue();
		}

		void StepIntoButton_Click(object sender, EventArgs e)
		{
			StepInto();
		}

		void StepOverButton_Click(object sender, EventArgs e)
		{
			StepOver();
		}

		/// <summary>
		/// An empty file name means the active editor. Otherwise tab texts, made full paths, and the
		/// file are normalised through Uri.LocalPath and compared ignoring case. The first match
		/// wins, and the result is null when none matches.
		/// </summary>
		Editor FindEditorByFileName(string file)
		{
			if (file == string.Empty)
				return ActiveMdiChild is Editor ? (Editor)ActiveMdiChild : null;

			// Uri needs an absolute path here; a relative name throws UriFormatException.
			string canonicalPath = new Uri(file).LocalPath;

			return (from x in MdiChildren.OfType<Editor>()
					where new Uri(System.IO.Path.GetFullPath(x.Text)).LocalPath.Equals(canonicalPath,
						StringComparison.OrdinalIgnoreCase)
					select x)
					   .FirstOrDefault();
		}

		Editor OpenEditor(string fileName)
		{
			// An editor already showing the path is reused; otherwise the file is opened with its
			// language picked from the extension.
			var oldEditor = FindEditorByFileName(fileName);
			if (oldEditor == null)
			{
				OpenFile(fileName);
				// OpenFile does not return the editor, so it is looked up again. It stays null if
				// the new tab's text does not match the path.
				oldEditor = FindEditorByFileName(fileName);
			}
			return oldEditor;
		}

		/// <summary>
		/// Undoes the current-statement highlight left by ExecutionStopped. pos.StartLine == -1 is
		/// the "no stop shown" state set by ClearPos, and then nothing happens.
		/// </summary>
		private void ClearOldStyles()
        {
			if (pos.StartLine != -1)
			{
				SyntaxEdit activeEditor = editor != null ? editor.SyntaxEdit : null;
				if (activeEditor != null)
				{
					int index;
					for (index = pos.StartLine - 1; index < pos.EndLine; index++)
					{
						activeEditor.Source.LineStyles.RemoveLineStyle(index);
					}
					activeEditor.Source.BookMarks.ClearBookMark(pos.StartLine - 1, traceBookmark);
 
					// RemoveLineStyle above also strips a breakpoint's style. If a breakpoint sits
					// on the stop line, its style 1 and its int.MaxValue bookmark are put back.
					foreach(Breakpoint breakpoint in Debugger.Breakpoints.Breakpoints)
					{
						// The editor's tab text is compared as a URI path; for editors opened from
						// files this text is the full path.
						string file = new Uri(editor.Text).LocalPath;
						if (file.Equals(breakpoint.File) && pos.StartLine == breakpoint.Line)
						{
							{
								activeEditor.Source.LineStyles.ToggleLineStyle(pos.StartLine - 1, 1);
								activeEditor.Source.BookMarks.ToggleBookMark(pos.StartLine - 1, int.MaxValue);
							}
						}
					}
				}
				ClearPos();
			}
		}

		/// <summary>
		/// Raised when execution pauses. Invoke runs the body on the form's thread because it
		/// touches controls. The caller blocks until it completes.
		/// </summary>
		void Debugger_ExecutionStopped(object sender, ExecutionStoppedEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				// Brings the IDE to the front when the script pauses.
				this.Activate();
				// Only the bottom tab currently shown is refreshed. Tab order in tcBottom is
				// Output 0, Breakpoints 1, Call Stack 2, Locals 3, Watch 4, Error List 5. Other
				// tabs refresh when selected, in tcBottom_SelectedIndexChanged.
				switch (tcBottom.SelectedIndex)
				{
					case 2:
						GetStackFrames();
						break;
				    case 3:
                        GetLocalVars();
                        break;
                    case 4:
                        EvaluateWatchExpressions();
                        break;
				}
				BreakButton.Enabled = false;
				ContinueButton.Enabled = true;
				StepIntoButton.Enabled = true;
				StepOverButton.Enabled = true;
				EvaluateExpressionButton.Enabled = true;
				miDebugBreak.Enabled = false;
				miStepInto.Enabled = true;
				miStepOver.Enabled = true;
				miEvaluate.Enabled = true;
				tbbBreak.Enabled = false;
				tbbStepInto.Enabled = true;
				tbbStepOver.Enabled = true;

				// Opens the stopped file if no tab shows it yet, so the highlight below always has
				// an editor to go to.
				editor = OpenEditor(e.Position.File);
				// Activating the editor first makes GetActiveSyntaxEdit return the editor that
				// shows the stopped file.
				this.ActivateMdiChild(editor);
				SyntaxEdit activeEditor = GetActiveSyntaxEdit();

				// Must run while pos still holds the previous stop, because ClearOldStyles reads
				// pos to know which lines to clear and then resets it.
				ClearOldStyles();

				pos = e.Position;
				// A style already on the stop line, such as a breakpoint's, is toggled off before
				// style 0 covers the stopped range.
				int lineStyle = activeEditor.Source.LineStyles.GetLineStyle(pos.StartLine - 1);
				if (lineStyle > 0)
					activeEditor.Source.LineStyles.ToggleLineStyle(pos.StartLine - 1, lineStyle);
				activeEditor.Source.LineStyles.SetLineStyle(new VelneNo.Common.Range(e.Position.StartColumn - 1, e.Position.StartLine - 1,
					e.Position.EndColumn, e.Position.EndLine - 1), 0, 0);
				// The stop bookmark goes on the first stopped line, where ClearOldStyles later
				// clears it.
				activeEditor.Source.BookMarks.SetBookMark(pos.StartLine - 1, traceBookmark);

				// Scrolls the stop into view and repaints so the new highlight shows.
				activeEditor.MakeVisible(new Point(0, e.Position.Line), true);
                activeEditor.Refresh();

				// After an exception the toolstrip step and evaluate buttons stay off; the dialog
				// below offers to inspect the exception.
				if (e.StopReason == VelneNo.Scripter.Debugger.ExecutionStopReason.Exception)
				{
					StepIntoButton.Enabled = false;
					StepOverButton.Enabled = false;
					EvaluateExpressionButton.Enabled = false;

					string message = string.Format("Exception {0} {1}. Click yes to evaluate the exception object.",
						e.Exception.ExceptionType, e.Exception.Message);

					if (MessageBox.Show(this, message, "Unhandled exception", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						EvaluateExpressionForm form = new EvaluateExpressionForm();
						form.Debugger = Debugger;
						// With this flag the dialog fills in the current exception and evaluates
						// it as it opens.
						form.EvaluateCurrentException = true;
						form.ShowDialog();
					}
				}
			}));
		}

		/// <summary>
		/// Unmarks the line of the frame switched to, if any; -1 means none is marked.
		/// </summary>
		void ClearStackFrameLine()
		{
			if (stackFrameLine != -1)
			{
				SyntaxEdit activeEditor = stackFrameEditor.SyntaxEdit;
				// Toggling style 0 a second time removes the frame highlight that
				// StackFrameSwitched added.
				activeEditor.Source.LineStyles.ToggleLineStyle(stackFrameLine, 0);
				activeEditor.Source.BookMarks.ClearBookMark(stackFrameLine, this.stackBookmark);
				stackFrameLine = -1;
				stackFrameEditor = null;
			}
		}

		void ClearPos()
		{
			// Every field is reset, so pos.StartLine == -1 reads as no stop shown for
			// ClearOldStyles, DebuggingStopped and StackFrameSwitched.
			pos.EndColumn = -1;
			pos.EndLine = -1;
			pos.File = string.Empty;
			pos.Line = -1;
			pos.StartColumn = -1;
			pos.StartLine = -1;
		}

		/// <summary>
		/// Clears both the stop highlight and any frame highlight when execution continues.
		/// stackFrameLine of -1 means no frame line is marked.
		/// </summary>
		void Debugger_ExecutionResumed(object sender, ExecutionResumedEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				BreakButton.Enabled = true;
				ContinueButton.Enabled = false;
				StepIntoButton.Enabled = false;
				StepOverButton.Enabled = false;
				EvaluateExpressionButton.Enabled = false;
				miDebugBreak.Enabled = true;
				miStepInto.Enabled = false;
				miStepOver.Enabled = false;
				miEvaluate.Enabled = false;
				tbbBreak.Enabled = true;
				tbbStepInto.Enabled = false;
				tbbStepOver.Enabled = false;

				// The stop highlight goes first, then any frame highlight, so a resumed script
				// leaves no marks behind.
				ClearOldStyles();

				ClearStackFrameLine();
			}));
		}

		/// <summary>
		/// Clears the last stop highlight when the session ends, then restores the marks of
		/// breakpoints that fall between pos.StartLine and pos.EndLine in that editor. A frame
		/// highlight is cleared as in ExecutionResumed.
		/// </summary>
		void Debugger_DebuggingStopped(object sender, DebuggingStoppedEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				StartDebuggingButton.Enabled = true;
				miStartDebug.Enabled = true;
				StopDebuggingButton.Enabled = false;
				miStopDebug.Enabled = false;
				BreakButton.Enabled = false;
				ContinueButton.Enabled = false;
				StepIntoButton.Enabled = false;
				StepOverButton.Enabled = false;
				EvaluateExpressionButton.Enabled = false;
				miDebugBreak.Enabled = false;
				miStepInto.Enabled = true;
				miStepOver.Enabled = true;
				miEvaluate.Enabled = false;
				tbbStartDebug.Enabled = true;
				tbbStopDebug.Enabled = false;
				tbbBreak.Enabled = false;
				tbbStepInto.Enabled = true;
				tbbStepOver.Enabled = true;

				if (pos.StartLine != -1)
				{
					SyntaxEdit activeEditor = editor != null ? editor.SyntaxEdit : null;
					if (activeEditor != null && activeEditor.Source != null)
					{
						for (int i = pos.StartLine - 1; i < pos.EndLine; i++)
							activeEditor.Source.LineStyles.ToggleLineStyle(i, 0);
						activeEditor.Source.BookMarks.ClearBookMark(pos.StartLine - 1, traceBookmark);
						// Breakpoint files are compared against the full path of the editor's tab
						// text.
						for (int i = 0; i < Debugger.Breakpoints.Breakpoints.Length; i++)
						{
							Breakpoint Breakpoint = Debugger.Breakpoints.Breakpoints[i];
                            // Only breakpoints within the old stop range get their marks back,
                            // because the stop highlight replaced their styles.
                            if (Breakpoint.File == new System.IO.FileInfo(editor.Text).FullName && 
                                Breakpoint.Line >= pos.StartLine && Breakpoint.Line <= pos.EndLine)
							{
								activeEditor.Source.BookMarks.ToggleBookMark(Breakpoint.Line - 1, int.MaxValue);
								activeEditor.Source.LineStyles.ToggleLineStyle(Breakpoint.Line - 1, 1);
							}
						}
					}
					ClearPos();
					// editor is dropped so a later session does not clear marks in this one.
					editor = null;
				}

				// Runs whether or not a stop was shown, because a frame can be marked on its own.
				ClearStackFrameLine();
			}));
		}

		/// <summary>
		/// Resets stop and frame markers at the start of a session, so nothing from an earlier
		/// session is cleared later in the wrong editor.
		/// </summary>
		void Debugger_DebuggingStarted(object sender, DebuggingStartedEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				ClearPos();
				editor = null;
				stackFrameLine = -1;
				stackFrameEditor = null;
				// The Output list starts empty for each session.
				lbOutput.Items.Clear();
				StopDebuggingButton.Enabled = true;
				miStopDebug.Enabled = true;
				BreakButton.Enabled = true;
				ContinueButton.Enabled = false;
				StepIntoButton.Enabled = false;
				StepOverButton.Enabled = false;
				miDebugBreak.Enabled = true;
				miStepInto.Enabled = false;
				miStepOver.Enabled = false;
				miEvaluate.Enabled = false;
				tbbStopDebug.Enabled = true;
				tbbBreak.Enabled = true;
				tbbStepInto.Enabled = false;
				tbbStepOver.Enabled = false;
			}));
		}

		/// <summary>
		/// Disposes the debugger when the form closes.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			Debugger.Dispose();

			base.OnClosed(e);
		}

		void EvaluateExpressionButton_Click(object sender, EventArgs e)
		{
			EvaluateExpression();
		}

		/// <summary>
		/// One handler serves three consumers in turn: a pending quick-info hover, then the watch
		/// list, then the locals list. A single result can update both a watch and a local of the
		/// same name.
		/// </summary>
		void Debugger_ExpressionEvaluationComplete(object sender, ExpressionEvaluationCompleteEventArgs e)
		{
			// Set by Edit_CodeCompletion just before it asks for an evaluation. The result goes to
			// the hover hint only, and the watch and local bookkeeping below is skipped.
			if (isQuickInfo)
			{
				Action action = new Action(() =>
				{
					SyntaxEdit activeEditor = GetActiveSyntaxEdit();
					isQuickInfo = false;
					if (e.Result != null)
					{
						quickInfoName = e.Result.Name;
						quickInfoValue = e.Result.Value;
						// A one-item list is built only to carry the text "name: value", for
						// example "total: 15", into the editor's hint.
						IListMembers ListMembers = new ListMembers();
						IListMember ListMember = ListMembers.AddListMember();
						ListMember.DisplayText = String.Format("{0}: {1}", quickInfoName, quickInfoValue);
						quickInfoName = string.Empty;
						quickInfoValue = string.Empty;
						activeEditor.ShowCodeCompletionHint(ListMembers, null);
					}
				});
				// Invoke waits until the hint is shown; the handler then returns without touching
				// watches or locals.
				this.Invoke(action);
				return;
			}

			// The members of an expanded node go to that node only.
			TreeNode parentNode = _evaluationParentNode ?? _localEvaluationParentNode;
			if (parentNode != null)
			{
				// Both slots are cleared before the UI work, so the next result is not taken as a
				// member list again.
				_evaluationParentNode = null;
				_localEvaluationParentNode = null;
				this.Invoke(new Action(() =>
				{
					parentNode.Nodes.Clear();
					// The WatchInfo only carries the result into UpdateWatch; it is not added to
					// watches.
					UpdateWatch(parentNode.TreeView, parentNode, new WatchInfo() { Value = e.Result, ErrorMessage = e.ErrorMessage, Children = e.Children });
				}));
				return;
			}

            // Watches are matched by position, not by name. curWatch advances once per accepted
            // result, so this relies on results arriving in the order EvaluateWatchExpressions
            // sent them. A result with no name is taken for the current watch, so failed
            // evaluations still advance the cursor.
            if (curWatch >= 0 && curWatch < watches.Count)
            {
                string name = e.Result != null ? e.Result.Name : string.Empty;
				if ((watches[curWatch].Name == name) || string.IsNullOrEmpty(name))
				{
                    watches[curWatch].Value = e.Result;
                    watches[curWatch].ErrorMessage = e.ErrorMessage;
				    watches[curWatch].Children = e.Children;
                    curWatch++;
                    watchProcessed++;
                }
            }
                
			// The tree is only rebuilt once every watch has answered. For example, with 3 watches
			// the third accepted result triggers UpdateWatches and resets the counter.
			if (watchProcessed == watches.Count)
			{
				// With no watches both counts are 0, so every result lands here and redraws an
				// empty watch tree.
				watchProcessed = 0;
                UpdateWatches();
            }

            // loc vars
            string varName = e.Result != null ? e.Result.Name : string.Empty;
			// Locals are matched by name, first match only. A result whose name is also a watch
			// name fills that local as well.
			if (!string.IsNullOrEmpty(varName))
			{
				for (int i = 0; i < locals.Count; ++i)
				{
					if (locals[i].Name == varName)
					{
						locals[i].Value = e.Result;
						locals[i].ErrorMessage = e.ErrorMessage;
						locals[i].Children = e.Children;
						// Counted only when the name matched, so a result for an unknown name
						// never completes the set.
						localProcessed++;
						break;
					}
				}
			}
			
            // Both branches redraw the locals tree. The counter only decides whether it starts
            // again from zero.
            if (localProcessed == locals.Count)
		    {
			    localProcessed = 0;
			    UpdateLocalVars(false);
		    }
		    else
		    {
			    UpdateLocalVars(false);
		    }
		}
		
		private void miStartDebug_Click(object sender, EventArgs e)
		{
			StartDebug(false);
		}

		private void miStopDebugging_Click(object sender, EventArgs e)
		{
			StopDebug();
		}

		private void miDebugBreak_Click(object sender, EventArgs e)
		{
			DebugBreak();
		}

		private void miDebugContinue_Click(object sender, EventArgs e)
		{
			DebugContinue();
		}

		private void miStepInto_Click(object sender, EventArgs e)
		{
			StepInto();
		}

		private void miStepOver_Click(object sender, EventArgs e)
		{
			StepOver();
		}

		private void miEvaluateExpression_Click(object sender, EventArgs e)
		{
			EvaluateExpression();
		}

		/// <summary>
		/// Name of the selected root watch when the menu opened; empty for a row without a result.
		/// </summary>
		string selWatch;
		/// <summary>
		/// Position of that row among the roots, or -1 when no root row is selected.
		/// </summary>
		int selWatchIndex = -1;

		/// <summary>
		/// Only root rows are watches. Also records the row's position among them, so rows without
		/// a name can still be deleted by index.
		/// </summary>
		private string GetSelectedWatch()
		{
			selWatchIndex = -1;
			if (tvWatches.SelectedNode != null && tvWatches.SelectedNode.Parent == null)
			{
				// Index counts rows from the top, so the second root row gives 1.
				selWatchIndex = tvWatches.SelectedNode.Index;
				VelneNo.Scripter.Debugger.ExpressionEvaluationResult item = (VelneNo.Scripter.Debugger.ExpressionEvaluationResult)tvWatches.SelectedNode.Tag;
				if (item == null) return string.Empty;
				return item.Name;
			}
			return string.Empty;
		}

		private void cmWatches_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			selWatch = this.GetSelectedWatch();
			cmiEditWatch.Enabled = selWatch != string.Empty;
			// Editing needs a watch name. Deleting also works on a selected error row through its
			// index.
			cmiDeleteWatch.Enabled = (selWatch != string.Empty) || (selWatchIndex >= 0);
		}

		/// <summary>
		/// Edit renames the first watch with the old name and clears its value. Either way all
		/// watches are evaluated again.
		/// </summary>
		private void WatchDlg(string watch, bool addWatch)
		{
			if (watchDlg == null)
				watchDlg = new frmWatch();
			// The dialog is reused, so its box is reset to the old name, or left empty for Add.
			watchDlg.tbWatch.Text = watch;
			if (watchDlg.ShowDialog() == DialogResult.OK)
			{
				if (addWatch)
				{
					WatchInfo item = new WatchInfo();
					item.Name = watchDlg.tbWatch.Text;
					// A new watch has no value until EvaluateWatchExpressions gets an answer.
					watches.Add(item);
				}
				else
				{
					int i = -1;
					for (int j = 0; j < watches.Count; j++)
						if (watches[j].Name == watch)
						{
							i = j;
							break;
						}
					if (i >= 0)
					{
						WatchInfo item = watches[i];
						item.Value = null;
						item.Name = watchDlg.tbWatch.Text;
					}
				}
				// Outside a session nothing is requested; the new name is evaluated at a later
				// stop or when the Watch tab is selected.
				EvaluateWatchExpressions();
			}
		}

		private void cmiAddWatch_Click(object sender, EventArgs e)
		{
			WatchDlg(string.Empty, true);
		}

		private void cmiEditWatch_Click(object sender, EventArgs e)
		{
			WatchDlg(selWatch, false);
		}

		private void cmiDeleteWatch_Click(object sender, EventArgs e)
		{
			int i = -1;
			// A named row is deleted by name, first match; a row without a name by its index.
			if (selWatch != string.Empty)
			{
				for (int j = 0; j < watches.Count; j++)
					if (watches[j].Name == selWatch)
					{
						i = j;
						break;
					}
			}
			else
				i = selWatchIndex;
			if (i >= 0)
			{
				watches.RemoveAt(i);
				// The tree is redrawn from the stored values; no new evaluation is requested.
				UpdateWatches();
			}
		}

		private void lvBreakpoints_DoubleClick(object sender, EventArgs e)
		{
			if (lvBreakpoints.SelectedItems.Count > 0)
			{
				VelneNo.Scripter.Debugger.Breakpoint breakpoint = (VelneNo.Scripter.Debugger.Breakpoint)lvBreakpoints.SelectedItems[0].Tag;
				if (breakpoint != null)
				{
					// The file is opened if needed. Breakpoint lines are 1-based, so MakeVisible
					// gets Line - 1.
					this.ActivateMdiChild(OpenEditor(breakpoint.File));
					SyntaxEdit activeEditor = GetActiveSyntaxEdit();
					activeEditor.MakeVisible(new Point(0, breakpoint.Line - 1), true);
				}
			}
		}

		/// <summary>
		/// Marks the line of the frame picked in the Call Stack list. Only one frame line is marked
		/// at a time, and its editor is kept in stackFrameEditor so the mark can be removed later.
		/// </summary>
		void Debugger_StackFrameSwitched(object sender, StackFrameSwitchedEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				if (string.IsNullOrEmpty(e.ErrorMessage))
				{
                    // Clears the previously marked frame first. Otherwise each switch would leave
                    // another highlighted line behind.
                    if (stackFrameLine != -1)
                    {
						// Uses the editor where the old mark was made, which may differ from the
						// new frame's editor.
						SyntaxEdit se = this.stackFrameEditor.SyntaxEdit;
						se.Source.LineStyles.ToggleLineStyle(stackFrameLine, 0);
						se.Source.BookMarks.ClearBookMark(stackFrameLine, this.stackBookmark);
                    }
					// Frame lines are 1-based. stackFrameLine is kept 0-based for the editor
					// calls.
					this.stackFrameLine = e.Frame.Line.Value - 1;
					// Opens the frame's file if no tab shows it yet.
					this.stackFrameEditor = this.OpenEditor(e.Frame.File);
					this.ActivateMdiChild(this.stackFrameEditor);
                    SyntaxEdit activeEditor = this.GetActiveSyntaxEdit();

                    // When the frame line is the stop line only the caret moves. Resetting to
                    // -1 leaves nothing for ExecutionResumed or the next switch to undo.
                    if (this.stackFrameLine == this.pos.StartLine - 1)
                    {
                        activeEditor.Position = new Point(0, stackFrameLine);
                        activeEditor.Refresh();
                        this.stackFrameLine = -1;
                        this.stackFrameEditor = null;
                    }
                    else
                    {
                        activeEditor.Source.LineStyles.ToggleLineStyle(stackFrameLine, 0);
						activeEditor.Source.BookMarks.SetBookMark(stackFrameLine, stackBookmark);
                        activeEditor.Position = new Point(0, stackFrameLine);
                        // The whole frame line is selected as well as marked, and then scrolled
                        // into view.
                        activeEditor.Selection.SelectLine();
                        activeEditor.MakeVisible(new Point(0, stackFrameLine), true);
                    }
				}
				else
					MessageBox.Show(e.ErrorMessage);
			}));
        }

		/// <summary>
		/// Selecting the last item scrolls the list to the newest message. DoEvents lets the list
		/// repaint while many messages arrive.
		/// </summary>
		void Debugger_LogMessageReceived(object sender, LogMessageReceivedEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				lbOutput.Items.Add(e.Message);
                // scroll to bottom
                lbOutput.SelectedIndex = lbOutput.Items.Count - 1;
                System.Windows.Forms.Application.DoEvents();
			}));
		}	

		/// <summary>
		/// The locals list is rebuilt from the names in scope. Values follow through
		/// ExpressionEvaluationComplete, matched by name.
		/// </summary>
		void Debugger_VariablesRetrievalComplete(object sender, VariablesRetrievalCompleteEventArgs e)
		{
            locals.Clear();
            if (e != null && e.VariableNames != null)
            {
                foreach (string varName in e.VariableNames)
                {
                    WatchInfo loc = new WatchInfo();
					loc.Name = varName;
					locals.Add(loc);
                }
            }
            // Each name is evaluated next. Until its result arrives, a local has no value and adds
            // no row.
            EvaluateLocalExpressions();
		}

		/// <summary>
		/// The switch is asynchronous. The editor is updated in Debugger_StackFrameSwitched.
		/// </summary>
		private void lvCallStack_DoubleClick(object sender, EventArgs e)
		{
			if (lvCallStack.SelectedItems.Count > 0)
			{
				VelneNo.Scripter.Debugger.StackFrame frame = (VelneNo.Scripter.Debugger.StackFrame)lvCallStack.SelectedItems[0].Tag;
				if (frame != null)
				{
					// The debugger answers through StackFrameSwitched, which moves to the frame's
					// file and line.
					Debugger.SwitchToStackFrame(frame);
				}
			}
		}

		/// <summary>
		/// Data is fetched only for the tab being opened, using the same tab indices as
		/// Debugger_ExecutionStopped.
		/// </summary>
		private void tcBottom_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (tcBottom.SelectedIndex)
			{
				case 2:
					GetStackFrames();
					break;
				case 3:
					GetLocalVars();
					break;
				case 4:
					EvaluateWatchExpressions();
					break;
			}
		}

		#endregion

		private void miStartWithoutDebug_Click(object sender, EventArgs e)
		{
			// RunScript(false) never goes through the debugger, so breakpoints are ignored.
			RunScript(false);
		}

		private void miOpenProject_Click(object sender, EventArgs e)
		{
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// The new project's first file opens beside any editors already open; they are not
				// closed.
				OpenProject(openFileDialog1.FileName);
				openFileDialog1.InitialDirectory = string.Empty;
			}
		}

		private void miCloseProject_Click(object sender, EventArgs e)
		{
			this.CloseProject();
		}

		private void miFile_DropDownOpened(object sender, EventArgs e)
		{
			// Close Project is offered only while a project has files.
			miCloseProject.Enabled = project.FileNames.Count > 0;
		}

		private void lvErrorList_DoubleClick(object sender, EventArgs e)
		{
			if (lvErrorList.SelectedItems.Count > 0)
			{
				System.CodeDom.Compiler.CompilerError error = (System.CodeDom.Compiler.CompilerError)lvErrorList.SelectedItems[0].Tag;
				if (error != null)
				{
					// The compiler's file name is looked up among the open editors and opened if
					// no tab shows it yet.
					Editor editor = OpenEditor(error.FileName);
					this.ActivateMdiChild(editor);
					SyntaxEdit activeEditor = GetActiveSyntaxEdit();
					activeEditor.Focus();
					// error.Line was already made 0-based in DoError.
					activeEditor.Position = new Point(0, error.Line);
					// The whole error line is selected and then scrolled into view.
					activeEditor.Selection.SelectLine();
					activeEditor.MakeVisible(new Point(0, error.Line), true);
				}
			}
		}
	}
}
