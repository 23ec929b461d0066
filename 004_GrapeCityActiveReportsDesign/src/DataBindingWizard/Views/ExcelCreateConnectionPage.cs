/*
 * Builds the connection page for an Excel source. It has a file-path text box that is two-way
 * bound to the view model's Path, a button that picks a file through a dialog, and a link that
 * hands path-parameter selection to the view model.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class ExcelCreateConnectionPage : DataWizardPanel
    {
        private TextBox _pathTextBox;
        private readonly ExcelConnectionViewModel _viewModel;

        public ExcelCreateConnectionPage(ExcelConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            // Must run after InitializeComponent, because the binding needs _pathTextBox to exist.
            BindToModel();
        }

        public void BindToModel()
        {
            // Calls ClearBindings before adding the Path binding.
            ClearBindings();

            AddBindings(
                _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (t, v) => t.Path = v,
                    new TextBoxAdapter(_pathTextBox, true))
            );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _pathTextBox = DataWizardUiFactory.FocusedTextBox();

            var pathParamLinkLabel = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            pathParamLinkLabel.Click += PathParamLinkLabel_Click;
            
            var selectFileButton = DataWizardUiFactory.Button(DataBindingWizardResources.OpenFile);
            selectFileButton.Click += SelectFileButton_Click;

            var conPage = DataWizardUiFactory.TableLayoutEditors(
                new ColumnStyle[]
                {
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnPercent(100),
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnAuto()
                },
                new[] 
                {
                    new Control[]
                    {
                        DataWizardUiFactory.Label(DataBindingWizardResources.FilePathLabel),
                        _pathTextBox,
                        selectFileButton,
                        pathParamLinkLabel
                    }
                });

            Controls.Add(DataWizardUiFactory.VStack(
                DataWizardUiFactory.Header(DataBindingWizardResources.ExcelConnectionTitle),
                DataWizardUiFactory.Group(DataBindingWizardResources.GeneralGroupTitle, conPage)));

            this.ResumeLayout(true);
        }

        private void PathParamLinkLabel_Click(object sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = DataBindingWizardResources.ExcelOpenFileDialogTitle;
                dlg.Filter = DataBindingWizardResources.ExcelOpenFileDialogFilter;

                // Path changes only when the dialog returns OK, so cancelling keeps the current
                // path. The file name is written to the view model, not to the text box.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    _viewModel.Path = dlg.FileName;
            }
        }
    }
}
