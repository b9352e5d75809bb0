/*
 * Carries the same file, line and span fields as ExecutionPosition, but is marked serializable so
 * its values can be copied across a remoting boundary.
 */
using System;
using System.Diagnostics;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class ExecutionPositionInfo
    {
        #region Public Properties

        public string File { get; set; }
        public int Line { get; set; }
        public int StartLine { get; set; }
        public int EndLine { get; set; }
        public int StartColumn { get; set; }
        public int EndColumn { get; set; }

        #endregion
    }
}
