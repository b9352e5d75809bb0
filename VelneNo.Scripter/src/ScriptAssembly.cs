/*
 * Keeps the list of assemblies a script may use: each entry is an assembly name plus the matching
 * loaded Assembly, if there is one. ScriptAssemblies ignores a second entry whose name differs
 * only by case, and finds entries by the same case-insensitive match. ScriptAssembly resolves its
 * Assembly when it is built, and again whenever its name changes. It searches only assemblies
 * already loaded in the current AppDomain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace VelneNo.Scripter
{
	/// <summary>
	/// Summary description for IScriptAssemblies.
	/// </summary>
	public class ScriptAssemblies : List<IScriptAssembly>,
		   IScriptAssemblies
	{
		/// <summary>
		/// Returns the index of the entry with this name. If such an entry already existed, Add
		/// ignores the new one and the existing index is returned.
		/// </summary>
		public virtual int AddAssembly(string assemblyName)
		{
			Add(new ScriptAssembly(assemblyName));
			return FindAssembly(assemblyName);
		}

		public virtual void RemoveAssembly(string assemblyName)
		{
			// find index to remove by item name
			int itemIndex = FindAssembly(assemblyName);

			if (itemIndex >= 0)
				RemoveAt(itemIndex);
		}

		/// <summary>
		/// Linear, case-insensitive scan that returns -1 when the name is absent.
		/// </summary>
		public virtual int FindAssembly(string assemblyName)
		{
			for (int i = 0; i < Count; i++)
			{
				if (String.Compare(this[i].AssemblyName, assemblyName, true) == 0)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Clears first, so any entries the user added are dropped and exactly these four remain,
		/// in this order.
		/// </summary>
		public virtual void AddDefaultAssemblies()
		{
			Clear();
			AddAssembly("mscorlib");
			AddAssembly("System");
			AddAssembly("System.Drawing");
			AddAssembly("System.Windows.Forms");
		}

		/// <summary>
		/// Hides List.Add by name only, so the duplicate check runs only for calls made through the
		/// ScriptAssemblies type. AddAssembly relies on that check.
		/// </summary>
		public new void Add(IScriptAssembly Assembly)
		{
			if (this.FindAssembly(Assembly.AssemblyName) >= 0)
				return;
			else
				base.Add(Assembly);
		}
	}

	/// <summary>
	/// Summary description for IScriptAssembly.
	/// </summary>
	public class ScriptAssembly : IScriptAssembly
	{
		private string										assemblyName = String.Empty;
		private Assembly									assembly = null;

		public ScriptAssembly(string assemblyName)
		{ 
			this.assemblyName = assemblyName;
			LocateAssembly();
		}

		public ScriptAssembly() : this(String.Empty)
		{
		}
		
		/// <summary>
		/// Nothing is loaded here. If the assembly is not loaded yet, Assembly stays null and the
		/// lookup is not retried unless AssemblyName changes.
		/// </summary>
		protected virtual void LocateAssembly()
		{
			assembly = null;
			if ((assemblyName == null) || (assemblyName == String.Empty))
				return;
			
			// trying to find it among the assemblies that are currently loaded:
			Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly a in loadedAssemblies)
			{
				// Compares only the simple name, ignoring version and culture, so "system" matches
				// System.
				if (String.Compare(a.GetName().Name, assemblyName, true) == 0)
				{
					assembly = a;
					return;
				}
			}
		}

		public virtual string AssemblyName
		{
			get
			{
				return this.assemblyName;
			}
			set
			{
				if (this.assemblyName != value)
				{
					this.assemblyName = value;
					LocateAssembly();
				}
			}
		}

		public virtual Assembly Assembly
		{
			get
			{
				return this.assembly;
			}
		}
	}
}
