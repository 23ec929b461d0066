/*
 * Starts the maintenance program. Main reads i-Support.cfg from the startup folder, checks the
 * setup and the license, and refuses to start while a process named SlpMain runs in lite or
 * stand-alone mode. It then logs the user in, retrying when the server can't be reached, and runs
 * a ConfigManager form. One SlpClient instance is handed to ClientUtils, NotifyNoServer and
 * ConfigManager, so they all share its state. The steps run in order: setup check, setup load,
 * license, login, form. DoChangeDb lets the user pick another database when login reports that the
 * database couldn't be opened.
 */
namespace SlpMaintUtility
{
	using System;
	using System.Drawing;
	using System.Data;
	using System.Diagnostics;
	using System.Windows.Forms;


	using Teltavik.Slp;
	using Teltavik.Slp.AppLogic;
	using Teltavik.Slp.Setup;
	using Teltavik.Slp.Utils;
	using Teltavik.Slp.Resource;
	using Teltavik.Slp.SlpClientTools;
	using Teltavik.Slp.SlpAdvanceTools;
	using SlpApp = Teltavik.Slp.SlpApp;


	/// <summary>
	/// Main runs ConfigManager rather than an instance of this form; the form itself only sets its
	/// icon and title.
	/// </summary>
	public class SlpMaintUtility : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SlpMaintUtility()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlpMaintUtility));
            this.SuspendLayout();
            // 
            // SlpMaintUtility
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SlpMaintUtility";
            this.Text = "SlpMaintUtility";
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			SlpApp.theApp.IsLiteVersion();
			SlpApp.theApp.IsSilkVersion();
			System.Resources.ResourceManager resSler = new System.Resources.ResourceManager(typeof(SlpMaintUtility));

			// This icon is later given to the NotifyNoServer dialog.
			ClientUtils.m_AppIcon = new Icon(Application.StartupPath + "\\i-Support.ico");
			SlpClient slpc = new SlpClient();
			slpc.EnableDbSupport = true;
			slpc.m_sTitle = "i-Support";
			bool bShutdownClient = false;
			// Failed setup steps throw ApplicationException, which the first catch reports as
			// SetupLoadError. That catch also sets bShutdownClient, so slpc.Shutdown and slpc.Save
			// run at the end.
			try
			{
				string sSetupFile = Application.StartupPath + "\\" + "i-Support.cfg";
				SlpErrCode code = ClientUtils.CheckClientSetup(slpc, sSetupFile);
				if (code != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(code);
					ClientUtils.Shutdown();
					// ClientUtils.Shutdown has already run here. The throw still leads to a second
					// error message and the final Shutdown and Save.
					throw new System.ApplicationException("CheckClientSetup invalid.");
				}
				code = slpc.LoadSetup(sSetupFile);
				if (code != SlpErrCode.OK)
				{
					// The client's own error text is shown when it has one, otherwise the generic
					// message for the code; the login loop and DoChangeDb follow the same pattern.
					if (slpc.m_sLastError != "")
					{
						MessageBox.Show(slpc.m_sLastError, SlpApp.theApp.sSoftName);
					}
					else
					{
						ClientUtils.ShowErrorMessage(code);
					}
					ClientUtils.Shutdown();
					throw new System.ApplicationException("LoadSetup invalid.");
				}
				int leftDays=0;
				// leftDays is filled by the license check, passed to the login, and tested for -3
				// when login fails.
				SlpErrCode restrictCode = ClientUtils.CheckNewLicense(slpc,out leftDays);
				switch (restrictCode)
				{
					case SlpErrCode.OK:
					// SkipActivation continues exactly like OK; only the event-log entry after
					// login tells them apart.
					case SlpErrCode.SkipActivation:
						// remote setting are only searched in SlpMain, SlpMaintUtility is incompatible
						Process[] pstStandAlone	= Process.GetProcessesByName("SlpMain");

                        // The lite check is tried first, and the stand-alone check only when lite
                        // is off. Both exit through return inside the try, which skips the final
                        // Shutdown and Save.
                        if (SlpApp.theApp.m_bIsLiteVersion)
						{
							if (pstStandAlone.Length!=0)
							{
                                MessageBox.Show(ResourceManage.GetString("You cannot run ScaleLink Pro 5 Lite and Maintenance Utility at the same time. Please close the other program and try again."), SlpApp.theApp.sSoftName);
								slpc.Shutdown();
								Application.Exit();
								return;
							}
						}
						else if (SlpApp.theApp.m_bStandAlone)
						{
							if (pstStandAlone.Length != 0)
							{
                                MessageBox.Show(ResourceManage.GetString("You cannot run ScaleLink Pro 5 and Maintenance Utility at the same time. Please close the other program and try again."), SlpApp.theApp.sSoftName);

								slpc.Shutdown();
								Application.Exit();
								return;
							}
						}

						bool bRetry = true;
						bool bChangeDbOK = false;
						// Only ServerConnectError or ERR_LICENSE_SERVER_OPEN_FAILED, with the user choosing
						// retry in NotifyNoServer, runs the login again. Each pass starts with
						// bRetry cleared.
						while (bRetry)
						{
							// Clearing bRetry first means only the server-error branch can set it
							// back and repeat the loop.
							bRetry = false;
							ClientUtils.m_SlpClient = slpc;
							// m_SlpClient is assigned before every login attempt, so ClientUtils
							// works with this client on each pass.
							code = ClientUtils.WinFormLogin(slpc, SlpLoginType.SLP_LOGIN_USER, leftDays);

							switch (code)
							{
								case SlpErrCode.OK:
									bChangeDbOK = true;
									break;
								case SlpErrCode.DbOpenError:
								case SlpErrCode.DbNotOpen:
									// ERR_PASSWORD_EXPIRED from DoChangeDb is not OK, so it also
									// shuts down here, with no message shown.
									if (DoChangeDb(slpc) != SlpErrCode.OK)
									{
										ClientUtils.Shutdown();
										return;
									}
									else
									{
										bChangeDbOK = true;
									}
									break;
								case SlpErrCode.DbFormatBad:
								case SlpErrCode.ERR_PASSWORD_EXPIRED:
									ClientUtils.Shutdown();
									return;
								case SlpErrCode.ServerConnectError:
								case SlpErrCode.ERR_LICENSE_SERVER_OPEN_FAILED:
                                    //if no server ,will show user a form;
                                    //this form can reconnect or change to another slpserver
                                    NotifyNoServer ns = new NotifyNoServer();
                                    ns.m_SlpClient = slpc;
                                    ns.Icon = ClientUtils.m_AppIcon;
                                    ns.ShowDialog();
                                    // m_bRetry is read after the modal dialog closes. The dialog
                                    // may have pointed slpc at another server before the next
                                    // attempt.
                                    bRetry = ns.m_bRetry;
                                    if (!bRetry) //user chose ignore
                                    {
                                        ClientUtils.Shutdown();
                                        return;
                                    }
                                    break;

								default:
									if (slpc.m_sLastError != "")
									{
										MessageBox.Show(slpc.m_sLastError, SlpApp.theApp.sSoftName);
									}
									else if (leftDays == -3)  // internal error in SELicense.
									{
                                        MessageBox.Show("Internal error in SELicense. I failed in the deletion of the license key.", SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
									else
									{
										ClientUtils.ShowErrorMessage(code);
									}
									ClientUtils.Shutdown();
									return;
							}
						}

						if (restrictCode == SlpErrCode.SkipActivation)
						{
                            SlpApp.theApp.m_EventLog.LogMessage(string.Format(@"Skip the license authentication. (AppName={0}, Country={1})", SlpApp.theApp.m_sAppName, SlpUtils.GetCountryName(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)));
						}

						// if db changed, save language info.
						if (!slpc.IsLocalHost)
						{
							ClientUtils.ChangeResource();
						}

						// The last database index is stored as text for the user, e.g. index 2
						// becomes "2".
						slpc.SetUserProperty(slpc.m_sUserName, slpc.m_nLastDbIdx.ToString());
						
						// Run form;
						ConfigManager dlgMaint = new ConfigManager();
						dlgMaint.m_SlpClient = slpc;
						// Every path that leaves the loop without returning has set bChangeDbOK to
						// true.
						dlgMaint.b_showChangeDB = bChangeDbOK;
						if (!slpc.m_bIsRemoteServer)
						{
							// With a local server the form runs only when ShowPrevProcess returns
							// false; a remote server skips this check.
							if (!ConfigManager.ShowPrevProcess())
							{
								Application.Run(dlgMaint);
							}
						}
						else
						{
							Application.Run(dlgMaint);
						}
						// This is set even when ShowPrevProcess stops the form from running.
						bShutdownClient = true;
						break;
					// Other license results shut down without a message here, and bShutdownClient
					// stays false, so Save is skipped.
					default:
						ClientUtils.Shutdown();
						break;
				}
				
			}
			catch (System.ApplicationException ae)
			{
				ClientUtils.ShowErrorMessage(SlpErrCode.SetupLoadError, "MainForm.Load(Application Exception):" + ae.Message + Environment.NewLine);

				bShutdownClient = true;
			}
			catch (Exception e)
			{ // for all unexpected errors.
				ClientUtils.ShowErrorMessage(SlpErrCode.SetupLoadError, "MainForm.Load:" + e.Message + Environment.NewLine + e.StackTrace);

				bShutdownClient = true;
			}
			// This is reached after the form ends or after a caught exception; earlier returns
			// inside the try never get here.
			if (bShutdownClient)
			{
				slpc.Shutdown();
				slpc.Save();
			}
		}



		/// <summary>
		/// Returns SelectDb's code unchanged after showing a message for it. UserCancel shows the
		/// InvalidUserName message, OK and ERR_PASSWORD_EXPIRED show nothing, and any other code
		/// shows the client error text or the DbNotOpen message.
		/// </summary>
		static SlpErrCode DoChangeDb(SlpClient slpc)
		{
			// just select db
			SlpErrCode code;
			code = ClientUtils.SelectDb(slpc);
			switch (code)
			{
				case SlpErrCode.UserCancel:
					ClientUtils.ShowErrorMessage(SlpErrCode.InvalidUserName);
					break;
				case SlpErrCode.OK:
				case SlpErrCode.ERR_PASSWORD_EXPIRED:
					break;
				default:
					if (slpc.m_sLastError != "")
					{
						MessageBox.Show(slpc.m_sLastError, SlpApp.theApp.sSoftName);
					}
					else
					{
						ClientUtils.ShowErrorMessage(SlpErrCode.DbNotOpen);
					}
					break;
			}
			return code;
		}
	}
}
