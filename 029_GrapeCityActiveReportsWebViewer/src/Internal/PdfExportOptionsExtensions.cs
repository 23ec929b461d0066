/*
 * Translates a PDF export settings collection into the key names and values the RE export path
 * expects. MapPdfExportOptionsForRE reads each key of the input once and builds a new collection,
 * leaving the input unchanged. Four keys are dropped and two are renamed. NeverEmbedFonts may turn
 * into an EmbedFonts entry, Version is normalised through the PdfVersion enum, and an empty
 * Permissions entry is left out. Every other key is copied unchanged. Because the output is built
 * with Add, a key produced twice, such as OnlyForPrint together with PrintOnOpen, ends up holding
 * both values.
 */
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal static class PdfExportOptionsExtensions
    {
        /// <summary>
        /// Maps settings which are not RE compatible to the corresponding counterparts.
        /// </summary>
        public static NameValueCollection MapPdfExportOptionsForRE(this NameValueCollection settings)
        {
            // A new collection is returned, so callers keep their original settings. Reading the
            // input through the indexer joins multiple values for one key with commas.
            var mappedSettings = new NameValueCollection();
            foreach (string key in settings)
            {
                switch (key)
                {
                    // ConvertMetaToPng, ExportBookmarks, ImageResolution and ImageQuality have no
                    // counterpart in the target settings and are left out of the result.
                    case "ConvertMetaToPng":
                        break;
                    case "ExportBookmarks":
                        break;
                    case "OnlyForPrint":
                        mappedSettings.Add("PrintOnOpen", settings[key]);
                        break;
                    case "Pagination":
                        mappedSettings.Add("IsPaginated", settings[key]);
                        break;
                    case "ImageResolution":
                        break;
                    case "ImageQuality":
                        break;
                    // Set option
                    case "NeverEmbedFonts":
                        var value = settings[key];
                        string option, name;
                        switch (value)
                        {
                            // A value of "*" becomes EmbedFonts=None. Any other value, for example
                            // "Arial", stays as NeverEmbedFonts=Arial.
                            case "*":
                                option = "EmbedFonts";
                                name = "None";
                                break;
                            default:
                                option = "NeverEmbedFonts";
                                name = value;
                                break;
                        }
                        mappedSettings.Add(option, name);
                        break;
                    case "Version":
                        // Parsing ignores case. If it fails, pdf keeps the enum's default value,
                        // and that member's name is written instead of the input text.
                        System.Enum.TryParse<PdfVersion>(settings[key], true, out var pdf);
                        mappedSettings.Add(key, pdf.ToString());
                        break;
                    case "Permissions":
                        var perms = settings[key];
                        // A null or empty value adds nothing, so the key is absent from the result
                        // rather than empty.
                        if (string.IsNullOrEmpty(perms))
                        {
                            break;
                        }
                        mappedSettings.Add("Permissions", perms);
                        break;
                    default:
                        mappedSettings.Add(key, settings[key]);
                        break;
                }
            }
            return mappedSettings;
        }
    }
}
