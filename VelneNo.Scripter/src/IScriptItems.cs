/*
 * A list of IScriptItem entries. AddItem returns an int, and entries can be found or removed by
 * index, by object or by name.
 */
namespace VelneNo.Scripter
{
	public interface IScriptItems : System.Collections.ICollection,
		System.Collections.Generic.IList<IScriptItem>
	{
		int AddItem(string name, object obj);

		int AddItem(string name, string typeString, object obj);

		void RemoveItem(int index);
		void RemoveItem(object obj);
		void RemoveItem(string name);

		int FindItem(object obj);
		int FindItem(string name);

		void Add(IScriptItem Item);
	}
}
