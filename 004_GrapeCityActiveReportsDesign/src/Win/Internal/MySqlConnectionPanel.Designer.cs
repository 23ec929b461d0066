using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class MySqlConnectionPanel
	{
		private System.Windows.Forms.TextBox _serverTextBox;
		private System.Windows.Forms.TextBox _portTextBox;
		private System.Windows.Forms.TextBox _databaseTextBox;
		private System.Windows.Forms.TextBox _userTextBox;
		private System.Windows.Forms.TextBox _passwordTextBox;

		private System.Windows.Forms.LinkLabel _serverParamLinkLabel;
		private System.Windows.Forms.LinkLabel _dataBaseParamLinkLabel;
		private System.Windows.Forms.LinkLabel _portParamLinkLabel;
		private System.Windows.Forms.LinkLabel _userParamLinkLabel;
		private System.Windows.Forms.LinkLabel _passwordParamLinkLabel;
		private System.Windows.Forms.Button _advancedButton;

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			System.Func<System.Windows.Forms.ColumnStyle[]> layoutColumnStyles = () => new System.Windows.Forms.ColumnStyle[]
			{
				DesignControlFactory.Column(LayoutConstants.MediumWidthInGroup),
				DesignControlFactory.ColumnFill(),
				DesignControlFactory.ColumnAuto(),
			};

			var connectionTable = DesignControlFactory.TableLayoutEditors(layoutColumnStyles(),
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.HostCaption), _serverTextBox = DesignControlFactory.FocusedTextBox("MySqlServer"), _serverParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.DataBaseCaption), _databaseTextBox = DesignControlFactory.TextBox("MySqlDatabase"), _dataBaseParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.PortCaption), _portTextBox = DesignControlFactory.TextBox("MySqlPort"), _portParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) });

			var authenticationTable = DesignControlFactory.TableLayoutEditors(layoutColumnStyles(),
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.UserIDCaption), _userTextBox = DesignControlFactory.TextBox("MySqlUser"), _userParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.PasswordCaption), _passwordTextBox = DesignControlFactory.TextBox("MySqlPassword"), _passwordParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption) });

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
