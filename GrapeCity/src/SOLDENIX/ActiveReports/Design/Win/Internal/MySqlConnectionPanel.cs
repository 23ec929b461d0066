/*
 * Builds a MySql connection form with host, database, port, user and password text boxes, each
 * paired with a parameter link, plus an Advanced button, laid out in two groups stacked
 * vertically. The constructor builds the controls and then binds them to the view model. Each link
 * sends its own property identifier to the shared SelectParameterCommand. The text boxes are
 * two-way bound to view model strings, and HidePassword switches password masking on and off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// MySqlConnectionPanel represents general MySql connection panel
  /// </summary>
  /// <seealso cref="BindingPanelBase" />
  internal class MySqlConnectionPanel : BindingPanelBase
  {
    /// <summary>
    /// Supplies every value, command and flag the bindings below attach to.
    /// </summary>
    private readonly MySqlConnectionViewModel _viewModel;

    private TextBox _serverTextBox;
    private TextBox _portTextBox;
    private TextBox _databaseTextBox;
    private TextBox _userTextBox;
    /// <summary>
    /// Starts masked with '*'; the HidePassword binding may later switch masking off.
    /// </summary>
    private TextBox _passwordTextBox;
    private LinkLabel _serverParamLinkLabel;
    private LinkLabel _dataBaseParamLinkLabel;
    private LinkLabel _portParamLinkLabel;
    private LinkLabel _userParamLinkLabel;
    private LinkLabel _passwordParamLinkLabel;
    private Button _advancedButton;

    /// <summary>
    /// Initializes a new instance of the <see cref="MySqlConnectionPanel"/> class.
    /// </summary>
    /// <param name="viewModel">The view model.</param>
    /// <param name="platformUi">The platform specific UI.</param>
    public MySqlConnectionPanel(MySqlConnectionViewModel viewModel, ControlFactory platformUi)
      : base(platformUi)
    {
      _viewModel = viewModel;
      // InitializeComponent must run before BindToModel because bindings need the text boxes and
      // links.
      InitializeComponent();

      BindToModel();
    }

    /// <summary>
    /// Sizes are given at a 96 DPI baseline, so AutoScaleMode.Dpi scales them up on higher-DPI
    /// displays; the port row comes after database on screen.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new SizeF(96f, 96f);

      var generalColumns = new Func<ColumnStyle[]>(() => new ColumnStyle[] { ControlFactory.Column(LayoutConstants.MediumWidthInGroup), ControlFactory.ColumnFill(), ControlFactory.ColumnAuto() });

      var server = ControlFactory.TableLayoutEditors(
              generalColumns.Invoke(),
              new Control[] { ControlFactory.Label(DataBindingWizardResources.HostCaption), _serverTextBox = ControlFactory.FocusedTextBox(), _serverParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
              new Control[] { ControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = ControlFactory.TextBox(), _dataBaseParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
              new Control[] { ControlFactory.Label(DataBindingWizardResources.PortCaption), _portTextBox = ControlFactory.TextBox(), _portParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) }
      );

      var user = ControlFactory.TableLayoutEditors(
          generalColumns.Invoke(),
          new Control[] { ControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = ControlFactory.TextBox(), _userParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = ControlFactory.TextBox(), _passwordParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) }
      );
      _passwordTextBox.PasswordChar = '*';

      var advanced = ControlFactory.TableLayoutEditors(
          new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
          new[] { _advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) }
      );

      var layout = ControlFactory.VStack(ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, server), ControlFactory.Group(DataBindingWizardResources.AuthCaption, user), advanced);
      Controls.Add(layout);
      ResumeLayout(false);
    }

    /// <summary>
    /// Binds controls to view model.
    /// </summary>
    public void BindToModel()
    {
      // Clearing first keeps repeated calls from binding the same control twice.
      ClearBindings();

      // Port is bound as text like the other fields, and unlike the MS SQL panel these TwoWayBind
      // calls pass no TextBoxAdapter.
      AddBindings(
        _serverParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => MySqlConnectionViewModel.MySqlProperties.Server),
        _dataBaseParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => MySqlConnectionViewModel.MySqlProperties.DataBase),
        _userParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => MySqlConnectionViewModel.MySqlProperties.User),
        _passwordParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => MySqlConnectionViewModel.MySqlProperties.Password),
        _portParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => MySqlConnectionViewModel.MySqlProperties.Port),

        this.Bind(this._viewModel, m => m.HidePassword, (c, state) =>
        {
          // '\0' shows the password in plain text; '*' masks each character.
          this._passwordTextBox.PasswordChar = state ? '*' : '\0';
        }),

        this._viewModel.TwoWayBind(this._serverTextBox, m => m.Server, (c, t) => c.Server = t),

        this._viewModel.TwoWayBind(this._portTextBox, m => m.Port, (c, t) => c.Port = t),

        this._viewModel.TwoWayBind(this._databaseTextBox, m => m.Database, (c, t) => c.Database = t),

        this._viewModel.TwoWayBind(this._userTextBox, m => m.User, (c, t) => c.User = t),

        this._viewModel.TwoWayBind(this._passwordTextBox, m => m.Password, (c, t) => c.Password = t),

        _advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
      );
    }
  }
}
