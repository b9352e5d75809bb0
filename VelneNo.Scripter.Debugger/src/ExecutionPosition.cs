/*
 * Holds one source position: a file, a current line, and a span given by start and end line and
 * column. Nothing checks that the values fit together.
 */
using VelneNo;
using VelneNo.Scripter;
using System.Diagnostics;

namespace VelneNo.Scripter.Debugger
{
    public class ExecutionPosition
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
