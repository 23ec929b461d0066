/*
 * Gathers a report and what it references into one serializable object: the definitions of its
 * subreports, the first theme each report names, and the bytes of locally referenced external
 * images as Base64. BuildReportTemplate starts a recursive walk in CollectResources. The walk
 * visits every report item, loads each new subreport through the ResourceLocator and descends into
 * it with a forked locator. All levels add to the same dictionaries, so subreports are loaded once
 * per name and a repeated image URL leaves a single entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Rdl.Json
{
    /// <summary>
    /// Renders a <see cref="Report"/> object to a JSON output.
    /// </summary>
    public static class ReportJsonTemplateBuilder
    {
        /// <summary>
        /// Represents a report resource.
        /// </summary>
        public class ReportTemplate
        {
            /// <summary>
            /// Name of the report.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Report definition.
            /// </summary>
            public Report Definition { get; set; }

            /// <summary>
            /// Subreports map.
            /// </summary>
            public Dictionary<string, Report> Subreports { get; set; }

            /// <summary>
            /// Embedded report resources.
            /// </summary>
            public ReportResources Resources { get; set; }
        }

        /// <summary>
        /// Represents the embedded report resources.
        /// </summary>
        public class ReportResources
        {
            /// <summary>
            /// Themes.
            /// </summary>
            public Dictionary<string, Theme> Themes { get; set; }

            /// <summary>
            /// Embedded images.
            /// </summary>
            public Dictionary<string, ImageResource> Images { get; set; }
        }

        /// <summary>
        /// Represents the JSON content of an image.
        /// </summary>
        public class ImageResource
        {
            /// <summary>
            /// Converted image value.
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// MIME-type of the image.
            /// </summary>
            public string MimeType { get; set; }
        }

        /// <summary>
        /// Gets the report template object.
        /// </summary>
        /// <param name="report">Report definition.</param>
        /// <param name="resourceLocator">ResourceLocator object</param>
        /// <returns>Composite JSON object.</returns>
        public static ReportTemplate BuildReportTemplate(Report report, ResourceLocator resourceLocator)
        {
            // Item1 holds the subreports and Item2 the themes and images filled by the recursive
            // walk.
            Tuple<Dictionary<string, Report>, ReportResources> rt = CollectResources(report, resourceLocator);
            var ret = new ReportTemplate
            {
                Name = report.Name,
                Definition = report,
                Subreports = rt.Item1,
                Resources = rt.Item2,
            };
            return ret;
        }

        private static Tuple<Dictionary<string, Report>, ReportResources> CollectResources(Report report, ResourceLocator resourceLocator)
        {
            // These collections are passed down the whole recursion, so subreports and resources
            // found at any depth end up in the same maps.
            var subreports = new Dictionary<string, Report>();
            var resources = new ReportResources
            {
                Themes = new Dictionary<string, Theme>(),
                Images = new Dictionary<string, ImageResource>(),
            };
            CollectResources(report, subreports, resources, resourceLocator);
            var result = new Tuple<Dictionary<string, Report>, ReportResources>(subreports, resources);
            return result;
        }

        private static void CollectResources(Report report, IDictionary<string, Report> subreports, ReportResources resources, ResourceLocator resourceLocator)
        {
            // Only the first theme entry is read. An empty expression, or a name for which
            // Theme.Create returns null, adds nothing. A later report naming the same theme
            // overwrites the entry.
            if (report.Themes.Count > 0)
            {
                if (!report.Themes[0].IsEmptyString)
                {
                    var themeName = report.Themes[0].ToString();
                    var theme = Theme.Create(themeName, resourceLocator);
                    if (theme != null)
                        resources.Themes[themeName] = theme;
                }
            }
            // An Image item uses its own Value; any other item is checked for a style background
            // image. An item with neither keeps Source as Database, so it never reaches the fetch
            // below.
            foreach (ReportItem reportItem in ReportItemTraversal.AllReportItems(report))
            {
                var url = string.Empty;
                var source = ImageSource.Database;
                var mimeType = string.Empty;
                if (reportItem is Image imageItem)
                {
                    url = imageItem.Value.ToString();
                    source = imageItem.Source;
                    mimeType = imageItem.MIMEType.ToString();
                }
                else if(reportItem.Style?.BackgroundImage != null)
                {
                    // A null background Value becomes an empty string, which IsExternalUri
                    // rejects, so nothing is fetched for it.
                    url = (reportItem.Style.BackgroundImage.Value ?? string.Empty).ToString();
                    source = reportItem.Style.BackgroundImage.Source;
                    mimeType = reportItem.Style.BackgroundImage.MIMEType.ToString();
                }
                if (source == ImageSource.External && IsExternalUri(url))
                {
                    // The using block disposes the resource stream and also accepts a null one,
                    // which is checked just below.
                    using (var stream = resourceLocator.GetResource(new ResourceInfo(url, ResourceType.Image)).Value)
                    {
                        if (stream != null)
                        {
                            using (var ms = new MemoryStream())
                            {
                                // Copying into a MemoryStream gives the full byte array for
                                // Base64. A later item with the same URL reads the image again and
                                // replaces the entry.
                                stream.CopyTo(ms);
                                ms.Position = 0;
                                resources.Images[url] = new ImageResource()
                                {
                                    Value = Convert.ToBase64String(ms.ToArray()),
                                    MimeType = mimeType,
                                };
                            }
                        }
                    }
                }

                if (reportItem is Subreport subreportItem)
                {
                    string subreportName = subreportItem.ReportName;
                    subreportItem.ReportName = subreportName;
                    // The name is stored before the recursive call. A subreport that includes
                    // itself, directly or through other subreports, is therefore found here and
                    // not loaded again, which stops endless recursion.
                    if (!subreports.ContainsKey(subreportName))
                    {
                        Report subreportDefinition = GetReport(subreportName, resourceLocator);
                        if (subreportDefinition != null)
                        {
                            subreports[subreportName] = subreportDefinition;
                            // The nested report's images and subreports are resolved through
                            // resourceLocator.Fork(subreportName) rather than through the parent's
                            // locator.
                            CollectResources(subreportDefinition, subreports, resources, resourceLocator.Fork(subreportName));
                        }
                    }
                }
            }
        }

        private static bool IsExternalUri(string uri)
        {
            return !string.IsNullOrEmpty(uri) && !uri.StartsWith("http://") && !uri.StartsWith("https://");
        }

        private static Report GetReport(string reportPath, ResourceLocator resourceLocator)
        {
            // Returns null when the locator gives no stream. Otherwise the stream is parsed by
            // PersistenceFilter, whose callback stores the parsed report, and report stays null if
            // that callback is never invoked.
            var reportResource = resourceLocator.GetResource(new ResourceInfo(reportPath, ResourceType.Report));
            if (reportResource.Value != null)
            {
                Report report = null;
                using (var textReader = new StreamReader(reportResource.Value))
                {
                    var deserializer = new PersistenceFilter(ReportComponentFactory.Instance, new Report(), resourceLocator, null, false);
                    deserializer.DeserializeRoot(textReader, (Report rep) => report = rep);
                }
                return report;
            }
            return null;
        }
    }
}
