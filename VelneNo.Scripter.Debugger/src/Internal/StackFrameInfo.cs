/*
 * Serializable data for one call stack frame. It holds a name, flags for managed and script code,
 * an optional line and file, whether it is the top frame, and an index.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class StackFrameInfo
    {
        #region Public Properties

        public string Name { get; set; }

        public bool IsManaged { get; set; }

        public bool IsScript { get; set; }

        /// <summary>
        /// Nullable, so a frame can have no line number.
        /// </summary>
        public int? Line { get; set; }

        public string File { get; set; }

        public bool IsTop { get; set; }

        public int Index { get; set; }

        #endregion
    }
}
