/*
 * Runs as a tray application with no main window. Main builds a ServerHost, Start sets up the tray
 * icon, its menu, two timers and a socket server, and Application.Run then pumps messages until
 * the Exit item calls Application.Exit. The client, the menu items and the server-stopped flag are
 * static and are shared with the ScaleStatus dialog. TestServer checks the Windows service and
 * logs in when the service is running, or drops the client when it is not. CheckScaleStatus sets
 * the tray icon from the connection state of the enabled scales. The scale timer pings scales and
 * tallies how long each one stays offline for notification emails. Several failure paths set
 * m_SlpClient to null, so each user of the client checks it first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Teltavik.Slp;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using SlpApp = Teltavik.Slp.SlpApp;

namespace SlpServerHost
{
	public class ServerHost
	{
		/// <summary>
		/// A null value means there is no usable connection. LoginToHost creates a client when it
		/// is null, and TestServer, CheckScaleStatus and LoginToHost set it back to null on
		/// failure.
		/// </summary>
		public static SlpClient m_SlpClient = null;

		/// <summary>
		/// This flag is set after the first attempt whether or not InitializeRemoting succeeded, so
		/// later logins skip remoting setup.
		/// </summary>
		private static bool m_bInitRemoting = false;

		/// <summary>
		/// Holds one entry per scale that is currently offline. The entry's m_sName is the scale
		/// name and its m_nValue counts consecutive offline scale-timer ticks.
		/// </summary>
		public static SlpArrayList m_scaleOfflineCount = new SlpArrayList();
		/// <summary>
		/// Offline time taken from the first OfflineScaleCheck email definition. It stays 0 until
		/// such a definition is found.
		/// </summary>
		public static int m_nEmailCheckTime = 0;

		private static NotifyIcon serverHostIcon = new NotifyIcon();
		private ServerStatus m_DlgServer = new ServerStatus();
		private ScaleStatus m_DlgScale;
		public static System.Windows.Forms.Timer m_ErrorTimer = new System.Windows.Forms.Timer();
		public static System.Windows.Forms.Timer m_ScaleTimer = new System.Windows.Forms.Timer();
		public static bool m_bIfError = false;
		/// <summary>
		/// Starts true, so the stop icon shows until TestServer first finds the service running.
		/// </summary>
		public static bool m_bServerStop = true;
		/// <summary>
		/// Counts the early scale-timer ticks. After four ticks, or once the server is seen
		/// running, the timer switches to the configured check interval.
		/// </summary>
		public static int m_nStartupCnt = 0;

		private static System.Drawing.Icon m_NormalIcon = new System.Drawing.Icon(typeof(ServerHost), "SysTrayIcon.ico");
		private static System.Drawing.Icon m_ErrorIcon = new System.Drawing.Icon(typeof(ServerHost), "ScaleError.ico");
		private static System.Drawing.Icon m_StopServerIcon = new System.Drawing.Icon(typeof(ServerHost), "ServerStop.ico");

		private ContextMenu serverHostMenu = new System.Windows.Forms.ContextMenu();
		public static MenuItem menuItemScaleStatus;
		public static MenuItem menuItemServerStatus;
		public static MenuItem menuItemExit;

		private static SocketServerForPricerEslLicense m_SocketServer = new SocketServerForPricerEslLicense();
		public ServerHost()
		{
			SlpApp.theApp.IsSilkVersion();
			// When FirstTime.slp exists, the normal and error icons are disposed and replaced with
			// their lite versions. The stop icon is kept.
			if (File.Exists(Path.Combine(Application.StartupPath, "FirstTime.slp")))
			{
				//replace ico to lite
				m_NormalIcon.Dispose();
				m_ErrorIcon.Dispose();
				m_NormalIcon = new System.Drawing.Icon(typeof(ServerHost), "SysTrayIcon_Lite.ico");
				m_ErrorIcon = new System.Drawing.Icon(typeof(ServerHost), "ScaleError_Lite.ico");
			}
		}

		public void Start()
		{
			//Initialize the settings
			serverHostIcon.Icon = m_NormalIcon;
			serverHostIcon.Text = ResourceManage.GetString("SLPServer");

			menuItemScaleStatus = new MenuItem(ResourceManage.GetString("Scale Status"));
			menuItemScaleStatus.Click += new System.EventHandler(this.menuItemScaleStatus_Click);
			serverHostMenu.MenuItems.Add(menuItemScaleStatus);

			menuItemServerStatus = new MenuItem(ResourceManage.GetString("Server Status"));
			menuItemServerStatus.Click += new System.EventHandler(this.menuItemServerStatus_Click);
			serverHostMenu.MenuItems.Add(menuItemServerStatus);

			menuItemExit = new MenuItem(ResourceManage.GetString("Exit"));
			menuItemExit.Click += new System.EventHandler(this.serverHostMenu_Exit);
			serverHostMenu.MenuItems.Add(menuItemExit);

			serverHostIcon.ContextMenu = serverHostMenu;
			serverHostIcon.Visible = true;

			// The error timer refreshes the tray icon every 10 s. The scale timer first fires
			// after 15 s.
			m_ErrorTimer.Interval = 10000;
			m_ErrorTimer.Tick += new EventHandler(m_ErrorTimer_Tick);
			m_ErrorTimer.Enabled = true;
			m_ErrorTimer.Start();

			m_ScaleTimer.Interval = 15000;
			m_ScaleTimer.Tick += new System.EventHandler(this.m_ScaleTimer_Tick);
			m_ScaleTimer.Enabled = true;
			m_ScaleTimer.Start();
			m_nStartupCnt = 0;

			// TestServer runs first because it is what logs in, and TestScale returns at once
			// while m_SlpClient is null.
			TestServer();

			TestScale();
			//start pricerEsl License Activation Socket server
			m_SocketServer.Start();
		}
	
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			ServerHost serverHost = new ServerHost();
			serverHost.Start();

			// Application.Run has no form here, so the process keeps running until the Exit
			// handler calls Application.Exit.
			Application.Run();
		}

		private void serverHostMenu_Exit(object sender, System.EventArgs e)
		{
			if (SlpApp.theApp.m_EventLog != null)
			{
				// Deletes and recreates a trigger file under Logs, whose name comes from the event
				// log object.
				File.Delete(Application.StartupPath + "\\Logs\\" + SlpApp.theApp.m_EventLog.ServiceServerHostTrigger);
				File.Create(Application.StartupPath + "\\Logs\\" + SlpApp.theApp.m_EventLog.ServiceServerHostTrigger);
			}

			if (m_SlpClient != null)
			{
				m_SlpClient.Shutdown();
			}
			//stop pricerEsl License Activation Socket server
			m_SocketServer.Stop();

			serverHostIcon.Visible = false;
			Application.Exit();
		}

		private static int GetPortNoFromFile()
		{
			// The default of 50203 is kept when the file is missing or reading or converting it
			// throws. An empty file gives ReadLine null, and Convert.ToInt32 turns null into 0.
			int nPortNo = 50203;
			string sFileName = SlpApp.theApp.m_sWorkDirectory + "\\PortNo.slp";
			if (!File.Exists(sFileName))
			{
				return nPortNo;
			}

			StreamReader sr = null;
			try
			{
				sr = new StreamReader(sFileName);
				nPortNo = Convert.ToInt32(sr.ReadLine());
			}
			catch
			{
            }
			finally
			{
				if (sr != null)
					sr.Close();
			}
			return nPortNo;
		}

		/// <summary>
		/// The port argument is always replaced by the value from PortNo.slp. Returns true only
		/// when every step ends in OK. On failure m_SlpClient is null.
		/// </summary>
		public static bool LoginToHost(string sServerHost,int nServerPort)
		{
			if (m_SlpClient == null)
			{
				m_SlpClient = new SlpClient();
			}

			m_SlpClient.EnableDbSupport = false;
			SlpErrCode err = SlpErrCode.OK;
            // A port of 0 from an empty file fails the test below, so the client keeps its
            // existing port.
            nServerPort = GetPortNoFromFile();
			try
			{
				// An empty host string keeps the host already set on the client.
				if (sServerHost != "")
					m_SlpClient.m_sServerHost = sServerHost;

				if (nServerPort > 0)
					m_SlpClient.m_nServerPort = nServerPort;

				if (!m_bInitRemoting)
				{
					err =m_SlpClient.InitializeRemoting();
					m_bInitRemoting = true;
				}
				if (err !=  SlpErrCode.OK)
				{
					{
						m_SlpClient = null;
						return false;
					}
				}

				SlpUserInfo uInfo;
				err = m_SlpClient.WinFormPreLoginInitialize(out uInfo);
				if (err == SlpErrCode.OK)
				{
					// Logs in under the fixed name ServerHost with an empty password. Since err is
					// overwritten here, the return value reflects this login result.
					err =m_SlpClient.UserLogin("ServerHost","",true);
				}
				else
				{
					m_SlpClient = null;
					return false;
				}
				m_SlpClient.RefreshSetup();
			}

			catch (Exception ex)
			{
				// Any exception is logged, the client is dropped and the method returns false.
				if (SlpClient.m_EventLog != null)
				{
					SlpClient.m_EventLog.LogException(ex);
				}
				
				m_SlpClient = null;
				err = SlpErrCode.InternalSoftError;
			}

			return (err == SlpErrCode.OK);
		}

		private void menuItemServerStatus_Click(object sender, System.EventArgs e)
		{
			// Closing the scale dialog runs its Closing handler, which re-enables Scale Status and
			// shuts down a logged-in client.
			if (m_DlgScale != null)
			{
				m_DlgScale.Close() ;
			}
            menuItemScaleStatus.Enabled = true;

            menuItemServerStatus.Enabled = false;

			m_DlgServer.RefreshStatus();
			m_DlgServer.Show();
		}
		private void menuItemScaleStatus_Click(object sender, System.EventArgs e)
		{
            try
            {
                // The service state is checked on each click, so a stopped service shows a message
                // and the dialog is not opened.
                TestServer();
                if (m_bServerStop)
                {
                    MessageBox.Show(ResourceManage.GetString("MsgServerConnectError"), SlpApp.theApp.sSoftName);
                    return;
                }


                m_DlgServer.Hide();

                menuItemServerStatus.Enabled = true;

                menuItemScaleStatus.Enabled = false;

                //Multi-language need Login if no login
                if (m_SlpClient == null || m_SlpClient.m_nSessionId == -1)
                {
                    // The login result is ignored, and the dialog opens even if the login failed.
                    LoginToHost("", 0);
                }

                // A new dialog is built on every click. Any earlier one is closed by the Server
                // Status handler.
                m_DlgScale = new ScaleStatus();
                m_DlgScale.RefreshScale();
                m_DlgScale.Show();
            }
            catch (Exception ex)
            {
                if (SlpClient.m_EventLog != null)
                {
                    SlpClient.m_EventLog.LogException(ex);
                }
            }
           
		}
		private void m_ErrorTimer_Tick(object sender, EventArgs e)
		{
			CheckScaleStatus();
		}
		
		private void m_ScaleTimer_Tick(object sender, EventArgs e)
		{
            // The timer stays off during the tick so that login, pinging and email cannot overlap
            // with another tick. Each branch and the catch switch it back on.
            m_ScaleTimer.Enabled = false;
			//Check server is running
			TestServer();
			try
			{
				if ((SlpApp.theApp.theSetup != null) && (SlpApp.theApp.theSetup.m_GeneralSettings.m_bCheckScaleStatus == true))
				{
					// Example: with the service down at startup, ticks one to four at 15 s each
					// raise the count to 4. On the fifth tick the interval becomes 60000 ×
					// m_nCheckScaleTime ms, for example 300000 ms for 5 minutes. A running server
					// switches the interval at once.
					if (m_nStartupCnt >= 4 || !m_bServerStop)
					{
						m_nStartupCnt = 4;
						m_ScaleTimer.Interval = 60000 * SlpApp.theApp.theSetup.m_GeneralSettings.m_nCheckScaleTime;
					}
					else
					{
						++m_nStartupCnt;
					}

					if (!m_bServerStop)
					{
						// If there is no OfflineScaleCheck definition, m_nEmailCheckTime keeps its
						// previous value.
						foreach (SlpEmailDef emailDef in SlpApp.theApp.theSetup.m_Emails.m_aEmailDefList)
						{
							if (emailDef.m_nTrigger == (int)SlpEmailTrigger.OfflineScaleCheck)
							{
								m_nEmailCheckTime = emailDef.m_nOfflineTime;
								break;
							}
						}
                        //Update scale status
                        TestScale();
						// If TestScale's status check set m_SlpClient to null, the resulting
						// exception in SendEmailforOffline is caught and logged there.
						SendEmailforOffline();
					}
                    m_ScaleTimer.Enabled = true;
				}
				else
				{
					//in case just uninstalled and restart server
					if (m_SlpClient != null)
					{
						// With setup missing or scale checking turned off, the client is shut down
						// on each tick but stays assigned, and the interval is left unchanged.
						m_SlpClient.Shutdown();
					}
                    m_ScaleTimer.Enabled = true;  
				}
			}
			catch (Exception ex)
			{
				if (SlpClient.m_EventLog != null)
				{
					SlpClient.m_EventLog.LogException(ex);
				}
				m_ScaleTimer.Enabled = true;
			}

		}

		/// <summary>
		/// Updates the offline tally from the current status list, which includes disabled scales,
		/// then mails the scales that meet the threshold. Example with a 5-minute check interval:
		/// an offline time of 10 is greater than 5, so a scale must be offline for 3 ticks in a
		/// row; an offline time of 5 needs 2 ticks. An offline time of 0 mails every offline scale
		/// after its first tick. The mail goes out again on every tick while the condition holds.
		/// </summary>
		private void SendEmailforOffline()
		{
			try
			{
				int nInterval = SlpApp.theApp.theSetup.m_GeneralSettings.m_nCheckScaleTime;
				SlpArrayList m_scaleStsList;
				m_SlpClient.GetScaleStatusListNoLogin(out m_scaleStsList);
				foreach (SlpScaleSts scaleSts in m_scaleStsList)
				{
					if (!scaleSts.m_bIsConnected)
					{
						bool bFouned = false;
						foreach (SlpFieldValue field in m_scaleOfflineCount)
						{
							if (field.m_sName == scaleSts.m_sName)
							{
								// An offline scale that is already tallied gains one tick.
								field.m_nValue++;
								bFouned = true;
								break;
							}
						}
						if (bFouned == false)
						{
							SlpFieldValue field = new SlpFieldValue();
							field.m_sName = scaleSts.m_sName;
							field.m_nValue = 1;
							// A newly offline scale enters the tally with a count of 1.
							m_scaleOfflineCount.Add(field);
						}
					}
					else
					{
						foreach (SlpFieldValue field in m_scaleOfflineCount)
						{
							if (field.m_sName == scaleSts.m_sName)
							{
								// A connected scale leaves the tally, so its count starts again
								// from 1 if it drops later. The break right after Remove ends the
								// loop before the changed list is read again.
								m_scaleOfflineCount.Remove(field);
								break;
							}
						}
					}
				}
				
				if (m_nEmailCheckTime == 0)
				{
					if (m_scaleOfflineCount.Count > 0)
					{
						StringBuilder sb= new StringBuilder();
						sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") +"\t\t\tFollowing scale(s) are OFFLINE" + "over " + m_nEmailCheckTime.ToString() + " minute(s).\r\n");
						int nCount = 0;
						bool bMailFlag = false;
						foreach (SlpFieldValue field in m_scaleOfflineCount)
						{
							sb.Append("\t" + field.m_sName + "\r\n");
							nCount++;
							bMailFlag = true;
						}
						sb.Append("\r\n");
						sb.Append("Total: " + nCount.ToString() + "  Scale(s).");
						String Subject = " Scale Offline";
						if (bMailFlag)
						{
							SlpApp.theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.OfflineScaleCheck,Subject,sb.ToString());
						}
						
					}
				}
				else
				{
					if (m_nEmailCheckTime > nInterval)
					{
						if (m_scaleOfflineCount.Count > 0)
						{
							bool bMailFlag = false;
							StringBuilder sb= new StringBuilder();
							sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") +"\t\t\tFollowing scale(s) are OFFLINE" + "over " + m_nEmailCheckTime.ToString() + " minute(s).\r\n");
							int nCount = 0;
							foreach (SlpFieldValue field in m_scaleOfflineCount)
							{
								// In this branch an offline scale is listed only after 3
								// consecutive ticks. If no scale qualifies, bMailFlag stays false
								// and no mail is sent.
								if (field.m_nValue >= 3)
								{
									sb.Append("\t" + field.m_sName + "\r\n");
									nCount++;
									bMailFlag = true;
								}

							}
							sb.Append("\r\n");
							sb.Append("Total: " + nCount.ToString() + "  Scale(s).");
							String Subject = " Scale Offline";
							if (bMailFlag)
							{
								SlpApp.theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.OfflineScaleCheck,Subject,sb.ToString());
							}
						}
					}
					else
					{
						if (m_scaleOfflineCount.Count > 0)
						{
							bool bMailFlag = false;
							StringBuilder sb= new StringBuilder();
							sb.Append(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") +"\t\t\tFollowing scale(s) are OFFLINE" + "over " + m_nEmailCheckTime.ToString() + " minute(s).\r\n");
							int nCount = 0;
							foreach (SlpFieldValue field in m_scaleOfflineCount)
							{
								// In this branch an offline scale is listed after 2 consecutive
								// ticks.
								if (field.m_nValue >= 2)
								{
									sb.Append("\t" + field.m_sName + "\r\n");
									nCount++;
									bMailFlag = true;
								}
							}
							sb.Append("\r\n");
							sb.Append("Total: " + nCount.ToString() + "  Scale(s).");
							String Subject = " Scale Offline";
							if (bMailFlag)
							{
								SlpApp.theApp.theSetup.m_Emails.SendNotifyMail(SlpEmailTrigger.OfflineScaleCheck,Subject,sb.ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (SlpClient.m_EventLog != null)
				{
					SlpClient.m_EventLog.LogException(ex);
				}
			}
		}

		/// <summary>
		/// The service name depends on the Silk version flag. If that service is not installed,
		/// reading Status throws, and the catch treats the server as stopped.
		/// </summary>
		public static void TestServer()
		{
			try
			{
				ServiceController serverStatus;
				if (SlpApp.theApp.m_bIsSilkVersion)
				{
					serverStatus = new ServiceController("MT800Service");
				}
				else
				{
					serverStatus = new ServiceController("Slp5Service");
				}
				
				if (serverStatus != null)
					if (serverStatus.Status.Equals(ServiceControllerStatus.Running))
					{
						m_bServerStop = false;
						//Multi-language need Login if not login
						if (m_SlpClient == null || m_SlpClient.m_nSessionId == -1)
						{
							LoginToHost("", 0);
						}
					}
					else
					{
						m_bServerStop = true;
						// Dropping the client here makes every other path see that there is no
						// connection.
						m_SlpClient = null;
					}

			}
			catch(Exception ex)
			{
				if (SlpClient.m_EventLog != null)
				{
					SlpClient.m_EventLog.LogException(ex);
				}
				m_bServerStop = true;
				m_SlpClient = null;
			}
			// Only the stop icon is set here. Switching back to the normal or error icon is left
			// to CheckScaleStatus.
			if (m_bServerStop)
			{
				serverHostIcon.Icon = m_StopServerIcon;
			
			}
		}

		private void TestScale()
		{
			if (m_SlpClient == null)
			{
				return;
			}
			// All three menu items are locked while the ping and status check run, then re-enabled
			// after the try, because the catch absorbs any failure. The early return above leaves
			// them unchanged.
			menuItemScaleStatus.Enabled = false;

			menuItemServerStatus.Enabled = false;

			menuItemExit.Enabled = false;
			try
			{
				//comms test;
				ArrayList aScale = new ArrayList();
				SlpArrayList m_scaleStsList;
				m_SlpClient.GetScaleStatusListNoLogin(out m_scaleStsList);
				foreach(SlpScaleSts scaleSts in m_scaleStsList)
				{
					if (scaleSts.m_bIsEnabled)
					{
						aScale.Add(scaleSts.m_nId);
					}
				}
				//send ping to scale		
				if (aScale.Count > 0)
				{
					int nRequestId;
					ArrayList aCmd = new ArrayList();
					SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSendNonDb,0,0,0);
					aCmd.Add(cmd);
					// The return value and nRequestId are not used, and nothing waits for this
					// request.
					m_SlpClient.RequestScaleOp(aScale,aCmd,out  nRequestId);
				}

				// The status is read straight after the request is sent, so it shows the scale
				// states as they are at that moment.
				CheckScaleStatus();
			}
			catch(Exception ex)
			{
				if (SlpClient.m_EventLog != null)
				{
					SlpClient.m_EventLog.LogException(ex);
				}
			}
			finally
			{
				if (m_SlpClient != null)
				{
					// Shutdown runs on every path, but the client object stays assigned. Later
					// users rely on the session-id check to log in again.
					m_SlpClient.Shutdown();
				}
			}
			menuItemScaleStatus.Enabled = true;

			menuItemServerStatus.Enabled = true;

			menuItemExit.Enabled = true;
		}


		/// <summary>
		/// Picks the tray icon. The stop icon shows when there is no client or the server is
		/// stopped. The error icon shows when any enabled scale is disconnected, and disabled
		/// scales are ignored. The normal icon shows otherwise, including when the list is empty.
		/// On an exception the client is set to null and the icon is left as it was.
		/// </summary>
		public static void CheckScaleStatus()
		{
			try
			{
				if (m_SlpClient == null || m_bServerStop)
				{
					serverHostIcon.Icon = m_StopServerIcon;
					return;
				}

				m_bIfError = false;
				SlpArrayList m_scaleStsList;
				m_SlpClient.GetScaleStatusListNoLogin(out m_scaleStsList);
				foreach(SlpScaleSts scaleSts in m_scaleStsList)
				{
					if (scaleSts.m_bIsEnabled)
					{
						if (!scaleSts.m_bIsConnected)
						{
							m_bIfError = true;
							break;
						}
					}
				}
				if (m_bIfError == false)
				{
					serverHostIcon.Icon = m_NormalIcon;
				}
				else
				{
					serverHostIcon.Icon = m_ErrorIcon;

				}
			}
			catch (Exception ex)
			{
				if (SlpClient.m_EventLog != null)
				{
					SlpClient.m_EventLog.LogException(ex);
				}
				m_SlpClient = null;
			}
		}
	}
}
