/*
 * Names one script unit with its resource name and source text.
 */
namespace VelneNo.Scripter
{
	public interface IScriptUnit {
		string UnitName {get; set;}
		string ResourceName {get; set;}
		string ScriptText {get; set;}
	}
}
