using System.Reflection;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Photooptimizer")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Software")]
[assembly: AssemblyProduct("Photooptimizer")]


// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version
//      Build Number
//      Revision
//

// $WCREV$ = last revision from svn (set in pre-build event)
#if (!PRO_VERSION && !WK_VERSION && !PSUITE_VERSION && !AMERICA_VERSION && !DEU_VERSION && !AMERICA_DEU_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#elif (PRO_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#elif (WK_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#elif (PSUITE_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#elif (AMERICA_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#elif (DEU_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#elif (AMERICA_DEU_VERSION)
[assembly: AssemblyVersion("6.0.20.138")]
#endif
[assembly: AssemblyFileVersion("6.0.20.138")]
#if (!PRO_VERSION && !WK_VERSION && !PSUITE_VERSION && !AMERICA_VERSION && !DEU_VERSION && !AMERICA_DEU_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Release Build)")]
#endif
#elif (PRO_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Release Build)")]
#endif
#elif (WK_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Release Build)")]
#endif
#elif (PSUITE_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Release Build)")]
#endif
#elif (AMERICA_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0Beta$WCREV$ (Release Build)")]
#endif
#elif (DEU_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0 Beta $WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0 Beta $WCREV$ (Release Build)")]
#endif
#elif (AMERICA_DEU_VERSION)
#if (DEBUG)
[assembly: AssemblyCopyright("Photooptimizer 2.0 Beta $WCREV$ (Debug Build)")]
#else
[assembly: AssemblyCopyright("Photooptimizer 2.0 Beta $WCREV$ (Release Build)")]
#endif
#endif
