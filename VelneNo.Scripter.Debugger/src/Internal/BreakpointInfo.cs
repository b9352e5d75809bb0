/*
 * Serializable holder pairing a file string with an integer line number.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class BreakpointInfo
    {
        public string File { get; set; }
        public int Line { get; set; }
    }
}
