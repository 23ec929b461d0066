/*
 * Builds a WinForms panel where MySQL connection settings (host, database, port, user, password)
 * are edited, each with a parameter-select link, plus an advanced-options button, all bound to a
 * MySqlConnectionStep view model. The constructor stores the view model before building the
 * controls, and BindToModel runs last because it uses both.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class MySqlConnectionView : BindingPanelBase
	{
		public MySqlConnectionView(MySqlConnectionStep viewModel, BindingContext ui) : base(ui)
		{
			_viewModel = viewModel;

			InitializeComponent();
			BindToModel();
		}

		void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

			var hostLayout = Ui.TableLayoutEditors(
				new[] { Ui.Column(GroupWidth.MediumWidthInGroup), Ui.ColumnFill(), Ui.ColumnAuto() },
				new Control[][]
				{
					new Control[]
					{
						Ui.Label(DataBindingWizardResources.HostCaption),
						_serverTextBox = Ui.FocusedTextBox(),
						_serverParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption)
					},
					new Control[]
					{
						Ui.Label(DataBindingWizardResources.DataBaseCaption),
						_databaseTextBox = Ui.TextBox(),
						_dataBaseParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption)
					},
					new Control[]
					{
						Ui.Label(DataBindingWizardResources.PortCaption),
						_portTextBox = Ui.TextBox(),
						_portParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption)
					}
				});

			var authLayout = Ui.TableLayoutEditors(
				new[] { Ui.Column(GroupWidth.MediumWidthInGroup), Ui.ColumnFill(), Ui.ColumnAuto() },
				new Control[][]
				{
					new Control[]
					{
						Ui.Label(DataBindingWizardResources.UserIDCaption),
						_userTextBox = Ui.TextBox(),
						_userParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption)
					},
					new Control[]
					{
						Ui.Label(DataBindingWizardResources.PasswordCaption),
						_passwordTextBox = Ui.TextBox(),
						_passwordParamLinkLabel = Ui.Link(DataBindingWizardResources.SelectParameterCaption)
					}
				});

			_passwordTextBox.PasswordChar = '*';

			var queryTimeoutLayout = Ui.TableLayoutEditors(
				new[] { Ui.ColumnAuto(), Ui.ColumnFill() },
				new Control[][]
				{
					new Control[]
					{
						_advancedButton = Ui.WideButton(DataBindingWizardResources.AdvancedCaption)
					}
				});

			Controls.Add(Ui.VStack(
				Ui.Group(DataBindingWizardResources.GeneralGroupTitle, hostLayout),
				Ui.Group(DataBindingWizardResources.AuthCaption, authLayout),
				queryTimeoutLayout));

			ResumeLayout(false);
		}

		public void BindToModel()
		{
			// Clearing the existing bindings first lets this method be called again without adding
			// duplicate bindings.
			ClearBindings();

			// Each link sends its own property selector to the shared SelectParameterCommand.
			// HidePassword replaces the '*' mask, and '\0' shows the password as plain text.
			AddBindings(
				_serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionStep.MySqlProperties.Server),
				_dataBaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionStep.MySqlProperties.DataBase),
				_userParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionStep.MySqlProperties.User),
				_passwordParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionStep.MySqlProperties.Password),
				_portParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionStep.MySqlProperties.Port),
				this.Bind(_viewModel, m => m.HidePassword, (a, b) => _passwordTextBox.PasswordChar = b ? '*' : '\0'),
				_viewModel.TwoWayBind(_serverTextBox, m => m.Server, (a, b) => a.Server = b),
				_viewModel.TwoWayBind(_portTextBox, m => m.Port, (a, b) => a.Port = b),
				_viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (a, b) => a.Database = b),
				_viewModel.TwoWayBind(_userTextBox, m => m.User, (a, b) => a.User = b),
				_viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (a, b) => a.Password = b),
				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand));
		}
	}
}
