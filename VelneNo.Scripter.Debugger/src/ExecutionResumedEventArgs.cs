/*
 * An empty EventArgs subclass: the event's firing is its only information.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    public class ExecutionResumedEventArgs : EventArgs
    {
    }
}
