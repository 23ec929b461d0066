/*
 * Shows two side-by-side columns, one for the page header and one for the page footer, each with a
 * caption and two editors bound to that section's PrintOnFirstPage and PrintOnLastPage values. The
 * constructor builds the controls, then sets which are enabled, then sets _isInitialized, which
 * lets layout run. On every layout pass the cached size is cleared and DoLayout places three rows
 * of paired controls. GetDesiredSize returns that cached size. For dashboard reports no controls
 * are built.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class PageHeaderFooterRepeatEditor : ReportPageBase, ILayoutElement
	{
		private LabelEx _labelPageHeader;
		private LabelEx _labelPageFooter;
		private TypedValueEditor _typedValuePhPrintOnFirstPage;
		private TypedValueEditor _typedValuePhPrintOnLastPage;
		private TypedValueEditor _typedValuePfPrintOnFirstPage;
		private TypedValueEditor _typedValuePfPrintOnLastPage;
		/// <summary>
		/// Set only at the end of the constructor, so DoLayout does nothing during construction,
		/// before the controls and their enabled states exist.
		/// </summary>
		private readonly bool _isInitialized;
		/// <summary>
		/// Size.Empty means the layout is stale, and DoLayout recomputes only in that case.
		/// </summary>
		private Size _cachedLayoutSize = Size.Empty;

		public PageHeaderFooterRepeatEditor(ReportDesigner reportDesigner) : base(reportDesigner, true)
		{
			InitializeComponent();
			SetInitialValues();
			_isInitialized = true;
		}

		private void InitializeComponent()
		{
			using (SuspendLayoutTransaction.Create(this))
			{
				if (ReportHelper.IsDashboardReport(ReportDesigner))
					return;

				var ph = (PageHeaderFooter)Properties["Header"] ?? new PageHeaderFooter();
				_labelPageHeader = new LabelEx(ServiceProvider, null)
				{
					Text = Resources.SmartPanels.Report.PageHeader,
					TextAlign = ContentAlignment.BottomLeft
				};
				Controls.Add(_labelPageHeader);

				_typedValuePhPrintOnFirstPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					Resources.SmartPanels.Report.PrintOnFirstPage, ph, "PrintOnFirstPage")
				{
					Indentions = 1
				};
				Controls.Add(_typedValuePhPrintOnFirstPage);

				_typedValuePhPrintOnLastPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					Resources.SmartPanels.Report.PrintOnLastPage, ph, "PrintOnLastPage")
				{
					Indentions = 1
				};
				Controls.Add(_typedValuePhPrintOnLastPage);

				var pf = (PageHeaderFooter)Properties["Footer"] ?? new PageHeaderFooter();
				_labelPageFooter = new LabelEx(ServiceProvider, null)
				{
					Text = Resources.SmartPanels.Report.PageFooter,
					TextAlign = ContentAlignment.BottomLeft
				};
				Controls.Add(_labelPageFooter);

				_typedValuePfPrintOnFirstPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					Resources.SmartPanels.Report.PrintOnFirstPage, pf, "PrintOnFirstPage");
				Controls.Add(_typedValuePfPrintOnFirstPage);

				_typedValuePfPrintOnLastPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					Resources.SmartPanels.Report.PrintOnLastPage, pf, "PrintOnLastPage");
				Controls.Add(_typedValuePfPrintOnLastPage);

				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		private void SetInitialValues()
		{
			if (ReportHelper.IsDashboardReport(ReportDesigner))
				return;

			// A column is enabled only when the report has that section and ReportHelper does not
			// report the section as protected by the master content service.
			var isEnabled = (PageHeaderFooter)Properties["Header"] != null && !ReportHelper.IsItemProtected(MasterContentService, ReportDesigner.CurrentReportSection.Page.PageHeader);

			_labelPageHeader.Enabled = isEnabled;
			_typedValuePhPrintOnFirstPage.Enabled = isEnabled;
			_typedValuePhPrintOnLastPage.Enabled = isEnabled;

			isEnabled = (PageHeaderFooter)Properties["Footer"] != null && !ReportHelper.IsItemProtected(MasterContentService, ReportDesigner.CurrentReportSection.Page.PageFooter);

			_labelPageFooter.Enabled = isEnabled;
			_typedValuePfPrintOnFirstPage.Enabled = isEnabled;
			_typedValuePfPrintOnLastPage.Enabled = isEnabled;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clears the cache so that DoLayout recomputes positions for the current ClientSize
			// instead of returning an old size.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized && _cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					var m = LayoutUtils.GetIndention(ControlRendering, _labelPageHeader);
					var y = 0;
					var g = LayoutUtils.GetGutter(ControlRendering, _labelPageHeader, _labelPageFooter);
					// Splits the width into two equal columns around the gutter using integer
					// division. For example, with width 300, m 10 and g 8, w is 290/2 - 4 = 141,
					// so the header sits at 10–151 and the footer at 159–300.
					var w = (ClientSize.Width - m) / 2 - g / 2;
					// Height is passed as 0 but not included in BoundsSpecified, so each control
					// keeps its own height.
					_labelPageHeader.SetBounds(m, y, w, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_labelPageFooter.SetBounds(_labelPageHeader.Right + g, y, w, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					var p = LayoutUtils.GetGap(ControlRendering, _labelPageHeader, _typedValuePhPrintOnFirstPage);
					// The next row starts below the taller of the two controls plus the gap, so
					// the rows never overlap.
					y = Math.Max(_labelPageHeader.Bottom, _labelPageFooter.Bottom) + p;

					m = LayoutUtils.GetIndention(ControlRendering, _typedValuePhPrintOnFirstPage);
					g = LayoutUtils.GetGutter(ControlRendering, _typedValuePhPrintOnFirstPage, _typedValuePfPrintOnFirstPage);
					w = (ClientSize.Width - m) / 2 - g / 2;
					_typedValuePhPrintOnFirstPage.SetBounds(m, y, w, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_typedValuePfPrintOnFirstPage.SetBounds(_typedValuePhPrintOnFirstPage.Right + g, y, w, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					var x = LayoutUtils.GetGap(ControlRendering, _typedValuePhPrintOnFirstPage, _typedValuePfPrintOnFirstPage);
					y = Math.Max(_typedValuePhPrintOnFirstPage.Bottom, _typedValuePfPrintOnFirstPage.Bottom) + x;

					m = LayoutUtils.GetIndention(ControlRendering, _typedValuePhPrintOnLastPage);
					g = LayoutUtils.GetGutter(ControlRendering, _typedValuePhPrintOnLastPage, _typedValuePfPrintOnLastPage);
					w = (ClientSize.Width - m) / 2 - g / 2;
					_typedValuePhPrintOnLastPage.SetBounds(m, y, w, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_typedValuePfPrintOnLastPage.SetBounds(_typedValuePhPrintOnLastPage.Right + g, y, w, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					// The bottom of the last row is the content height, with no gap added after
					// it.
					var h = Math.Max(_typedValuePhPrintOnLastPage.Bottom, _typedValuePfPrintOnLastPage.Bottom);

					// Keeps the current control width and reports only the height as
					// content-driven.
					_cachedLayoutSize = new Size(Width, h);
				}
			}

			return _cachedLayoutSize;
		}

		Size ILayoutElement.GetDesiredSize(Size availableSize)
		{
			// Ignores availableSize and returns the cached result, laying out again only when the
			// cache is empty.
			return DoLayout();
		}
	}
}
