/*
 * Combines two RDL report definitions and separates them again. MergeSourceIntoTarget copies the
 * source report's properties, code, data sources, data sets, styles, parameters, images and custom
 * properties into the target. It then walks the target's sections and moves each item found in a
 * source ContentPlaceHolder into the target placeholder with the same name at the same nesting
 * level. UnmergeCombinedReport goes the other way: it asks an IMasterContentService who owns each
 * part of a combined report, and builds a new Report holding only what is not the master's,
 * cloning placeholders with a serialize-and-deserialize round trip. CopyContentPlaceHolders builds
 * a skeleton report with only headers, footers, containers and placeholders. The class is static
 * and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;

namespace GrapeCity.ActiveReports.Rdl
{
    /// <summary>
    /// Helper class used to merge two RDL documents (a report and its master).
    /// </summary>
    public static class MasterMerge
    {
        /// <summary>
        /// Placeholders are recognised by the Type of a CustomReportItem rather than by a class of
        /// their own; the container walks compare it ignoring case.
        /// </summary>
        private const string ContentPlaceHolderTypeName = "ContentPlaceHolder";
        private const string SharedMasterReportScheme = "server:";

        /// <summary>
        /// Name of the parameter used for report server site.
        /// </summary>
        private const string ReportServerUri = "ReportServerUri";

        /// <summary>
        /// Merges the source report into the target report.
        /// </summary>
        /// <param name="targetReport">The target report.</param>
        /// <param name="sourceReport">The source report.</param>
        /// <exception cref="ArgumentNullException">Thrown when either parameter is <c>null</c>.</exception>
        public static void MergeSourceIntoTarget(Report targetReport, Report sourceReport)
        {
            // Both reports are required, and nothing on the target is changed before both checks
            // pass.
            if (targetReport == null)
            {
                throw new ArgumentNullException("targetReport");
            }
            if (sourceReport == null)
            {
                throw new ArgumentNullException("sourceReport");
            }

            // Clear the report custom properties; the source ones are added at the end
            targetReport.CustomProperties.Clear();

            // Merge all the properties in RDL report

            targetReport.IsMaster = false;// False (Boolean) - Gets or sets a value indicating whether the report will be used as a master report for another report.
            // IsMaster is forced off above, and the master reference here and the name below are
            // copied unconditionally. The optional string properties that follow are copied only
            // when the source has a value, so an empty source value leaves the target's value in
            // place.
            targetReport.MasterReport = sourceReport.MasterReport;

            targetReport.Name = sourceReport.Name;

            // Set/Get Properties

            if (sourceReport.Author.Length > 0)
                targetReport.Author = sourceReport.Author; // Report property (optional)

            if (sourceReport.Description.Length > 0)
                targetReport.Description = sourceReport.Description; // Report property (optional)
            
            if (!sourceReport.Language.IsEmptyString)
                targetReport.Language = sourceReport.Language; // Report property (optional)

            // DataTransform and DataSchema follow the same rule: they are copied only when
            // non-empty.
            if (sourceReport.DataTransform.Length > 0)
                targetReport.DataTransform = sourceReport.DataTransform; // document to which the report data is to be transformed (optional)

            if (sourceReport.DataSchema.Length > 0)
                targetReport.DataSchema = sourceReport.DataSchema; // URI defining the grammar for the data (optional)

            // The source element name is copied only when it is non-empty and not exactly
            // "Report". The comparison is case-sensitive, so a source value of "report" would
            // still be copied.
            if (sourceReport.DataElementName.Length > 0 && String.Compare(sourceReport.DataElementName, "Report", false, System.Globalization.CultureInfo.InvariantCulture) != 0)
                targetReport.DataElementName = sourceReport.DataElementName; // Element name used in Report representations (required if using extended data)

            // Custom data is raw XML text, so the target's whole inner XML is replaced rather than
            // merged element by element.
            if (sourceReport.Custom.InnerXML.Length > 0)
                targetReport.Custom.InnerXML = sourceReport.Custom.InnerXML; // XML element containing user defined properties (optional)

            if (sourceReport.ThemeUri.Length > 0)
                targetReport.ThemeUri = sourceReport.ThemeUri; // URI representing the source of the theme (optional)

            // Both halves of this condition require a non-zero source value, so the effect is to
            // copy whenever the source AutoRefresh is not 0. For example, target 30 with source 0
            // keeps 30, while target 30 with source 60 gives 60.
            if (targetReport.AutoRefresh == 0 && sourceReport.AutoRefresh != 0 || targetReport.AutoRefresh != 0 && sourceReport.AutoRefresh != 0) 
                targetReport.AutoRefresh = sourceReport.AutoRefresh; // Integer - Auto Refresh number of seconds (optional)

            // Likewise this copies whenever the source style is not AttributeNormal, so a source
            // left at AttributeNormal never overrides a target set to ElementNormal.
            if ((targetReport.DataElementStyle == DataElementStyle.AttributeNormal && sourceReport.DataElementStyle != DataElementStyle.AttributeNormal)
                || (targetReport.DataElementStyle != DataElementStyle.AttributeNormal && sourceReport.DataElementStyle != DataElementStyle.AttributeNormal))
                targetReport.DataElementStyle = sourceReport.DataElementStyle;// enum - Dictates how extensible schema data is to be expressed (optional, either ‘AttributeNormal’ or ‘ElementNormal’)

            // Collections Properties
            if (sourceReport.LocalizationResources.Count > 0)
                MergeLocalizationResources(targetReport.LocalizationResources, sourceReport.LocalizationResources);

            // Source code is appended after the target's code, with a CRLF separator only when the
            // target already has some. For example, target "A" and source "B" give "A\r\nB", while
            // an empty target simply takes "B".
            if (sourceReport.Code.Length > 0)
            {
                if (targetReport.Code.Length > 0)
                {
                    targetReport.Code += "\r\n";
                }
                targetReport.Code += sourceReport.Code; // Report class level code elements (optional)
            }

            // Data sources are appended as they are, with no check for a name already present in
            // the target.
            foreach (DataSource item in sourceReport.DataSources)
                targetReport.DataSources.Add(item); // collection of DataSource elements (required unless data is specified as embedded)

            // Data sets with the same name are combined (see MergeDataSets), whereas embedded
            // style sheets below keep the target's copy when names clash.
            MergeDataSets(targetReport.DataSets, sourceReport.DataSets); // collection of DataSet elements (required because it has no default - specify an empty element to use no datasets)

            MergeStyleSheets(targetReport.EmbeddedStyleSheets, sourceReport.EmbeddedStyleSheets); // list of embedded ReportItem styles that can be referenced (optional)

            // A null source Libraries collection counts as empty, and the target collection is
            // created only when there is something to add.
            if ((sourceReport.Libraries?.Count ?? 0) > 0)
            {
                if (targetReport.Libraries == null)
                {
                    targetReport.Libraries = new LibrariesCollection();
                }
                foreach (var item in sourceReport.Libraries)
                    targetReport.Libraries.Add(item); // parts library references (optional)
            }

            // Parameters, images, code modules and classes are appended without duplicate checks,
            // in source order after the target's own entries.
            targetReport.ReportParameters.AddRange(sourceReport.ReportParameters); // report parameters (optional)

            targetReport.EmbeddedImages.AddRange(sourceReport.EmbeddedImages); // set of embedded images (optional)

            foreach (string code in sourceReport.CodeModules)
                targetReport.CodeModules.Add(code); // modules used in code (optional)

            targetReport.Classes.AddRange(sourceReport.Classes); // class declarations used by code (optional)

            // The source's sections are materialised as a list because they are indexed by
            // position below; a source without explicit sections yields one synthetic section.
            var sourceReportSections = GetReportSections(sourceReport).ToList();

            // Sections are paired by index, so target and source must have the same count. For
            // example, a target with two sections and a source with only a top-level body (one
            // synthetic section) throws here.
            if (targetReport.ReportSections.Count > 0)
            {
                if (targetReport.ReportSections.Count != sourceReportSections.Count)
                    throw new Exception("The number of sections in the master report and content report are not equal.");

                for (int i = 0; i < targetReport.ReportSections.Count; i++)
                {
                    var targetSection = targetReport.ReportSections[i];
                    var sourceSection = sourceReportSections[i];
                    MergeSections(targetSection, sourceSection);
                }
            }
            else
            {
                // A target without explicit sections uses its top-level body, header and footer,
                // so the source must reduce to exactly one section.
                if (sourceReportSections.Count != 1)
                    throw new Exception("The number of sections in the master report and content report are not equal.");

                // The source header or footer taken here may be null; only whether the target has
                // a header or footer decides whether that merge runs.
                var sourcePageHeader = sourceReportSections[0].Page.PageHeader;
                var sourcePageFooter = sourceReportSections[0].Page.PageFooter;
                var sourceBody = sourceReportSections[0].Body;

                // Names are gathered from the target before any item is moved. Each item taken
                // from a source placeholder is checked against this list, ignoring case, and a
                // clash throws.
                var existingReportItemNames = GetReportItemNames(targetReport).ToList(); // list unique names

                // Header and footer merges are skipped when the target has none, so items in
                // source header or footer placeholders are then not carried over; the body is
                // always merged.
                if (targetReport.PageHeader != null)
                    MergeComponentContainer(existingReportItemNames, targetReport.PageHeader, 
                        sourcePageHeader); // merge pageheader container
                if (targetReport.PageFooter != null)
                    MergeComponentContainer(existingReportItemNames, targetReport.PageFooter, 
                        sourcePageFooter); // merge pagefooter container
                MergeComponentContainer(existingReportItemNames, targetReport.Body, 
                    sourceBody); // merge body container
            }


            // The style sheet source and value move together, and only when the source has a style
            // sheet value, so an empty value keeps the target's pair.
            if (!sourceReport.StyleSheetValue.IsEmptyString)
            {
                targetReport.StyleSheetSource = sourceReport.StyleSheetSource;
                targetReport.StyleSheetValue = sourceReport.StyleSheetValue;
            }

            // The target's custom properties were cleared at the start, so the result holds only
            // the source's properties, minus the one named "MasterReport".
            foreach (var item in sourceReport.CustomProperties.Where(x => x.Name != "MasterReport"))
            {
                targetReport.CustomProperties.Add(item); // merge Custom Properties
            }

            // The flag is set only after every step has succeeded; an exception above leaves the
            // target partly merged and without this flag.
            targetReport.IsMerged = true;
        }

        /// <summary>
        /// Merges the source section into the target section.
        /// </summary>
        /// <param name="targetSection">The target section.</param>
        /// <param name="sourceSection">The source section.</param>
        private static void MergeSections(ReportSection targetSection, ReportSection sourceSection)
        {
            // Each section builds its own name list, so name uniqueness is enforced per section,
            // not across the whole report.
            var existingReportItemNames = GetReportItemNames(targetSection).ToList(); // list unique names

            // The source header or footer may be null; MergeComponentContainer then finds no
            // matching placeholders or containers and leaves the target's items as they are.
            if (targetSection.Page.PageHeader != null)
                MergeComponentContainer(existingReportItemNames, targetSection.Page.PageHeader, 
                    sourceSection.Page.PageHeader); // merge pageheader container
            if (targetSection.Page.PageFooter != null)
                MergeComponentContainer(existingReportItemNames, targetSection.Page.PageFooter, 
                    sourceSection.Page.PageFooter); // merge pagefooter container
            MergeComponentContainer(existingReportItemNames, targetSection.Body, 
                sourceSection.Body); // merge body container
        }

        /// <summary>
        /// Presents a report's sections uniformly. Explicit sections are returned as they are;
        /// otherwise a new section is built that wraps the report's own body, header and footer
        /// objects. This wrapper is never added to the report.
        /// </summary>
        private static IEnumerable<ReportSection> GetReportSections(Report report)
        {
            if (report.ReportSections.Count > 0)
                return report.ReportSections;

            return new[]
            {
                new ReportSection
                {
                    Body = report.Body,
                    Page = new ReportSectionPage
                    {
                        PageHeader = report.PageHeader,
                        PageFooter = report.PageFooter
                    }
                }
            };
        }

        /// <summary>
        /// Merges per-culture resources: for each source culture, the target resource with the same
        /// key is fetched and the source entries are added to it. A null collection on either side
        /// makes this a no-op.
        /// </summary>
        private static void MergeLocalizationResources(LocalizationResourceCollection targetResources, LocalizationResourceCollection sourceResources)
        {
            if (targetResources == null || sourceResources == null)
            {
                return;
            }
            foreach (var item in sourceResources)
            {
                MergeResource(targetResources[item.Key], item.Value);
            }
        }

        /// <summary>
        /// A missing resource on either side is skipped silently, so source entries for a culture
        /// whose target lookup yields null are not carried over.
        /// </summary>
        private static void MergeResource(LocalizationResource targetResource, LocalizationResource sourceResource)
        {
            if (targetResource == null || sourceResource == null)
            {
                return;
            }
            foreach (var item in sourceResource.Data)
            {
                targetResource.AddResourceValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Enumerates names lazily in body, header, footer order. Only the header and footer are
        /// null-checked, so the section's Body is expected to be present.
        /// </summary>
        private static IEnumerable<string> GetReportItemNames(ReportSection section)
        {
            foreach (var name in GetReportItemNames(section.Body))
            {
                yield return name;
            }

            if (section.Page.PageHeader != null)
            {
                foreach (var name in GetReportItemNames(section.Page.PageHeader))
                {
                    yield return name;
                }
            }

            if (section.Page.PageFooter != null)
            {
                foreach (var name in GetReportItemNames(section.Page.PageFooter))
                {
                    yield return name;
                }
            }
        }

        /// <summary>
        /// A component that is a ReportItem yields its own name and, if it is also a container,
        /// the names of its children.
        /// </summary>
        private static IEnumerable<string> GetReportItemNames(IReportComponentContainer container)
        {
            // A ReportItem yields its own name, plus the names inside it when it is also a
            // container. Other components yield nothing themselves but are searched when they are
            // containers, so items at any nesting of containers are listed. Placeholders are
            // ReportItems, so their own names are included too.
            foreach (IReportComponent item in container.Components)
            {
                ReportItem reportItem = item as ReportItem;
                if (reportItem != null)
                {
                    yield return reportItem.Name;
                    if (reportItem is IReportComponentContainer nestedContainer)
                        foreach (var nestedName in GetReportItemNames(nestedContainer))
                            yield return nestedName;
                }
                else
                {
                    var childContainer = item as IReportComponentContainer;
                    if (childContainer != null)
                    {
                        foreach (var childComponentName in GetReportItemNames((IReportComponentContainer)childContainer))
                        {
                            yield return childComponentName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the target's direct components. Each ContentPlaceHolder receives the items of the
        /// same-named placeholder in the source container. Each other Container recurses with the
        /// same-named container found among the source's direct children, and a missing counterpart
        /// passes null, which leaves that branch unchanged. The foreach casts every component to
        /// ReportItem, so any other component type would throw InvalidCastException.
        /// </summary>
        private static void MergeComponentContainer(List<String> existingReportItemNames, IReportComponentContainer targetContainer,
            IReportComponentContainer sourceContainer)
        {
            // Only a Body has its height adjusted after merging; the else branch does the same
            // placeholder work for headers, footers and nested containers without changing any
            // size.
            bool rptContainer = targetContainer is Body;
                if (rptContainer)
                {
                    // Tracks the lowest bottom edge among the body's top-level items, measured
                    // after their placeholders have been filled.
                    Length bodyHeight = Length.Empty;
                    foreach (ReportItem ri in targetContainer.Components)
                    {
                        if (!((ri is CustomReportItem) && String.Compare(
                            ((CustomReportItem)ri).Type, ContentPlaceHolderTypeName, true,
                            System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            if (ri is Container)
                                MergeComponentContainer(existingReportItemNames, (Container)ri,
                                    GetChildRectangle(((Container)ri).Name, sourceContainer));
                        }
                        else
                        {
                            CustomReportItem targetPlaceholder = (CustomReportItem)ri;

                            // Find the ContentPlaceHolder in source with the same name
                            CustomReportItem sourcePlaceholder = GetChildContentPlaceHolder(targetPlaceholder.Name, sourceContainer);
                            // A source without a matching placeholder, or one whose item list is
                            // null, contributes nothing and raises no error.
                            if (sourcePlaceholder != null && sourcePlaceholder.ReportItems != null)
                            {
                                foreach (ReportItem sourceReportItem in sourcePlaceholder.ReportItems)
                                {
                                    // The name check ignores case and uses invariant culture, so a
                                    // source item "Title" against an existing "TITLE" throws. The
                                    // exception stops the merge with any earlier items already
                                    // moved.
                                    if (
                                        !String.IsNullOrEmpty(existingReportItemNames.Find(s => String.Compare(s, sourceReportItem.Name, true,
                                                                                                           System.Globalization.CultureInfo.InvariantCulture) == 0)))
                                    {
                                        throw ReportDefinitionException.ContentReportNonUniqReportItemName(sourceReportItem.Name);
                                    }
                                    targetPlaceholder.ReportItems.Add(sourceReportItem);
                                }
                            }
                        }

                        // For example, items with Top 1in/Height 2in and Top 0.5in/Height 3in give
                        // a bottom edge of 3.5in. A 3in body then grows to 3.5in while a 4in body
                        // stays at 4in, since the height only ever increases.
                        if (rptContainer)
                        {
                            if (ri.Top + ri.Height > bodyHeight)
                                bodyHeight = ri.Top + ri.Height;
                        }
                    }
                    if (rptContainer)
                    {
                        Body body = (Body)targetContainer;
                        if (body.Height < bodyHeight)
                            body.Height = bodyHeight;
                    }
                }
                else
                {
                    // Headers, footers and nested containers use the same placeholder matching as
                    // the body branch, but nothing here grows their size to fit the moved items.
                    foreach (ReportItem ri in targetContainer.Components)
                    {
                        if (!((ri is CustomReportItem) && String.Compare(
                            ((CustomReportItem)ri).Type, ContentPlaceHolderTypeName, true,
                            System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            if (ri is Container)
                                MergeComponentContainer(existingReportItemNames, (Container)ri,
                                    GetChildRectangle(((Container)ri).Name, sourceContainer));
                        }
                        else
                        {
                            CustomReportItem targetPlaceholder = (CustomReportItem)ri;

                            // Find the ContentPlaceHolder in source with the same name
                            CustomReportItem sourcePlaceholder = GetChildContentPlaceHolder(targetPlaceholder.Name, sourceContainer);
                            if (sourcePlaceholder != null && sourcePlaceholder.ReportItems != null)
                            {
                                foreach (ReportItem sourceReportItem in sourcePlaceholder.ReportItems)
                                {
                                    if (
                                        !String.IsNullOrEmpty(existingReportItemNames.Find(s => String.Compare(s, sourceReportItem.Name, true,
                                                                                                           System.Globalization.CultureInfo.InvariantCulture) == 0)))
                                    {
                                        throw ReportDefinitionException.ContentReportNonUniqReportItemName(sourceReportItem.Name);
                                    }
                                    targetPlaceholder.ReportItems.Add(sourceReportItem);
                                }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Returns the specified child content placeholder
        /// </summary>
        /// <param name="name">The name of the content placeholder.</param>
        /// <param name="sourceContainer">The container to search.</param>
        private static CustomReportItem GetChildContentPlaceHolder(string name, IReportComponentContainer sourceContainer)
        {
            // A null container stands for a source branch with no counterpart, and yields null
            // rather than an error.
            if (sourceContainer == null)
                return null;

            // Only direct children are searched. A match must be a CustomReportItem whose Type and
            // Name both match, the name case-sensitively, and the first match wins.
            foreach (var ri in sourceContainer.Components)
            {
                CustomReportItem crt = ri as CustomReportItem;
                if (crt != null)
                {
                    if (String.Compare(crt.Type, ContentPlaceHolderTypeName) == 0)
                    {
                        if (String.Compare(crt.Name, name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            return crt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first direct child Container whose name matches exactly, case included, so
        /// nested containers are paired by name one level at a time. Null input or no match gives
        /// null.
        /// </summary>
        private static Container GetChildRectangle(string name, IReportComponentContainer sourceContainer)
        {
            if (sourceContainer == null)
                return null;

            foreach (var ri in sourceContainer.Components)
            {
                Container ecr = ri as Container;
                if (ecr != null)
                {
                    if (String.Compare(ecr.Name, name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        return ecr;
                }
            }
            return null;
        }

        /// <summary>
        /// Merges DataSets
        /// </summary>
        /// <param name="sourceDataSets">
        /// Source DataSets
        /// </param>
        /// <param name="targetDataSets">
        /// Target DataSets
        /// </param>
        private static void MergeDataSets(DataSetCollection targetDataSets, DataSetCollection sourceDataSets)
        {
            // merge dataset names in main with dataset names in child. If name match, merge fields and filters else append the child
            foreach (DataSet childDataSet in sourceDataSets)
            {
                // Both branches below end with break, so this body runs exactly once per source
                // data set.
                while (true)
                {
                    int existingIndex = -1;
                    // The name match is case-sensitive, and the first target data set with the
                    // same name is used.
                    foreach (DataSet mainDataSet in targetDataSets)
                    {
                        if (string.Compare(mainDataSet.Name, childDataSet.Name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        // dataset has the same name
                        {
                            existingIndex = targetDataSets.IndexOf(mainDataSet);
                            break;
                        }
                    } // mainDataSets
                    // On a match, the source's fields and filters are appended to the existing
                    // data set and nothing else of the source data set is kept. For example,
                    // target "Sales" with field A and source "Sales" with field B yields "Sales"
                    // with A then B.
                    if (existingIndex > -1)
                    {
                        foreach (Field field in childDataSet.Fields)
                        {
                            targetDataSets[existingIndex].Fields.Add(field);
                        }
                        targetDataSets[existingIndex].Filters.AddRange(childDataSet.Filters);
                        break;
                    }
                    else
                    {
                        // An unmatched source data set is added to the target as the same object.
                        targetDataSets.Add(childDataSet);
                        break;
                    }
                }//while(true)
            }//childDataSet
        }

        /// <summary>
        /// Adds each source style sheet whose name, compared case-sensitively, is not already in
        /// the target. On a clash the target's sheet is kept and the source's is ignored.
        /// </summary>
        private static void MergeStyleSheets(List<EmbeddedStyleSheet> targetStyleSheets, List<EmbeddedStyleSheet> sourceStyleSheets)
        {
            foreach (var sourceStyleSheet in sourceStyleSheets)
            {
                if (targetStyleSheets.FirstOrDefault(ss => string.Compare(ss.Name, sourceStyleSheet.Name, false, System.Globalization.CultureInfo.InvariantCulture) == 0) == null)
                {
                    // The stylesheet doesn't exist, copy it in.
                    targetStyleSheets.Add(sourceStyleSheet);
                }
            }
        }

        /// <summary>
		/// Unmerges the combined report.
		/// </summary>
		/// <param name="combinedReport">The combined report.</param>
        /// <param name="contentService">The content service.</param>
        /// <returns>A <see cref="Report"/> containing the RDL that does not contain a master report merged into the target report's content.</returns>
        public static Report UnmergeCombinedReport(Report combinedReport, IMasterContentService contentService)
        {
            // Both arguments are required; the result is always a new Report, built up from the
            // combined one.
            if (combinedReport == null)
                throw new ArgumentNullException("combinedReport");
            if (contentService == null)
                throw new ArgumentNullException("contentService");

            Report unmergedReport = new Report();

            unmergedReport.IsMaster = false;
            // IsMaster is forced off and the master reference is carried over unconditionally.
            // Each property that follows is copied only when
            // contentService.IsUpdatedReportProperty accepts its name and combined value. An
            // AutoRefresh of 0 and the default DataElementStyle are never offered to the service,
            // and Code is reduced to the ChildCode part that GetCode returns.
            unmergedReport.MasterReport = combinedReport.MasterReport;
            // Author
            if (contentService.IsUpdatedReportProperty("Author", combinedReport.Author))
                unmergedReport.Author = combinedReport.Author;
            // Description
            if (contentService.IsUpdatedReportProperty("Description", combinedReport.Description))
                unmergedReport.Description = combinedReport.Description;
            // Language
            if (contentService.IsUpdatedReportProperty("Language", combinedReport.Language))
                unmergedReport.Language = combinedReport.Language;
            // DataTransform
            if (contentService.IsUpdatedReportProperty("DataTransform", combinedReport.DataTransform))
                unmergedReport.DataTransform = combinedReport.DataTransform;
            // DataSchema
            if (contentService.IsUpdatedReportProperty("DataSchema", combinedReport.DataSchema))
                unmergedReport.DataSchema = combinedReport.DataSchema;
            // DataElementName
            if (contentService.IsUpdatedReportProperty("DataElementName", combinedReport.DataElementName))
                unmergedReport.DataElementName = combinedReport.DataElementName;
            // Custom
            if (contentService.IsUpdatedReportProperty("Custom", combinedReport.Custom))
                unmergedReport.Custom.InnerXML = combinedReport.Custom.InnerXML;
            // ThemeUri
            if (contentService.IsUpdatedReportProperty("ThemeUri", combinedReport.ThemeUri))
                unmergedReport.ThemeUri = combinedReport.ThemeUri;
            // AutoRefresh
            if (combinedReport.AutoRefresh != 0 && contentService.IsUpdatedReportProperty("AutoRefresh", combinedReport.AutoRefresh))
                unmergedReport.AutoRefresh = combinedReport.AutoRefresh;
            // DataElementStyle - skipped when it has the default value
            if (combinedReport.DataElementStyle != default(DataElementStyle) &&
                contentService.IsUpdatedReportProperty("DataElementStyle", combinedReport.DataElementStyle))
                unmergedReport.DataElementStyle = combinedReport.DataElementStyle;
            // Code
            if (contentService.IsUpdatedReportProperty("Code", combinedReport.Code))
                unmergedReport.Code = contentService.GetCode(combinedReport.Code).ChildCode;


            // page headers & footers - if the source owns the section, clone it over.
            if (combinedReport.PageHeader != null && SourceOwnsSection(contentService, combinedReport.PageHeader))
                unmergedReport.PageHeader = CloneSection(combinedReport.PageHeader) as PageHeaderFooter;
            // Like the header above, a child-owned footer is deep-copied through CloneSection.
            // Master-owned headers and footers are rebuilt further down from their placeholders
            // alone.
            if (combinedReport.PageFooter != null && SourceOwnsSection(contentService, combinedReport.PageFooter))
                unmergedReport.PageFooter = CloneSection(combinedReport.PageFooter) as PageHeaderFooter;
            // Copies every localized string whose owner is not Master into the new report's
            // resources.
            UnmergeLocalizationResources(contentService, unmergedReport.LocalizationResources, combinedReport.LocalizationResources);


            // datasets
            foreach (DataSet dataSet in combinedReport.DataSets)
            {
                // A data set not owned by the master is kept whole; a master-owned one is reduced
                // to the fields and filters whose owner is exactly Child.
                if (contentService.GetOwner((IDataSet)dataSet) != ItemOwners.Master)
                {
                    unmergedReport.DataSets.Add(dataSet);
                }
                else
                {
                    // For example, master-owned "Sales" with fields A (master) and B (child) and
                    // no child filters yields a new data set "Sales" holding only B. If no field
                    // or filter is child-owned, no data set is added at all.
                    FieldCollection childFields = new FieldCollection();
                    foreach (Field field in dataSet.Fields)
                    {
                        if (contentService.GetOwner(dataSet.Name, field) == ItemOwners.Child)
                            childFields.Add(field);
                    }
                    IList<Filter> childFilters = new List<Filter>();
                    foreach (Filter filter in dataSet.Filters)
                    {
                        if (contentService.GetOwner(dataSet.Name, filter) == ItemOwners.Child)
                            childFilters.Add(filter);
                    }
                    if (childFields.Count > 0 || childFilters.Count > 0)
                    {
                        DataSet childDataSet = new DataSet();
                        // The reduced data set takes only the name, fields and filters; no other
                        // setting of the combined data set is copied.
                        childDataSet.Name = dataSet.Name;
                        foreach (Field field in childFields)
                        {
                            childDataSet.Fields.Add(field);
                        }
                        childDataSet.Filters.AddRange(childFilters);
                        unmergedReport.DataSets.Add(childDataSet);
                    }
                }
            }

            // embedded styles
            foreach (EmbeddedStyleSheet embeddedStyleSheet in combinedReport.EmbeddedStyleSheets)
            {
                // Style sheets, data sources, parameters, images and classes below are each kept
                // only when the service reports the child as owner. Data sets differ: there,
                // anything not owned by the master is kept.
                if (contentService.GetOwner(embeddedStyleSheet) == ItemOwners.Child)
                    unmergedReport.EmbeddedStyleSheets.Add(embeddedStyleSheet);
            }

            // datasources
            foreach (var ds in combinedReport.DataSources)
            {
                if (contentService.GetOwner(ds) == ItemOwners.Child)
                    unmergedReport.DataSources.Add(ds);
            }

            // parameters
            foreach (var rp in combinedReport.ReportParameters)
            {
                if (contentService.GetOwner(rp) == ItemOwners.Child)
                    unmergedReport.ReportParameters.Add(rp);
            }

            // embedded images
            foreach (var embeddedImage in combinedReport.EmbeddedImages)
            {
                if (contentService.GetOwner(embeddedImage) == ItemOwners.Child)
                    unmergedReport.EmbeddedImages.Add(embeddedImage);
            }

            // classes
            foreach (var codeClass in combinedReport.Classes)
            {
                if (contentService.GetOwner(codeClass) == ItemOwners.Child)
                    unmergedReport.Classes.Add(codeClass);
            }

            // code modules
            var masterCodeModules = contentService.GetMasterContent("CodeModules") as StringCollection;
            // Code modules are filtered by value, so a module named in the master's CodeModules
            // content is dropped even if the child also listed it.
            foreach (var codeModule in combinedReport.CodeModules)
            {
                if (!masterCodeModules.Contains(codeModule))
                    unmergedReport.CodeModules.Add(codeModule);
            }


            // With explicit sections, each one is rebuilt with its name and width. Its body and
            // its master-owned header and footer receive only clones of sited placeholders, inside
            // container skeletons where needed.
            if (combinedReport.ReportSections.Count > 0)
            {
                foreach (var section in combinedReport.ReportSections)
                {
                    var unmergedSection = new ReportSection() { Name = section.Name, Width = section.Width };

                    // A master-owned header is rebuilt from its placeholders and attached only if
                    // at least one was found. A child-owned one is attached as the same object,
                    // not cloned as the report-level header is.
                    if (section.Page.PageHeader != null && !SourceOwnsSection(contentService, section.Page.PageHeader))
                    {
                        var header = new PageHeaderFooter();
                        if (UnmergeComponentContainer(header, section.Page.PageHeader))
                            unmergedSection.Page.PageHeader = header;
                    }
                    else if (section.Page.PageHeader != null)
                    {
                        unmergedSection.Page.PageHeader = section.Page.PageHeader;
                    }

                    if (section.Page.PageFooter != null && !SourceOwnsSection(contentService, section.Page.PageFooter))
                    {
                        var footer = new PageHeaderFooter();
                        if (UnmergeComponentContainer(footer, section.Page.PageFooter))
                            unmergedSection.Page.PageFooter = footer;
                    }
                    else if (section.Page.PageFooter != null)
                    {
                        unmergedSection.Page.PageFooter = section.Page.PageFooter;
                    }

                    // The section's own Body is filled in place and kept even if nothing was added
                    // to it.
                    UnmergeComponentContainer(unmergedSection.Body, section.Body);

                    unmergedReport.ReportSections.Add(unmergedSection);
                }
            }
            else
            {
                // Without sections, child-owned report-level headers and footers were already
                // cloned above, so only master-owned ones are rebuilt here from their
                // placeholders.
                if (combinedReport.PageHeader != null && !SourceOwnsSection(contentService, combinedReport.PageHeader))
                {
                    var header = new PageHeaderFooter();
                    if (UnmergeComponentContainer(header, combinedReport.PageHeader))
                        unmergedReport.PageHeader = header;
                }
                if (combinedReport.PageFooter != null && !SourceOwnsSection(contentService, combinedReport.PageFooter))
                {
                    var footer = new PageHeaderFooter();
                    if (UnmergeComponentContainer(footer, combinedReport.PageFooter))
                        unmergedReport.PageFooter = footer;
                }
                // body
                UnmergeComponentContainer(unmergedReport.Body, combinedReport.Body);
            }

            // stylesheet
            unmergedReport.StyleSheetSource = combinedReport.StyleSheetSource;
            // Together with the source line above, the style sheet is copied as it is, with no
            // ownership check.
            unmergedReport.StyleSheetValue = combinedReport.StyleSheetValue;

            // Marks the result as an unmerged content report.
            unmergedReport.IsMerged = false;

            // Reset Custom Properties
            foreach (var item in combinedReport.CustomProperties.Where(x => x.Name != "MasterReport" && x.Name != "IsMaster"))
            {
                // Custom properties are kept except those named "MasterReport" and "IsMaster".
                unmergedReport.CustomProperties.Add(item);
            }

            return unmergedReport;
        }

        /// <summary>
        /// For each culture in the combined report, the matching entry of the new collection is
        /// filled with strings not owned by the master. It is then removed again if it stayed
        /// empty, so cultures holding only master strings do not appear in the result.
        /// </summary>
        private static void UnmergeLocalizationResources(IMasterContentService contentService, LocalizationResourceCollection unmergedResources, LocalizationResourceCollection combinedResources)
        {
            if (unmergedResources == null || combinedResources == null)
            {
                return;
            }
            foreach (var combinedResource in combinedResources)
            {
                LocalizationResource unmergedResource = unmergedResources[combinedResource.Key];
                UmergeResource(contentService, combinedResource.Key, unmergedResource, combinedResource.Value);
                // Remove resource from unmerged resources if no items exist for the resource.
                if (unmergedResource.Count == 0)
                {
                    unmergedResources.RemoveResource(combinedResource.Key);
                }
            }
        }

        /// <summary>
        /// Keeps each key/value pair whose owner, looked up by culture, key and value, is anything
        /// but Master. Null inputs make this a no-op.
        /// </summary>
        private static void UmergeResource(IMasterContentService contentService, string culture, LocalizationResource unmergedResource, LocalizationResource combinedResource)
        {
            if (unmergedResource == null || combinedResource == null)
            {
                return;
            }
            foreach (var combinedItem in combinedResource.Data)
            {
                if (contentService.GetOwner(culture, combinedItem.Key, combinedItem.Value) != ItemOwners.Master)
                {
                    unmergedResource.AddResourceValue(combinedItem.Key, combinedItem.Value);
                }
            }
        }

        /// <summary>
        /// Clones the section.
        /// </summary>
        /// <param name="container">The container.</param>
        private static ReportComponentContainer CloneSection(ReportComponentContainer container)
        {
            // Deep-copies a container by serializing it with the serializer that the container's
            // site provides for its runtime type, then deserializing a fresh object. The container
            // must be sited, since Site is used without a null check. The serialized bytes pass
            // through a UTF-8 string and back before deserializing.
            IComponentSerializationService containerSerializationService = (container.Site.GetService(
                typeof(IComponentSerializationProvider)) as IComponentSerializationProvider).GetSerializer(
                container.GetType()) as IComponentSerializationService;
            MemoryStream memStream = new MemoryStream();
            containerSerializationService.Serialize(container, memStream);
            string buffer = Encoding.UTF8.GetString(memStream.ToArray());
            MemoryStream memoryClone = new MemoryStream(Encoding.UTF8.GetBytes(buffer));

            return containerSerializationService.Deserialize(memoryClone) as ReportComponentContainer;
        }

        /// <summary>
        /// Unmerges the component container.
        /// </summary>
        /// <param name="targetContainer">The target container.</param>
        /// <param name="sourceContainer">The source container.</param>
        /// <returns><c>True</c> if there are items in the target container.</returns>
        private static bool UnmergeComponentContainer(IRdlContainer targetContainer, IRdlContainer sourceContainer)
        {
            // Walks the source's items. Every sited ContentPlaceHolder is deep-copied, with its
            // items, into the target. Every Container becomes an empty copy with the same name and
            // bounds, which is filled recursively and added only when something was placed inside
            // it. Other items are not added, and the return value tells the caller whether
            // anything was.
            bool retValue = false;
            foreach (ReportItem ri in sourceContainer.ReportItems)
            {
                CustomReportItem crt = ri as CustomReportItem;
                if (crt != null)
                {
                    if (String.Compare(crt.Type, ContentPlaceHolderTypeName, true,
                                       System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        // This is a contentplaceholder, add the items
                        if (ri.Site == null)
                            continue; // It's not sited, so it doesn't matter with respect to executing the source report.

                        // This is the same serialize-then-deserialize round trip as CloneSection,
                        // so the new report gets its own placeholder object.
                        IComponentSerializationService riSerializationService = (ri.Site.GetService(
                            typeof(IComponentSerializationProvider)) as IComponentSerializationProvider).GetSerializer(
                            ri.GetType()) as IComponentSerializationService;
                        MemoryStream memStream = new MemoryStream();
                        riSerializationService.Serialize(ri, memStream);
                        string buffer = Encoding.UTF8.GetString(memStream.ToArray());
                        MemoryStream memoryClone = new MemoryStream(Encoding.UTF8.GetBytes(buffer));
                        ReportItem clone = riSerializationService.Deserialize(memoryClone) as ReportItem;
                        targetContainer.ReportItems.Add(clone);
                        retValue = true;
                    }
                }
                // Merge nested containers
                Container cn = ri as Container;
                if (cn != null)
                {
                    // Only name, position and size go into the skeleton; its content comes solely
                    // from the recursive call. For example, a rectangle holding a textbox and a
                    // placeholder becomes a rectangle holding only the placeholder's clone, while
                    // a rectangle with no placeholder anywhere inside is left out.
                    Container newContainer = new Container();
                    newContainer.Name = cn.Name;
                    newContainer.Top = cn.Top;
                    newContainer.Left = cn.Left;
                    newContainer.Width = cn.Width;
                    newContainer.Height = cn.Height;
                    if (UnmergeComponentContainer(newContainer, cn))
                    {
                        targetContainer.ReportItems.Add(newContainer);
                        retValue = true;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Treats a header or footer as the child's only when the service's owner for it is exactly
        /// Child; Master or any other answer counts as not owned.
        /// </summary>
        private static bool SourceOwnsSection(IMasterContentService contentService, PageHeaderFooter component)
        {
            // A component is owned by the source report when the combined component owner is the child report.
            return (contentService.GetOwner(component as IComponent) == ItemOwners.Child);
        }

        /// <summary>
        /// Copies the content place holders from one report to another.
        /// </summary>
        /// <param name="masterReport">The master report.</param>
        /// <param name="targetReport">The target report.</param>
        public static void CopyContentPlaceHolders(Report masterReport, Report targetReport)
        {
            // Both reports are required.
            if (masterReport == null) throw new ArgumentNullException("masterReport");
            if (targetReport == null) throw new ArgumentNullException("targetReport");

            // Copy Headers, Footers and Content Placeholders only.
            if (masterReport.PageHeader != null)
            {
                // The target's header and footer are replaced by new, empty ones that keep only
                // height, print flags and style. They stay unchanged when the master has none.
                targetReport.PageHeader = CopyHeaderFooter(masterReport.PageHeader);
            }
            if (masterReport.PageFooter != null)
            {
                targetReport.PageFooter = CopyHeaderFooter(masterReport.PageFooter);
            }

            // Placeholders are added into the new header and footer objects created above, so
            // these calls must come after those copies.
            if (masterReport.PageHeader != null)
                CopyContentPlaceHolders(masterReport.PageHeader, targetReport.PageHeader);

            if (masterReport.PageFooter != null)
                CopyContentPlaceHolders(masterReport.PageFooter, targetReport.PageFooter);

            // Copy content.
            CopyContentPlaceHolders(masterReport.Body, targetReport.Body);
        }

        /// <summary>
        /// Creates a header or footer with no items, carrying over only its size,
        /// print-on-first/last-page flags and style.
        /// </summary>
        private static PageHeaderFooter CopyHeaderFooter(PageHeaderFooter headerFooter)
        {
            return new PageHeaderFooter()
            {
                Height = headerFooter.Height,
                PrintOnFirstPage = headerFooter.PrintOnFirstPage,
                PrintOnLastPage = headerFooter.PrintOnLastPage,
                Style = headerFooter.Style
            };
        }

        /// <summary>
        /// Adds each ContentPlaceHolder of the master container to the target, passing the master's
        /// item object itself. Each Container is mirrored as a new one with the same name and
        /// bounds and filled recursively.
        /// </summary>
        private static void CopyContentPlaceHolders(IRdlContainer masterContainer, IRdlContainer targetContainer)
        {
            foreach (var ri in masterContainer.ReportItems)
            {
                var customReportItem = ri as CustomReportItem;
                if (customReportItem != null)
                {
                    if (String.Compare(customReportItem.Type, ContentPlaceHolderTypeName, true,
                        System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        // This is a contentplaceholder, add it
                        targetContainer.ReportItems.Add(customReportItem);
                    }
                }
				var container = ri as Container;
                if (container != null)
                {
                    Container newContainer = new Container();
                    newContainer.Name = container.Name;
                    newContainer.Top = container.Top;
                    newContainer.Left = container.Left;
                    newContainer.Width = container.Width;
                    newContainer.Height = container.Height;

                    // Unlike UnmergeComponentContainer, the skeleton is added before it is filled,
                    // so containers without any placeholder still appear, empty, in the target.
                    targetContainer.ReportItems.Add(newContainer);
                    CopyContentPlaceHolders(container, newContainer);
                }
            }
        }
    }
}
