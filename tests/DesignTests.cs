using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using VelneNo.Scripter;
using Xunit;

namespace VelneNo.Tests
{
	public class DesignTests
	{
		[Fact]
		public void ItemsEditorAddsItemBoundToTheRunnersItems()
		{
			ScriptRun run = new ScriptRun();
			ScriptItem item = Assert.IsType<ScriptItem>(AddAndOk(run, "Items"));
			Component component = new Component();
			item.Obj = component;
			item.RegisterDisposeHandler();
			component.Dispose();
			Assert.DoesNotContain(item, run.Items);
		}

		[Fact]
		public void AssemblyEditorAddsScriptAssembly() => Assert.IsType<ScriptAssembly>(AddAndOk(new ScriptRun(), "Assemblies"));

		[Fact]
		public void UnitsEditorAddsScriptUnit() => Assert.IsType<ScriptUnit>(AddAndOk(new ScriptRun(), "Units"));

		/// <summary>
		/// Edits the property with its own editor as the property grid gets it, clicking Add and
		/// then OK, and returns the one item that is new in the collection afterwards.
		/// </summary>
		static object AddAndOk(ScriptRun run, string property)
		{
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(run)[property];
			UITypeEditor editor = (UITypeEditor)descriptor.GetEditor(typeof(UITypeEditor));
			Assert.Equal("VelneNo.Scripter.Design", editor.GetType().Assembly.GetName().Name);
			object[] before = ((IEnumerable)descriptor.GetValue(run)).Cast<object>().ToArray();
			EditorHost host = new EditorHost { Instance = run, PropertyDescriptor = descriptor };
			descriptor.SetValue(run, editor.EditValue(host, host, descriptor.GetValue(run)));
			return ((IEnumerable)descriptor.GetValue(run)).Cast<object>().Except(before).Single();
		}

		/// <summary>
		/// The grid's part: context of the edited property and the editor service, whose dialog
		/// clicks Add and OK once it is shown.
		/// </summary>
		class EditorHost : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			public object Instance { get; set; }
			public PropertyDescriptor PropertyDescriptor { get; set; }
			public IContainer Container => null;
			public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
			public bool OnComponentChanging() => true;
			public void OnComponentChanged() { }
			public void CloseDropDown() { }
			public void DropDownControl(Control control) { }

			public DialogResult ShowDialog(Form dialog)
			{
				dialog.Shown += (sender, e) => { Click(dialog, "Add"); Click(dialog, "OK"); };
				return dialog.ShowDialog();
			}

			static void Click(Control parent, string text) =>
				Find(parent, text).PerformClick();

			static Button Find(Control parent, string text) =>
				parent.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text)
				?? parent.Controls.Cast<Control>().Select(c => Find(c, text)).FirstOrDefault(b => b != null);
		}
	}
}
