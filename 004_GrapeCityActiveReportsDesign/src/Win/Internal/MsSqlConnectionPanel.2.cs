/*
 * Builds a connection editor panel with server and database fields, an authentication choice with
 * user and password fields, and an advanced options button. The constructor stores the view model,
 * creates the controls, then binds them. Text boxes are bound both ways to model properties. Radio
 * buttons, parameter links and the button invoke model commands.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using static GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class MsSqlConnectionPanel : BindingPanel
	{
		public MsSqlConnectionPanel(MsSqlConnectionModel viewModel, ControlFactory ctrlBuilder)
			:base(ctrlBuilder)
		{
			// The view model must be set before BindToModel runs, because the bindings read it and
			// attach to the controls that InitializeComponent creates.
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			var columns = new Func<ColumnStyle[]>(() => new[] { Column(ColumnWidth.MediumWidthInGroup), ColumnPercent(100), ColumnAuto() });
			var generalGroup = Group(
				DataBindingWizardResources.GeneralGroupTitle,
				TableLayoutEditors(columns(),
					new Control[] { Label(DataBindingWizardResources.ServerCaption), _serverTextBox = FocusedTextBox("MsSqlServer", default), _serverParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption) },
					new Control[] { Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = TextBox("MsSqlDataBase"), _databaseParamLinkLabel = Link(DataBindingWizardResources.SelectParameterCaption) }
				));

			var authGroup = Group(DataBindingWizardResources.AuthCaption, TableLayoutEditors(columns(),
				new Control[] { Label(DataBindingWizardResources.TypeCaption),
					new TableLayoutPanel{Margin = new Padding(0),Height = 32, Dock = DockStyle.Fill,
						ColumnStyles = {ColumnPercent(25), ColumnPercent(75) },
						Controls = { { _sqlRadioButton = RadioButton(DataBindingWizardResources.AuthSQLCaption), 0, 0 },
							{ _windowsRadioButton = RadioButton(DataBindingWizardResources.AuthWIndowsCaption), 1, 0 } } } },
				new Control[] { Label(DataBindingWizardResources.UserIDCaption), _userTextBox = TextBox("MsSqlUser"), _userParamLink = Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = TextBox("MsSqlPassword"), _passwordParamLink = Link(DataBindingWizardResources.SelectParameterCaption) }
				));
			_passwordTextBox.PasswordChar = '*';
			var bottomPanel = TableLayoutEditors(new[] { ColumnAuto(), ColumnFill() },
				new Control[] { _advancedButton = WideButton(DataBindingWizardResources.AdvancedCaption) });


			Controls.Add(VStack(generalGroup, authGroup, bottomPanel));
			ResumeLayout(true);
		}

		public void BindToModel()
		{
			ClearBindings();
			AddBindings(
				this.Bind(_viewModel, m => m.IsWindowsAuth, (ctrl, val) =>
				{
					// Windows authentication disables the user and password boxes, and SQL
					// authentication enables them again.
					if(val)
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
					// Both radio buttons are set from the model so that exactly one of them is
					// checked.
					_windowsRadioButton.Checked = _viewModel.IsWindowsAuth;
					_sqlRadioButton.Checked = !_windowsRadioButton.Checked;
				}),
				this.Bind(_viewModel, m => m.HidePassword, (ctrl, val) => _passwordTextBox.PasswordChar = val ? '*' : '\0'),

				_windowsRadioButton.Bind(_viewModel.SelectWindowsAuth),
				_sqlRadioButton.Bind(_viewModel.SelectSqlAuth),

				_serverParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Server),
				_databaseParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.DataBase),
				_userParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.User),
				_passwordParamLink.Bind(_viewModel.SelectParameterCommand, () => MsSqlProperties.Password),

				_viewModel.TwoWayBind(_serverTextBox, m => m.Server, (ctrl, val) => ctrl.Server = val, new TextBoxAdapter(_serverTextBox, true)),
				_viewModel.TwoWayBind(_databaseTextBox, m => m.DataBase, (ctrl, val) => ctrl.DataBase = val, new TextBoxAdapter(_databaseTextBox, true)),
				_viewModel.TwoWayBind(_userTextBox, m => m.User, (ctrl, val) => ctrl.User = val, new TextBoxAdapter(_userTextBox, true)),
				_viewModel.TwoWayBind(_passwordTextBox, m => m.Password, (ctrl, val) => ctrl.Password = val, new TextBoxAdapter(_passwordTextBox, true)),

				_advancedButton.Bind(_viewModel.AdvancedOptionsCommand)
				);
		}
	}
}
