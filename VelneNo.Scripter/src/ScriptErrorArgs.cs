/*
 * Handler signature for ScriptError events, which receive a ScriptErrorArgs.
 */
namespace VelneNo.Scripter
{
	public delegate void ScriptErrorEvent(object sender, ScriptErrorArgs e);
}
