/*
 * Supplies the event arguments and the collection used for script units and errors. ScriptUnitArgs
 * carries one unit plus a Handled flag that a UnitLoad handler can set. ScriptErrorArgs carries
 * either an error list or a single message, plus a Handled flag the error handler sets.
 * ScriptUnits is a list of units that finds names, and ignores duplicates, case-insensitively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;

namespace VelneNo.Scripter
{
	/// <summary>
	/// ScriptUnitArgs
	/// </summary>
	public class ScriptUnitArgs : EventArgs
	{
		IScriptUnit									scriptUnit;
		bool										handled;

		public ScriptUnitArgs(IScriptUnit scriptUnit)
		{
			this.scriptUnit = scriptUnit;
		}

		public IScriptUnit ScriptUnit
		{
			get
			{
				return this.scriptUnit;
			}
		}

		public bool Handled
		{
			get
			{
				return handled;
			}
			set
			{
				handled = value;
			}
		}
	}

	public class ScriptErrorArgs : EventArgs
	{
		private bool								handled;
		private IList								errors;
		private string								errorMessage = String.Empty;
	
		/// <summary>
		/// Only the first error's text becomes ErrorMessage, and an empty list leaves it empty. A
		/// null list throws here when Count is read.
		/// </summary>
		public ScriptErrorArgs(IList errors)
		{
			this.errors = errors;
			if (errors.Count > 0)
			{
				errorMessage = errors[0].ToString();
			}
		}

		/// <summary>
		/// With this constructor, Errors stays null.
		/// </summary>
		public ScriptErrorArgs(string errorMessage)
		{
			this.errorMessage = errorMessage;
		}

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}

		public bool Handled
		{
			get
			{
				return handled;
			}
			set
			{
				handled = value;
			}
		}

		public IList Errors
		{
			get
			{
				return this.errors;
			}
		}
	}

	public class ScriptUnits : List<IScriptUnit>,
		   IScriptUnits
	{
		public ScriptUnits()
		{
		}

		/// <summary>
		/// Returns the index of the entry with this name; when one already existed, that existing
		/// index is returned and the new unit is dropped.
		/// </summary>
		public virtual int AddUnit(string UnitName)
		{
			Add(new ScriptUnit(UnitName));
			return FindUnit(UnitName);
		}

		public virtual void RemoveUnit(string UnitName)
		{
			// find index to remove by item name
			int itemIndex = FindUnit(UnitName);
			if (itemIndex >= 0)
				RemoveAt(itemIndex);
		}

		/// <summary>
		/// Linear, case-insensitive scan that returns -1 when the name is absent.
		/// </summary>
		public virtual int FindUnit(string UnitName)
		{
			for (int compilationUnitIndex = 0; compilationUnitIndex < Count; compilationUnitIndex++)
			{
				if (String.Compare(this[compilationUnitIndex].UnitName, UnitName, true) == 0)
					return compilationUnitIndex;
			}
			return -1;
		}

		/// <summary>
		/// Hides List.Add by name only, so the duplicate check runs only for calls made through the
		/// ScriptUnits type.
		/// </summary>
		public new void Add(IScriptUnit Unit)
		{
			if (this.FindUnit(Unit.UnitName) >= 0)
				return;
			else
				base.Add(Unit);
		}
	}


}
