/*
 * Lays out the chart groupings page as a title row followed by the categories and series
 * selectors, each present only when the view model marks it available and placed in the next free
 * row. The first selector shown carries the focus name, so series gets it only when categories are
 * absent.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Chart;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class ChartDataGroupingsPage : DataWizardPanel
	{
		public ChartDataGroupingsPage(ChartDataGroupingsViewModel viewModel, DataWizardUiFactory ui)
			: base(ui)
		{
			InitializeComponent(viewModel);
		}

		private void InitializeComponent(ChartDataGroupingsViewModel viewModel)
		{
			this.SuspendLayout();
			this.Dock = DockStyle.Fill;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);
			var grid = new TableLayoutPanel()
			{
				RowCount = 3,
				ColumnCount = 1,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				Padding = Padding.Empty
			};
			grid.RowStyles.Add(DataWizardUiFactory.RowAuto());
			grid.RowStyles.Add(DataWizardUiFactory.RowAuto());
			grid.RowStyles.Add(DataWizardUiFactory.RowAuto());

			var title = DataWizardUiFactory.Header(DataBindingWizardResources.ChartDataGroupingsTitle);
			title.Margin = Padding.Empty;
			grid.Controls.Add(title, 0, 0);
			int i = 1;
			if (viewModel.IsCategoriesAvailable)
			{
				var categoriesSelector = new ChartDataGroupingsCategories(viewModel.CategoriesViewModel, Ui);
				categoriesSelector.AutoSize = true;
				categoriesSelector.SetFocusName();
				grid.Controls.Add(categoriesSelector, 0, i);
				i++;
			}
			if (viewModel.IsSeriesAvailable)
			{
				var seriesSelector = new ChartDataGroupingsSeries(viewModel.SeriesViewModel, Ui);
				seriesSelector.AutoSize = true;
				if (!viewModel.IsCategoriesAvailable) seriesSelector.SetFocusName();
				grid.Controls.Add(seriesSelector, 0, i);
				i++;
			}
			this.Controls.Add(grid);
			this.ResumeLayout(true);
		}
	}
}
