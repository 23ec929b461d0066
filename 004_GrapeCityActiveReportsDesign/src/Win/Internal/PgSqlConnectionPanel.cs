/*
 * Binds the PostgreSQL connection panel to a PostgreSqlConnectionModel, in the same way as the
 * MySQL panel. The parameter links feed one shared command, and each supplies a PgSqlProperties
 * value for its field. HidePassword toggles password masking. Host, port, database, user and
 * password boxes two-way bind to the matching model properties, and the advanced button runs its
 * command.
 */
using System.CodeDom.Compiler;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class PgSqlConnectionPanel : BindableControl
	{
		private readonly PostgreSqlConnectionModel _viewModel;

		public PgSqlConnectionPanel(PostgreSqlConnectionModel viewModel, DesignControlFactory ui)
			: base(ui)
		{
			_viewModel = viewModel;
			InitializeComponent();
			// BindToModel reads the controls that InitializeComponent creates, so this order is
			// required.
			BindToModel();
		}

		public void BindToModel()
		{
			ClearBindings();
			// The Port value from the port link goes through the same command as the others.
			// HidePassword false sets PasswordChar to '\0', which turns off the '*' mask that
			// InitializeComponent set.
			AddBindings(
				// link   commands
				_serverParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.Server),
				_dataBaseParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.DataBase),
				_userParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.User),
				_passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.Password),
				_portParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.Port),

				// visibility
				this.Bind(_viewModel, m => m.HidePassword, (m, passwManualMode) => _passwordTextBox.PasswordChar = passwManualMode ? '*' : '\0'),

				// Bind top text box 
				_viewModel.TwoWayBind(_serverTextBox, m => m.Server, (t, v) => t.Server = v),
				_viewModel.TwoWayBind(_portTextBox, m => m.Port, (t, v) => t.Port = v),
				_viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (t, v) => t.Database = v),
				// Bind bottom texbox
				_viewModel.TwoWayBind(_userTextBox, m => m.User, (t, v) => t.User = v),
				_viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (t, v) => t.Password = v),
				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand));
		}
	}
}
