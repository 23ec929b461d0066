/*
 * Builds a PostgreSQL connection settings page with host, database, port, user and password text
 * boxes, each paired with a parameter-selection link, plus an advanced-options button, and ties it
 * all to a PostgreSqlConnectionStep view model. The text boxes are two-way bound to the matching
 * model properties. Every link runs the same SelectParameterCommand, and each passes a key naming
 * the field it serves.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// PostgreSQL connection settings page
	/// </summary>
	internal partial class PostgresSettingsView : BindingPanelBase
	{
		public PostgresSettingsView(PostgreSqlConnectionStep viewModel, BindingContext parent) : base(parent)
		{
			// The view model must be stored before BindToModel runs, because every binding there
			// reads it.
			_viewModel = viewModel;
			InitializeComponent();
			// Binding comes after InitializeComponent, since the bindings use the control fields
			// that method assigns.
			BindToModel();
		}

		/// <summary>
		/// The password box starts masked with '*'. The HidePassword binding then takes over the
		/// mask.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();

			ColumnStyle[] Cols()=> new[]
			{
				Ui.Column(GroupWidth.MediumWidthInGroup),
				Ui.ColumnFill(),
				Ui.ColumnAuto()
			};
			TableLayoutPanel connectionStringGroup = Ui.TableLayoutEditors(Cols(), new Control[][]
			{
				new Control[] { Ui.Label(DataBindingWizardResources.HostCaption), _serverTextBox = Ui.FocusedTextBox(), _serverParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { Ui.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = Ui.TextBox(), _dataBaseParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { Ui.Label(DataBindingWizardResources.PortCaption), _portTextBox = Ui.TextBox(), _portParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption) },
			});

			TableLayoutPanel authGroup = Ui.TableLayoutEditors(Cols(), new Control[][]
			{
				new Control[] { Ui.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = Ui.TextBox(), _userParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { Ui.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = Ui.TextBox(a => a.Dock = DockStyle.Top), _passwordParamLink = Ui.Link(DataBindingWizardResources.SelectParameterCaption) },
			});
			_passwordTextBox.PasswordChar = '*';
			
			TableLayoutPanel editorAdvanced = Ui.TableLayoutEditors(new[] { Ui.ColumnAuto(), Ui.ColumnFill() }, new Control[][]
			{
				new[] { _advancedButton = Ui.WideButton(DataBindingWizardResources.AdvancedCaption) },
			});

			Controls.Add(
				Ui.VStack(Ui.Group(DataBindingWizardResources.GeneralGroupTitle, connectionStringGroup),
					Ui.Group(DataBindingWizardResources.AuthCaption, authGroup),
					editorAdvanced
				)
			);

			ResumeLayout(false);
		}

		/// <summary>
		/// Sets bindings to model.
		/// </summary>
		public void BindToModel()
		{
			// Existing bindings are cleared first, so that calling this method again rebinds the
			// page rather than adding bindings on top.
			ClearBindings();
			// When HidePassword is true the mask is '*'. When it is false the mask is '\0', which
			// shows the password as plain text in a WinForms TextBox.
			AddBindings(
				//View bindings
				_serverParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionStep.PgSqlProperties.Server),
				_dataBaseParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionStep.PgSqlProperties.DataBase),
				_userParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionStep.PgSqlProperties.User),
				_passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionStep.PgSqlProperties.Password),
				_portParamLink.Bind(_viewModel.SelectParameterCommand, () => PostgreSqlConnectionStep.PgSqlProperties.Port),

				this.Bind(_viewModel, m => m.HidePassword
					, (_, hide) => _passwordTextBox.PasswordChar = hide ? '*' : '\0'),

				//Model bindings
				_viewModel.TwoWayBind(_serverTextBox, m => m.Server, (a, b) => a.Server = b),
				_viewModel.TwoWayBind(_portTextBox, m => m.Port, (a, b) => a.Port = b),
				_viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (a, b) => a.Database = b),
				_viewModel.TwoWayBind(_userTextBox, m => m.User, (a, b) => a.User = b),
				_viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (a, b) => a.Password = b),

				//Commands
				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand)

			);
		}
	}
}
