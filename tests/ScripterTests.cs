/*
 * Tests ScriptRun on its own, without the demo. It compiles and runs C# and VB text and files, and
 * covers script items, units, assembly references, separate-process runs, threads, events and the
 * error report. NewRun attaches a ScriptError handler that collects each report and marks it
 * handled, so failures show up in the list and in RunFailed. EvaluationCheckTests changes the
 * recorded first-use value and puts it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using VelneNo.Scripter;
using Xunit;

// One test at a time: the programs' windows share one display, and while the evaluation check's
// test records an old first use no other test can make a ScriptRun.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelneNo.Tests
{
	public class ScripterTests
	{
		/// <summary>
		/// Returns the argument count and the joined arguments: { "a", "b" } gives "2:a,b", and a
		/// run with no arguments gives "0:".
		/// </summary>
		const string CsMain = "public class Program { public static object Main(string[] args) { return args.Length + \":\" + string.Join(\",\", args); } }";

		static ScriptRun NewRun(ScriptLanguage language, string text, List<ScriptErrorArgs> errors)
		{
			ScriptRun run = new ScriptRun { Language = language, ScriptText = text };
			run.ScriptError += (s, e) => { errors.Add(e); e.Handled = true; };
			return run;
		}

		/// <summary>
		/// Creates a folder with a random name under the temp path; the tests never delete it.
		/// </summary>
		static string TempDir()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		}

		[Fact]
		public void RunsCSharpMainWithArgumentsAndKeepsWhatItReturns()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp, CsMain, errors);
			run.Run(new[] { "a", "b" });
			Assert.Empty(errors);
			Assert.Equal("2:a,b", run.Module);
			Assert.False(run.RunFailed);
			// Module is cleared first so the assertion sees what the second run returns. "0:"
			// shows that Main received an empty array.
			run.Module = null;
			run.Run();
			Assert.Equal("0:", run.Module);
		}

		[Fact]
		public void RunsMainWithoutParametersAndShowsTheFormItReturns()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp,
				"using System.Windows.Forms; public class P { public static Form Main() { return new Form { Text = \"script form\" }; } }", errors);
			run.Run();
			// A returned Form becomes both Module and ModuleOwner and is shown. After ModuleOwner
			// is set to another form, disposing the script's form leaves the owner as Module, and
			// disposing the owner clears it.
			Form form = Assert.IsAssignableFrom<Form>(run.Module);
			Assert.Same(form, run.ModuleOwner);
			Assert.True(form.Visible);
			Form owner = new Form();
			run.ModuleOwner = owner;
			form.Dispose();
			Assert.Same(owner, run.Module);
			owner.Dispose();
			Assert.Null(run.Module);
		}

		[Fact]
		public void CompilesScriptFileWithFilesSoErrorsNameTheFile()
		{
			string dir = TempDir();
			string main = Path.Combine(dir, "main.cs"), other = Path.Combine(dir, "other.cs");
			File.WriteAllText(main, "public class Program { public static object Main(string[] args) { return Helper.Twice(21); } }");
			File.WriteAllText(other, "public class Helper { public static int Twice(int x) { return x * 2; } }");
			var errors = new List<ScriptErrorArgs>();
			// With ScriptFile set, this text is ignored, and errors carry the name of the file
			// that failed.
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "this text is not compiled", errors);
			run.ScriptFile = main;
			run.AddFile(other);
			run.Run();
			Assert.Empty(errors);
			Assert.Equal(42, run.Module);

			File.WriteAllText(other, "public class Helper { public static int Twice(int x) { return y; } }");
			// Changed forces a recompile, since the host is not told that the file changed on
			// disk.
			run.Host.Changed = true;
			run.RunMethod("Main", new object[] { new string[0] });
			Assert.True(run.RunFailed);
			Assert.Contains("other.cs", ((System.CodeDom.Compiler.CompilerError)errors[0].Errors[0]).FileName);
			// A file gone from the disk still leaves the list, with no SearchPath set.
			File.Delete(other);
			run.RemoveFile(other);
			Assert.Empty(run.Files);
		}

		[Fact]
		public void VbScriptUsesItemsByBareNameAndMethodsIgnoreCase()
		{
			var errors = new List<ScriptErrorArgs>();
			ArrayList list = new ArrayList { 3, 1, 2 };
			ScriptRun run = NewRun(ScriptLanguage.VB,
				"Public Module Script\r\nPublic Function Total(factor As Integer) As Integer\r\nDim t As Integer = 0\r\nFor Each o As Object In numbers\r\nt = t + CInt(o) * factor\r\nNext\r\nReturn t\r\nEnd Function\r\nEnd Module", errors);
			// VB reaches the item by its bare name. 3 + 1 + 2 = 6, times 2 gives 12, even with the
			// method name in upper case. The replacing list gives (4 + 5) * 2 = 18.
			run.ScriptItems.AddItem("numbers", list);
			Assert.Equal(12, run.RunMethod("TOTAL", new object[] { 2 }));
			// TypeHasMethod matches parameter types as well as the name, ignoring case in VB.
			Assert.True(run.TypeHasMethod(null, "total", new[] { typeof(int) }));
			Assert.False(run.TypeHasMethod(null, "total", new[] { typeof(string) }));
			run.ScriptItems.RemoveItem("numbers");
			run.ScriptItems.AddItem("numbers", new List<int> { 4, 5 });
			Assert.Equal(18, run.RunMethod("Total", new object[] { 2 }));
			Assert.Empty(errors);
		}

		[Fact]
		public void CSharpMethodNamesAreCaseSensitiveAndAMissingMethodIsAnError()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static int Add(int a, int b) { return a + b; } }", errors);
			Assert.Equal(5, run.RunMethod("Add", new object[] { 2, 3 }));
			// The lower-case name finds nothing in C#: the call returns null, sets RunFailed and
			// reports the name.
			Assert.Null(run.RunMethod("add", new object[] { 2, 3 }));
			Assert.True(run.RunFailed);
			Assert.Contains("add", errors[0].ErrorMessage);
		}

		[Fact]
		public void RunsInASeparateProcessFromTheExecutableOnDisk()
		{
			string dir = TempDir(), output = Path.Combine(dir, "out.txt");
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp,
				"public class P { public static void Main(string[] args) { System.IO.File.WriteAllText(args[0], string.Join(\"|\", args)); } }", errors);
			run.RunInSeparateProcess = true;
			// The modules directory is set on the host before Run so the executable lands in dir.
			// The quoted arguments must arrive unchanged, and the wait allows up to 200 * 100 ms.
			run.CreateScriptHost().ModulesDirectoryPath = dir;
			run.Run(new[] { output, "x", "two words", "say \"hi\"" });
			Assert.Empty(errors);
			Assert.True(run.Host.GenerateModulesOnDisk);
			Assert.Equal(dir, Path.GetDirectoryName(run.Host.ExecutableModulePath));
			for (int i = 0; i < 200 && !File.Exists(output); i++)
				Thread.Sleep(100);
			Assert.Equal(output + "|x|two words|say \"hi\"", File.ReadAllText(output));
			// While in separate-process mode, calling a method directly throws
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => run.RunMethod("Main"));

			run.RunInSeparateProcess = false;
			run.ScriptText = "public class Q { public static void Main(string[] args) { } public static string Who() { return \"Q\"; } }";
			Assert.Equal("Q", run.RunMethod("Who"));
			Assert.Equal(run.Host.ExecutableModulePath, Assert.Single(run.Host.ScriptModules).FullyQualifiedName);
		}

		[Fact]
		public void ThreadsCallingAtOnceShareOneCompile()
		{
			var errors = new List<ScriptErrorArgs>();
			// Square sleeps so the three calls overlap. They still get 4, 9 and 16 from a single
			// compile.
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static int Square(int x) { System.Threading.Thread.Sleep(50); return x * x; } }", errors);
			int compiles = 0;
			run.ScriptCompiled += (s, e) => Interlocked.Increment(ref compiles);
			int[] results = new int[3];
			Thread[] threads = new Thread[3];
			for (int i = 0; i < threads.Length; i++)
			{
				int n = i;
				threads[i] = new Thread(() => results[n] = (int)run.RunMethod("Square", new object[] { n + 2 }));
			}
			foreach (Thread t in threads) t.Start();
			foreach (Thread t in threads) t.Join();
			Assert.Equal(new[] { 4, 9, 16 }, results);
			Assert.Equal(1, compiles);
			Assert.Empty(errors);
		}

		[Fact]
		public void EvaluatesExpressionsInVbAndCSharp()
		{
			ScriptRun run = new ScriptRun { Language = ScriptLanguage.VB };
			// Standard precedence: 3 * 4 first, then 2 + 12 = 14.
			Assert.Equal(14, run.EvaluateExpression("2 + 3 * 4"));
			run.Language = ScriptLanguage.CSharp;
			Assert.Equal("ab", run.EvaluateExpression("\"a\" + \"b\""));
		}

		[Fact]
		public void ItemsAreFoundIgnoringCaseAndADisposedComponentLeaves()
		{
			ScriptRun run = new ScriptRun();
			Panel panel = new Panel();
			object data = new object();
			run.Items.AddItem("Panel", panel);
			// AddItem returns the item's index, and a name that already exists in another case
			// returns that index without adding anything.
			Assert.Equal(1, run.Items.AddItem("data", "System.Object", data));
			Assert.Equal(0, run.Items.AddItem("PANEL", data));
			Assert.Equal(2, ((ICollection)run.Items).Count);
			Assert.Equal("System.Windows.Forms.Panel", run.Items[0].TypeString);
			Assert.Equal(1, run.ScriptItems.FindItem(data));
			// Disposing the panel takes its item out of the list, and RemoveItem ignores case.
			panel.Dispose();
			Assert.Equal(-1, run.Items.FindItem("panel"));
			run.Items.RemoveItem("DATA");
			Assert.Empty(run.Items);
		}

		[Fact]
		public void AnItemAddedAfterACompileIsCompiledIn()
		{
			var errors = new List<ScriptErrorArgs>();
			// The script reads the item as GlobalScriptSpace.ScriptGlobalClass.value. Replacing
			// the item makes the next call see 2, so the change leads to a recompile.
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static object Get() { return GlobalScriptSpace.ScriptGlobalClass.value; } }", errors);
			run.Items.AddItem("value", "System.Object", 1);
			Assert.Equal(1, run.RunMethod("Get"));
			run.Items.RemoveItem("value");
			run.Items.AddItem("value", "System.Object", 2);
			Assert.Equal(2, run.RunMethod("Get"));
		}

		[Fact]
		public void CompileErrorsAndScriptExceptionsAreReported()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static void Main() { undefined(); } }", errors);
			run.Run();
			Assert.True(run.RunFailed);
			Assert.Single(errors);
			Assert.NotEmpty(errors[0].Errors);
			Assert.Contains("undefined", errors[0].ErrorMessage);

			run.ScriptText = "public class S { public static void Fail() { throw new System.InvalidOperationException(\"broken\"); } }";
			Assert.Null(run.RunMethod("Fail"));
			Assert.True(run.RunFailed);
			// For an exception, the report carries its message and no compiler errors.
			Assert.Equal("broken", errors[1].ErrorMessage);
			Assert.Null(errors[1].Errors);

			run.Language = ScriptLanguage.VB;
			run.ScriptText = "Public Module S\r\nSub F()\r\nundefinedName()\r\nEnd Sub\r\nEnd Module";
			run.RunMethod("F");
			System.CodeDom.Compiler.CompilerError vb = (System.CodeDom.Compiler.CompilerError)errors[2].Errors[0];
			Assert.Equal("BC30451: 3", vb.ErrorNumber + ": " + vb.Line);
			Assert.StartsWith("'undefinedName' is not declared", vb.ErrorText);
		}

		[Fact]
		public void UnitsAreCompiledWithTheScriptAfterUnitLoad()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static int Get() { return Unit.Value; } }", errors);
			run.Units.AddUnit("Unit");
			run.Units.AddUnit("Other");
			Assert.Equal(0, run.Units.AddUnit("unit"));
			run.Units.RemoveUnit("Other");
			var loaded = new List<string>();
			// UnitLoad fires only for the units still listed, here Unit, and the handler supplies
			// its text.
			run.UnitLoad += (s, e) => { loaded.Add(e.ScriptUnit.UnitName); e.ScriptUnit.ScriptText = "public class Unit { public const int Value = 7; }"; };
			Assert.Equal(7, run.RunMethod("Get"));
			Assert.Equal(new[] { "Unit" }, loaded);
		}

		[Fact]
		public void AssembliesAreTheCompileReferences()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static string Get() { return new System.Xml.XmlDocument().GetType().Name; } }", errors);
			// System.Xml is not referenced at first, so the call fails and the report names it.
			Assert.Null(run.RunMethod("Get"));
			Assert.Contains("System.Xml", errors[0].ErrorMessage);
			// AddAssembly returns the entry's index: System.Xml is added at 4, and "system"
			// matches the entry already at 1.
			Assert.Equal(4, run.Assemblies.AddAssembly("System.Xml"));
			Assert.Equal(1, run.Assemblies.AddAssembly("system"));
			run.Host.Changed = true;
			Assert.Equal("XmlDocument", run.RunMethod("Get"));
			run.Assemblies.AddDefaultAssemblies();
			// AddDefaultAssemblies drops System.Xml again.
			Assert.Equal(-1, run.Assemblies.FindAssembly("system.xml"));
		}

		[Fact]
		public void EventsAndChangesReachTheHost()
		{
			var errors = new List<ScriptErrorArgs>();
			ScriptRun run = NewRun(ScriptLanguage.CSharp, "public class S { public static int Get() { return 1; } }", errors);
			var events = new List<string>();
			run.ScriptCompiled += (s, e) => events.Add("compiled");
			run.ScriptRunning += (s, e) => events.Add("running");
			run.ScriptClosed += (s, e) => events.Add("closed");
			// The first call compiles and then runs, and the second only runs. New ScriptLines
			// force another compile before the third run.
			Assert.Equal(1, run.RunMethod("Get"));
			Assert.Equal(1, run.RunMethod("Get"));
			run.ScriptLines = new[] { "public class S {", "public static int Get() { return 2; } }" };
			Assert.Equal(2, run.RunMethod("Get"));
			run.LCID = 1033;
			Assert.Equal(1033, run.Host.LCID);
			// Close raises ScriptClosed and drops the host, and Dispose does the same later.
			run.Close();
			Assert.Null(run.Host);
			Assert.Equal(new[] { "compiled", "running", "running", "compiled", "running", "closed" }, events);

			string vb = Path.Combine(TempDir(), "s.vb");
			File.WriteAllText(vb, "Public Module S\r\nPublic Function Answer() As Integer\r\nReturn 3\r\nEnd Function\r\nEnd Module");
			// A .vb file name switches the language to VB, so the lower-case method name still
			// resolves.
			run.FileName = vb;
			Assert.Equal(ScriptLanguage.VB, run.Language);
			Assert.Equal(3, run.RunMethod("answer"));
			Assert.Empty(errors);
			run.Dispose();
			Assert.Null(run.Host);
		}

	}

	public class EvaluationCheckTests
	{
		/// <summary>
		/// Names the registry key where ScriptRun keeps its first-use value.
		/// </summary>
		const string KeyName = @"Software\VelneNo Software Inc.\VelneNo Scripter Component";

		static void RecordFirstUse(object value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
				key.SetValue("FirstUse", value);
		}

		[Fact]
		public void TheEvaluationCheckRefusesOnceThePeriodIsOver()
		{
			// A ScriptRun is made first so that the key read next already holds a first-use value
			// to put back.
			new ScriptRun();
			object firstUse;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
				firstUse = key.GetValue("FirstUse");
			try
			{
				// A first use 31 days ago, written in round-trip format, must make the constructor
				// throw, and so must a value that does not parse as a date.
				RecordFirstUse(DateTime.UtcNow.AddDays(-31).ToString("o"));
				Assert.Throws<LicenseException>(() => new ScriptRun());
				RecordFirstUse("not a date");
				Assert.Throws<LicenseException>(() => new ScriptRun());
			}
			finally
			{
				// The original value is restored even if an assertion fails, and the last
				// construction checks that it is accepted again.
				RecordFirstUse(firstUse);
			}
			new ScriptRun();
		}
	}
}
