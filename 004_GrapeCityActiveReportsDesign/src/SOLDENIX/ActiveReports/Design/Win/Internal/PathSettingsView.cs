/*
 * Provides a Windows Forms panel where the user sets an Excel file path by typing it, browsing for
 * a file, or choosing a path parameter, with each route writing to the ExcelPathViewModel. The
 * constructor stores the view model before building controls and binding, because BindToModel
 * reads it.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using DBWizardRes = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class PathSettingsView : BindingPanelBase
    {
        public PathSettingsView(ExcelPathViewModel viewModel, BindingContext screen)
            : base(screen)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        public void BindToModel()
        {
            // Bindings are cleared before the path binding is added again, so calling this more
            // than once does not stack bindings.
            ClearBindings();
            AddBindings(
                _viewModel.TwoWayBind(m => m.Path, _pathTextBox, (m, v) => m.Path = v, new TextBoxAdapter(_pathTextBox, true))
                );
        }

        private void PathParamLinkLabel_Click(object sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            using (var fd = new OpenFileDialog())
            {
                fd.Title = DBWizardRes.ExcelOpenFileDialogTitle;
                fd.Filter = DBWizardRes.ExcelOpenFileDialogFilter;
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    // Path changes only when the dialog returns OK; cancelling leaves the current
                    // value as it was.
                    _viewModel.Path = fd.FileName;
                }
            }
        }
    }
}
