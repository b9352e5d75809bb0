using System;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Line is 1-based; breakpoints match on File and Line.
    /// </summary>
    public class Breakpoint
    {
        #region Public Properties

        public string File { get; set; }
        public int Line { get; set; }

        #endregion
    }
}
