/*
 * Options for starting a debug run: whether to break at the start, and the script's arguments.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    public class StartDebuggingOptions
    {
        #region Public Properties

        public bool BreakOnStart { get; set; }
        public string[] Arguments { get; set; }

        #endregion
    }
}
