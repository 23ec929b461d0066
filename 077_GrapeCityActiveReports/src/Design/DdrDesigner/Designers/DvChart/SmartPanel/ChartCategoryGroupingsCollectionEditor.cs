using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;
using SmartPanelControl = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Chart <see cref="CategoryGrouping"/> collection editor.
	/// </summary>
	internal class ChartCategoryGroupingsCollectionEditor :
		SortableCollectionEditor<CategoryGrouping, CategoryGroupingDesigner>
	{
		/// <summary>
		/// The current chart wizard page.
		/// </summary>
		private readonly ChartCategoryGroupingListPage _parentPage;

		/// <summary>
		/// The selected chart designer.
		/// </summary>
		private readonly DvChartDesigner _chartDesigner;

		/// <summary>
		/// <see cref="CategoryGroupingDesigner"/> wizard pages display panel.
		/// </summary>
		private SmartPanelControl _childPanel;

		/// <summary>
		/// Chart Category Groupings Collection Editor constructor.
		/// </summary>
		/// <param name="provider">Service Provider</param>
		/// <param name="collection">Category groupings collection.</param>
		/// <param name="parentPage">Parent page.</param>
		/// <param name="designer">Chart Designer.</param>
		public ChartCategoryGroupingsCollectionEditor(IServiceProvider provider, DesignCollection<CategoryGrouping, CategoryGroupingDesigner> collection, ChartCategoryGroupingListPage parentPage, DvChartDesigner designer) : base(provider, collection)
		{
			// Kept so the child smart panel can report the selected grouping back to the list
			// page.
			_parentPage = parentPage;
			_chartDesigner = designer;
		}

		protected override IEnumerable<Control> CreateItemEditors()
		{
			// The child panel starts disabled and is only enabled once a grouping is selected in
			// OnUpdateItemEditors.
			_childPanel = new SmartPanelControl(ServiceProvider)
			{
				WizardGroup = DvChartSmartPanelBuilder.BuildCategoryGroupingChildSmartPanel(_parentPage, _chartDesigner),
				Style = SmartPanelStyle.DocumentView,
				Height = 650,
				Enabled = false,
			};

			return new[] { _childPanel };
		}

		/// <inheritdoc/>
		protected override void OnUpdateItemEditors(CategoryGroupingDesigner designer)
		{
			// The parent page is told of the new selection before the base update, so its sorting
			// and filter calls act on this grouping.
			_childPanel.Enabled = designer != null;
			_parentPage.SetSelectedGrouping(designer);
			base.OnUpdateItemEditors(designer);
		}

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			// Only the wizard group is disposed here; the panel itself is left to the control
			// tree. This assumes CreateItemEditors has already run.
			_childPanel.WizardGroup?.Dispose();
			base.Dispose(disposing);
		}


		/// <summary>
		/// Gets the child panel user context.
		/// </summary>
		public Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

		/// <summary>
		/// Validates current <see cref="CategoryGroupingDesigner"/>.
		/// </summary>
		/// <param name="e">Supplied event data.</param>
		public void Validate(CancelEventArgs e)
		{
			// Validation is skipped when no wizard group was built for the child panel.
			if (_childPanel.WizardGroup != null)
			{
				_childPanel.Validate(e);
			}
		}
	}
}
