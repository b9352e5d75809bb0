/*
 * A plain settable record of one call-stack frame: its name, managed and script flags, source
 * file, a line that may be absent, a top flag and an index.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Same fields as Internal.StackFrameInfo but not Serializable.
    /// </summary>
    public class StackFrame
    {
        #region Public Properties

        public string Name { get; set; }
        public bool IsManaged { get; set; }
        public bool IsScript { get; set; }
        public int? Line { get; set; }
        public string File { get; set; }
        public bool IsTop { get; set; }
        public int Index { get; set; }

        #endregion
    }
}
