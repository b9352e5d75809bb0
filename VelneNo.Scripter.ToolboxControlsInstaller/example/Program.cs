/*
 * Runs PackageToolbox against the in-memory toolboxes in place of Visual Studio. It seeds them
 * with a ScriptRun item and a tab under the evaluation category, as an earlier install would leave
 * them. It then registers both as services on the package, asks the package to reset its toolbox
 * items, and prints the toolbox before and after. If the package calls a member the in-memory
 * toolboxes don't implement, the NotImplementedException is caught, and the state at that point is
 * printed along with the exception.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;

using Microsoft.VisualStudio.Shell.Interop;
using VelneNo.Scripter.ToolboxControlsInstaller.Evaluation;

namespace VelneNo.Scripter.ToolboxControlsInstaller.Example
{
    /// <summary>
    /// Plays Visual Studio's part: gives PackageToolbox a toolbox holding an item and a tab of an
    /// earlier install, raises toolbox initialisation and prints what the toolbox holds.
    /// </summary>
    static class Program
    {
        const string CategoryName = "Example Scripter (Evaluation Version)";

        static void Main()
        {
            MemoryToolboxService toolbox = new MemoryToolboxService();
            MemoryVsToolbox vsToolbox = new MemoryVsToolbox();
            toolbox.AddToolboxItem(new ToolboxItem(typeof(ScriptRun)), CategoryName);
            vsToolbox.AddTab(CategoryName);
            Print("Before", toolbox, vsToolbox);

            PackageToolbox package = new PackageToolbox();
            ((IServiceContainer)package).AddService(typeof(IToolboxService), toolbox);
            ((IServiceContainer)package).AddService(typeof(IVsToolbox), vsToolbox);
            try
            {
                ((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
            }
            catch (NotImplementedException e)
            {
                Print("Stopped", toolbox, vsToolbox);
                Console.WriteLine("Stopped by: " + e);
                return;
            }
            Print("After", toolbox, vsToolbox);
        }

        static void Print(string title, MemoryToolboxService toolbox, MemoryVsToolbox vsToolbox)
        {
            // A null SelectedCategory prints as nothing, because string concatenation treats null
            // as empty.
            Console.WriteLine(title + ": tabs [" + string.Join(", ", vsToolbox.Tabs) + "], selected category " + toolbox.SelectedCategory + ", items:");
            // Items are listed in insertion order, each as its category followed by the item's
            // type name.
            foreach ((string category, ToolboxItem item) in toolbox.Items)
            {
                Console.WriteLine("  " + category + ": " + item.TypeName);
            }
        }
    }
}
