/*
 * Builds a Windows Forms panel for entering a SQL Server connection (server, database,
 * authentication type, user ID, password) and ties each control to a MsSqlConnectionViewModel. The
 * constructor stores the view model, creates the controls, then binds them; binding has to come
 * last because every binding reads a control field that InitializeComponent assigns. Text boxes
 * exchange values with the model in both directions, link labels and radio buttons run view model
 * commands, and the model's IsWindowsAuth and HidePassword values drive the enabled state, radio
 * check state and password masking.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// MsSqlConnectionPanel represents general MS SQL connection panel
  /// </summary>
  /// <seealso cref="BindingPanelBase" />
  internal class MsSqlConnectionPanel : BindingPanelBase
  {
    private readonly MsSqlConnectionViewModel _viewModel;

    private TextBox _serverTextBox;
    private TextBox _databaseTextBox;
    private TextBox _userTextBox;
    private TextBox _passwordTextBox;
    private LinkLabel _serverParamLinkLabel;
    private LinkLabel _databaseParamLinkLabel;
    private LinkLabel _userParamLink;
    private LinkLabel _passwordParamLink;
    private Button _advancedButton;
    private RadioButton _windowsRadioButton;
    private RadioButton _sqlRadioButton;

    /// <summary>
    /// Initializes a new instance of the <see cref="MsSqlConnectionPanel"/> class.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="platformUi">The platform specific UI.</param>
    public MsSqlConnectionPanel(MsSqlConnectionViewModel viewModel, ControlFactory platformUi)
      : base(platformUi)
    {
      _viewModel = viewModel;

      InitializeComponent();

      // Must follow InitializeComponent, otherwise the bindings would dereference unassigned
      // control fields.
      BindToModel();
    }

    private void InitializeComponent()
    {
      SuspendLayout();

      // general
      var generalColumns = new Func<ColumnStyle[]>(() => new ColumnStyle[] { ControlFactory.Column(LayoutConstants.MediumWidthInGroup), ControlFactory.ColumnPercent(100), ControlFactory.ColumnAuto() });
      var server = ControlFactory.TableLayoutEditors(
          generalColumns.Invoke(),
          new Control[] { ControlFactory.Label(DataBindingWizardResources.ServerCaption), _serverTextBox = ControlFactory.FocusedTextBox(), _serverParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = ControlFactory.TextBox(), _databaseParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) }
      );

      // auth type radio buttons
      var typeAuthRadioButtonsContainer = new TableLayoutPanel() { Margin = new Padding(0), Height = 32, Dock = DockStyle.Fill, ColumnStyles = { ControlFactory.ColumnPercent(25), ControlFactory.ColumnPercent(75) } };
      _sqlRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.AuthSQLCaption);
      typeAuthRadioButtonsContainer.Controls.Add(_sqlRadioButton, 0, 0);

      _windowsRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.AuthWIndowsCaption);
      typeAuthRadioButtonsContainer.Controls.Add(_windowsRadioButton, 1, 0);

      var user = ControlFactory.TableLayoutEditors(
          generalColumns.Invoke(),
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TypeCaption), typeAuthRadioButtonsContainer },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = ControlFactory.TextBox(), _userParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = ControlFactory.TextBox(), _passwordParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) }
      );
      _passwordTextBox.PasswordChar = '*';

      var advanced = ControlFactory.TableLayoutEditors(
          new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
          new[] { _advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) }
      );

      var layout = ControlFactory.VStack(ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, server), ControlFactory.Group(DataBindingWizardResources.AuthCaption, user), advanced);

      Controls.Add(layout);

      ResumeLayout(true);
    }

    /// <summary>
    /// Binds controls to view model.
    /// </summary>
    public void BindToModel()
    {
      ClearBindings();

      AddBindings(
        this.Bind(this._viewModel, m => m.IsWindowsAuth, (c, state) =>
        {
          if (state)
          {
            // With Windows authentication selected, the user ID and password boxes are disabled.
            this._userTextBox.Enabled = false;
            this._passwordTextBox.Enabled = false;
          }
          else
          {
            this._userTextBox.Enabled = true;
            this._passwordTextBox.Enabled = true;
          }

          PerformLayout();

          // The radio state is taken from the model rather than from the callback argument, and
          // SQL is set as the complement, so one of the two is checked.
          _windowsRadioButton.Checked = _viewModel.IsWindowsAuth;
          _sqlRadioButton.Checked = !_windowsRadioButton.Checked;
        }),

        this.Bind(this._viewModel, m => m.HidePassword, (c, state) =>
        {
          // '\0' turns masking off and shows the password as plain text.
          this._passwordTextBox.PasswordChar = state ? '*' : '\0';
        }),

        _windowsRadioButton.Bind(_viewModel.SelectWindowsAuth),
        _sqlRadioButton.Bind(_viewModel.SelectSqlAuth),

        _serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Server),

        _databaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.DataBase),

        _userParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.User),

        _passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Password),

        _viewModel.TwoWayBind(_serverTextBox, m => m.Server, (c, s) => c.Server = s, new TextBoxAdapter(_serverTextBox)),

        _viewModel.TwoWayBind(_databaseTextBox, m => m.DataBase, (c, s) => c.DataBase = s, new TextBoxAdapter(_databaseTextBox)),

        _viewModel.TwoWayBind(_userTextBox, m => m.User, (c, s) => c.User = s, new TextBoxAdapter(_userTextBox)),

        _viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (c, s) => c.Password = s, new TextBoxAdapter(_passwordTextBox)),

        _advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
      );
    }
  }
}
