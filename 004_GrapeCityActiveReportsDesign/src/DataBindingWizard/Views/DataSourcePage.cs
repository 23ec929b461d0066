/*
 * Wizard page that stacks a title header above a data source selector, and the selector shares the
 * page's view model and UI factory.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class DataSourcePage : DataWizardPanel
	{
		private readonly SelectDataSourceViewModel _viewModel;

		public DataSourcePage(SelectDataSourceViewModel model, DataWizardUiFactory ui)
			: base(ui)
		{
			_viewModel = model;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Padding = Padding.Empty;
			Margin = new Padding(0, 3, 0, 3);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);

			var header = DataWizardUiFactory.Header(DataBindingWizardResources.SelectDataSourceTitle);
			var chooser = new DataSourceSelector(_viewModel, Ui)
			{
				Dock = DockStyle.Fill,
				Margin = new Padding(0, 3, 0, 3)
			};
			var vstack = DataWizardUiFactory.VStack(header, chooser);
			Controls.Add(vstack);

			ResumeLayout(true);
		}
	}

}
