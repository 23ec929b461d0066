/*
 * Shows whether the report's page header and page footer print on the first and last page, in two
 * side-by-side columns under their labels. The constructor builds the controls, enables each
 * column only when its header or footer exists and is not protected, and then sets _isInitialized,
 * which DoLayout waits for. Layout results are cached: OnLayout clears the cache and recomputes,
 * while GetDesiredSize reuses the cached size. For dashboard reports no controls are built and the
 * size stays empty.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class PageHeaderFooterRepeatEditor : ReportPageBase, ILayoutElement
    {
        public PageHeaderFooterRepeatEditor(ReportDesigner rd) : base(rd, true)
        {
            _cachedLayoutSize = Size.Empty;
            InitializeComponent();
            // Dashboard reports get no controls, so there is nothing to set up or lay out.
            if (_labelPageHeader == null)
                return;
            SetInitialValues();
            // Set last, so layout passes raised while controls are being added return an empty
            // size instead of reading unfinished fields.
            _isInitialized = true;
        }

        /// <summary>
        /// When Header or Footer is null, a new PageHeaderFooter gives the editors a target, and
        /// SetInitialValues then disables that column. Only the header editors get Indentions = 1.
        /// </summary>
        private void InitializeComponent()
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                if (DesignerHelper.IsDashboardReport(ReportDesigner))
                {
                    return;
                }
                // Page Header Repeating
                var headerFooter = (PageHeaderFooter)Properties["Header"] ?? new PageHeaderFooter();
                _labelPageHeader = new LabelEx(ServiceProvider) { Text = ReportSmartPanel.PageHeader, TextAlign = ContentAlignment.BottomLeft };
                Controls.Add(_labelPageHeader);

                _typedValuePhPrintOnFirstPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnFirstPage, headerFooter, "PrintOnFirstPage");
                _typedValuePhPrintOnFirstPage.Indentions = 1;
                Controls.Add(_typedValuePhPrintOnFirstPage);


                _typedValuePhPrintOnLastPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnLastPage, headerFooter, "PrintOnLastPage");
                _typedValuePhPrintOnLastPage.Indentions = 1;
                Controls.Add(_typedValuePhPrintOnLastPage);

                // Page Footer Repeating
                headerFooter = (PageHeaderFooter)Properties["Footer"] ?? new PageHeaderFooter();
                _labelPageFooter = new LabelEx(ServiceProvider) { Text = ReportSmartPanel.PageFooter, TextAlign = ContentAlignment.BottomLeft };
                Controls.Add(_labelPageFooter);

                _typedValuePfPrintOnFirstPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnFirstPage, headerFooter, "PrintOnFirstPage");
                Controls.Add(_typedValuePfPrintOnFirstPage);

                _typedValuePfPrintOnLastPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnLastPage, headerFooter, "PrintOnLastPage");
                Controls.Add(_typedValuePfPrintOnLastPage);

                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }

        private void SetInitialValues()
        {
            // A column is enabled only when its Header exists and MasterContentService does not
            // protect the page header; the footer below follows the same rule.
            bool enabled = (PageHeaderFooter)Properties["Header"] != null &&
                           !DesignerHelper.IsItemProtected(MasterContentService, ReportDesigner.CurrentReportSection.Page.PageHeader);

            _labelPageHeader.Enabled = enabled;
            _typedValuePhPrintOnFirstPage.Enabled = enabled;
            _typedValuePhPrintOnLastPage.Enabled = enabled;

            enabled = (PageHeaderFooter)Properties["Footer"] != null &&
                      !DesignerHelper.IsItemProtected(MasterContentService, ReportDesigner.CurrentReportSection.Page.PageFooter);

            _labelPageFooter.Enabled = enabled;
            _typedValuePfPrintOnFirstPage.Enabled = enabled;
            _typedValuePfPrintOnLastPage.Enabled = enabled;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Clearing the cache forces DoLayout to recompute for the new size.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // Page Header Repeating
                        int left = LayoutUtils.GetIndention(ControlRendering, _labelPageHeader);
                        int top = 0;

                        int gutter = LayoutUtils.GetGutter(ControlRendering, _labelPageHeader, _labelPageFooter);
                        // The two columns split the width after the indent equally, each minus
                        // half the gutter. For example, with ClientSize.Width 400, left 10 and
                        // gutter 8, width is 390/2 - 4 = 191, so the header spans 10 to 201 and
                        // the footer spans 209 to 400.
                        int width = (ClientSize.Width - left) / 2 - gutter / 2;

                        // Only location and width are given, so each control keeps its own height.
                        _labelPageHeader.SetBounds(left, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);
                        _labelPageFooter.SetBounds(_labelPageHeader.Right + gutter, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        int gap = LayoutUtils.GetGap(ControlRendering, _labelPageHeader, _typedValuePhPrintOnFirstPage);
                        // The next row starts below the taller of the two controls, plus a gap.
                        top = Math.Max(_labelPageHeader.Bottom, _labelPageFooter.Bottom) + gap;

                        left = LayoutUtils.GetIndention(ControlRendering, _typedValuePhPrintOnFirstPage);

                        gutter = LayoutUtils.GetGutter(ControlRendering, _typedValuePhPrintOnFirstPage, _typedValuePfPrintOnFirstPage);
                        width = (ClientSize.Width - left) / 2 - gutter / 2;

                        _typedValuePhPrintOnFirstPage.SetBounds(left, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        _typedValuePfPrintOnFirstPage.SetBounds(_typedValuePhPrintOnFirstPage.Right + gutter, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        gap = LayoutUtils.GetGap(ControlRendering, _typedValuePhPrintOnFirstPage, _typedValuePfPrintOnFirstPage);
                        top = Math.Max(_typedValuePhPrintOnFirstPage.Bottom, _typedValuePfPrintOnFirstPage.Bottom) + gap;

                        left = LayoutUtils.GetIndention(ControlRendering, _typedValuePhPrintOnLastPage);

                        gutter = LayoutUtils.GetGutter(ControlRendering, _typedValuePhPrintOnLastPage, _typedValuePfPrintOnLastPage);
                        width = (ClientSize.Width - left) / 2 - gutter / 2;

                        _typedValuePhPrintOnLastPage.SetBounds(left, top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        _typedValuePfPrintOnLastPage.SetBounds(_typedValuePhPrintOnLastPage.Right + gutter , top, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                        int bottomMargin = Math.Max(_typedValuePhPrintOnLastPage.Bottom, _typedValuePfPrintOnLastPage.Bottom);

                        // The height is the bottom of the lower last-row control; the width is the
                        // current Width.
                        _cachedLayoutSize = new Size(Width, bottomMargin);
                    }
                }
            }
            return _cachedLayoutSize;
        }

        Size ILayoutElement.GetDesiredSize(Size constraints)
        {
            // The constraints are ignored: this returns the cached size, or Size.Empty before
            // initialization.
            return DoLayout();
        }
    }
}
