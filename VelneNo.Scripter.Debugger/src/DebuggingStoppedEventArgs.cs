/*
 * Adds no members to EventArgs, so handlers receive no data with this event.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    public class DebuggingStoppedEventArgs : EventArgs
    {
    }
}
