/*
 * Checks that resetting the package's toolbox defaults removes the category's old items and its
 * Visual Studio tab while leaving other categories. In-memory toolbox services are registered in
 * the package's service container before the reset, so the reset acts on them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Microsoft.VisualStudio.Shell.Interop;
using VelneNo.Scripter.ToolboxControlsInstaller.Evaluation;
using VelneNo.Scripter.ToolboxControlsInstaller.Example;
using Xunit;

namespace VelneNo.Tests
{
	public class ToolboxTests
	{
		[Fact]
		public void ToolboxInitialisationRemovesOldCategoryItemsAndTab()
		{
			const string category = "Example Scripter (Evaluation Version)";
			MemoryToolboxService toolbox = new MemoryToolboxService();
			MemoryVsToolbox vsToolbox = new MemoryVsToolbox();
			// Two distinct items let the test tell removal by category apart from clearing the
			// whole toolbox.
			ToolboxItem old = new ToolboxItem(typeof(Component)), other = new ToolboxItem(typeof(Container));
			toolbox.AddToolboxItem(old, category);
			toolbox.AddToolboxItem(other, "Other");
			vsToolbox.AddTab(category);
			PackageToolbox package = new PackageToolbox();
			((IServiceContainer)package).AddService(typeof(IToolboxService), toolbox);
			((IServiceContainer)package).AddService(typeof(IVsToolbox), vsToolbox);
			try
			{
				((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
			}
			catch (NotImplementedException)
			{
				// Mono's ToolboxService.GetToolboxItems, called after the removal.
			}
			// These asserts run even when the reset threw, because the removal has already
			// happened by then.
			Assert.DoesNotContain(toolbox.Items, i => i.Item == old);
			Assert.Contains(toolbox.Items, i => i.Item == other);
			Assert.Empty(vsToolbox.Tabs);
		}
	}
}
