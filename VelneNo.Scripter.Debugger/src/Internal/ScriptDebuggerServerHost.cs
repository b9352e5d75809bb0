/*
 * A remotable host object that lazily creates a debugger server and handles shutdown. Each new
 * host records itself as the static Instance, so the most recently constructed host is the one
 * Instance returns. Stop takes one of two paths. For an in-process server it detaches if attached
 * and then notifies the callback listener. Otherwise it ends the whole process.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Windows.Forms;

namespace VelneNo.Scripter.Debugger.Internal
{
    public class ScriptDebuggerServerHost : MarshalByRefObject, IScriptDebuggerServerHost
    {
        #region Private Fields

        private ScriptDebuggerServer _server = null;
        private static ScriptDebuggerServerHost _host;
        private IScriptDebuggerServerHostCallbackListener _callbackListener = null;
        /// <summary>
        /// Defaults to false, so Stop exits the process unless this flag is set first.
        /// </summary>
        private bool _inprocess;

        #endregion

        #region Initializers

        public ScriptDebuggerServerHost()
        {
            // Overwrites any earlier host in the static slot.
            Instance = this;
        }

        #endregion

        #region Public Properties

        public static ScriptDebuggerServerHost Instance
        {
            get { return _host; }
            private set { _host = value; }
        }

        /// <summary>
        /// Creates the server on first access and returns the same one afterwards.
        /// </summary>
        public IScriptDebuggerServer Server
        {
            get
            {
                if (_server == null)
                    _server = new ScriptDebuggerServer();
                return _server;
            }
        }

        public void Stop()
        {
            if (this.InProcessServer)
                DetachOnExit();
            else
                System.Environment.Exit(0);
        }

        public void DetachOnExit()
        {
            // Reading Instance.Server can itself create a server, which will not be attached.
            if (Instance != null && Instance.Server.IsAttached)
            {
                _server.DetachSync();
            }
            // The listener is told the host stopped whether or not a detach took place.
            if (this.CallbackListener != null)
                CallbackListener.OnHostStopped();
        }

        public IScriptDebuggerServerHostCallbackListener CallbackListener
        {
            get { return _callbackListener; }
            set { _callbackListener = value; }
        }

        public bool InProcessServer
        {
            get { return _inprocess; }
            set { _inprocess = value; }
        }

        /// <summary>
        /// The host lives as long as its process, not for the default lease.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion
    }
}
