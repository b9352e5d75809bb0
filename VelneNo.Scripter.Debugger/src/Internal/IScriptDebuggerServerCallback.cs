/*
 * Receives ScriptDebuggerServer's notifications. Each retrieval callback gets either its data or
 * an error message, never both. OnExecutionStopped is raised on a thread of its own, and
 * OnLogMessage comes from the output readers.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    public interface IScriptDebuggerServerCallback
    {
        void OnAttached(AttachedCallbackInfo info);
        void OnDetached(DetachedCallbackInfo info);
        void OnExecutionStopped(ExecutionStoppedCallbackInfo info);
        void OnExecutionResumed();
        void OnLogMessage(string message);
        void OnStackFramesRetrievalComplete(StackFrameInfo[] frames, string errorMessage);
        void OnStackFrameSwitched(StackFrameInfo frame, string errorMessage);
        void OnVariablesRetrievalComplete(VariablesRetrievalCompleteCallbackInfo info);
        void OnExpressionEvaluationComplete(ExpressionEvaluationCompleteCallbackInfo info);
    }
}
