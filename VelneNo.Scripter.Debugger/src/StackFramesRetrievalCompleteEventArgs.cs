/*
 * Event data sent once stack frames have been retrieved, carrying an array of frames and an error
 * message string.
 */
using System;
using VelneNo;
using VelneNo.Scripter;
using System.Diagnostics;

namespace VelneNo.Scripter.Debugger
{
    public class StackFramesRetrievalCompleteEventArgs : EventArgs
    {
        #region Public Properties

        public StackFrame[] Frames { get; set; }
        public string ErrorMessage { get; set; }

        #endregion
    }
}
