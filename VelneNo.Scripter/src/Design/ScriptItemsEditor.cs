/*
 * Lets the Windows Forms designer edit a ScriptItems collection one item at a time.
 */
using System;

namespace VelneNo.Scripter.Design
{
	/// <summary>
	/// ScriptItemsEditor
	/// </summary>
	public class ScriptItemsEditor : System.ComponentModel.Design.CollectionEditor
	{
		public ScriptItemsEditor(Type type) : base(typeof(ScriptItems))
		{
		}

		protected override object CreateInstance(Type itemType)
		{
			// The edited object must implement IScriptRun, or the cast throws. Each new item is
			// given that object's Items collection.
			return new ScriptItem((((IScriptRun)(this.Context.Instance)).Items));
		}

		protected override bool CanSelectMultipleInstances()
		{
			return false;
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(ScriptItem);
		}
	}
}
