/*
 * Serializable stop record: position, reason, and exception details that ScriptDebuggerServer
 * leaves null unless an exception caused the stop.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class ExecutionStoppedCallbackInfo
    {
        public ExecutionPositionInfo Position { get; set; }
        public ExecutionStopReason StopReason { get; set; }
        public ExceptionInfo Exception { get; set; }
    }
}
