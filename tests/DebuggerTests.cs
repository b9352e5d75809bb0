/*
 * Runs ScriptDebugger end to end against a small C# script written to a fresh temp folder. The
 * constructor writes the script, points a ScriptRun at it and sends every session event into one
 * blocking queue, while log messages go to a separate output queue. Each test starts a session
 * with Start and then pairs debugger commands with Next, which waits for the next event of a given
 * type, so the tests rely on the order in which events are raised. Dispose ends the session,
 * checks through /proc that no debuggee is left, and deletes the folder; xUnit makes a new
 * instance per test, so every test gets its own folder and queues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VelneNo.Scripter;
using VelneNo.Scripter.Debugger;
using VelneNo.Scripter.Debugger.Internal;
using Xunit;

namespace VelneNo.Tests
{
    /// <summary>
    /// Each test debugs a small C# script in a temp folder through ScriptDebugger, as the debugger
    /// demo does, and waits on its events with a timeout.
    /// </summary>
    public class DebuggerTests : IDisposable
    {
        /// <summary>
        /// LineOf finds each line the tests stop on by its trailing marker comment. The argument
        /// picks the path: "run" ends normally after printing two lines, "loop" spins in the while
        /// loop because no test sets Stop, and "throw" raises after the call, when r is 10 because
        /// Work(5) returns 5 * 2.
        /// </summary>
        const string Script = @"using System;

public class Inner
{
    public string Name = ""inner"";
    public int Count { get { return 42; } }
}

public class Program
{
    public Inner Field = new Inner();
    public static volatile bool Stop;

    public int Work(int param)
    {
        int local = param * 2; // WORK
        Console.WriteLine(""work "" + local);
        return local;
    }

    public static void Main(string[] args)
    {
        Console.WriteLine(""start "" + args[0]); // MAIN
        Program p = new Program();
        int r = p.Work(5); // CALL
        while (args[0] == ""loop"" && !Stop)
            r++; // LOOP
        if (args[0] == ""throw"")
            throw new InvalidOperationException(""boom "" + r); // THROW
    }
}
";
        /// <summary>
        /// The random folder name keeps instances apart, and Dispose looks for this path in process
        /// command lines.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly string file;
        readonly ScriptRun run = new ScriptRun() { Language = ScriptLanguage.CSharp };
        readonly ScriptDebugger debugger = new ScriptDebugger();
        /// <summary>
        /// Filled from the debugger's event handlers and drained by Next on the test thread, which
        /// can wait on it with a timeout.
        /// </summary>
        readonly BlockingCollection<EventArgs> events = new BlockingCollection<EventArgs>();
        readonly ConcurrentQueue<string> output = new ConcurrentQueue<string>();
        readonly List<string> errors = new List<string>();

        public DebuggerTests()
        {
            file = Path.Combine(dir, "script.cs");
            File.WriteAllText(file, Script);
            run.ScriptFile = file;
            run.CreateScriptHost().ModulesDirectoryPath = dir;
            run.ScriptError += (s, e) => errors.Add(e.ErrorMessage);
            debugger.Script = run;
            // Log messages go to output instead of this queue, so program output never has to be
            // skipped over while waiting for session events.
            debugger.DebuggingStarted += (s, e) => events.Add(e);
            debugger.DebuggingStopped += (s, e) => events.Add(e);
            debugger.ExecutionResumed += (s, e) => events.Add(e);
            debugger.ExecutionStopped += (s, e) => events.Add(e);
            debugger.ExpressionEvaluationComplete += (s, e) => events.Add(e);
            debugger.StackFramesRetrievalComplete += (s, e) => events.Add(e);
            debugger.StackFrameSwitched += (s, e) => events.Add(e);
            debugger.VariablesRetrievalComplete += (s, e) => events.Add(e);
            debugger.LogMessageReceived += (s, e) => output.Enqueue(e.Message);
        }

        public void Dispose()
        {
            debugger.Dispose();
            run.Dispose();
            // No debuggee is left running: its command line names the executable in dir.
            Assert.DoesNotContain(Directory.GetDirectories("/proc"), p => File.Exists(p + "/cmdline") && Read(p + "/cmdline").Contains(dir));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// A process can exit between listing /proc and reading its cmdline; the IOException then
        /// yields an empty string, which matches nothing, so the scan does not fail.
        /// </summary>
        static string Read(string path)
        {
            try { return File.ReadAllText(path); } catch (IOException) { return string.Empty; }
        }

        int LineOf(string marker)
        {
            // FindIndex is 0-based, so one is added to give 1-based lines: "WORK" is found at
            // index 15 and gives 16. A marker that is not found gives -1 + 1 = 0.
            return Array.FindIndex(Script.Split('\n'), l => l.EndsWith("// " + marker)) + 1;
        }

        /// <summary>
        /// The next event of type T; events of other types on the way are skipped.
        /// </summary>
        T Next<T>() where T : EventArgs
        {
            EventArgs e;
            // Each take waits up to 20 seconds, and every skipped event starts a new wait. Skipped
            // events are consumed, so a later Next for their type will not see them.
            while (events.TryTake(out e, 20000))
                if (e is T)
                    return (T)e;
            throw new TimeoutException("No " + typeof(T).Name);
        }

        /// <summary>
        /// Breakpoints are added before StartDebugging so they are in place when the run begins.
        /// After DebuggingStarted it waits for a stop only when one must come: break on start, any
        /// breakpoint, or "throw", which stops on the unhandled exception. Otherwise it returns
        /// null, and a "loop" run is left spinning.
        /// </summary>
        ExecutionStoppedEventArgs Start(bool breakOnStart, string argument, params int[] breakpoints)
        {
            foreach (int line in breakpoints)
                debugger.Breakpoints.AddBreakpoint(new Breakpoint() { File = file, Line = line });
            debugger.StartDebugging(new StartDebuggingOptions() { BreakOnStart = breakOnStart, Arguments = new[] { argument } });
            Next<DebuggingStartedEventArgs>();
            return breakOnStart || breakpoints.Length > 0 || argument == "throw" ? Next<ExecutionStoppedEventArgs>() : null;
        }

        /// <summary>
        /// Only for commands that resume and then stop again; a command that ends the session would
        /// never raise the stop and would time out.
        /// </summary>
        ExecutionStoppedEventArgs Do(Action action)
        {
            action();
            Next<ExecutionResumedEventArgs>();
            return Next<ExecutionStoppedEventArgs>();
        }

        ExpressionEvaluationCompleteEventArgs Evaluate(string expression, bool children)
        {
            debugger.EvaluateExpression(expression, children);
            return Next<ExpressionEvaluationCompleteEventArgs>();
        }

        [Fact]
        public void StartsWithArgumentsBreaksOnStartAndEndsByItselfWithItsOutput()
        {
            // Breaking on start stops with reason Step at the line before MAIN, the opening brace
            // of Main, before anything has been written to output.
            ExecutionStoppedEventArgs stop = Start(true, "run");
            Assert.True(debugger.IsDebugging);
            Assert.Equal(ExecutionStopReason.Step, stop.StopReason);
            Assert.Equal(LineOf("MAIN") - 1, stop.Position.StartLine);
            Assert.Empty(output);

            debugger.Continue();
            Next<DebuggingStoppedEventArgs>();
            Assert.False(debugger.IsDebugging);
            // "work 10" comes from Work(5) doubling its parameter.
            Assert.Equal(new[] { "start run", "work 10" }, output.ToArray());
        }

        [Fact]
        public void BreakpointsAddedAndRemovedBeforeAndDuringASessionStopWithTheirPosition()
        {
            debugger.Breakpoints.AddBreakpoint(new Breakpoint() { File = file, Line = LineOf("MAIN") });
            debugger.Breakpoints.RemoveBreakpoint(new Breakpoint() { File = file, Line = LineOf("MAIN") });
            // The breakpoint at MAIN was removed through a new Breakpoint with the same file and
            // line, so removal has to match by file and line, not by instance; the first stop is
            // therefore at WORK.
            ExecutionStoppedEventArgs stop = Start(false, "run", LineOf("WORK"));
            Assert.Equal(ExecutionStopReason.Breakpoint, stop.StopReason);
            Assert.Equal(file, stop.Position.File);
            string line = Script.Split('\n')[LineOf("WORK") - 1];
            // Column 9 is the first character after the 8-space indent, counted from 1; the end
            // column is compared with the full length of the marked line.
            Assert.Equal(new[] { LineOf("WORK"), LineOf("WORK"), 9, line.Length },
                new[] { stop.Position.StartLine, stop.Position.EndLine, stop.Position.StartColumn, stop.Position.EndColumn });

            // Added during the session, in a type already loaded; the removed one no longer stops.
            debugger.Breakpoints.RemoveBreakpoint(new Breakpoint() { File = file, Line = LineOf("WORK") });
            debugger.Breakpoints.AddBreakpoint(new Breakpoint() { File = file, Line = LineOf("WORK") + 2 });
            // WORK + 2 is the return line of Work, whose type is already loaded; the removed
            // breakpoint at WORK is not hit again on the way there.
            Assert.Equal(LineOf("WORK") + 2, Do(debugger.Continue).Position.Line);
            debugger.Continue();
            Next<DebuggingStoppedEventArgs>();
        }

        [Fact]
        public void StepOverStepIntoContinueAndBreakEachResumeAndStop()
        {
            // "loop" keeps the debuggee running after the call, so the later Break has something
            // to interrupt.
            Start(false, "loop", LineOf("MAIN"));
            Assert.Equal(LineOf("MAIN") + 1, Do(debugger.StepOver).Position.Line);
            Assert.Equal(LineOf("CALL"), Do(debugger.StepOver).Position.Line);
            ExecutionStoppedEventArgs stop = Do(debugger.StepInto);
            Assert.Equal(ExecutionStopReason.Step, stop.StopReason);
            // Stepping into Work stops on its opening brace, the line before WORK.
            Assert.Equal(LineOf("WORK") - 1, stop.Position.Line);

            debugger.Continue();
            Next<ExecutionResumedEventArgs>();
            // The pause gives the debuggee time to reach the loop; the stop may then fall on the
            // while header or on the r++ line.
            Thread.Sleep(300);
            debugger.Break();
            stop = Next<ExecutionStoppedEventArgs>();
            Assert.Equal(ExecutionStopReason.Break, stop.StopReason);
            Assert.InRange(stop.Position.Line, LineOf("LOOP") - 1, LineOf("LOOP"));
        }

        [Fact]
        public void StackFramesAndSwitchToTheCallersFrame()
        {
            Start(false, "run", LineOf("WORK"));
            debugger.GetStackFrames();
            VelneNo.Scripter.Debugger.StackFrame[] frames = Next<StackFramesRetrievalCompleteEventArgs>().Frames;
            Assert.Equal("Program.Work", frames[0].Name);
            Assert.True(frames[0].IsTop && frames[0].IsScript && frames[1].IsScript);
            // Frame 0 is stopped at the breakpoint in Work and frame 1, Main, at the call.
            Assert.Equal(new int?[] { LineOf("WORK"), LineOf("CALL") }, new[] { frames[0].Line, frames[1].Line });

            debugger.SwitchToStackFrame(frames[1]);
            StackFrameSwitchedEventArgs switched = Next<StackFrameSwitchedEventArgs>();
            Assert.Equal(new object[] { "Program.Main", file }, new object[] { switched.Frame.Name, switched.Frame.File });
            debugger.GetVariablesInScope();
            // After the switch, variables come from Main's frame. The evaluation of p.Field.Count
            // there runs the property getter, which returns 42.
            Assert.Equal(new[] { "args", "p", "r" }, Next<VariablesRetrievalCompleteEventArgs>().VariableNames);
            Assert.Equal("42", Evaluate("p.Field.Count", false).Result.Value);
        }

        [Fact]
        public void VariablesInScopeAndEvaluationOfALocalAFieldChainAndChildren()
        {
            // The breakpoint is on the line after WORK, so local has already been set: param 5
            // gives local 10.
            Start(false, "run", LineOf("WORK") + 1);
            debugger.GetVariablesInScope();
            Assert.Equal(new[] { "param", "local", "this" }, Next<VariablesRetrievalCompleteEventArgs>().VariableNames);

            ExpressionEvaluationResult local = Evaluate("local", false).Result;
            Assert.Equal(new[] { "local", "10", "System.Int32" }, new[] { local.Name, local.Value, local.Type });
            // String values come back quoted, and a bare field name resolves against this.
            Assert.Equal("\"inner\"", Evaluate("Field.Name", false).Result.Value);
            ExpressionEvaluationCompleteEventArgs field = Evaluate("this.Field", true);
            Assert.True(field.Result.CanExpand);
            Assert.Equal("42", field.Children.Single(c => c.Name == "Count").Value);
            // Children are filled only when the evaluation asks for them.
            Assert.Null(Evaluate("local", false).Children);

            // An unknown name, or anything else, gives an error message.
            Assert.Contains("nope", Evaluate("nope", true).ErrorMessage);
            Assert.NotNull(Evaluate("Field.Nope", false).ErrorMessage);
            Assert.NotNull(Evaluate("local + 1", false).ErrorMessage);
        }

        [Fact]
        public void AnUnhandledExceptionStopsWithItsTypeAndMessage()
        {
            // No breakpoint is set; Start still waits for a stop because the argument is "throw".
            ExecutionStoppedEventArgs stop = Start(false, "throw");
            Assert.Equal(ExecutionStopReason.Exception, stop.StopReason);
            Assert.Equal(new[] { "System.InvalidOperationException", "boom 10" }, new[] { stop.Exception.ExceptionType, stop.Exception.Message });
            Assert.Equal(LineOf("THROW"), stop.Position.Line);
            // CurrentException names the exception being thrown, so members can be evaluated on it
            // like any other value.
            Assert.Equal("\"boom 10\"", Evaluate(ScriptDebugger.CurrentException + ".Message", false).Result.Value);

            debugger.Continue();
            Next<DebuggingStoppedEventArgs>();
        }

        [Fact]
        public void StopDebuggingAndDisposeEndTheScriptRunByTheInProcessServer()
        {
            // Without breakpoints, Start returns while the debuggee spins in its loop, so only
            // StopDebugging can end this session, and only Dispose can end the second one.
            Start(false, "loop");
            Assert.True(ScriptDebuggerServerHost.Instance.InProcessServer);
            debugger.StopDebugging();
            Next<DebuggingStoppedEventArgs>();
            Assert.False(debugger.IsDebugging);

            Start(false, "loop");
            debugger.Dispose();
            Next<DebuggingStoppedEventArgs>();
        }

        [Fact]
        public void ACompileErrorStartsNoSessionWhenReInitialized()
        {
            // With no stop expected, Start returns null and the "run" script goes on to finish by
            // itself, which the next line waits for.
            Start(false, "run");
            Next<DebuggingStoppedEventArgs>();
            // The edit leaves the script unable to compile. NeedReInitialize makes StartDebugging
            // build the script again, so the error is reported through ScriptError, no session
            // starts, and no event arrives within a second.
            File.WriteAllText(file, Script.Replace("int r =", "int r = nope"));
            debugger.NeedReInitialize = true;
            debugger.StartDebugging(new StartDebuggingOptions() { Arguments = new[] { "run" } });
            Assert.NotEmpty(errors);
            Assert.False(debugger.IsDebugging);
            EventArgs e;
            Assert.False(events.TryTake(out e, 1000));
        }
    }
}
