/*
 * Translates a viewer's PDF export settings into the key names and values another exporter
 * expects. Each input key is copied into a new collection under the same key, a renamed key or a
 * rewritten value, or it is dropped. The input collection itself is never changed.
 */
using System.Collections.Specialized;
using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal static class PdfExportOptionsMapper
    {
        /// <summary>
        /// Output follows the input's key order, and keys with no case of their own pass through
        /// unchanged. Add appends, so if the input holds both OnlyForPrint and PrintOnOpen, the two
        /// values end up comma-joined under PrintOnOpen.
        /// </summary>
        public static NameValueCollection MapPdfExportOptionsForRE(this NameValueCollection settings)
        {
            var newSettings = new NameValueCollection();

            foreach (string key in settings)
            {
                switch (key)
                {
                    case "OnlyForPrint":
                        newSettings.Add("PrintOnOpen", settings[key]);
                        break;
                    case "Pagination":
                        newSettings.Add("IsPaginated", settings[key]);
                        break;
                    case "NeverEmbedFonts":
                        string name;
                        string fonts;
                        switch (settings[key])
                        {
                            // "*" means no font is embedded at all, so it becomes EmbedFonts=None;
                            // any other value, such as a font list, keeps the NeverEmbedFonts key
                            // with the list untouched.
                            case "*":
                                name = "EmbedFonts";
                                fonts = "None";
                                break;
                            default:
                                name = "NeverEmbedFonts";
                                fonts = settings[key];
                                break;
                        }
                        newSettings.Add(name, fonts);
                        break;
                    case "Version":
                        // The parse ignores case, and its result is not checked: on failure v
                        // stays at the enum's default, and that default's name is written instead
                        // of the raw input.
                        Enum.TryParse(settings[key], true, out GrapeCity.ActiveReports.Export.Pdf.Settings.PdfVersion v);
                        newSettings.Add(key, v.ToString());
                        break;
                    case "Permissions":
                        var permissions = settings[key];
                        // An empty or missing value is dropped, so the output never carries an
                        // empty Permissions entry.
                        if (string.IsNullOrEmpty(permissions))
                        {
                            break; // Permissions is not obligatory
                        }
                        newSettings.Add("Permissions", permissions);
                        break;
                    // These four keys are dropped from the output.
                    case "ConvertMetaToPng":
                        break;
                    case "ExportBookmarks":
                        break;
                    case "ImageResolution":
                        break;
                    case "ImageQuality":
                        break;
                    default:
                        newSettings.Add(key, settings[key]);
                        break;
                }
            }
            return newSettings;
        }
    }
}
