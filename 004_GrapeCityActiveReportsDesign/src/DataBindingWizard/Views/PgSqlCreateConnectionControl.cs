/*
 * Builds the PostgreSQL connection form (host, database, port, user ID, password and an Advanced
 * button) and wires it to a PgSqlConnectionViewModel. The constructor stores the view model,
 * creates the controls, then binds them. Each text box is bound two-way to its matching view-model
 * property. Each "select parameter" link runs the shared SelectParameterCommand with its own
 * PgSqlProperties key. The HidePassword flag switches the password box between masked and plain
 * text.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using PgSqlProperties = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PgSqlConnectionViewModel.PgSqlProperties;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class PgSqlCreateConnectionControl : DataWizardPanel
    {
        #region Controls

        private TextBox _serverTextBox;
        private TextBox _portTextBox;
        private TextBox _databaseTextBox;
        private TextBox _userTextBox;
        private TextBox _passwordTextBox;

        #endregion

        private readonly PgSqlConnectionViewModel _viewModel;

        public PgSqlCreateConnectionControl(PgSqlConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            // The controls must exist before BindToModel runs, because it reads every control
            // field; in the other order those fields would still be null.
            InitializeComponent();
            BindToModel();
        }

        #region Controls

        private LinkLabel _serverParamLink;
        private LinkLabel _portParamLink;
        private LinkLabel _dataBaseParamLink;
        private LinkLabel _userParamLink;
        private LinkLabel _passwordParamLink;
        private Button _advancedButton;

        #endregion

        /// <summary>
        /// The columns lambda is called once per table, so the general and auth tables each get
        /// their own ColumnStyle objects instead of sharing one array.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            Func<ColumnStyle[]> columns = () => new[]
            {
                DataWizardUiFactory.Column(ViewSettings.MediumWidthInGroup),
                DataWizardUiFactory.ColumnFill(),
                DataWizardUiFactory.ColumnAuto(),
            };

            TableLayoutPanel generalFields = DataWizardUiFactory.TableLayoutEditors(columns(),
            new Control[]
            {
                DataWizardUiFactory.Label(DataBindingWizardResources.HostCaption),
                _serverTextBox = DataWizardUiFactory.FocusedTextBox("PgSqlServer"),
                _serverParamLink = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption),
            },
            new Control[]
            {
                DataWizardUiFactory.Label(DataBindingWizardResources.DataBaseCaption),
                _databaseTextBox = DataWizardUiFactory.TextBox("PgSqlDataBase"),
                _dataBaseParamLink = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption),
            },
            new Control[]
            {
                DataWizardUiFactory.Label(DataBindingWizardResources.PortCaption),
                _portTextBox = DataWizardUiFactory.TextBox("PgSqlPort"),
                _portParamLink = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption),
                });

            TableLayoutPanel authFields = DataWizardUiFactory.TableLayoutEditors(columns(),
             new Control[]
            {
                DataWizardUiFactory.Label(DataBindingWizardResources.UserIDCaption),
                _userTextBox = DataWizardUiFactory.TextBox("PgSqlUser"),
                _userParamLink = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption),
            },
            new Control[]
            {
                DataWizardUiFactory.Label(DataBindingWizardResources.PasswordCaption),
                _passwordTextBox = DataWizardUiFactory.TextBox("PgSqlPassword", c => c.Dock = DockStyle.Top),
                _passwordParamLink = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption),
                });

            _passwordTextBox.PasswordChar = '*';

            TableLayoutPanel buttonField = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnFill(),
            },
            new Control[]
            {
                _advancedButton = DataWizardUiFactory.WideButton(DataBindingWizardResources.AdvancedCaption),
            });

            Controls.Add(DataWizardUiFactory.VStack(
                DataWizardUiFactory.Group(DataBindingWizardResources.GeneralGroupTitle, generalFields),
                DataWizardUiFactory.Group(DataBindingWizardResources.AuthCaption, authFields),
                buttonField
                ));

            ResumeLayout(false);
        }

        /// <summary>
        /// Clears existing bindings first, so calling this again replaces the earlier set instead
        /// of adding a second one.
        /// </summary>
        public void BindToModel()
        {
            ClearBindings();

            // Each link passes a lambda that gives its property key, so one command serves all
            // five fields. A true HidePassword sets PasswordChar to '*', and false sets '\0',
            // which shows the text as typed.
            AddBindings(
                _serverParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlProperties.Server),
                _dataBaseParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlProperties.DataBase),
                _userParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlProperties.User),
                _passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlProperties.Password),
                _portParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlProperties.Port),

                this.Bind(_viewModel, m => m.HidePassword, ((m, passwManualMode) =>
                    _passwordTextBox.PasswordChar = passwManualMode ? '*' : '\0')),

                _viewModel.TwoWayBind(_serverTextBox, m => m.Server, (t, v) => t.Server = v),
                _viewModel.TwoWayBind(_portTextBox, m => m.Port, (t, v) => t.Port = v),
                _viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (t, v) => t.Database = v),
                _viewModel.TwoWayBind(_userTextBox, m => m.User, (t, v) => t.User = v),
                _viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (t, v) => t.Password = v),

                _advancedButton.Bind(_viewModel.AdvancedOptionsCommand));
        }
    }
}
