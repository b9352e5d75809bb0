/*
 * Design-time collection editors for script assemblies, script items and script units. Each fixes
 * its collection type and item type, and allows only one item to be selected at a time in the
 * editor list.
 */
using System;
  

namespace VelneNo.Scripter.Design
{
    public class ScriptAssemblyEditor : System.ComponentModel.Design.CollectionEditor
    {
        /// <summary>
        /// The type argument is ignored, so the base editor is always bound to ScriptAssemblies.
        /// </summary>
        public ScriptAssemblyEditor(Type type) :
            base(typeof(ScriptAssemblies))
        { }

        protected override object CreateInstance(Type itemType)
        {
            return new ScriptAssembly();
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        /// <summary>
        /// The item type is fixed here rather than taken from the collection's indexer, so Add
        /// creates only ScriptAssembly.
        /// </summary>
        protected override Type CreateCollectionItemType()
        {
            return typeof(ScriptAssembly);
        }
    }

    public class ScriptItemsEditor : System.ComponentModel.Design.CollectionEditor
    {
        public ScriptItemsEditor(Type type) :
            base(typeof(ScriptItems))
        { }

        protected override object CreateInstance(Type itemType)
        {
            // Context.Instance, the object being edited, must implement IScriptRun or the cast
            // throws; the new item receives that object's Items.
            return new ScriptItem(((IScriptRun)Context.Instance).Items);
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

    public class ScriptUnitsEditor : System.ComponentModel.Design.CollectionEditor
    {
        public ScriptUnitsEditor(Type type) :
            base(typeof(ScriptUnits))
        { }

        protected override object CreateInstance(Type itemType)
        {
            return new ScriptUnit();
        }

        protected override bool CanSelectMultipleInstances()
        {
            return false;
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(ScriptUnit);
        }
    }
}
