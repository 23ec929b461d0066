using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;


using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using NativeMethods = GrapeCity.ActiveReports.Design.DdrDesigner.NativeMethods;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
    /// <summary>
    /// This class contains utility methods
    /// </summary>
    internal static partial class DesignerUtilities
    {
        #region Methods

        #region Getting Information Methods (Fields, Parameters, Tables)
        /// <summary>
        /// Get list of fields of the report.
        /// </summary>
        /// <param name="serviceProvider">Service to provide field list for.</param>
        /// <returns>list of report fields.</returns>
        public static StringCollection GetFieldsForSectionRootControl(IServiceProvider serviceProvider, string dataSetName)
        {
            var list = new StringCollection();
            Report report = GetReportFromServiceProvider(serviceProvider);
            if (report == null)
                return list;
            var schemaProviderService = ServiceProviderExtensions.FindService<DataSourceSchemaCache>(ServiceProviderExtensions.GetService<IDesignerHost>(serviceProvider));

            foreach (DataSet ds in report.DataSets)
            {
                if (!string.IsNullOrEmpty(dataSetName) &&
                    string.Compare(ds.Name, dataSetName, true, CultureInfo.InvariantCulture) != 0)
                    continue;

                // If any data set that is not shared has no data source, whether its own or its
                // nested root's, the list built so far is returned at once and later data sets are
                // skipped.
                if (ds.SharedDataSet == null
                    && GetDataSource(report,
                        (GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions.IsNested(ds)
                            ? DataSetUtils.FindRootDataSet(ds, report.DataSets)
                            : ds)?.Query.DataSourceName) == null)
                    return list;

                // When a data set is named, its fields are listed as plain value expressions with
                // no aggregate, and the loop stops after the first data set whose name matches,
                // ignoring case.
                if (!string.IsNullOrEmpty(dataSetName))
                {
                    foreach (Field field in ds.Fields)
                    {
                        string fieldText = string.Format(CultureInfo.InvariantCulture, "={0}", GenerateFieldValueExpression(field.Name));
                        list.Add(fieldText);
                    }
                    return list;
                }

                // With no name given, every data set contributes its fields wrapped in an
                // aggregate scoped to that data set. For example, an int field Amount in Orders
                // gives =Sum(Fields!Amount.Value, "Orders").
                var schema = schemaProviderService?.GetSchema(ds);
                foreach (Field field in GetVisibleDataSetFields(report, ds))
                {
                    var aggregate = GetAggregateForField(schema, field);
                    string fieldText = string.Format(CultureInfo.InvariantCulture,
                        "={0}({1}, \"{2}\")",
                        aggregate,
                        GenerateFieldValueExpression(field.Name),
                        ds.Name);
                    list.Add(fieldText);
                }
            }
            return list;
        }
        #endregion

        #region Global Expression Region

        internal static string GenerateThemeImageExpression(string imageName)
        {
            return string.Format(IsValidCLRIdentifier(imageName) ? "Theme.Images!{0}" : "Theme.Images(\"{0}\")", imageName);
        }

        /// <summary>
        /// Generates field or parameter value expression for given <paramref name="name"/> field or parameter name and <paramref name="expressionKind"/>
        /// </summary>
        private static string GenerateFieldOrParameterValueExpression(string name, ExpressionKind expressionKind)
        {
            // Escaping happens before the identifier test, but that test does not depend on
            // quotes, since a quote already makes a name a non-identifier.
            name = EscapeFieldOrParameterName(name);
            // Identifier names use the bang form, for example Fields!Amount.Value. Other names use
            // the Item form with quotes doubled, for example the name a"b gives
            // Fields.Item("a""b").Value.
            return string.Format(IsValidCLRIdentifier(name) ? "{0}!{1}.Value" : "{0}.Item(\"{1}\").Value", expressionKind, name);
        }

        /// <summary>
        /// Escapes the short name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Escaped short name.</returns>
        private static string EscapeShortName(string name)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in name)
            {
                if (EscapingSymbols.Contains(c))
                    builder.Append('\\');
                builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Unescapes the short name of field or parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Unescaped short name.</returns>
        private static string UnescapeShortFieldOrParameterName(string name)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '\\')
                {
                    // A lone trailing backslash is dropped rather than kept, so "ab\" unescapes to
                    // "ab".
                    if (name.Length <= i + 1)
                        break;
                    // Skips the backslash so the following character is appended literally, even
                    // when it is itself a backslash.
                    i++;
                }
                builder.Append(name[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Escapes the name of field or parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static string EscapeFieldOrParameterName(string name)
        {
            return name.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Unescapes the name of field or parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static string UnescapeFieldOrParameterName(string name)
        {
            return name.Replace("\"\"", "\"");
        }
        #endregion

        #region test path methods

        /// <summary>
        /// Generates field value expression for given <paramref name="fieldName"/> field name
        /// </summary>
        /// <param name="fieldName">actual field name</param>
        /// <returns>generated expression</returns>
        internal static string GenerateFieldValueExpression(string fieldName)
        {
            return GenerateFieldOrParameterValueExpression(fieldName, ExpressionKind.Fields);
        }

        /// <summary>
        /// Generates parameter value expression for given <paramref name="parameterName"/> parameter name
        /// </summary>
        /// <param name="parameterName">actual parameter name</param>
        /// <returns>generated expression</returns>
        internal static string GenerateParameterValueExpression(string parameterName)
        {
            return GenerateFieldOrParameterValueExpression(parameterName, ExpressionKind.Parameters);
        }

        /// <summary>
        /// Generates global value expression for given <paramref name="parameterName"/> parameter name
        /// </summary>
        /// <param name="parameterName">actual parameter name</param>
        /// <returns>generated expression</returns>
        internal static string GenerateGlobalValueExpression(string parameterName)
        {
            // UserID and Language belong to the user collection and every other name goes to
            // globals. The comparison ignores case, so "userid" also maps to the user collection.
            string collectionName = (string.Equals(parameterName, "UserID", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(parameterName, "Language", StringComparison.InvariantCultureIgnoreCase)) ? _userCollectionName : _globalsCollectionName;
            return string.Format(IsValidCLRIdentifier(parameterName) ? "{0}!{1}" : "{0}(\"{1}\")", collectionName, parameterName);
        }

        #endregion

        #region got it

        private static string GetAggregateForField(DataSchemaResult schema, Field field)
        {
            // The schema is matched by DataField, not by the field name, ignoring case. A missing
            // schema or an unmatched field falls back to First.
            var schemaField = schema?.Fields.FirstOrDefault(x =>
                string.Equals(x.Name, field.DataField, StringComparison.InvariantCultureIgnoreCase));
            if (schemaField != null)
                return GetDataSetFieldPrefix(schemaField);
            return "First";
        }

        /// <summary>
        /// Only the listed integer and floating types get Sum. Other types, such as byte, sbyte,
        /// string or DateTime, get First.
        /// </summary>
        internal static string GetDataSetFieldPrefix(ISchemaField field)
        {
            // for any numeric data types we use SUM, otherwise FIRST

            if (field.DataType == typeof(short) ||
                field.DataType == typeof(int)
                || field.DataType == typeof(long) ||
                field.DataType == typeof(decimal) ||
                field.DataType == typeof(double) ||
                field.DataType == typeof(float) ||
                field.DataType == typeof(ushort) ||
                field.DataType == typeof(uint) ||
                field.DataType == typeof(ulong))
            {
                return "Sum";
            }
            return "First";
        }
        #endregion

        /// <summary>
        /// Get DataSource by Name
        /// </summary>
        /// <param name="report">report</param>
        /// <param name="dataSourceName">name of DataSource</param>
        /// <returns>DataSource or null</returns>
        private static DataSource GetDataSource(Report report, string dataSourceName)
        {
            foreach (DataSource source in report.DataSources)
            {
                if (source.Name == dataSourceName)
                    return source;
            }
            return null;
        }

        /// <summary>
        /// Verifies is the size is greater than or equals designer minimal size
        /// </summary>
        /// <param name="designer">designer</param>
        /// <param name="size">size</param>
        /// <returns>validated size</returns>
        public static DesignSize ValidateMinBounds(this IReportItemContainerDesigner designer, DesignSize size)
        {
            if (designer == null || designer.Designers == null)
                return size;
            DesignPoint p;
            DesignSize s;
            designer.Designers.GetMinimalBounds(out p, out s);
            // The minimum extends from the origin to the far edge of the children's bounds. For
            // example, a child at left 1in with width 2in forces a width of at least 3in.
            Length minSizeWidth = p.Left + s.Width;
            Length minSizeHeight = p.Top + s.Height;
            // Each dimension is clamped on its own, so only the side that is too small grows.
            if ((size.Width < minSizeWidth) || (size.Height < minSizeHeight))
                return new DesignSize((size.Width < minSizeWidth) ? minSizeWidth : size.Width,
                    (size.Height < minSizeHeight) ? minSizeHeight : size.Height);
            else
                return size;
        }

        /// <summary>
        /// Determines whether the member changes the component location.
        /// </summary>
        /// <param name="member">proper desccriptor</param>
        /// <returns>should inner report size and location be synched with outer.</returns>
        public static bool GetSynchLocation(this MemberDescriptor member)
        {
            return (member != null) && (member.Name == "ComponentLocation" || member.Name == "Top" || member.Name == "Left");
        }

        /// <summary>
        /// Determines whether the member changes the component size.
        /// </summary>
        /// <param name="member">proper desccriptor</param>
        /// <returns>should inner report size and location be synched with outer.</returns>
        public static bool GetSynchSize(this MemberDescriptor member)
        {
            return (member != null) && (member.Name == "ComponentSize" || member.Name == "Width" || member.Name == "Height");
        }

        /// <summary>
        /// Update theme settings.
        /// </summary>
        /// <param name="control">control</param>
        internal static void UpdateThemeSettings(Control control)
        {
            if (DisableThemes)
            {
                // Passing an empty string as the sub-app list switches off visual styles for the
                // window. Reading Handle forces the handle to be created.
                NativeMethods.SetWindowTheme(control.Handle, null, String.Empty);
                UpdateThemeSettingsControls(control.Controls);
            }
        }

        private static void UpdateThemeSettingsControls(ICollection controls)
        {
            foreach (Control control in controls)
            {
                NativeMethods.SetWindowTheme(control.Handle, null, String.Empty);

                if (control.Controls.Count > 0)
                    UpdateThemeSettingsControls(control.Controls);
            }
        }

        private static bool DisableThemes
        {
            get
            {
                try
                {
                    OperatingSystem os = Environment.OSVersion;
                    // Covers NT version 5.1 and later, or any major version above 5. If comctl32
                    // reports version 6 or higher, themes stay enabled.
                    if ((os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor >= 1) || (os.Version.Major > 5))
                    {
                        NativeMethods.DLLVERSIONINFO pdvi = new NativeMethods.DLLVERSIONINFO();
                        pdvi.cbSize = Marshal.SizeOf(typeof(NativeMethods.DLLVERSIONINFO));
                        if (0 == NativeMethods.DllGetVersion(ref pdvi))
                        {
                            if (pdvi.dwMajorVersion >= 6)
                                return false;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Themes are switched off when the OS supports them but the version-6 common
                // controls check did not succeed.
                return OSFeature.Feature.GetVersionPresent(OSFeature.Themes) != null;
            }
        }

        /// <summary>
        /// Should return true if the given item supports composition.
        /// </summary>
        /// <param name="item">ReportItem to check</param>
        /// <returns>whether report item supports composition or not.</returns>
        public static bool ItemSupportsComposition(IReportComponent item)
        {
            if (item == null)
                return false;
            if (item is TextItem ||
                    item is Image ||
                    item is Line ||
                    item is PageReportModel.Chart ||
                    item is Subreport
                )
                return false;
            return true;
        }

        /// <summary>
        /// Check wether glyph is protected.
        /// </summary>
        /// <param name="masterContentService">master content service</param>
        /// <param name="glyph">glyph to check</param>
        /// <returns>whether glyph is protected or not.</returns>
        public static bool IsGlyphProtected(IMasterContentService masterContentService, Glyph glyph)
        {
            if (glyph == null
                || glyph.Component == null
                || (glyph.Component is Report)
                || ((glyph.ComponentDesigner is SectionDesigner) && ((SectionDesigner)glyph.ComponentDesigner).ControlGlyph != glyph))
                return false;
            return IsItemProtected(masterContentService, glyph.Component as IReportComponent);
        }

        /// <summary>
        /// Should return true if the given item is protected.
        /// </summary>
        /// <param name="designer">ItemDesigner to check</param>
        /// <returns>whether glyph is protected or not.</returns>
        public static bool IsItemProtected(this ReportComponentDesigner designer)
        {
            if (designer == null)
                return false;
            return IsItemProtected(designer.MasterContentService, designer.Component as IReportComponent);
        }
        /// <summary>
        /// Should return true if the given item is protected.
        /// </summary>
        /// <param name="reportComponent">IReportComponent to check</param>
        /// <returns>whether glyph is protected or not.</returns>
        public static bool IsItemProtected(this IMasterContentService masterContentService, IReportComponent reportComponent)
        {
            if (masterContentService == null || reportComponent == null)
                return false;
            ItemOwners itemOwner = masterContentService.GetOwner(reportComponent);
            // Only items owned by the child report, or by no one, are editable. Any other owner
            // makes the item protected.
            return (itemOwner != ItemOwners.None && itemOwner != ItemOwners.Child);
        }

        /// <summary>
        /// Is given ReportItem (Component) placed in the supported place i.e in report or some section
        /// </summary>
        /// <param name="component">Component to Scan</param>
        /// <returns>whether supported or not.</returns>
        public static bool IsComponentSupported(IComponent component)
        {
            // A Body is supported only when the report is not a fixed-page layout report.
            if (component is Body)
                return !IsFplReport(component);
            if (component is Report || component is ReportItem || component is PageHeaderFooter)
                return true;
            return false;
        }

        /// <summary>
        /// Should return true if this report item is content placeholder defined in section of child report
        /// </summary>
        /// <param name="masterContentService">master content service</param>
        /// <param name="reportItem">ReportItem To check</param>
        /// <returns>whether it is about content placeholder or not.</returns>
        public static bool IsProtectedContentPlaceHolder(this IMasterContentService masterContentService, ReportItem reportItem)
        {
            if (masterContentService == null)
                return false;
            if (reportItem == null)
                return false;
            if (masterContentService.IsMaster)
                return false;
            var customReportItem = reportItem as CustomReportItem;
            if (customReportItem == null)
                return false;
            return String.Compare(customReportItem.Type, "ContentPlaceHolder", false) == 0;
        }

        /// <summary>
        /// Should return true if this report is master.
        /// </summary>
        /// <param name="pageReport">PageReport to check</param>
        /// <returns>whether it is master report or not.</returns>
        public static bool IsMasterReport(this PageReport pageReport)
        {
            if (pageReport == null || pageReport.Site == null)
                return false;
            var masterContentService = pageReport.Site.GetService(typeof(IMasterContentService)) as IMasterContentService;
            if (masterContentService != null)
                return masterContentService.IsMaster;
            return false;
        }

        /// <summary>
        /// Determines whether tool of given type is supported by the report.
        /// </summary>
        /// <param name="pageReport">Report to check.</param>
        /// <param name="type">Tool type to check.</param>
        /// <returns><see langword="true"/> if tool supported by the report, otherwise <see langword="false"/>.</returns>
        public static bool GetToolSupported(this PageReport pageReport, Type type)
        {
            if (pageReport == null || type == null)
                return false;
            var service = GlobalServices.Instance.GetService(typeof(ToolboxItemProvider)) as ToolboxItemProvider;
            if (service == null)
                return false;
            if (!service.IsToolboxItem(type))
                return false;
            if (type == typeof(ContentPlaceHolderDesigner))
                return IsMasterReport(pageReport);
            // An overflow placeholder is offered only in fixed-page layout reports. Content
            // placeholders are offered only in master reports.
            if (type == typeof(OverflowPlaceHolder) && !IsFplReport(pageReport))
                return false;
            return true;
        }

        /// <summary>
        /// Determines whether <paramref name="designer"/> contains any <see cref="ContentPlaceHolderDesigner"/>-s.
        /// </summary>
        /// <param name="designer">Designer to check.</param>
        /// <returns><see langword="true"/> if designer contains at least one <see cref="ContentPlaceHolderDesigner"/>, otherwise <see langword="false"/>.</returns>
        public static bool ContainsChildContentPlaceHolder(ReportComponentDesigner designer)
        {
            if (designer == null || designer.MasterContentService == null)
            {
                return false;
            }
            // A placeholder counts only when it belongs to the child report. Others are ignored,
            // but their sub-designers are still searched.
            if (designer.MasterContentService.GetOwner(designer.Component) == ItemOwners.Child)
            {
                if (designer is ContentPlaceHolderDesigner)
                {
                    return true;
                }
            }
            foreach (Control subDesigner in designer.Controls)
            {
                if (ContainsChildContentPlaceHolder(subDesigner as ReportComponentDesigner))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if report is in master-child relationship.
        /// </summary>
        /// <param name="masterContentService"></param>
        /// <returns></returns>
        public static bool IsInMasterReport(this IMasterContentService masterContentService)
        {
            return masterContentService != null && !string.IsNullOrEmpty(masterContentService.MasterReport);
        }

        internal static bool CanAcceptRequiresDesigner(Type t)
        {
            return t == typeof(CustomReportItem);
        }

        public static bool IsItemAllowedInHeaderFooter(this Type componentType)
        {
            if (componentType == null)
                return false;

            if (componentType == typeof(ContentPlaceHolderDesigner))
                return true;

            if (componentType == typeof(DdrDesigner.Designers.FormattedText.FormattedTextDesigner))
                return true;

            if (componentType == typeof(DdrDesigner.Designers.Barcode.BarcodeDesigner))
                return true;

            if (componentType == typeof(DdrDesigner.Designers.InputField.TextInputDesigner)
                || componentType == typeof(DdrDesigner.Designers.InputField.CheckboxInputDesigner))
                return true;

            // Apart from the explicit exceptions above, only intrinsic items are allowed, and data
            // regions, subreports and tables of contents are excluded.
            if (!IsIntrinsicReportItem(componentType) ||
                    componentType.BaseType == typeof(DataRegion)
                    || componentType == typeof(Subreport)
                    || componentType == typeof(TableOfContents)
                )
                return false;

            return true;
        }

        /// <summary>
        /// Determines if data contains or is a <see cref="ContentPlaceHolder"/>.
        /// </summary>
        /// <param name="host">Designer host.</param>
        /// <param name="data">Data to check.</param>
        /// <returns>Returns <see langword="true"/> if data contains or is a <see cref="ContentPlaceHolder"/>, otherwise <see langword="false"/>.</returns>
        public static bool DataContainsContentPlaceHolder(this IDesignerHost host, object data)
        {
            if (data == null)
                return false;
            var navigator = data as DataObjectNavigator;
            // Three forms are checked: a toolbox type, a report item whose designer is a
            // placeholder, and a navigator that describes a placeholder item.
            if (data as Type == typeof(ContentPlaceHolderDesigner)
                || data is ReportItem reportItem && host.GetDesigner(reportItem) is ContentPlaceHolderDesigner
                || navigator != null
                    && navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem
                    && navigator.ObjectType == typeof(ContentPlaceHolderDesigner))
                return true;
            // A dragged glyph collection is searched through both each glyph's component and its
            // designer tree.
            if (navigator != null && navigator.GetObject() is GlyphCollection glyphs)
            {
                foreach (Glyph glyph in glyphs)
                {
                    if (DataContainsContentPlaceHolder(host, glyph.Component)
                        || DesignerContainsContentPlaceHolder(glyph.ComponentDesigner))
                        return true;
                }
            }
            return false;
        }

        private static bool DesignerContainsContentPlaceHolder(Control controlDesigner)
        {
            if (controlDesigner == null)
                return false;
            if (controlDesigner is ContentPlaceHolderDesigner)
                return true;
            foreach (Control subDesigner in controlDesigner.Controls)
            {
                if (DesignerContainsContentPlaceHolder(subDesigner))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if designer supports <see cref="ContentPlaceHolderDesigner"/>-s
        /// </summary>
        /// <param name="host"></param>
        /// <param name="designer"></param>
        /// <returns></returns>
        internal static bool CanAcceptContentPlaceHolders(this IDesignerHost host, ReportComponentDesigner designer)
        {
            if (host == null || designer == null)
                return false;
            if (designer is SectionDesigner)
                return true;
            if (!(designer is ReportItemDesigner itemDesigner))
                return false;
            var reportItem = itemDesigner.ReportItem as IReportComponentContainer;
            if (reportItem == null)
                return false;
            // Walks up through all ancestors. A data region or banded list anywhere above the item
            // rejects placeholders.
            while (reportItem != null)
            {
                if (reportItem is DataRegion || host.GetDesigner(reportItem) is BandedListDesigner)
                    return false;
                reportItem = reportItem.Parent;
            }
            return true;
        }

        /// <summary>
        /// Cuts trailing part of displayed text
        /// </summary>
        /// <param name="text">text to shorten</param>
        /// <returns>shortened text</returns>
        internal static string ShortenDisplayText(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var result = text;
            // Only expressions, meaning text that begins with "=", are shortened. Literal text is
            // returned unchanged.
            if (result.StartsWith("="))
            {
                // Every pattern runs in turn over the progressively shortened text, so the list
                // order in RegularExpressions decides which form is rewritten first.
                foreach (var regExp in RegularExpressions)
                {
                    Match match = regExp.Match(result);
                    if (match.Success)
                        result = ShortenDisplayText(result, match);
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts all match result of <paramref name="match"/>
        /// </summary>
        /// <param name="shortenedText">shortened text</param>
        /// <param name="match">match result</param>
        private static string ShortenDisplayText(string shortenedText, Match match)
        {
            for (; match.Success; match = match.NextMatch())
            {
                string expressionTypeGroup = match.Groups["ExpressionType"].Value;
                string expressionGroup = match.Groups["Expression"].Value;
                string fieldGroup = match.Groups["Field"].Value;
                string prefix = string.Empty;

                if (string.Equals(_fieldsCollectionName, expressionTypeGroup,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = string.Empty;
                    // The long form doubles quotes inside the name. They are undoubled first, then
                    // the bracket-sensitive characters are backslash-escaped so that
                    // ExpandShortenedText can read the name back.
                    fieldGroup = EscapeShortName(UnescapeFieldOrParameterName(fieldGroup));
                }
                else if (string.Equals(_parametersCollectionName, expressionTypeGroup,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = "@";
                    fieldGroup = EscapeShortName(UnescapeFieldOrParameterName(fieldGroup));
                }
                else if (string.Equals(_globalsCollectionName, expressionTypeGroup,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = "&";
                }
                else if (string.Equals(_userCollectionName, expressionTypeGroup,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = "&";
                }
                // String.Replace swaps every copy of the matched expression, not only this match.
                // A later match of the same text then finds nothing left to replace, which is
                // harmless.
                shortenedText = shortenedText.Replace(expressionGroup, "[" + prefix + fieldGroup + "]");

            }
            return shortenedText;
        }

        /// <summary>
        /// Expands the shortened text.
        /// </summary>
        /// <param name="text">text to expand</param>
        /// <returns>expanded text</returns>
        internal static string ExpandShortenedText(this string text)
        {
            if (text == null)
                return null;

            var result = text;
            // Text that does not start with "=" is a literal and is returned unchanged. A null
            // input gives null and an empty one gives empty.
            if (result.StartsWith("="))
            {
                // Fields are expanded first, then parameters, then globals. Each later pass works
                // on the output of the earlier one. The fields pass matches against the original
                // text, which at that point is still equal to result.
                Match match = _shortenedFieldsRegularExpression.Match(text);
                if (match.Success)
                    result = ExpandShortenedText(result, match, string.Empty,
                        s => GenerateFieldValueExpression(UnescapeShortFieldOrParameterName(s)));

                match = _shortenedParametersRegularExpression.Match(result);
                if (match.Success)
                    result = ExpandShortenedText(result, match, "@",
                        s => GenerateParameterValueExpression(UnescapeShortFieldOrParameterName(s)));

                // Global names are passed through unchanged without unescaping, which matches the
                // shortening side, where globals were never escaped.
                match = _shortenedGlobalsRegularExpression.Match(result);
                if (match.Success)
                    result = ExpandShortenedText(result, match, "&", GenerateGlobalValueExpression);
            }
            return result;
        }


        /// <summary>
        /// Expands the  shortened text.
        /// </summary>
        /// <param name="expandedText">text to expand</param>
        /// <param name="match">A Match object.</param>
        /// <param name="prefix">field prefix</param>
        /// <param name="generateExpression">expression generation method</param>
        /// <returns>expanded text</returns>
        private static string ExpandShortenedText(string expandedText,
                Match match, string prefix, ExpressionGenerator generateExpression)
        {
            for (; match.Success; match = match.NextMatch())
            {
                string fieldGroupValue = match.Groups["Field"].Value;
                string generatedExpression = generateExpression(fieldGroupValue);

                int index = expandedText.IndexOf("[" + prefix + fieldGroupValue + "]");
                // Replaces only when the first occurrence sits outside a string literal, judged by
                // an even count of double quotes before it. For example, in ="a[x]" & [x] the
                // first [x] follows one quote, so nothing is replaced on that pass. When it does
                // pass, Replace swaps every occurrence, including any inside quotes later in the
                // text.
                if ((index >= 0) && CharCountEven('"', expandedText.Substring(0, index)))
                    expandedText = expandedText.Replace("[" + prefix + fieldGroupValue + "]", generatedExpression);
            }
            return expandedText;
        }

        public static string GetFieldNameFromExpression(this string expression)
        {
            foreach (var regExp in FieldsPatterns)
            {
                var match = regExp.Match(expression);
                if (match.Success)
                    return match.Groups["Field"].Value;
            }
            return null;
        }

        /// <summary>
        /// Gets the regular expressions that are used to recognize expressions text
        /// </summary>
        private static IEnumerable<Regex> RegularExpressions
        {
            get
            {
                if (_regularExpressions == null)
                {
                    _regularExpressions = new List<Regex>
                                              {
                                                  _fieldsAndParametersRegularExpression,
                                                  _globalsShortRegularExpression,
                                                  _globalsBracesRegularExpression,
                                                  _globalsItemRegularExpression,
                                                  _userRegularExpression
                                              };
                }
                return _regularExpressions;
            }
        }

        /// <summary>
        /// Determines whether a <paramref name="text"/> contains the appropriate
        /// number of characters.
        /// </summary>
        /// <param name="c">Character to locate.</param>
        /// <param name="text">String to search.</param>
        /// <returns></returns>
        private static bool CharCountEven(char c, string text)
        {
            bool evn = true;
            // Each occurrence of c flips the flag, so the result is true for zero, two, four and
            // so on occurrences, and false for an odd count.
            for (int nIndex = text.IndexOf(c); nIndex != -1; nIndex = text.IndexOf(c, nIndex + 1))
                evn = !evn;
            return evn;
        }

        internal static void CopyLocalizedValues(Report report, string oldItemName, string newItemName)
        {
            // Renaming to the same name, which is compared case-sensitively, copies nothing.
            if (report == null || string.Equals(oldItemName, newItemName, StringComparison.InvariantCulture))
                return;
            // each resource table
            foreach(var tbl in report.LocalizationResources)
            {
                var resource = tbl.Value;
                var itemsForAdd = new Dictionary<string, string>();
                // each value for item
                foreach (var keyval in resource.GetResourcesByItemName(oldItemName))
                {
                    var key = keyval.Key;
                    // The key has the form item.member. The part after the first dot is kept, so
                    // when no dot is found the whole key is used.
                    var itemMemberName = key.Substring(key.IndexOf('.') + 1);
                    // save value with the new item key
                    itemsForAdd.Add(string.Format(LocalizationResource.KeyFormat, newItemName, itemMemberName), keyval.Value);
                }
                // New entries are collected first and added afterwards, so that the resource being
                // enumerated is not modified during the loop.
                foreach (var keyVal in itemsForAdd)
                {
                    resource.AddResourceValue(keyVal.Key, keyVal.Value);
                }
            }
        }

        public static bool DeleteReportItem(ReportComponentDesigner designer)
        {
            if (designer == null)
                return false;
            var reportItem = designer.Component as ReportItem;
            if (reportItem == null)
                return false;
            if (!(designer.Parent is IReportItemCompositeDesigner parenCompositeDesigner))
                return false;
            var site = reportItem.Site;
            if (site == null)
                return false;
            // call parent designer for delete reportItem in doc
            var ret = parenCompositeDesigner.Delete(reportItem);
            if (ret)
            {
                // calls when Delete method called from inner report designer
                DestroyRecursively(reportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost, reportItem);
            }
            return ret;
        }

        /// <summary>
        /// Recursively destroys a report item and all child report items
        /// </summary>
        /// <param name="host">DesignerHost</param>
        /// <param name="reportItem">ReportItem to destroy</param>
        /// <param name="fplDesigner">FixedPageDesigner if container is placed inside one.</param>
        /// <param name="removeLocalizedResources"><see langword="true"/> if localized resources should be removed, <see langword="false"/> if localized resources should be kept.</param>
        public static void DestroyRecursively(this IDesignerHost host, ReportItem reportItem, FixedPageDesigner fplDesigner = null, bool removeLocalizedResources = true)
        {
            if (host == null || reportItem == null)
                return;
            // The fixed-page designer is looked up once at the top level and then passed down, so
            // that child calls skip the lookup.
            fplDesigner = fplDesigner ?? GetFplDesigner(RomUtils.GetReportFrodalteVik(reportItem), host);
            // Localized resources are removed unless the caller opts out, or a fixed-page designer
            // says it should not remove all resources.
            if (removeLocalizedResources && (fplDesigner == null || fplDesigner.RemoveAllResources))
            {
                RemoveLocalizedResources(reportItem);
            }

            IRdlContainer container = reportItem as IRdlContainer;
            if (container != null)
                DestroyRecursively(host, container, fplDesigner, removeLocalizedResources);
            else
                host.DestroyComponent(reportItem);
            // Runs after the component is destroyed and uses the name that was captured from the
            // item.
            CleanReportParts(reportItem.Name, host);
        }

        /// <summary>
        /// Recursively destroys a report item container and all child report items
        /// </summary>
        /// <param name="host">DesignerHost</param>
        /// <param name="container">ReportItemContainer to destroy</param>
        /// <param name="fplDesigner">FixedPageDesigner if container is placed inside one.</param>
        /// <param name="removeLocalizedResources"><see langword="true"/> if localized resources should be removed, <see langword="false"/> if localized resources should be kept.</param>
        public static void DestroyRecursively(this IDesignerHost host, IRdlContainer container, FixedPageDesigner fplDesigner = null, bool removeLocalizedResources = true)
        {
            if (host == null || container == null)
                return;
            // Children are destroyed before their container, so every nested item is released
            // through the host.
            foreach (ReportItem innerReportItem in container.ReportItems)
                DestroyRecursively(host, innerReportItem, fplDesigner, removeLocalizedResources);
            host.DestroyComponent(container);
        }
        #endregion
    }
}
