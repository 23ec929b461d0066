/*
 * Collects the package's GUIDs for the package itself, its tool window panes, the editor factory,
 * the converter services and the command set.
 */
using System;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>
    /// Helper class that exposes all GUIDs used across VS Package.
    /// </summary>
    internal class GuidList
    {
        /// <summary>
        /// Hyphenated strings without braces, a form that new Guid(string) accepts.
        /// </summary>
        public const string guidStrARVsPackagePkg = "DC692A1A-4B21-40BB-AFF2-1131730F0555";
        public const string guidStrReportToolWindowPane = "574F251A-1912-41F1-B96B-EC53D8991F39";
        public const string guidStrLayerListToolWindowPane = "F58A2373-2EC2-41EA-9332-367EBB97E830";
        public const string guidStrGroupEditorToolWindowPane = "86C9461A-A9AB-4E83-A28A-EC1F70C60314";
        public const string guidStrReportsLibraryToolWindowPane = "F81373F1-DD13-4D43-9B64-7A7C247E1056";
        public const string guidEditorFactoryString = "07CD9C09-95D3-4440-89B6-3074180E0DFF";
        public const string guidStrIReportConverterService = "CB4C49AE-DDB7-4A56-A1FA-6BE1424F4CA1";
        public const string guidStrSReportConverterService = "6392512B-7BAE-444C-B017-6DF6C1B02CF5";
        #region "ActiveReports Package"
        /// <summary>
        /// A Guid cannot be const, so it is parsed once from the string constant and the two always
        /// agree; the string form stays usable wherever a compile-time constant is required.
        /// </summary>
        public static readonly Guid guidEditorFactory = new(guidEditorFactoryString);
        #endregion
        #region "ActiveReports Package Commands"
        // This is the Visual Studio command set used by ARVsPackage.
        public static readonly Guid guidARVsPackageCmdSet = Guids.guidARCmdSet;
        #endregion
    }
}
