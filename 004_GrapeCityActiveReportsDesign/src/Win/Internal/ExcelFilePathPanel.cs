/*
 * Edits the Path of an ExcelFileViewModel. Text typed in _pathTextBox reaches Path through a
 * two-way binding, a file chosen in an open-file dialog is written to Path directly, and a
 * link-label click leaves path parameter selection to the view model. The constructor builds the
 * controls before binding, because the binding needs _pathTextBox.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal partial class ExcelFilePathPanel : BindingPanel
{
    public ExcelFilePathPanel(ExcelFileViewModel viewModel, ControlFactory designer)
        : base(designer)
    {
        _viewModel = viewModel;
        InitializeComponent();
        BindToModel();
    }

    public void BindToModel()
    {
        // Existing bindings are cleared first, so BindToModel can run again after construction
        // without adding a second binding.
        ClearBindings();
        AddBindings(_viewModel.TwoWayBind((ExcelFileViewModel m) => m.Path, _pathTextBox, delegate(ExcelFileViewModel m, string value)
        {
            m.Path = value;
        }, new TextBoxAdapter(_pathTextBox, true)));
    }

    private void PathParamLinkLabel_Click(object sender, EventArgs e)
    {
        _viewModel.SelectPathParameter();
    }

    private void SelectFileButton_Click(object sender, EventArgs e)
    {
        using OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Title = DataBindingWizardResources.ExcelOpenFileDialogTitle;
        openFileDialog.Filter = DataBindingWizardResources.ExcelOpenFileDialogFilter;
        // Cancelling leaves Path unchanged.
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            _viewModel.Path = openFileDialog.FileName;
        }
    }
}
