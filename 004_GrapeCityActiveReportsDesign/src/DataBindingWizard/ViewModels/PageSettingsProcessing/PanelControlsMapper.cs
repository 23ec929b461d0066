/*
 * Decides, from the flags in the page settings, which information panels go into a page header and
 * a page footer and how wide each one is. Both map methods build a list of InfoPanel entries with
 * default widths, then scale the widths down together so that their sum fits the page width. Each
 * panel lands in one band only: page numbers and date prefer the footer, and the report name
 * prefers the header. With isPageReport set, the header holds only the name and the footer only
 * the numbers and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal class PanelControlsMapper
    {
        private PageSettings ddm;

        public PanelControlsMapper(PageSettings pageSettings)
        {
            ddm = pageSettings;
        }

        /// <summary>
        /// Returns list of controls placed in header.
        /// </summary>
        /// <param name="pageWidth">Page width. Used to automatically calculate controls widths.</param>
        /// <param name="isPageReport">Is page report</param>
        internal IEnumerable<InfoPanel> GetHeaderControlsMap(PageReportModel.Length pageWidth, bool isPageReport = false)
        {
            // Without a header, and when this is not a page report, the header stays empty even if
            // panels are enabled.
            if (!ddm.IncludePageHeader && !isPageReport)
                return new List<InfoPanel>();

            var list = new List<InfoPanel>();

            // Page numbers and date fall back to the header only when there is no footer to hold
            // them.
            if (ddm.ShowPageNumbers && !ddm.IncludePageFooter && !isPageReport)
                list.Add(new InfoPanel() { Type = InfoPanelType.PageNumbers, Width = GetWidthLength(InfoPanelType.PageNumbers) });

            if (ddm.ShowCurrentDate && !ddm.IncludePageFooter && !isPageReport)
                list.Add(new InfoPanel() { Type = InfoPanelType.CurrentDate, Width = GetWidthLength(InfoPanelType.CurrentDate) });

            if (ddm.ShowReportName)
                list.Add(new InfoPanel { Type = InfoPanelType.ReportName, Width = GetWidthLength(InfoPanelType.ReportName) });

            CalculateControlsWidths(list, pageWidth);

            return list;
        }

        internal IEnumerable<InfoPanel> GetFooterControlsMap(PageReportModel.Length pageWidth, bool isPageReport = false)
        {
            if (!ddm.IncludePageFooter && !isPageReport)
                return new List<InfoPanel>();

            var list = new List<InfoPanel>();

            if (ddm.ShowPageNumbers && (ddm.IncludePageFooter | isPageReport))
                list.Add(new InfoPanel() { Type = InfoPanelType.PageNumbers, Width = GetWidthLength(InfoPanelType.PageNumbers) });

            if (ddm.ShowCurrentDate && (ddm.IncludePageFooter | isPageReport))
                list.Add(new InfoPanel() { Type = InfoPanelType.CurrentDate, Width = GetWidthLength(InfoPanelType.CurrentDate) });

            // The report name falls back to the footer only when there is no header.
            if (ddm.ShowReportName && !ddm.IncludePageHeader && !isPageReport)
                list.Add(new InfoPanel { Type = InfoPanelType.ReportName, Width = GetWidthLength(InfoPanelType.ReportName) });

            CalculateControlsWidths(list, pageWidth);

            return list;
        }

        private PageReportModel.Length GetWidthLength(InfoPanelType type)
        {
            switch (type)
            {
                case InfoPanelType.ReportName:
                    return GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.UnitConverter.ConvertToGlobalUnits(
                        CommonTools.Constants.BigInfoPanelWidth);
                case InfoPanelType.PageNumbers:
                case InfoPanelType.CurrentDate:
                    return CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.SmallInfoPanelWidth);
            }

            // Types other than the three known ones get Length.Empty.
            return PageReportModel.Length.Empty;
        }

        private void CalculateControlsWidths(IEnumerable<InfoPanel> controls, PageReportModel.Length pageWidth)
        {
            if (controls == null || !controls.Any())
                return;

            var pageWidthInInches = pageWidth.ToInches();
            var controlsWidthInInches = GetControlsWidthSum(controls);

            // The scale is page width over the summed widths, capped at 1 so panels shrink but
            // never grow; e.g. a 6 in page with panels of 3, 2 and 2 in gives 6/7, yielding about
            // 2.57, 1.71 and 1.71 in.
            var scaleFactor = GetScaleFactor(pageWidthInInches, controlsWidthInInches);

            if (scaleFactor > 1)
                scaleFactor = 1;

            // Widths are written back into the same InfoPanel objects, so callers see the scaled
            // values through the returned list.
            for (int i = 0; i < controls.Count(); i++)
            {
                var increasedWidth = (controls.ElementAt(i).Width.ToInches() * scaleFactor);

                controls.ElementAt(i).Width = CommonTools.UnitConverter.ConvertToGlobalUnits(new PageReportModel.Length(increasedWidth, PageReportModel.Length.Unit.Inches));
            }
        }

        private float GetScaleFactor(float pageWidthInInches, float controlsWidthInInches)
        {
            // A zero or NaN sum returns 0 instead of dividing, which scales every width to zero.
            if (!(controlsWidthInInches > 0))
                return 0;

            var scaleFactor = pageWidthInInches / controlsWidthInInches;
            return scaleFactor;
        }

        private float GetControlsWidthSum(IEnumerable<InfoPanel> controls)
        {
            if (controls == null || !controls.Any())
                return 0;

            float widthSum = 0;

            for (int i = 0; i < controls.Count(); i++)
                widthSum += controls.ElementAt(i).Width.ToInches();

            return widthSum;
        }
    }
}
