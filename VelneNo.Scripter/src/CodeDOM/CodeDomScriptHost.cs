/*
 * Compiles the owner's script, its units and a generated class for its named items into one
 * assembly, using the CodeDOM provider that Language selects, and then finds and invokes the
 * script's methods by reflection. InitNew holds compileLock and compiles only while changed is
 * set. The ScriptText, Language, GenerateModulesOnDisk and ModulesDirectoryPath setters and Reset
 * set changed again. Compile errors and exceptions from invoked methods go through ReportError,
 * which sets runFailed, raises ScriptError and then notifies the owner. With GenerateModulesOnDisk
 * the output is an executable with debug information, and ExecutableModulePath gives its path.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace VelneNo.Scripter.CodeDOM
{
	/// <summary>
	/// Compiles the runner's script, units and items through CodeDOM and runs the script's
	/// methods. The script is compiled once, and again only after a change.
	/// </summary>
	public class CodeDomScriptHost : IScriptHost
	{
		#region Private Fields
		private ScriptRun										owner;
		private readonly object									compileLock = new object();
		private Assembly										scriptAssembly = null;
		/// <summary>
		/// Starts true, so the first InitNew always compiles.
		/// </summary>
		private bool											changed = true;
		private bool											runFailed = false;
		private bool											generateModulesOnDisk = false;
		/// <summary>
		/// Created under the temp path on the first on-disk compile when null or empty, and reused
		/// by later compiles.
		/// </summary>
		private string											modulesDirectoryPath = null;
		private string											executableModulePath = null;
		private string											scriptText = String.Empty;
		private int												lcID = ScriptConsts.SystemLCID;
		private ScriptLanguage									language = ScriptLanguage.None;
		#endregion

		public CodeDomScriptHost(ScriptRun owner)
		{
			this.owner = owner;
		}

		public event EventHandler ScriptCompiled;
		public event EventHandler ScriptRunning;
		public event EventHandler ScriptClosed;
		public event ScriptErrorEvent ScriptError;
		public event UnitLoadEvent UnitLoad;

		/// <summary>
		/// Drops the compiled script, so the next run compiles it again.
		/// </summary>
		public void Reset()
		{
			// Taking the compile lock keeps this from clearing the assembly in the middle of a
			// compile on another thread.
			lock (compileLock)
			{
				scriptAssembly = null;
				changed = true;
			}
		}

		public void Close()
		{
			Reset();
			if (ScriptClosed != null)
				ScriptClosed(this, EventArgs.Empty);
			owner.OnScriptClosed();
		}

		/// <summary>
		/// Compiles the script when it has changed since the last compile; threads that call at
		/// the same time wait for that one compile. Returns false when the script did not compile,
		/// whose errors are reported once.
		/// </summary>
		public bool InitNew()
		{
			lock (compileLock)
			{
				// Compile clears changed even when compiling fails, so a broken script is not
				// compiled again and its errors are not reported again until something marks it
				// changed.
				if (changed)
					Compile();
				return scriptAssembly != null;
			}
		}

		private void Compile()
		{
			// Cleared first, so a failed compile leaves no stale assembly or executable path
			// behind.
			scriptAssembly = null;
			executableModulePath = null;
			runFailed = false;
			string extension, provider, globalNamespace, globalObject;
			switch (language)
			{
				case ScriptLanguage.VB:
					provider = "VisualBasic";
					extension = ScriptConsts.DefaultVBExtension;
					globalNamespace = ScriptConsts.VBScriptGlobalNamespace;
					globalObject = ScriptConsts.VBScriptGlobalObject;
					break;
				case ScriptLanguage.JScriptNET:
					provider = "JScript";
					extension = ScriptConsts.DefaultJsExtension;
					globalNamespace = ScriptConsts.JScriptGlobalNamespace;
					globalObject = ScriptConsts.JScriptGlobalObject;
					break;
				case ScriptLanguage.CSharp:
					provider = "CSharp";
					extension = ScriptConsts.DefaultCsExtension;
					globalNamespace = ScriptConsts.CSharpNamespace;
					globalObject = ScriptConsts.CSharpGlobalObject;
					break;
				default:
					// Reached by ScriptLanguage.None, the starting value, so Language must be set
					// before the first compile.
					throw new Exception(ScriptConsts.ErrInvalidLang);
			}

			using (CodeDomProvider codeProvider = CodeDomProvider.CreateProvider(provider))
			{
				CompilerParameters parameters = new CompilerParameters();
				parameters.GenerateInMemory = !generateModulesOnDisk;
				parameters.GenerateExecutable = generateModulesOnDisk;
				parameters.IncludeDebugInformation = generateModulesOnDisk;
				if (generateModulesOnDisk)
				{
					// Path.GetRandomFileName gives a fresh directory name, and CreateDirectory
					// makes it before its full path is stored.
					if (String.IsNullOrEmpty(modulesDirectoryPath))
						modulesDirectoryPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
					string name = Path.GetFileNameWithoutExtension(owner.ScriptName);
					// Each compile writes a file of its own, as the runtime hands back the assembly it loaded first from a path.
					parameters.OutputAssembly = Path.Combine(modulesDirectoryPath, (String.IsNullOrEmpty(name) ? ScriptConsts.DefaultScriptBlock : name) + "." + Path.ChangeExtension(Path.GetRandomFileName(), "exe"));
				}

				List<object> objects = new List<object>();
				// An assembly that is not loaded is referenced by file name, so an AssemblyName of
				// "System.Xml" becomes "System.Xml.dll" for the compiler to resolve.
				foreach (IScriptAssembly assembly in owner.Assemblies)
					AddReference(parameters, assembly.Assembly != null ? assembly.Assembly.Location : assembly.AssemblyName + ".dll");

				// Units are loaded first, then the class that holds the items.
				List<string> sources = new List<string>();
				foreach (IScriptUnit unit in owner.Units)
				{
					// UnitLoad and the owner's OnUnitLoad run for each unit before that unit's
					// ScriptText is read into the sources.
					ScriptUnitArgs args = new ScriptUnitArgs(unit);
					if (UnitLoad != null)
						UnitLoad(this, args);
					owner.OnUnitLoad(args);
					sources.Add(unit.ScriptText);
				}
				StringBuilder members = new StringBuilder();
				foreach (IScriptItem item in owner.Items)
				{
					// An item typed as its object gets that type written in the script's language.
					members.AppendFormat(globalObject, item.Name, item.Obj != null && item.TypeString == item.Obj.GetType().FullName.Replace('+', '.') ?
						codeProvider.GetTypeOutput(new CodeTypeReference(item.Obj.GetType())) : item.TypeString).Append(ScriptConsts.CRLF);
					// References the object's assembly, so the field type written above resolves
					// when compiled.
					if (item.Obj != null)
						AddReference(parameters, item.Obj.GetType().Assembly.Location);
				}
				// The items' class is generated only when there is at least one item.
				if (members.Length > 0)
					sources.Add(String.Format(globalNamespace, ScriptConsts.GlobalClassName, members));

				CompilerResults results;
				// In this branch scriptText is not compiled. ScriptFile comes first, then Files
				// with duplicates skipped, then each unit and the items' class written to a temp
				// file named by its index and the language's extension.
				if (!String.IsNullOrEmpty(owner.ScriptFile))
				{
					// Compiled from the files themselves, so errors and debug symbols name them.
					List<string> fileNames = new List<string>();
					fileNames.Add(owner.ScriptFile);
					foreach (string file in owner.Files)
						if (!fileNames.Contains(file))
							fileNames.Add(file);
					for (int i = 0; i < sources.Count; i++)
					{
						string unitFile = parameters.TempFiles.AddExtension(i + extension);
						File.WriteAllText(unitFile, sources[i]);
						fileNames.Add(unitFile);
					}
					results = codeProvider.CompileAssemblyFromFile(parameters, fileNames.ToArray());
				}
				else
				{
					// From source, the script text goes before the units and the items' class.
					sources.Insert(0, scriptText);
					results = codeProvider.CompileAssemblyFromSource(parameters, sources.ToArray());
				}

				changed = false;
				if (results.Errors.HasErrors)
				{
					List<CompilerError> errors = new List<CompilerError>();
					// Warnings are dropped, so ScriptError receives only the real errors.
					foreach (CompilerError error in results.Errors)
						if (!error.IsWarning)
							errors.Add(error);
					ReportError(new ScriptErrorArgs(errors));
					return;
				}
				scriptAssembly = results.CompiledAssembly;
				if (generateModulesOnDisk)
					executableModulePath = results.PathToAssembly;
			}

			// The items' class holds each item object in a static field of the item's name.
			Type globalClass = scriptAssembly.GetType(language == ScriptLanguage.CSharp ?
				ScriptConsts.CSharpGlobalNamespaceName + "." + ScriptConsts.GlobalClassName : ScriptConsts.GlobalClassName);
			if (globalClass != null)
				foreach (IScriptItem item in owner.Items)
					globalClass.GetField(item.Name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).SetValue(null, item.Obj);

			// Raised only after a compile that succeeded, once the item fields have been filled.
			if (ScriptCompiled != null)
				ScriptCompiled(this, EventArgs.Empty);
			owner.OnScriptCompiled();
		}

		private static void AddReference(CompilerParameters parameters, string assembly)
		{
			// Several items can share one assembly, so each path is added only once.
			if (!parameters.ReferencedAssemblies.Contains(assembly))
				parameters.ReferencedAssemblies.Add(assembly);
		}

		private void ReportError(ScriptErrorArgs e)
		{
			runFailed = true;
			if (ScriptError != null)
				ScriptError(this, e);
			owner.OnScriptError(e);
		}

		/// <summary>
		/// Runs a public static method of the script, or a public method of obj when one is given.
		/// An exception thrown by the method is reported as a script error.
		/// </summary>
		public object Invoke(object obj, string method, object[] args)
		{
			// Returns null when the script does not compile; its errors have already been reported
			// by then.
			if (!InitNew())
				return null;
			if (args == null)
				args = new object[0];
			Type[] argumentTypes = new Type[args.Length];
			// Each argument type is taken from its runtime value, and a null argument gives a null
			// type, which FindMethod treats as a wildcard for any parameter that can hold null.
			for (int i = 0; i < args.Length; i++)
				argumentTypes[i] = args[i] != null ? args[i].GetType() : null;
			MethodInfo methodInfo = FindMethod(obj != null ? obj.GetType() : null, method, argumentTypes);
			if (methodInfo == null)
			{
				ReportError(new ScriptErrorArgs("Method not found: " + method));
				return null;
			}
			// Cleared only once a method has been found, so an earlier failure stays visible when
			// the lookup fails.
			runFailed = false;
			if (ScriptRunning != null)
				ScriptRunning(this, EventArgs.Empty);
			owner.OnScriptRunning();
			try
			{
				return methodInfo.Invoke(methodInfo.IsStatic ? null : obj, args);
			}
			catch (TargetInvocationException e)
			{
				// Only exceptions thrown inside the invoked method are caught; the inner
				// exception's message becomes the script error.
				ReportError(new ScriptErrorArgs(e.InnerException.Message));
				return null;
			}
		}

		public bool TypeHasMethod(Type type, string method, Type[] argumentTypes)
		{
			return InitNew() && FindMethod(type, method, argumentTypes) != null;
		}

		/// <summary>
		/// A null argument type matches any parameter that can hold null.
		/// </summary>
		private MethodInfo FindMethod(Type type, string method, Type[] argumentTypes)
		{
			// Without a type, only static methods are searched, across every type of the script.
			// With a type, instance methods of that one type are searched too.
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
			if (type != null)
				flags |= BindingFlags.Instance;
			if (!CaseSensitive)
				flags |= BindingFlags.IgnoreCase;
			foreach (Type t in type != null ? new Type[] { type } : ScriptTypes)
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (String.Compare(m.Name, method, !CaseSensitive) != 0)
						continue;
					ParameterInfo[] parameters = m.GetParameters();
					if (parameters.Length != argumentTypes.Length)
						continue;
					bool match = true;
					// The first method that matches, in reflection order, is returned. For
					// example, the arguments ("a", null) match Foo(string, object) but not
					// Foo(string, int), because int is a value type.
					for (int i = 0; i < parameters.Length && match; i++)
						match = argumentTypes[i] == null ? !parameters[i].ParameterType.IsValueType
							: parameters[i].ParameterType.IsAssignableFrom(argumentTypes[i]);
					if (match)
						return m;
				}
			return null;
		}

		/// <summary>
		/// Items live in the runner's Items; the host compiles with them.
		/// </summary>
		public void AddNamedItem(string name, string typeString, object obj)
		{
			owner.Items.AddItem(name, typeString, obj);
		}

		public bool RemoveItem(string name)
		{
			int index = owner.Items.FindItem(name);
			if (index >= 0)
				owner.Items.RemoveItem(index);
			return index >= 0;
		}

		/// <summary>
		/// Setting it to true makes the next InitNew compile even when nothing else has changed.
		/// </summary>
		public bool Changed
		{
			get { return changed; }
			set { changed = value; }
		}

		public string ScriptText
		{
			get { return scriptText; }
			set
			{
				// Assigning the same text again does not mark the script for compiling.
				if (scriptText != value)
				{
					scriptText = value;
					changed = true;
				}
			}
		}

		public bool RunFailed
		{
			get { return runFailed; }
		}

		public int LCID
		{
			get { return lcID; }
			set { lcID = value; }
		}

		public ScriptLanguage Language
		{
			get { return language; }
			set
			{
				if (language != value)
				{
					language = value;
					changed = true;
				}
			}
		}

		public IScriptRun ScriptRun
		{
			get { return owner; }
		}

		/// <summary>
		/// Holds only the public static methods that the script's own types declare, and is empty
		/// before a compile succeeds.
		/// </summary>
		public MethodInfo[] ScriptMethods
		{
			get
			{
				List<MethodInfo> methods = new List<MethodInfo>();
				foreach (Type type in ScriptTypes)
					methods.AddRange(type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly));
				return methods.ToArray();
			}
		}

		public Type[] ScriptTypes
		{
			get { return scriptAssembly != null ? scriptAssembly.GetTypes() : new Type[0]; }
		}

		public Module[] ScriptModules
		{
			get { return scriptAssembly != null ? scriptAssembly.GetModules() : new Module[0]; }
		}

		public bool CaseSensitive
		{
			// Only VB matches method names without regard to case.
			get { return language != ScriptLanguage.VB; }
		}

		public string ExecutableModulePath
		{
			get { return executableModulePath; }
		}

		public bool GenerateModulesOnDisk
		{
			get { return generateModulesOnDisk; }
			set
			{
				if (generateModulesOnDisk != value)
				{
					generateModulesOnDisk = value;
					changed = true;
				}
			}
		}

		public string ModulesDirectoryPath
		{
			get { return modulesDirectoryPath; }
			set
			{
				// Unlike the other setters, this one marks the script changed even when the value
				// is the same. A null or empty value makes the next on-disk compile create a fresh
				// temp directory.
				modulesDirectoryPath = value;
				changed = true;
			}
		}
	}
}
