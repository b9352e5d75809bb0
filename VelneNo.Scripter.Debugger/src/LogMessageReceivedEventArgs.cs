/*
 * Event data carrying one log message string, which nothing prevents from being null.
 */
using System;
using VelneNo;
using VelneNo.Scripter;
using System.Diagnostics;

namespace VelneNo.Scripter.Debugger
{
    public class LogMessageReceivedEventArgs : EventArgs
    {
        #region Public Properties

        public string Message { get; set; }

        #endregion
    }
}
