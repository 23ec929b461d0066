/*
 * Supplies the PropertyGrid dropdown choices for an image value, picking them by the image source
 * that a subclass reports through GetSource. For an external source it lists the file names of
 * image resources that the report's resource provider finds at the resource locator's base URI.
 * For an embedded source it lists the names of the current report's embedded images. For a
 * database source it lists theme image expressions followed by field values. With no known source
 * the dropdown still shows, but empty, and text conversion is left to the base converter.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design {
	public abstract class ImageValueExpressionInfoConverterBase : FieldsListStringExpressionInfoConverter
		// Needs to implement this so the intellisense dropdown will appear in the PropertyGrid.
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var source = GetSource(context);
			if (source.HasValue)
			{
				switch (source.GetValueOrDefault())
                {
                    case ImageSource.External:
						{
							// If either service is missing, an empty list is returned instead of
							// null, so the dropdown still opens with no entries.
							if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) is IReportResourceProvider resourceProvider))
								return new StandardValuesCollection(Array.Empty<string>());
							if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ResourceLocator), context) is ResourceLocator resourceLocator))
								return new StandardValuesCollection(Array.Empty<string>());

							var baseUri = resourceLocator.BaseUri;
							// Only these extensions are requested, and Path.GetFileName drops the
							// folder part, so a resource at "img/logo.png" is listed as
							// "logo.png".
							var resources = resourceProvider.GetResources(baseUri, new string[] { ".bmp", ".jpg", ".jpeg", ".gif", ".png", ".emf", ".wmf", ".svg" });

							var names = new string[resources.Count];
							var i = 0;
							foreach (IReportResource resource in resources)
							{
								names[i++] = Path.GetFileName(resource.Path);
							}
							return new StandardValuesCollection(names);
						}

					case ImageSource.Embedded:
						{
							var currentReport = GetCurrentReport(context);
							if (currentReport is null || currentReport.Report is null || currentReport.Report.EmbeddedImages is null)
								return null; //it will allow text input in PropertyGrid
							// Names are listed in the order the report stores its embedded images.
							var names = new string[currentReport.Report.EmbeddedImages.Count];
							for (var i = 0; i < currentReport.Report.EmbeddedImages.Count; i++)
							{
								names[i] = currentReport.Report.EmbeddedImages[i].Name;
							}
							return new StandardValuesCollection(names);
						}

					case ImageSource.Database:
						var serviceComponent = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ITheme), context);
						
						// With no theme service, theme or theme image list, only the database
						// values are offered.
						if (!(serviceComponent is ITheme theme) || theme.Theme is null || theme.Theme.Images is null) 
							return GetDataBaseValues(context);
						var db = GetDataBaseValues(context);
						// Theme images fill the array first and database values follow; with 2
						// theme images and 3 fields, entries 0 to 1 are theme expressions and
						// entries 2 to 4 are fields.
						var items = new object[theme.Theme.Images.Count + db.Count];
						var index = 0;
						foreach (GrapeCity.ActiveReports.Rdl.Themes.Image image in theme.Theme.Images)
						{
							// Each theme image becomes the text "=" plus its generated expression
							// plus ".ImageData". That text is passed through this converter's
							// ConvertFromString, so the entry is built the same way as typed text.
							items[index++] = ConvertFromString($"={ReportDesignHelpers.GenerateThemeImageExpression(image.Name)}.ImageData");
						}
						foreach (var item in db)
						{
							items[index++] = item;
						}
						return new StandardValuesCollection(items);
				}
			}
			return new StandardValuesCollection(new StringCollection()); // Always return something to get the dropdown to apear.
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return base.ConvertFrom(context, culture, value);
        }

		/// <summary>
		/// Gets database values for an image.
		/// </summary>
		/// <param name="context">the context</param>
		/// <returns>StandardValuesCollection</returns>
		StandardValuesCollection GetDataBaseValues(ITypeDescriptorContext context)
		{
			
			var serviceComponent = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context);
            var propertyGrid = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(PropertyGrid), context) as PropertyGrid;

			// Field names of the section root control are offered only when a designer host exists
			// and the grid is showing a StyleTypedDesigner. In every other case the base
			// converter's list is returned.
			if ((serviceComponent is IDesignerHost designer))
			{
				if ((propertyGrid != null) && (propertyGrid.SelectedObject is StyleTypedDesigner))
				{
					return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSectionRootControl(designer));
				}				
			}			
			return base.GetStandardValues(context);
		}

		/// <summary>
		/// Gets the current report from the context.
		/// </summary>
		/// <param name="context">the context</param>
		/// <returns>The PageReport.</returns>
		static PageReport GetCurrentReport(ITypeDescriptorContext context)
		{
			IDesignerHost host;
            // A context without a container gets its host from the context's parent; otherwise the
            // host comes from the service lookup. Null is returned when no host is found or its
            // root component is not a PageReport.
            if (context.Container is null)
            {
				host = ReportDesignHelpers.GetDesignerHostFromContextParent(context);
			}
            else
            {
				host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			}
			if (host is null)
				return null;
			if (!(host.RootComponent is PageReport report))
				return null;
			return report;
		}

		/// <summary>
		/// Gets the Image sources.
		/// </summary>
		/// <param name="context">the context.</param>
		/// <returns>The Image source.</returns>
		protected abstract ImageSource? GetSource(ITypeDescriptorContext context);
	}
}
