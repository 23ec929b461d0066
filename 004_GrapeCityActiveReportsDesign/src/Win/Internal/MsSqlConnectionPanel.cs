/*
 * Wires the SQL Server connection panel to a SqlServerConnectionModel. The constructor builds the
 * controls and then binds them. The authentication mode decides which fields are editable and
 * which radio button is checked. Parameter links, text boxes and the advanced button each reach
 * the model through their own binding.
 */
using System.CodeDom.Compiler;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using Viewers = System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class MsSqlConnectionPanel : BindableControl
	{
		private readonly SqlServerConnectionModel _viewModel;

		public MsSqlConnectionPanel(SqlServerConnectionModel viewModel, DesignControlFactory ui)
			: base(ui)
		{
			_viewModel = viewModel;
			// InitializeComponent must run first because it creates every control that BindToModel
			// uses; swapping the two calls would hit null fields.
			InitializeComponent();
			BindToModel();
		}

		public void BindToModel()
		{
			ClearBindings();
			// When HidePassword is true the box masks with '*', and when it is false it uses '\0',
			// which WinForms treats as no mask. Each link passes a fixed MsSqlProperties value to
			// the shared SelectParameterCommand, which tells the command the field it acts for.
			AddBindings(
				// visibility
				this.Bind(_viewModel, m => m.IsWindowsAuth, (m, iswindowsAuth) =>
				{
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

					// The SQL button is always set to the opposite of the Windows one, so exactly
					// one is checked. For example, IsWindowsAuth true checks Windows and clears
					// SQL.
					_windowsRadioButton.Checked = _viewModel.IsWindowsAuth;
					_sqlRadioButton.Checked = !_windowsRadioButton.Checked;
				}),
				this.Bind(_viewModel, m => m.HidePassword, (m, passwManualMode) => _passwordTextBox.PasswordChar = passwManualMode ? '*' : '\0'),

				// click
				_windowsRadioButton.Bind(_viewModel.SelectWindowsAuth),
				_sqlRadioButton.Bind(_viewModel.SelectSqlAuth),

				// link clicks
				_serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Server),
				_databaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.DataBase),
				_userParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.User),
				_passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Password),

				// text
				_viewModel.TwoWayBind<Viewers.TextBox, SqlServerConnectionModel, string>(_serverTextBox, m => m.Server, (t, v) => t.Server = v, new TextBoxAdapter(_serverTextBox, true)),
				_viewModel.TwoWayBind<Viewers.TextBox, SqlServerConnectionModel, string>(_databaseTextBox, m => m.DataBase, (t, v) => t.DataBase = v, new TextBoxAdapter(_databaseTextBox, true)),
				_viewModel.TwoWayBind<Viewers.TextBox, SqlServerConnectionModel, string>(_userTextBox, m => m.User, (t, v) => t.User = v, new TextBoxAdapter(_userTextBox, true)),
				_viewModel.TwoWayBind<Viewers.TextBox, SqlServerConnectionModel, string>(_passwordTextBox, m => m.Password, (t, v) => t.Password = v, new TextBoxAdapter(_passwordTextBox, true)),

				// commands
				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand));
		}
	}
}
