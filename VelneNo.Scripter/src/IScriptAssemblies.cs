/*
 * A list of script assemblies that can also add, find and remove assemblies by name, and add a
 * default set.
 */
namespace VelneNo.Scripter
{
	public interface IScriptAssemblies : System.Collections.ICollection,
		System.Collections.Generic.IList<IScriptAssembly>
	{
		int AddAssembly(string assemblyName);

		void RemoveAssembly(string assemblyName);

		int FindAssembly(string assemblyName);

		void AddDefaultAssemblies();

		void Add(IScriptAssembly Assembly);
	}
}
