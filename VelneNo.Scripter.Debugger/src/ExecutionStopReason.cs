using System;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// A stop at the start of the script (BreakOnStart) is reported as Step.
    /// </summary>
    public enum ExecutionStopReason
    {
        Breakpoint,
        Step,
        Break,
        Exception
    }
}
