/*
 * Declares the contract for a script host: script text and a language go in, and the compiled
 * methods, types and modules come back as reflection arrays. Callers can add or remove named
 * objects, and they are told about compile, run, close, error and unit-load steps through events.
 * IScriptRun exposes one of these hosts through its Host property.
 */
using System;
using System.Reflection;

namespace VelneNo.Scripter
{
	public interface IScriptHost
	{
		void Close();
		void Reset();
		bool InitNew();
		object Invoke(object obj, string method, object[] args);
		bool TypeHasMethod(Type type, string method, Type[] argumentTypes);

		/// <summary>
		/// Takes the same name, type string and object that IScriptItems.AddItem accepts.
		/// </summary>
		void AddNamedItem(string name, string typeString, object obj);

		bool Changed{get; set;}
		bool RemoveItem(string name);
		string ScriptText {get; set;}
		bool RunFailed{get;}
		int LCID {get; set;}
		ScriptLanguage Language {get; set;}
		IScriptRun ScriptRun {get;}
		MethodInfo[] ScriptMethods {get;}
		Type[] ScriptTypes {get;}
		Module[] ScriptModules {get;}
		bool CaseSensitive {get;}
		string ExecutableModulePath {get;}

		bool GenerateModulesOnDisk {get; set;}

		string ModulesDirectoryPath {get; set;}

		event EventHandler ScriptCompiled;

		event EventHandler ScriptRunning;

		event EventHandler ScriptClosed;

		event ScriptErrorEvent ScriptError;

		event UnitLoadEvent UnitLoad;
	}
}
