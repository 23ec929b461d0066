/*
 * Edits MySQL connection settings in a WinForms panel with two groups, General (host, database,
 * port) and Authentication (user, password), plus an Advanced button that runs the view model's
 * advanced-options command. The text boxes bind two-way to the view model's properties. Each
 * field's link label runs the shared parameter-selection command with that field's property.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class MySqlConnectionEditor : BindingPanel
	{
		public MySqlConnectionEditor(MySqlConnectionModel viewModel, ControlFactory layoutSettings)
			: base(layoutSettings)
		{
			_viewModel = viewModel;

			InitializeComponent();
			// Binding must follow InitializeComponent, because the bindings use the controls it
			// creates.
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			ColumnStyle[] ColumnStyleFactory()
			{
				return new[]
				{
					ControlFactory.Column(ColumnWidth.MediumWidthInGroup),
					ControlFactory.ColumnFill(),
					ControlFactory.ColumnAuto()
				};
			}
			TableLayoutPanel connectionStringPanel = ControlFactory.TableLayoutEditors(ColumnStyleFactory(),
				new Control[]{ControlFactory.Label(DataBindingWizardResources.HostCaption), _serverTextBox = ControlFactory.FocusedTextBox("MySqlServer"), _serverParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)},
				new Control[]{ControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = ControlFactory.TextBox("MySqlDatabase"), _dataBaseParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)},
				new Control[]{ControlFactory.Label(DataBindingWizardResources.PortCaption), _portTextBox = ControlFactory.TextBox("MySqlPort"), _portParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)}
				);
			TableLayoutPanel authPanel = ControlFactory.TableLayoutEditors(ColumnStyleFactory(),
				new Control[]{ControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = ControlFactory.TextBox("MySqlUser"), _userParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)},
				new Control[]{ControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = ControlFactory.TextBox("MySqlPassword"), _passwordParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)}
				);
			_passwordTextBox.PasswordChar = '*';

			TableLayoutPanel advancedPanel = ControlFactory.TableLayoutEditors(
				new[]
				{
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnFill()
				}, new Control[] { _advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) });

			Controls.Add(ControlFactory.VStack(
				ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, connectionStringPanel),
				ControlFactory.Group(DataBindingWizardResources.AuthCaption, authPanel),
				advancedPanel
			));
			ResumeLayout(false);
		}

		public void BindToModel()
		{
			ClearBindings();
			// HidePassword switches the mask: true sets '*', false sets '\0', which makes WinForms
			// show the password as plain text.
			var mappings = new[]
			{
				_serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.Server),
				_dataBaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.DataBase),
				_userParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.User),
				_passwordParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.Password),
				_portParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MySqlConnectionModel.MySqlProperties.Port),
				this.Bind(_viewModel, m => m.HidePassword, (_, b) => _passwordTextBox.PasswordChar = b ? '*' : '\0'),
				_viewModel.TwoWayBind(_serverTextBox, m => m.Server, (a, b) => a.Server = b),
				_viewModel.TwoWayBind(_portTextBox, m => m.Port, (a, b) => a.Port = b),
				_viewModel.TwoWayBind(_databaseTextBox, m => m.Database, (a, b) => a.Database = b),
				_viewModel.TwoWayBind(_userTextBox, m => m.User, (a, b) => a.User = b),
				_viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (a, b) => a.Password = b),
				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
			};
			AddBindings(mappings);
		}
	}
}
