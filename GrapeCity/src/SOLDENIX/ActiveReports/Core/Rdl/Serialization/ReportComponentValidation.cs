/*
 * Static helpers for report component validation. Some query the component tree: ancestor type,
 * nested subreports, data regions, unbound data regions, page breaks and the first new-section
 * name. Others turn expression problems into ValidationEntry objects: parse errors, ReportItems
 * references that are out of scope, and forbidden page-level references. The expression checks
 * read ValidationContext.ComponentStack.Current, so they depend on the validator having pushed the
 * component being validated. Names of controls in page headers and footers are collected once and
 * cached in the context's ContextualInformation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    static class ReportComponentValidation
    {
        /// <summary>
        /// The search starts at the component itself and climbs Parent links; it needs an exact
        /// type match, so subclasses of type do not count.
        /// </summary>
        internal static bool HasAncestorOfType(IReportComponent component, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (component == null) return false;
            if (component.GetType() == type) return true;
            else { var parent = component.Parent; return (parent != null) ? (HasAncestorOfType(parent, type)) : (false); }
        }
        internal static bool IsInFixedPage(IReportComponent component)
        {
            return HasAncestorOfType(component, typeof(FixedPage));
        }
        /// <summary>
        /// Depth-first search that stops at the first Subreport, DataRegion, or CustomReportItem
        /// flagged IsDataRegion at any depth.
        /// </summary>
        internal static bool ContainsSubreportOrDataRegion(IReportComponentContainer container)
        {
            if (container == null) return false;
            foreach (var component in container.Components)
            {
                if (component is Subreport || component is DataRegion) return true;
                if (IsCustomDataRegion(component)) return true; var inner = component as IReportComponentContainer; if (inner != null) { if (ContainsSubreportOrDataRegion(inner)) return true; }
            }
            return false;
        }
        internal static bool ContainsUnboundDataRegion(IReportComponentContainer container)
        {
            if (container == null) return false;
            // An item counts as unbound when it is a DataRegion with a null or empty DataSetName,
            // an OverflowPlaceHolder, or a custom item flagged as a data region.
            foreach (var component in container.Components) { var dataRegion = component as DataRegion; if ((dataRegion != null && string.IsNullOrEmpty(dataRegion.DataSetName)) || component is OverflowPlaceHolder) return true; if (IsCustomDataRegion(component)) return true; var inner = component as IReportComponentContainer; if (inner != null) { if (ContainsUnboundDataRegion(inner)) return true; } }
            return false;
        }
        static bool IsCustomDataRegion(IReportComponent component)
        {
            if (component is CustomReportItem) { if ((component as CustomReportItem).IsDataRegion) return true; }
            return false;
        }
        internal static bool ContainsPageBreak(IReportComponentContainer container)
        {
            if (container == null) return false;
            // Only PageBreakAtStart and PageBreakAtEnd on DataRegion items are checked, at any
            // nesting depth.
            foreach (var component in container.Components) { var dataRegion = component as DataRegion; if (dataRegion != null) { if (dataRegion.PageBreakAtEnd || dataRegion.PageBreakAtStart) return true; } var inner = component as IReportComponentContainer; if (inner != null) { if (ContainsPageBreak(inner)) return true; } }
            return false;
        }
        internal static string FindNewSectionName(IReportComponentContainer container)
        {
            string name = string.Empty;
            // The container itself must not be null; only a null Components collection yields the
            // empty result.
            if (container.Components == null) return string.Empty;
            // Returns the first non-empty name in document order, or an empty string when nothing
            // is marked.
            foreach (var component in container.Components) { name = FindNewSectionNameInComponent(component); if (!string.IsNullOrEmpty(name)) return name; }
            return name;
        }
        internal static string FindNewSectionNameInItems(ReportItemCollection items)
        {
            string name = string.Empty;
            if (items == null) return string.Empty;
            foreach (var component in items) { name = FindNewSectionNameInComponent(component); if (!string.IsNullOrEmpty(name)) return name; }
            return name;
        }
        static string FindNewSectionNameInComponent(IReportComponent component)
        {
            string name = string.Empty;
            // A DataRegion with NewSection off falls through, so its own child components are
            // searched next.
            if (component is DataRegion) { var dataRegion = component as DataRegion; if (dataRegion.NewSection) { return dataRegion.Name; } }
            if (IsCustomDataRegion(component)) { var customItem = component as CustomReportItem; if (customItem != null && HasNewSectionXml(customItem)) { return customItem.Name; } }
            var container = component as IReportComponentContainer;
            if (container != null)
            {
                name = FindNewSectionName(container);
                return name;
            }
            return name;
        }
        internal static bool HasNewSectionXml(CustomReportItem item)
        {
            // Only the presence of a NewSection child under the root element matters, not its
            // value; malformed XML counts as not marked.
            if (!string.IsNullOrEmpty(item.InnerXml)) { XmlDocument document = new XmlDocument(); try { document.LoadXml(item.InnerXml); if (document.DocumentElement != null) { if (document.DocumentElement["NewSection"] != null) return true; } } catch (XmlException) { } }
            return false;
        }
        /// <summary>
        /// The names are collected once per report section, or once for the report, and then reused
        /// from ContextualInformation for the rest of the context's life. For a section named
        /// "Main", the cache key is "MainPageHeaderFooterControlNames".
        /// </summary>
        internal static bool IsControlInPageHeaderFooter(IReportComponentContainer container, ValidationContext context, string controlName)
        {
            if (container == null) throw new ArgumentNullException("container");
            if (context == null) throw new ArgumentNullException("context");
            if (controlName == null) throw new ArgumentNullException("controlName");
            ReportSection reportSection = RomUtils.GetReportSectionFrodalteVik(container);
            StringCollection names = null;
            if (reportSection != null)
            {
                string key = reportSection.Name + "PageHeaderFooterControlNames";
                if (!context.ContextualInformation.Contains(key)) CollectSectionPageHeaderFooterNames(reportSection, context);
                names = context.ContextualInformation[key] as StringCollection;
            }
            else
            {
                if (!context.ContextualInformation.Contains("PageHeaderFooterControlNames")) CollectReportPageHeaderFooterNames(RomUtils.GetReportFrodalteVik(container), context);
                names = context.ContextualInformation["PageHeaderFooterControlNames"] as StringCollection;
            }
            if (names == null) return false;
            return names.Contains(controlName);
        }
        /// <summary>
        /// Page-level references are always allowed here.
        /// </summary>
        internal static void AddExpressionWarning(ExpressionInfo expression, IList entries, ValidationContext context, string resourceName, object[] formatArgs, object owner)
        {
            ValidateExpression(expression, entries, context, resourceName, formatArgs, Severity.Warning, owner, true);
        }
        internal static void AddExpressionWarningFlagged(ExpressionInfo expression, IList entries, ValidationContext context, string resourceName, object[] formatArgs, object owner, bool allowPageReferences)
        {
            ValidateExpression(expression, entries, context, resourceName, formatArgs, Severity.Warning, owner, allowPageReferences);
        }
        /// <summary>
        /// Each parse error adds one entry with the given severity and an
        /// InvalidOperationException. A valid expression goes on to the ReportItems scope check.
        /// The page-level check runs in both cases.
        /// </summary>
        internal static void ValidateExpression(ExpressionInfo expression, IList entries, ValidationContext context, string resourceName, object[] formatArgs, Severity severity, object owner, bool allowPageReferences)
        {
            if (entries == null) throw new ArgumentNullException("entries");
            if (expression == null || expression.IsEmptyString) return;
            var results = expression.Validate();
            if (!results.IsValid)
            {
                // The resource string is looked up by name and formatted with formatArgs to form
                // the message prefix.
                var prefix = string.Format(AssemblyResources.Resources.ResourceManager.GetString(resourceName), formatArgs);
                foreach (ValidationResults.ErrorInformation error in results.ErrorDetails)
                {
                    // The error span gives the fragment: a span from index 4 to 9 yields the five
                    // characters starting at index 4.
                    var fragment = expression.Expression.Substring((int)error.ErrorSpan.Start.Index, (int)error.ErrorSpan.Finish.Index - (int)error.ErrorSpan.Start.Index);
                    var message = prefix + " ( " + fragment + "): " + error.ErrorMessage;
                    entries.Add(new ValidationEntry(severity, message, new InvalidOperationException(message), owner));
                }
            }
            else
            {
                ValidateReportItemReferences(context, expression, entries);
            }
            IReportComponent current = context.ComponentStack.Current;
            // Page-level expressions are rejected only when a component is being validated and the
            // caller disallowed page references.
            if (current != null && !allowPageReferences && expression.IsPageLevelExpression())
            {
                // The error message needs formatArgs[0] and formatArgs[1]; with fewer than two
                // arguments the page reference is silently allowed.
                if (formatArgs == null || formatArgs.Length < 2) { return; }
                // The arguments go in as formatArgs[1], the current component's type name, then
                // formatArgs[0].
                var exception = ValidationReportException.InvalidUsingPageNumberReference(new object[] { formatArgs[1], current.GetType().Name, formatArgs[0] });
                entries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, current));
            }
        }
        /// <summary>
        /// Scope rules: a page header may reference page footer items and the reverse, with the
        /// body as a fallback. Outside page sections, a reference must resolve through the scope
        /// chain or the body, and it must not be mixed with Fields, DataSets or DataSource
        /// references.
        /// </summary>
        static void ValidateReportItemReferences(ValidationContext context, ExpressionInfo expression, IList entries)
        {
            string[] referencedItems = expression.GetReferencedReportItems();
            if (referencedItems.Length == 0) return;
            IReportComponent component = context.ComponentStack.Current;
            IReportComponent parentSection = RomUtils.GetParentSection(component);
            Report report = RomUtils.GetReportFrodalteVik(component);
            ReportSection reportSection = RomUtils.GetReportSectionFrodalteVik(component);
            // The header, footer and body come from the enclosing report section when there is
            // one, otherwise from the report.
            PageHeaderFooter pageHeader = reportSection != null ? reportSection.Page.PageHeader : report.PageHeader;
            PageHeaderFooter pageFooter = reportSection != null ? reportSection.Page.PageFooter : report.PageFooter;
            Body body = reportSection != null ? reportSection.Body : report.Body;
            foreach (var itemName in referencedItems)
            {
                // Without a current component, every referenced name is reported as out of scope,
                // with a null owner.
                if (component == null) { addException(null, itemName, AssemblyResources.Resources.ValidationReportItemReferenceNotInScope, ValidationReportException.ErrorCodes.ReportItemExpressionReferenceMustBeInScope, entries); continue; }
                bool inScope;
                if (parentSection == null) { inScope = false; }
                else if (parentSection is PageHeaderFooter || component is PageHeaderFooter)
                {
                    // An item in the header that references another header item finds no match
                    // here; it is in scope only if the name also exists in the body.
                    if (parentSection == pageHeader) inScope = (pageFooter != null && RomUtils.FindReportItemRecursively(pageFooter.ReportItems, itemName) != null);
                    else if (parentSection == pageFooter) inScope = (pageHeader != null && RomUtils.FindReportItemRecursively(pageHeader.ReportItems, itemName) != null);
                    else inScope = true;
                    if (!inScope && body != null) { inScope = RomUtils.FindReportItemRecursively(body.ReportItems, itemName) != null; }
                }
                else
                {
                    // Such a mixed expression adds one error per referenced name and skips the
                    // scope lookup.
                    if (expression.ReferencesFields() || expression.ReferencesDataSets() || expression.ReferencesDataSource()) { addException(component, itemName, AssemblyResources.Resources.ValidationReportItemReferenceWithOtherReferences, ValidationReportException.ErrorCodes.ReportItemExpressionReferenceShouldNotContainOtherReferences, entries); continue; }
                    // Enclosing scopes are searched first, then the whole body recursively.
                    inScope = FindReportItemInScopeOrBody(component, itemName) != null || (body != null && RomUtils.FindReportItemRecursively(body.ReportItems, itemName) != null);
                }
                if (!inScope) { addException(component, itemName, AssemblyResources.Resources.ValidationReportItemReferenceNotInScope, ValidationReportException.ErrorCodes.ReportItemExpressionReferenceMustBeInScope, entries); }
            }
        }
        static string GetComponentName(IReportComponent component)
        {
            // Report items use their Name, and a null component becomes "?".
            string name;
            if (component is ReportItem) name = ((ReportItem)component).Name;
            else if (component is Body) name = "Body";
            else if (component is PageHeaderFooter) name = "Page Section";
            else if (component is Report) name = "Report";
            else name = component == null ? "?" : component.GetType().Name;
            return name;
        }
        /// <summary>
        /// The message is formatted with the component name and item name; both values are also
        /// stored in the exception's Data for later inspection.
        /// </summary>
        static Action<IReportComponent, string, string, ValidationReportException.ErrorCodes, IList> addException = (component, itemName, format, errorCode, entries) =>
            {
                var componentName = GetComponentName(component);
                var message = string.Format(format, componentName, itemName);
                var exception = new ValidationReportException(errorCode, message);
                exception.Data["componentName"] = componentName;
                exception.Data["referencedReportItem"] = itemName;
                entries.Add(new ValidationEntry(Severity.Error, exception.Message, exception, component));
            };
        static ReportItem FindReportItemInScopeOrBody(IReportComponent component, string itemName)
        {
            // Scopes are walked outward through ParentScope, checking only each scope's
            // ReportItemsInScope before falling back to the body.
            for (var scope = FindScope(component); scope != null; scope = scope.ParentScope) { ReportItem item = FindReportItemInScope(itemName, scope.ReportItemsInScope); if (item != null) return item; }
            var report = RomUtils.GetReportFrodalteVik(component);
            var reportSection = RomUtils.GetReportSectionFrodalteVik(component);
            var body = reportSection != null ? reportSection.Body : report.Body;
            if (report == null || body == null) return null;
            return FindReportItemByName(body.ReportItems, itemName);
        }
        static ReportItem FindReportItemByName(IEnumerable items, string itemName)
        {
            foreach (var candidate in RomUtils.GetReportItemsFromScopeRecursively(items))
            {
                var item = candidate as ReportItem;
                // Names are matched case-insensitively with invariant culture, so "textbox1"
                // matches "TextBox1".
                if (item != null) { if (string.Compare(item.Name, itemName, true, CultureInfo.InvariantCulture) == 0) { return item; } }
            }
            return null;
        }
        internal static ReportItem FindReportItemInScope(string itemName, IEnumerable items)
        {
            // The foreach cast assumes that every element of items is a ReportItem.
            foreach (ReportItem item in items) { if (string.Compare(itemName, item.Name, true, CultureInfo.InvariantCulture) == 0) { return item; } }
            return null;
        }
        static IScopeDefinition FindScope(IReportComponent component)
        {
            // Returns the nearest IScopeDefinition, starting with the component itself, or null
            // when no ancestor defines a scope.
            for (IReportComponent current = component; current != null; current = current.Parent) { if (current is IScopeDefinition) return (IScopeDefinition)current; }
            return null;
        }
        static void CollectReportPageHeaderFooterNames(Report report, ValidationContext context)
        {
            if (report == null) throw new ArgumentNullException("report");
            if (context == null) throw new ArgumentNullException("context");
            StringCollection names = new StringCollection();
            // Footer names are added before header names; duplicates are kept.
            if (report.PageFooter != null && report.PageFooter.ReportItems.Count > 0) { CollectControlNames(report.PageFooter, names); }
            if (report.PageHeader != null && report.PageHeader.ReportItems.Count > 0) { CollectControlNames(report.PageHeader, names); }
            context.ContextualInformation.Add("PageHeaderFooterControlNames", names);
        }
        static void CollectSectionPageHeaderFooterNames(ReportSection reportSection, ValidationContext context)
        {
            if (reportSection == null) throw new ArgumentNullException("reportSection");
            if (context == null) throw new ArgumentNullException("context");
            StringCollection names = new StringCollection();
            if (reportSection.Page.PageFooter != null && reportSection.Page.PageFooter.ReportItems.Count > 0) { CollectControlNames(reportSection.Page.PageFooter, names); }
            if (reportSection.Page.PageHeader != null && reportSection.Page.PageHeader.ReportItems.Count > 0) { CollectControlNames(reportSection.Page.PageHeader, names); }
            context.ContextualInformation.Add(reportSection.Name + "PageHeaderFooterControlNames", names);
        }
        static void CollectControlNames(IReportComponentContainer container, StringCollection names)
        {
            if (container == null) throw new ArgumentNullException("container");
            if (names == null) throw new ArgumentNullException("names");
            ReportItem item = container as ReportItem;
            // The container's own name is included when it is a ReportItem, followed by every
            // descendant's name.
            if (item != null) { names.Add(item.Name); }
            foreach (var component in container.Components)
            {
                item = component as ReportItem;
                if (item != null) { names.Add(item.Name); }
                var inner = component as IReportComponentContainer;
                if (inner != null) { CollectControlNames(inner, names); }
            }
        }
        /// <summary>
        /// Rules: the identifier is non-empty, does not start with a digit or underscore, and
        /// contains only letters, digits and underscores. "Total_1" passes, while "1a", "_x" and
        /// "a-b" fail. Non-ASCII letters pass, because the test uses Unicode letter categories.
        /// </summary>
        public static bool IsValidCLRIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier)) return false;
            if (char.IsDigit(identifier, 0) || identifier[0] == '_') return false;
            for (int i = 0; i < identifier.Length; i++)
            {
                if (char.IsLetterOrDigit(identifier, i) == false && identifier[i] != '_') return false;
            }
            return true;
        }
    }
}
