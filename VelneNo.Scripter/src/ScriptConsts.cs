/*
 * Holds the shared text used to build and report on scripts: default names, error messages, the
 * file extensions that pick a language, and String.Format templates. The templates wrap an
 * expression, or global declarations, in compilable VB, JScript .NET or C# source. ScriptUnit is a
 * plain holder for one named unit's script text and resource name. The templates use {0} and {1}
 * as slots and doubled braces for literal braces, so they must be filled with String.Format, not
 * by concatenation.
 */
using System;
using System.Windows.Forms;

namespace VelneNo.Scripter
{
	/// <summary>
	/// ScriptConsts.
	/// </summary>
	public class ScriptConsts
	{
		// common consts
		public static string DefaultMoniker = "ObveToHost://ObveToEngine/Engine";
		public static string DefaultEngineName = "ObveTo_VsaScript";
		public static string DefaultRootNamespace = "ObveTo.VsaScript";
		public static string DefaultScriptBlock = "Script";
		
		public static int SystemLCID = 2048;
		public static string WarnContinue = "Continue executon?";
		public static string ErrScript = "Script Error";
		public static string ErrSource = "at Line:{0}, Char:{1}.";
		public static string ErrInvalidLang = "You need to select valid Language";
		/// <summary>
		/// CR and LF must stay above CRLF, and CRLF above the templates. Static fields are
		/// initialised in textual order, so a template declared earlier would see CRLF as null and
		/// lose its line breaks.
		/// </summary>
		public static char CR =  (char)0x0D;
		public static char LF =  (char)0x0A;
		/// <summary>
		/// The empty string makes this a string concatenation. CR + LF alone would add the two char
		/// codes, 13 + 10, into an int.
		/// </summary>
		public static string CRLF = CR + "" + LF;

		// extensions
		public static string DefaultVBExtension = ".vb";
		/// <summary>
		/// ScriptRun.FileName compares these extensions case-insensitively to choose the language,
		/// so "Main.JS" selects JScript .NET.
		/// </summary>
		public static string DefaultJsExtension = ".js";
		public static string DefaultCsExtension = ".cs";

		public static string VBScriptExpression =	"Public Module Script" + ScriptConsts.CRLF +
			"Public Function Evaluate() as Object" + ScriptConsts.CRLF +
			"Evaluate = {0}" + ScriptConsts.CRLF +
			"End Function" + ScriptConsts.CRLF +
			"End Module";

		public static string JScriptExpression =	"package Script" + ScriptConsts.CRLF +
			"{{" + ScriptConsts.CRLF +
			"\tpublic class Evaluator" + ScriptConsts.CRLF +
			"\t{{" + ScriptConsts.CRLF +
			"\t\tpublic static function Evaluate() : Object" + ScriptConsts.CRLF +
			"\t\t{{" + ScriptConsts.CRLF +
			"\t\t\treturn {0}" + ScriptConsts.CRLF +
			"\t\t}}" + ScriptConsts.CRLF +
			"\t}}" + ScriptConsts.CRLF +
			"}}";

		/// <summary>
		/// With "2 * 3" as {0}, the body becomes "return 2 * 3;" inside Script.Evaluator. The VB
		/// template assigns to Evaluate instead, and the JScript one leaves out the semicolon.
		/// </summary>
		public static string CSharpExpression =		"using System;" + ScriptConsts.CRLF +
			"namespace Script" + ScriptConsts.CRLF +
			"{{" + ScriptConsts.CRLF +
			"\tpublic class Evaluator" + ScriptConsts.CRLF +
			"\t{{" + ScriptConsts.CRLF +
			"\t\tpublic static Object Evaluate()" + ScriptConsts.CRLF +
			"\t\t{{" + ScriptConsts.CRLF +
			"\t\t\treturn {0};" + ScriptConsts.CRLF +
			"\t\t}}" + ScriptConsts.CRLF +
			"\t}}" + ScriptConsts.CRLF +
			"}}";

		// Parts of a Script Class
		public static string VBScriptGlobalNamespace =	"Public Module {0}" + ScriptConsts.CRLF +
			"{1}" + ScriptConsts.CRLF +
			"End Module";

		public static string GlobalClassName = "ScriptGlobalClass";

		
		/// <summary>
		/// Same text as the namespace written literally into CSharpNamespace; the two stay equal
		/// only if both are edited together.
		/// </summary>
		public static string CSharpGlobalNamespaceName = "GlobalScriptSpace";
		/// <summary>
		/// {0} is the name and {1} the type, so Format(VBScriptGlobalObject, "x", "Form") gives
		/// "Public x As Form".
		/// </summary>
		public static string VBScriptGlobalObject = "Public {0} As {1}";


		/// <summary>
		/// {0} is the class name and {1} its body; only the body's first line gets the tab.
		/// </summary>
		public static string JScriptGlobalNamespace =	"public class {0}" + ScriptConsts.CRLF +
			"{{" + ScriptConsts.CRLF +
			"\t{1}" + ScriptConsts.CRLF +
			"}}";
		public static string JScriptGlobalObject = "static var {0} : {1};";


		/// <summary>
		/// {0} names a static class and {1} is its member text. A C# static class accepts only
		/// static members, which CSharpGlobalObject produces.
		/// </summary>
		public static string CSharpNamespace =		"namespace GlobalScriptSpace" + ScriptConsts.CRLF +
			"{{" + ScriptConsts.CRLF +
			"\tpublic static class {0}" + ScriptConsts.CRLF +
			"\t{{" + ScriptConsts.CRLF +
			"\t\t{1}" + ScriptConsts.CRLF +
			"\t}}" + ScriptConsts.CRLF +
			"}}";
		/// <summary>
		/// The slots appear in reverse textual order, so Format(..., "x", "Form") gives "public
		/// static Form x;".
		/// </summary>
		public static string CSharpGlobalObject = "public static {1} {0};";

		/// <summary>
		/// The method name EvaluateExpression invokes; it has to match the method name in all three
		/// expression templates.
		/// </summary>
		public static string EvaluateMethod = "Evaluate";

	}

	/// <summary>
	/// ScriptUnit.
	/// </summary>
	public class ScriptUnit : IScriptUnit
	{
		private string										unitName = String.Empty;
		private string										scriptText = String.Empty;
		private string										resourceName = String.Empty;


		/// <summary>
		/// No validation is done: null or empty names are stored as given.
		/// </summary>
		public ScriptUnit(string UnitName)
		{
			unitName = UnitName;
		}

		public ScriptUnit() : this(String.Empty)
		{
		}

		public virtual string UnitName
		{
			get
			{
				return (unitName);
			}
			set
			{
				unitName = value;
			}
		}

		public virtual string ResourceName
		{
			get
			{
				return resourceName;
			}
			set
			{
				resourceName = value;
			}
		}

		public virtual string ScriptText
		{
			get
			{
				return scriptText;
			}
			set
			{
				scriptText = value;
			}
		}

	}
}
