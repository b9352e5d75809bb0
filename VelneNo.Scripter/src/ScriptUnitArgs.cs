/*
 * Handler signature for UnitLoad events, which receive a ScriptUnitArgs.
 */
namespace VelneNo.Scripter
{
	public delegate void UnitLoadEvent(object sender, ScriptUnitArgs e);
}
