/*
 * Set as a host's CallbackListener to be told through OnHostStopped that it stopped.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    public interface IScriptDebuggerServerHostCallbackListener
    {
        void OnHostStopped();
    }
}
