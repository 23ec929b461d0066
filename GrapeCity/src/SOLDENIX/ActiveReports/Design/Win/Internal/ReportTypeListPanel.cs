using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// ReportTypeListPanel represent general report type selection panel
  /// </summary>
  /// <seealso cref="BindingPanelBase" />
  internal class ReportTypeListPanel : BindingPanelBase
  {
    private readonly ReportTypeSelectorViewModel _viewModel;
    private TableLayoutPanel _tableLayoutPanel;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportTypeListPanel" /> class.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="platformUi">The platform specific UI.</param>
    public ReportTypeListPanel(ReportTypeSelectorViewModel viewModel, ControlFactory platformUi) : base(platformUi)
    {
      _viewModel = viewModel;
      InitializeComponent();

      BindToModel();
    }

    /// <summary>
    /// Binds controls to declared properties in view model
    /// </summary>
    public void BindToModel()
    {
      // Only clears bindings; the buttons bind themselves to their own view models.
      ClearBindings();
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new SizeF(96f, 96f);

      _tableLayoutPanel = new TableLayoutPanel();
      _tableLayoutPanel.ColumnCount = 1;
      _tableLayoutPanel.Dock = DockStyle.Fill;
      _tableLayoutPanel.AutoSize = true;
      _tableLayoutPanel.Margin = new Padding(2);

      int tabIndex = 0;
      foreach (var model in _viewModel.ButtonsVM)
      {
        var button = new ReportTypeButton(model, Ui);
        button.Height = 58;
        button.Dock = DockStyle.Top;
        button.TabIndex = tabIndex++;
        _tableLayoutPanel.Controls.Add(button);
      }

      Controls.Add(_tableLayoutPanel);
      var title = ControlFactory.Header(DataBindingWizardResources.ReportTypeTitle);
      Controls.Add(title);

      ResumeLayout(true);
    }
  }
}
