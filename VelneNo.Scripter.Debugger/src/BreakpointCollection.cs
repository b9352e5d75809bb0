/*
 * Keeps the debugger's breakpoints, at most one per File and Line, and passes each change to the
 * server while a session runs; while not debugging, a change only updates this list.
 */
using System;
using System.Collections.Generic;
using VelneNo.Scripter.Debugger.Internal;

namespace VelneNo.Scripter.Debugger
{
    /// <summary>
    /// Breakpoints match on File and Line. Those added or removed during a session reach it at
    /// once.
    /// </summary>
    public class BreakpointCollection
    {
        #region Private Fields

        private ScriptDebugger _debugger;
        private List<Breakpoint> _breakpoints = new List<Breakpoint>();

        #endregion

        #region Initializers

        internal BreakpointCollection(ScriptDebugger debugger)
        {
            _debugger = debugger;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// ToArray returns a copy, so callers can change the list only through AddBreakpoint and
        /// RemoveBreakpoint.
        /// </summary>
        public Breakpoint[] Breakpoints
        {
            get { return _breakpoints.ToArray(); }
        }

        #endregion

        #region Public Methods

        public void AddBreakpoint(Breakpoint breakpoint)
        {
            // A breakpoint whose File and Line are already held is ignored, even if its other
            // properties differ.
            if (Find(breakpoint) != null)
                return;
            _breakpoints.Add(breakpoint);
            if (_debugger.IsDebugging)
                _debugger.Server.AddBreakpoint(ScriptDebugger.Copy<BreakpointInfo>(breakpoint));
        }

        public void RemoveBreakpoint(Breakpoint breakpoint)
        {
            Breakpoint found = Find(breakpoint);
            if (found == null)
                return;
            _breakpoints.Remove(found);
            // The server also matches removals by File and Line, so sending the argument rather
            // than the stored instance removes the same breakpoint.
            if (_debugger.IsDebugging)
                _debugger.Server.RemoveBreakpoint(ScriptDebugger.Copy<BreakpointInfo>(breakpoint));
        }

        private Breakpoint Find(Breakpoint breakpoint)
        {
            return _breakpoints.Find(b => b.File == breakpoint.File && b.Line == breakpoint.Line);
        }

        #endregion
    }
}
