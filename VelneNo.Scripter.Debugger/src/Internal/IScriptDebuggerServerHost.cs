/*
 * Gives access to a debugger server, a listener told when the host stops, and an in-process flag.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    public interface IScriptDebuggerServerHost
    {
        IScriptDebuggerServer Server { get; }
        IScriptDebuggerServerHostCallbackListener CallbackListener { get; set; }
        bool InProcessServer { get; set; }
        void Stop();
        void DetachOnExit();
    }
}
