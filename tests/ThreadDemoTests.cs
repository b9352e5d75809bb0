/*
 * Runs the thread demo form through one sort on the UI thread and checks that its script compiled
 * once and all three arrays end sorted.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using VelneNo.Scripter;
using Xunit;

namespace VelneNo.Tests
{
	public class ThreadDemoTests
	{
		/// <summary>
		/// Reads a private instance field by name through reflection.
		/// </summary>
		static object Field(object form, string name)
		{
			return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		[Fact]
		public void StartSortingSortsAllThreeArraysWithOneCompile()
		{
			using (Form form = new VelneNo.Demo.Scripter.ThreadDemo.frmMain())
			{
				int compiles = 0;
				((ScriptRun)Field(form, "srRun")).ScriptCompiled += (s, e) => compiles++;
				form.Show();
				Button start = (Button)Field(form, "btStartSorting");
				start.PerformClick();
				Assert.False(start.Enabled);
				// Pumps the message loop until the form re-enables the button, giving up after two
				// minutes so the next assertion fails instead of hanging.
				DateTime end = DateTime.Now.AddMinutes(2);
				while (!start.Enabled && DateTime.Now < end)
					Application.DoEvents();
				Assert.True(start.Enabled);
				Assert.Equal(1, compiles);
				foreach (string name in new[] { "bubbleArray", "selArray", "quickArray" })
				{
					ArrayList array = (ArrayList)Field(form, name);
					Assert.Equal(85, array.Count);
					for (int i = 1; i < array.Count; i++)
						Assert.True((int)array[i - 1] <= (int)array[i], name + " is not sorted");
				}
			}
		}
	}
}
