/*
 * Two in-memory imitations of Visual Studio's toolbox services, so toolbox setup code can run
 * without the IDE and be checked afterwards. MemoryToolboxService keeps (category, item) pairs in
 * a public list that items are added to, listed from by category, and removed from.
 * MemoryVsToolbox keeps tab names in a public list. Callers read both lists directly to see what
 * was done. Every other interface member throws NotImplementedException, so any other call stops
 * the caller with that exception, which the example's Main catches and reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;

using Microsoft.VisualStudio.Shell.Interop;
using IDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;

namespace VelneNo.Scripter.ToolboxControlsInstaller.Example
{
    /// <summary>
    /// Visual Studio's toolbox kept in a list; only what PackageToolbox calls is implemented.
    /// </summary>
    public class MemoryToolboxService : IToolboxService
    {
        /// <summary>
        /// Kept in insertion order. AddToolboxItem does no duplicate check, so the same item can be
        /// listed twice, under one category or under several.
        /// </summary>
        public readonly List<(string Category, ToolboxItem Item)> Items = new List<(string, ToolboxItem)>();

        /// <summary>
        /// Only stored and read back. Nothing in this class sets it, so it stays null until the
        /// code being run assigns it.
        /// </summary>
        public string SelectedCategory { get; set; }
        /// <summary>
        /// The tuple puts the category first, the reverse of the argument order.
        /// </summary>
        public void AddToolboxItem(ToolboxItem toolboxItem, string category) => Items.Add((category, toolboxItem));
        /// <summary>
        /// Matches the category by exact, case-sensitive string equality. An unknown category gives
        /// an empty collection rather than an error.
        /// </summary>
        public ToolboxItemCollection GetToolboxItems(string category) =>
            new ToolboxItemCollection(Items.Where(i => i.Category == category).Select(i => i.Item).ToArray());
        /// <summary>
        /// Removes every entry holding this item, whatever its category. An item that isn't present
        /// leaves the list unchanged without error.
        /// </summary>
        public void RemoveToolboxItem(ToolboxItem toolboxItem) => Items.RemoveAll(i => i.Item == toolboxItem);
        /// <summary>
        /// Does nothing, because there is no display to update; the call succeeds instead of
        /// throwing.
        /// </summary>
        public void Refresh() { }

        /// <summary>
        /// From here down every member throws NotImplementedException, so a call to any of them
        /// ends the caller's operation with that exception.
        /// </summary>
        public CategoryNameCollection CategoryNames => throw new NotImplementedException();
        public void AddCreator(ToolboxItemCreatorCallback creator, string format) => throw new NotImplementedException();
        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) => throw new NotImplementedException();
        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) => throw new NotImplementedException();
        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) => throw new NotImplementedException();
        /// <summary>
        /// Only the overload taking a category stores an item; this one throws.
        /// </summary>
        public void AddToolboxItem(ToolboxItem toolboxItem) => throw new NotImplementedException();
        public ToolboxItem DeserializeToolboxItem(object serializedObject) => throw new NotImplementedException();
        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) => throw new NotImplementedException();
        public ToolboxItem GetSelectedToolboxItem() => throw new NotImplementedException();
        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) => throw new NotImplementedException();
        public ToolboxItemCollection GetToolboxItems() => throw new NotImplementedException();
        public ToolboxItemCollection GetToolboxItems(IDesignerHost host) => throw new NotImplementedException();
        /// <summary>
        /// Only the overload taking just a category is implemented; passing a designer host throws.
        /// </summary>
        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) => throw new NotImplementedException();
        public bool IsSupported(object serializedObject, IDesignerHost host) => throw new NotImplementedException();
        public bool IsSupported(object serializedObject, ICollection filterAttributes) => throw new NotImplementedException();
        public bool IsToolboxItem(object serializedObject) => throw new NotImplementedException();
        public bool IsToolboxItem(object serializedObject, IDesignerHost host) => throw new NotImplementedException();
        public void RemoveCreator(string format) => throw new NotImplementedException();
        public void RemoveCreator(string format, IDesignerHost host) => throw new NotImplementedException();
        /// <summary>
        /// Removing from one named category throws. The overload without a category removes the
        /// item from all categories.
        /// </summary>
        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) => throw new NotImplementedException();
        public void SelectedToolboxItemUsed() => throw new NotImplementedException();
        public object SerializeToolboxItem(ToolboxItem toolboxItem) => throw new NotImplementedException();
        public bool SetCursor() => throw new NotImplementedException();
        public void SetSelectedToolboxItem(ToolboxItem toolboxItem) => throw new NotImplementedException();
    }

    /// <summary>
    /// Visual Studio's toolbox tabs kept in a list; only AddTab and RemoveTab are implemented.
    /// </summary>
    public class MemoryVsToolbox : IVsToolbox
    {
        /// <summary>
        /// Tab names in insertion order. AddTab does not check for a repeat, so one name can appear
        /// twice.
        /// </summary>
        public readonly List<string> Tabs = new List<string>();

        /// <summary>
        /// Returns 0, the COM success code, in every case, including a repeated name.
        /// </summary>
        public int AddTab(string lpszTab) { Tabs.Add(lpszTab); return 0; }
        /// <summary>
        /// List.Remove drops only the first matching name and does nothing if none matches; either
        /// way it returns 0.
        /// </summary>
        public int RemoveTab(string lpszTab) { Tabs.Remove(lpszTab); return 0; }

        /// <summary>
        /// All the remaining members throw NotImplementedException instead of returning a COM error
        /// code.
        /// </summary>
        public int SetCursor() => throw new NotImplementedException();
        public int GetData(out IDataObject ppDO) => throw new NotImplementedException();
        public int DataUsed() => throw new NotImplementedException();
        public int GetFrame(out IVsWindowFrame ppWindowFrame) => throw new NotImplementedException();
        public int AddItem(IDataObject pDO, TBXITEMINFO[] ptif, string lpszTab) => throw new NotImplementedException();
        public int RemoveItem(IDataObject pDO) => throw new NotImplementedException();
        public int RegisterDataProvider(IVsToolboxDataProvider pDP, out uint pdwProvider) => throw new NotImplementedException();
        public int UnregisterDataProvider(uint dwProvider) => throw new NotImplementedException();
        public int GetTab(out string pbstrTab) => throw new NotImplementedException();
        public int SelectTab(string lpszTab) => throw new NotImplementedException();
        public int EnumTabs(out IEnumToolboxTabs pEnum) => throw new NotImplementedException();
        public int SelectItem(IDataObject pDO) => throw new NotImplementedException();
        public int EnumItems(string lpszTab, out IEnumToolboxItems pEnum) => throw new NotImplementedException();
        public int SetItemInfo(IDataObject pDO, TBXITEMINFO[] ptif) => throw new NotImplementedException();
        public int AddActiveXItem(ref Guid clsid, string lpszTab, IVsHierarchy pHierarchy) => throw new NotImplementedException();
        public int UpdateToolboxUI() => throw new NotImplementedException();
        public int AddItemFromFile(string pszFilename, IVsHierarchy pHierSource, out int pfItemAdded) => throw new NotImplementedException();
        public int IsCurrentUser(IVsToolboxUser pUser, out int pfCurrent) => throw new NotImplementedException();
        /// <summary>
        /// Only plain AddTab is implemented; adding a tab with a view throws.
        /// </summary>
        public int AddTabEx(string lpszTab, VSTBXTABVIEW tv) => throw new NotImplementedException();
        public int SetTabView(string lpszTab, VSTBXTABVIEW tv) => throw new NotImplementedException();
        public int GetTabView(string lpszTab, VSTBXTABVIEW[] ptv) => throw new NotImplementedException();
    }
}
