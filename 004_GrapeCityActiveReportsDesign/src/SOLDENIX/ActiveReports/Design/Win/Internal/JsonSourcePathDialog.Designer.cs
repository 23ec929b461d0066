using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class JsonSourcePathDialog : BindingPanelBase
    {
        public JsonSourcePathDialog(JsonSourceViewModel viewModel, BindingContext context) : base(context)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        public void BindToModel()
        {
            ClearBindings();
            var bindings = new[]
            {
                _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (m, value) => m.Path = value, new TextBoxAdapter(_pathTextBox, true))
            };
            AddBindings(bindings);
        }

        private void PathParamLinkLabel_Click(object sender, System.EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        private void SelectFileButton_Click(object sender, System.EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.JsonOpenFileDialogTitle;
                dialog.Filter = GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources.JsonOpenFileDialogFilter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _viewModel.Path = dialog.FileName;
                }
            }
        }
    }
}
