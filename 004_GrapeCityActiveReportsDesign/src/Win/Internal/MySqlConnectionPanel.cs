/*
 * Wires the MySQL connection panel's controls to a MySqlConnectionModel. Five parameter links
 * share one command, and each link names its own field. HidePassword controls whether the password
 * is masked. Five text boxes, including port, are kept in step with the model in both directions,
 * and the advanced button runs its command.
 */
using System.CodeDom.Compiler;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class MySqlConnectionPanel : BindableControl
	{
		private readonly MySqlConnectionModel _viewModel;

		public MySqlConnectionPanel(MySqlConnectionModel viewModel, DesignControlFactory ui)
			: base(ui)
		{
			_viewModel = viewModel;
			InitializeComponent();
			// The controls only exist once InitializeComponent has run, so binding must come after
			// it.
			BindToModel();
		}

		public void BindToModel()
		{
			ClearBindings();

			// Every link calls the same SelectParameterCommand, and the lambda's MySqlProperties
			// value is what sets the links apart. The password box masks with '*' when
			// HidePassword is true and shows plain text ('\0') when it is false.
			AddBindings(
				// commands
				_serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.Server),
				_dataBaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.DataBase),
				_userParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.User),
				_passwordParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.Password),
				_portParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.Port),

				// visibility
				this.Bind(_viewModel, m => m.HidePassword, (m, passwManualMode) => _passwordTextBox.PasswordChar = passwManualMode ? '*' : '\0'),

				// text
				_viewModel.TwoWayBind(_serverTextBox, m => m.Server, (t, v) => t.Server = v),
				_viewModel.TwoWayBind(_portTextBox, m => m.Port, (t, v) => t.Port = v),
				_viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (t, v) => t.Database = v),
				_viewModel.TwoWayBind(_userTextBox, m => m.User, (t, v) => t.User = v),
				_viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (t, v) => t.Password = v),
				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand));
		}
	}
}
