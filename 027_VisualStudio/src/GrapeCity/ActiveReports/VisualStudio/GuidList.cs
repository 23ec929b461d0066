/*
 * Keeps the package's GUIDs as string constants and also exposes the editor factory GUID as a
 * parsed Guid value.
 */
namespace GrapeCity.ActiveReports.VisualStudio {
    using System;

    /// <summary>
    /// Helper class that stores all GUIDs used across VS Package.
    /// </summary>
    internal class GuidList {
        public const string guidStrARVsPackagePkg = "14CC6FF8-C1FF-4EFD-9AC5-496EAD51828A";
        public const string guidStrReportToolWindowPane = "47F39760-B4D9-4A83-9AAD-47E58BD74590";
        public const string guidStrLayerListToolWindowPane = "1E832C54-BDFA-405E-8BDF-0A1B7B556DE4";
        public const string guidStrGroupEditorToolWindowPane = "497AA335-DB0D-464A-8E33-C6540D3653A1";
        public const string guidStrReportsLibraryToolWindowPane = "278B5BAE-9F87-4F27-AC8D-D369F0BAD49A";
        public const string guidEditorFactoryString = "0AFEB4AD-0950-456E-9487-1FD1189F4330";
        public const string guidStrIReportConverterService = "4E6D2B4C-2C42-49F4-819E-B1970E548226";
        public const string guidStrSReportConverterService = "BD8FE2B5-CF89-4F81-976F-5EA789DBC9AB";

        /// <summary>
        /// Built once from guidEditorFactoryString during static initialization, so the string and
        /// Guid forms always carry the same value; a malformed string would make the first use of
        /// GuidList throw.
        /// </summary>
        public readonly static Guid guidEditorFactory = new Guid(guidEditorFactoryString);
    }
}
