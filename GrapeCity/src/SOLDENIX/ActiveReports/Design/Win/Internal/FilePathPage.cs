/*
 * Shows a page for choosing a file path. It has a text box bound two-way to the view model's Path,
 * an Open File button that writes the chosen file into Path, and a link that asks the view model
 * to select a path parameter.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class FilePathPage : BindingPanelBase
  {
    private TextBox _pathTextBox;
    readonly DbConnectionViewModel _viewModel;

    public FilePathPage(DbConnectionViewModel viewModel, ControlFactory ui) : base(ui)
    {
      _viewModel = viewModel;
      InitializeComponent();
      // Must run after InitializeComponent, which creates the text box being bound.
      BindToModel();
    }

    public void BindToModel()
    {
      // Cleared first so repeated calls don't stack duplicate bindings.
      ClearBindings();
      AddBindings(
        _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (m, v) => m.Path = v, new TextBoxAdapter(_pathTextBox, true)));
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      base.AutoScaleMode = AutoScaleMode.Dpi;
      base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
      _pathTextBox = ControlFactory.FocusedTextBox(null, false);
      var pathParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
      pathParamLinkLabel.Click += PathParamLinkLabel_Click;

      var selectFileButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
      selectFileButton.Click += SelectFileButton_Click;

      var subLayout = ControlFactory.TableLayoutEditors(
        new ColumnStyle[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100), ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto() },
        new[] { new Control[] { ControlFactory.Label(DataBindingWizardResources.FilePathLabel), _pathTextBox, selectFileButton, pathParamLinkLabel } });

      Controls.Add(ControlFactory.VStack(
        ControlFactory.Header(DataBindingWizardResources.ExcelConnectionTitle),
        ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, subLayout)));
      ResumeLayout(true);
    }

    void PathParamLinkLabel_Click(object sender, EventArgs e)
    {
      // The link only forwards to the view model, and this page doesn't change Path here.
      _viewModel.SelectPathParameter();
    }

    void SelectFileButton_Click(object sender, EventArgs e)
    {
      // The dialog is disposed when the using block ends, whether or not a file was chosen.
      using (var dlg = new OpenFileDialog())
      {
        dlg.Title = DataBindingWizardResources.ExcelOpenFileDialogTitle;
        dlg.Filter = DataBindingWizardResources.ExcelOpenFileDialogFilter;
        // Cancelling the dialog leaves Path unchanged. The chosen file is written to the view
        // model, not to the text box.
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          _viewModel.Path = dlg.FileName;
        }
      }
    }
  }
}
