using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Resources;
using GrapeCity.ActiveReports.Export.Image.Internal;

[assembly: AssemblyTitle("SOLDENIX.ActiveReports.Export.Image")]
[assembly: AssemblyDescription("SOLDENIX.ActiveReports.Export.Image.dll")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("SOLDENIX inc.")]
[assembly: AssemblyProduct("SOLDENIX.ActiveReports.Export.Image.dll")]
[assembly: AssemblyCopyright("")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("GrapeCity.ActiveReports")]
[assembly: AssemblyFileVersion("20.2.1.0")]
[assembly: AssemblyVersion("20.2.1.0")]
