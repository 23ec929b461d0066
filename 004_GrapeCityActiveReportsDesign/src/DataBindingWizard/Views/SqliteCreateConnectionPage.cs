/*
 * Builds the SQLite connection page: a database-path text box with an open-file button and a
 * select-parameter link, plus an Advanced button. The constructor stores the
 * SqliteConnectionViewModel, builds the controls, then binds them, so the control fields are set
 * before they are used. The path box is bound two-way to the view model's DataSource. Picking a
 * file writes the path into the text box, and the binding carries it on to the model. The link
 * runs SelectParameterCommand with the DataSource key, and the Advanced button runs
 * AdvancedOptionsCommand.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class SqliteCreateConnectionPage : DataWizardPanel
    {
        #region Controls

        private TextBox _uriTextBox;
        private Button _selectDbFieButton;
        private LinkLabel _uriParamLinkLabel;
        private Button _advancedButton;
        #endregion

        private readonly SqliteConnectionViewModel _viewModel;

        public SqliteCreateConnectionPage(SqliteConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            var generalFields = CreateGeneralGroupBox();

            var buttonField = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnFill(),
            },
            new Control[]
            {
                _advancedButton = DataWizardUiFactory.WideButton(DataBindingWizardResources.AdvancedCaption),
            });

            var containerPanel = DataWizardUiFactory.VStack(generalFields, buttonField);

            Controls.Add(containerPanel);
            ResumeLayout(false);
        }

        /// <summary>
        /// Creates the path controls, stores them in the fields, and returns them wrapped in the
        /// "General" group.
        /// </summary>
        private GroupBox CreateGeneralGroupBox()
        {
            var uriLabel = DataWizardUiFactory.Label(DataBindingWizardResources.SQLiteDatabasePathCaption);

            _uriTextBox = DataWizardUiFactory.FocusedTextBox("SqliteUri", t => t.TabIndex = 0);

            _selectDbFieButton = DataWizardUiFactory.Button(DataBindingWizardResources.OpenFile);
            _selectDbFieButton.Click += SelectDbFileButtonClick;
            _uriParamLinkLabel = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption);

            // The label column is 125 minus the group's left padding, so the padding and the label
            // together take 125 pixels.
            var uriField = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.Column(125 - ViewSettings.GroupPaddings.Left),
                DataWizardUiFactory.ColumnPercent(100),
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnAuto(),
            },
            new Control[]
            {
                uriLabel,
                _uriTextBox,
                _selectDbFieButton,
                _uriParamLinkLabel
            });
            return DataWizardUiFactory.Group(DataBindingWizardResources.GeneralGroupTitle, uriField);
        }

        /// <summary>
        /// FileName is read only after OK. Cancel leaves the current path untouched, and
        /// Multiselect is false, so FileName holds one path.
        /// </summary>
        private void SelectDbFileButtonClick(object sender, EventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                Filter = DataBindingWizardResources.SQLiteFileFilter,
            };
            var selectResult = dialog.ShowDialog(this);
            if (selectResult == DialogResult.OK)
            {
                _uriTextBox.Text = dialog.FileName;
            }
        }

        public void BindToModel()
        {
            ClearBindings();

            // Only the path binding goes through AddBindings. The button and link bindings below
            // are made directly.
            AddBindings(
                  _viewModel.TwoWayBind(_uriTextBox, m => m.DataSource, (t, v) => t.DataSource = v, new TextBoxAdapter(_uriTextBox, true)));
            _advancedButton.Bind(_viewModel.AdvancedOptionsCommand);
            // The lambda supplies the DataSource key, so the parameter chosen applies to the
            // database path.
            _uriParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => SqliteProperties.DataSource);
        }
    }
}
