using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using VelneNo.Scripter.Debugger.Internal;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Debugs Script's script in a process of its own. On Windows the debugger server runs in the
    /// host program (VelneNo.Scripter.Debugger.Host.exe beside this assembly), reached over IPC
    /// remoting; under Mono, which lacks what that host needs, it runs in this process. The
    /// requests answer through the events, which are raised on a background thread.
    /// </summary>
    public class ScriptDebugger : MarshalByRefObject, IDisposable, IScriptDebuggerServerCallback,
        IScriptDebuggerServerHostCallbackListener
    {
        /// <summary>
        /// The expression that EvaluateExpression answers with the exception the script stopped on.
        /// </summary>
        public const string CurrentException = "$exception";

        #region Private Fields

        private static IpcChannel _channel;
        private IScriptDebuggerServerHost _host;
        private Process _hostProcess;
        private volatile bool _isDebugging;

        #endregion

        #region Initializers

        public ScriptDebugger()
        {
            Breakpoints = new BreakpointCollection(this);
        }

        #endregion

        #region Public Events

        public event EventHandler<DebuggingStartedEventArgs> DebuggingStarted;
        public event EventHandler<DebuggingStoppedEventArgs> DebuggingStopped;
        public event EventHandler<ExecutionResumedEventArgs> ExecutionResumed;
        public event EventHandler<ExecutionStoppedEventArgs> ExecutionStopped;
        public event EventHandler<ExpressionEvaluationCompleteEventArgs> ExpressionEvaluationComplete;
        public event EventHandler<StackFramesRetrievalCompleteEventArgs> StackFramesRetrievalComplete;
        public event EventHandler<StackFrameSwitchedEventArgs> StackFrameSwitched;
        public event EventHandler<LogMessageReceivedEventArgs> LogMessageReceived;
        public event EventHandler<VariablesRetrievalCompleteEventArgs> VariablesRetrievalComplete;

        #endregion

        #region Public Properties

        public ScriptRun Script { get; set; }

        public BreakpointCollection Breakpoints { get; private set; }

        /// <summary>
        /// True from StartDebugging until DebuggingStopped.
        /// </summary>
        public bool IsDebugging
        {
            get { return _isDebugging; }
        }

        /// <summary>
        /// Makes the next StartDebugging compile the script again.
        /// </summary>
        public bool NeedReInitialize { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Compiles the script to an executable with debug symbols and runs it under the debugger.
        /// Compile errors go to Script's ScriptError, and then no session starts.
        /// </summary>
        public void StartDebugging(StartDebuggingOptions options)
        {
            if (_isDebugging)
                return;
            IScriptHost host = Script.CreateScriptHost();
            host.GenerateModulesOnDisk = true;
            if (NeedReInitialize)
                host.Changed = true;
            NeedReInitialize = false;
            if (!host.InitNew())
                return;
            _isDebugging = true;
            try
            {
                Server.Attach(host.ExecutableModulePath, options.Arguments ?? new string[0], options.BreakOnStart,
                    Array.ConvertAll(Breakpoints.Breakpoints, Copy<BreakpointInfo>), this);
            }
            catch
            {
                _isDebugging = false;
                throw;
            }
        }

        /// <summary>
        /// Ends the script; returns when its process is gone. DebuggingStopped follows.
        /// </summary>
        public void StopDebugging()
        {
            if (_isDebugging)
                Server.DetachSync();
        }

        public void Break()
        {
            Server.Break();
        }

        public void Continue()
        {
            Server.Continue();
        }

        public void StepInto()
        {
            Server.StepInto();
        }

        public void StepOver()
        {
            Server.StepOver();
        }

        /// <summary>
        /// With children true the fields and properties of the value come too.
        /// </summary>
        public void EvaluateExpression(string expression, bool children)
        {
            Server.EvaluateExpression(expression, children);
        }

        public void GetStackFrames()
        {
            Server.GetStackFrames();
        }

        public void GetVariablesInScope()
        {
            Server.GetVariablesInScope();
        }

        /// <summary>
        /// Variables and evaluations use the frame from then on, until execution goes on.
        /// </summary>
        public void SwitchToStackFrame(StackFrame frame)
        {
            Server.SwitchToStackFrame(frame.Index);
        }

        public void Dispose()
        {
            if (_host == null)
                return;
            StopDebugging();
            try
            {
                _host.Stop();
            }
            catch (Exception)
            {
                // Out of process the host ends during the call.
            }
            _host = null;
            _hostProcess = null;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion

        #region Server

        internal IScriptDebuggerServer Server
        {
            get
            {
                if (_host == null)
                {
                    _host = Type.GetType("Mono.Runtime") != null ? new ScriptDebuggerServerHost() { InProcessServer = true } : StartHost();
                    _host.CallbackListener = this;
                }
                return _host.Server;
            }
        }

        /// <summary>
        /// Starts the host program and connects to it; callbacks come back over this process's
        /// own IPC channel.
        /// </summary>
        private IScriptDebuggerServerHost StartHost()
        {
            if (_channel == null)
            {
                Hashtable properties = new Hashtable();
                properties["portName"] = "VelneNoScripterDebugger" + Guid.NewGuid().ToString("N");
                _channel = new IpcChannel(properties, new BinaryClientFormatterSinkProvider(),
                    new BinaryServerFormatterSinkProvider() { TypeFilterLevel = TypeFilterLevel.Full });
                ChannelServices.RegisterChannel(_channel, true);
            }
            string portName = "VelneNoScripterDebuggerHost" + Guid.NewGuid().ToString("N");
            string path = Path.Combine(Path.GetDirectoryName(typeof(ScriptDebugger).Assembly.Location), "VelneNo.Scripter.Debugger.Host.exe");
            // The host waits on its standard input until it is stopped, so its process is kept:
            // collected, it would close that input and end the host.
            _hostProcess = Process.Start(new ProcessStartInfo(path, portName) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardInput = true });
            IScriptDebuggerServerHost host = (IScriptDebuggerServerHost)Activator.GetObject(typeof(IScriptDebuggerServerHost),
                "ipc://" + portName + "/ScriptDebuggerServerHost");
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    host.InProcessServer = false;
                    return host;
                }
                catch (RemotingException)
                {
                    // The host's channel is not open yet.
                    if (attempt == 50)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        internal static T Copy<T>(object source) where T : new()
        {
            T target = new T();
            foreach (var property in source.GetType().GetProperties())
                typeof(T).GetProperty(property.Name).SetValue(target, property.GetValue(source, null), null);
            return target;
        }

        #endregion

        #region Callbacks

        void IScriptDebuggerServerCallback.OnAttached(AttachedCallbackInfo info)
        {
            DebuggingStarted?.Invoke(this, new DebuggingStartedEventArgs());
        }

        void IScriptDebuggerServerCallback.OnDetached(DetachedCallbackInfo info)
        {
            _isDebugging = false;
            DebuggingStopped?.Invoke(this, new DebuggingStoppedEventArgs());
        }

        void IScriptDebuggerServerCallback.OnExecutionStopped(ExecutionStoppedCallbackInfo info)
        {
            ExecutionStopped?.Invoke(this, new ExecutionStoppedEventArgs()
                { Position = Copy<ExecutionPosition>(info.Position), StopReason = info.StopReason, Exception = info.Exception });
        }

        void IScriptDebuggerServerCallback.OnExecutionResumed()
        {
            ExecutionResumed?.Invoke(this, new ExecutionResumedEventArgs());
        }

        void IScriptDebuggerServerCallback.OnLogMessage(string message)
        {
            LogMessageReceived?.Invoke(this, new LogMessageReceivedEventArgs() { Message = message });
        }

        void IScriptDebuggerServerCallback.OnStackFramesRetrievalComplete(StackFrameInfo[] frames, string errorMessage)
        {
            StackFramesRetrievalComplete?.Invoke(this, new StackFramesRetrievalCompleteEventArgs()
                { Frames = frames != null ? Array.ConvertAll(frames, Copy<StackFrame>) : null, ErrorMessage = errorMessage });
        }

        void IScriptDebuggerServerCallback.OnStackFrameSwitched(StackFrameInfo frame, string errorMessage)
        {
            StackFrameSwitched?.Invoke(this, new StackFrameSwitchedEventArgs()
                { Frame = frame != null ? Copy<StackFrame>(frame) : null, ErrorMessage = errorMessage });
        }

        void IScriptDebuggerServerCallback.OnVariablesRetrievalComplete(VariablesRetrievalCompleteCallbackInfo info)
        {
            VariablesRetrievalComplete?.Invoke(this, new VariablesRetrievalCompleteEventArgs()
                { VariableNames = info.VariableNames, ErrorMessage = info.ErrorMessage });
        }

        void IScriptDebuggerServerCallback.OnExpressionEvaluationComplete(ExpressionEvaluationCompleteCallbackInfo info)
        {
            ExpressionEvaluationComplete?.Invoke(this, new ExpressionEvaluationCompleteEventArgs()
                { Result = info.Result, Children = info.Children, ErrorMessage = info.ErrorMessage });
        }

        void IScriptDebuggerServerHostCallbackListener.OnHostStopped()
        {
            _host = null;
        }

        #endregion
    }
}
