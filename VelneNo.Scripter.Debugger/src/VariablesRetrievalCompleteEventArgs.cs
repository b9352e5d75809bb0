/*
 * Event data for a finished variable fetch: the variable names found and an error message.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    public class VariablesRetrievalCompleteEventArgs : EventArgs
    {
        #region Public Properties

        public string[] VariableNames { get; set; }
        public string ErrorMessage { get; set; }

        #endregion
    }
}
