// Written for the build: the helpers the client programs (SlpMain, the maintenance utility, the
// scale driver and the advance tools) call around a SlpClient, with the members they use.
// CheckNewLicense asks SlpLicenseStore, a stand-in for the licence server that always refuses.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Which login the program asks for: the main client or the maintenance utility.
	/// </summary>
	public enum SlpLoginType
	{
		LOGIN_SLP = 0,
		SLP_LOGIN_USER
	}

	public class ClientUtils
	{
		public static Icon m_AppIcon = null;		// icon of the program's dialogs
		public static SlpClient m_SlpClient = null;	// client of the running program

		/// <summary>
		/// Shows the text of an error code.
		/// </summary>
		public static void ShowErrorMessage(SlpErrCode nErrCode)
		{
			ShowErrorMessage(nErrCode, "");
		}

		/// <summary>
		/// Shows the text of an error code followed by a detail line, when there is one.
		/// </summary>
		public static void ShowErrorMessage(SlpErrCode nErrCode, string sDetail)
		{
			string sMsg = SlpUtils.GetErrorMessage(nErrCode);
			if (!string.IsNullOrEmpty(sDetail))
			{
				sMsg += "\r\n" + sDetail;
			}
			MessageBox.Show(sMsg, theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Ends the program's message loop. The client itself is shut down by its owner.
		/// </summary>
		public static void Shutdown()
		{
			Application.Exit();
		}

		/// <summary>
		/// Points the client at its setup file and reads it, or writes one with the client defaults when there is
		/// none yet, so that LoadSetup can read it.
		/// </summary>
		public static SlpErrCode CheckClientSetup(SlpClient slpClient, string sSetupFile)
		{
			if (slpClient == null || string.IsNullOrEmpty(sSetupFile))
			{
				return SlpErrCode.InvalidParameter;
			}
			slpClient.m_sSetupFile = sSetupFile;
			if (File.Exists(sSetupFile))
			{
				return slpClient.Load(sSetupFile) ? SlpErrCode.OK : SlpErrCode.SetupLoadError;
			}
			if (!slpClient.Save())
			{
				return SlpErrCode.SetupSaveError;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Licence check. The licence server answers with the number of licences; every answer
		/// other than a granted licence refuses the start, and the refusal is shown here: the
		/// callers end the program without a message of their own.
		/// </summary>
		public static SlpErrCode CheckNewLicense(SlpClient slpClient, out int nNumLicenses)
		{
			nNumLicenses = 0;
			if (slpClient == null)
			{
				return SlpErrCode.InvalidParameter;
			}
			if (!SlpLicenseStore.RequestLicense(theApp.sSoftName, out nNumLicenses) || nNumLicenses <= 0)
			{
				nNumLicenses = 0;
				ShowErrorMessage(SlpErrCode.OperationNotAllowed, ResourceManage.GetString("No license was granted for this program."));
				return SlpErrCode.OperationNotAllowed;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Asks for user name and password until the login succeeds or the user cancels.
		/// </summary>
		public static SlpErrCode WinFormLogin(SlpClient slpClient, SlpLoginType nLoginType, int nNumLicenses)
		{
			SlpUserInfo userInfo;
			SlpErrCode nErrCode = slpClient.WinFormPreLoginInitialize(out userInfo);
			if (nErrCode != SlpErrCode.OK)
			{
				return nErrCode;
			}

			while (true)
			{
				string sUserName, sPassword;
				if (!AskLogin(slpClient.m_sUserName, out sUserName, out sPassword))
				{
					return SlpErrCode.UserCancel;
				}
				nErrCode = slpClient.UserLogin(sUserName, sPassword, false, nLoginType == SlpLoginType.SLP_LOGIN_USER);
				if (nErrCode != SlpErrCode.IncorrectPassword && nErrCode != SlpErrCode.InvalidUserName)
				{
					return nErrCode;
				}
				ShowErrorMessage(nErrCode);
			}
		}

		/// <summary>
		/// Lets the user pick one of the databases he may open and opens it.
		/// </summary>
		public static SlpErrCode SelectDb(SlpClient slpClient)
		{
			SlpArrayList aDbDefs = slpClient.GetDeptDbDefs();
			if (aDbDefs == null || aDbDefs.Count == 0)
			{
				return SlpErrCode.DbNotOpen;
			}
			ArrayList aNames = new ArrayList();
			foreach (SlpDbDef dbDef in aDbDefs)
			{
				aNames.Add(dbDef.m_sName);
			}
			ArrayList aChosen = AskList(ResourceManage.GetString("Select Database"), aNames, false);
			if (aChosen.Count == 0)
			{
				return SlpErrCode.UserCancel;
			}
			return slpClient.OpenDb(((SlpDbDef)aDbDefs[(int)aChosen[0]]).m_nId);
		}

		/// <summary>
		/// Lets the user pick scales of one model and returns their ids; empty when cancelled.
		/// </summary>
		public static ArrayList SelectScales(SlpClient slpClient, SlpScaleModel nModel, bool bMultiSelect)
		{
			ArrayList aScaleIds = new ArrayList();
			SlpArrayList aScaleSts;
			if (slpClient.GetScaleStatusList(nModel, out aScaleSts) != SlpErrCode.OK || aScaleSts == null)
			{
				return aScaleIds;
			}
			ArrayList aNames = new ArrayList();
			foreach (SlpScaleSts scaleSts in aScaleSts)
			{
				aNames.Add(scaleSts.m_sName);
			}
			foreach (int nIdx in AskList(ResourceManage.GetString("Select Scales"), aNames, bMultiSelect))
			{
				aScaleIds.Add(((SlpScaleSts)aScaleSts[nIdx]).m_nId);
			}
			return aScaleIds;
		}

		/// <summary>
		/// Translates the controls of the open windows into the chosen language.
		/// </summary>
		public static void ChangeResource()
		{
			foreach (Form form in Application.OpenForms)
			{
				form.Text = ResourceManage.GetString(form.Text);
				ResourceManage.ChangeControlText(form.Controls);
			}
		}

		/// <summary>
		/// Translates the menus of the open windows into the chosen language.
		/// </summary>
		public static void ChangeMenu()
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.Menu != null)
				{
					ResourceManage.ChangeMenuText(form.Menu.MenuItems);
				}
			}
		}

		/// <summary>
		/// The menu's host import: asks for the host file and runs the customer's host importer on
		/// it, as the scheduled host import does, with the record updates shown on progress.
		/// </summary>
		public static void DoHostImport(SlpClient slpClient, ImportProgressShow progress)
		{
			string sFilePath;
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				if (openFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				sFilePath = openFileDialog.FileName;
			}
			string sCustCode = theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper().Trim();
			SlpErrCode nErrCode = Scheduler.RunHostImport(slpClient, sCustCode, sFilePath, progress);
			if (nErrCode != SlpErrCode.OK)
			{
				ShowErrorMessage(nErrCode, sFilePath);
				return;
			}
			MessageBox.Show(ResourceManage.GetString("Process Completed."), theApp.sSoftName);
		}

		/// <summary>
		/// Reads a file of the server's folders into memory; null when it is missing or unreadable.
		/// </summary>
		public static MemoryStream GetStreamDataInServer(string sFilePath)
		{
			try
			{
				if (string.IsNullOrEmpty(sFilePath) || !File.Exists(sFilePath))
				{
					return null;
				}
				return new MemoryStream(File.ReadAllBytes(sFilePath));
			}
			catch (Exception e)
			{
				if (theApp.m_EventLog != null)
				{
					theApp.m_EventLog.LogException(e);
				}
				return null;
			}
		}

		private static bool AskLogin(string sLastUser, out string sUserName, out string sPassword)
		{
			using (Form dlg = NewDialog(ResourceManage.GetString("Login"), 300, 150))
			{
				TextBox tbUser = new TextBox();
				tbUser.SetBounds(110, 15, 170, 20);
				tbUser.Text = sLastUser;
				TextBox tbPassword = new TextBox();
				tbPassword.SetBounds(110, 45, 170, 20);
				tbPassword.PasswordChar = '*';
				Label lbUser = new Label();
				lbUser.SetBounds(10, 18, 95, 20);
				lbUser.Text = ResourceManage.GetString("User Name");
				Label lbPassword = new Label();
				lbPassword.SetBounds(10, 48, 95, 20);
				lbPassword.Text = ResourceManage.GetString("Password");
				dlg.Controls.AddRange(new Control[] { lbUser, tbUser, lbPassword, tbPassword });
				bool bOk = dlg.ShowDialog() == DialogResult.OK;
				sUserName = tbUser.Text;
				sPassword = tbPassword.Text;
				return bOk;
			}
		}

		private static ArrayList AskList(string sTitle, ArrayList aItems, bool bMultiSelect)
		{
			ArrayList aChosen = new ArrayList();
			using (Form dlg = NewDialog(sTitle, 300, 300))
			{
				ListBox lbItems = new ListBox();
				lbItems.SetBounds(10, 10, 270, 200);
				lbItems.SelectionMode = bMultiSelect ? SelectionMode.MultiExtended : SelectionMode.One;
				foreach (object item in aItems)
				{
					lbItems.Items.Add(item);
				}
				dlg.Controls.Add(lbItems);
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					foreach (int nIdx in lbItems.SelectedIndices)
					{
						aChosen.Add(nIdx);
					}
				}
			}
			return aChosen;
		}

		private static Form NewDialog(string sTitle, int nWidth, int nHeight)
		{
			Form dlg = new Form();
			dlg.Text = sTitle;
			dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
			dlg.StartPosition = FormStartPosition.CenterScreen;
			dlg.MinimizeBox = false;
			dlg.MaximizeBox = false;
			dlg.ClientSize = new Size(nWidth, nHeight);
			if (m_AppIcon != null)
			{
				dlg.Icon = m_AppIcon;
			}
			Button btOk = new Button();
			btOk.Text = ResourceManage.GetString("OK");
			btOk.DialogResult = DialogResult.OK;
			btOk.SetBounds(nWidth - 170, nHeight - 35, 75, 25);
			Button btCancel = new Button();
			btCancel.Text = ResourceManage.GetString("Cancel");
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.SetBounds(nWidth - 85, nHeight - 35, 75, 25);
			dlg.Controls.Add(btOk);
			dlg.Controls.Add(btCancel);
			dlg.AcceptButton = btOk;
			dlg.CancelButton = btCancel;
			return dlg;
		}
	}
}
