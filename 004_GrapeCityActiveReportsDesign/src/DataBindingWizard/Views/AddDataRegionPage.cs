/*
 * Builds the data region page: a title above a vertical stack of one AddDataRegionButton per
 * button view model, with a fill panel at the end that absorbs spare height. Tab order follows
 * list order, and the initially selected button is named DefaultFocus.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class AddDataRegionPage : DataWizardPanel
	{
		private readonly AddDataRegionViewModel _viewModel;

		public AddDataRegionPage(AddDataRegionViewModel viewModel, DataWizardUiFactory ui)
			: base(ui)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		public AddDataRegionPage(AddDataRegionViewModel viewModel, IServiceProvider serviceProvider)
			: this(viewModel, new DataWizardUiFactory(serviceProvider))
		{ }

		public void BindToModel()
		{
			ClearBindings();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			int tabIndex = 0;
			var controls = _viewModel.ButtonsVM.Select(buttonViewModel => new AddDataRegionButton(buttonViewModel, Ui, buttonViewModel.Enabled) { Dock = DockStyle.Top, AutoSize = true, TabIndex = tabIndex++, Name = buttonViewModel.Selected ? "DefaultFocus" : this.Name }).OfType<Control>()
				.Union(new[] { new Panel() { Dock = DockStyle.Fill, AutoSize = false } }).ToArray();
			var grid = DataWizardUiFactory.VStack(controls);
			this.Controls.Add(grid);
			var header = DataWizardUiFactory.Header(DataBindingWizardResources.SelectDataRegionTitle);
			this.Controls.Add(header);
			this.ResumeLayout(true);
		}
	}
}
