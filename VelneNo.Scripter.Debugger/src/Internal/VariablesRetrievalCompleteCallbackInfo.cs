/*
 * Serializable holder for an array of variable names plus an error message string.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class VariablesRetrievalCompleteCallbackInfo
    {
        public string[] VariableNames { get; set; }
        public string ErrorMessage { get; set; }
    }
}
