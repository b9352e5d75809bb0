/*
 * Lets the Windows Forms designer edit a ScriptAssemblies collection one item at a time. Each
 * added item is a new ScriptAssembly with an empty name, which resolves no Assembly until a name
 * is set.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Windows.Forms.Design.Behavior;

namespace VelneNo.Scripter.Design
{
	/// <summary>
	/// Summary description for ScriptAssemblyEditor.
	/// </summary>
	public class ScriptAssemblyEditor : System.ComponentModel.Design.CollectionEditor
	{
		public ScriptAssemblyEditor(Type type) : base(typeof(ScriptAssemblies))
		{
		}

		protected override object CreateInstance(Type itemType)
		{
			return new ScriptAssembly();
		}

		protected override bool CanSelectMultipleInstances()
		{
			return false;
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(ScriptAssembly);
		}
	}
}
