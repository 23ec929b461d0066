/*
 * Builds a panel for editing a PostgreSQL connection, with host, database, port, user and password
 * boxes, each beside a link that picks a report parameter, plus an Advanced button. The
 * constructor stores the view model, builds the controls, then binds them, since the bindings need
 * both.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class PgSqlConnectionPanel : BindingPanel
  {
    public PgSqlConnectionPanel(PgSqlConnectionViewModel viewModel, ControlFactory layout)
        : base(layout)
    {
      _viewModel = viewModel;
      InitializeComponent();
      BindToModel();
    }

    /// <summary>
    /// columnStyles is a factory, so each table gets its own new ColumnStyle objects instead of
    /// sharing instances.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();
      Func<ColumnStyle[]> columnStyles = () => new[] { ControlFactory.Column(ColumnWidth.MediumWidthInGroup), ControlFactory.ColumnFill(), ControlFactory.ColumnAuto() };
      TableLayoutPanel server = ControlFactory.TableLayoutEditors(columnStyles(),
          new Control[] { ControlFactory.Label(DataBindingWizardResources.HostCaption), _serverTextBox = ControlFactory.FocusedTextBox("PgSqlServer"), _serverParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = ControlFactory.TextBox("PgSqlDataBase"), _dataBaseParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.PortCaption), _portTextBox = ControlFactory.TextBox("PgSqlPort"), _portParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) }
      );

      TableLayoutPanel auth = ControlFactory.TableLayoutEditors(columnStyles(),
          new Control[] { ControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = ControlFactory.TextBox("PgSqlUser"), _userParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = ControlFactory.TextBox("PgSqlPassword", c => c.Dock = DockStyle.Top), _passwordParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) }
      );

      _passwordTextBox.PasswordChar = '*';

      TableLayoutPanel advanced = ControlFactory.TableLayoutEditors(
          new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill() },
          new Control[] { _advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) }
      );

      Controls.Add(
            ControlFactory.VStack(
                ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, server),
                ControlFactory.Group(DataBindingWizardResources.AuthCaption, auth),
                advanced
            )
        );

      ResumeLayout(false);
    }

    public void BindToModel()
    {
      // Clearing first keeps repeated calls from stacking duplicate bindings.
      ClearBindings();

      // HidePassword switches masking: true sets '*', false sets '\0', which shows plain text.
      AddBindings(
          _serverParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlConnectionViewModel.PgSqlProperties.Server),
          _dataBaseParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlConnectionViewModel.PgSqlProperties.DataBase),
          _userParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlConnectionViewModel.PgSqlProperties.User),
          _passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlConnectionViewModel.PgSqlProperties.Password),
          _portParamLink.Bind(_viewModel.SelectParameterCommand, () => PgSqlConnectionViewModel.PgSqlProperties.Port),
          this.Bind(_viewModel, m => m.HidePassword, (a, b) => _passwordTextBox.PasswordChar = b ? '*' : '\0'),
          _viewModel.TwoWayBind(_serverTextBox, m => m.Server, (a, b) => a.Server = b),
          _viewModel.TwoWayBind(_portTextBox, m => m.Port, (a, b) => a.Port = b),
          _viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (a, b) => a.Database = b),
          _viewModel.TwoWayBind(_userTextBox, m => m.User, (a, b) => a.User = b),
          _viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (a, b) => a.Password = b),
          _advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
      );
    }
  }
}
