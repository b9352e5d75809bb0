/*
 * Event data for a switch of stack frame, carrying the frame and an error message string.
 */
using System;
using VelneNo;
using VelneNo.Scripter;
using System.Diagnostics;

namespace VelneNo.Scripter.Debugger
{
    public class StackFrameSwitchedEventArgs : EventArgs
    {
        #region Public Properties

        public StackFrame Frame { get; set; }
        public string ErrorMessage { get; set; }

        #endregion
    }
}
