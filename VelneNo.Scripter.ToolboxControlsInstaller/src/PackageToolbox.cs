/*
 * Rebuilds this package's Visual Studio toolbox category when the toolbox is first set up or
 * upgraded. The constructor hooks one handler to both events, and Dispose unhooks it. The handler
 * deletes the category's items and tab, then re-adds every toolbox item from the assembly defining
 * ScriptRun and selects the category.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Drawing.Design;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace VelneNo.Scripter.ToolboxControlsInstaller.Evaluation
{
    [DefaultRegistryRoot("Software\\Microsoft\\VisualStudio\\8.0")]
    [ProvideLoadKey("Standard", "1.0", "Scripter .NET - Evaluation", "Example Software Corp", 150)]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolboxItems(1)]
    [Guid("4E61E130-DAFE-4dda-BAA3-3F9D0529DCE1")]
    public class PackageToolbox : Package
    {

        const string CategoryName = "Example Scripter (Evaluation Version)";

        public PackageToolbox()
        {
            base.ToolboxInitialized +=new EventHandler(OnRefreshToolbox);
            base.ToolboxUpgraded += new EventHandler(OnRefreshToolbox);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same instance method compares equal, so this removes the
                // constructor's handler.
                base.ToolboxInitialized -= new EventHandler(OnRefreshToolbox);
                base.ToolboxUpgraded -= new EventHandler(OnRefreshToolbox);
            }
            base.Dispose(disposing);
        }

        private void OnRefreshToolbox(object sender, EventArgs e)
        {
            IToolboxService tbs = GetService(typeof(IToolboxService)) as IToolboxService;
            IVsToolbox tb = GetService(typeof(IVsToolbox)) as IVsToolbox;

            if (tbs != null)
            {
                // Clearing first keeps repeated runs from duplicating items.
                foreach (ToolboxItem item in tbs.GetToolboxItems(CategoryName))
                {
                    tbs.RemoveToolboxItem(item);
                }
            }

            if (tb != null)
            {
                tb.RemoveTab(CategoryName);
            }


            {
                // Without IToolboxService nothing is re-added, so the removed tab stays gone.
                if (tbs != null)
                {

                    Assembly asmComponents = typeof(ScriptRun).Assembly;

                    foreach (ToolboxItem item in ToolboxService.GetToolboxItems(asmComponents, null))
                    {
                        tbs.AddToolboxItem(item, CategoryName);
                    }


                    tbs.SelectedCategory = CategoryName;
                    tbs.Refresh();
                }
            }

        }
    }
}
