/*
 * A panel for entering a JSON file path, with Path bound two-way to a JsonFilePathModel. The path
 * can be typed, chosen in an open-file dialog, or set by a link that hands parameter selection to
 * the model's SelectPathParameter.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class JsonPathEditor : BindableControl
    {
        private TextBox _pathTextBox;
        private readonly JsonFilePathModel _viewModel;

        public JsonPathEditor(JsonFilePathModel viewModel, DesignControlFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Clears existing bindings first, so calling this again replaces the binding instead of
        /// stacking a second one.
        /// </summary>
        public void BindToModel()
        {
            ClearBindings();
            AddBindings(
                BindingExtensions.TwoWayBind(_viewModel, _pathTextBox, m => m.Path, (t, v) => t.Path = v, new TextBoxAdapter(_pathTextBox, true))
            );
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

            _pathTextBox = DesignControlFactory.FocusedTextBox();
            var locator = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            locator.Click += PathParamLinkLabel_Click;
            var selectFileButton = DesignControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFileButton.Click += SelectFileButton_Click;
            var queryAndPathLayout = DesignControlFactory.TableLayoutEditors(new[]
            {
                DesignControlFactory.ColumnAuto(),
                DesignControlFactory.ColumnPercent(100),
                DesignControlFactory.ColumnAuto(),
                DesignControlFactory.ColumnAuto(),
            }, new Control[][]
            {
                new Control[] { DesignControlFactory.Label(DataBindingWizardResources.FilePathLabel), _pathTextBox, selectFileButton, locator }
            });

            var connectionGroup = DesignControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, queryAndPathLayout);
            
            var connectionHeader = DesignControlFactory.Header(DataBindingWizardResources.JsonConnectionTitle);

            var topLayout = DesignControlFactory.VStack(connectionHeader, connectionGroup);
            Controls.Add(topLayout);

            ResumeLayout(true);
        }

        private void PathParamLinkLabel_Click(object sender, EventArgs e)
        {
            _viewModel.SelectPathParameter();
        }

        private void SelectFileButton_Click(object sender, EventArgs e)
        {
            using var dlg = new OpenFileDialog();
            dlg.Title = DataBindingWizardResources.JsonOpenFileDialogTitle;
            dlg.Filter = DataBindingWizardResources.JsonOpenFileDialogFilter;
            var result = dlg.ShowDialog(this);
            // Path changes only when the dialog returns OK; cancelling leaves the model untouched.
            if (result == DialogResult.OK)
                _viewModel.Path = dlg.FileName;
        }
    }
}
