using System;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Exception is set only when StopReason is Exception.
    /// </summary>
    public class ExecutionStoppedEventArgs : EventArgs
    {
        #region Public Properties

        public ExecutionPosition Position { get; set; }
        public ExecutionStopReason StopReason { get; set; }
        public ExceptionInfo Exception { get; set; }

        #endregion
    }
}
