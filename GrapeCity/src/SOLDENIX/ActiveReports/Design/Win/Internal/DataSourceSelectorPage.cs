/*
 * Shows the data-source selection step: a header above a DataSourceTypePanel that fills the
 * remaining space, both built from the view model passed to the constructor.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class DataSourceSelectorPage : BindingPanelBase
  {
    readonly DataSourceSelectionViewModel _viewModel;
    public DataSourceSelectorPage(DataSourceSelectionViewModel viewModel, ControlFactory ui) : base(ui)
    {
      // Assigned before InitializeComponent, because the type panel built there reads this view
      // model.
      _viewModel = viewModel;
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      Padding = Padding.Empty;
      Margin = new Padding(0, 3, 0, 3);
      base.AutoScaleMode = AutoScaleMode.Dpi;
      base.AutoScaleDimensions = new SizeF(96f, 96f);
      var header = ControlFactory.Header(DataBindingWizardResources.SelectDataSourceTitle);
      var listBox = new DataSourceTypePanel(_viewModel, Ui)
      {
        Dock = DockStyle.Fill,
        Margin = new Padding(0, 3, 0, 3),
      };
      var layout = ControlFactory.VStack(header, listBox);
      Controls.Add(layout);
      ResumeLayout(true);
    }
  }
}
