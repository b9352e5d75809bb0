/*
 * Hosts script source as a designer component. It keeps the text, language, locale, extra files,
 * items, assemblies and units, and builds a CodeDom script host from them when first needed. The
 * host is created lazily by CreateScriptHost or the ScriptHost property. Close, an explicit
 * Dispose, the finalizer and any language change close and drop it, so the next use builds a fresh
 * one. Run either compiles to disk and starts the result as a new process, or calls the script's
 * Main in this process and shows a returned Form. EvaluateExpression wraps an expression in a
 * template from ScriptConsts and invokes its Evaluate method. Errors go to ScriptError subscribers
 * or, when there are none, to a message box.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

namespace VelneNo.Scripter
{
	/// <summary>
	/// ScriptRun.
	/// </summary>

	[ToolboxBitmap(typeof(ScriptRun), "Images.Scripter.bmp")]
	public class ScriptRun : System.ComponentModel.Component,
		   IScriptRun
	{
		#region Private Fields
		/// <summary>
		/// The object returned by Main or set through Module or ModuleOwner. When it is a
		/// Component, disposing it resets this field to null through ModuleDisposed.
		/// </summary>
		private object											module = null;
		/// <summary>
		/// RunFailed reads this only while no host exists; once a host is created, the host's own
		/// flag is reported instead.
		/// </summary>
		private bool											runFailed = false;
		private bool											modalRun = false;
		private bool											executeInSeparateProcess = false;
		private string											fileName = String.Empty;
		private string											scriptName = String.Empty;
		private string											scriptText = String.Empty;
		private ScriptLanguage									language = ScriptLanguage.VB;
		private int												lcID = ScriptConsts.SystemLCID;
		private string											scriptFile = String.Empty;
		/// <summary>
		/// Extra source file names. AddFile and RemoveFile compare them as exact strings.
		/// </summary>
		private IList<string>									files = null;
		/// <summary>
		/// Only its directory is used, by RemoveFile, to resolve names that are not existing files.
		/// </summary>
		private string											searchPath = null;
		private IScriptItems									scriptItems = null;
		private IScriptAssemblies								scriptAssemblies = null;
		/// <summary>
		/// Created on demand and replaced after Close or a language change. Each public path that
		/// needs it calls CreateScriptHost first.
		/// </summary>
		private IScriptHost										scriptHost = null;
		private IScriptUnits									scriptUnits = null;
		private System.ComponentModel.Container					components = null;
		/// <summary>
		/// Private backing delegates for the public events at the end of the class; their accessors
		/// combine and remove handlers by hand.
		/// </summary>
		private event EventHandler								ScriptRunningEvent;
		private event EventHandler								ScriptClosedEvent;
		private event EventHandler								ScriptCompiledEvent;
		private event ScriptErrorEvent							ScriptErrorEvent;
		private event UnitLoadEvent								UnitLoadEvent;
		#endregion

		/// <summary>
		/// Adding this component to the container lets the container dispose it, which closes the
		/// host.
		/// </summary>
		public ScriptRun(System.ComponentModel.IContainer container)
		{
			/// Required for Windows.Forms Class Composition Designer support
			container.Add(this);
			InitializeComponent();
		}

		public ScriptRun()
		{
			InitializeComponent();
		}

		#region IDisposable Pattern Members
		/// <summary>
		/// Dispose and the finalizer close the script host, so it is released even if Close was never
		/// called.
		/// </summary>
		~ScriptRun()
		{
			Close();
		}

		/// <summary>
		/// With disposing false, nothing is closed here; the finalizer above calls Close itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Close();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();

			scriptItems = new ScriptItems(this);
			scriptUnits = new ScriptUnits();
			scriptAssemblies = new ScriptAssemblies();
			scriptAssemblies.AddDefaultAssemblies();
			files = new List<string>();

            TrialVersion.CheckTrialVersion();
		}
		#endregion

		/// <summary>
		/// The Module setter hooks this onto a Component module's Disposed event. Setting Module to
		/// null here also unhooks it.
		/// </summary>
		private void ModuleDisposed(System.Object sender, System.EventArgs e)
		{
			Module = null;
		}

		/// <summary>
		/// Used only when no ScriptError handler is attached. Handled becomes true only when the
		/// user answers OK; Cancel, or closing the box, leaves it false.
		/// </summary>
		protected virtual void DefaultErrorHanler(ScriptErrorArgs e)
		{
			e.Handled = (MessageBox.Show(e.ErrorMessage + ScriptConsts.CRLF + ScriptConsts.WarnContinue, ScriptConsts.ErrScript,
												   MessageBoxButtons.OKCancel, MessageBoxIcon.Stop) == DialogResult.OK);
		}

		/// <summary>
		/// A null or empty name returns an empty string; any other name is opened, so a missing
		/// file throws. FileShare.ReadWrite lets the file be read while another process has it open
		/// for writing.
		/// </summary>
		public virtual string LoadScript(string FileName)
		{
			if (FileName != null && FileName != String.Empty)
			{
				using (Stream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (StreamReader sr = new StreamReader(fs))
				{
					return sr.ReadToEnd();
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Builds the host once and returns that same instance until Close or a Language change
		/// drops it. Language None throws before anything is created. The host starts with the
		/// current language, LCID and text; later LCID and ScriptText changes are pushed to it by
		/// their setters.
		/// </summary>
		public virtual IScriptHost CreateScriptHost()
		{
			if (scriptHost == null)
			{
				if (language == ScriptLanguage.None)
					throw new Exception(ScriptConsts.ErrInvalidLang);
				scriptHost = new CodeDOM.CodeDomScriptHost(this);
				scriptHost.Language = language;
				scriptHost.LCID = LCID;
				scriptHost.ScriptText = ScriptText;
			}
			return scriptHost;
		}

		/// <summary>
		/// Reading this creates the host. So the setters that mark it Changed (ScriptFile,
		/// FileName, AddFile, RemoveFile) create it as a side effect, and throw when Language is
		/// None.
		/// </summary>
		protected IScriptHost ScriptHost
		{
			get
			{
				if (scriptHost == null) CreateScriptHost();
				return scriptHost;
			}
		}

		/// <summary>
		/// Does nothing before a host exists.
		/// </summary>
		public virtual void Reset()
		{
			if (scriptHost != null) scriptHost.Reset();
		}

		/// <summary>
		/// Dropping the reference makes the next use build a new host from the current settings.
		/// </summary>
		public virtual void Close()
		{
			if (scriptHost != null) scriptHost.Close();
			scriptHost = null;
		}

		// Script Execution wrappers
		public virtual Object RunMethod(string Method)
		{
			return RunMethod(null, Method, null);
		}

		public virtual Object RunMethod(string Method, Object[] Params)
		{
			return RunMethod(null, Method, Params);
		}

		public virtual Object RunMethod(Object Obj, string Method)
		{
			return RunMethod(Obj, Method, null);
		}

		/// <summary>
		/// Invocation needs an in-process host, so it is refused while RunInSeparateProcess is set.
		/// Otherwise the host is created on demand and the value from Invoke is returned as is.
		/// runFailed is set only if no host could be obtained.
		/// </summary>
		public virtual Object RunMethod(Object Obj, string Method, Object[] Params)
		{
			if (RunInSeparateProcess)
				throw new InvalidOperationException("Cannot run method in a separate process.");

			if (scriptHost == null) CreateScriptHost();
			if (scriptHost != null)
				return scriptHost.Invoke(Obj, Method, Params);
			else
			{
				runFailed = true;
				return null;
			}
		}

		/// <summary>
		/// Same guard and on-demand host creation as RunMethod. Run uses it to find which Main
		/// signature the script declares.
		/// </summary>
		public bool TypeHasMethod(Type type, string method, Type[] argumentTypes)
		{
			if (RunInSeparateProcess)
				throw new InvalidOperationException("Unsupported with a separate process.");

			if (scriptHost == null) CreateScriptHost();
			if (scriptHost != null)
				return scriptHost.TypeHasMethod(type, method, argumentTypes);
			else
				return false;
		}

		public string ScriptFile
		{
			get
			{
				return scriptFile;
			}
			// Only a real change marks the host Changed, creating the host if needed.
			set
			{
				if (scriptFile != value)
				{
					scriptFile = value;
					this.ScriptHost.Changed = true;
				}
			}
		}

		public IList<string> Files
		{
			get
			{
				return files;
			}
			// Replacing the list does not mark the host Changed, unlike AddFile and RemoveFile.
			set
			{
				files = value;
			}
		}

		public string SearchPath
		{
			get
			{
				return searchPath;
			}
			set
			{
				searchPath = value;
			}
		}

		public virtual void Run()
		{
			this.Run(null);
		}

		/// <summary>
		/// There are two paths. With RunInSeparateProcess set, the script's executable is started
		/// as a new process; otherwise Main is invoked here. On both paths, InitNew returning false
		/// ends the call without running anything.
		/// </summary>
		public virtual void Run(string[] args)
		{
			if (RunInSeparateProcess)
			{
				if (scriptHost == null)
				{
					CreateScriptHost();
				}
				scriptHost.GenerateModulesOnDisk = true;
				if (scriptHost.InitNew())
				{
					// Each argument is quoted, its quotes escaped, so it arrives as given.
					string arguments = String.Empty;
					// Each argument also gets a leading space, so {"a b", "x"} becomes ' "a b"
					// "x"', and say "hi" becomes "say \"hi\"".
					if (args != null)
						foreach (string argument in args)
							arguments += " \"" + argument.Replace("\"", "\\\"") + "\"";
					// Process.Start does not wait for the new process to finish, and Module is not
					// set on this path.
					System.Diagnostics.Process.Start(scriptHost.ExecutableModulePath, arguments);
				}
			}
			else
			{
				if (scriptHost == null)
				{
					CreateScriptHost();
				}
				if (!scriptHost.InitNew())
					return;
				object o;
				// Main(string[]) is tried first, then a parameterless Main; if neither exists, Run
				// throws.
				if (TypeHasMethod(null, "Main", new Type[1] { typeof(string[]) }))
				{
					// args is wrapped as the single parameter, so Main receives the whole array,
					// and null args arrive as an empty array.
					o = RunMethod(null, "Main", new object[1][] { args ?? new string[0] });
				}
				else if (TypeHasMethod(null, "Main", new Type[0]))
				{
					o = RunMethod(null, "Main", new object[0]);
				}
				else
					throw new Exception("Main method not found.");

				// A module that is already set, for example through ModuleOwner, is kept; the
				// value Main returns is used only when none is set.
				if (module == null && o != null) Module = o;
				if (!RunFailed && (module is Form))
				{
					Form f = (module as Form);
					// A non-modal run shows the form only if it is not already visible, and
					// returns at once.
					if (modalRun)
					{
						// ShowDialog throws on a form that is already visible, so the form is
						// hidden first; the call then blocks until the dialog closes.
						f.Hide();
						f.ShowDialog();
					}
					else if (!f.Visible)
						f.Show();
				}
			}
		}

		/// <summary>
		/// The duplicate check is exact and case-sensitive. Only a new name marks the host Changed,
		/// creating the host if needed.
		/// </summary>
		public void AddFile(string name)
		{
			if (!files.Contains(name))
			{
				files.Add(name);
				this.ScriptHost.Changed = true;
			}
		}

		/// <summary>
		/// A name that is not an existing file is resolved against the directory of SearchPath, when
		/// that is set. For example, "a.vb" with SearchPath @"C:\s\main.vb" is looked up as @"C:\s\a.vb".
		/// </summary>
		public void RemoveFile(string name)
		{
			string f = name;
			FileInfo fi = new FileInfo(f);
			if (!fi.Exists && searchPath != null)
				f = Path.Combine(Path.GetDirectoryName(searchPath), name);
			// Contains compares exact strings, so the resolved path must match the text the file
			// was added with.
			if (files.Contains(f))
			{
				files.Remove(f);
				this.ScriptHost.Changed = true;
			}
		}

		/// <summary>
		/// Replaces ScriptText with the expression wrapped in the current language's template, then
		/// invokes Evaluate. For example, the C# expression "2 * 3" becomes a method that returns 2
		/// * 3. Any other language returns null and leaves ScriptText unchanged. The expression is
		/// passed as a Format argument, so braces inside it need no escaping.
		/// </summary>
		public virtual Object EvaluateExpression(string Expression)
		{
			switch (Language)
			{
				case ScriptLanguage.VB :
					ScriptText = String.Format(ScriptConsts.VBScriptExpression, Expression);
					break;
				case ScriptLanguage.JScriptNET :
					ScriptText = String.Format(ScriptConsts.JScriptExpression, Expression);
					break;
				case ScriptLanguage.CSharp :
					ScriptText = String.Format(ScriptConsts.CSharpExpression, Expression);
					break;
				default :
					return null;
			}

			return RunMethod(ScriptConsts.EvaluateMethod);
		}

		// Events triggers
		public virtual void OnScriptRunning()
		{
			if (this.ScriptRunningEvent != null)
				ScriptRunningEvent(this, EventArgs.Empty);
		}

		public virtual void OnScriptClosed()
		{
			if (this.ScriptClosedEvent != null)
				ScriptClosedEvent(this, EventArgs.Empty);
		}

		public virtual void OnScriptCompiled()
		{
			if (this.ScriptCompiledEvent != null)
				ScriptCompiledEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// With subscribers, they alone decide Handled; without any, the message box decides it.
		/// </summary>
		public virtual void OnScriptError(ScriptErrorArgs e)
		{
			if (this.ScriptErrorEvent != null)
				ScriptErrorEvent(this, e);
			else
				DefaultErrorHanler(e);
		}

		public virtual void OnUnitLoad(ScriptUnitArgs e)
		{
			if (this.UnitLoadEvent != null)
				UnitLoadEvent(this, e);
		}

		// Design-Time and Run-Time Properties
		[Browsable(false)]
		public virtual bool RunFailed
		{
			get
			{
				return scriptHost != null ? scriptHost.RunFailed : runFailed;
			}
		}

		/// <summary>
		/// Read by Run when Main returns a Form.
		/// </summary>
		[Description("Gets or sets a value indicates whether the runner should execute its main method in the modal dialog box.")]
		public virtual bool ModalRun
		{
			get
			{
				return modalRun;
			}
			set
			{
				modalRun = value;
			}
		}

		/// <summary>
		/// While set, RunMethod and TypeHasMethod throw, and Run starts a new process instead of
		/// calling Main here.
		/// </summary>
		[Description("Gets or sets a value indicates whether the runner should execute the script in a separate process.")]
		public virtual bool RunInSeparateProcess
		{
			get
			{
				return executeInSeparateProcess;
			}
			set
			{
				executeInSeparateProcess = value;
			}
		}
		/// <summary>
		/// Returns the field without creating a host, so it stays null until a host is built.
		/// </summary>
		[Browsable(false)]
		public virtual IScriptHost Host
		{
			get
			{
				return this.scriptHost;
			}
		}

		[Description("Gets or set the programming language used by the script runner.")]
		public virtual ScriptLanguage Language
		{
			get
			{
				return this.language;
			}
			set
			{
				// A change closes and drops the host, which was built for the old language; the
				// next use builds a new one.
				if (language != value)
				{
					language = value;
					if (scriptHost != null) scriptHost.Close();
					scriptHost = null;
				}
			}
		}
		
		[Browsable(false)]
		public virtual int LCID
		{
			get
			{
				return this.lcID;
			}
			set
			{
				// Forwarded to an existing host; a host created later reads the value in
				// CreateScriptHost.
				if (this.lcID != value)
				{
					this.lcID = value;
					if (scriptHost != null) scriptHost.LCID = value;
				}
			}
		}

		[Description("Gets or sets name of script to run.")]
		public string ScriptName
		{
			get
			{
				// Falls back to FileName only when the name is exactly empty; a null ScriptName is
				// returned as null.
				return this.scriptName != String.Empty ? this.scriptName : this.fileName;
			}
			set
			{
				this.scriptName = value;
			}
		}

		[Description("Gets or sets name of file that contains script text (that should be executed by runner).")]
		[Editor("System.Windows.Forms.Design.FileNameEditor, System.Design" , typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				// The extension is compared case-insensitively, so "Main.CS" selects C#; any other
				// extension keeps the current language. The language is set before the host is
				// touched, so a host created by the Changed line uses the new language. The file
				// text is then loaded and pushed into the host. A null name skips the language
				// step and clears the text, because LoadScript returns an empty string.
				if (this.fileName != value)
				{
					this.fileName = value;
					if (value != null)
					{
						// update current scripting language:
						string ext = Path.GetExtension(value);
						if (String.Compare(ext, ScriptConsts.DefaultVBExtension, true) == 0)
							Language = ScriptLanguage.VB;
						else if (String.Compare(ext, ScriptConsts.DefaultJsExtension, true) == 0)
							Language = ScriptLanguage.JScriptNET;
						else if (String.Compare(ext, ScriptConsts.DefaultCsExtension, true) == 0)
							Language = ScriptLanguage.CSharp;
						this.ScriptHost.Changed = true;
					}

					// load the file:
					ScriptText = LoadScript(value);
				}
			}
		}

		[Description("Gets or sets source code text that should be processed by this runner.")]
		public string ScriptText
		{
			get
			{
				return this.scriptText;
			}
			set
			{
				// Only a changed value is forwarded to an existing host.
				if (this.scriptText != value)
				{
					this.scriptText = value;
					if (scriptHost != null) scriptHost.ScriptText = value;
				}
			}
		}

		[Description("Gets or sets an array of string that contains source code content.")]
		public virtual String[] ScriptLines
		{
			get
			{
				if (scriptText == null || scriptText == String.Empty) 
					return new String[0];

				// ReadLine splits on CR, LF or CRLF and drops a final empty line, so "a\r\nb\r\n"
				// gives {"a", "b"}.
				StringReader sr = new StringReader(scriptText);
				ArrayList list = new ArrayList();
				string s;
				while ((s = sr.ReadLine()) != null)
				{
					list.Add(s);
				}
				string[] lines = new String[list.Count];

				list.CopyTo(lines);
				return lines;
			}
			set
			{
				// Lines are joined with CRLF, so {"a", "b"} gives "a\r\nb"; null clears the text.
				if (value == null)
					ScriptText = String.Empty;
				else
					ScriptText = String.Join(ScriptConsts.CRLF, value);
			}
		}
		
		[Browsable(false)]
		public virtual object Module
		{
			get
			{
				return module;
			}
			set
			{
				// The Disposed subscription moves from the old module to the new one, so only the
				// current module can reset this property to null.
				if (module != value)
				{
					if (module != null)
					{
						if (module is Component)
							((System.ComponentModel.Component)module).Disposed -= new System.EventHandler(this.ModuleDisposed);
					}
					module = value;
					if (module != null)
					{
						if (module is Component)
							((System.ComponentModel.Component)module).Disposed += new System.EventHandler(this.ModuleDisposed);
					}
				}
			}
		}

		[Description("Gets or sets a Form object from script text that contains main executable method.")]
		public virtual Form ModuleOwner
		{
			get
			{
				// Null whenever the module is not a Form, even when some other module is set.
				return (module is Form) ? (Form)module : null;
			}
			set
			{
				Module = value;
			}
		}


		/// <summary>
		/// ScriptItems and Items expose the same field; setting either one replaces it for both.
		/// </summary>
		[Browsable(false)]
		public virtual IScriptItems ScriptItems
		{
			get
			{
				return scriptItems;
			}
			set
			{
				scriptItems = value;
			}
		}

		[Editor("VelneNo.Scripter.Design.ScriptItemsEditor, VelneNo.Scripter.Design" , typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Gets or sets a script items collection attached to this runner.")]
		public IScriptItems Items
		{
			get
			{
				return scriptItems;
			}
			set
			{
				scriptItems = value;
			}
		}

		[Editor("VelneNo.Scripter.Design.ScriptAssemblyEditor, VelneNo.Scripter.Design" , typeof(System.Drawing.Design.UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Gets or sets an assemblies collection attached to this runner.")]
		public IScriptAssemblies Assemblies
		{
			get
			{
				return scriptAssemblies;
			}
			set
			{
				scriptAssemblies = value;
			}
		}

		[Editor("VelneNo.Scripter.Design.ScriptUnitsEditor, VelneNo.Scripter.Design" , typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Gets or sets a script units (i.e. external modules) collection attached to this runner.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IScriptUnits Units
		{
			get
			{
				return scriptUnits;
			}
			set
			{
				scriptUnits = value;
			}
		}		
		
		[Browsable(false)]
		public virtual bool CaseSensitive
		{
			get
			{
				// True for JScript .NET and C#, and false for VB and any other value.
				return this.language == ScriptLanguage.JScriptNET || this.language == ScriptLanguage.CSharp;
			}
		}

		[Description("Occurs when script engine tries to running script.")]
		public event System.EventHandler ScriptRunning
		{
			// These accessors combine and remove handlers on the private delegates declared with
			// the fields; the On methods above raise them.
			add
			{
				this.ScriptRunningEvent = (EventHandler)System.Delegate.Combine(this.ScriptRunningEvent, value);
			}
			remove
			{
				this.ScriptRunningEvent = (EventHandler)System.Delegate.Remove(this.ScriptRunningEvent, value);
			}
		}

		[Description("Occurs when the script engine is closed.")]
		public event System.EventHandler ScriptClosed
		{
			add
			{
				this.ScriptClosedEvent = (EventHandler)System.Delegate.Combine(this.ScriptClosedEvent, value);
			}
			remove
			{
				this.ScriptClosedEvent = (EventHandler)System.Delegate.Remove(this.ScriptClosedEvent, value);
			}
		}

		[Description("Occurs when the script engine running successfully.")]
		public event System.EventHandler ScriptCompiled
		{
			add
			{
				this.ScriptCompiledEvent = (EventHandler)System.Delegate.Combine(this.ScriptCompiledEvent, value);
			}
			remove
			{
				this.ScriptCompiledEvent = (EventHandler)System.Delegate.Remove(this.ScriptCompiledEvent, value);
			}
		}

		[Description("Occurs when the script engine running is failed.")]
		public event VelneNo.Scripter.ScriptErrorEvent ScriptError
		{
			add
			{
				this.ScriptErrorEvent = (ScriptErrorEvent)System.Delegate.Combine(this.ScriptErrorEvent, value);
			}
			remove
			{
				this.ScriptErrorEvent = (ScriptErrorEvent)System.Delegate.Remove(this.ScriptErrorEvent, value);
			}
		}

		[Description("Occurs when script engine tries to load some unit encountered in the source code.")]
		public event VelneNo.Scripter.UnitLoadEvent UnitLoad
		{
			add
			{
				this.UnitLoadEvent = (UnitLoadEvent)System.Delegate.Combine(this.UnitLoadEvent, value);
			}
			remove
			{
				this.UnitLoadEvent = (UnitLoadEvent)System.Delegate.Remove(this.UnitLoadEvent, value);
			}
		}
	}
}
