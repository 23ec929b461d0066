/*
 * Builds a web preview template from a report: the report itself, each subreport that can be
 * loaded by name, the theme files, and external image files embedded as base64 text.
 * CollectResources walks the report's items recursively and fills one shared subreport dictionary
 * and one shared resource set, so themes and images from subreports land in the same maps as those
 * of the main report. Subreports are read through the RDL persistence filter rather than the JSON
 * serializer. Nested lookups use a locator forked for each subreport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.PageReportModel;
using Asp=GrapeCity.ActiveReports.Core.Rdl;

namespace GrapeCity.ActiveReports.Rdl.Json
{
	/// <summary>
	/// Contains methods for building JSON report templates for web preview.
	/// </summary>
	public static class ReportJsonTemplateBuilder
	{
		/// <summary>
		/// Build a report template.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <param name="resourceLocator"></param>
		/// <returns>Report template.</returns>
		public static ReportTemplate BuildReportTemplate(Report report, ResourceLocator resourceLocator)
		{
			var resources = CollectResources(report, resourceLocator);
			// Item1 holds the subreports keyed by ReportName and Item2 holds the collected themes
			// and images; the main report is stored only as Definition, not in Subreports.
			return new ReportTemplate{ Name = report.Name, Definition = report, Subreports = resources.Item1, Resources = resources.Item2 };
		}

		private static Tuple<Dictionary<string, Report>, ReportResources> CollectResources(Report report, ResourceLocator resourceLocator)
		{
			var subreports = new Dictionary<string, Report>();
			var resources = new ReportResources { Themes = new Dictionary<string, Themes.Theme>(), Images = new Dictionary<string, ImageResource>() };
			CollectResources(report, subreports, resources, resourceLocator);

			return new Tuple<Dictionary<string, Report>, ReportResources>( subreports, resources );
		}

		private static void CollectResources(Report report, IDictionary<string, Report> subreports, ReportResources resources, ResourceLocator resourceLocator)
		{
			// Themes are keyed by their URI, so reports that share a theme share one entry. A
			// theme that Create returns as null is simply left out.
			if (!string.IsNullOrEmpty(report.ThemeUri))
			{
				var theme = Themes.Theme.Create(report.ThemeUri, resourceLocator);
				if (theme != null)
				{
					resources.Themes[report.ThemeUri] = theme;
				}
			}

			foreach (var item in Asp.Serialization.ReportItemExtensions2.AllReportItems(report))
			{
				string value = string.Empty;
				// Database is the default, so items with neither an image nor a background image
				// never reach the external loading branch below.
				ImageSource source = ImageSource.Database;
				string mimeType = string.Empty;
				// An Image item's own value takes precedence; because of the else branch, its
				// style background image is not collected.
				if (item is Image imageItem)
				{
					// A null Value is guarded with ??, as background images are.
					value = (imageItem.Value ?? string.Empty).ToString();
					source = imageItem.Source;
					mimeType = imageItem.MIMEType.ToString();
				}
				else if (item.Style?.BackgroundImage != null)
				{
					value = (item.Style.BackgroundImage.Value ?? string.Empty).ToString();
					source = item.Style.BackgroundImage.Source;
					mimeType = item.Style.BackgroundImage.MIMEType.ToString();
				}
				if (source == ImageSource.External && IsExternalUri(value))
				{
					// If the located resource has a null stream, the using statement does nothing
					// with it and the inner null check skips the image.
					using (var resource = resourceLocator.GetResource(new ResourceInfo(value, ResourceType.Image)).Value)
					{
						if (resource != null)
						{
							using (var memoryStream = new MemoryStream())
							{
								resource.CopyTo(memoryStream);
								memoryStream.Position = 0;
								// Entries are keyed by the image value. An image referenced by
								// several items is read again each time, and the last read
								// overwrites the earlier ones. For example, "logo.png" maps to its
								// base64 bytes and the MIME type text.
								resources.Images[value] = new ImageResource
								{
									Value = Convert.ToBase64String(memoryStream.ToArray()),
									MimeType = mimeType
								};
							}
						}
					}
				}
				if (item is Subreport subreport)
				{
					string subreportName = subreport.ReportName;
					subreport.ReportName = subreportName;
					// The subreport is stored before recursing, so a chain of subreports that
					// refers back to a name already collected stops there. A name whose report
					// cannot be loaded is not stored and is retried at each later reference.
					if (!subreports.ContainsKey(subreportName))
					{
						var subReport = GetReport(subreportName, resourceLocator);
						if (subReport != null)
						{
							subreports[subreportName] = subReport;
							// Resources inside the subreport are resolved through the locator that
							// Fork returns for that subreport name.
							CollectResources(subReport, subreports, resources, resourceLocator.Fork(subreportName));
						}
					}
				}
			}
		}

		private static bool IsExternalUri(string uri) => !string.IsNullOrEmpty(uri) && !uri.StartsWith("http://") && !uri.StartsWith("https://");

		private static Report GetReport(string reportPath, ResourceLocator resourceLocator)
		{
			var resource = resourceLocator.GetResource(new ResourceInfo(reportPath, ResourceType.Report));
			// A missing resource yields null, which keeps the subreport out of the dictionary.
			// Disposing the StreamReader also closes the resource stream.
			if (resource.Value != null)
			{
				Report report = null;
				using (var reader = new StreamReader(resource.Value))
				{
					var filter = new Rdl.Persistence.PersistenceFilter(Rdl.Persistence.ReportComponentFactory.Instance, new Report(), resourceLocator, null, false);
					filter.DeserializeRoot(reader, rep => report = rep);
				}
				// The report is assigned only inside the DeserializeRoot callback, so null is
				// returned if that callback never runs.
				return report;
			}
			return null;
		}

		/// <summary>
		/// A report with subreports.
		/// </summary>
		public class ReportTemplate
		{
			/// <summary>
			/// Template name.
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// Report definition.
			/// </summary>
			public Report Definition { get; set; }

			/// <summary>
			/// Subreports.
			/// </summary>
			public Dictionary<string, Report> Subreports { get; set; }

			/// <summary>
			/// Report resources.
			/// </summary>
			public ReportResources Resources { get; set; }
		}

		/// <summary>
		/// Contains resources for rendering the report.
		/// </summary>
		public class ReportResources
		{
			/// <summary>
			/// Theme resources.
			/// </summary>
			public Dictionary<string, Themes.Theme> Themes { get; set; }

			/// <summary>
			/// External image resources.
			/// </summary>
			public Dictionary<string, ImageResource> Images { get; set; }
		}

		/// <summary>
		/// External image resource.
		/// </summary>
		public class ImageResource
		{
			/// <summary>
			/// Value.
			/// </summary>
			public string Value { get; set; }

			/// <summary>
			/// Mimetype.
			/// </summary>
			public string MimeType { get; set; }
		}
	}
}
