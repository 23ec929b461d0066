/*
 * Builds a PostgreSQL connection form with two groups and an Advanced button. The general group
 * holds host, database and port fields, and the authentication group holds user and password
 * fields; each field is followed by a parameter-selection link. Once the controls exist,
 * BindToModel binds each text box two-way to PostgreSqlConnectionModel. It binds each link to
 * SelectParameterCommand with the property that link targets, and the button to
 * AdvancedOptionsCommand.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PgSqlConnectionPanel : BindingPanelBase
	{
		public PgSqlConnectionPanel(PostgreSqlConnectionModel viewModel, ControlFactory ui)
			: base(ui)
		{
			this._viewModel = viewModel;
			// Must follow InitializeComponent, because the bindings refer to the controls it
			// creates.
			this.InitializeComponent();
			this.BindToModel();
		}

		/// <summary>
		/// func is called once per group so each table gets its own column-style array, and both
		/// use MediumWidthInGroup for the label column so labels line up across the two groups.
		/// </summary>
		private void InitializeComponent()
		{
			base.SuspendLayout();
			Func<ColumnStyle[]> func = delegate
			{
				int mediumWidthInGroup = LayoutConstants.MediumWidthInGroup;
				return new ColumnStyle[]
				{
					ControlFactory.Column(mediumWidthInGroup),
					ControlFactory.ColumnFill(),
					ControlFactory.ColumnAuto()
				};
			};
			TableLayoutPanel tableLayoutPanel = ControlFactory.TableLayoutEditors(func(), new Control[][]
			{
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.HostCaption),
					this._serverTextBox = ControlFactory.FocusedTextBox(null, false),
					this._serverParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.DataBaseCaption),
					this._databaseTextBox = ControlFactory.TextBox(false),
					this._dataBaseParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.PortCaption),
					this._portTextBox = ControlFactory.TextBox(false),
					this._portParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)
				}
			});
			TableLayoutPanel tableLayoutPanel2 = ControlFactory.TableLayoutEditors(func(), new Control[][]
			{
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.UserIDCaption),
					this._userTextBox = ControlFactory.TextBox(false),
					this._userParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.PasswordCaption),
					this._passwordTextBox = ControlFactory.TextBox(delegate(TextBox a)
					{
						a.Dock = DockStyle.Top;
					}, false),
					this._passwordParamLink = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption)
				}
			});
			this._passwordTextBox.PasswordChar = '*';
			TableLayoutPanel tableLayoutPanel3 = ControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				ControlFactory.ColumnAuto(),
				ControlFactory.ColumnFill()
			}, new Control[][]
			{
				new Control[] { this._advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) }
			});
			base.Controls.Add(ControlFactory.VStack(new Control[]
			{
				ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, tableLayoutPanel),
				ControlFactory.Group(DataBindingWizardResources.AuthCaption, tableLayoutPanel2),
				tableLayoutPanel3
			}));
			base.ResumeLayout(false);
		}

		public void BindToModel()
		{
			// Disposes the earlier bindings first, so calling BindToModel again does not stack a
			// second set on top of the first.
			this.ClearBindings();
			// When HidePassword is true the password shows as '*'; when it is false, PasswordChar
			// becomes '\0', which displays the text plainly.
			base.AddBindings(new IDisposable[]
			{
				this._serverParamLink.Bind(this._viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.Server),
				this._dataBaseParamLink.Bind(this._viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.DataBase),
				this._userParamLink.Bind(this._viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.User),
				this._passwordParamLink.Bind(this._viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.Password),
				this._portParamLink.Bind(this._viewModel.SelectParameterCommand, () => PostgreSqlConnectionModel.PgSqlProperties.Port),
				this.Bind(this._viewModel, (PostgreSqlConnectionModel m) => m.HidePassword, (PgSqlConnectionPanel v, bool val) => v._passwordTextBox.PasswordChar = (val ? '*' : '\0')),
				this._viewModel.TwoWayBind(this._serverTextBox, (PostgreSqlConnectionModel m) => m.Server, delegate(PostgreSqlConnectionModel m, string val)
				{
					m.Server = val;
				}),
				this._viewModel.TwoWayBind(this._portTextBox, (PostgreSqlConnectionModel m) => m.Port, delegate(PostgreSqlConnectionModel m, string val)
				{
					m.Port = val;
				}),
				this._viewModel.TwoWayBind(this._databaseTextBox, (PostgreSqlConnectionModel m) => m.Database, delegate(PostgreSqlConnectionModel m, string val)
				{
					m.Database = val;
				}),
				this._viewModel.TwoWayBind(this._userTextBox, (PostgreSqlConnectionModel m) => m.User, delegate(PostgreSqlConnectionModel m, string val)
				{
					m.User = val;
				}),
				this._viewModel.TwoWayBind(this._passwordTextBox, (PostgreSqlConnectionModel m) => m.Password, delegate(PostgreSqlConnectionModel m, string val)
				{
					m.Password = val;
				}),
				this._advancedButton.Bind(this._viewModel.AdvancedOptionsCommand)
			});
		}

		private TextBox _serverTextBox;

		private TextBox _portTextBox;

		private TextBox _databaseTextBox;

		private TextBox _userTextBox;

		private TextBox _passwordTextBox;

		private LinkLabel _serverParamLink;

		private LinkLabel _portParamLink;

		private LinkLabel _dataBaseParamLink;

		private LinkLabel _userParamLink;

		private LinkLabel _passwordParamLink;

		private Button _advancedButton;

		private readonly PostgreSqlConnectionModel _viewModel;
	}
}
