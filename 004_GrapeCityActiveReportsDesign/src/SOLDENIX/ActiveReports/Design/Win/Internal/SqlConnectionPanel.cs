/*
 * Builds the SQL Server connection page of the data binding wizard and wires it to an
 * MsSqlConnectionStep view model. The page holds server and database boxes, a SQL-or-Windows
 * authentication choice, user and password boxes, parameter links beside each text box, and an
 * Advanced button. The constructor stores the model, builds the controls, then binds them.
 */
#pragma warning disable CS1591
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using global::System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class SqlConnectionPanel : BindingPanelBase
    {
        public SqlConnectionPanel(MsSqlConnectionStep viewModel, BindingContext context) :
            base(context)
        {
            // The model must be stored before BindToModel runs, because every binding reads
            // _viewModel.
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// The general factory returns new ColumnStyle objects on each call, so each group gets its
        /// own styles. Each row uses three columns: a fixed-width label, an editor that fills the
        /// rest, and an auto-sized parameter link.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Func<ColumnStyle[]> general = () => new[]
            {
                Ui.Column(GroupWidth.MediumWidthInGroup),
                Ui.ColumnPercent(100),
                Ui.ColumnAuto()
            };

            var group1 = Ui.TableLayoutEditors(general(),
                new Control[]
                {
                    Ui.Label(DataBindingWizardResources.ServerCaption),
                    _serverTextBox   = Ui.FocusedTextBox(),
                    _serverParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption),
                },
                new Control[]
                {
                    Ui.Label(DataBindingWizardResources.DataBaseCaption),
                    _databaseTextBox = Ui.TextBox(false),
                    _databaseParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption),
                }
            );

            var authTypeGroup = new TableLayoutPanel();
            authTypeGroup.Margin = new Padding(0);
            authTypeGroup.Height = 32;
            authTypeGroup.Dock = DockStyle.Fill;
            authTypeGroup.ColumnStyles.Add(Ui.ColumnPercent(25));
            authTypeGroup.ColumnStyles.Add(Ui.ColumnPercent(75));

            _sqlRadioButton = Ui.RadioButton(DataBindingWizardResources.AuthSQLCaption);
            authTypeGroup.Controls.Add(_sqlRadioButton, 0, 0);

            _windowsRadioButton = Ui.RadioButton(DataBindingWizardResources.AuthWIndowsCaption);
            authTypeGroup.Controls.Add(_windowsRadioButton, 1, 0);

            var group2 = Ui.TableLayoutEditors(general(),
                new Control[]
                {
                    Ui.Label(DataBindingWizardResources.TypeCaption),
                    authTypeGroup
                },
                new Control[]
                {
                    Ui.Label(DataBindingWizardResources.UserIDCaption),
                     _userTextBox = Ui.TextBox(false),
                     _userParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption),
                },
                 new Control[]
                 {
                     Ui.Label(DataBindingWizardResources.PasswordCaption),
                     _passwordTextBox = Ui.TextBox(false),
                     _passwordParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption),
                 }
            );

            _passwordTextBox.PasswordChar = '*';

            var btnGrp = Ui.TableLayoutEditors(new[] { Ui.ColumnAuto(), Ui.ColumnFill() },
                new Control[]
                {
                    _advancedButton = Ui.WideButton(DataBindingWizardResources.AdvancedCaption)
                });
            var grp = Ui.VStack(
                 Ui.Group(DataBindingWizardResources.GeneralGroupTitle, group1),
                Ui.Group(DataBindingWizardResources.AuthCaption, group2),
                btnGrp
            );

            Controls.Add(grp);
            ResumeLayout(true);
        }

        public void BindToModel()
        {
            // Clearing first means that a second call to this public method replaces the bindings
            // instead of adding duplicates.
            ClearBindings();
            // Each parameter link sends its own MsSqlProperties key to the shared
            // SelectParameterCommand. The text boxes are bound two-way to the matching model
            // properties.
            AddBindings(

                this.Bind(_viewModel, m => m.IsWindowsAuth, (c, v) =>
                {
                    // Windows authentication leaves no use for a user name or password, so both
                    // boxes are disabled.
                    if (v)
                    {
                        _userTextBox.Enabled = false;
                        _passwordTextBox.Enabled = false;
                    }
                    else
                    {
                        _userTextBox.Enabled = true;
                        _passwordTextBox.Enabled = true;
                    }
                    PerformLayout();
                    _windowsRadioButton.Checked = _viewModel.IsWindowsAuth;
                    // Both radio buttons are set from the model, so exactly one stays checked.
                    _sqlRadioButton.Checked = !_windowsRadioButton.Checked;
                }),

                this.Bind(_viewModel, m => m.HidePassword, (c, v) =>
                {
                    // The '\0' character turns masking off, so the password shows as plain text.
                    _passwordTextBox.PasswordChar = v ? '*' : '\0';
                }),

                _windowsRadioButton.Bind(_viewModel.SelectWindowsAuth),
                _sqlRadioButton.Bind(_viewModel.SelectSqlAuth),

                _serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Server),
                _databaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.DataBase),
                _userParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.User),
                _passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Password),

                _viewModel.TwoWayBind(_serverTextBox, vm => vm.Server, (vm, value) => vm.Server = value, new TextBoxAdapter(_serverTextBox, true)),
                _viewModel.TwoWayBind(_databaseTextBox, vm => vm.DataBase, (vm, value) => vm.DataBase = value, new TextBoxAdapter(_databaseTextBox, true)),
                _viewModel.TwoWayBind(_userTextBox, vm => vm.User, (vm, value) => vm.User = value, new TextBoxAdapter(_userTextBox, true)),
                _viewModel.TwoWayBind(_passwordTextBox, vm => vm.Password, (vm, value) => vm.Password = value, new TextBoxAdapter(_passwordTextBox, true)),

                _advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
                );
        }

        /// <summary>
        /// These fields are assigned inside InitializeComponent, so they are null until it has run.
        /// </summary>
        private TextBox _serverTextBox;
        private TextBox _databaseTextBox;
        private System.Windows.Forms.Label _serverParamLinkLabel;
        private System.Windows.Forms.Label _databaseParamLinkLabel;
        private TextBox _userTextBox;
        private TextBox _passwordTextBox;
        private System.Windows.Forms.Label _userParamLink;
        private System.Windows.Forms.Label _passwordParamLink;
    }
}
#pragma warning restore CS1591
