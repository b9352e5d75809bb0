/*
 * Declares the front-end contract for loading, running and evaluating scripts. Source can be set
 * as text, as lines, from a file, or from a file list with a search path. Named items, units and
 * assemblies are held as collections. The RunMethod overloads call a method by name, with or
 * without a target object and arguments. The events match those on IScriptHost.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace VelneNo.Scripter
{
	public interface IScriptRun
	{
		void Run();

		void Run(string[] args);

		object RunMethod(string method);

		object RunMethod(string method, object[] args);

		object RunMethod(object obj, string method);

		object RunMethod(object obj, string method, object[] args);

		bool TypeHasMethod(Type type, string method, Type[] argumentTypes);

		object EvaluateExpression(string expression);

		string LoadScript(string FileName);

		void Close();

		void Reset();

		IScriptHost CreateScriptHost();

		string FileName {get; set;}
		string ScriptFile {get; set;}
		IList<string> Files {get; set;}
		string SearchPath {get; set;}
		void AddFile(string name);
		void RemoveFile(string name);

		string ScriptText {get; set;}
		string[] ScriptLines {get; set;}
		string ScriptName {get; set;}
		bool RunFailed {get;}
		object Module {get; set;}
		bool ModalRun {get; set;}
		bool RunInSeparateProcess {get; set;}
		ScriptLanguage Language {get; set;}
		int LCID {get; set;}

		IScriptHost Host {get;}

		IScriptItems Items {get; set;}

		IScriptUnits Units {get; set;}

		IScriptAssemblies Assemblies {get; set;}

		bool CaseSensitive {get;}

		event EventHandler ScriptCompiled;

		event EventHandler ScriptRunning;

		event EventHandler ScriptClosed;

		event ScriptErrorEvent ScriptError;

		event UnitLoadEvent UnitLoad;
	}
}
