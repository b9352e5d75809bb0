using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    /// <summary>
    /// Every call but Attach and DetachSync only queues its work; the answers come back through
    /// the callback given to Attach, on the server's own thread.
    /// </summary>
    public interface IScriptDebuggerServer
    {
        bool IsAttached { get; }
        void Attach(string executablePath, string[] arguments, bool breakOnStart, BreakpointInfo[] breakpoints,
            IScriptDebuggerServerCallback callback);
        void DetachSync();
        void AddBreakpoint(BreakpointInfo breakpoint);
        void RemoveBreakpoint(BreakpointInfo breakpoint);
        void Break();
        void Continue();
        void StepInto();
        void StepOver();
        void GetStackFrames();
        void SwitchToStackFrame(int index);
        void GetVariablesInScope();
        void EvaluateExpression(string expression, bool children);
    }
}
