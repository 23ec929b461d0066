/*
 * Measures the usable page area and places generated report items, working from either a Report or
 * PageLayoutSettings. For a Report, GetFixedPage picks the layout mode: with a FixedPage, only its
 * first page supplies margins and sizes, and items go onto that page. Without one, the report
 * counts as multi-section: measurements come from ReportSections[0], and items go into a section
 * body. When MasterReport is set, they go inside the body's ContentPlaceHolder custom item.
 * AddReportItemsToDividedSections gives the n-th item to the n-th section or FixedPage page. The
 * height deduction removes three InformationTextBoxHeight units for the report name and two for
 * date or page numbers. CalculateTopOffset adds the same three units only for Page report types.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;using System.Collections.Generic;namespace
GrapeCity.ActiveReports.Design.Win.Internal{internal static class ReportLayoutHelper{internal static
Length CalculateReportWorkspaceWidth(Report report){var fixedPage=GetFixedPage(report);if
(fixedPage==null){return report.ReportSections[0].Width;}if(fixedPage.Pages.Count<=0){return
new Length(0d,default(Length.Unit));}var page=fixedPage.Pages[0];return page.Width-page.LeftMargin-page.RightMargin
;}internal static Length CalculateReportWorkspaceWidth(PageLayoutSettings pageSettings){if(pageSettings
?.PaperSize==null){return new Length(0d,default(Length.Unit));}Length paperWidth=pageSettings.PaperSize.Width;
// The left and right margins come from MarginValue as plain numbers. Their sum is wrapped in a
// Length of default(Length.Unit), while the paper width keeps the unit from PaperSize. For
// example, margins of 0.5 and 0.75 give a 1.25 Length. That is subtracted from the paper width, so
// the result is the horizontal space between the margins. A null pageSettings or PaperSize has
// already returned zero above, so only a settings object with a paper size reaches this line.
// CalculateReportWorkspaceHeight does the same with the top and bottom margins.
Length margins=new Length((double)(pageSettings.MarginValue.Left+pageSettings.MarginValue.Right
),default(Length.Unit));return paperWidth-margins;}internal static
Length GetReportTopMargin(Report report){var fixedPage=GetFixedPage(report);if(fixedPage==null)
{return report.ReportSections[0].Page.TopMargin;}if(fixedPage.Pages.Count<=0){return new
Length(0d,default(Length.Unit));}return fixedPage.Pages[0].TopMargin;}internal static Length GetReportTopMargin
(PageLayoutSettings pageSettings){if(pageSettings==null){return new Length(0d,default(Length.Unit));}return new Length(
(double)pageSettings.MarginValue.Top,default(Length.Unit));}internal static Length GetReportLeftMargin(Report report
){var fixedPage=GetFixedPage(report);if(fixedPage==null){return report.ReportSections[0].Page.
LeftMargin;}if(fixedPage.Pages.Count<=0){return Length.Empty;}return fixedPage.Pages[0].LeftMargin
;}internal static Length GetReportLeftMargin(PageLayoutSettings pageSettings){if(pageSettings==null
){return Length.Empty;}return new Length((double)pageSettings.MarginValue.Left,default(Length.Unit));}internal static
Length CalculateReportWorkspaceHeight(Report report){var fixedPage=GetFixedPage(report);
// When the report has no FixedPage, the height is the first section's body height, not page height
// minus margins. That keeps it consistent with the width and margin getters above, which also read
// only ReportSections[0]. A FixedPage with no pages yields zero; otherwise only the first page
// counts. For example, a page height of 11 with top and bottom margins of 1 each gives 9. The
// FixedPage is the first item of that type in Report.Body, or in the first section's body when
// Report.Body is null (the designer's report, upgraded to sections); none counts as a multi-section report.
if(fixedPage==null){return report.ReportSections[0].Body.Height;}if(fixedPage.Pages.Count<=0)
{return new Length(0d,default(Length.Unit));}var page=fixedPage.Pages[0];return page.Height-(page.TopMargin+page.
BottomMargin);}internal static Length CalculateReportWorkspaceHeight(PageLayoutSettings pageSettings
){if(pageSettings?.PaperSize==null){return new Length(0d,default(Length.Unit));}Length paperHeight=pageSettings
.PaperSize.Height;Length margins=new Length((double)(pageSettings.MarginValue.Top+pageSettings
.MarginValue.Bottom),default(Length.Unit));return paperHeight-margins;}internal static FixedPage GetFixedPage(Report report){var fixedPage=(report.Body??report.ReportSections.FirstOrDefault()?.Body)?.
ReportItems?.FirstOrDefault(x=>x is FixedPage);return fixedPage as FixedPage;}internal
static void AddReportItemToReportBody(Report report,ReportItem reportItem){var fixedPage=
GetFixedPage(report);if(fixedPage==null){AddComponentToMultiSectionReport(reportItem,report
.ReportSections[0].Body,report);return;}if(fixedPage.Pages.Count<=0){return;}fixedPage.Pages[
0].ReportItems.Add(reportItem);}internal static void AddComponentToMultiSectionReport
(ReportItem component,Body body,Report report){if(body==null){throw new ArgumentNullException
(nameof(body));}if(component==null){throw new ArgumentNullException(nameof(component
));}if(report==null){throw new ArgumentNullException(nameof(report));}ReportItemCollection
targetItems=null;if(!string.IsNullOrWhiteSpace(report.MasterReport)){var placeHolder=body.ReportItems
.FirstOrDefault(x=>(x is CustomReportItem customReportItem)&&customReportItem.Type==
"ContentPlaceHolder")as CustomReportItem;if(placeHolder!=null){targetItems=placeHolder.ReportItems;}}if(targetItems==
null){targetItems=body.ReportItems;}targetItems.Add(component);}internal static void AddReportItemsToDividedSections
(Report report,IEnumerable<ReportItem>reportItems){if(!reportItems.Any()){return;
}var index=0;foreach(var reportItem in reportItems){AddReportItemToSectionByIndex(index
,reportItem,report);index++;}}private static void AddReportItemToSectionByIndex(int
index,ReportItem reportItem,Report report){var fixedPage=GetFixedPage(report);if(fixedPage==null)
{report.ReportSections[index].Body.ReportItems.Add(reportItem);return;}if(fixedPage.Pages.Count<=0)
{return;}fixedPage.Pages[index].ReportItems.Add(reportItem);}internal static Length ApplyPageSettingsHeightDeduction
(Length reportHeight,PageLayoutSettings pageSettings){if(pageSettings==null){return reportHeight;
}if(pageSettings.ShowReportName){reportHeight-=ReportDefaults.InformationTextBoxHeight+ReportDefaults.InformationTextBoxHeight
+ReportDefaults.InformationTextBoxHeight;}if(pageSettings.ShowCurrentDate||pageSettings.ShowPageNumbers
){reportHeight-=ReportDefaults.InformationTextBoxHeight+ReportDefaults.InformationTextBoxHeight;}return
reportHeight;}internal static Length CalculateTopOffset(Design.DataBindingWizard.ViewModels.ReportWizardReportType
reportType,PageLayoutSettings pageSettings){if(reportType==Design.DataBindingWizard.ViewModels.ReportWizardReportType
.Page){if(pageSettings!=null){if(pageSettings.ShowReportName){return ReportDefaults.InformationTextBoxHeight
+ReportDefaults.InformationTextBoxHeight+ReportDefaults.InformationTextBoxHeight;}}}return new Length(0d,default(Length.Unit));
}internal static Length CalculateLeftOffset(){return new Length(0d,default(Length.Unit));}}}
