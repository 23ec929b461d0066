/*
 * Provides two panels for a report's page settings. PageHeaderFooterRepeatEditor builds a header
 * column and a footer column, each with a label and two editors bound to the PrintOnFirstPage and
 * PrintOnLastPage properties of a PageHeaderFooter. It lays them out in three two-column rows and
 * caches the resulting height for the layout engine. PageLayoutEditor builds a category with one
 * row: a label and two radio buttons. The radio buttons are bound through the report designer's
 * shadow properties to the pages layout order.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
#endregion

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class PageHeaderFooterRepeatEditor : ReportPageBase, ILayoutElement
	{
		#region Constructors
		/// <summary>
		/// Passing true to the base constructor distinguishes this page from PageLayoutEditor,
		/// which passes false.
		/// </summary>
		public PageHeaderFooterRepeatEditor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner reportDesigner)
			: base(reportDesigner, true)
		{
			InitializeComponent();
			// Dashboard reports get no controls, so there is nothing to set up or lay out.
			if (_labelPageHeader == null)
				return;
			// Enabled states are set only after InitializeComponent has created every control.
			SetInitialValues();
			// Set last, because DoLayout does nothing until this flag is true; layout passes
			// triggered while controls are added therefore return the empty cached size.
			_isInitialized = true;
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			using (var layoutTransaction = SuspendLayoutTransaction.Create(this))
			{
				if (ReportDesignHelpers.IsDashboardReport(ReportDesigner))
					return;

				PageHeaderFooter headerOptions = (PageHeaderFooter)Properties["Header"] ?? new PageHeaderFooter();
				//ph
				_labelPageHeader = new LabelEx(ServiceProvider, null);
				_labelPageHeader.Text = ReportSmartPanel.PageHeader;
				_labelPageHeader.TextAlign = ContentAlignment.BottomLeft;
				Controls.Add(_labelPageHeader);

				_typedValuePhPrintOnFirstPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnFirstPage, headerOptions, "PrintOnFirstPage");
				_typedValuePhPrintOnFirstPage.Indentions = 1;
				Controls.Add(_typedValuePhPrintOnFirstPage);

				_typedValuePhPrintOnLastPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnLastPage, headerOptions, "PrintOnLastPage");
				_typedValuePhPrintOnLastPage.Indentions = 1;
				Controls.Add(_typedValuePhPrintOnLastPage);


				PageHeaderFooter footerOptions = (PageHeaderFooter)Properties["Footer"] ?? new PageHeaderFooter();
				//pf
				_labelPageFooter = new LabelEx(ServiceProvider, null);
				_labelPageFooter.Text = ReportSmartPanel.PageFooter;
				_labelPageFooter.TextAlign = ContentAlignment.BottomLeft;
				Controls.Add(_labelPageFooter);

				_typedValuePfPrintOnFirstPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnFirstPage, footerOptions, "PrintOnFirstPage");
				Controls.Add(_typedValuePfPrintOnFirstPage);

				_typedValuePfPrintOnLastPage = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, ReportSmartPanel.PrintOnLastPage, footerOptions, "PrintOnLastPage");
				Controls.Add(_typedValuePfPrintOnLastPage);

				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}
		#endregion

		/// <summary>
		/// set the initial values for the controls
		/// </summary>
		private void SetInitialValues()
		{
				// header
			bool enabled = Properties["Header"] != null && !ReportDesignHelpers.IsItemProtected(MasterContentService, ReportDesigner.CurrentReportSection.Page.PageHeader);
			// A missing header still gets editors, bound to a fresh PageHeaderFooter, but the
			// label and both editors share one flag that is false when Properties has no Header or
			// the page header is protected.
			_labelPageHeader.Enabled = enabled;
			_typedValuePhPrintOnFirstPage.Enabled = enabled;
			_typedValuePhPrintOnLastPage.Enabled = enabled;

				// footer
				enabled = Properties["Footer"] != null && !ReportDesignHelpers.IsItemProtected(MasterContentService, ReportDesigner.CurrentReportSection.Page.PageFooter);
				// The same rule applies to the footer: it is disabled when Properties has no
				// Footer or the page footer is protected.
				_labelPageFooter.Enabled = enabled;
				_typedValuePfPrintOnFirstPage.Enabled = enabled;
				_typedValuePfPrintOnLastPage.Enabled = enabled;
		}

		#region Layouting methods
		/// <summary>
		/// Clearing the cache forces DoLayout to recompute the positions on every layout pass.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs a)
		{
			base.OnLayout(a);
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Each row splits the client width into two equal columns around a gutter; for example,
		/// width 300, indent 10 and gutter 8 give colwidth 290/2-4=141, the header at x=10 and the
		/// footer at x=159. Height is not in BoundsSpecified, so each control keeps its own height.
		/// </summary>
		private Size DoLayout()
		{
			if (!_isInitialized)
				return _cachedLayoutSize;

			if (_cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					int leftIndent = Design.Controls.LayoutUtils.GetIndention(ControlRendering, _labelPageHeader);
					int top = 0;
					int colgap = Design.Controls.LayoutUtils.GetGutter(ControlRendering, _labelPageHeader, _labelPageFooter);
					int colwidth = (ClientSize.Width - leftIndent) / 2 - colgap / 2;
					_labelPageHeader.SetBounds(leftIndent, top, colwidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_labelPageFooter.SetBounds(_labelPageHeader.Right + colgap, top, colwidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					int rowgap = Design.Controls.LayoutUtils.GetGap(ControlRendering, _labelPageHeader, _typedValuePhPrintOnFirstPage);
					// The next row starts below the taller of the two controls plus the gap.
					top = Math.Max(_labelPageHeader.Bottom, _labelPageFooter.Bottom) + rowgap;

					leftIndent = Design.Controls.LayoutUtils.GetIndention(ControlRendering, _typedValuePhPrintOnFirstPage);
					colgap = Design.Controls.LayoutUtils.GetGutter(ControlRendering, _typedValuePhPrintOnFirstPage, _typedValuePfPrintOnFirstPage);
					colwidth = (ClientSize.Width - leftIndent) / 2 - colgap / 2;
					_typedValuePhPrintOnFirstPage.SetBounds(leftIndent, top, colwidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
				        _typedValuePfPrintOnFirstPage.SetBounds(_typedValuePhPrintOnFirstPage.Right + colgap, top, colwidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					rowgap = Design.Controls.LayoutUtils.GetGap(ControlRendering, _typedValuePhPrintOnFirstPage, _typedValuePfPrintOnFirstPage);
					top = Math.Max(_typedValuePhPrintOnFirstPage.Bottom, _typedValuePfPrintOnFirstPage.Bottom) + rowgap;

					leftIndent = Design.Controls.LayoutUtils.GetIndention(ControlRendering, _typedValuePhPrintOnLastPage);
					colgap = Design.Controls.LayoutUtils.GetGutter(ControlRendering, _typedValuePhPrintOnLastPage, _typedValuePfPrintOnLastPage);
					colwidth = (ClientSize.Width - leftIndent) / 2 - colgap / 2;
					_typedValuePhPrintOnLastPage.SetBounds(leftIndent, top, colwidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_typedValuePfPrintOnLastPage.SetBounds(_typedValuePhPrintOnLastPage.Right + colgap, top, colwidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					// No gap is added after the last row, so top ends as the content height.
					top = Math.Max(_typedValuePhPrintOnLastPage.Bottom, _typedValuePfPrintOnLastPage.Bottom);

					// The current Width is reported rather than a width derived from the columns.
					_cachedLayoutSize = new Size(Width, top);
				}
			}

			return _cachedLayoutSize;
		}

		Size ILayoutElement.GetDesiredSize(Size proposedSize)
		{
			// proposedSize is ignored; the cached size is returned and recomputed only when it is
			// empty.
			return DoLayout();
		}
		#endregion

		#region Fields
  	private LabelEx _labelPageHeader;
		private LabelEx _labelPageFooter;
		private TypedValueEditor _typedValuePhPrintOnFirstPage;
		private TypedValueEditor _typedValuePhPrintOnLastPage;
		private TypedValueEditor _typedValuePfPrintOnFirstPage;
		private TypedValueEditor _typedValuePfPrintOnLastPage;
		private readonly bool _isInitialized;

		/// <summary>
		/// Size.Empty marks the cached size as stale.
		/// </summary>
		private Size _cachedLayoutSize = Size.Empty;
		#endregion
	}

	internal sealed class PageLayoutEditor : ReportPageBase
	{
		private bool _isInitialized;

		private Control _layout;
		
		private bool _showErrorMessage = true;

		#region Constructors
		public PageLayoutEditor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner reportDesigner) 
			: base(reportDesigner, false)
		{
			InitializeComponent();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;

			#region Layout

			// layout pages order related controls
			var pagesLayout = Label(ReportSmartPanel.PagesLayoutOrder, true);
			pagesLayout.TextAlign = ContentAlignment.MiddleLeft;
			var pagesLayoutZOrder = Radio(ReportSmartPanel.PagesLayoutOrderZ, true);
			var pagesLayoutNOrder = Radio(ReportSmartPanel.PagesLayoutOrderN, true);
			this.AttachToProperty("LayoutPagesOrder", new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.ZOrder, pagesLayoutZOrder), new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.NOrder, pagesLayoutNOrder));

			ReportDesignHelpers.GetReportDefinitionDesigner(this.ReportDesigner.Report);

			_layout = Category(ReportSmartPanel.PageLayout
				, Row(pagesLayout, pagesLayoutZOrder, pagesLayoutNOrder));
            

			#endregion
			using (SuspendLayoutTransaction.Create(this))
			{
				this.Controls.Add(_layout);
			}
			_isInitialized = true;
		}
		#endregion

		public override System.Drawing.Size GetPreferredSize(Size proposedSize)
		{
			// Delegates to the category built in InitializeComponent, so _layout is always set
			// once the constructor has run.
			return _layout.GetPreferredSize(proposedSize);
		}

		#region Property Related Handling
		private void AttachToProperty<T>(string shadowPropertyName, params KeyValuePair<T, RadioButton>[] radioButtons) 
		{
			// When the shadow property is missing, nothing is bound and no radio button is
			// checked.
			PropertyDescriptor shadowProperty = ReportDesigner.ShadowProperties[shadowPropertyName];
			if (shadowProperty == null)
				return;

			T propertyValue = (T)shadowProperty.GetValue(ReportDesigner.Component);
			// First throws if the current value matches none of the keys.
			KeyValuePair<T, RadioButton> initialButton = radioButtons.First(n => n.Key.Equals(propertyValue));
			if(initialButton.Value!=null)
				initialButton.Value.Checked = true;

			// Only the first button's event is handled; with two buttons, every change of
			// selection toggles that button's Checked and so raises the event.
			radioButtons[0].Value.CheckedChanged += delegate
			{
				var selectedItem = radioButtons.First(n => n.Value.Checked);
				if (selectedItem.Value == null || !selectedItem.Value.Checked)
					return;

				// Writes the enum key of the checked button back through the shadow property.
				SetShadowProperty(shadowPropertyName, selectedItem.Key);
			};
		}
		#endregion

		#region Internal Methods

		internal bool ShowErrorMessage
		{
			get { return _showErrorMessage; }
			set { _showErrorMessage = value; }
		}


		#endregion

	}
}
