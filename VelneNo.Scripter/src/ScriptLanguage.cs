/*
 * Script languages selectable through the Language properties of host and run.
 */
namespace VelneNo.Scripter
{
	public enum ScriptLanguage {
		None,
		VB,
		JScriptNET,
		CSharp
	}
}
