/*
 * Lets the user set the JSON file path of a JsonSourceViewModel. It offers a text box bound both
 * ways to Path, a button that picks a file, and a link that asks the model to choose a parameter
 * for the path. InitializeComponent must run before BindToModel, because the binding uses the text
 * box it creates.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class JsonFileSourceEditor : PanelBase
    {
        private readonly JsonSourceViewModel _viewModel;
        public JsonFileSourceEditor(JsonSourceViewModel viewModel, ControlFactory binder) : base(binder)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        public void BindToModel()
        {
            // Existing bindings are cleared first, so calling this again does not bind the text
            // box twice.
            ClearBindings();
            AddBindings(new IDisposable[] {
                _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (m, v) => m.Path = v,
                    new TextBoxAdapter(_pathTextBox, true))
                    });


        }

        private TextBox _pathTextBox;
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            _pathTextBox = ControlFactory.FocusedTextBox();
            var selectParameter = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            selectParameter.Click += PathParamLinkLabel_Click;
            var selectFile = ControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFile.Click += SelectFileButton_Click;
            var grid = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100), ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto() },
                new[] { new Control[] {
                    ControlFactory.Label(DataBindingWizardResources.FilePathLabel),     _pathTextBox,                                  selectFile, selectParameter } });
            this.Controls.Add(ControlFactory.VStack(new Control[] {
                ControlFactory.Header(DataBindingWizardResources.JsonConnectionTitle),
                ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, grid) }
                ));
            ResumeLayout(true);
        }

        private void PathParamLinkLabel_Click(object sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }
        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = DataBindingWizardResources.JsonOpenFileDialogTitle;
                dialog.Filter = DataBindingWizardResources.JsonOpenFileDialogFilter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Only an OK result writes the chosen file to the model's Path, and the text
                    // box shows it through the two-way binding.
                    _viewModel.Path = dialog.FileName;
                }
            }
        }
    }
}
