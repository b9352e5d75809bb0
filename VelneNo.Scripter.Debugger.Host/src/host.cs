/*
 * Hosts ScriptDebuggerServerHost as a singleton .NET Remoting service over an IPC named pipe,
 * whose name is the single command-line argument. It first installs an unhandled-exception logger
 * and a console control handler that detaches the singleton and unregisters the channel. It then
 * builds a channel that only the current user may open, registers it and the service type, and
 * blocks on console input before returning 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using System.Collections;
using VelneNo.Scripter.Debugger.Internal;
using System.Runtime.Remoting.Channels;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;


namespace VelneNo.Scripter.Debugger.Host
{
    class Program
    {
        static IpcChannel _channel;
        
        static int Main(string[] args)
        {
            // Each unhandled exception overwrites the fixed log file, because it is opened with
            // FileMode.Create.
            AppDomain.CurrentDomain.UnhandledException += (o, e) =>
                {
                    var f = new FileStream(@"c:\temp\debug.fail.log", FileMode.Create);
                    StreamWriter w = new StreamWriter(f);
                    w.WriteLine(e.ExceptionObject);
                    w.Flush();
                };

            // The handler reads _channel, which is assigned later, so the null check covers an
            // exit before registration.
            ConsoleUtilities.SetConsoleExitHandler(new Action(()=>
                {
                    if (ScriptDebuggerServerHost.Instance != null)
                        ScriptDebuggerServerHost.Instance.DetachOnExit();

                    if (_channel!=null)
                        ChannelServices.UnregisterChannel(_channel);

                }));


            // Any argument count other than one exits with -1 before a channel exists.
            if (args.Length != 1)
                return -1;

            var portName = args[0];

            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

            // IpcChannel reads these keys, and "portName" becomes the pipe name that clients
            // connect to.
            IDictionary parms = new Hashtable();
            parms["name"] = "DebuggerServer";
            parms["priority"] = "20";
            parms["portName"] = portName;
            parms["typeFilterLevel"] = "Full";
            parms["timeout"] =  3000;
            

            SecurityIdentifier currentUser = WindowsIdentity.GetCurrent().User;
            // The DACL has one entry allowing the current user every access bit (-1), so other
            // accounts match no entry and are denied.
            DiscretionaryAcl dacl = new DiscretionaryAcl(false, false, 1);
            dacl.AddAccess(AccessControlType.Allow, currentUser, -1, InheritanceFlags.None, PropagationFlags.None);
            CommonSecurityDescriptor pipeSecurity = new CommonSecurityDescriptor(false, false,
                ControlFlags.DiscretionaryAclPresent | ControlFlags.OwnerDefaulted | ControlFlags.GroupDefaulted,
                null, null, null, dacl);

            IpcChannel channel = new IpcChannel(parms, null, provider, pipeSecurity);

            _channel = channel;

            ChannelServices.RegisterChannel(channel, true);

            // In Singleton mode, one ScriptDebuggerServerHost instance serves all remote calls.
            RemotingConfiguration.RegisterWellKnownServiceType(
                         typeof(ScriptDebuggerServerHost),
                         "ScriptDebuggerServerHost", WellKnownObjectMode.Singleton);

            
            // Reading two lines keeps the process, and with it the channel, alive until input
            // arrives.
            Console.ReadLine();
            Console.ReadLine();

            return 0;
        }

    }

    internal static class ConsoleUtilities
    {
        enum CtrlTypes
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT,
            CTRL_CLOSE_EVENT,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT
        }
        private delegate bool HandlerRoutine(CtrlTypes CtrlType);

        /// <summary>
        /// The static field keeps the delegate alive while native code still holds it.
        /// </summary>
        private static HandlerRoutine _closeHandler;

        private static Action _action;

        [DllImport("Kernel32")]
        private static extern bool SetConsoleCtrlHandler(HandlerRoutine Handler, bool Add);

        public static void SetConsoleExitHandler(Action a)
        {
            // Only one action is kept, so a later call replaces it.
            _action = a;
            _closeHandler = new HandlerRoutine(ConsoleCtrlHandler);
            SetConsoleCtrlHandler(_closeHandler, true);
        }

        private static bool ConsoleCtrlHandler(CtrlTypes ctrlType)
        {
            _action();
            // Returning true marks the event as handled, so later handlers in the chain are
            // skipped.
            return true;
        }
    }
}
