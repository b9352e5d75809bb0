using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#if ! CLR_20
using System.Security;
using System.Security.Permissions;
#endif

[assembly: AssemblyTitle("VelneNo.Scripter")]
[assembly: AssemblyDescription(".NET Scripting Compiler Class Library Component/Control")]
[assembly: AssemblyTrademark("Component/Control used for hosting scripting language code")]
[assembly: AssemblyCompany("VelneNo Software Inc.")]
[assembly: AssemblyProduct("VelneNo Scripter Component")]
[assembly: AssemblyCulture("")]

[assembly: CLSCompliant(true)]
[assembly: ComVisible(false)]

#if ! CLR_20
[assembly: SecurityPermission(SecurityAction.RequestMinimum, Execution = true)]
[assembly: AllowPartiallyTrustedCallers]
#endif

[assembly: AssemblyVersion("2.2.0.0")]

[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyFile("")]
[assembly: AssemblyKeyName("")]
