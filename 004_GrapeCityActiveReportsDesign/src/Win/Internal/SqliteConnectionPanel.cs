/*
 * Edits the file path of a SQLite connection through a SqliteConnectionViewModel. The constructor
 * builds the controls first and binds them afterwards, so the text box, link and Advanced button
 * exist before BindToModel uses them. The path can be typed or chosen with a file dialog, and
 * either way it reaches DataSource through the two-way binding on the text box.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class SqliteConnectionPanel : BindableControl
    {
        private TextBox _uriTextBox;
        private Button _selectDbFieButton;
        private LinkLabel _uriParamLinkLabel;
        private Button _advancedButton;
        private readonly SqliteConnectionViewModel _viewModel;
        public SqliteConnectionPanel(SqliteConnectionViewModel viewModel, DesignControlFactory ui)
            : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }
        private void InitializeComponent()
        {
            SuspendLayout();
            var generalGroupBox = CreateGeneralGroupBox();
            var layout = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnFill() },
                new[]
                {
                    new Control[]
                    {
                        _advancedButton = DesignControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption),
                    }
                });

            var middlePanelLayout = DesignControlFactory.VStack(new Control[] { generalGroupBox, layout });

            Controls.Add(middlePanelLayout);
            ResumeLayout(false);
        }

        private void SelectDbFileButtonClick(object sender, System.EventArgs e)
        {
            // Only one file can be chosen, limited by the SQLite file filter; cancelling the
            // dialog leaves the current path unchanged.
            var openFileDialog = new OpenFileDialog() { Multiselect = false, Filter = DataBindingWizardResources.SQLiteFileFilter };
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _uriTextBox.Text = openFileDialog.FileName;
            }
        }

        public void BindToModel()
        {
            // Earlier bindings are cleared first, so calling BindToModel again does not stack
            // duplicate links on the text box.
            ClearBindings();
            AddBindings(new[] {
                // URI
                _viewModel.TwoWayBind<TextBox, SqliteConnectionViewModel, string>(_uriTextBox,
                    m=>m.DataSource,
                    (t,v)=>t.DataSource=v,
                    new TextBoxAdapter(_uriTextBox, true)),
            });
            _advancedButton.Bind(_viewModel.AdvancedOptionsCommand);
            // The link's command is given a callback that returns the DataSource property key.
            _uriParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => SqliteProperties.DataSource);
        }
    }
}
