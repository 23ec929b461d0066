/*
 * Static designer helpers that work on report items through the designer host. They test whether a
 * content placeholder is in dragged data or allowed in a target designer. They convert expression
 * text between its qualified form and a bracketed short form, using a cached list of regular
 * expressions and a quote-parity check. They also delete and destroy report items with their
 * children, localized resources and report parts, rename a site through reflection, reinitialize
 * tablix and chart designers, and create intrinsic or custom report items with default styling.
 * Most entry points return early, with false, null or an empty string, when the host or the item
 * is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Defines a static class that is used by ReportDesigner
    /// </summary>
    internal static partial class DesignerHelpers
    {
        /// <summary>
        /// Determines if content place holder component exists in hierarchy of specified class
        /// </summary>
        /// <param name="designerHost">The designer to check</param>
        /// <param name="value">An object whose hierarchy should be checked</param>
        /// <returns>True - if ContentVisualizing component exists in value parameter object hierarchy</returns>
        public static bool DataContainsContentPlaceHolder(IDesignerHost designerHost, object value)
        {
            // A null value never contains a placeholder. A Type is compared for exact equality and
            // returns at once. A ReportItem or navigator that fails its own check falls through to
            // the glyph scan below, which only navigators can pass.
            if (value == null)
            {
                return false;
            }

            if (value is Type)
            {
                return (Type)value == typeof(ContentPlaceHolderDesigner);
            }
            else if (value is ReportItem)
            {
                // Only a ReportItem whose designer is a ContentPlaceHolderDesigner matches here;
                // any other designer falls through.
                if (designerHost.GetDesigner((ReportItem)value) as ContentPlaceHolderDesigner != null)
                {
                    return true;
                }
            }
            else if (value is DataObjectNavigator)
            {
                DataObjectNavigator navigator = value as DataObjectNavigator;
                // Both conditions must hold: the navigator must describe a report item, and the
                // described type must be exactly ContentPlaceHolderDesigner.
                if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem &&
                    navigator.ObjectType == typeof(ContentPlaceHolderDesigner))
                {
                    return true;
                }
            }

            GlyphCollection glyphs;
            // A navigator that wraps a glyph collection is searched glyph by glyph. Each glyph's
            // component is checked recursively, and so is the control tree of its designer. The
            // first hit ends the search.
            if (value is DataObjectNavigator && (glyphs = (value as DataObjectNavigator).GetObject() as GlyphCollection) != null)
            {
                foreach (Glyph glyph in glyphs)
                {
                    if (DataContainsContentPlaceHolder(designerHost, glyph.Component) ||
                        DesignerContainsContentPlaceHolder(glyph.ComponentDesigner))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first search of a control and all its nested child controls for a
        /// ContentPlaceHolderDesigner instance. A null control returns false, which also covers
        /// glyphs that have no designer.
        /// </summary>
        private static bool DesignerContainsContentPlaceHolder(Control control)
        {
            if (control == null)
            {
                return false;
            }
            if (control is ContentPlaceHolderDesigner)
            {
                return true;
            }
            foreach (Control child in control.Controls)
            {
                if (DesignerContainsContentPlaceHolder(child))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if content place holder component can be added on current designer
        /// </summary>
        /// <param name="designerHost">Designer host</param>
        /// <param name="designer">The designer to check</param>
        /// <returns>True - if ContentVisualizing component can be added</returns>
        internal static bool CanAcceptContentPlaceHolders(IDesignerHost designerHost, ReportComponentDesigner designer)
        {
            if (designerHost == null || designer == null)
            {
                return false;
            }
            // Sections always accept placeholders, with no ancestor check.
            if (designer is SectionDesigner)
            {
                return true;
            }
            ReportItemDesigner rdesign = designer as ReportItemDesigner;
            if (rdesign == null)
            {
                return false;
            }
            // Report items that cannot contain other components are rejected before the ancestor
            // walk.
            IReportComponentContainer container = rdesign.ReportItem as IReportComponentContainer;
            if (container == null)
            {
                return false;
            }
            // The walk goes from the item up through each Parent until null. A DataRegion
            // container, or one whose designer is a BandedListDesigner, at any level blocks
            // placeholders. So a container placed inside a data region returns false, while one
            // whose chain reaches null without either returns true.
            while (container != null)
            {
                ReportItemDesigner packaged = designerHost.GetDesigner(container) as ReportItemDesigner;
                if (container is DataRegion || packaged is BandedListDesigner)
                {
                    return false;
                }
                container = container.Parent;
            }
            return true;
        }

        /// <summary>
        /// Processes display text, replaces qualified field, parameter and global expressions with their short versions
        /// </summary>
        /// <param name="displayText">Text to look for expression</param>
        /// <returns>Display text with short names in expression</returns>
        internal static string ShortenDisplayText(string displayText)
        {
            var text = displayText;

            if (string.IsNullOrEmpty(text))
                return text;

            // Only expressions, which are texts starting with "=", are shortened; plain text is
            // returned as it is.
            if (!text.StartsWith("="))
                return text;

            // The regexes run in the order of RegularExpressions, and each runs on the text
            // already shortened by the ones before it.
            foreach (Regex regex in RegularExpressions)
            {
                Match m = regex.Match(text);
                if (m.Success)
                {
                    text = ShortenDisplayText(text, m);
                }
            }
            return text;
        }

        /// <summary>
        /// Walks every match of one regex and replaces the matched Expression text with a bracketed
        /// short form built from the match's Field group. Fields get no prefix, parameters "@", and
        /// globals and user values "&amp;". A match whose ExpressionType is none of these still
        /// gets "[" + Field + "]" with no prefix.
        /// </summary>
        private static string ShortenDisplayText(string text, Match m)
        {
            for (; m.Success; m = m.NextMatch())
            {
                string expressionType = m.Groups["ExpressionType"].Value;
                string expression = m.Groups["Expression"].Value;
                string field = m.Groups["Field"].Value;

                string prefix = String.Empty;

                if (string.Equals(_fieldsCollectionName, expressionType, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = String.Empty;
                    // Field and parameter names are unescaped from their qualified form and then
                    // escaped for the bracket syntax. Global and user names are used exactly as
                    // captured.
                    field = EscapeShortName(UnescapeFieldOrParameterName(field));
                }
                else if (string.Equals(_parametersCollectionName, expressionType, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = "@";
                    field = EscapeShortName(UnescapeFieldOrParameterName(field));
                }
                else if (string.Equals(_globalsCollectionName, expressionType, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = "&";
                }
                else if (string.Equals(_userCollectionName, expressionType, StringComparison.InvariantCultureIgnoreCase))
                {
                    prefix = "&";
                }

                // Replace swaps every occurrence of the matched expression text, not only this
                // match's position.
                text = text.Replace(expression, "[" + prefix + field + "]");
            }

            return text;
        }

        /// <summary>
        /// Processes editable text, replaces text in brackets with qualified field or parameter expression
        /// </summary>
        /// <param name="text">Editable text to process</param>
        /// <returns>Text with field or parameter names in brackets replaced with qualified field or parameter expression</returns>
        internal static string ExpandShortenedText(string text)
        {
            if (text == null)
                return null;

            var expanded = text;

            // Text that does not start with "=" is not an expression and is never expanded.
            if (!expanded.StartsWith("="))
                return expanded;

            // try to make fields expression out of the new expression text            
            Match m = _shortenedFieldsRegularExpression.Match(text);
            if (m.Success)
            {
                // Expansion runs in a fixed order: fields with no prefix, then parameters with
                // "@", then globals with "&". Each later regex is matched against the text the
                // earlier steps produced.
                expanded = ExpandShortenedText(expanded, m, string.Empty, field => GenerateFieldValueExpression(UnescapeShortFieldOrParameterName(field)));
            }

            // try to make parameters expression out of the new expression text
            m = _shortenedParametersRegularExpression.Match(expanded);
            if (m.Success)
            {
                expanded = ExpandShortenedText(expanded, m, "@", field => GenerateParameterValueExpression(UnescapeShortFieldOrParameterName(field)));
            }

            // try to make globals expression out of the new expression text            
            m = _shortenedGlobalsRegularExpression.Match(expanded);
            if (m.Success)
            {
                expanded = ExpandShortenedText(expanded, m, "&", GenerateGlobalValueExpression);

            }

            return expanded;
        }

        /// <summary>
        /// For each match, the generator builds the qualified expression from the captured Field,
        /// and the bracketed token is swapped for it. Only the first occurrence of the token is
        /// checked for quotes. When that check passes, Replace swaps every occurrence.
        /// </summary>
        private static string ExpandShortenedText(string text, Match m, string prefix, ExpressionValueGenerator generator)
        {
            for (; m.Success; m = m.NextMatch())
            {
                string field = m.Groups["Field"].Value;

                string replacement = generator(field);

                // Don't replace fragments containing quotes. Replacement will create invalid expression in this case. So, don't - just leave as is.
                int index = text.IndexOf("[" + prefix + field + "]");
                // An odd number of double quotes before the token means it sits inside a string
                // literal. For example, in =Fields!A.Value & "x [B] the quote count before [B] is
                // one, so the token is left alone.
                if (index >= 0 && CharCountEven('"', text.Substring(0, index)))
                {
                    text = text.Replace("[" + prefix + field + "]", replacement);
                }
            }

            return text;
        }

        /// <summary>
        /// Returns the field name from the specified expression
        /// </summary>
        /// <param name="expression">Expression string</param>
        /// <returns>Field or parameter name</returns>
        public static string GetFieldNameFromExpression(string expression)
        {
            // Patterns are tried in FieldsPatterns order, and the Field group of the first
            // successful one is returned. If none match, the result is null.
            foreach (Regex regex in FieldsPatterns)
            {
                Match m = regex.Match(expression);
                if (m.Success)
                {
                    return m.Groups["Field"].Value;
                }
            }
            return null;
        }

        #region Methods for FieldsandParameter
        /// <summary>
        /// Lazily builds and caches the five regexes used for shortening. Fields and parameters
        /// come first, then three global forms, then user values, and this order sets the order of
        /// replacement in ShortenDisplayText.
        /// </summary>
        private static IEnumerable<Regex> RegularExpressions
        {
            get
            {
                List<Regex> regexes = _regularExpressions;
                if (regexes == null)
                {
                    regexes = new List<Regex>();
                    regexes.Add(_fieldsAndParametersRegularExpression);
                    regexes.Add(_globalsShortRegularExpression);
                    regexes.Add(_globalsBracesRegularExpression);
                    regexes.Add(_globalsItemRegularExpression);
                    regexes.Add(_userRegularExpression);
                    _regularExpressions = regexes;
                }
                return regexes;
            }
        }

        /// <summary>
        /// Flips a flag once per occurrence of ch, so the result is true for zero, two, four…
        /// occurrences. An empty string gives true.
        /// </summary>
        private static bool CharCountEven(char ch, string text)
        {
            bool result = true;
            for (int pos = text.IndexOf(ch); pos != -1; pos = text.IndexOf(ch, pos + 1))
            {
                result = !result;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Copies localized values of a report item to a new item name.
        /// </summary>
        /// <param name="report">The report</param>
        /// <param name="oldItemName">old Report item name</param>
        /// <param name="newItemName">name of new Report item</param>
        internal static void CopyLocalizedValues(Report report, string oldItemName, string newItemName)
        {
            // Nothing is copied when there is no report or the two names are identical under
            // invariant, case-sensitive comparison.
            if (report == null || string.Equals(oldItemName, newItemName, StringComparison.InvariantCulture))
                return;

            // For each localized locale.
            foreach (KeyValuePair<string, LocalizationResource> pair in report.LocalizationResources)
            {
                LocalizationResource resource = pair.Value;
                var resources = new Dictionary<string, string>();
                // Get the resources with the name of the old item.
                foreach (var resource_pair in resource.GetResourcesByItemName(oldItemName))
                {
                    // Create a new resource.
                    string key = resource_pair.Key;
                    // Keys have the item name before the first '.'; the part after it is kept and
                    // joined to the new item name through KeyFormat. A key with no '.' gives
                    // IndexOf -1, so the whole key is kept.
                    string resourceKey = key.Substring(key.IndexOf('.') + 1);
                    // Entries are collected in a separate dictionary first, so the resource is not
                    // modified while its lookup by the old name is enumerated. Dictionary.Add
                    // throws if two source keys yield the same new key.
                    resources.Add(string.Format(LocalizationResource.KeyFormat, newItemName, resourceKey), resource_pair.Value);
                }
                foreach (var resource_pair in resources)
                {
                    resource.AddResourceValue(resource_pair.Key, resource_pair.Value);
                }
            }
        }

        /// <summary>
        /// Removes the <see cref="ReportItem"/> being wrapped by the designer passed in.
        /// </summary>
        /// <param name="designer">The component designer for the report item to be removed.</param>
        /// <returns><code>true</code> if the component was successfully removed; <code>false</code> otherwise.</returns>
        public static bool DeleteReportItem(ReportComponentDesigner designer)
        {
            if (designer == null)
                return false;

            ReportItem item = designer.Component as ReportItem;

            // Deletion goes through the parent designer, so an item with no composite parent, no
            // component or no site cannot be removed here.
            IReportItemCompositeDesigner parentDesigner = designer.Parent as IReportItemCompositeDesigner;

            if (item == null || parentDesigner == null || item.Site == null)
                return false;

            // Components are destroyed only after the parent designer reports a successful Delete.
            // The host is read from the item's site before destruction.
            bool deleted = parentDesigner.Delete(item);
            if (deleted)
            {
                IDesignerHost host = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                DestroyRecursively(host, item);
            }
            return deleted;
        }

        /// <summary>
        /// Destroys the component and its dependent from the report item
        /// </summary>
        /// <param name="host">Current designer host</param>
        /// <param name="component">Report item to be destroyed</param>
        /// <param name="designer">Fpl designer if there</param>
        /// <param name="removeLocalization">Remove localized values, false to preserve</param>
        public static void DestroyRecursively(IDesignerHost host, ReportItem component, FixedPageDesigner designer = null, bool removeLocalization = true)
        {
            if (host == null || component == null)
                return;

            // The fixed-page designer is resolved once from the item's report and passed down, so
            // every child in the recursion reuses it.
            designer = designer ?? GetFplDesigner(RomUtils.GetReportFrodalteVik(component), host);

            if (removeLocalization)
            {
                // Localized values are removed unless a fixed-page designer exists and has
                // RemoveAllResources turned off.
                if (designer == null || designer.RemoveAllResources)
                {
                    RemoveLocalizedResources(component);
                }
            }

            IRdlContainer container = component as IRdlContainer;
            // Containers go to the IRdlContainer overload, which destroys the children before the
            // container. Leaf items are destroyed directly.
            if (container != null)
                DestroyRecursively(host, container, designer, removeLocalization);
            else
                host.DestroyComponent(component);
            // Report parts are cleaned by name for every item destroyed, children included,
            // because each child passes through this overload.
            CleanReportParts(component.Name, host);
        }

        /// <summary>
        /// Destroys the component and its dependent from the report item
        /// </summary>
        /// <param name="host">Current designer host</param>
        /// <param name="component">Report item to be destroyed</param>
        /// <param name="designer">Fpl designer if there</param>
        /// <param name="removeLocalization">Remove localized values, false to preserve</param>
        public static void DestroyRecursively(IDesignerHost host, IRdlContainer component, FixedPageDesigner designer = null, bool removeLocalization = true)
        {
            if (host == null || component == null)
                return;

            // Each child goes back through the ReportItem overload, so its localization and report
            // parts are handled too. The container itself is destroyed last.
            foreach (ReportItem item in (component as IRdlContainer).ReportItems)
            {
                DestroyRecursively(host, item, designer, removeLocalization);
            }
            host.DestroyComponent((IComponent)component);
        }

        /// <summary>
        /// Renames a site through reflection and then rekeys the host's internal "sites" table. Any
        /// missing piece makes it return silently. If SetName exists but the table field does not,
        /// the site is renamed and the table is left as it was.
        /// </summary>
        public static void HackSiteName(ISite site, string name)
        {
            if (site == null || name == null || site.Name == null)
                return;
            System.Reflection.MethodInfo mi;
            IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return;
            // The old name is captured before SetName runs, because it is needed to remove the
            // stale table entry afterwards.
            string oldName = site.Name;

            if ((mi = site.GetType().GetMethod("SetName")) == null)
                return;
            mi.Invoke(site, new object[] { name });
            System.Reflection.FieldInfo fi = host.GetType().GetField("sites", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            if (fi != null)
            {
                // Using reflection, we should remove old name of component from the HashTable and
                // update it with new name.
                Hashtable ht = fi.GetValue(host) as Hashtable;
                if (ht != null)
                {
                    ht.Remove(oldName);
                    ht[name] = site;
                }
            }
        }

        /// <summary>
        /// Removes ReportParts part that contain specified ReportItem
        /// </summary>
        /// <param name="reportItemName">Name of ReportItem that ReportPart contains</param>
        /// <param name="host">Designer host of designer of the item</param>
        private static void CleanReportParts(string reportItemName, IDesignerHost host)
        {
            // Without a report reachable from the host there are no report parts to clean.
            Report report = GetReportFromServiceProvider(host);
            if (report == null)
                return;

            ReportDesigner designer = host.GetDesigner(report) as ReportDesigner;
            PropertyDescriptor prop = TypeDescriptor.GetProperties(report)["ReportParts"];
            // The loop scans from the end, and the first part referring to the item is removed.
            // The method then returns, so at most one part is removed per call.
            for (int i = designer.DesignerProperties.ReportParts.Count - 1; i >= 0; i--)
            {
                if (designer.DesignerProperties.ReportParts[i].Component.ReportItemName == reportItemName)
                {
                    // Snapshots taken before and after the removal are passed to
                    // OnComponentChanged, with OnComponentChanging raised first, so change
                    // listeners see the ReportParts property change with its old and new values.
                    DesignReportPart[] oldParts = new DesignReportPart[designer.DesignerProperties.ReportParts.Count];
                    designer.DesignerProperties.ReportParts.CopyTo(oldParts, 0);
                    ((IComponentChangeService)host).OnComponentChanging(designer.Component, prop);
                    designer.DesignerProperties.ReportParts.RemoveAt(i);
                    DesignReportPart[] newParts = new DesignReportPart[designer.DesignerProperties.ReportParts.Count];
                    designer.DesignerProperties.ReportParts.CopyTo(newParts, 0);
                    ((IComponentChangeService)host).OnComponentChanged(designer.Component, prop, oldParts, newParts);
                    return;
                }
            }
        }

        /// <summary>
        /// Retrieves current paper size name
        /// </summary>
        /// <param name="host">Designer host</param>
        /// <param name="report">Given report</param>
        /// <returns>Paper size name</returns>
        internal static string GetDesignPaperSizeName(IDesignerHost host, Report report)
        {
            // The result is empty when there is no host, no report, or no ReportDesigner for the
            // report.
            if (host == null || report == null)
                return string.Empty;

            ReportDesigner designer = host.GetDesigner(report) as ReportDesigner;
            if (designer != null)
                return designer.DesignPaperSizeName;
            return string.Empty;
        }

        public static bool ReinitializeComponentDesigner(ReportItemDesigner designer, ReportItem reportItem, bool clearDefinitions)
        {
            // Returns false without doing anything when definitions are to be cleared or there is
            // no item. Otherwise it returns true, even for designer types that need no
            // reinitialization.
            if (clearDefinitions || reportItem == null)
                return false;

            var tablixDesigner = designer as TablixDesigner;
            if (tablixDesigner != null)
            {
                ReinitializeTablixDesigner(reportItem as Tablix, tablixDesigner);
            }
            else
            {
                var dvchartDesigner = designer as DvChartDesigner;
                if (dvchartDesigner != null)
                {
                    ReinitializeChartDesigner(reportItem as GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart, dvchartDesigner);
                }
            }

            return true;
        }

        private static void ReinitializeChartDesigner(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, DvChartDesigner designer)
        {
            // The current header and footer components are destroyed first. The designer is then
            // initialized from the chart and synchronized with its component, in that order.
            designer.DesignerHost.DestroyComponent(designer.Header);
            designer.DesignerHost.DestroyComponent(designer.Footer);
            designer.Initialize(chart);
            designer.SynchronizeWithComponent();
        }

        private static void ReinitializeTablixDesigner(Tablix tablix, TablixDesigner designer)
        {
            designer.Reinitialize(tablix);
        }

        public static ReportItem CreateReportItem(IDesignerHost host, Type type)
        {
            if (host == null || type == null)
                return null;
            // Intrinsic types are created and sited by the host. Other types become a
            // CustomReportItem that is configured here and then sited through SiteReportComponent.
            if (IsIntrinsicReportItem(type))
            {
                {
                    var reportItem = host.CreateComponent(type) as ReportItem;
                    reportItem.Style.FontFamily = CommonResources.DefaultFontFamily;
                    return reportItem;
                }
            }
            else
            {
                var customItem = new CustomReportItem();
                customItem.Type = GetCustomItemTypeName(type);
                // A DisplayNameAttribute on the type, when present and not empty, is stored as a
                // custom property holding the parsed display name.
                var displayName = ((DisplayNameAttribute)System.Reflection.CustomAttributeExtensions.GetCustomAttribute(type, typeof(DisplayNameAttribute)))?.DisplayName;
                if (!string.IsNullOrEmpty(displayName))
                    customItem.CustomProperties.Add(new CustomPropertyDefinition(DisplayName, ExpressionInfo.Parse(displayName)));
                customItem.Style.FontFamily = CommonResources.DefaultFontFamily;
                {
                    // Style defaults are applied after the default font, so a default named
                    // FontFamily overrides it. Names that match no style property are skipped.
                    var styleDefaults = GetCustomItemStyleDefaults(type);
                    if (styleDefaults != null)
                    {
                        var style = customItem.Style;
                        var props = TypeDescriptor.GetProperties(style);
                        foreach (var styleDef in styleDefaults)
                        {
                            var propDescr = props[styleDef.Key];
                            if (propDescr != null)
                                propDescr.SetValue(style, styleDef.Value);
                        }
                    }
                }
                SiteReportComponent(host, customItem);
                return customItem;
            }
        }
    }
}
