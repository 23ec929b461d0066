/*
 * Supplies the drop-down list of image values for an image property in the designer, choosing the
 * list from the image source that a derived class reports through GetSource. External sources list
 * the file names of image resources found under the report's base location. Embedded sources list
 * the report's embedded image names. Database sources list theme image expressions followed by
 * field values. Each branch pulls what it needs from services reached through the type descriptor
 * context, and most branches fall back to an empty list when a needed service is absent.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Base class for converters that list the image values available
    /// for the image source of the edited item.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ImageValueExpressionInfoConverterBase: FieldsListStringExpressionInfoConverter
    {
        /// <summary>
        /// Derived classes read the image source of the edited item from the context; a null
        /// result, or a source not handled below, yields an empty list.
        /// </summary>
        protected abstract ImageSource? GetSource(ITypeDescriptorContext context);

        /// <summary>
        /// Overridden method of TypeConverter
        /// </summary>
        /// <param name="context">Context information</param>
        /// <returns>true</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var val = GetSource(context);
            switch (val)
            {
                case ImageSource.External:
                    // Both the resource provider and the resource locator are required; if either
                    // service is missing, the list is empty rather than null.
                    IReportResourceProvider reportResourceProvider = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) as IReportResourceProvider;
                    if (reportResourceProvider == null)
                        return new StandardValuesCollection(new string[0]);

                    ResourceLocator locator = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(ResourceLocator), context) as ResourceLocator;
                    if (locator == null)
                        return new StandardValuesCollection(new string[0]);

                    var baseUri = locator.BaseUri;
                    // Only resources under the locator's base URI whose extension is in this image
                    // list are returned, so "logo.png" qualifies but "notes.txt" does not.
                    var resources = reportResourceProvider.GetResources(baseUri, new[] { ".bmp", ".jpg", ".jpeg", ".gif", ".png", ".emf", ".wmf", ".svg", ".tiff", ".tif" });

                    var fileNames = new string[resources.Count];
                    int i = 0;
                    foreach (IReportResource resource in resources)
                    {
                        // Only the file name is kept, so a resource at a nested path is offered by
                        // its bare name; the array is sized from resources.Count, so the
                        // enumeration must yield exactly that many items.
                        fileNames[i++] = Path.GetFileName(resource.Path);
                    }
                    return new StandardValuesCollection(fileNames);
                case ImageSource.Embedded:
                    var report = GetCurrentReport(context);
                    // Unlike the other branches, a missing report or a missing embedded image list
                    // returns null here, not an empty collection.
                    if (report == null || report.Report == null || report.Report.EmbeddedImages == null)
                        return null;

                    // Names are listed in the order the report stores its embedded images.
                    var embeding = new string[report.Report.EmbeddedImages.Count];
                    for (int i2 = 0; i2 < report.Report.EmbeddedImages.Count; i2++)
                        embeding[i2] = report.Report.EmbeddedImages[i2].Name;
                    return new StandardValuesCollection(embeding);

                case ImageSource.Database:
                    var theme = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme;
                    // Without a theme, or with a theme that has no image list, only the field
                    // values are offered.
                    if (theme == null || theme.Theme == null || theme.Theme.Images == null)
                    {
                        return GetDataBaseValues(context);
                    }

                    var baseValues = GetDataBaseValues(context);
                    // Theme images come first, then field values; for example, two theme images
                    // and three field values give five entries, with the images at 0 and 1.
                    var temp = new object[theme.Theme.Images.Count + baseValues.Count];

                    int index = 0;
                    foreach (var img in theme.Theme.Images)
                    {
                        // Each theme image becomes an expression string of the form "=<theme image
                        // expression>.ImageData", passed through this converter's
                        // ConvertFromString rather than stored as plain text.
                        temp[index++] = ConvertFromString(String.Format("={0}.ImageData", DesignerHelpers.GenerateThemeImageExpression(img.Name)));
                    }
                    foreach (var item in baseValues)
                    {
                        temp[index++] = item;
                    }
                    return new StandardValuesCollection(temp);
            }

            return new StandardValuesCollection(new StringCollection());
        }

        /// <summary>
        /// Passes straight through to the base conversion.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Produces field values for the database case: when both the designer host and the
        /// property grid are available and the grid is editing a StyleTypedDesigner, the fields of
        /// the section's root control are listed; any other case uses the base class's standard
        /// values.
        /// </summary>
        private StandardValuesCollection GetDataBaseValues(ITypeDescriptorContext context)
        {
            var idh = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            var propertyGrid = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(PropertyGrid), context) as PropertyGrid;
            if (idh != null)
            {
                if (propertyGrid != null)
                {
                    if (propertyGrid.SelectedObject is StyleTypedDesigner)
                        return new StandardValuesCollection(DesignerHelpers.GetFieldsForSectionRootControl(idh));
                }
            }
            return base.GetStandardValues(context);
        }

        /// <summary>
        /// Finds the designer host through the context's parent when the context has no container,
        /// and as a service otherwise; it returns the host's root component only if that component
        /// is a PageReport, and null in every other case.
        /// </summary>
        private static PageReport GetCurrentReport(ITypeDescriptorContext context)
        {
            IDesignerHost idh;
            if (context.Container == null)
                idh = DesignerHelpers.GetDesignerHostFromContextParent(context);
            else
                idh = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
            if (idh == null)
                return null;

            var report = idh.RootComponent as PageReport;
            if (report == null)
                return null;
            return report;
        }
    }
}
