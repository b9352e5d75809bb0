/*
 * An EventArgs subclass with no members; handlers get no data beyond the event itself.
 */
using System;

namespace VelneNo.Scripter.Debugger
{
    public class DebuggingStartedEventArgs : EventArgs
    {
    }
}
