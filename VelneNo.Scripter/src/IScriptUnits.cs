/*
 * A list of IScriptUnit entries that are added, found and removed by unit name.
 */
namespace VelneNo.Scripter
{
	public interface IScriptUnits : System.Collections.ICollection,
		System.Collections.Generic.IList<IScriptUnit>
	{
		int AddUnit(string unitName);

		void RemoveUnit(string unitName);

		int FindUnit(string unitName);

		void Add(IScriptUnit Unit);
	}
}
