/*
 * Keeps the named objects given to a script runner. ScriptItems is the list. It refuses a second
 * item with an existing name, and marks the owning runner's host as changed whenever it actually
 * adds or removes an item. Each ScriptItem holds a name, an object and an optional type text. When
 * its object is a Component, adding the item to the list hooks the component's Disposed event, so
 * disposing the component removes the item from its owning list again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VelneNo.Scripter
{
	/// <summary>
	/// The items of a runner. Names are matched ignoring case, and a change reaches the runner's
	/// host so the script is compiled again with the new items.
	/// </summary>
	public class ScriptItems : List<IScriptItem>,
		   IScriptItems
	{
		private IScriptRun									owner;

		public ScriptItems(IScriptRun owner)
		{
			this.owner = owner;
		}

		public ScriptItems() : this(null)
		{
		}

		private void OnChanged()
		{
			// Skipped when there is no owner or host, so a list built with the parameterless
			// constructor never signals a change.
			if (owner != null && owner.Host != null)
				owner.Host.Changed = true;
		}

		public virtual int AddItem(string name, object obj)
		{
			return AddItem(name, null, obj);
		}

		public virtual int AddItem(string name, string typeString, object obj)
		{
			// The new item's owner is this list, which lets its Disposed handler remove it from
			// this list later.
			ScriptItem item = new ScriptItem(this);
			item.Name = name;
			item.TypeString = typeString;
			item.Obj = obj;
			// Add ignores a name already present. In that case the object is not stored, and the
			// returned index is that of the older item with that name.
			Add(item);
			return FindItem(name);
		}

		public virtual void RemoveItem(int index)
		{
			// Unhooks the Disposed handler before removing, so disposing the component later no
			// longer reaches this list. An index out of range throws here, before anything is
			// changed.
			this[index].UnregisterDisposeHandler();
			RemoveAt(index);
			OnChanged();
		}

		public virtual void RemoveItem(object obj)
		{
			// Compares objects by reference, so only the first item holding this exact object is
			// removed.
			int itemIndex = FindItem(obj);
			if (itemIndex >= 0)
				RemoveItem(itemIndex);
		}

		public virtual void RemoveItem(string name)
		{
			int itemIndex = FindItem(name);
			if (itemIndex >= 0)
				RemoveItem(itemIndex);
		}

		public virtual int FindItem(object obj)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Obj == obj)
					return i;
			}
			return -1;
		}

		public virtual int FindItem(string name)
		{
			for (int i = 0; i < Count; i++)
			{
				// Compare with ignoreCase true uses the current culture; two null names compare
				// equal.
				if (String.Compare(this[i].Name, name, true) == 0)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// An item whose name is already present, ignoring case, is ignored.
		/// </summary>
		public new void Add(IScriptItem Item)
		{
			if (this.FindItem(Item.Name) >= 0)
				return;
			// Only a newly added item gets its Disposed hook and the change mark.
			base.Add(Item);
			Item.RegisterDisposeHandler();
			OnChanged();
		}
	}

	/// <summary>
	/// ScriptItem.
	/// </summary>
	public class ScriptItem : IScriptItem
	{
		private IScriptItems								owner;
		private string										name = String.Empty;
		private string										typeString = null;
		private object										obj = null;
		private Component									component = null;

		public ScriptItem(IScriptItems owner)
		{
			this.owner = owner;
		}

		public ScriptItem() : this(null)
		{
		}

		/// <summary>
		/// With a ScriptItems owner, removing by the object goes through RemoveItem(int), which
		/// also unhooks this handler and marks the host changed.
		/// </summary>
		private void ComponentDisposed(object sender, EventArgs e)
		{
			if (owner != null)
				owner.RemoveItem(obj);
		}

		public void RegisterDisposeHandler()
		{
			// component is set only through Obj or Component. An item whose object isn't a
			// Component has none and is never hooked.
			if (component != null)
				component.Disposed += new EventHandler(ComponentDisposed);
		}

		public void UnregisterDisposeHandler()
		{
			// Removal with a new delegate works because delegates for the same method and target
			// compare equal.
			if (component != null)
				component.Disposed -= new EventHandler(ComponentDisposed);
		}

		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// Without a type text of its own, the item's type is that of its object.
		/// </summary>
		public virtual string TypeString
		{
			get
			{
				// Example: an object of nested type Outer.Inner has the FullName Outer+Inner,
				// returned as Outer.Inner. An explicit type text always wins. With neither a type
				// text nor an object, the stored null or empty text is returned.
				if (String.IsNullOrEmpty(typeString) && obj != null)
					return obj.GetType().FullName.Replace('+', '.');
				return typeString;
			}
			set
			{
				typeString = value;
			}
		}

		public virtual object Obj
		{
			get
			{
				return obj;
			}
			set
			{
				// Setting Obj also resets Component, and an object that isn't a Component clears
				// it to null. Set it before the item joins a list: the Disposed hook is made on
				// the component present at Add, and this setter does not move it.
				obj = value;
				Component = value as Component;
			}
		}

		[Browsable(false)]
		public virtual Component Component
		{
			get
			{
				return component;
			}
			set
			{
				// Sets only the field; the Disposed hook is added or removed solely by the two
				// handler methods above.
				component = value;
			}
		}
	}
}
