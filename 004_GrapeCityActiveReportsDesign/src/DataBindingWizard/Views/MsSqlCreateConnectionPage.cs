/*
 * Builds the MsSql connection page of the data binding wizard and ties its controls to an
 * MsSqlConnectionViewModel. The constructor lays out the server, database and authentication
 * editors, then BindToModel connects them. Text boxes edit the model's connection values, and the
 * parameter links and Advanced button run view-model commands. The model's IsWindowsAuth and
 * HidePassword flags decide which editors are enabled and whether the password is masked.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataWizardUiFactory;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class MsSqlCreateConnectionPage : DataWizardPanel
    {
        private TextBox _serverTextBox, _databaseTextBox, _userTextBox, _passwordTextBox;
        private LinkLabel _serverParamLinkLabel, _databaseParamLinkLabel, _userParamLink, _passwordParamLink;
        private Button _advancedButton;
        /// <summary>
        /// The two radio buttons share one two-column TableLayoutPanel, and the IsWindowsAuth
        /// binding decides which one is checked.
        /// </summary>
        private RadioButton _windowsRadioButton, _sqlRadioButton;

        private readonly MsSqlConnectionViewModel _viewModel;

        public MsSqlCreateConnectionPage(MsSqlConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            // InitializeComponent runs first because BindToModel uses the controls it creates.
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// The columns lambda builds new ColumnStyle objects for each table rather than sharing one
        /// array. The password box starts masked with '*' until the HidePassword binding sets it.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Func<ColumnStyle[]> columns = () => new[]
                { Column(ViewSettings.MediumWidthInGroup), ColumnPercent(100), ColumnAuto() };
            var generalTable = TableLayoutEditors(
                columns(),
                new Control[]
                {
                    Label(DataBindingWizardResources.ServerCaption),
                    _serverTextBox = FocusedTextBox("MsSqlServer"),
                    _serverParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption)
                },
                new Control[]
                {
                    Label(DataBindingWizardResources.DataBaseCaption),
                    _databaseTextBox = TextBox("MsSqlDataBase"),
                    _databaseParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption)
                });

            var toggleButtonGroup =
                new TableLayoutPanel()
                {
                    Margin = new Padding(0), Height = 32, Dock = DockStyle.Fill,
                    ColumnStyles = { ColumnPercent(25), ColumnPercent(75) }
                };
            _sqlRadioButton = RadioButton(DataBindingWizardResources.AuthSQLCaption);
            toggleButtonGroup.Controls.Add(_sqlRadioButton, 0, 0);
            _windowsRadioButton = RadioButton(DataBindingWizardResources.AuthWIndowsCaption);
            toggleButtonGroup.Controls.Add(_windowsRadioButton, 1, 0);

            var authTable = TableLayoutEditors(
                columns(),
                new Control[]
                {
                    Label(DataBindingWizardResources.TypeCaption),
                    toggleButtonGroup
                },
                new Control[]
                {
                    Label(DataBindingWizardResources.UserIDCaption),
                    _userTextBox = TextBox("MsSqlUser"),
                    _userParamLink = Link(DataBindingWizardResources.SelectParameterCaption)
                },
                new Control[]
                {
                    Label(DataBindingWizardResources.PasswordCaption),
                    _passwordTextBox = TextBox("MsSqlPassword"),
                    _passwordParamLink = Link(DataBindingWizardResources.SelectParameterCaption)
                });
            _passwordTextBox.PasswordChar = '*';

            var bottomButtons = TableLayoutEditors(
                new[] { ColumnAuto(), ColumnFill() },
                new[]
                {
                    _advancedButton = WideButton(DataBindingWizardResources.AdvancedCaption)
                });

            var setup = VStack(
                Group(DataBindingWizardResources.GeneralGroupTitle, generalTable),
                Group(DataBindingWizardResources.AuthCaption, authTable),
                bottomButtons
            );
            Controls.Add(setup);

            ResumeLayout(true);
        }

        public void BindToModel()
        {
            // ClearBindings comes before AddBindings, and this method is public, so it can be run
            // again after construction.
            ClearBindings();
            // All four parameter links share SelectParameterCommand and differ only in the
            // MsSqlProperties value their lambda returns.
            AddBindings(
                this.Bind(_viewModel, m => m.IsWindowsAuth, (m, iswindowsAuth) =>
                    {
                        // With IsWindowsAuth true, the user and password boxes are both disabled;
                        // with false, both are enabled again.
                        if (iswindowsAuth)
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
                        // The SQL button is always set opposite to the Windows button, so exactly
                        // one of the two is checked for either flag value.
                        _sqlRadioButton.Checked = !_windowsRadioButton.Checked;
                    }),
                this.Bind(_viewModel, m => m.HidePassword, (m, passwManualMode) =>
                {
                    // A PasswordChar of '\0' turns masking off, so HidePassword false shows the
                    // password as plain text.
                    _passwordTextBox.PasswordChar = passwManualMode ? '*' : '\0';
                }),
                _windowsRadioButton.Bind(_viewModel.SelectWindowsAuth),
                _sqlRadioButton.Bind(_viewModel.SelectSqlAuth),
                _serverParamLinkLabel.Bind(
                    _viewModel.SelectParameterCommand, () => MsSqlProperties.Server),
                _databaseParamLinkLabel.Bind(
                    _viewModel.SelectParameterCommand, () => MsSqlProperties.DataBase),
                _userParamLink.Bind(
                    _viewModel.SelectParameterCommand, () => MsSqlProperties.User),
                _passwordParamLink.Bind(
                    _viewModel.SelectParameterCommand, () => MsSqlProperties.Password),
                _viewModel.TwoWayBind(_serverTextBox, m => m.Server, (t, v) => t.Server = v, new TextBoxAdapter(_serverTextBox)),
                _viewModel.TwoWayBind(_databaseTextBox, m => m.DataBase, (t, v) => t.DataBase = v, new TextBoxAdapter(_databaseTextBox)),
                _viewModel.TwoWayBind(_userTextBox, m => m.User, (t, v) => t.User = v, new TextBoxAdapter(_userTextBox)),
                _viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (t, v) => t.Password = v, new TextBoxAdapter(_passwordTextBox)),
                _advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
            );
        }
    }
}
