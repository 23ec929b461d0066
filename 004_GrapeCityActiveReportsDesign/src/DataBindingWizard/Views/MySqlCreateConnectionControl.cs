/*
 * Builds the MySql connection page of the data binding wizard and binds it to a
 * MySqlConnectionViewModel. The constructor lays out host, database, port and credential editors
 * with an Advanced button. BindToModel then links each text box two-way to a model value and each
 * parameter link to a shared command. The model's HidePassword flag switches password masking on
 * and off.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataWizardUiFactory;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class MySqlCreateConnectionControl: DataWizardPanel
    {
        private TextBox _serverTextBox, _portTextBox, _databaseTextBox, _userTextBox, _passwordTextBox;
        private LinkLabel _serverParamLinkLabel, _dataBaseParamLinkLabel, _portParamLinkLabel, _userParamLinkLabel, _passwordParamLinkLabel;
        private Button _advancedButton;

        private readonly MySqlConnectionViewModel _viewModel;

        /// <summary>
        /// Controls are created before BindToModel so that every field it binds is already
        /// assigned.
        /// </summary>
        public MySqlCreateConnectionControl(MySqlConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
        {
            _viewModel = viewModel;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// With AutoScaleMode.Dpi and a 96 DPI base, the layout scales to the screen's DPI; at 144
        /// DPI, sizes grow by 144/96 = 1.5.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            Func<ColumnStyle[]> columns = () => new[]
                { Column(ViewSettings.MediumWidthInGroup), ColumnFill(), ColumnAuto() };
            var generalTable = TableLayoutEditors(
                columns(),
                new Control[]
                {
                    Label(DataBindingWizardResources.HostCaption),
                    _serverTextBox = FocusedTextBox("MySqlServer"),
                    _serverParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption)
                },
                new Control[]
                {
                    Label(DataBindingWizardResources.DataBaseCaption),
                    _databaseTextBox = TextBox("MySqlDatabase"),
                    _dataBaseParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption)
                },
                new Control[]
                {
                    Label(DataBindingWizardResources.PortCaption),
                    _portTextBox = TextBox("MySqlPort"),
                    _portParamLinkLabel=Link(DataBindingWizardResources.SelectParameterCaption)
                });

            var authTable = TableLayoutEditors(
                columns(),
                new Control[]
                {
                    Label(DataBindingWizardResources.UserIDCaption),
                    _userTextBox = TextBox("MySqlUser"),
                    _userParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption)
                },
                new Control[]
                {
                    Label(DataBindingWizardResources.PasswordCaption),
                    _passwordTextBox = TextBox("MySqlPassword"),
                    _passwordParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption)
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

            ResumeLayout(false);
        }

        /// <summary>
        /// Unlike the MsSql page, this page has no authentication type choice, so the user and
        /// password boxes are never disabled here.
        /// </summary>
        public void BindToModel()
        {
            ClearBindings();
            // All five parameter links run the same SelectParameterCommand, told apart by the
            // MySqlProperties value each lambda returns.
            AddBindings(
                _serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand,
                    () => MySqlConnectionViewModel.MySqlProperties.Server),
                _dataBaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand,
                    () => MySqlConnectionViewModel.MySqlProperties.DataBase),
                _userParamLinkLabel.Bind(_viewModel.SelectParameterCommand,
                    () => MySqlConnectionViewModel.MySqlProperties.User),
                _passwordParamLinkLabel.Bind(_viewModel.SelectParameterCommand,
                    () => MySqlConnectionViewModel.MySqlProperties.Password),
                _portParamLinkLabel.Bind(_viewModel.SelectParameterCommand,
                    () => MySqlConnectionViewModel.MySqlProperties.Port),
                this.Bind(_viewModel, m => m.HidePassword, (m, passwManualMode) =>
                    {
                        // '*' masks the typed password, while '\0' turns masking off and shows the
                        // plain text.
                        _passwordTextBox.PasswordChar = passwManualMode ? '*' : '\0';
                    }),
                _viewModel.TwoWayBind(_serverTextBox, m => m.Server, (t, v) => t.Server = v),
                _viewModel.TwoWayBind(_portTextBox, m => m.Port, (t, v) => t.Port = v),
                _viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (t, v) => t.Database = v),
                _viewModel.TwoWayBind(_userTextBox, m => m.User, (t, v) => t.User = v),
                _viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (t, v) => t.Password = v),
                _advancedButton.Bind(_viewModel.AdvancedOptionsCommand));
        }        
    }
}
