/*
 * Describes one named object entry, with its type string and a Component reference.
 */
using System.ComponentModel;

namespace VelneNo.Scripter
{
	public interface IScriptItem
	{
		void RegisterDisposeHandler();
		void UnregisterDisposeHandler();

		string Name {get; set;}
		string TypeString {get; set;}
		object Obj {get; set;}
		Component Component {get; set;}
	}
}
