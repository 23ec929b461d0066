/*
 * Builds the General tab of the banded list smart panel as one vertical stack of editors. The
 * stack holds name, tooltip and data set name, new section, consume white space, page breaks and
 * header/footer options. The consume-white-space editor is left out when the PageReport from the
 * service provider passes IsFplReport or IsDashboardReport. The page-break editor is left out when
 * ReportItem passes either check. Edits in the consume-white-space editor and in the nested
 * HeaderFooterEditor call UpdateCustomReportItemAndNotify on the banded list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal sealed class BandedListGeneralPage : BandedListPageBase
	{
		private Control _layout;

		public BandedListGeneralPage(BandedListDesigner designer) : base(designer, false, "General_Panel")
		{
			InitializeComponent();
		}

		/// <summary>
		/// Collects the editors in display order and wraps them in a single Stack control. The
		/// SizeChanged handler re-runs layout so the stack follows the panel size, and AutoScroll
		/// lets a short panel scroll down to the lower editors.
		/// </summary>
		private void InitializeComponent()
		{
			List<Control> controls = new List<Control>();
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				var newSection = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, ReportItem);
				controls.Add(newSection);
				var newPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					CommonSmartPanel.NewSectionGeneralTab, ReportItem,
					nameof(BandedListComponent.NewSection));
				controls.Add(newPage);
				var report = ServiceProvider.GetService(typeof(PageReport)) as PageReport;
				if (!ReportDesignHelpers.IsFplReport(report) && !ReportDesignHelpers.IsDashboardReport(report))
				{
					var consumeWhiteSpacePageHeaderFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
						BandedListSmartPanel.ConsumeWhiteSpace, BandedListComponent,
						nameof(BandedListComponent.ConsumeWhiteSpace));
					consumeWhiteSpacePageHeaderFooter.ValueChanged += (a, b) =>
					{
						BandedListComponent?.UpdateCustomReportItemAndNotify();
					};
					controls.Add(consumeWhiteSpacePageHeaderFooter);
				}
				if (!ReportDesignHelpers.IsFplReport(ReportItem) && !ReportDesignHelpers.IsDashboardReport(ReportItem))
				{
					var pageBreaks = new PageBreaksEditor(ServiceProvider, BandedListComponent,
						BandedListSmartPanel.InsertPageBreakBeforeBandedList,
						BandedListSmartPanel.InsertPageBreakAfterBandedList,
						BandedListSmartPanel.FitBandedListOnSinglePage, true);
					controls.Add(pageBreaks);
				}

				var headerFooter = new HeaderFooterEditor(ServiceProvider, BandedListComponent);
				controls.Add(headerFooter);
				_layout = Stack(controls.ToArray());
				Controls.Add(_layout);
				SizeChanged += (a, b) => { PerformLayout(); };
				AutoScroll = true;
			}
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.BandedListSPGeneralContext; }
		}

		internal class HeaderFooterEditor : DesignerActionContainer
		{
			private LabelEx _editorLabel;
			private TypedValueEditor _typedValueRepeatHeader;
			private TypedValueEditor _typedValueRepeatFooter;
			private TypedValueEditor _typedValuePreventOrphanedHeader;
			private TypedValueEditor _typedValuePreventOrphanedFooter;
			private TypedValueEditor _typedValuePrintAtBottomFooter;
			private readonly BandedListComponent _bandedList;

			public HeaderFooterEditor(IServiceProvider serviceProvider, BandedListComponent bandedList)
				: base(serviceProvider)
			{
				// A null banded list is rejected here, so the rest of the class reads _bandedList
				// without further checks.
				_bandedList = bandedList ?? throw new ArgumentNullException("bandedList");
				InitializeComponent();
			}

			/// <summary>
			/// InitializeHeaderFooterOptions must run first, because the five editor fields it
			/// creates are subscribed and stacked here. The heading label sits above an inner stack
			/// of those five editors.
			/// </summary>
			private void InitializeComponent()
			{
				_editorLabel = new LabelEx(ServiceProvider, null);

				InitializeHeaderFooterOptions();

				using (new SuspendLayoutTransaction(this))
				{
					Controls.Clear();
					_editorLabel.TabStop = false;
					_editorLabel.Text = TableSmartPanel.HeaderFooter;
					_typedValueRepeatHeader.ValueChanged += OnValueChanged;
					_typedValueRepeatFooter.ValueChanged += OnValueChanged;
					_typedValuePreventOrphanedHeader.ValueChanged += OnValueChanged;
					_typedValuePreventOrphanedFooter.ValueChanged += OnValueChanged;
					_typedValuePrintAtBottomFooter.ValueChanged += OnValueChanged;

					Controls.Add(Stack(_editorLabel, Stack(1, true, _typedValueRepeatHeader, _typedValueRepeatFooter, _typedValuePreventOrphanedHeader, _typedValuePreventOrphanedFooter, _typedValuePrintAtBottomFooter)));
				}
			}

			/// <summary>
			/// Each editor is first bound to a new HeaderFooterBand or to the banded list itself.
			/// When the matching band exists, the editor is rebound to the real band and enabled;
			/// otherwise it stays disabled. For example, a list with a header but no footer gets
			/// both header editors enabled and all three footer editors disabled.
			/// </summary>
			private void InitializeHeaderFooterOptions()
			{
				_typedValueRepeatHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					BandedListSmartPanel.RepeatHeaderBand,
					new HeaderFooterBand(BandType.HeaderBand, _bandedList),
					nameof(HeaderFooterBand.RepeatOnNewPage));
				_typedValuePreventOrphanedHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					BandedListSmartPanel.PreventOrphanedHeader,
					_bandedList,
					nameof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListComponent.PreventOrphanedHeader));
				if (_bandedList.Header != null)
				{
					_typedValueRepeatHeader.Enabled = true; 
					_typedValueRepeatHeader.ComponentProperty =
						ComponentProperty.Create((object) _bandedList.Header, nameof(_bandedList.Header.RepeatOnNewPage));
					_typedValuePreventOrphanedHeader.Enabled = true; 
					_typedValuePreventOrphanedHeader.ComponentProperty =
						ComponentProperty.Create((object)_bandedList, nameof(_bandedList.PreventOrphanedHeader));
				}
				else
				{
					_typedValueRepeatHeader.Enabled = false;
					_typedValuePreventOrphanedHeader.Enabled = false;
				}

				_typedValueRepeatFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					BandedListSmartPanel.RepeatFooterBand,
					new HeaderFooterBand(BandType.FooterBand, _bandedList),
					nameof(HeaderFooterBand.RepeatOnNewPage));
				_typedValuePreventOrphanedFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					BandedListSmartPanel.PreventOrphanedFooter,
					_bandedList,
					nameof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListComponent.PreventOrphanedFooter));
				_typedValuePrintAtBottomFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
					BandedListSmartPanel.PrintAtBottomFooter,
					new HeaderFooterBand(BandType.FooterBand, _bandedList),
					nameof(HeaderFooterBand.PrintAtBottom));
				if (_bandedList.Footer != null)
				{
					_typedValueRepeatFooter.Enabled = true; 
					_typedValueRepeatFooter.ComponentProperty =
						ComponentProperty.Create((object)_bandedList.Footer, nameof(_bandedList.Footer.RepeatOnNewPage));
					_typedValuePreventOrphanedFooter.Enabled = true; 
					_typedValuePreventOrphanedFooter.ComponentProperty =
						ComponentProperty.Create((object)_bandedList, nameof(_bandedList.PreventOrphanedFooter));

					_typedValuePrintAtBottomFooter.Enabled = true; 
					_typedValuePrintAtBottomFooter.ComponentProperty =
						ComponentProperty.Create((object)_bandedList.Footer, nameof(_bandedList.Footer.PrintAtBottom));
				}
				else
				{
					_typedValueRepeatFooter.Enabled = false;
					_typedValuePreventOrphanedFooter.Enabled = false;
					_typedValuePrintAtBottomFooter.Enabled = false;
				}
			}

			/// <summary>
			/// Every option change in this editor ends here and refreshes the banded list.
			/// </summary>
			private void OnValueChanged(object sender, EventArgs e)
			{
				if (_bandedList != null)
				{
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}
		}
	}
}
