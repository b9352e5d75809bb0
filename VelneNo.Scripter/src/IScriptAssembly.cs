using System.Reflection;

namespace VelneNo.Scripter
{
	/// <summary>
	/// An assembly referenced by the script, by name; Assembly is the loaded one, when found.
	/// </summary>
	public interface IScriptAssembly
	{
		string AssemblyName {get; set;}
		Assembly Assembly {get;}
	}
}
