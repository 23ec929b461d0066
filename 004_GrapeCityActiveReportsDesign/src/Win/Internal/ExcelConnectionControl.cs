/*
 * Shows the Excel connection page: a file path text box two-way bound to the model's Path, an Open
 * File button and a parameter link. Choosing a file writes Path on the view model, and the binding
 * pushes it back into the text box. The link hands off to the model's SelectPathParameter.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ExcelConnectionControl : BindableControl
    {
        private TextBox _pathTextBox;
        private readonly DbPathModel _viewModel;

        public ExcelConnectionControl(DbPathModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        public void BindToModel()
        {
            // Runs after InitializeComponent because it needs _pathTextBox. Clearing first keeps
            // repeated calls from duplicating the two-way binding.
            ClearBindings();
            AddBindings(
                _viewModel.TwoWayBind(_pathTextBox, m => m.Path, (t, v) => t.Path = v, new TextBoxAdapter(_pathTextBox, true))
            );
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            _pathTextBox = DesignControlFactory.FocusedTextBox();
            var parameterLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            parameterLink.Click += PathParamLinkLabel_Click;
            var selectFileButton = DesignControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFileButton.Click += SelectFileButton_Click;

            var fileLayout = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto() },
                new Control[][]
                    {new Control[] {DesignControlFactory.Label(DataBindingWizardResources.FilePathLabel), _pathTextBox, selectFileButton, parameterLink}});

            Controls.Add(
                DesignControlFactory.VStack(
                            DesignControlFactory.Header(DataBindingWizardResources.ExcelConnectionTitle),
                            DesignControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, fileLayout)
                        )
                );

            ResumeLayout(performLayout: true);
        }

        private void PathParamLinkLabel_Click(object sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            using (var openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Title = DataBindingWizardResources.ExcelOpenFileDialogTitle;
                openFileDialog.Filter = DataBindingWizardResources.ExcelOpenFileDialogFilter;
                // Path changes only when the dialog returns OK; cancelling leaves the current
                // value.
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    _viewModel.Path = openFileDialog.FileName;
                }
            }
        }
    }
}
