/*
 * Carries one export request's options as read-only fields. It copies the incoming string
 * dictionary into a NameValueCollection and derives galley mode, inline display and the file name
 * from it. These derived values stay false or null when no dictionary is given.
 */
using System.ComponentModel;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Internal;

namespace GrapeCity.ActiveReports.Web.Viewer.Services
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ExportSettings
    {
        public readonly ActionKey[] Interactivity;
        public readonly InteractiveFilterState[] Filters;
        public readonly bool GalleyMode;
        public readonly NameValueCollection Settings;
        public readonly string ExportType;
        public readonly Id<DocumentTask> DocumentId;
        public readonly bool ContentInline;
        public readonly string FileName;
        public readonly bool DisposeDocumentAfterExport;
        internal readonly RenderFormat RenderFormat;
        public readonly bool EmbedFonts = false;

        internal ExportSettings(Id<DocumentTask> documentId, System.Collections.Generic.Dictionary<string, string> settings, string exportType,
            ActionKey[] interactivity = null, bool disposeDocumentAfterExport = false, RenderFormat renderFormat = RenderFormat.auto, bool embedFonts = false, InteractiveFilterState[] filters = null)
        {
            DocumentId = documentId;
            ExportType = exportType;
            Interactivity = interactivity;
            Filters = filters;
            Settings = new NameValueCollection();
            if (settings != null)
            {
                foreach (var kvp in settings)
                {
                    // An empty Permissions value is stored as "None" rather than left empty.
                    if (kvp.Key == "Permissions" && string.IsNullOrEmpty(kvp.Value))
                    {
                        Settings["Permissions"] = "None"; // default value
                    }
                    else if (kvp.Key == "ImageDpi")
                    {
                        Settings["DpiX"] = kvp.Value;
                        Settings["DpiY"] = kvp.Value;
                    }
                    else
                    {
                        Settings[kvp.Key] = kvp.Value;
                    }
                }
                // Exact, case-sensitive match, so "galley" leaves GalleyMode false.
                GalleyMode = Settings["RenderMode"] == "Galley";
                // A missing or unparsable value leaves false. PrintOnOpen=true forces inline
                // content even when ContentInline is absent.
                bool.TryParse(Settings["ContentInline"], out ContentInline);
                bool printOnOpen;
                bool.TryParse(Settings["PrintOnOpen"], out printOnOpen);
                ContentInline |= printOnOpen;
                // An empty or missing name leaves FileName null.
                if (!string.IsNullOrEmpty(Settings["FileName"]))
                {
                    FileName = Settings["FileName"];
                }
            }
            DisposeDocumentAfterExport = disposeDocumentAfterExport;
            RenderFormat = renderFormat;
            EmbedFonts = embedFonts;
        }
    }
}
