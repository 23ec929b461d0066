using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class PgSqlConnectionPanel
	{
		private System.Windows.Forms.TextBox _serverTextBox;
		private System.Windows.Forms.TextBox _portTextBox;
		private System.Windows.Forms.TextBox _databaseTextBox;
		private System.Windows.Forms.TextBox _userTextBox;
		private System.Windows.Forms.TextBox _passwordTextBox;

		private System.Windows.Forms.LinkLabel _serverParamLink;
		private System.Windows.Forms.LinkLabel _portParamLink;
		private System.Windows.Forms.LinkLabel _dataBaseParamLink;
		private System.Windows.Forms.LinkLabel _userParamLink;
		private System.Windows.Forms.LinkLabel _passwordParamLink;
		private System.Windows.Forms.Button _advancedButton;

		private void InitializeComponent()
		{
			SuspendLayout();
			System.Func<System.Windows.Forms.ColumnStyle[]> layoutColumnStyles = () => new System.Windows.Forms.ColumnStyle[]
			{
				DesignControlFactory.Column(LayoutConstants.MediumWidthInGroup),
				DesignControlFactory.ColumnFill(),
				DesignControlFactory.ColumnAuto(),
			};

			var connectionTable = DesignControlFactory.TableLayoutEditors(layoutColumnStyles(),
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.HostCaption), _serverTextBox = DesignControlFactory.FocusedTextBox("PgSqlServer"), _serverParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = DesignControlFactory.TextBox("PgSqlDataBase"), _dataBaseParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.PortCaption), _portTextBox = DesignControlFactory.TextBox("PgSqlPort"), _portParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) });

			var authenticationTable = DesignControlFactory.TableLayoutEditors(layoutColumnStyles(),
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = DesignControlFactory.TextBox("PgSqlUser"), _userParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = DesignControlFactory.TextBox("PgSqlPassword", t => t.Dock = System.Windows.Forms.DockStyle.Top), _passwordParamLink = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) });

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
			ResumeLayout(false);
		}
	}
}
