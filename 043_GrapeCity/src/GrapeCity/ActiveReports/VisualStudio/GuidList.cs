/*
 * Keeps GUIDs in two forms: const strings, which can serve as attribute arguments, and static
 * readonly Guid values parsed from some of those strings when the class is initialized.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio
{
    #pragma warning disable IDE1006, IDE0040, IDE0032
    internal class GuidList
    {
#pragma warning disable IDE1006
        /// <summary>
        /// String forms are stored without braces. The package, tool window and converter service
        /// strings have no Guid field here, so code that needs a Guid value must parse them itself.
        /// </summary>
        public const string guidStrARVsPackagePkg = "24BD2A7E-2F2D-428A-B515-57488CC2AB23";

        public const string guidStrReportToolWindowPane = "BD37599E-E017-47B8-B2C4-33BBADC7F930";
        public const string guidStrLayerListToolWindowPane = "8B324859-B55B-4867-A926-3214E32D1C9B";
        public const string guidStrGroupEditorToolWindowPane = "5E9A7010-B09F-43D4-BD99-282DC6E0B977";
        public const string guidStrReportsLibraryToolWindowPane = "E258D514-F8AE-4384-B45C-39C737CD8FAD";

        public const string guidEditorFactoryString = "AC039F85-67CB-4DE5-9272-56998CE77F24";

        public const string guidCodeBasedEditorFactoryString = "D06D32E4-2913-4AD8-80C9-CB0F6C862C80";

        public const string guidStrIReportConverterService = "CF292A02-50D2-45E1-877C-029FCCFFE24C";

        public const string guidStrSReportConverterService = "532F0A78-5A1D-493A-8E42-680B1AA23066";

        /// <summary>
        /// These fields are parsed from the const strings during type initialization, so a
        /// malformed string would surface as a TypeInitializationException on first access to these
        /// static fields.
        /// </summary>
        public static readonly Guid guidEditorFactory = new Guid(guidEditorFactoryString);
        public static readonly Guid guidCodeBasedEditorFactory = new Guid(guidCodeBasedEditorFactoryString);      
        /// <summary>
        /// This GUID has no string counterpart. Its literal is lowercase, which Guid parsing
        /// accepts, so the resulting value compares the same regardless of case.
        /// </summary>
        public static readonly Guid guidIconMoniker = new Guid("6fcb9d1f-6cde-411f-a738-cc9eff67d44d");
    }
}
