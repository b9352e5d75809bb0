/*
 * Launches the script's executable under mono with the soft debugger, binds breakpoints as the
 * script's types load, and reports stops, frames, variables and evaluated values to a callback.
 * Attach starts a worker that drains a queue of actions, one reader each for standard output and
 * error, and ReadEvents, which queues stop events but handles load events on its own thread.
 * Public requests only post actions, so the stop state in _thread, _frameIndex, _step and
 * _exception changes on the worker. _breakpoints and _requests are shared with the event thread
 * under the _requests lock. A non-null _thread means the script is suspended and inspection
 * requests are served.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Debugger.Soft;

namespace VelneNo.Scripter.Debugger.Internal
{
    using StackFrame = Mono.Debugger.Soft.StackFrame;

    /// <summary>
    /// Runs the script's executable under Mono's soft debugger. The stops and the client's
    /// requests are handled in turn on one worker thread, which also makes the callbacks; output
    /// lines are passed on from the threads that read them.
    /// </summary>
    public class ScriptDebuggerServer : MarshalByRefObject, IScriptDebuggerServer
    {
        #region Private Fields

        private VirtualMachine _vm;
        /// <summary>
        /// Full path, compared with each loaded assembly's Location to recognise the script's
        /// assembly.
        /// </summary>
        private string _executablePath;
        private bool _breakOnStart;
        /// <summary>
        /// Set when the assembly at _executablePath loads; until then IsScript is false for every
        /// frame.
        /// </summary>
        private AssemblyMirror _scriptAssembly;
        private IScriptDebuggerServerCallback _callback;
        /// <summary>
        /// Run in order by the single worker thread; replaced on each Attach and completed by
        /// Detached, which ends that worker.
        /// </summary>
        private BlockingCollection<Action> _queue;
        /// <summary>
        /// Threads copying the debuggee's standard output and error to OnLogMessage; Detached waits
        /// for them before reporting the end.
        /// </summary>
        private List<Thread> _readers;
        /// <summary>
        /// Volatile because IsAttached and DetachSync read it on threads other than the worker that
        /// clears it.
        /// </summary>
        private volatile bool _attached;
        /// <summary>
        /// Every breakpoint the client has set, bound or not; Bind matches each newly loaded type
        /// against all of them.
        /// </summary>
        private List<BreakpointInfo> _breakpoints;
        // Bound breakpoint requests by "file:line:method".
        private Dictionary<string, BreakpointEventRequest> _requests;
        /// <summary>
        /// Entry-point breakpoint made only with breakOnStart; Stop disables and clears it, so it
        /// fires at most once.
        /// </summary>
        private BreakpointEventRequest _startRequest;
        /// <summary>
        /// The active step request, at most one; Stop disables it at the next stop of any kind.
        /// </summary>
        private StepEventRequest _step;
        // The stopped thread, null while the script runs.
        private ThreadMirror _thread;
        /// <summary>
        /// Frame used by variable lookup and evaluation: the top script frame after each stop, or
        /// the frame chosen by SwitchToStackFrame.
        /// </summary>
        private int _frameIndex;
        /// <summary>
        /// The exception of the current stop, returned for ScriptDebugger.CurrentException; null
        /// for any other kind of stop.
        /// </summary>
        private ObjectMirror _exception;

        #endregion

        #region Public Properties

        public bool IsAttached
        {
            get { return _attached; }
        }

        /// <summary>
        /// A null lease gives this remoted object an unlimited lifetime, so remoting does not
        /// disconnect it while idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion

        #region Session

        /// <summary>
        /// Resets all per-session state, launches the debuggee and returns once it has connected;
        /// breakpoints are bound later, as the script's types load. A TimeoutException follows if
        /// no connection comes within 10 seconds.
        /// </summary>
        public void Attach(string executablePath, string[] arguments, bool breakOnStart, BreakpointInfo[] breakpoints,
            IScriptDebuggerServerCallback callback)
        {
            _executablePath = Path.GetFullPath(executablePath);
            _breakOnStart = breakOnStart;
            _breakpoints = new List<BreakpointInfo>(breakpoints);
            _requests = new Dictionary<string, BreakpointEventRequest>();
            _callback = callback;
            _scriptAssembly = null;
            _startRequest = null;
            _step = null;
            _thread = null;
            string commandLine = "--debug \"" + _executablePath + "\"";
            // Each argument is quoted with inner quotes escaped, so a"b is passed as "a\"b".
            foreach (string argument in arguments)
                commandLine += " \"" + argument.Replace("\"", "\\\"") + "\"";
            // The launch puts the debugger agent's options before these arguments and waits for
            // the debuggee, which starts suspended, to connect.
            IAsyncResult launch = VirtualMachineManager.BeginLaunch(new ProcessStartInfo("mono", commandLine)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }, null, new LaunchOptions());
            // On timeout the pending connection is cancelled and _attached is left unchanged.
            if (!launch.AsyncWaitHandle.WaitOne(10000))
            {
                VirtualMachineManager.CancelConnection(launch);
                throw new TimeoutException("The script did not start under the debugger.");
            }
            _vm = VirtualMachineManager.EndLaunch(launch);
            // Load events let Loaded find the script's assembly; type-load events are requested
            // there, filtered to that assembly.
            _vm.EnableEvents(EventType.AssemblyLoad);
            // A null type with caught false and uncaught true requests a stop on every uncaught
            // exception.
            _vm.CreateExceptionRequest(null, false, true).Enable();
            _attached = true;
            _queue = new BlockingCollection<Action>();
            // The worker captures this instance rather than the field, so a later Attach that
            // replaces _queue never feeds it.
            BlockingCollection<Action> queue = _queue;
            Start(() => { foreach (Action action in queue.GetConsumingEnumerable()) Run(action); });
            _readers = new List<Thread>();
            foreach (StreamReader reader in new StreamReader[] { _vm.StandardOutput, _vm.StandardError })
                _readers.Add(Start(() => { for (string line; (line = reader.ReadLine()) != null; ) _callback.OnLogMessage(line); }));
            // Queued before ReadEvents starts, so OnAttached is delivered ahead of any stop.
            Post(() => _callback.OnAttached(new AttachedCallbackInfo()));
            Start(ReadEvents);
        }

        /// <summary>
        /// Ends the debuggee and returns when it is gone; DetachedCallbackInfo follows on the
        /// worker thread.
        /// </summary>
        public void DetachSync()
        {
            if (!_attached)
                return;
            Process process = _vm.Process;
            // Exit goes through Run, so a debuggee that has already gone does not make this throw.
            Run(() => _vm.Exit(0));
            // Whether the process exits or is killed, once the connection drops ReadEvents leaves
            // its loop and its finally queues Detached.
            if (!process.WaitForExit(5000))
                process.Kill();
        }

        /// <summary>
        /// Runs on its own thread for the whole session; an exception from GetNextEventSet ends the
        /// loop just as a disconnect does.
        /// </summary>
        private void ReadEvents()
        {
            try
            {
                while (true)
                {
                    EventSet set = _vm.GetNextEventSet();
                    if (set.Events.Any(e => e.EventType == EventType.VMDisconnect))
                        break;
                    // Loads are handled at once, since they come also while the worker waits on
                    // an evaluation in the debuggee.
                    if (set.Events.Any(e => e is BreakpointEvent || e is StepEvent || e is ExceptionEvent))
                        Post(() => Handle(set));
                    else
                        Run(() => Handle(set));
                }
            }
            finally
            {
                Post(Detached);
            }
        }

        private void Detached()
        {
            // All output is passed on before the session ends.
            foreach (Thread reader in _readers)
                reader.Join(2000);
            // Cleared only after the readers finish, so IsAttached stays true until the last
            // output line has been passed on.
            _attached = false;
            _thread = null;
            // Completing the queue lets the worker finish after this action and makes every later
            // Post return false.
            _queue.CompleteAdding();
            _callback.OnDetached(new DetachedCallbackInfo());
        }

        /// <summary>
        /// Resumes the VM at the end unless a stop was made; a set with suspend policy None is
        /// resumed only when it holds VMStart. For example, a breakpoint hit while the script runs
        /// sets resume to false and leaves the VM suspended.
        /// </summary>
        private void Handle(EventSet set)
        {
            bool resume = set.SuspendPolicy != SuspendPolicy.None;
            foreach (Event e in set.Events)
            {
                switch (e.EventType)
                {
                    case EventType.VMStart:
                        // The debuggee starts suspended although this event's policy is None.
                        resume = true;
                        break;
                    case EventType.AssemblyLoad:
                        AssemblyMirror assembly = ((AssemblyLoadEvent)e).Assembly;
                        // Only the executable's own assembly is tracked; other assembly loads are
                        // simply resumed.
                        if (assembly.Location == _executablePath)
                            Loaded(assembly);
                        break;
                    case EventType.TypeLoad:
                        // The lock is needed because type loads are bound here on the event thread
                        // while breakpoint changes run on the worker.
                        lock (_requests)
                            Bind(((TypeLoadEvent)e).Type);
                        break;
                    case EventType.Breakpoint:
                    case EventType.Step:
                    case EventType.Exception:
                        // One stop per event set; an event met while already stopped (after Break)
                        // only gives back its suspension.
                        if (_thread != null)
                            break;
                        resume = false;
                        // A hit on _startRequest is reported as Step rather than Breakpoint, and
                        // an ExceptionEvent always as Exception.
                        ExecutionStopReason reason = e.EventType == EventType.Exception ? ExecutionStopReason.Exception
                            : e.EventType == EventType.Step || e.Request == _startRequest ? ExecutionStopReason.Step : ExecutionStopReason.Breakpoint;
                        Stop(e.Thread, reason, e is ExceptionEvent ? ((ExceptionEvent)e).Exception : null);
                        break;
                }
            }
            if (resume)
                _vm.Resume();
        }

        /// <summary>
        /// Type-load events are filtered to the script's assembly, so Bind only sees its types.
        /// </summary>
        private void Loaded(AssemblyMirror assembly)
        {
            _scriptAssembly = assembly;
            TypeLoadEventRequest typeLoad = _vm.CreateTypeLoadRequest();
            typeLoad.AssemblyFilter = new AssemblyMirror[] { assembly };
            typeLoad.Enable();
            if (_breakOnStart)
            {
                // Locations[0] is the entry method's first location, so execution stops before
                // that method's first line runs.
                _startRequest = _vm.CreateBreakpointRequest(assembly.EntryPoint.Locations[0]);
                _startRequest.Enable();
            }
        }

        #endregion

        #region Breakpoints

        /// <summary>
        /// Types already loaded for the file are bound at once; types loaded later are bound by
        /// their TypeLoad event.
        /// </summary>
        public void AddBreakpoint(BreakpointInfo breakpoint)
        {
            Post(() =>
            {
                lock (_requests)
                {
                    _breakpoints.Add(breakpoint);
                    foreach (TypeMirror type in _vm.GetTypesForSourceFile(breakpoint.File, false))
                        Bind(type);
                }
            });
        }

        public void RemoveBreakpoint(BreakpointInfo breakpoint)
        {
            Post(() =>
            {
                string key = breakpoint.File + ":" + breakpoint.Line + ":";
                lock (_requests)
                {
                    _breakpoints.RemoveAll(b => b.File + ":" + b.Line + ":" == key);
                    foreach (string bound in _requests.Keys.Where(k => k.StartsWith(key)).ToList())
                    {
                        _requests[bound].Disable();
                        _requests.Remove(bound);
                    }
                }
            });
        }

        /// <summary>
        /// Callers hold the _requests lock. Each method of the type gets its own request for every
        /// breakpoint on one of its lines, keyed by method full name. A key already present is
        /// skipped, so binding a type twice adds nothing.
        /// </summary>
        private void Bind(TypeMirror type)
        {
            foreach (MethodMirror method in type.GetMethods())
                foreach (BreakpointInfo breakpoint in _breakpoints)
                {
                    string key = breakpoint.File + ":" + breakpoint.Line + ":" + method.FullName;
                    Location location = method.Locations.FirstOrDefault(l => l.LineNumber == breakpoint.Line && l.SourceFile == breakpoint.File);
                    if (location != null && !_requests.ContainsKey(key))
                    {
                        _requests[key] = _vm.CreateBreakpointRequest(location);
                        _requests[key].Enable();
                    }
                }
        }

        #endregion

        #region Execution

        /// <summary>
        /// Suspends the whole VM and stops on the first thread with any script frame; when no
        /// thread is in script code the VM is resumed and nothing is reported.
        /// </summary>
        public void Break()
        {
            Post(() =>
            {
                if (_thread != null)
                    return;
                _vm.Suspend();
                ThreadMirror thread = _vm.GetThreads().FirstOrDefault(t => t.GetFrames().Any(IsScript));
                if (thread != null)
                    Stop(thread, ExecutionStopReason.Break, null);
                else
                    _vm.Resume();
            });
        }

        public void Continue()
        {
            Post(() =>
            {
                if (_thread != null)
                    Resume();
            });
        }

        public void StepInto()
        {
            Post(() => Step(StepDepth.Into));
        }

        public void StepOver()
        {
            Post(() => Step(StepDepth.Over));
        }

        private void Step(StepDepth depth)
        {
            if (_thread == null)
                return;
            // Only one step request per thread, and only into the script's own code.
            _step = _vm.CreateStepRequest(_thread);
            _step.Depth = depth;
            _step.Size = StepSize.Line;
            _step.Filter = StepFilter.StaticCtor | StepFilter.DebuggerHidden | StepFilter.DebuggerStepThrough;
            _step.AssemblyFilter = new AssemblyMirror[] { _scriptAssembly };
            _step.Enable();
            // Resume clears _thread; the request then fires at the next line, and Handle reports
            // it as a Step stop.
            Resume();
        }

        /// <summary>
        /// OnExecutionResumed is raised before the VM resumes, so it comes before the callback for
        /// the next stop.
        /// </summary>
        private void Resume()
        {
            _thread = null;
            _exception = null;
            _callback.OnExecutionResumed();
            _vm.Resume();
        }

        /// <summary>
        /// The position is that of the topmost frame of the script's own code.
        /// </summary>
        private void Stop(ThreadMirror thread, ExecutionStopReason reason, ObjectMirror exception)
        {
            // Both one-shot requests are disabled and cleared at every stop, so a step or the
            // entry breakpoint never fires a second time.
            if (_step != null)
                _step.Disable();
            if (_startRequest != null)
                _startRequest.Disable();
            _step = null;
            _startRequest = null;
            _thread = thread;
            _exception = exception;
            StackFrame[] frames = thread.GetFrames();
            // FindIndex gives -1 when no frame is in the script, such as a break inside library
            // code; Math.Max then falls back to the top frame, index 0.
            _frameIndex = Math.Max(0, Array.FindIndex(frames, IsScript));
            StackFrame frame = frames[_frameIndex];
            // Symbols from mcs give no end (-1): the end is then the end of the start line.
            int endLine = frame.EndLineNumber > 0 ? frame.EndLineNumber : frame.LineNumber;
            string[] lines = File.Exists(frame.FileName) ? File.ReadAllLines(frame.FileName) : new string[0];
            // Without an end column from the symbols, EndColumn is the length of the end line, so
            // a line reading Dim x = 1 gives 9; with no source file it is 1. StartColumn is at
            // least 1.
            ExecutionPositionInfo position = new ExecutionPositionInfo
            {
                File = frame.FileName,
                Line = frame.LineNumber,
                StartLine = frame.LineNumber,
                EndLine = endLine,
                StartColumn = Math.Max(frame.ColumnNumber, 1),
                EndColumn = frame.EndColumnNumber > 0 ? frame.EndColumnNumber : endLine <= lines.Length ? lines[endLine - 1].Length : 1
            };
            // Message is read through Member, which may run its getter in the debuggee; only
            // exception stops do this.
            ExceptionInfo exceptionInfo = exception == null ? null : new ExceptionInfo
                { ExceptionType = exception.Type.FullName, Message = ((StringMirror)Member(exception, exception.Type, "Message")).Value };
            // Raised off the worker, so that requests made while the handler runs are served.
            ExecutionStoppedCallbackInfo info = new ExecutionStoppedCallbackInfo { Position = position, StopReason = reason, Exception = exceptionInfo };
            Start(() => _callback.OnExecutionStopped(info));
        }

        private bool IsScript(StackFrame frame)
        {
            return frame.Method.DeclaringType.Assembly == _scriptAssembly;
        }

        #endregion

        #region Frames, Variables and Evaluation

        public void GetStackFrames()
        {
            // Select passes each frame's position as the index, so index 0 is the innermost frame
            // and Index can be sent back to SwitchToStackFrame.
            PostStopped(() => _callback.OnStackFramesRetrievalComplete(_thread.GetFrames().Select(Info).ToArray(), null),
                message => _callback.OnStackFramesRetrievalComplete(null, message));
        }

        public void SwitchToStackFrame(int index)
        {
            PostStopped(() =>
            {
                // An out-of-range index throws here, before _frameIndex changes, and reaches the
                // client as an error message.
                StackFrame frame = _thread.GetFrames()[index];
                _frameIndex = index;
                _callback.OnStackFrameSwitched(Info(frame, index), null);
            }, message => _callback.OnStackFrameSwitched(null, message));
        }

        public void GetVariablesInScope()
        {
            PostStopped(() =>
            {
                StackFrame frame = _thread.GetFrames()[_frameIndex];
                // Parameters first, then visible locals, then this for instance methods; Distinct
                // drops a name listed twice.
                List<string> names = frame.Method.GetParameters().Select(p => p.Name).ToList();
                names.AddRange(frame.GetVisibleVariables().Select(v => v.Name));
                if (!frame.Method.IsStatic)
                    names.Add("this");
                _callback.OnVariablesRetrievalComplete(new VariablesRetrievalCompleteCallbackInfo { VariableNames = names.Distinct().ToArray() });
            }, message => _callback.OnVariablesRetrievalComplete(new VariablesRetrievalCompleteCallbackInfo { ErrorMessage = message }));
        }

        /// <summary>
        /// Evaluates a name in scope (local, parameter, this, or a field or property of this or
        /// its type), or ScriptDebugger.CurrentException, followed by fields and properties: a.b.c.
        /// </summary>
        public void EvaluateExpression(string expression, bool children)
        {
            PostStopped(() =>
            {
                // For example this.Items.Count looks up this in the frame, then Items on its
                // runtime type, then Count on the value found; spaces around the whole text are
                // trimmed, but not around the dots.
                string[] names = expression.Trim().Split('.');
                // CurrentException outside an exception stop gives null and so the same not-found
                // error.
                Value value = names[0] == ScriptDebugger.CurrentException ? _exception : Lookup(_thread.GetFrames()[_frameIndex], names[0]);
                if (value == null)
                    throw new ArgumentException("The name '" + names[0] + "' does not exist in the current context.");
                for (int i = 1; i < names.Length; i++)
                {
                    // A value that is neither an object nor a struct has no type, so Member finds
                    // nothing and the error below is raised.
                    Value member = Member(value, TypeOf(value), names[i]);
                    if (member == null)
                        throw new ArgumentException("'" + Text(value) + "' has no field or property '" + names[i] + "'.");
                    value = member;
                }
                ExpressionEvaluationResult result = Result(expression, value);
                _callback.OnExpressionEvaluationComplete(new ExpressionEvaluationCompleteCallbackInfo
                    { Result = result, Children = children && result.CanExpand ? Children(value) : null });
            }, message => _callback.OnExpressionEvaluationComplete(new ExpressionEvaluationCompleteCallbackInfo
                { Result = new ExpressionEvaluationResult { Name = expression, ErrorMessage = message }, ErrorMessage = message }));
        }

        private StackFrameInfo Info(StackFrame frame, int index)
        {
            return new StackFrameInfo
            {
                Name = frame.Method.DeclaringType.FullName + "." + frame.Method.Name,
                IsManaged = !frame.IsNativeTransition,
                IsScript = IsScript(frame),
                Line = frame.LineNumber > 0 ? frame.LineNumber : (int?)null,
                File = frame.FileName,
                IsTop = index == 0,
                Index = index
            };
        }

        /// <summary>
        /// A local hides a parameter of the same name, and both hide members; in a static method
        /// only static members of the declaring type are found, since there is no this.
        /// </summary>
        private Value Lookup(StackFrame frame, string name)
        {
            LocalVariable local = frame.GetVisibleVariableByName(name);
            if (local != null)
                return frame.GetValue(local);
            ParameterInfoMirror parameter = frame.Method.GetParameters().FirstOrDefault(p => p.Name == name);
            if (parameter != null)
                return frame.GetValue(parameter);
            Value self = frame.Method.IsStatic ? null : frame.GetThis();
            return name == "this" ? self : Member(self, frame.Method.DeclaringType, name);
        }

        /// <summary>
        /// A field or property declared on type or a base type of it; null when there is none.
        /// </summary>
        private Value Member(Value target, TypeMirror type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfoMirror field = type.GetField(name);
                // Static fields are read through the type, which needs the stopped thread.
                if (field != null && field.IsStatic)
                    return type.GetValue(field, _thread);
                if (field != null)
                    return target is StructMirror ? ((StructMirror)target)[name] : target is ObjectMirror ? ((ObjectMirror)target).GetValue(field) : null;
                PropertyInfoMirror property = type.GetProperty(name);
                MethodMirror getter = property != null ? property.GetGetMethod(true) : null;
                // Indexed properties, and instance getters with no target, are passed over, and
                // the search goes on in the base type.
                if (getter != null && getter.GetParameters().Length == 0 && (getter.IsStatic || target != null))
                {
                    // A getter that does not return is aborted, so the session goes on.
                    IInvokable invokable = getter.IsStatic ? type : (IInvokable)target;
                    IAsyncResult invoke = invokable.BeginInvokeMethod(_thread, getter, new Value[0],
                        InvokeOptions.DisableBreakpoints | InvokeOptions.SingleThreaded, null, null);
                    if (!invoke.AsyncWaitHandle.WaitOne(2000))
                        ((IInvokeAsyncResult)invoke).Abort();
                    return invokable.EndInvokeMethod(invoke);
                }
            }
            return null;
        }

        private static TypeMirror TypeOf(Value value)
        {
            return value is ObjectMirror ? ((ObjectMirror)value).Type : value is StructMirror ? ((StructMirror)value).Type : null;
        }

        /// <summary>
        /// Strings are quoted, primitives are written in invariant culture with a null value as
        /// null, enums by name, and anything else as its type name in braces, such as
        /// {System.Text.StringBuilder}.
        /// </summary>
        private static string Text(Value value)
        {
            if (value is StringMirror)
                return "\"" + ((StringMirror)value).Value + "\"";
            if (value is PrimitiveValue)
                return Convert.ToString(((PrimitiveValue)value).Value ?? "null", CultureInfo.InvariantCulture);
            if (value is EnumMirror)
                return ((EnumMirror)value).StringValue;
            return "{" + TypeOf(value).FullName + "}";
        }

        /// <summary>
        /// Type comes from the mirror or, for a primitive, from the CLR type of its value, so 42
        /// gives System.Int32; strings and enums never expand.
        /// </summary>
        private static ExpressionEvaluationResult Result(string name, Value value)
        {
            TypeMirror type = TypeOf(value);
            object primitive = value is PrimitiveValue ? ((PrimitiveValue)value).Value : null;
            return new ExpressionEvaluationResult
            {
                Name = name,
                Value = Text(value),
                Type = type != null ? type.FullName : primitive != null ? primitive.GetType().FullName : null,
                CanExpand = type != null && !(value is StringMirror) && !(value is EnumMirror)
            };
        }

        /// <summary>
        /// Walks from the value's type up to, but not including, System.Object; auto-property
        /// backing fields and indexers are left out. A member whose read throws becomes an entry
        /// with its error, so one failing getter does not lose the rest.
        /// </summary>
        private ExpressionEvaluationResult[] Children(Value value)
        {
            List<ExpressionEvaluationResult> children = new List<ExpressionEvaluationResult>();
            for (TypeMirror type = TypeOf(value); type != null && type.FullName != "System.Object"; type = type.BaseType)
            {
                IEnumerable<string> names = type.GetFields().Where(f => !f.Name.Contains("k__BackingField")).Select(f => f.Name)
                    .Concat(type.GetProperties().Where(p => p.GetGetMethod(true) != null && p.GetIndexParameters().Length == 0).Select(p => p.Name));
                foreach (string name in names)
                {
                    try
                    {
                        children.Add(Result(name, Member(value, type, name)));
                    }
                    catch (Exception e)
                    {
                        children.Add(new ExpressionEvaluationResult { Name = name, ErrorMessage = e.Message });
                    }
                }
            }
            return children.ToArray();
        }

        #endregion

        #region Worker

        private static Thread Start(ThreadStart start)
        {
            // Background threads do not keep the process alive, and the Run wrapper ends the
            // thread quietly if its body throws.
            Thread thread = new Thread(() => Run(() => start())) { IsBackground = true };
            thread.Start();
            return thread;
        }

        /// <summary>
        /// The debuggee may be gone at any moment, and a callback may throw: neither ends the
        /// thread that runs the action.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Add throws on a null queue before any Attach, or once Detached has completed it; both
        /// cases become false.
        /// </summary>
        private bool Post(Action action)
        {
            try
            {
                _queue.Add(action);
                return true;
            }
            catch (Exception)
            {
                // No session, or it has ended.
                return false;
            }
        }

        /// <summary>
        /// Runs action on the worker thread while the script is stopped; otherwise, and when action
        /// throws, fail gets the error message.
        /// </summary>
        private void PostStopped(Action action, Action<string> fail)
        {
            Action guarded = () =>
            {
                try
                {
                    if (_thread == null)
                        throw new InvalidOperationException("The script is not stopped.");
                    action();
                }
                catch (Exception e)
                {
                    fail(e.Message);
                }
            };
            // Without a session, fail runs on the calling thread rather than the worker.
            if (!Post(guarded))
                Run(() => fail("No script is being debugged."));
        }

        #endregion
    }
}
