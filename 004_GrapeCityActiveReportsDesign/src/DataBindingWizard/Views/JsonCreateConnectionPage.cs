/*
 * Wizard page where the user gives the path of a JSON file: typed in, picked with an open-file
 * dialog, or chosen as a report parameter through the view model. The text box is two-way bound to
 * the view model's Path, so both typing and the dialog end up in that property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class JsonCreateConnectionPage : DataWizardPanel
    {
        private TextBox _pathTextBox;
        private readonly JsonConnectionViewModel _viewModel;

        public JsonCreateConnectionPage(JsonConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Clears earlier bindings first, so calling this again does not stack duplicate bindings.
        /// </summary>
        public void BindToModel()
        {
            ClearBindings();
            AddBindings(
                _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (t, v) => t.Path = v, new TextBoxAdapter(_pathTextBox, true))
            );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            _pathTextBox = DataWizardUiFactory.FocusedTextBox(null, false);
            var fileSelector = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            fileSelector.Click += PathParamLinkLabel_Click;
            var openDialogButton = DataWizardUiFactory.Button(DataBindingWizardResources.OpenFile);
            openDialogButton.Click += SelectFileButton_Click;
            var group = DataWizardUiFactory.TableLayoutEditors(
                new[]
                {
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnPercent(100),
                    DataWizardUiFactory.ColumnAuto(),
                    DataWizardUiFactory.ColumnAuto()
                },
                new []
                {
                    new Control[]
                    {
                        DataWizardUiFactory.Label(DataBindingWizardResources.FilePathLabel),
                        _pathTextBox,
                        openDialogButton,
                        fileSelector
                    },
                });
            
            Controls.Add(DataWizardUiFactory.VStack(
                DataWizardUiFactory.Header(DataBindingWizardResources.JsonConnectionTitle),
                DataWizardUiFactory.Group(DataBindingWizardResources.GeneralGroupTitle, group)));

            ResumeLayout(true);
        }

        private void PathParamLinkLabel_Click(object? sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        private void SelectFileButton_Click(object? sender, EventArgs e)
        {
            using var openFileDlg = new OpenFileDialog
            {
                Title = DataBindingWizardResources.JsonOpenFileDialogTitle,
                Filter = DataBindingWizardResources.JsonOpenFileDialogFilter
            };
            // A cancelled dialog leaves Path unchanged. On OK the dialog writes to the view model,
            // not the text box, which is two-way bound to Path.
            if (openFileDlg.ShowDialog(this) == DialogResult.OK)
            {
                _viewModel.Path = openFileDlg.FileName;
            }
        }
    }
}
