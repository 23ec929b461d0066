/*
 * Merges a content report into a master report in place, splits a merged report back into its
 * content-only part, and builds a content-report skeleton from a master's placeholders.
 * MergeSourceIntoTarget copies report-level values and appends collections into the master. It
 * then pairs layout sections by index and fills each master ContentPlaceHolder custom item with
 * the items of the same-named placeholder in the content report. UnmergeCombinedReport asks an
 * IMasterContentService who owns each property, dataset, field, filter, resource and layout piece.
 * It keeps child-owned parts and rebuilds master-owned layout as containers holding serialized
 * copies of placeholders. CopyContentPlaceHolders mirrors the master's header, footer, body and
 * nested containers so placeholders end up at matching paths; all helpers are static and share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Rdl
{
    /// <summary>
    /// Provides methods to merge a report into a master report.
    /// </summary>
    public static class MasterMerge
    {
        #region constants

        /// <summary>
        /// Value of CustomReportItem.Type that marks a content placeholder; most checks compare it
        /// case-insensitively with the invariant culture.
        /// </summary>
        private const string ContentPlaceHolderTypeName = "ContentPlaceHolder";
        private const string SharedMasterReportScheme = "server:";
        private const string ReportServerUri = "ReportServerUri";
        #endregion

        /// <summary>
        /// Merges a source report (content report) into a target report (master report).
        /// </summary>
        /// <param name="targetReport"></param>
        /// <param name="sourceReport"></param>
        public static void MergeSourceIntoTarget(Report targetReport, Report sourceReport)
        {
            // Both arguments are checked before anything is changed, so a null argument leaves the
            // target untouched.
            if (targetReport == null)
                throw new ArgumentNullException(nameof(targetReport));
            if (sourceReport == null)
                throw new ArgumentNullException(nameof(sourceReport));

            // The accumulative DesignTime Custom Properties needs to be cleared, otherwise when saving
            // the report would have the custom properties of the content report which is wrong
            targetReport.CustomProperties.Clear();
            // Clear the IsMaster flag, this will mean the parser will not validate that the
            // ContentPlaceHolder only exists in the master report.
            targetReport.IsMaster = false;
            // Merge the Master Report property
            targetReport.MasterReport = sourceReport.MasterReport;
            // Merge the report simple properties.
            targetReport.Name = sourceReport.Name;
            // Simple string properties use "source wins unless empty": an empty Author,
            // Description, DataTransform or DataSchema in the content report keeps the master's
            // value.
            if (sourceReport.Author.Length > 0)
                targetReport.Author = sourceReport.Author;
            if (sourceReport.Description.Length > 0)
                targetReport.Description = sourceReport.Description;
            if (!sourceReport.Language.IsEmptyString)
                targetReport.Language = sourceReport.Language;
            if (sourceReport.DataTransform.Length > 0)
                targetReport.DataTransform = sourceReport.DataTransform;
            if (sourceReport.DataSchema.Length > 0)
                targetReport.DataSchema = sourceReport.DataSchema;
            // A DataElementName equal to "Report" (case-sensitive) is treated like an empty one
            // and does not overwrite the master's value.
            if (sourceReport.DataElementName.Length > 0 && string.Compare(sourceReport.DataElementName, "Report", false, CultureInfo.InvariantCulture) != 0)
                targetReport.DataElementName = sourceReport.DataElementName;
            // Custom XML is replaced as a whole, not combined element by element.
            if (sourceReport.Custom.InnerXML.Length > 0)
                targetReport.Custom.InnerXML = sourceReport.Custom.InnerXML;
            // Themes are replaced wholesale, and only when the content report lists at least one
            // non-empty theme; otherwise the master's themes stay.
            if (sourceReport.Themes.Any(x => !x.IsEmptyString))
            {
                targetReport.Themes.Clear();
                //ignore any empty values
                targetReport.Themes.AddRange(sourceReport.Themes.Where(x => !x.IsEmptyString));
            }
            // Both branches require a non-zero source value, so this copies AutoRefresh exactly
            // when the content report sets it; for example target 30, source 0 keeps 30, and
            // target 30, source 10 gives 10.
            if (targetReport.AutoRefresh == 0 && sourceReport.AutoRefresh != 0 ||
                targetReport.AutoRefresh != 0 && sourceReport.AutoRefresh != 0)
                targetReport.AutoRefresh = sourceReport.AutoRefresh;
            // As with AutoRefresh, the two branches reduce to "source is not AttributeNormal", so
            // AttributeNormal in the content report never overrides the master's style.
            if (targetReport.DataElementStyle == DataElementStyle.AttributeNormal && sourceReport.DataElementStyle != DataElementStyle.AttributeNormal ||
                targetReport.DataElementStyle != DataElementStyle.AttributeNormal && sourceReport.DataElementStyle != DataElementStyle.AttributeNormal)
                targetReport.DataElementStyle = sourceReport.DataElementStyle;
            // Merge the Localization Resources
            if (sourceReport.LocalizationResources.Count > 0)
            {
                // Values are added only into cultures the target collection returns a non-null
                // resource for; see MergeResource.
                MergeLocalizationResources(targetReport.LocalizationResources, sourceReport.LocalizationResources);
            }
            if (sourceReport.Code.Length > 0)
            {
                // Code blocks are concatenated with a CRLF separator only when both sides have
                // code, e.g. "A" and "B" become "A\r\nB", while empty target code simply becomes
                // "B".
                if (targetReport.Code.Length > 0)
                    targetReport.Code = targetReport.Code + "\r\n";
                targetReport.Code = targetReport.Code + sourceReport.Code;
            }
            // merge the Report Items
            foreach (var dataSource in sourceReport.DataSources)
            {
                // Data sources are appended without any name check, unlike datasets and embedded
                // style sheets, which are merged by name below.
                targetReport.DataSources.Add(dataSource);
            }
            MergeDataSets(targetReport.DataSets, sourceReport.DataSets);
            MergeStyleSheets(targetReport.EmbeddedStyleSheets, sourceReport.EmbeddedStyleSheets);
            // A null Libraries collection on the content report counts as empty; the master's
            // collection is created only when there is something to add.
            if (sourceReport.Libraries?.Count > 0)
            {
                if (targetReport.Libraries == null)
                    targetReport.Libraries = new LibrariesCollection();
                foreach (var reference in sourceReport.Libraries)
                {
                    targetReport.Libraries.Add(reference);
                }              
            }

            // Parameters, images, code modules and classes are appended unconditionally, so
            // same-named entries from both reports all end up in the target.
            targetReport.ReportParameters.AddRange(sourceReport.ReportParameters);
            targetReport.EmbeddedImages.AddRange(sourceReport.EmbeddedImages);
            foreach (var codeModule in sourceReport.CodeModules)
            {
                targetReport.CodeModules.Add(codeModule);
            }
            targetReport.Classes.AddRange(sourceReport.Classes);
            // Materialized once because it is indexed in the loop below; a content report without
            // sections yields one synthetic section here.
            var sourceSections = GetReportSections(sourceReport).ToList();
            // A sectioned master requires the same number of sections in the content report,
            // paired by position; a master with top-level layout requires exactly one, so a
            // two-section content report is rejected either way.
            if (targetReport.ReportSections.Count > 0)
            {
                if (targetReport.ReportSections.Count != sourceSections.Count)
                {
                    throw new Exception("The number of sections in the master report and content report are not equal.");
                }

                for (var i = 0; i < targetReport.ReportSections.Count; i++)
                {
                    var targetSection = targetReport.ReportSections[i];
                    var sourceSection = sourceSections[i];
                    MergeSections(targetSection, sourceSection);
                }

            }
            else
            {
                if (sourceSections.Count != 1)
                {
                    throw new Exception("The number of sections in the master report and content report are not equal.");
                }

                var sourcePageHeader = sourceSections[0].Page.PageHeader;
                var sourcePageFooter = sourceSections[0].Page.PageFooter;
                var sourceBody = sourceSections[0].Body;

                // The cast selects the container overload of GetReportItemNames, collecting the
                // names already used by the master's items before any content items are placed.
                var reportItemNames = GetReportItemNames((IReportComponentContainer)targetReport).ToList();
                // Master header and footer are optional; the content report's header or footer is
                // consulted only where the master has one.
                if (targetReport.PageHeader != null)
                    MergeComponentContainer(reportItemNames, targetReport.PageHeader, sourcePageHeader);

                if (targetReport.PageFooter != null)
                    MergeComponentContainer(reportItemNames, targetReport.PageFooter, sourcePageFooter);

                MergeComponentContainer(reportItemNames, targetReport.Body, sourceBody);
            }

            // Style sheet source and value are replaced together and only when the content report
            // has a non-empty value, so the pair stays consistent.
            if (!sourceReport.StyleSheetValue.IsEmptyString)
            {
                targetReport.StyleSheetSource = sourceReport.StyleSheetSource;
                targetReport.StyleSheetValue = sourceReport.StyleSheetValue;
            }

            // add source custom properties after clear below target
            foreach (var customProperty in sourceReport.CustomProperties.Where(x => x.Name != "MasterReport"))
                targetReport.CustomProperties.Add(customProperty);

            // Set last, so the flag is true only when every step above completed; an exception
            // earlier leaves the target partly updated and the flag unset.
            targetReport.IsMerged = true;
        }

        /// <summary>
        /// Merges one section pair; the name list is collected from the target section first so
        /// that content items clashing with any master item in body, header or footer are rejected.
        /// </summary>
        private static void MergeSections(ReportSection targetSection, ReportSection sourceSection)
        {
            var reportItemNames = GetReportItemNames(targetSection).ToList();

            if (targetSection.Page.PageHeader != null)
                MergeComponentContainer(reportItemNames, targetSection.Page.PageHeader, sourceSection.Page.PageHeader);

            if (targetSection.Page.PageFooter != null)
                MergeComponentContainer(reportItemNames, targetSection.Page.PageFooter, sourceSection.Page.PageFooter);

            MergeComponentContainer(reportItemNames, targetSection.Body, sourceSection.Body);
        }

        /// <summary>
        /// Lets a report without sections be treated as one section by wrapping its top-level body,
        /// header and footer in a new ReportSection, so callers can index sections uniformly.
        /// </summary>
        private static IEnumerable<ReportSection> GetReportSections(Report report)
        {
            if (report.ReportSections.Count > 0)
            {
                return report.ReportSections;
            }

            var section = new[] {
                new ReportSection()
                {
                    Body = report.Body,
                    Page = new ReportSectionPage()
                    {
                        PageHeader = report.PageHeader,
                        PageFooter = report.PageFooter
                    }
                }
            };
            return section;
        }

        /// <summary>
        /// Either collection being null ends the merge silently; each source culture is looked up
        /// in the target by its key.
        /// </summary>
        private static void MergeLocalizationResources(LocalizationResourceCollection targetResources,
            LocalizationResourceCollection sourceResources)
        {
            if (targetResources == null || sourceResources == null)
            {
                return;
            }

            foreach (var resource in sourceResources)
            {
                MergeResource(targetResources[resource.Key], resource.Value);
            }
        }

        /// <summary>
        /// A missing target culture (null) makes the call a no-op, so content resources are never
        /// merged into a culture the master collection does not provide.
        /// </summary>
        private static void MergeResource(LocalizationResource targetResource, LocalizationResource sourceResource)
        {
            if (targetResource == null || sourceResource == null)
            {
                return;
            }

            foreach (var property in sourceResource.Data)
            {
                targetResource.AddResourceValue(property.Key, property.Value);
            }
        }

        /// <summary>
        /// Yields names from the body first, then header and footer when present; the same name can
        /// appear more than once.
        /// </summary>
        private static IEnumerable<string> GetReportItemNames(ReportSection section)
        {
            foreach (var name in GetReportItemNames(section.Body))
                yield return name;

            if (section.Page.PageHeader != null)
                foreach (var name in GetReportItemNames(section.Page.PageHeader))
                    yield return name;

            if (section.Page.PageFooter != null)
                foreach (var name in GetReportItemNames(section.Page.PageFooter))
                    yield return name;
        }

        /// <summary>
        /// Walks the component tree depth first, yielding every ReportItem name including nested
        /// ones.
        /// </summary>
        private static IEnumerable<string> GetReportItemNames(IReportComponentContainer container)
        {
            foreach (IReportComponent component in container.Components)
            {
                // A ReportItem yields its own name and, if it is also a container, the names of
                // its nested children.
                var reportItem = component as ReportItem;
                if (reportItem != null)
                {
                    yield return reportItem.Name;
                    if (reportItem is IReportComponentContainer nestedContainer)
                        foreach (var nestedName in GetReportItemNames(nestedContainer))
                            yield return nestedName;
                    // Prevents a ReportItem that is also a container from being walked a second
                    // time by the branch below.
                    continue;
                }

                // Components that are containers but not ReportItems contribute no name of their
                // own, only their children's names.
                var childContainer = component as IReportComponentContainer;
                if (childContainer != null)
                {
                    foreach (var childName in GetReportItemNames(childContainer))
                        yield return childName;
                }
            }
        }

        /// <summary>
        /// Merges the source container into the target container recursively.
        /// </summary>
        /// <param name="existingReportItemNames">A container to answer the question "Is this name in use already?".</param>
        /// <param name="targetContainer"></param>
        /// <param name="sourceContainer"></param>
        /// <remarks>This method assumes: targetContainer and sourceContainer are either both Bodies, both PageHeaders,
        /// or both PageFooters.
        /// This method opperates under the basic assumption that the content report does not want any merge conflicts.
        /// This method will use the existing name for any conflicting report items.
        /// You should validate the is report before doing the merge.</remarks>
        private static void MergeComponentContainer(
            List<string> existingReportItemNames,
            IReportComponentContainer targetContainer, IReportComponentContainer sourceContainer)
        {
            // Only a Body has its height recomputed; headers and footers keep their height.
            var isBody = targetContainer is Body;
            var newHeight = Length.Empty;
            foreach (var item in targetContainer.Components)
            {
                // Every component is cast to ReportItem, so this method expects containers whose
                // components are all report items.
                var reportItem = (ReportItem)item;
                var customReportItem = reportItem as CustomReportItem;
                if ((customReportItem != null) && (string.Compare(customReportItem.Type, ContentPlaceHolderTypeName,
                        true, CultureInfo.InvariantCulture) == 0))
                {
                    // The content placeholder is matched by name only at the same nesting level of
                    // the source container.
                    var contentPlaceHolder = GetChildContentPlaceHolder(customReportItem.Name, sourceContainer);
                    var sourceReportItems = contentPlaceHolder?.ReportItems;
                    if (sourceReportItems != null)
                    {
                        foreach (ReportItem sourceReportItem in sourceReportItems)
                        {
                            // Name clashes are checked case-insensitively against the master's
                            // names, so "Text1" in the content report collides with "TEXT1" in the
                            // master and throws.
                            if (!String.IsNullOrEmpty(
                                existingReportItemNames.Find(
                                    (string s) => (string.Compare(s, sourceReportItem.Name, true, CultureInfo.InvariantCulture) == 0))))
                                throw ReportDefinitionException.ContentReportNonUniqReportItemName(sourceReportItem.Name);

                            // Content items are attached directly to the master placeholder's
                            // ReportItems collection.
                            customReportItem.ReportItems.Add(sourceReportItem);
                        }
                    }
                }

                // Recurses into nested master containers; the matching source scope is a
                // same-named container in the source, or the source container itself when no such
                // container exists but it holds a placeholder.
                if (reportItem is Container containerReportItem)
                {
                    if (!(TryGetChildRectangle(containerReportItem.Name, sourceContainer, out var nestedDataRegionContainer)) &&
                        ChildIsContentPlaceholder(containerReportItem.Name, sourceContainer))
                        nestedDataRegionContainer = sourceContainer;

                    MergeComponentContainer(existingReportItemNames, containerReportItem, nestedDataRegionContainer);
                }

                // Tracks the lowest bottom edge of the master items, e.g. an item at Top 1in with
                // Height 2in gives 3in.
                if (isBody && reportItem.Top + reportItem.Height > newHeight)
                    newHeight = reportItem.Top + reportItem.Height;
            }

            // The body only grows: a 2.5in body becomes 3in in the example above, but a 4in body
            // stays 4in.
            if (isBody)
            {
                var body = targetContainer as Body;
                if (body.Height < newHeight)
                    body.Height = newHeight;// grow the height if needed
            }
        }

        /// <summary>
        /// Returns the first direct child that is a placeholder with exactly this name, or null
        /// when there is none or the source container is null.
        /// </summary>
        private static CustomReportItem GetChildContentPlaceHolder(string name, IReportComponentContainer sourceContainer)
        {
            if (sourceContainer == null)
            {
                return null;
            }

            foreach (var item in sourceContainer.Components)
            {
                var reportItem = (ReportItem)item;
                var customReportItem = reportItem as CustomReportItem;
                if (customReportItem == null)
                {
                    continue;
                }

                // This type comparison uses the default String.Compare overload, which is
                // case-sensitive.
                if (String.Compare(customReportItem.Type, ContentPlaceHolderTypeName) != 0)
                {
                    continue;
                }

                // The placeholder name must match exactly, including case.
                if (String.Compare(customReportItem.Name, name, false, CultureInfo.InvariantCulture) != 0)
                {
                    continue;
                }

                return customReportItem;
            }

            return null;
        }

        /// <summary>
        /// Looks among the direct children of sourceContainer for a Container with exactly this
        /// name; the found container is returned through the out parameter.
        /// </summary>
        private static bool TryGetChildRectangle(string name, IReportComponentContainer sourceContainer,
            out IReportComponentContainer rectangle)
        {
            rectangle = null;
            if (sourceContainer == null)
            {
                return false;
            }

            foreach (var item in sourceContainer.Components)
            {
                var reportItem = (ReportItem)item;
                // Items that are not containers become null here and are skipped by the null check
                // below.
                rectangle = reportItem as Container;
                var namedElement = rectangle as NamedRdlElement;
                if (namedElement == null)
                    continue;

                if (String.Compare(namedElement.Name, name, false, CultureInfo.InvariantCulture) != 0)
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        //used in conjunction with TryGetChildRectangle above
        //TryGetChildRectangle only finds the child if it is a rectangle
        //this determines if it is a contentholder showing no match in TryGetChildRectangle for a rectangle
        //if contentholder return sourceContainer in MergeComponentContainer
        private static bool ChildIsContentPlaceholder(string name, IReportComponentContainer sourceContainer)
        {
            if (sourceContainer == null)
            {
                return false;
            }

            // Only the type is checked here, so any placeholder directly in sourceContainer makes
            // the result true, whatever its name.
            foreach (var item in sourceContainer.Components)
            {
                var reportItem = (ReportItem)item;
                var customReportItem = reportItem as CustomReportItem;
                if (customReportItem == null)
                {
                    continue;
                }

                if (!string.Equals(customReportItem.Type, ContentPlaceHolderTypeName,
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Datasets are matched by exact, case-sensitive name; a match receives the content fields
        /// and filters appended to its own, and an unmatched dataset is added whole.
        /// </summary>
        private static void MergeDataSets(DataSetCollection targetDataSets, DataSetCollection sourceDataSets)
        {
            foreach (DataSet sourceDataSet in sourceDataSets)
            {
                var targetIndex = -1;
                foreach (DataSet targetDataSet in targetDataSets)
                {
                    if (string.Compare(targetDataSet.Name, sourceDataSet.Name, false, CultureInfo.InvariantCulture) == 0)
                    {
                        // The index is looked up again so the matched dataset can be reached
                        // through the collection's indexer as IDataSet.
                        targetIndex = targetDataSets.IndexOf((IDataSet)targetDataSet);
                        break;
                    }
                }

                if (targetIndex > -1)
                {
                    // Merge this DataSet into the existing dataset
                    foreach (Field field in sourceDataSet.Fields)
                    {
                        targetDataSets[targetIndex].Fields.Add(field);
                    }
                    // Filters are appended, so the merged dataset applies both the master's and
                    // the content report's filters.
                    targetDataSets[targetIndex].Filters.AddRange(sourceDataSet.Filters);
                }
                else
                {
                    // Add this Dataset to the Master
                    targetDataSets.Add((IDataSet)sourceDataSet);
                }
            }
        }

        /// <summary>
        /// The master keeps its own style sheet when names collide (exact, case-sensitive match);
        /// only sheets with new names are added.
        /// </summary>
        private static void MergeStyleSheets(List<EmbeddedStyleSheet> targetStyleSheets, List<EmbeddedStyleSheet> sourceStyleSheets)
        {
            foreach (var sourceStyleSheet in sourceStyleSheets)
            {
                if (targetStyleSheets.FirstOrDefault(ss => string.Compare(ss.Name, sourceStyleSheet.Name, false,
                        CultureInfo.InvariantCulture) == 0) == null)
                {
                    targetStyleSheets.Add(sourceStyleSheet);
                }
            }
        }

        #region Unmerge Methods

        /// <summary>
        /// Unmerges a combinedReport (hybrid content report containing all items from master report and itself) 
        /// from its assigned master report,
        /// leaving a content report which still contains ContentPlaceholders where the child portions were
        /// removed from the combine report and itself be only the diffs that were from combineReport
        /// </summary>
        /// <param name="combinedReport">The combined report. (hybrid content report)</param>
        /// <param name="contentService">Interface to an object to determine who owns a given report Item. This is usually
        /// a call back to an object that has the information needed to determine of a given report item is from the 
        /// Content Report or Master Report.</param>
        /// <returns>The unmerged content report</returns>
        public static Report UnmergeCombinedReport(Report combinedReport, IMasterContentService contentService)
        {
            if (combinedReport == null)
                throw new ArgumentNullException(nameof(combinedReport));
            if (contentService == null)
                throw new ArgumentNullException(nameof(contentService));

            // The combined report itself is not modified; the result is a fresh report carrying
            // the same master reference and with IsMaster off.
            var unMergedReport = new Report {IsMaster = false, MasterReport = combinedReport.MasterReport};

            // Each simple property is copied only when the service reports it as changed from the
            // master's value, so unchanged master values stay out of the content report.
            if (contentService.IsUpdatedReportProperty("Author", combinedReport.Author))
                unMergedReport.Author = combinedReport.Author;
            if (contentService.IsUpdatedReportProperty("Description", combinedReport.Description))
                unMergedReport.Description = combinedReport.Description;
            if (contentService.IsUpdatedReportProperty("Language", combinedReport.Language))
                unMergedReport.Language = combinedReport.Language;
            if (contentService.IsUpdatedReportProperty("DataTransform", combinedReport.DataTransform))
                unMergedReport.DataTransform = combinedReport.DataTransform;
            if (contentService.IsUpdatedReportProperty("DataSchema", combinedReport.DataSchema))
                unMergedReport.DataSchema = combinedReport.DataSchema;
            if (contentService.IsUpdatedReportProperty("DataElementName", combinedReport.DataElementName))
                unMergedReport.DataElementName = combinedReport.DataElementName;
            if (contentService.IsUpdatedReportProperty("Custom", combinedReport.Custom))
                unMergedReport.Custom.InnerXML = combinedReport.Custom.InnerXML;
            // Zero AutoRefresh and a zero DataElementStyle are skipped without asking the service,
            // so those values are never written back.
            if (combinedReport.AutoRefresh != 0 && contentService.IsUpdatedReportProperty("AutoRefresh", combinedReport.AutoRefresh))
                unMergedReport.AutoRefresh = combinedReport.AutoRefresh;
            if (combinedReport.DataElementStyle != 0 && contentService.IsUpdatedReportProperty("DataElementStyle", combinedReport.DataElementStyle))
                unMergedReport.DataElementStyle = combinedReport.DataElementStyle;
            // Only the child's share of the code, as split by the service, is kept.
            if (contentService.IsUpdatedReportProperty("Code", combinedReport.Code))
                unMergedReport.Code = contentService.GetCode(combinedReport.Code).ChildCode;
            // For the header and footer, only create one if it had existed in the original content report.
            if (combinedReport.PageHeader != null && SourceOwnsSection(contentService, combinedReport.PageHeader))
                unMergedReport.PageHeader = CloneSection(combinedReport.PageHeader) as PageHeaderFooter;
            if (combinedReport.PageFooter != null && SourceOwnsSection(contentService, combinedReport.PageFooter))
                unMergedReport.PageFooter = CloneSection(combinedReport.PageFooter) as PageHeaderFooter;
            UnmergeLocalizationResources(contentService, unMergedReport.LocalizationResources,
                combinedReport.LocalizationResources);

            foreach (DataSet combinedReportDataSet in combinedReport.DataSets)
            {
                // Any dataset the service does not report as master-owned is kept whole.
                if (contentService.GetOwner((IDataSet)combinedReportDataSet) != ItemOwners.Master)
                {
                    unMergedReport.DataSets.Add((IDataSet)combinedReportDataSet);
                }
                else
                {
                    // Only the child can modify a dataset, the master adds the dataset then the child can modify
                    //  that it however it wants, for example add a new field
                    var targetDataSetFields = new FieldCollection();
                    foreach (Field combinedReportField in combinedReportDataSet.Fields)
                    {
                        if (contentService.GetOwner(combinedReportDataSet.Name, combinedReportField) == ItemOwners.Child)
                            targetDataSetFields.Add(combinedReportField);
                    }
                    var targetDataSetFilters = new List<Filter>();
                    foreach (var combinedReportFilter in combinedReportDataSet.Filters)
                    {
                        if (contentService.GetOwner(combinedReportDataSet.Name, combinedReportFilter) == ItemOwners.Child)
                            targetDataSetFilters.Add(combinedReportFilter);
                    }
                    // A master dataset to which the child added nothing is left out entirely;
                    // otherwise a new dataset with the same name carries just the child's
                    // additions.
                    if (targetDataSetFields.Count > 0 || targetDataSetFilters.Count > 0)
                    {
                        var targetDataset = new DataSet();
                        targetDataset.Name = combinedReportDataSet.Name;
                        foreach (Field field in targetDataSetFields)
                            targetDataset.Fields.Add(field);
                        targetDataset.Filters.AddRange(targetDataSetFilters);
                        unMergedReport.DataSets.Add((IDataSet)targetDataset);
                    }
                }
            }
            // Style sheets, data sources, parameters, images and classes are kept only when the
            // service reports them as child-owned.
            foreach (EmbeddedStyleSheet combinedReportEmbeddedStyleSheet in combinedReport.EmbeddedStyleSheets)
            {
                if (contentService.GetOwner(combinedReportEmbeddedStyleSheet) == ItemOwners.Child)
                {
                    unMergedReport.EmbeddedStyleSheets.Add(combinedReportEmbeddedStyleSheet);
                }
            }
            foreach (DataSource combinedReportDataSource in combinedReport.DataSources)
            {
                if (contentService.GetOwner(combinedReportDataSource) == ItemOwners.Child)
                {
                    unMergedReport.DataSources.Add(combinedReportDataSource);
                }
            }
            foreach (ReportParameter combinedReportReportParameter in combinedReport.ReportParameters)
            {
                if (contentService.GetOwner(combinedReportReportParameter) == ItemOwners.Child)
                {
                    unMergedReport.ReportParameters.Add(combinedReportReportParameter);
                }
            }
            foreach (EmbeddedImage combinedReportEmbeddedImage in combinedReport.EmbeddedImages)
            {
                if (contentService.GetOwner(combinedReportEmbeddedImage) == ItemOwners.Child)
                {
                    unMergedReport.EmbeddedImages.Add(combinedReportEmbeddedImage);
                }
            }
            foreach (CodeClass combinedReportClass in combinedReport.Classes)
            {
                if (contentService.GetOwner(combinedReportClass) == ItemOwners.Child)
                {
                    unMergedReport.Classes.Add(combinedReportClass);
                }
            }
            // Code modules are filtered against the master's list from the service rather than by
            // owner lookup.
            var masterModules = contentService.GetMasterContent("CodeModules") as StringCollection;
            foreach (var codeModule in combinedReport.CodeModules)
            {
                if (!masterModules.Contains(codeModule))
                {
                    unMergedReport.CodeModules.Add(codeModule);
                }
            }
            // if the content report was using report sections then the master report will not have any top level page header/footer
            // and body defined
            if (combinedReport.ReportSections.Count > 0)
            {
                foreach (var combinedSection in combinedReport.ReportSections)
                {
                    // Each combined section becomes a new section with the same name and width;
                    // its layout is filled in below.
                    var section = new ReportSection()
                    {
                        Name = combinedSection.Name,
                        Width = combinedSection.Width,
                    };
                    // A master-owned header is reduced to placeholders and nested containers, and
                    // is dropped when nothing remains; a child-owned header is reused as is.
                    if (combinedSection.Page.PageHeader != null && !SourceOwnsSection(contentService, combinedSection.Page.PageHeader))
                    {
                        var pageHeader = new PageHeaderFooter();
                        if (UnmergeComponentContainer(pageHeader, combinedSection.Page.PageHeader))
                        {
                            section.Page.PageHeader = pageHeader;
                        }
                    }
                    else if (combinedSection.Page.PageHeader != null)
                    {
                        section.Page.PageHeader = combinedSection.Page.PageHeader;
                    }

                    if (combinedSection.Page.PageFooter != null &&
                        !SourceOwnsSection(contentService, combinedSection.Page.PageFooter))
                    {
                        var pageFooter = new PageHeaderFooter();
                        if (UnmergeComponentContainer(pageFooter, combinedSection.Page.PageFooter))
                        {
                            section.Page.PageFooter = pageFooter;
                        }
                    }
                    else if (combinedSection.Page.PageFooter != null)
                    {
                        section.Page.PageFooter = combinedSection.Page.PageFooter;
                    }

                    // The body is always unmerged into the new section's body; the result is
                    // ignored because the section keeps its body even when empty.
                    UnmergeComponentContainer(section.Body, combinedSection.Body);

                    unMergedReport.ReportSections.Add(section);
                }
            }
            else
            {
                // Master-owned top-level header and footer are reduced to placeholders;
                // child-owned ones were already cloned above, since the two ownership checks
                // exclude each other.
                if (combinedReport.PageHeader != null && !SourceOwnsSection(contentService, combinedReport.PageHeader))
                {
                    var PageHeader = new PageHeaderFooter();
                    if (UnmergeComponentContainer(PageHeader, combinedReport.PageHeader))
                    {
                        unMergedReport.PageHeader = PageHeader;
                    }
                }
                if (combinedReport.PageFooter != null && !SourceOwnsSection(contentService, combinedReport.PageFooter))
                {
                    var PageFooter = new PageHeaderFooter();
                    if (UnmergeComponentContainer(PageFooter, combinedReport.PageFooter))
                    {
                        unMergedReport.PageFooter = PageFooter;
                    }
                }
                UnmergeComponentContainer(unMergedReport.Body, combinedReport.Body);
            }

            // Style sheet source and value are always carried over, unlike the properties checked
            // through the service above.
            unMergedReport.StyleSheetSource = combinedReport.StyleSheetSource;
            unMergedReport.StyleSheetValue = combinedReport.StyleSheetValue;

            // The result is a plain content report again, ready to be merged anew.
            unMergedReport.IsMerged = false;

            // Both master-related custom properties are excluded, so they are not saved into the
            // content report.
            foreach (var customProperty in combinedReport.CustomProperties.Where(x => x.Name != "MasterReport" && x.Name != "IsMaster"))
                unMergedReport.CustomProperties.Add(customProperty);

            // Only themes that do not appear in the master's theme list are kept.
            var masterThemes = contentService.GetMasterContent("Themes") as ExpressionInfoCollection;
            foreach (var theme in combinedReport.Themes)
            {
                if (!masterThemes.Contains(theme))
                {
                    unMergedReport.Themes.Add(theme);
                }
            }
            return unMergedReport;
        }

        /// <summary>
        /// For each culture in the combined report, non-master values are copied into the unmerged
        /// report's entry for that culture.
        /// </summary>
        private static void UnmergeLocalizationResources(IMasterContentService contentService,
            LocalizationResourceCollection unmergedResources, LocalizationResourceCollection combinedResources)
        {
            if (unmergedResources == null || combinedResources == null)
            {
                return;
            }

            foreach (var combinedResource in combinedResources)
            {
                var unmergedResource = unmergedResources[combinedResource.Key];
                UmergeResource(contentService, combinedResource.Key, unmergedResource, combinedResource.Value);
                // A culture that ends up with no values after filtering is removed, so the content
                // report has no empty culture entries.
                if (unmergedResource.Count == 0)
                {
                    unmergedResources.RemoveResource(combinedResource.Key);
                }
            }
        }

        /// <summary>
        /// Copies each value the service does not report as master-owned; ownership is asked per
        /// culture, key and value.
        /// </summary>
        private static void UmergeResource(IMasterContentService contentService, string culture,
            LocalizationResource unmergedResource, LocalizationResource combinedResource)
        {
            if (unmergedResource == null || combinedResource == null)
            {
                return;
            }

            foreach (var combinedResourceProperty in combinedResource.Data)
            {
                if (contentService.GetOwner(culture, combinedResourceProperty.Key, combinedResourceProperty.Value) !=
                    ItemOwners.Master)
                {
                    unmergedResource.AddResourceValue(combinedResourceProperty.Key, combinedResourceProperty.Value);
                }
            }
        }

        /// <summary>
        /// Deep-copies a layout container by serializing and deserializing it with the serializer
        /// taken from the container's Site, so the container must be sited.
        /// </summary>
        private static ReportComponentContainer CloneSection(ReportComponentContainer container)
        {
            var serializer = container.Site.GetService(typeof(IComponentSerializationProvider)) as
                IComponentSerializationProvider;
            var serializationService = serializer.GetSerializer(container.GetType()) as
                IComponentSerializationService;

            var stream = new MemoryStream();
            serializationService.Serialize(container, stream);
            // need to convert to string then back to memory stream or deserialization will fail
            // for some reason.
            var str = Encoding.UTF8.GetString(stream.ToArray());
            var newStream = new MemoryStream(Encoding.UTF8.GetBytes(str));
            return serializationService.Deserialize(newStream) as ReportComponentContainer;
        }

        /// <summary>
        /// Unmerges the container by adding copies of the source container's content placeholders to the target,
        /// recursing into nested containers.
        /// </summary>
        /// <param name="targetContainer">The target container.</param>
        /// <param name="sourceContainer">The source container.</param>
        /// <returns>True if the target container is not empty</returns>
        private static bool UnmergeComponentContainer(IRdlContainer targetContainer, IRdlContainer sourceContainer)
        {
            bool targetHasItems = false;
            foreach (ReportItem reportItem in sourceContainer.ReportItems)
            {
                var customReportItem = reportItem as CustomReportItem;
                if ((customReportItem != null) && (string.Compare(customReportItem.Type, ContentPlaceHolderTypeName,
                        true, CultureInfo.InvariantCulture) == 0))
                {
                    // A placeholder without a Site has no serialization service to clone it with,
                    // so it is left out.
                    if (reportItem.Site == null)
                    {
                        continue;
                    }
                    var serializer = (reportItem.Site.GetService(typeof(IComponentSerializationProvider)) as
                        IComponentSerializationProvider);
                    var serializationService = serializer.GetSerializer(reportItem.GetType()) as
                        IComponentSerializationService;
                    var stream = new MemoryStream();
                    serializationService.Serialize(reportItem, stream);

                    // need to convert to string then back to memory stream or deserialization will fail
                    // for some reason.
                    var str = Encoding.UTF8.GetString(stream.ToArray());
                    var newStream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                    var childReportItem = serializationService.Deserialize(newStream) as ReportItem;
                    targetContainer.ReportItems.Add(childReportItem);
                    targetHasItems = true;
                }
                var container = reportItem as Container;
                // This would be a data region.
                if (container != null)
                {
                    // Must create an equal container in order to fire merge rules on container members as well.
                    Container newContainer = new Container { Name = container.Name, Top = container.Top, Left = container.Left, Width = container.Width, Height = container.Height};
                    if (UnmergeComponentContainer(newContainer, container))
                    {
                        targetContainer.ReportItems.Add(newContainer);
                        targetHasItems = true;
                    }
                }
            }

            return targetHasItems;
        }

        /// <summary>
        /// A header or footer counts as content-owned only when the service reports it as Child.
        /// </summary>
        private static bool SourceOwnsSection(IMasterContentService contentService, PageHeaderFooter component)
        {
            return contentService.GetOwner((IComponent)component) == ItemOwners.Child;
        }

        #endregion
        #region Copy Content Place Holders
        /// <summary>
        /// Builds the layout skeleton of a content report from a master: header and footer shells
        /// first, then placeholders and nested container shells in header, footer and body.
        /// </summary>
        public static void CopyContentPlaceHolders(Report masterReport, Report targetReport)
        {
            if (masterReport == null)
                throw new ArgumentNullException(nameof(masterReport));
            if (targetReport == null)
                throw new ArgumentNullException(nameof(targetReport));

            if (masterReport.PageHeader != null)
            {
                targetReport.PageHeader = CopyHeaderFooter(masterReport.PageHeader);
            }
            if (masterReport.PageFooter != null)
            {
                targetReport.PageFooter = CopyHeaderFooter(masterReport.PageFooter);
            }
            // These run after the shells are created above, so the target header and footer exist
            // whenever the master has them.
            if (masterReport.PageHeader != null)
            {
                CopyContentPlaceHolders((IRdlContainer)masterReport.PageHeader, (IRdlContainer)targetReport.PageHeader);
            }
            if (masterReport.PageFooter != null)
            {
                CopyContentPlaceHolders((IRdlContainer)masterReport.PageFooter, (IRdlContainer)targetReport.PageFooter);
            }
            // Now we can copy the place holders in the master's body into the content report's body.
            CopyContentPlaceHolders((IRdlContainer)masterReport.Body, (IRdlContainer)targetReport.Body);
        }

        /// <summary>
        /// Only height, print-on-first and print-on-last flags and style are carried over; items
        /// are added later by CopyContentPlaceHolders.
        /// </summary>
        private static PageHeaderFooter CopyHeaderFooter(PageHeaderFooter headerFooter)
        {
            var newHeaderFooter = new PageHeaderFooter();
            newHeaderFooter.Height = headerFooter.Height;
            newHeaderFooter.PrintOnFirstPage = headerFooter.PrintOnFirstPage;
            newHeaderFooter.PrintOnLastPage = headerFooter.PrintOnLastPage;
            newHeaderFooter.Style = headerFooter.Style;
            return newHeaderFooter;
        }

        /// <summary>
        /// Walks master items recursively, adding placeholders to the target and rebuilding each
        /// master container as an empty shell that receives only its own placeholders and nested
        /// shells.
        /// </summary>
        private static void CopyContentPlaceHolders(IRdlContainer masterContainer, IRdlContainer targetContainer)
        {
            foreach (ReportItem item in masterContainer.ReportItems)
            {
                var masterReportItem = item as CustomReportItem;
                if ((masterReportItem != null) && (string.Compare(masterReportItem.Type, ContentPlaceHolderTypeName,
                        true, CultureInfo.InvariantCulture) == 0))
                {
                    // The master's placeholder item itself is added; no copy is made here.
                    targetContainer.ReportItems.Add(masterReportItem);
                }

                var masterContainerReportItem = item as Container;
                if (masterContainerReportItem == null)
                {
                    continue;
                }

                // Each master container is recreated with the same name and geometry so that
                // MergeComponentContainer can later match it by name.
                var targetContainerReportItem = new Container
                {
                    Name = masterContainerReportItem.Name,
                    Top = masterContainerReportItem.Top,
                    Left = masterContainerReportItem.Left,
                    Width = masterContainerReportItem.Width,
                    Height = masterContainerReportItem.Height
                };
                targetContainer.ReportItems.Add(targetContainerReportItem);
                CopyContentPlaceHolders((IRdlContainer)masterContainerReportItem, (IRdlContainer)targetContainerReportItem);
            }
        }
        #endregion
    }
}
