/*
 * Converts a Crystal Reports document, loaded from an .rpt file or opened as an embedded
 * subreport, into an ActiveReports SectionReport built in code. ConvertReport starts a
 * SectionReport with a single Detail section. It then sets the data source, parameters and page
 * settings, and finally calls ConvertSections, which walks the Crystal areas, inserts report, page
 * and group header/footer pairs, and turns each Crystal section's objects into controls. Lines and
 * the borders of boxes that span sections are not placed right away: they are collected as
 * LineElement records and placed by UpdateLinesInformation once every section has its final name
 * and height. Crystal measures in twips, so every position and size is divided by 1440 to get
 * inches. The instance fields crystalReport, sectionReport and fieldMap are set by the entry
 * points and read by the group and text box conversions, so each conversion overwrites the state
 * of the previous one.
 */
using GrapeCity.ActiveReports.Document;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using GrapeCity.ActiveReports.Data;
using LineStyle = CrystalDecisions.Shared.LineStyle;
using Line = GrapeCity.ActiveReports.SectionReportModel.Line;
using Detail = GrapeCity.ActiveReports.SectionReportModel.Detail;
using GroupHeader = GrapeCity.ActiveReports.SectionReportModel.GroupHeader;
using GroupFooter = GrapeCity.ActiveReports.SectionReportModel.GroupFooter;
using ReportHeader = GrapeCity.ActiveReports.SectionReportModel.ReportHeader;
using ReportFooter = GrapeCity.ActiveReports.SectionReportModel.ReportFooter;
using PageHeader = GrapeCity.ActiveReports.SectionReportModel.PageHeader;
using PageFooter = GrapeCity.ActiveReports.SectionReportModel.PageFooter;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using SummaryRunning = GrapeCity.ActiveReports.SectionReportModel.SummaryRunning;

namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
    /// <summary>
    /// Keeps the state of one conversion in instance fields, while most helpers are static and
    /// receive everything as arguments. ConvertGroupHeader, ConvertTextBox, GetFieldMappedName,
    /// ConvertDataSource and UpdateLinesInformation are instance methods because they read
    /// crystalReport, sectionReport or fieldMap.
    /// </summary>
    internal class CrystalConverter2
    {
        /// <summary>
        /// Format string for the ReportName of the placeholder SubReport control that
        /// ConvertCrossTab creates; {0} receives the cross-tab object's name.
        /// </summary>
        private const string SubReportContent = "Add SubReport for {0} (CrossTabObject is not imported)";
        /// <summary>
        /// Divisor for every unit conversion in this class; for example a Crystal Top of 720 twips
        /// becomes 0.5 inch and a width of 2880 twips becomes 2 inches.
        /// </summary>
        private const int TwipsPerInch = 1440;

        /// <summary>
        /// Source document of the current conversion, assigned by ConvertReport or
        /// ConvertEmbeddedSubReport; ConvertControls passes it to the line, shape and picture
        /// helpers, and ConvertGroupHeader reads its group definitions.
        /// </summary>
        private ReportDocument crystalReport;
        /// <summary>
        /// Report being built by the current conversion; ConvertControls hands it to
        /// ConvertTextBox, which counts its sections to find the summary group.
        /// </summary>
        private SectionReport sectionReport;
        /// <summary>
        /// When both this and connectionString are non-empty, ConvertReport skips the report's own
        /// database information and uses this value as the SQL text of an OleDB data source.
        /// </summary>
        private readonly string provider;
        private readonly string connectionString;

        /// <summary>
        /// Only stores the two strings; the work starts when ConvertReport is called.
        /// ConvertSubReport passes two empty strings, so subreports always take their data source
        /// from their own tables.
        /// </summary>
        public CrystalConverter2(string provider, string connectionString)
        {
            this.provider = provider;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// ConvertReport converts the crystalReport rpt to SectionReport Report object or similar .rpx file
        /// </summary>
        /// <param name="reportFile"></param>
        /// <returns></returns>
        public SectionReport ConvertReport(FileInfo reportFile)
        {
            // IOException and CrystalImportException are rethrown unchanged. Any other exception
            // is traced and wrapped in a CrystalImportException that keeps the original as its
            // inner exception.
            try
            {
                crystalReport = new ReportDocument();
                crystalReport.Load(reportFile.FullName);

                // The report is created in CrossPlatform compatibility mode before anything else
                // is set on it.
                sectionReport = new SectionReport() { CompatibilityMode = CompatibilityModes.CrossPlatform };
                sectionReport.Document.Name = Path.GetFileNameWithoutExtension(reportFile.Name);
                // The default sections are cleared and a single section named "Detail" is added.
                // ConvertSections looks this section up by that exact name, and the header/footer
                // pairs inserted later are placed around it.
                sectionReport.Sections.Clear();
                sectionReport.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
                // The printable width comes from the page content width in twips; for example
                // 10800 twips gives a PrintWidth of 7.5 inches.
                sectionReport.PrintWidth = (float)crystalReport?.PrintOptions?.PageContentWidth / TwipsPerInch;

                // A connection string and query given to the constructor take precedence over the
                // tables stored in the report. In that case ConvertDataSource is not called,
                // fieldMap keeps its current contents, and database fields bind by their Crystal
                // names unless an earlier conversion on this instance filled the map.
                if (!string.IsNullOrEmpty(connectionString) && !string.IsNullOrEmpty(provider))
                {
                    var ds = new OleDBDataSource();
                    ds.ConnectionString = connectionString;
                    ds.SQL = provider;
                    sectionReport.DataSource = ds;
                }
                else
                    ConvertDataSource(sectionReport, crystalReport);

                // Parameters and page settings come before the sections, and the data source is
                // set first of all, because ConvertSections binds fields through the fieldMap that
                // ConvertDataSource fills.
                CreateParameters(sectionReport, crystalReport);
                ConvertPageSettings(sectionReport.PageSettings, crystalReport.PrintOptions);
                ConvertSections(sectionReport, crystalReport);
            }
            catch (IOException)
            {
                throw;
            }
            catch (CrystalImportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The trace message uses the invariant culture and names only the file; the caller
                // gets the details from the wrapped exception.
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, AssemblyResources.CrystalReportsImportResources.ReportConversionFail, reportFile.Name));
                throw new CrystalImportException("Report Conversion Failed: " + ex.Message, ex);
            }
            // The same object stays referenced by the sectionReport field until the next
            // conversion on this instance.
            return sectionReport;
        }

        /// <summary>
        /// ConvertReport converts the CrystalSubreport object to SectionReport Report object or similar .rpx file
        /// </summary>
        /// <param name="crReport"></param>
        /// <returns></returns>
        public SectionReport ConvertEmbeddedSubReport(ReportDocument crReport)
        {
            // Works like ConvertReport but skips the print width and page settings, always reads
            // the data source from the subreport's own tables, and wraps any failure in an
            // ApplicationException rather than a CrystalImportException.
            try
            {
                // The subreport replaces crystalReport, so the group and picture helpers called
                // during ConvertSections read the subreport and not the main report.
                crystalReport = crReport;
                sectionReport = new SectionReport() { CompatibilityMode = CompatibilityModes.CrossPlatform };
                // The report name is the subreport's Name with any text after its last dot removed
                // by GetFileNameWithoutExtension.
                sectionReport.Document.Name = Path.GetFileNameWithoutExtension(crystalReport.Name);
                sectionReport.Sections.Clear();
                sectionReport.Sections.Add(GrapeCity.ActiveReports.Document.Section.SectionType.Detail, "Detail");
                ConvertDataSource(sectionReport, crystalReport);
                CreateParameters(sectionReport, crystalReport);
                ConvertSections(sectionReport, crystalReport);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error In Converting SubReports", ex);
            }
            return sectionReport;
        }

        /// <summary>
        /// Raised by ConvertSections after each area with a percentage from 0 up to below 100.
        /// Returning false throws "Import aborted"; ConvertSections wraps it, so a caller of
        /// ConvertReport receives a CrystalImportException whose message starts with "Report
        /// Conversion Failed".
        /// </summary>
        public event Func<int, bool> Progress;

        /// <summary>
        /// Traverse Sections in the CrystalReportEngine Report and convert Areas - as Sections into Report Model
        /// </summary>
        /// <param name="rpxReport">Sectionreport that receives the converted Report</param>
        /// <param name="crReport">the Crystal Report source</param>
        private void ConvertSections(SectionReport rpxReport, ReportDocument crReport)
        {
            try
            {
                // Counts the group header areas converted so far. ConvertGroupHeader uses it as an
                // index into GroupNameFields, so the nth group header area is matched with the nth
                // group definition.
                int controlIndex = 0;
                Area area;

                // The areas are copied into a list so that footer areas can be found with
                // FirstOrDefault while the loop is still running.
                var areaList = crReport.ReportDefinition.Areas.Cast<Area>().ToList();

                var areasCount = areaList.Count;
                var progressIndex = 0;
                // Lines from every section go into this list and are placed only after the loop.
                // UpdateLinesInformation matches lines to sections by the final, possibly merged,
                // section names and uses the final heights.
                var lineList = new List<LineElement>();
                // The percentage is computed before the counter is incremented, using integer
                // division; with 5 areas the handler receives 0, 20, 40, 60 and 80.
                Action progressAction = () =>
                    {
                        if (Progress != null)
                        {
                            if (!Progress(progressIndex++ * 100 / areasCount))
                                throw new CrystalImportException("Import aborted");
                        }
                    };
                for (int i = 0; i < areaList.Count; i++)
                {
                    area = areaList[i];
                    // Only Detail, ReportHeader, PageHeader and GroupHeader have cases. Footer
                    // areas are converted inside the case of their matching header, so when the
                    // loop reaches a footer area nothing happens except the progress report.
                    switch (area.Kind)
                    {
                        case AreaSectionKind.Detail:
                            var section = rpxReport.Sections["Detail"];
                            for (int j = 0; j < area.Sections.Count; j++)
                            {
                                // Passing j > 0 makes the first Crystal detail section set the
                                // section's properties, while each later one is stacked below it
                                // in the same ActiveReports section.
                                ConvertDetail((Detail)section, area.Sections[j], lineList, j > 0);
                            }
                            break;
                        case AreaSectionKind.ReportHeader:
                            // InsertReportHF adds a ReportHeader and ReportFooter pair. Both are
                            // fetched here by their default names before ConvertReportHeaderFooter
                            // renames them after the Crystal sections; a lookup after the rename
                            // would not find them.
                            rpxReport.Sections.InsertReportHF();
                            var reportHeader = rpxReport.Sections["ReportHeader"];
                            var reportFooter = rpxReport.Sections["ReportFooter"];
                            for (int j = 0; j < area.Sections.Count; j++)
                            {
                                ConvertReportHeaderFooter(reportHeader, area.Sections[j], lineList, j > 0);
                            }
                            // Only the first ReportFooter area is used. If none exists, the
                            // inserted footer keeps its default name and height.
                            var rfArea = areaList.FirstOrDefault(c => c.Kind == AreaSectionKind.ReportFooter);
                            if (rfArea != null)
                            {
                                for (int j = 0; j < rfArea.Sections.Count; j++)
                                {
                                    ConvertReportHeaderFooter(reportFooter, rfArea.Sections[j], lineList, j > 0);
                                }
                            }
                            break;
                        case AreaSectionKind.PageHeader:
                            // InsertPageHF adds the page header and footer. The footer is still
                            // fetched by its default name after the header loop, because that loop
                            // renames only the header.
                            rpxReport.Sections.InsertPageHF();
                            var pageHeader = rpxReport.Sections["PageHeader"];
                            for (int j = 0; j < area.Sections.Count; j++)
                            {
                                ConvertHeaderFooter(pageHeader, area.Sections[j], lineList, j > 0);
                            }

                            var pageFooter = rpxReport.Sections["PageFooter"];
                            var pfArea = areaList.FirstOrDefault(c => c.Kind == AreaSectionKind.PageFooter);
                            if (pfArea != null)
                            {
                                for (int j = 0; j < pfArea.Sections.Count; j++)
                                {
                                    ConvertHeaderFooter(pageFooter, pfArea.Sections[j], lineList, j > 0);
                                }
                            }
                            break;
                        case AreaSectionKind.GroupHeader:
                            // InsertGroupHF adds a group header/footer pair, and the index
                            // arithmetic below expects the new pair to sit directly around Detail.
                            // With RH, PH, GH, Detail, GF, PF, RF (7 sections), 7 / 2 = 3, so the
                            // header is at index 2 and the footer at index 4.
                            rpxReport.Sections.InsertGroupHF();
                            int GroupCount = rpxReport.Sections.Count / 2;
                            // The footer area is found by mirroring the header's position around
                            // the middle of the Crystal areas. For RH, PH, GH1, GH2, D, GF2, GF1,
                            // PF, RF (9 areas), Index = 4; GH1 at i = 2 gives 4 + 2 = 6 (GF1), and
                            // GH2 at i = 3 gives 5 (GF2).
                            int Index = crReport.ReportDefinition.Areas.Count / 2;
                            int GroupEndIndex = Index + (Index - i);
                            var groupHeader = (GroupHeader)rpxReport.Sections[GroupCount - 1];
                            var groupFooter = (GroupFooter)rpxReport.Sections[GroupCount + 1];
                            for (int j = 0; j < area.Sections.Count; j++)
                            {
                                ConvertGroupHeader(groupHeader, area.Sections[j], lineList, controlIndex, j > 0);
                            }
                            var groupFooterArea = crReport.ReportDefinition.Areas[GroupEndIndex];
                            for (int j = 0; j < groupFooterArea.Sections.Count; j++)
                            {
                                ConvertGroupFooter(groupFooter, groupFooterArea.Sections[j], lineList, j > 0);
                            }
                            // The counter goes up only after both the header and its footer are
                            // converted, so the footer conversion cannot see a shifted group
                            // index.
                            controlIndex++;
                            break;
                    }
                    // Progress is reported for every area, including footer areas that the switch
                    // skips, so the count reaches the total number of areas.
                    progressAction();
                }
                // Runs after every area, so the line segments can be split over sections whose
                // names and heights are final.
                UpdateLinesInformation(rpxReport, lineList);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in converting Sections", ex);
            }
        }

        /// <summary>
        /// The first Crystal section sets the name, height, color, keep-together and page-break
        /// settings, and its controls start at offset 0. Each later section only appends its name
        /// and stacks its controls below. For example, DetailA (0.5 in) followed by DetailB (0.25
        /// in) gives "DetailA_DetailB", 0.75 in tall, with DetailB's controls shifted down by 0.5
        /// in.
        /// </summary>
        private void ConvertDetail(Detail section, Section crSection, List<LineElement> lines, bool detailbaseSectionsSkipped)
        {
            try
            {
                if (!detailbaseSectionsSkipped)
                {
                    // Underscores are removed from each Crystal name, so an underscore in an
                    // ActiveReports section name only ever separates merged sections. GetSecNames
                    // relies on this when it splits names apart.
                    section.Name = RemoveUnderScores(crSection.Name);
                    section.Height = (float)crSection.Height / TwipsPerInch;
                    section.BackColor = crSection.SectionFormat.BackgroundColor;
                    section.KeepTogether = crSection.SectionFormat.EnableKeepTogether;
                    section.NewPage = GetNewPage(crSection.SectionFormat);
                    ConvertControls(section, crSection, lines, 0f);
                }
                else
                {
                    section.Name = section.Name + "_" + RemoveUnderScores(crSection.Name);
                    // Controls are converted before the height grows, so the offset is the bottom
                    // of the sections merged so far.
                    ConvertControls(section, crSection, lines, section.Height);
                    section.Height += (float)crSection.Height / TwipsPerInch;
                }

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in converting Detail", ex);
            }
        }

        /// <summary>
        /// Used for page headers and footers. It follows the same merge scheme as ConvertDetail but
        /// sets Visible from the suppress flag and leaves keep-together and page-break settings
        /// alone.
        /// </summary>
        private void ConvertHeaderFooter(SectionReportModel.Section section, Section crSection, List<LineElement> lines, bool headerFooterBaseSectionsSkipped)
        {
            try
            {
                if (!headerFooterBaseSectionsSkipped)
                {
                    section.Name = RemoveUnderScores(crSection.Name);
                    section.Height = (float)crSection.Height / TwipsPerInch;
                    section.BackColor = crSection.SectionFormat.BackgroundColor;
                    section.Visible = !crSection.SectionFormat.EnableSuppress;
                    ConvertControls(section, crSection, lines, 0f);
                }
                else
                {
                    section.Name = section.Name + "_" + RemoveUnderScores(crSection.Name);
                    ConvertControls(section, crSection, lines, section.Height);
                    section.Height += (float)crSection.Height / TwipsPerInch;
                }
            }
            catch (Exception ex)
            {
                // The section type in the message tells whether a page header or page footer
                // failed.
                throw new ApplicationException("Error in converting " + section.Type.ToString(), ex);
            }
        }

        /// <summary>
        /// Used for both the report header and the report footer. The type tests pick the extra
        /// settings: a header gets only NewPage, while a footer gets PrintAtBottom, KeepTogether
        /// and NewPage.
        /// </summary>
        private void ConvertReportHeaderFooter(SectionReportModel.Section section, Section crSection, List<LineElement> lines, bool reportHeaderFooterBaseSectionsSkipped)
        {
            try
            {
                if (!reportHeaderFooterBaseSectionsSkipped)
                {
                    section.Name = RemoveUnderScores(crSection.Name);
                    section.Height = (float)crSection.Height / TwipsPerInch;
                    section.BackColor = crSection.SectionFormat.BackgroundColor;
                    section.Visible = !crSection.SectionFormat.EnableSuppress;

                    var reportHeader = section as ReportHeader;
                    if (reportHeader != null)
                    {
                        reportHeader.NewPage = GetNewPage(crSection.SectionFormat);
                    }
                    else
                    {
                        var reportFooter = section as ReportFooter;
                        if (reportFooter != null)
                        {
                            reportFooter.PrintAtBottom = crSection.SectionFormat.EnablePrintAtBottomOfPage;
                            reportFooter.KeepTogether = crSection.SectionFormat.EnableKeepTogether;
                            reportFooter.NewPage = GetNewPage(crSection.SectionFormat);
                        }
                    }

                    // The base section's controls start at offset 0; later sections in the else
                    // branch are stacked below it.
                    ConvertControls(section, crSection, lines, 0f);
                }
                else
                {
                    section.Name = section.Name + "_" + RemoveUnderScores(crSection.Name);
                    ConvertControls(section, crSection, lines, section.Height);
                    section.Height += (float)crSection.Height / TwipsPerInch;
                }

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in converting " + section.Type.ToString(), ex);
            }
        }
        /// <summary>
        /// The base section also binds the header: groupIndex selects the Crystal group definition,
        /// and its condition field is mapped through fieldMap so that grouping uses the same column
        /// name as the generated query.
        /// </summary>
        private void ConvertGroupHeader(GroupHeader groupHeader, Section crSection, List<LineElement> lines, int groupIndex, bool groupBaseSectionSkipped)
        {
            try
            {
                if (!groupBaseSectionSkipped)
                {
                    groupHeader.Name = RemoveUnderScores(crSection.Name);
                    groupHeader.Height = (float)crSection.Height / TwipsPerInch;
                    groupHeader.BackColor = crSection.SectionFormat.BackgroundColor;
                    groupHeader.UnderlayNext = crSection.SectionFormat.EnableUnderlaySection;
                    groupHeader.Visible = !crSection.SectionFormat.EnableSuppress;
                    groupHeader.KeepTogether = crSection.SectionFormat.EnableKeepTogether;
                    groupHeader.NewPage = GetNewPage(crSection.SectionFormat);
                    GroupNameFieldDefinition groupNameFieldDefCrystalReport = crystalReport.DataDefinition.GroupNameFields[groupIndex];
                    Group group = groupNameFieldDefCrystalReport.Group;
                    groupHeader.DataField = GetFieldMappedName(group.ConditionField);
                    ConvertControls(groupHeader, crSection, lines, 0f);
                }
                else
                {
                    // Unlike the other converters, controls are added before the rename. A summary
                    // text box in this section therefore gets SummaryGroup set from the header's
                    // name before the rename.
                    ConvertControls(groupHeader, crSection, lines, groupHeader.Height);
                    groupHeader.Name = groupHeader.Name + "_" + RemoveUnderScores(crSection.Name);
                    groupHeader.Height += (float)crSection.Height / TwipsPerInch;
                    // After the rename, the same suffix is appended to every non-empty
                    // SummaryGroup in the header, so that a value like "GH1" becomes "GH1_GH1b"
                    // and still equals the header's name.
                    for (int i = 0; i < groupHeader.Controls.Count; i++)
                    {
                        if (groupHeader.Controls[i] is TextBox && (groupHeader.Controls[i] as TextBox).SummaryGroup != "")
                        {
                            (groupHeader.Controls[i] as TextBox).SummaryGroup = (groupHeader.Controls[i] as TextBox).SummaryGroup + "_" + RemoveUnderScores(crSection.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in converting Group Header", ex);
            }
        }

        /// <summary>
        /// Same merge scheme as the other converters. The base section also copies suppress,
        /// keep-together, print-at-bottom and page-break settings.
        /// </summary>
        private void ConvertGroupFooter(GroupFooter groupFooter, Section crSection, List<LineElement> lines, bool groupBaseSectionSkipped)
        {
            try
            {
                if (!groupBaseSectionSkipped)
                {
                    groupFooter.Name = RemoveUnderScores(crSection.Name);
                    groupFooter.Height = (float)crSection.Height / TwipsPerInch;
                    groupFooter.BackColor = crSection.SectionFormat.BackgroundColor;
                    groupFooter.Visible = !crSection.SectionFormat.EnableSuppress;
                    groupFooter.KeepTogether = crSection.SectionFormat.EnableKeepTogether;
                    groupFooter.PrintAtBottom = crSection.SectionFormat.EnablePrintAtBottomOfPage;
                    groupFooter.NewPage = GetNewPage(crSection.SectionFormat);
                    ConvertControls(groupFooter, crSection, lines, 0f);
                }
                else
                {
                    groupFooter.Name = groupFooter.Name + "_" + RemoveUnderScores(crSection.Name);
                    ConvertControls(groupFooter, crSection, lines, groupFooter.Height);
                    groupFooter.Height += (float)crSection.Height / TwipsPerInch;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in converting Group Footer", ex);
            }
        }

        #region ControlConverter


        /// <summary>
        /// Add Controls from the Crystal Report Control (Item) into a Report Model (SectionReport.Section)
        /// </summary>
        /// <param name="section"></param>
        /// <param name="crSection"></param>
        private void ConvertControls(ActiveReports.SectionReportModel.Section section, Section crSection, List<LineElement> lines, float heightOffset)
        {
            // Each Crystal object in the section is converted in its own try block. The empty
            // catch below skips any object whose conversion throws and moves on, so one failing
            // object does not stop the rest of the section.
            ActiveReports.SectionReportModel.ChartControl chart = null;
            // The loop index is a short because ConvertPicture takes the object's position in the
            // section as a short.
            for (short i = 0; i < crSection.ReportObjects.Count; i++)
            {
                var controlCrystalReport = crSection.ReportObjects[i];
                try
                {
                    switch (controlCrystalReport.Kind)
                    {
                        case ReportObjectKind.SubreportObject:
                            var subReport = ConvertSubReport(controlCrystalReport as SubreportObject, heightOffset);
                            section.Controls.Add(subReport);
                            break;
                        case ReportObjectKind.FieldObject:
                            var textBox = new ActiveReports.SectionReportModel.TextBox();
                            // ConvertTextBox returns true only for a PageNofM special field. It
                            // has already narrowed the box to a third of its width and bound it to
                            // the current page number, and this branch adds the remaining two
                            // pieces.
                            var isPageNofM = ConvertTextBox(sectionReport, textBox, (FieldObject)controlCrystalReport, section, heightOffset);
                            section.Controls.Add(textBox);
                            // BringToFront raises text above shapes, which CopyShape sends to the
                            // back.
                            textBox.BringToFront();
                            if (isPageNofM)
                            {
                                // The field is split into three equal parts: page number, "/"
                                // label, then total page count. For a 3-inch field at Left 1, the
                                // page number covers 1–2, the label 2–3 and the total 3–4.
                                var textBoxPageNumber = new ActiveReports.SectionReportModel.TextBox();
                                textBoxPageNumber.Text = "TotalPageCount";
                                textBoxPageNumber.Alignment = ActiveReports.Document.Section.TextAlignment.Center;
                                textBoxPageNumber.Name = textBox.Name + "_2";
                                textBoxPageNumber.Left = textBox.Left + textBox.Width * 2;
                                textBoxPageNumber.Top = textBox.Top;
                                textBoxPageNumber.Width = textBox.Width;
                                textBoxPageNumber.Height = textBox.Height;
                                textBoxPageNumber.SummaryRunning = SummaryRunning.None;
                                textBoxPageNumber.SummaryType = ActiveReports.SectionReportModel.SummaryType.PageCount;
                                textBoxPageNumber.ForeColor = textBox.ForeColor;
                                textBoxPageNumber.Font = textBox.Font;
                                textBoxPageNumber.CanGrow = textBox.CanGrow;
                                textBoxPageNumber.Visible = textBox.Visible;

                                var labelPageOf = new ActiveReports.SectionReportModel.Label();
                                labelPageOf.Name = textBox.Name + "_3";
                                labelPageOf.Alignment = ActiveReports.Document.Section.TextAlignment.Center;
                                labelPageOf.Left = textBox.Left + textBox.Width;
                                labelPageOf.Top = textBox.Top;
                                labelPageOf.Width = textBox.Width;
                                labelPageOf.Height = textBox.Height;
                                labelPageOf.Text = "/";
                                labelPageOf.ForeColor = textBox.ForeColor;
                                labelPageOf.Font = textBox.Font;
                                labelPageOf.Visible = textBox.Visible;

                                // Top and bottom borders are copied to both new pieces so the
                                // three controls look like one box. The right border moves from
                                // the text box to the total page count box because that box is now
                                // the right edge.
                                if (textBox.Border.TopStyle != BorderLineStyle.None )
                                {
                                    textBoxPageNumber.Border.TopStyle = textBox.Border.TopStyle;
                                    textBoxPageNumber.Border.TopColor = textBox.Border.TopColor;
                                    labelPageOf.Border.TopStyle = textBox.Border.TopStyle;
                                    labelPageOf.Border.TopColor = textBox.Border.TopColor;
                                }

                                if (textBox.Border.RightStyle != BorderLineStyle.None)
                                {
                                    textBoxPageNumber.Border.RightStyle = textBox.Border.RightStyle;
                                    textBoxPageNumber.Border.RightColor = textBox.Border.RightColor;
                                    textBox.Border.RightStyle = BorderLineStyle.None;
                                }

                                if (textBox.Border.BottomStyle != BorderLineStyle.None)
                                {
                                    textBoxPageNumber.Border.BottomStyle = textBox.Border.BottomStyle;
                                    textBoxPageNumber.Border.BottomColor = textBox.Border.BottomColor;
                                    labelPageOf.Border.BottomStyle = textBox.Border.BottomStyle;
                                    labelPageOf.Border.BottomColor = textBox.Border.BottomColor;
                                }

                                section.Controls.Add(textBoxPageNumber);
                                section.Controls.Add(labelPageOf);
                            }
                            break;
                        case ReportObjectKind.LineObject:
                            // Lines are not added to the section here. They are stored with the
                            // Crystal section name and placed by UpdateLinesInformation once every
                            // section exists.
                            var lineObj = ConvertLine(crystalReport, (LineObject)controlCrystalReport, crSection.Name, heightOffset);
                            lines.Add(lineObj);
                            break;
                        case ReportObjectKind.CrossTabObject:
                            // A cross-tab is not converted; it becomes a placeholder SubReport
                            // with the same bounds and border.
                            var subRptCrossTab = ConvertCrossTab((CrossTabObject)controlCrystalReport, heightOffset);
                            section.Controls.Add(subRptCrossTab);
                            break;
                        case ReportObjectKind.TextObject:
                        case ReportObjectKind.FieldHeadingObject:
                            var label = ConvertLabel((TextObject)controlCrystalReport, heightOffset);
                            section.Controls.Add(label);
                            label.BringToFront();
                            break;
                        case ReportObjectKind.BoxObject:
                            // CopyShape either adds a Shape to the section directly or adds four
                            // border lines to the shared line list, depending on where the box
                            // ends.
                            CopyShape(crystalReport, (BoxObject)controlCrystalReport, lines, crSection.Name, heightOffset, section);
                            break;
                        case ReportObjectKind.PictureObject:
                            var picture = ConvertPicture(crystalReport, (PictureObject)controlCrystalReport, heightOffset,i);
                            section.Controls.Add(picture);
                            break;
                        case ReportObjectKind.ChartObject:
                            chart = ConvertChart((ChartObject)controlCrystalReport, heightOffset);
                            section.Controls.Add(chart);
                            break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Copies paper size, margins and orientation from the Crystal print options.
        /// </summary>
        private static void ConvertPageSettings(PageSettings pageSettings, PrintOptions printOptions)
        {
            pageSettings.PaperKind = GetPaperKind(printOptions.PaperSize);
            pageSettings.Margins = GetMargins(printOptions.PageMargins);
            pageSettings.Orientation = GetOrientation(printOptions.PaperOrientation);
        }

        private static GrapeCity.ActiveReports.Document.Section.Margins GetMargins(PageMargins CrystalReportMargins)
        {
            //Crystal Page Margin Unit= Twip. ActiveReports rendering unit = inch.1 inch=1440 twip hence dividing by 1440
            return (new GrapeCity.ActiveReports.Document.Section.Margins()
            {
                Bottom = (float)CrystalReportMargins.bottomMargin / TwipsPerInch,
                Left = (float)CrystalReportMargins.leftMargin / TwipsPerInch,
                Right = (float)CrystalReportMargins.rightMargin / TwipsPerInch,
                Top = (float)CrystalReportMargins.topMargin / TwipsPerInch
            });
        }

        /// <summary>
        /// DefaultPaperSize is treated as A4. Any size without its own case maps to Custom.
        /// </summary>
        private static GrapeCity.ActiveReports.Printing.PaperKind GetPaperKind(PaperSize type)
        {
            try
            {
                // default print Kind A4 (PaperKind.A4)
                switch (type)
                {
                    case PaperSize.PaperA3:
                        return (ActiveReports.Printing.PaperKind.A3);
                    case PaperSize.PaperA4Small:
                        return (ActiveReports.Printing.PaperKind.A4Small);
                    case PaperSize.PaperA4:
                        return (ActiveReports.Printing.PaperKind.A4);
                    case PaperSize.DefaultPaperSize:
                        return (ActiveReports.Printing.PaperKind.A4);
                    case PaperSize.PaperA5:
                        return (ActiveReports.Printing.PaperKind.A5);
                    case PaperSize.PaperB4:
                        return (ActiveReports.Printing.PaperKind.B4);
                    case PaperSize.PaperB5:
                        return (ActiveReports.Printing.PaperKind.B5);
                    case PaperSize.Paper10x14:
                        return (ActiveReports.Printing.PaperKind.Standard10x14);
                    case PaperSize.Paper11x17:
                        return (ActiveReports.Printing.PaperKind.Standard11x17);
                    case PaperSize.PaperCsheet:
                        return (ActiveReports.Printing.PaperKind.CSheet);
                    case PaperSize.PaperDsheet:
                        return (ActiveReports.Printing.PaperKind.DSheet);
                    case PaperSize.PaperEsheet:
                        return (ActiveReports.Printing.PaperKind.ESheet);
                    case PaperSize.PaperEnvelope10:
                        return (ActiveReports.Printing.PaperKind.Number10Envelope);
                    case PaperSize.PaperEnvelope11:
                        return (ActiveReports.Printing.PaperKind.Number11Envelope);
                    case PaperSize.PaperEnvelope12:
                        return (ActiveReports.Printing.PaperKind.Number12Envelope);
                    case PaperSize.PaperEnvelope14:
                        return (ActiveReports.Printing.PaperKind.Number14Envelope);
                    case PaperSize.PaperEnvelope9:
                        return (ActiveReports.Printing.PaperKind.Number9Envelope);
                    case PaperSize.PaperEnvelopeB4:
                        return (ActiveReports.Printing.PaperKind.B4Envelope);
                    case PaperSize.PaperEnvelopeB5:
                        return (ActiveReports.Printing.PaperKind.B5Envelope);
                    case PaperSize.PaperEnvelopeB6:
                        return (ActiveReports.Printing.PaperKind.B6Envelope);
                    case PaperSize.PaperEnvelopeC3:
                        return (ActiveReports.Printing.PaperKind.C3Envelope);
                    case PaperSize.PaperEnvelopeC4:
                        return (ActiveReports.Printing.PaperKind.C4Envelope);
                    case PaperSize.PaperEnvelopeC5:
                        return (ActiveReports.Printing.PaperKind.C5Envelope);
                    case PaperSize.PaperEnvelopeC6:
                        return (ActiveReports.Printing.PaperKind.C6Envelope);
                    case PaperSize.PaperEnvelopeC65:
                        return (ActiveReports.Printing.PaperKind.C65Envelope);
                    case PaperSize.PaperEnvelopeDL:
                        return (ActiveReports.Printing.PaperKind.DLEnvelope);
                    case PaperSize.PaperEnvelopeItaly:
                        return (ActiveReports.Printing.PaperKind.ItalyEnvelope);
                    case PaperSize.PaperEnvelopeMonarch:
                        return (ActiveReports.Printing.PaperKind.MonarchEnvelope);
                    case PaperSize.PaperEnvelopePersonal:
                        return (ActiveReports.Printing.PaperKind.PersonalEnvelope);
                    case PaperSize.PaperExecutive:
                        return (ActiveReports.Printing.PaperKind.Executive);
                    case PaperSize.PaperFanfoldLegalGerman:
                        return (ActiveReports.Printing.PaperKind.GermanLegalFanfold);
                    case PaperSize.PaperFanfoldStdGerman:
                        return (ActiveReports.Printing.PaperKind.GermanStandardFanfold);
                    case PaperSize.PaperFanfoldUS:
                        return (ActiveReports.Printing.PaperKind.USStandardFanfold);
                    case PaperSize.PaperFolio:
                        return (ActiveReports.Printing.PaperKind.Folio);
                    case PaperSize.PaperLedger:
                        return (ActiveReports.Printing.PaperKind.Ledger);
                    case PaperSize.PaperLegal:
                        return (ActiveReports.Printing.PaperKind.Legal);
                    case PaperSize.PaperLetter:
                        return (ActiveReports.Printing.PaperKind.Letter);
                    case PaperSize.PaperLetterSmall:
                        return (ActiveReports.Printing.PaperKind.LetterSmall);
                    case PaperSize.PaperNote:
                        return (ActiveReports.Printing.PaperKind.Note);
                    case PaperSize.PaperQuarto:
                        return (ActiveReports.Printing.PaperKind.Quarto);
                    case PaperSize.PaperStatement:
                        return (ActiveReports.Printing.PaperKind.Statement);
                    case PaperSize.PaperTabloid:
                        return (ActiveReports.Printing.PaperKind.Tabloid);
                    default:
                        return (ActiveReports.Printing.PaperKind.Custom);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in converting PaperSize", ex);
            }
        }

        /// <summary>
        /// Any value not listed, like DefaultPaperOrientation, becomes Default.
        /// </summary>
        private static ActiveReports.Document.Section.PageOrientation GetOrientation(PaperOrientation type)
        {
            switch (type)
            {
                case PaperOrientation.DefaultPaperOrientation:
                    return (GrapeCity.ActiveReports.Document.Section.PageOrientation.Default);
                case PaperOrientation.Landscape:
                    return (GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape);
                case PaperOrientation.Portrait:
                    return (GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait);
                default:
                    return GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;
            }
        }
        #endregion

        #region CopyDataSource
        /// <summary>
        /// Maps "Table_Field" keys to the column names used by the generated query. It starts empty
        /// and is replaced as a whole by ConvertDataSource. GetFieldMappedName reads it, and
        /// returns the Crystal field name when the map is null or has no entry.
        /// </summary>
        private Dictionary<string, string> fieldMap = new Dictionary<string, string>();

        /// <summary>
        /// Traverse the parameter fields of the Crystal Report and convert them into report parameters
        /// </summary>
        /// <param name="rpxReport"></param>
        /// <param name="crReport"></param>
        private void CreateParameters(SectionReport rpxReport, ReportDocument crReport)
        {
            try
            {
                foreach (ParameterFieldDefinition param in crReport.DataDefinition.ParameterFields)
                {
                    var name = ReportHelpers.RemoveInvalidNameCharacters(param.ParameterFieldName);
                    var key = new ActiveReports.SectionReportModel.Parameter
                    {
                        Key = name,
                        Prompt = param.PromptText
                    };
                    rpxReport.Parameters.Add(key);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Preparing Report Data", ex);
            }
        }
        /// <summary>
        /// The report's tables are grouped by their connection information using
        /// ConnectionInfoComparer, and only the first group is used. Its tables and the report's
        /// links are passed to DataSourceBuilder, and the resulting provider selects the
        /// ActiveReports data source class. A provider without a case leaves the DataSource unset,
        /// but fieldMap is still replaced.
        /// </summary>
        public void ConvertDataSource(SectionReport rpxReport, ReportDocument crReport)
        {
            // When Tables is null or empty, neither the data source nor fieldMap changes.
            if (crReport.Database.Tables?.Count > 0)
            {
                var dataSource = crReport.Database.Tables.Cast<Table>().GroupBy(t => t.LogOnInfo.ConnectionInfo, ConnectionInfoComparer.Instance).FirstOrDefault();
                var connectionInfoDataSource = DataSourceBuilder.BuildDataSourceInfo(dataSource.Key, dataSource.ToList(), crReport.Database.Links);
                switch (connectionInfoDataSource.Provider)
                {
                    case DataProvider.SQL:
                        var sqlDataSource = new SqlDBDataSource();
                        sqlDataSource.ConnectionString = connectionInfoDataSource.ConnectionString;
                        sqlDataSource.SQL = connectionInfoDataSource.Query;
                        rpxReport.DataSource = sqlDataSource;
                        break;
                    case DataProvider.OLEDB:
                        var oleDataSource = new OleDBDataSource();
                        oleDataSource.ConnectionString = connectionInfoDataSource.ConnectionString;
                        oleDataSource.SQL = connectionInfoDataSource.Query;
                        rpxReport.DataSource = oleDataSource;
                        break;
                    case DataProvider.ODBC:
                        var odbcDataSource = new OdbcDataSource();
                        odbcDataSource.ConnectionString = connectionInfoDataSource.ConnectionString;
                        odbcDataSource.SQL = connectionInfoDataSource.Query;
                        rpxReport.DataSource = odbcDataSource;
                        break;
                    case DataProvider.XML:
                        var xmlDataSource = new XMLDataSource();
                        // For XML, the "xmldoc=" marker is removed from the connection string to
                        // leave the file location, and the query becomes the recordset pattern.
                        xmlDataSource.FileURL = connectionInfoDataSource.ConnectionString.Replace("xmldoc=","");
                        xmlDataSource.RecordsetPattern = connectionInfoDataSource.Query;
                        rpxReport.DataSource = xmlDataSource;
                        break;
                }

                this.fieldMap = connectionInfoDataSource.FieldMap;
            }
        }
        #endregion

        #region ConverterProperties

        /// <summary>
        /// Convert the SectionReportModel.Line from CrystalReports.Engine.LineObject
        /// </summary>
        /// <param name="crReport"></param>
        /// <param name="lineCr"></param>
        /// <param name="sectionName"></param>
        /// <param name="heightOffset"></param>
        /// <returns></returns>
        public static LineElement ConvertLine(ReportDocument crReport, LineObject lineCr, string sectionName, float heightOffset)
        {
            try
            {
                LineElement lineObj = new LineElement()
                {
                    Name = lineCr.Name,
                    Y1 = heightOffset + (float)lineCr.Top / TwipsPerInch,
                };

                if (sectionName == lineCr.EndSectionName)
                    lineObj.Y2 = lineObj.Y1 + (float)lineCr.Height / TwipsPerInch;
                else
                    if (ConvertControlProperties(crReport, sectionName, lineCr.EndSectionName, out var start, out var end))
                    lineObj.Y2 = lineObj.Y1 + (float)lineCr.Height / TwipsPerInch - (end - start) * ((float)300f / TwipsPerInch);
                else
                {
                    float yOffset = ReturnSectionOffsets(crReport, lineCr, sectionName);
                    lineObj.Y2 = (float)lineCr.Height / TwipsPerInch - yOffset;
                }

                lineObj.X1 = (float)lineCr.Left / TwipsPerInch;
                lineObj.X2 = (float)(lineCr.Width + lineCr.Left) / TwipsPerInch;
                lineObj.LineColor = lineCr.LineColor;
                // The Crystal thickness is divided by 10; for example a thickness of 20 gives a
                // LineWeight of 2.
                lineObj.LineWeight = lineCr.LineThickness / 10;
                lineObj.Visible = !lineCr.ObjectFormat.EnableSuppress;
                lineObj.LineStyle = GetLineStyle(lineCr.LineStyle);
                // Underscores are removed so that these names can be compared with the
                // ActiveReports section names, which ConvertDetail and its sibling methods build
                // the same way.
                lineObj.SectionStart = RemoveUnderScores(sectionName);
                lineObj.SectionEnd = RemoveUnderScores(lineCr.EndSectionName);
                lineObj.GrowToSection = lineCr.EnableExtendToBottomOfSection;
                return lineObj;

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Converting Line", ex);
            }
        }

        /// <summary>
        /// Only name, position, size, visibility and border are copied from the Crystal chart; the
        /// chart's data and series are not read.
        /// </summary>
        public static SectionReportModel.ChartControl ConvertChart(ChartObject chartCr, float heightOffset)
        {
            try
            {
                SectionReportModel.ChartControl chart = new SectionReportModel.ChartControl();
                ConvertControlProperties(chartCr, chart, heightOffset);
                chart.Visible = !chartCr.ObjectFormat.EnableSuppress;
                SetBorder(chart, chartCr);
                return chart;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Converting Chart", ex);
            }
        }
        /// <summary>
        /// Copies the border of the converted line element to the line
        /// </summary>
        /// <param name="line"></param>
        /// <param name="lineInfo"></param>
        public static void ConvertLineBorder(Line line, LineElement lineInfo)
        {
            try
            {
                line.Border.BottomColor = lineInfo.Border.BottomColor;
                line.Border.TopColor = lineInfo.Border.TopColor;
                line.Border.RightColor = lineInfo.Border.RightColor;
                line.Border.LeftColor = lineInfo.Border.LeftColor;
                line.Border.LeftStyle = lineInfo.Border.LeftStyle;
                line.Border.RightStyle = lineInfo.Border.RightStyle;
                line.Border.TopStyle = lineInfo.Border.TopStyle;
                line.Border.BottomStyle = lineInfo.Border.BottomStyle;

            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Setting Line Border", ex);
            }
        }

        /// <summary>
        /// Convert the SectionReportModel.SubReport from CrystalReports.Engine.CrossTabObject
        /// </summary>
        /// <param name="subCr"></param>
        /// <returns></returns>
        public static SectionReportModel.SubReport ConvertCrossTab(CrystalDecisions.CrystalReports.Engine.CrossTabObject subCr, float heightOffset)
        {
            try
            {
                SectionReportModel.SubReport subReportControl = new SectionReportModel.SubReport();
                ConvertControlProperties(subCr, subReportControl, heightOffset);
                SetBorder(subReportControl, subCr);
                subReportControl.ReportName = string.Format(SubReportContent, subCr.Name);
                subReportControl.CanGrow = subCr.ObjectFormat.EnableCanGrow;
                subReportControl.Visible = !subCr.ObjectFormat.EnableSuppress;
                return subReportControl;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error Occured in Converting CrossTab Object", ex);
            }
        }

        /// <summary>
        /// Convert the SectionReportModel.Label (from CrystalReports.Engine.TextObject)
        /// </summary>
        /// <param name="textCr"></param>
        /// <returns></returns>
        public static SectionReportModel.Label ConvertLabel(TextObject textCr, float heightOffset)
        {
            try
            {
                SectionReportModel.Label labelControl = new SectionReportModel.Label();
                ConvertControlProperties(textCr, labelControl, heightOffset);
                labelControl.ForeColor = textCr.Color;
                labelControl.Text = textCr.Text;
                labelControl.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                 textCr.Font.Name, textCr.Font.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)textCr.Font.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)textCr.Font.Unit, textCr.Font.GdiCharSet, textCr.Font.GdiVerticalFont);
                labelControl.Visible = !textCr.ObjectFormat.EnableSuppress;
                SetBorder(labelControl, textCr);
                labelControl.BackColor = textCr.Border.BackgroundColor;
                labelControl.Alignment = GetTextAlignment(textCr.ObjectFormat.HorizontalAlignment);
                return labelControl;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Converting Label", ex);
            }
        }

        /// <summary>
        /// Convert the SectionReportModel.Picture (from CrystalReports.Engine.PictureObject)
        /// </summary>
        /// <param name="crReport"></param>
        /// <param name="pictureCr"></param>
        /// <returns></returns>
        public static SectionReportModel.Picture ConvertPicture(CrystalDecisions.CrystalReports.Engine.ReportDocument crReport, PictureObject pictureCr, float heightOffset, short index)
        {
            try
            {
                SectionReportModel.Picture pictureControl = new SectionReportModel.Picture();
                ConvertControlProperties(pictureCr, pictureControl, heightOffset);
                pictureControl.Visible = !pictureCr.ObjectFormat.EnableSuppress;

                // Get the picture and set the Image property.
                var data = PictureExtractor.GetPictureBytes(ReportHelpers.GetRasObject<CrystalDecisions.ReportAppServer.ReportDefModel.ISCRPictureObject>(pictureCr), crReport.FilePath, index);

                if (data != null)
                {
                    pictureControl.Image = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(new MemoryStream(data));
                }
                else
                {
                    var image = GrapeCity.ActiveReports.Document.Drawing.Image.FromStream(typeof(CrystalConverter).Assembly.GetManifestResourceStream($"{typeof(CrystalConverter).Namespace}.NoImage.bmp"));
                    pictureControl.Image = image;
                }
                pictureControl.SizeMode = ActiveReports.SectionReportModel.SizeModes.Zoom;
                pictureControl.BackColor = pictureCr.Border.BackgroundColor;
                SetBorder(pictureControl, pictureCr);
                return pictureControl;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Converting Picture", ex);
            }
        }

        /// <summary>
        /// Convert the SectionReportModel.SubReport (from CrystalReports.Engine.SubReportObject)
        /// </summary>
        /// <param name="subReportCr"></param>
        /// <returns></returns>
        public static SectionReportModel.SubReport ConvertSubReport(SubreportObject subReportCr, float heightOffset)
        {
            try
            {
                try
                {
                    var converter = new CrystalConverter2(string.Empty, string.Empty);
                    converter.ConvertEmbeddedSubReport(subReportCr.OpenSubreport(subReportCr.SubreportName));
                }
                catch (Exception)
                {
                }

                // The control refers to the subreport by file name: ReportName is the subreport
                // name without extension plus ".rpx", so a subreport named "Orders" gives
                // "Orders.rpx".
                SectionReportModel.SubReport subReportControl = new SectionReportModel.SubReport();
                ConvertControlProperties(subReportCr, subReportControl, heightOffset);
                SetBorder(subReportControl, subReportCr);
                subReportControl.ReportName = System.IO.Path.GetFileNameWithoutExtension(subReportCr.SubreportName) + ".rpx";
                subReportControl.CanGrow = subReportCr.ObjectFormat.EnableCanGrow;
                subReportControl.Visible = !subReportCr.ObjectFormat.EnableSuppress;
                return subReportControl;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error Occured in Converting SubReport", ex);
            }
        }
        #endregion

        /// <summary>
        /// Copies the name and converts the bounds to inches, shifting Top by the merge offset. For
        /// example, Top 360 twips with an offset of 0.5 in gives 0.75 in.
        /// </summary>
        private static void ConvertControlProperties(CrystalDecisions.CrystalReports.Engine.ReportObject reportCr, SectionReportModel.ARControl ctrl, float heightOffset)
        {
            ctrl.Name = reportCr.Name;
            ctrl.Left = (float)reportCr.Left / TwipsPerInch;
            ctrl.Top = heightOffset + (float)reportCr.Top / TwipsPerInch;
            ctrl.Height = (float)reportCr.Height / TwipsPerInch;
            ctrl.Width = (float)reportCr.Width / TwipsPerInch;
        }

        #region ControlConvertions

        /// <summary>
        /// Crystal has one border color, which is applied to all four sides; each side's style is
        /// converted on its own.
        /// </summary>
        private static void SetBorder(SectionReportModel.ARControl converted, CrystalDecisions.CrystalReports.Engine.ReportObject crystal)
        {
            try
            {
                converted.Border.BottomColor = crystal.Border.BorderColor;
                converted.Border.TopColor = crystal.Border.BorderColor;
                converted.Border.RightColor = crystal.Border.BorderColor;
                converted.Border.LeftColor = crystal.Border.BorderColor;
                converted.Border.LeftStyle = ConvertLineStyle(crystal.Border.LeftLineStyle);
                converted.Border.RightStyle = ConvertLineStyle(crystal.Border.RightLineStyle);
                converted.Border.TopStyle = ConvertLineStyle(crystal.Border.TopLineStyle);
                converted.Border.BottomStyle = ConvertLineStyle(crystal.Border.BottomLineStyle);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in SetBorder", ex);
            }

        }

        /// <summary>
        /// NoLine, BlankLine and any unlisted style all give no border.
        /// </summary>
        private static BorderLineStyle ConvertLineStyle(LineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case LineStyle.NoLine:
                    return BorderLineStyle.None;
                case LineStyle.DashLine:
                    return BorderLineStyle.Dash;
                case LineStyle.DotLine:
                    return BorderLineStyle.Dot;
                case LineStyle.DoubleLine:
                    return BorderLineStyle.Double;
                case LineStyle.BlankLine:
                    return BorderLineStyle.None;
                case LineStyle.SingleLine:
                    return BorderLineStyle.Solid;
                default:
                    return BorderLineStyle.None;
            }
        }

        /// <summary>
        /// Used for lines and shapes rather than borders. DoubleLine becomes Solid here, while
        /// NoLine, BlankLine and unlisted styles become Transparent.
        /// </summary>
        public static SectionReportModel.LineStyle GetLineStyle(LineStyle styleCr)
        {
            switch (styleCr)
            {
                case LineStyle.NoLine:
                    return SectionReportModel.LineStyle.Transparent;
                case LineStyle.DashLine:
                    return SectionReportModel.LineStyle.Dash;
                case LineStyle.DotLine:
                    return SectionReportModel.LineStyle.Dot;
                case LineStyle.DoubleLine:
                    return SectionReportModel.LineStyle.Solid;
                case LineStyle.BlankLine:
                    return SectionReportModel.LineStyle.Transparent;
                case LineStyle.SingleLine:
                    return SectionReportModel.LineStyle.Solid;
                default:
                    return SectionReportModel.LineStyle.Transparent;
            }
        }

        /// <summary>
        /// Default alignment becomes Left, and Decimal alignment becomes Right.
        /// </summary>
        private static GrapeCity.ActiveReports.Document.Section.TextAlignment GetTextAlignment(Alignment type)
        {
            switch (type)
            {
                case Alignment.DefaultAlign:
                case Alignment.LeftAlign:
                    return GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
                case Alignment.HorizontalCenterAlign:
                    return GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
                case Alignment.Justified:
                    return GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify;
                case Alignment.RightAlign:
                case Alignment.Decimal:
                    return GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
                default:
                    return GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
            }
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Removes every underscore, so "Group_Header_1" becomes "GroupHeader1". Calling it with a
        /// null string throws NullReferenceException.
        /// </summary>
        public static string RemoveUnderScores(string str)
        {
            return str.Replace("_", string.Empty);
        }

        /// <summary>
        /// Used to build parameter binding names: "Start Date" becomes "StartDate".
        /// </summary>
        public static string RemoveSpaces(string str)
        {
            return str.Replace(" ", string.Empty);
        }
        #endregion

        #region Manage Sections

        /// <summary>
        /// Both flags give Before | After, only after gives After, only before gives Before, and
        /// neither gives None.
        /// </summary>
        private static SectionReportModel.NewPage GetNewPage(SectionFormat sectionFormat)
        {
            if (sectionFormat.EnableNewPageAfter)
            {
                if (!sectionFormat.EnableNewPageBefore)
                {
                    return SectionReportModel.NewPage.After;
                }
                return SectionReportModel.NewPage.Before | SectionReportModel.NewPage.After;
            }
            else if (sectionFormat.EnableNewPageBefore)
                return SectionReportModel.NewPage.Before;

            return SectionReportModel.NewPage.None;
        }
        #endregion

        #region Lines
        /// <summary>
        /// Each collected line is placed in one of two ways. If one section's name contains both
        /// the start and end section names, a single Line with the stored coordinates goes into
        /// that section. Otherwise the line is split into segments: one in the start section from
        /// Y1 down to its bottom, full-height segments in every section between, and one in the end
        /// section from 0 down to Y2.
        /// </summary>
        private void UpdateLinesInformation(SectionReport rpxReport, List<LineElement> lineCrList)
        {
            //create lines which go more that one section
            try
            {
                int iteration = 0;
                while (iteration < lineCrList.Count)
                {
                    bool sectionNotFound = true;
                    int index;
                    // The search stops on the first section whose name contains both names as
                    // substrings. The increment runs once more before the condition ends the loop,
                    // which is why index is decremented afterwards.
                    for (index = 0; index < rpxReport.Sections.Count && sectionNotFound; index++)
                    {
                        //Check if the section is present in reportModel
                        string sectionName = rpxReport.Sections[index].Name;
                        if (sectionName.IndexOf(lineCrList[iteration].SectionStart) >= 0)
                        {
                            if (sectionName.IndexOf(lineCrList[iteration].SectionEnd) >= 0)
                            {
                                sectionNotFound = false;
                            }
                        }
                    }
                    if (!sectionNotFound)
                    {
                        index--;
                        string sectionName = rpxReport.Sections[index].Name;
                        bool Val = true;
                        // The matched name is split into its merged parts to check that the start
                        // and end names are whole parts and not just substrings of a longer name.
                        IList<string> sectionNames = GetSecNames(ref sectionName, ref Val);
                        bool sectionStartNotFound = true;
                        for (int k = 0; k < sectionNames.Count && sectionStartNotFound; k++)
                        {
                            if (sectionNames[k] == lineCrList[iteration].SectionStart)
                            {
                                sectionStartNotFound = false;
                            }
                        }
                        bool sectionEndNotFound = true;
                        for (int k = 0; k < sectionNames.Count && sectionEndNotFound; k++)
                        {
                            if (sectionNames[k] == lineCrList[iteration].SectionEnd)
                            {
                                sectionEndNotFound = false;
                            }
                        }
                        if (sectionStartNotFound || sectionEndNotFound)
                        {
                            // If either name is not a whole part, an exact full-name match is
                            // tried instead and used only when it is a valid index.
                            int foundIndex = GetLineSectionIndex(rpxReport, lineCrList[iteration]);
                            if (foundIndex >= 0 && foundIndex < rpxReport.Sections.Count)
                            {
                                index = foundIndex;
                            }
                        }
                        Line lineObj = new Line();
                        lineObj.X1 = lineCrList[iteration].X1;
                        lineObj.X2 = lineCrList[iteration].X2;
                        lineObj.Y1 = lineCrList[iteration].Y1;
                        lineObj.Y2 = lineCrList[iteration].Y2;
                        lineObj.Name = RemoveUnderScores(lineCrList[iteration].Name);
                        lineObj.LineStyle = lineCrList[iteration].LineStyle;
                        lineObj.LineColor = lineCrList[iteration].LineColor;
                        lineObj.LineWeight = lineCrList[iteration].LineWeight;
                        ConvertLineBorder(lineObj, lineCrList[iteration]);
                        rpxReport.Sections[index].Controls.Add(lineObj);
                    }
                    else
                    {
                        // For a spanning line, the start and end are each located as the first
                        // section containing that name among its merged parts.
                        int lineStartSectionIndex = GetSectionIndexWithName(rpxReport, lineCrList[iteration].SectionStart);
                        int lineEndSectionIndex = GetSectionIndexWithName(rpxReport, lineCrList[iteration].SectionEnd);
                        float lineHeight = 0f;
                        bool lineReportHeaderCreated = true;
                        // Lines ending in the page footer get special handling. If the line starts
                        // in the report footer, one segment from Y1 to the bottom goes into the
                        // last section and no segment is drawn in the start section. Otherwise,
                        // when a ReportFooter exists, the last section gets a full-height segment.
                        if (rpxReport.Sections[lineEndSectionIndex] is PageFooter)
                        {
                            if (rpxReport.Sections[lineStartSectionIndex] is ReportFooter)
                            {
                                Line lineObj = new Line();
                                lineObj.X1 = lineCrList[iteration].X1;
                                lineObj.X2 = lineCrList[iteration].X2;
                                lineObj.Y1 = lineCrList[iteration].Y1;
                                lineObj.Y2 = rpxReport.Sections[rpxReport.Sections.Count - 1].Height;
                                lineObj.Name = RemoveUnderScores(lineCrList[iteration].Name + rpxReport.Sections[rpxReport.Sections.Count - 1].Name);
                                lineHeight = rpxReport.Sections[lineStartSectionIndex].Height - lineCrList[iteration].Y1;
                                lineObj.LineStyle = lineCrList[iteration].LineStyle;
                                lineObj.LineColor = lineCrList[iteration].LineColor;
                                lineObj.LineWeight = lineCrList[iteration].LineWeight;
                                ConvertLineBorder(lineObj, lineCrList[iteration]);
                                rpxReport.Sections[rpxReport.Sections.Count - 1].Controls.Add(lineObj);
                                lineReportHeaderCreated = false;
                            }
                            else if (ReportHeaderExist(rpxReport))
                            {
                                Line lineObj = new Line();
                                lineObj.X1 = lineCrList[iteration].X1;
                                lineObj.X2 = lineCrList[iteration].X2;
                                lineObj.Y1 = 0f;
                                lineObj.Y2 = rpxReport.Sections[rpxReport.Sections.Count - 1].Height;
                                lineObj.Name = RemoveUnderScores(lineCrList[iteration].Name + rpxReport.Sections[rpxReport.Sections.Count - 1].Name);
                                lineHeight = rpxReport.Sections[rpxReport.Sections.Count - 1].Height;
                                lineObj.LineStyle = lineCrList[iteration].LineStyle;
                                lineObj.LineColor = lineCrList[iteration].LineColor;
                                lineObj.LineWeight = lineCrList[iteration].LineWeight;
                                ConvertLineBorder(lineObj, lineCrList[iteration]);
                                rpxReport.Sections[rpxReport.Sections.Count - 1].Controls.Add(lineObj);
                            }
                        }
                        // Set to false only in the report-footer-to-page-footer case above, where
                        // the segment in the last section already replaces the one in the start
                        // section.
                        if (lineReportHeaderCreated)
                        {
                            Line lineObj = new Line();
                            lineObj.X1 = lineCrList[iteration].X1;
                            lineObj.X2 = lineCrList[iteration].X2;
                            lineObj.Y1 = lineCrList[iteration].Y1;
                            lineObj.Y2 = rpxReport.Sections[lineStartSectionIndex].Height;
                            lineObj.Name = RemoveUnderScores(lineCrList[iteration].Name);
                            lineHeight = lineHeight + rpxReport.Sections[lineStartSectionIndex].Height - lineObj.Y1;
                            lineObj.LineStyle = lineCrList[iteration].LineStyle;
                            lineObj.LineColor = lineCrList[iteration].LineColor;
                            lineObj.LineWeight = lineCrList[iteration].LineWeight;
                            ConvertLineBorder(lineObj, lineCrList[iteration]);
                            rpxReport.Sections[lineStartSectionIndex].Controls.Add(lineObj);
                        }
                        // True when a ReportFooter exists and the line ends in a ReportFooter. In
                        // that case page footers lying between the start and end get no segment.
                        bool reportFooterLastPage = ReportHeaderExist(rpxReport) && (rpxReport.Sections[lineEndSectionIndex] is ReportFooter);
                        for (int sectionIndex = lineStartSectionIndex + 1; sectionIndex < lineEndSectionIndex; sectionIndex++)
                        {
                            if (!reportFooterLastPage || !(rpxReport.Sections[sectionIndex] is PageFooter))
                            {
                                Line lineObj = new Line();
                                lineObj.X1 = lineCrList[iteration].X1;
                                lineObj.X2 = lineCrList[iteration].X2;
                                lineObj.Y1 = 0f;
                                lineObj.Y2 = rpxReport.Sections[sectionIndex].Height;
                                // Segment names add the section name so that each piece of one
                                // line has a distinct name; only the start segment keeps the bare
                                // line name.
                                lineObj.Name = RemoveUnderScores(lineCrList[iteration].Name + rpxReport.Sections[sectionIndex].Name);
                                lineHeight = lineHeight + rpxReport.Sections[sectionIndex].Height;
                                lineObj.LineStyle = lineCrList[iteration].LineStyle;
                                lineObj.LineColor = lineCrList[iteration].LineColor;
                                lineObj.LineWeight = lineCrList[iteration].LineWeight;
                                ConvertLineBorder(lineObj, lineCrList[iteration]);
                                rpxReport.Sections[sectionIndex].Controls.Add(lineObj);
                            }
                        }

                        // The end segment runs from the top of the end section down to Y2.
                        // ConvertLine and CopyShape have already expressed Y2 relative to the end
                        // section.
                        Line lineSecondSection = new Line() { X1 = lineCrList[iteration].X1, X2 = lineCrList[iteration].X2, Y1 = 0f, Y2 = lineCrList[iteration].Y2 };
                        lineSecondSection.Name = RemoveUnderScores(lineCrList[iteration].Name + rpxReport.Sections[lineEndSectionIndex].Name);
                        lineSecondSection.LineStyle = lineCrList[iteration].LineStyle;
                        lineSecondSection.LineColor = lineCrList[iteration].LineColor;
                        lineSecondSection.LineWeight = lineCrList[iteration].LineWeight;
                        Line line = lineSecondSection;
                        ConvertLineBorder(line, lineCrList[iteration]);
                        rpxReport.Sections[lineEndSectionIndex].Controls.Add(line);
                    }
                    iteration++;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Creating Lines", ex);
            }

        }


        /// <summary>
        /// A null or empty start name throws an ApplicationException. Otherwise the result is the
        /// index of the first section whose whole name equals the start name.
        /// </summary>
        private static int GetLineSectionIndex(SectionReport rpxReport, LineElement lineCr)
        {
            int foundIndex = -1;
            string sectionName = lineCr.SectionStart;
            if (lineCr.SectionStart.Equals(sectionName))
            {
                if (string.IsNullOrEmpty(sectionName))
                {
                    throw new ApplicationException("Error in Creating Lines");
                }
                foundIndex = 0;
                // Returns the section count if no name matches exactly. The caller treats that
                // result as not found.
                for (; foundIndex < rpxReport.Sections.Count; foundIndex++)
                {
                    if (sectionName.Equals(rpxReport.Sections[foundIndex].Name))
                    {
                        break;
                    }
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// Walks the sections from the first one, splits each name into merged parts, and stops at
        /// the first section with a part equal to sectionName. The final decrement undoes the
        /// increment that ran after the match.
        /// </summary>
        private static int GetSectionIndexWithName(SectionReport rpxReport, string sectionName)
        {
            int index;
            bool secNotFound = true;
            index = 0;
            while (secNotFound)
            {
                string name = rpxReport.Sections[index].Name;
                bool stop = true;
                IList<string> sectionNames = GetSecNames(ref name, ref stop);
                bool notFound = true;
                for (int k = 0; k < sectionNames.Count && notFound; k++)
                {
                    if (sectionNames[k] == sectionName)
                    {
                        secNotFound = false;
                        notFound = false;
                    }
                }
                index++;
            }
            index--;
            return index;
        }

        /// <summary>
        /// Splits a merged name at each underscore; "GH1_GH1b" gives ["GH1", "GH1b"]. An underscore
        /// at position 0 stops the split and keeps the rest as one part. On return, str holds the
        /// last part and condition is false.
        /// </summary>
        private static IList<string> GetSecNames(ref string str, ref bool condition)
        {
            List<string> SecNames = new List<string>();
            while (condition)
            {
                int index = str.IndexOf("_", 0);
                if (index > 0)
                {
                    SecNames.Add(str.Substring(0, index));
                    str = str.Substring(index + 1, str.Length - index - 1);
                }
                else
                {
                    condition = false;
                    SecNames.Add(str);
                }
            }
            return SecNames;
        }

        /// <summary>
        /// Returns true when any section in the report is a ReportFooter.
        /// </summary>
        private bool ReportHeaderExist(SectionReport rpxReport)
        {
            try
            {
                return rpxReport.Sections.OfType<ReportFooter>().Any();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error Occured int Checking if the Report Footer Exists", ex);
            }
        }
        #endregion

        #region Shape

        /// <summary>
        /// When the box's start and end sections are in the same area, it becomes one Shape in the
        /// current section, 300 twips shorter for each section step. Otherwise its four sides
        /// become LineElements: the top in the start section, the bottom in the end section, and
        /// the left and right sides spanning both, for UpdateLinesInformation to split.
        /// </summary>
        private static void CopyShape(ReportDocument crReport, BoxObject boxCr, List<LineElement> lines, string secName, float heightOffset, ActiveReports.SectionReportModel.Section section)
        {
            LineElement lineObj;
            try
            {
                if (ConvertControlProperties(crReport, secName, boxCr.EndSectionName, out var start, out var end))
                {
                    SectionReportModel.Shape shape = new SectionReportModel.Shape();
                    shape.Name = boxCr.Name;
                    // A box that starts and ends in the same section gives start equal to end, so
                    // it keeps its full height; for example, 1440 twips gives 1 inch.
                    shape.Height = (float)boxCr.Height / TwipsPerInch - (end - start) * ((float)300f / TwipsPerInch);
                    shape.Top = (float)boxCr.Top / TwipsPerInch + heightOffset;
                    shape.Left = (float)boxCr.Left / TwipsPerInch;
                    shape.Width = (float)boxCr.Width / TwipsPerInch;
                    shape.BackColor = boxCr.FillColor;
                    shape.Visible = !boxCr.ObjectFormat.EnableSuppress;
                    shape.LineColor = boxCr.Border.BorderColor;
                    shape.LineStyle = GetLineStyle(boxCr.Border.BottomLineStyle);
                    section.Controls.Add(shape);
                    // Sending the shape to the back keeps text boxes and labels in the same area
                    // drawn on top of it.
                    shape.SendToBack();
                    return;
                }
                lineObj = new LineElement()
                {
                    Name = boxCr.Name + "Top",
                    X1 = (float)boxCr.Left / TwipsPerInch,
                    X2 = (float)boxCr.Left / TwipsPerInch + (float)boxCr.Width / TwipsPerInch,
                    Y1 = (float)boxCr.Top / TwipsPerInch + heightOffset,
                    Y2 = (float)boxCr.Top / TwipsPerInch + heightOffset,
                    SectionEnd = secName,
                    SectionStart = secName,
                    LineStyle = GetLineStyle(boxCr.Border.TopLineStyle),
                    LineColor = boxCr.Border.BorderColor,
                    Visible = !boxCr.ObjectFormat.EnableSuppress
                };
                lines.Add(lineObj);

                // Measures the distance from the box's top down to the top of the end section. The
                // bottom edge and the lower ends of the side edges use Height − yOffset as their
                // position inside the end section.
                float yOffset = ReturnSectionOffsets(crReport, boxCr, secName);

                lineObj = new LineElement()
                {
                    Name = boxCr.Name + "Bottom",
                    X1 = (float)boxCr.Left / TwipsPerInch,
                    X2 = (float)boxCr.Left / TwipsPerInch + (float)boxCr.Width / TwipsPerInch,
                    Y1 = (float)boxCr.Height / TwipsPerInch - yOffset,
                    Y2 = (float)boxCr.Height / TwipsPerInch - yOffset,
                    SectionEnd = boxCr.EndSectionName,
                    SectionStart = boxCr.EndSectionName,
                    LineStyle = GetLineStyle(boxCr.Border.BottomLineStyle),
                    LineColor = boxCr.Border.BorderColor,
                    Visible = !boxCr.ObjectFormat.EnableSuppress
                };
                lines.Add(lineObj);

                var lineObj1 = new LineElement()
                {
                    Name = boxCr.Name + "Left",
                    X1 = (float)boxCr.Left / TwipsPerInch,
                    X2 = (float)boxCr.Left / TwipsPerInch,
                    Y1 = (float)boxCr.Top / TwipsPerInch + heightOffset,
                    Y2 = (float)boxCr.Height / TwipsPerInch - yOffset,
                    SectionEnd = boxCr.EndSectionName,
                    SectionStart = secName,
                    LineStyle = GetLineStyle(boxCr.Border.LeftLineStyle),
                    LineColor = boxCr.Border.BorderColor,
                    Visible = !boxCr.ObjectFormat.EnableSuppress
                };
                lines.Add(lineObj1);

                var lineObj2 = new LineElement()
                {
                    Name = boxCr.Name + "Right",
                    X1 = (float)boxCr.Left / TwipsPerInch + (float)boxCr.Width / TwipsPerInch,
                    X2 = (float)boxCr.Left / TwipsPerInch + (float)boxCr.Width / TwipsPerInch,
                    Y1 = (float)boxCr.Top / TwipsPerInch + heightOffset,
                    Y2 = (float)boxCr.Height / TwipsPerInch - yOffset,
                    SectionEnd = boxCr.EndSectionName,
                    SectionStart = secName,
                    LineStyle = GetLineStyle(boxCr.Border.RightLineStyle),
                    LineColor = boxCr.Border.BorderColor,
                    Visible = !boxCr.ObjectFormat.EnableSuppress
                };
                lines.Add(lineObj2);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Coping Shape", ex);
            }
        }

        /// <summary>
        /// Scans the areas in order and resets the found flags for each one, so both names must be
        /// sections of the same area. It returns true at the first such area, with the out values
        /// set to the two sections' positions in that area. For example, DetailA, DetailB, DetailC
        /// with a line from DetailA to DetailC gives 0 and 2. Callers use the out values only when
        /// the result is true.
        /// </summary>
        private static bool ConvertControlProperties(ReportDocument d, string startArea, string endArea, out int startSection, out int endSection)
        {
            var result = false;
            startSection = 0;
            endSection = 0;
            for (var i = 0; i < d.ReportDefinition.Areas.Count && !result; i++)
            {
                var startSectionFound = false;
                startSection = 0;
                var endSectionFound = false;
                endSection = 0;
                for (var j = 0; j < d.ReportDefinition.Areas[i].Sections.Count && !result; j++)
                {
                    if (d.ReportDefinition.Areas[i].Sections[j].Name == startArea)
                    {
                        startSectionFound = true;
                        startSection = j;
                    }

                    if (d.ReportDefinition.Areas[i].Sections[j].Name == endArea)
                    {
                        endSectionFound = true;
                        endSection = j;
                    }

                    if (startSectionFound && endSectionFound)
                        result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Works on the report's flat section list across all areas. It adds the heights of the
        /// sections strictly between start and end, the part of the start section below the
        /// object's top, and 300 twips for each section step. For a start section of 1440 twips,
        /// Top 720, one 720-twip section between and two steps, this gives 0.5 + 0.5 + 0.417 ≈
        /// 1.417 inches.
        /// </summary>
        private static float ReturnSectionOffsets(ReportDocument d, DrawingObject componentCr, string area)
        {
            var startSectionFound = false;
            var startSection = 0;
            for (; startSection < d.ReportDefinition.Sections.Count && !startSectionFound; startSection++)
            {
                if (d.ReportDefinition.Sections[startSection].Name == area)
                {
                    startSectionFound = true;
                }
            }
            // If a name is not found, the loop runs to the end and the decrement leaves the index
            // of the last section.
            startSection--;

            var endSectionFound = false;
            var endSection = 0;
            for (; endSection < d.ReportDefinition.Sections.Count && !endSectionFound; endSection++)
            {
                if (d.ReportDefinition.Sections[endSection].Name == componentCr.EndSectionName)
                {
                    endSectionFound = true;
                }
            }
            endSection--;

            float yOffset = 0f;
            for (var j = startSection + 1; j < endSection; j++)
            {
                yOffset += (float)d.ReportDefinition.Sections[j].Height / TwipsPerInch;
            }
            yOffset += ((float)d.ReportDefinition.Sections[startSection].Height - (float)componentCr.Top) / TwipsPerInch;
            yOffset += (float)(endSection - startSection) * ((float)300f / TwipsPerInch);
            return yOffset;
        }
        #endregion

        #region ConvertTextBox
        /// <summary>
        /// Copies the bounds, font, colors, shadow, alignment and border, clears the text, then
        /// binds data according to the Crystal field kind. It returns true only for PageNofM so the
        /// caller can add the "/" label and the total page count box; every other kind returns
        /// false.
        /// </summary>
        public bool ConvertTextBox(
            SectionReport rpxReport,
            SectionReportModel.TextBox textBox,
            FieldObject fieldCr,
            SectionReportModel.Section sectionRpx,
            float heightOffset
            )
        {
            try
            {
                ConvertControlProperties(fieldCr, textBox, heightOffset);
                textBox.ForeColor = fieldCr.Color;
                textBox.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(
                 fieldCr.Font.Name, fieldCr.Font.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)fieldCr.Font.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)fieldCr.Font.Unit, fieldCr.Font.GdiCharSet, fieldCr.Font.GdiVerticalFont);
                textBox.CanGrow = fieldCr.ObjectFormat.EnableCanGrow;
                textBox.Visible = !fieldCr.ObjectFormat.EnableSuppress;
                textBox.Border.Shadow = fieldCr.Border.HasDropShadow;
                textBox.BackColor = fieldCr.Border.BackgroundColor;
                textBox.Alignment = GetTextAlignment(fieldCr.ObjectFormat.HorizontalAlignment);
                SetBorder(textBox, fieldCr);
                textBox.Text = "";

                switch (fieldCr.DataSource.Kind)
                {
                    case FieldKind.DatabaseField:
                        var databaseFieldDefinition = (DatabaseFieldDefinition)fieldCr.DataSource;
                        // The mapped column becomes both the binding and the design-time text.
                        textBox.DataField = GetFieldMappedName(databaseFieldDefinition);
                        textBox.Text = textBox.DataField;
                        break;
                    case FieldKind.GroupNameField:
                        var groupNameFieldDefinition = (GroupNameFieldDefinition)fieldCr.DataSource;
                        // Binds to the group's condition field and labels the box "GroupName"
                        // followed by that field.
                        textBox.DataField = GetFieldMappedName(groupNameFieldDefinition.Group.ConditionField);
                        textBox.Text = "GroupName " + textBox.DataField;
                        break;
                    case FieldKind.SpecialVarField:
                        // The special field's formula name is shown as text; the cases below add a
                        // summary or an expression for the variables they recognize, and others
                        // keep only the text.
                        textBox.Text = fieldCr.DataSource.FormulaName;
                        switch (fieldCr.DataSource.FormulaName)
                        {
                            case "PageNumber":
                                textBox.SummaryType = ActiveReports.SectionReportModel.SummaryType.PageCount;
                                // A page count with SummaryRunning.All gives the current page
                                // number.
                                textBox.SummaryRunning = SummaryRunning.All;
                                break;
                            case "PageNofM":
                                textBox.SummaryType = ActiveReports.SectionReportModel.SummaryType.PageCount;
                                textBox.Text = "PageNumber";
                                textBox.Alignment = ActiveReports.Document.Section.TextAlignment.Center;
                                textBox.SummaryRunning = SummaryRunning.All;
                                // The narrowed width is one third; the caller uses it to place the
                                // other two thirds.
                                textBox.Width = textBox.Width / 3;
                                return true;
                            case "TotalPageCount":
                                textBox.SummaryType = ActiveReports.SectionReportModel.SummaryType.PageCount;
                                break;
                            case "DataDate":
                            case "ModificationDate":
                            case "PrintDate":
                                // The data date, modification date and print date all become the
                                // current date at run time, formatted as yyyy/MM/dd.
                                textBox.DataField = "=System.DateTime.Now.ToString(\"yyyy/MM/dd\")";
                                break;
                            case "DataTime":
                            case "ModificationTime":
                            case "PrintTime":
                                textBox.DataField = "=System.DateTime.Now.ToString(\"HH:mm:ss\")";
                                break;
                        }
                        break;
                    case FieldKind.FormulaField:
                        var formulaFieldDefinition = (FormulaFieldDefinition)fieldCr.DataSource;
                        // Only the formula's name is bound; the formula body is not translated.
                        textBox.DataField = formulaFieldDefinition.Name;
                        textBox.Text = textBox.DataField;
                        break;
                    case FieldKind.SummaryField:
                        var summaryFieldDefinition = (SummaryFieldDefinition)fieldCr.DataSource;
                        textBox.SummaryFunc = GetSummaryFunc(summaryFieldDefinition.Operation);
                        textBox.Text = fieldCr.DataSource.FormulaName;
                        textBox.SummaryType = GetSummaryType(sectionRpx);
                        // The summary group is the section just before the middle of the
                        // collection, which is the innermost group header when groups nest around
                        // Detail. With RH, PH, GH, Detail, GF, PF, RF, 7 / 2 − 1 = 2 selects GH.
                        int groupCount = rpxReport.Sections.Count / 2;
                        textBox.SummaryGroup = rpxReport.Sections[groupCount - 1].Name;
                        textBox.DataField = GetFieldMappedName(summaryFieldDefinition.SummarizedField);
                        break;
                    case FieldKind.RunningTotalField:
                        var runningTotalFieldDefinition = (RunningTotalFieldDefinition)fieldCr.DataSource;
                        textBox.SummaryFunc = GetSummaryFunc(runningTotalFieldDefinition.Operation);
                        textBox.Text = fieldCr.DataSource.FormulaName;
                        textBox.SummaryType = GetSummaryType(sectionRpx);
                        int index = rpxReport.Sections.Count / 2;
                        textBox.SummaryGroup = rpxReport.Sections[index - 1].Name;
                        textBox.DataField = GetFieldMappedName(runningTotalFieldDefinition.SummarizedField);
                        // Same as a summary field, except the total accumulates with
                        // SummaryRunning.All.
                        textBox.SummaryRunning = SummaryRunning.All;
                        break;
                    case FieldKind.SQLExpressionField:
                        // SQL expression fields are not converted; the text only records the
                        // field's name.
                        textBox.Text = "crSQLExpressionField " + fieldCr.DataSource.Name;
                        break;
                    case FieldKind.ParameterField:
                        string param = RemoveSpaces(fieldCr.DataSource.Name);
                        // Binds with the "param:" prefix to the parameter name with spaces
                        // removed.
                        textBox.DataField = "param:" + param;
                        textBox.Text = param;
                        break;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Coping Textbox", ex);
            }
        }

        /// <summary>
        /// Operations without a case, such as percentages or nth values, fall back to Sum.
        /// </summary>
        private static SectionReportModel.SummaryFunc GetSummaryFunc(SummaryOperation type)
        {
            try
            {
                switch (type)
                {
                    case SummaryOperation.Average:
                        return ActiveReports.SectionReportModel.SummaryFunc.Avg;
                    case SummaryOperation.DistinctCount:
                        return ActiveReports.SectionReportModel.SummaryFunc.DCount;
                    case SummaryOperation.Maximum:
                        return ActiveReports.SectionReportModel.SummaryFunc.Max;
                    case SummaryOperation.Minimum:
                        return ActiveReports.SectionReportModel.SummaryFunc.Min;
                    case SummaryOperation.PopStandardDeviation:
                        return ActiveReports.SectionReportModel.SummaryFunc.StdDevP;
                    case SummaryOperation.PopVariance:
                        // Population variance maps to VarP.
                        return ActiveReports.SectionReportModel.SummaryFunc.VarP;
                    case SummaryOperation.SampleStandardDeviation:
                        return ActiveReports.SectionReportModel.SummaryFunc.StdDev;
                    case SummaryOperation.SampleVariance:
                        return ActiveReports.SectionReportModel.SummaryFunc.Var;
                    case SummaryOperation.Sum:
                        return ActiveReports.SectionReportModel.SummaryFunc.Sum;
                    case SummaryOperation.Count:
                        return ActiveReports.SectionReportModel.SummaryFunc.Count;
                    default:
                        return ActiveReports.SectionReportModel.SummaryFunc.Sum;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Setting Summary Function", ex);
            }
        }
        /// <summary>
        /// Group headers and footers give subtotals, page sections give page totals, report
        /// sections give grand totals, and Detail gives no summary.
        /// </summary>
        private static ActiveReports.SectionReportModel.SummaryType GetSummaryType(ActiveReports.SectionReportModel.Section section)
        {
            try
            {
                if (section is GroupFooter)
                    return SectionReportModel.SummaryType.SubTotal;
                if (section is GroupHeader)
                    return SectionReportModel.SummaryType.SubTotal;
                if (section is PageFooter || section is PageHeader)
                    return ActiveReports.SectionReportModel.SummaryType.PageTotal;
                if (section is ReportFooter || section is ReportHeader)
                    return SectionReportModel.SummaryType.GrandTotal;
                return SectionReportModel.SummaryType.None;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error in Setting Summary Type", ex);
            }
        }

        /// <summary>
        /// Database fields are looked up by "Table_Field"; for example table Orders and field
        /// Amount give the key "Orders_Amount". Non-database fields, a null map, or a missing key
        /// return the Crystal field's Name.
        /// </summary>
        private string GetFieldMappedName(FieldDefinition field)
        {
            if (field is DatabaseFieldDefinition dbField)
            {
                if (fieldMap != null)
                {
                    if (fieldMap.TryGetValue(dbField.TableName + "_" + dbField.Name, out var mappedName))
                        return mappedName;
                }
            }

            return field.Name;
        }

        #endregion
    }

}
