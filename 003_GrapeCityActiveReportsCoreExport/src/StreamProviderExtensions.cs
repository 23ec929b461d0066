// Written for the build: hands a rendering extension's stream provider to the page HTML rendering (ToGetStream, which
// the HTML and mail extensions call, declared in no version of the tree; they name this namespace for it).
using System;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;

namespace GrapeCity.ActiveReports.Rendering.IO.Files
{
    public static class StreamProviderExtensions
    {
        /// <summary>
        /// The first HTML stream asked for is the provider's primary stream (the document); every other one (styles,
        /// pictures, further pages, data) is a secondary stream named after the HTML stream's name.
        /// </summary>
        public static Func<HtmlStreamInfo, HtmlStream> ToGetStream(this StreamProvider streams)
        {
            var hasPrimary = false;
            return info =>
            {
                StreamInfo created;
                if (!hasPrimary && info.MimeType == "text/html")
                {
                    hasPrimary = true;
                    created = streams.CreatePrimaryStream(info.MimeType, ".html");
                }
                else
                    created = streams.CreateSecondaryStream(info.Name, info.MimeType, GetExtension(info.MimeType));
                return new HtmlStream(created.OpenStream(), created.Uri);
            };
        }

        private static string GetExtension(string mimeType)
        {
            switch (mimeType)
            {
                case "text/html": return ".html";
                case "text/css": return ".css";
                case "image/svg+xml": return ".svg";
                case "image/jpeg": return ".jpg";
                case "application/json":
                case "text/json": return ".json";
                default:
                    var slash = mimeType?.IndexOf('/') ?? -1;
                    return slash >= 0 ? "." + mimeType.Substring(slash + 1) : ".bin";
            }
        }
    }
}
