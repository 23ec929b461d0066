using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;

namespace GrapeCity.ActiveReports.Web.Viewer.Services
{
    /// <summary>
    /// Class <see cref="ExportSettings"/> contains all information required to export report to a specified format.
    /// It contains export parameters (names and values from a format definition).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ExportSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportSettings"/> class.
        /// </summary>
        /// <param name="documentId">The id of the report document.</param>
        /// <param name="settings">The dictionary that contains parameters and values from a format definition.</param>
        /// <param name="exportType">The name of a specified format.</param>
        /// <param name="interactivity">Interactivity information.</param>
        /// <param name="disposeDocumentAfterExport">The flag indicates whether report document will be disposed after a specified format render.</param>
        /// <param name="filters">Interactive filters.</param>
        internal ExportSettings(Id<DocumentTask> documentId,
            System.Collections.Generic.Dictionary<string, string> settings,
            string exportType,
            ActionKey[] interactivity = null,
            bool disposeDocumentAfterExport = false,
            RenderFormat renderFormat = RenderFormat.auto,
            bool embedFonts = false,
#pragma warning disable CA1820
            GrapeCity.ActiveReports.Rendering.InteractiveFilterState[] filters = null)
#pragma warning restore CA1820
        {
            DocumentId = documentId;
            ExportType = exportType;
            Interactivity = interactivity;
            Filters = filters;
            Settings = new NameValueCollection();
            // Later keys overwrite earlier ones in Settings. With a null dictionary, all derived
            // flags keep their defaults and FileName stays null.
            if (settings != null)
            {
                foreach (var pair in settings)
                {
                    // An empty Permissions value becomes "None". A non-empty value is copied as it
                    // is.
                    if (pair.Key == "Permissions" && string.IsNullOrEmpty(pair.Value))
                    {
                        Settings["Permissions"] = "None";
                    }
                    else if (pair.Key == "ImageDpi")
                    {
                        // A single ImageDpi value feeds both axes; for example, ImageDpi=150 gives
                        // DpiX=150 and DpiY=150. ImageDpi itself is not kept.
                        Settings["DpiX"] = pair.Value;
                        Settings["DpiY"] = pair.Value;
                    }
                    else
                    {
                        Settings[pair.Key] = pair.Value;
                    }
                }

                // The comparison is case-sensitive; only the exact value "Galley" enables galley
                // mode.
                GalleyMode = Settings["RenderMode"] == "Galley";
                // A missing or unparseable value leaves ContentInline false.
                bool.TryParse(Settings["ContentInline"], out ContentInline);
                bool.TryParse(Settings["PrintOnOpen"], out var printOnOpen);
                // PrintOnOpen=true forces inline content, even when ContentInline is false.
                ContentInline |= printOnOpen;
                // An empty FileName is treated the same as a missing one, leaving the field null.
                if (!string.IsNullOrEmpty(Settings["FileName"]))
                {
                    FileName = Settings["FileName"];
                }
            }

            DisposeDocumentAfterExport = disposeDocumentAfterExport;
            RenderFormat = renderFormat;
            EmbedFonts = embedFonts;
        }

        /// <summary>
        /// An array of Interactivity of the exported report instance.
        /// </summary>
        public readonly ActionKey[] Interactivity;

        /// <summary>
        /// Active interactive filters.
        /// </summary>
        public readonly GrapeCity.ActiveReports.Rendering.InteractiveFilterState[] Filters;

        /// <summary>
        /// The flag indicates that report will be rendered as a galley report.
        /// </summary>
        public readonly bool GalleyMode;

        /// <summary>
        /// The collection with format parameters and values from settings.
        /// </summary>
        public readonly NameValueCollection Settings;

        /// <summary>
        /// The name of a render format.
        /// </summary>
        public readonly string ExportType;

        /// <summary>
        /// The id of document to export.
        /// </summary>
        public readonly Id<DocumentTask> DocumentId;

        /// <summary>
        /// Indicates when the document should be exported inline in HTML page.
        /// </summary>
        public readonly bool ContentInline;

        /// <summary>
        /// Indicates a file name.
        /// </summary>
        public readonly string FileName;

        /// <summary>
        /// The flag indicates whether report document will be disposed after a specified format render. False by default.
        /// </summary>
        public readonly bool DisposeDocumentAfterExport;

        internal readonly RenderFormat RenderFormat;

        /// <summary>
        /// Indicates the embedding of used fonts.
        /// </summary>
        public readonly bool EmbedFonts;
    }
}
