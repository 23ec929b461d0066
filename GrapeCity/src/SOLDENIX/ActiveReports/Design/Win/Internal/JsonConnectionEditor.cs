/*
 * Panel for choosing the file path of a JSON data set. The constructor builds the controls and
 * then binds the path text box to the view model's Path in both directions. A file picked with the
 * open button is written to Path and reaches the text box through that binding. The link hands
 * parameter selection to the view model.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class JsonConnectionEditor : BindingPanelBase
    {
        private TextBox _pathTextBox;
        private readonly JsonDataSetViewModel _viewModel;

        public JsonConnectionEditor(JsonDataSetViewModel viewModel, ControlFactory loader)
            : base(loader)
        {
            _viewModel = viewModel;

            // Must precede BindToModel, which binds the _pathTextBox created here.
            InitializeComponent();

            BindToModel();
        }

        public void BindToModel()
        {
            ClearBindings();

            AddBindings
            (
                _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (m, v) => m.Path = v, new TextBoxAdapter(_pathTextBox, true))
            );
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF((float)96, (float)96);

            _pathTextBox = ControlFactory.FocusedTextBox();

            var paramLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            paramLinkLabel.Click += PathParamLinkLabel_Click;


            var selectFileButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFileButton.Click += SelectFileButton_Click;


            var layout = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100), ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto() },
                new Control[][]
                {
                    new Control[] { ControlFactory.Label(DataBindingWizardResources.FilePathLabel), _pathTextBox, selectFileButton, paramLinkLabel },
                });

            Controls.Add(ControlFactory.VStack(
                ControlFactory.Header(DataBindingWizardResources.JsonConnectionTitle),
                ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, layout)));

            ResumeLayout(true);
        }

        private void PathParamLinkLabel_Click(object sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        /// <summary>
        /// Closing the dialog without OK leaves Path unchanged, and the dialog is disposed either
        /// way.
        /// </summary>
        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            using var dialog = new OpenFileDialog();
            dialog.Title = DataBindingWizardResources.JsonOpenFileDialogTitle;
            dialog.Filter = DataBindingWizardResources.JsonOpenFileDialogFilter;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _viewModel.Path = dialog.FileName;
            }
        }

    }
}
