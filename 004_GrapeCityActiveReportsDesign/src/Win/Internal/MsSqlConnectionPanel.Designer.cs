using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class MsSqlConnectionPanel
	{
		private System.Windows.Forms.TextBox _serverTextBox;
		private System.Windows.Forms.TextBox _databaseTextBox;
		private System.Windows.Forms.TextBox _userTextBox;
		private System.Windows.Forms.TextBox _passwordTextBox;

		private System.Windows.Forms.LinkLabel _serverParamLinkLabel;
		private System.Windows.Forms.LinkLabel _databaseParamLinkLabel;
		private System.Windows.Forms.LinkLabel _userParamLink;
		private System.Windows.Forms.LinkLabel _passwordParamLink;
		private System.Windows.Forms.Button _advancedButton;

		private System.Windows.Forms.RadioButton _windowsRadioButton;
		private System.Windows.Forms.RadioButton _sqlRadioButton;

		private void InitializeComponent()
		{
			SuspendLayout();

			System.Func<System.Windows.Forms.ColumnStyle[]> layoutColumnStyles = () => new System.Windows.Forms.ColumnStyle[]
			{
				DesignControlFactory.Column(LayoutConstants.MediumWidthInGroup),
				DesignControlFactory.ColumnPercent(100),
				DesignControlFactory.ColumnAuto()
			};

			var connectionTable = DesignControlFactory.TableLayoutEditors(layoutColumnStyles(),
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.ServerCaption), _serverTextBox = DesignControlFactory.FocusedTextBox("MsSqlServer"), _serverParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = DesignControlFactory.TextBox("MsSqlDataBase"), _databaseParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) });

			var authenticationTable = DesignControlFactory.TableLayoutEditors(layoutColumnStyles(),
				new Control[]
				{
					DesignControlFactory.Label(DataBindingWizardResources.TypeCaption),
					new TableLayoutPanel { Margin = new System.Windows.Forms.Padding(0), Height = 32, Dock = System.Windows.Forms.DockStyle.Fill, ColumnStyles =
					{
						DesignControlFactory.ColumnPercent(25),
						DesignControlFactory.ColumnPercent(75)
					},
					Controls =
					{
						{ (_sqlRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.AuthSQLCaption)), 0, 0 },
						{ (_windowsRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.AuthWIndowsCaption)), 1, 0 },
					}}
				},
			   new Control[] { DesignControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = DesignControlFactory.TextBox("MsSqlUser"), _userParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = DesignControlFactory.TextBox("MsSqlPassword"), _passwordParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) });

			_passwordTextBox.PasswordChar = '*';

			var advancedButtonTable = DesignControlFactory.TableLayoutEditors(new System.Windows.Forms.ColumnStyle[]
			{
				DesignControlFactory.ColumnAuto(),
				DesignControlFactory.ColumnFill(),
			},
			   new Control[] { _advancedButton = DesignControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) });

			var mainTable =
				DesignControlFactory.VStack(
					DesignControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, connectionTable),
					DesignControlFactory.Group(DataBindingWizardResources.AuthCaption, authenticationTable),
					advancedButtonTable);

			Controls.Add(mainTable);
			ResumeLayout(true);
		}
	}
}
