/*
 * Starts the main window and opens its child editors. The load handler checks the client setup and
 * licence, then refuses to run beside a conflicting utility process. It runs a login loop that can
 * retry, then prepares resources, weekly transaction archiving, log compaction and the
 * scale-status timer. Two timers drive the alarm label: one polls CheckAlarmStatus, which sets
 * m_bHaveAlarm, and the other blinks the label while that flag stays set. Each Do* method builds a
 * child form, gives it the shared m_SlpClient and the tables it needs, and opens it with ShowForm,
 * logging any exception and showing InternalSoftError instead of letting it escape.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using Teltavik.Slp;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.SlpAdvanceTools;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using SlpApp = Teltavik.Slp.SlpApp;

namespace SlpMain
{
    public partial class MainForm : FormEx, IParentForm
    {
        /// <summary>
        /// Startup runs in a fixed order: the setup check, the licence check, LoadSetup, the
        /// process check, login, then initialisation. Setup and LoadSetup failures show a message,
        /// call Shutdown and throw ApplicationException, which the first catch below reports again
        /// before it closes the form. Licence, process and login failures return without throwing.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {
            try
            {
				SlpApp.theApp.IsLiteVersion();
				SlpApp.theApp.IsSilkVersion();

				// Setting both the minimum and maximum size to the current size keeps layout from
				// resizing the picture box.
				pictureBox1.MaximumSize = pictureBox1.Size;
				pictureBox1.MinimumSize = pictureBox1.Size;

				// Change the MDI background because the white background was not fit.
				MdiClient client = GetMdiClient(this);
				// GetMdiClient can return null, and then the MDI area keeps its default
				// background.
				if (client != null)
				{
					client.BackColor = this.BackColor;
					client.Invalidate();
				}

				ClientUtils.m_AppIcon = this.Icon;

				m_SlpClient = new SlpClient();
				m_SlpClient.EnableDbSupport = true;

				// The path is built from the startup folder, and the same path is used by
				// CheckClientSetup here and by LoadSetup below.
				string sSetupPath = Application.StartupPath + "\\" + "SlpMain.cfg";
				SlpErrCode nResult = ClientUtils.CheckClientSetup(m_SlpClient, sSetupPath);
				// Any result other than OK ends startup here. The user then sees this message and
				// a second internal-error message from the ApplicationException catch.
				if (nResult != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nResult);
					ClientUtils.Shutdown();
					throw new System.ApplicationException("CheckClientSetup invalid.");
				}

				int nNumLicenses;
				// nNumLicenses is used later: it goes to WinFormLogin, and the default login
				// branch checks it for -3.
				SlpErrCode nLicenseResult = ClientUtils.CheckNewLicense(m_SlpClient, out nNumLicenses);
				// Only OK and SkipActivation go on to load the setup. Any other licence result
				// reaches the default case, which shuts down and returns without a message.
				switch (nLicenseResult)
				{
					case SlpErrCode.OK:
					case SlpErrCode.SkipActivation:		// ライセンス認証のスキップ
						nResult = m_SlpClient.LoadSetup(sSetupPath);
						if (nResult != SlpErrCode.OK)
						{
							// The client's own last-error text is shown in place of the generic
							// message for the code whenever it is not empty.
							if (m_SlpClient.m_sLastError != "")
							{
								MessageBox.Show(m_SlpClient.m_sLastError, SlpApp.theApp.sSoftName);
							}
							else
							{
								ClientUtils.ShowErrorMessage(nResult);
							}
							ClientUtils.Shutdown();
							throw new System.ApplicationException("LoadSetup invalid.");
						}

						OperatingSystem osi = Environment.OSVersion;
						// Logs only the major and minor numbers, for example "OS version:6.1".
						SlpClient.m_EventLog.LogMessage(string.Format("OS version:{0}.{1}", osi.Version.Major.ToString(), osi.Version.Minor.ToString()));

                        // ScaleLink Pro 5 Maintenance Utilityの起動をブロック
						Process[] lstProcess = Process.GetProcessesByName("i-Support");
						// The lite edition refuses to start while the named process runs.
						// Otherwise only the standalone edition checks, and any other
						// configuration starts regardless of that process.
						if(SlpApp.theApp.m_bIsLiteVersion) {
							// ScaleLink Pro 5 Lite起動中は、ScaleLink Pro 5 と　Maintenance Utilityは起動できない
							if(lstProcess.Length != 0) {
								MessageBox.Show(ResourceManage.GetString("You cannot run ScaleLink Pro 5 Lite and Maintenance Utility at the same time. Please close the other program and try again."), SlpApp.theApp.sSoftName);
								this.m_SlpClient.Shutdown();
								Application.Exit();	// Shutdown()では、MessageLoopを終了できないので、ここでアプリケーションに終了を依頼する
								return;
							}
						} else if( SlpApp.theApp.m_bStandAlone ) {
							// ScaleLink Pro 5 Standaloneのみ、Maintenance Utility起動中は、ScaleLink Pro5 と　Maintenance Utilityは起動できない
							if(lstProcess.Length != 0) {
								MessageBox.Show(ResourceManage.GetString("You cannot run ScaleLink Pro 5 and Maintenance Utility at the same time. Please close the other program and try again."), SlpApp.theApp.sSoftName);
								this.m_SlpClient.Shutdown();
								Application.Exit();	// Shutdown()では、MessageLoopを終了できないので、ここでアプリケーションに終了を依頼する
								return;
							}
						}

						// Login loop
						bool bErrEncountered = false;
						// The loop makes one WinFormLogin call unless the no-server dialog asks to
						// retry. A successful DoChangeDb leaves bErrEncountered false and ends the
						// loop without calling WinFormLogin again.
						bool bRetry = true;
						while (bRetry)
						{
							// Cleared at the top of each pass so that only the no-server branch
							// can request another pass.
							bRetry = false;
							nResult = ClientUtils.WinFormLogin(m_SlpClient, SlpLoginType.LOGIN_SLP, nNumLicenses);
							switch (nResult)
							{
								case SlpErrCode.DbNotOpen:
								case SlpErrCode.DbOpenError:
									// Any result from DoChangeDb other than OK, including
									// UserCancel, counts as a login failure.
									if (DoChangeDb() != SlpErrCode.OK)
										bErrEncountered = true;
									break;

								case SlpErrCode.UserCancel:
								case SlpErrCode.ERR_PASSWORD_EXPIRED:
									bErrEncountered = true;
									break;

								// For a server or licence-server connection failure, the user
								// chooses in the dialog; if they choose not to retry, startup
								// fails.
								case SlpErrCode.ServerConnectError:
                                case SlpErrCode.ERR_LICENSE_SERVER_OPEN_FAILED:
									using (NotifyNoServer dlgNotifyNoServer = new NotifyNoServer())
									{
										dlgNotifyNoServer.m_SlpClient = m_SlpClient;
										dlgNotifyNoServer.Icon = this.Icon;
										dlgNotifyNoServer.ShowDialog();
										bRetry = dlgNotifyNoServer.m_bRetry;
										if (bRetry == false)
											bErrEncountered = true;
									}
									break;

								case SlpErrCode.OK:
									break;

								// For any other login result, the client's last error text is
								// preferred, then a fixed message when nNumLicenses is -3, and
								// otherwise the standard text for the code.
								default:
									if (m_SlpClient.m_sLastError != "")
									{
										MessageBox.Show(m_SlpClient.m_sLastError, SlpApp.theApp.sSoftName);
									}
									else if (nNumLicenses == -3)
									{
										MessageBox.Show("Internal error in SELicense. I failed in the deletion of the license key.", SlpApp.theApp.sSoftName, 
											MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
									else
									{
										ClientUtils.ShowErrorMessage(nResult);
									}
									bErrEncountered = true;
									break;
							}
						}
						// On a login failure the form is hidden with DisableShowFormControls
						// rather than closed, the client is shut down, and none of the
						// initialisation below runs.
						if (bErrEncountered == true)
						{
							DisableShowFormControls();
							ClientUtils.Shutdown();
							return;
						}

						// 「ライセンス認証のスキップ」のログを記録
						if (nLicenseResult == SlpErrCode.SkipActivation)
						{
							SlpApp.theApp.m_EventLog.LogMessage(string.Format("Skip the license authentication. (AppName={0}, Country={1})",
								SlpApp.theApp.m_sAppName, SlpUtils.GetCountryName(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)));
						}

						RefreshAllowPricerESL();

						// Resources and menus are swapped only when the client is not on the local
						// host, but control texts are refreshed in both cases.
						if (m_SlpClient.IsLocalHost == false)
						{
							ClientUtils.ChangeResource();
							ClientUtils.ChangeMenu();
						}
						ResourceManage.ChangeControlText(this.Controls);
						m_SlpClient.SetNet4ImageDirPath();
						m_SlpClient.SetUni8ImageDirPath();
						m_SlpClient.SetUni10ImageDirPath();

						// If there is a stand-alone, I do the lock of a file.
						if (SlpApp.theApp.m_bStandAlone == true && SlpApp.theApp.theSetup.m_GeneralSettings.m_aDataPermissions.GetSetting(137) == true)
						{
							// Runs in standalone mode with data permission 137 set. Transactions
							// are zipped at most once per calendar day, and only on days whose
							// DayOfWeek number is at least m_nStartDayOfWeek. For example, with a
							// start day of 3, Wednesday to Saturday qualify, while Sunday (0) to
							// Tuesday do not.
							DateTime dateTimeToday = System.DateTime.Now;
							object oSetup;
							SlpErrCode nResultGetSetup = m_SlpClient.GetSetupObject(SlpSetupType.GeneralSettings, true, out oSetup);
							if (nResultGetSetup != SlpErrCode.OK)
							{
								ClientUtils.ShowErrorMessage(nResultGetSetup);
								// Returning here skips the LockSetupObject call at the end of this
								// block and all remaining startup work, including the status timer
								// and report setup.
								return;
							}
							SlpGeneralSetup settingGeneral = (SlpGeneralSetup)oSetup;

							// if the zip time, I change the start.
							if ((int)dateTimeToday.DayOfWeek >= settingGeneral.m_nStartDayOfWeek)
							{
								// The stored run date is compared as a "yyyy-MM-dd" string, so a
								// second start on the same day finds it equal and skips the zip.
								if (dateTimeToday.Date.ToString("yyyy-MM-dd") != settingGeneral.m_sRunTranDate)
								{
									// Do the zip of transaction file.
									SlpUtils.DoZipTransactionData();

									// update the settings
									settingGeneral.m_sRunTranDate = dateTimeToday.Date.ToString("yyyy-MM-dd");
									// The wait cursor covers only the write of the updated general
									// settings.
									Cursor.Current = Cursors.WaitCursor;
									m_SlpClient.PutSetupObject(SlpSetupType.GeneralSettings, settingGeneral);
									Cursor.Current = Cursors.Default;
								}
							}

							m_SlpClient.LockSetupObject(SlpSetupType.GeneralSettings, false);
						}
						// Stores the last database index as a string property of the logged-in
						// user.
						m_SlpClient.SetUserProperty(m_SlpClient.m_sUserName, m_SlpClient.m_nLastDbIdx.ToString());

						RefreshMessageEnabledCount();

						ImportXml();

						SetLogoImage();

						// The alarm label stays hidden until CheckAlarmStatus finds a scale with
						// an alarm.
						labelAlarm.Visible = false;

						// Log files are compacted in every mode; sales transaction data is
						// compacted only in standalone mode.
						m_SlpClient.CompactAllLogFile();
						if (SlpApp.theApp.m_bStandAlone)
							m_SlpClient.CompactSalesTransData();

						// Timer run to check scale status.
						timerCheckScaleStatus.Enabled = true;

						// ReportControlの設定
                        ReportLogControl.GetInstance().MySlpClient = this.m_SlpClient;
						// MySlpClient is assigned on the shared instance before Initialize is
						// called on it.
						ReportLogControl.GetInstance().Initialize();

                        ResetSelectedNode(true);

						break;

					// Any licence result other than OK or SkipActivation ends up here.
					default:
						ClientUtils.Shutdown();
						return;
				}
            }
            catch (System.ApplicationException app)
            {
                // Setup failures thrown above arrive here after their own message and Shutdown;
                // this shows one more message and closes the form.
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, "MainForm.Load(Application Exception):" + app.Message + System.Environment.NewLine);
                Close();
            }
            catch (System.Exception x)
            {
                // Unexpected exceptions add the stack trace to the message before the form closes.
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, "MainForm.Load:" + x.Message + System.Environment.NewLine + x.StackTrace);
                Close();
            }
        }  // End of MainForm_Load 

        /// <summary>
        /// Used after a failed login: it hides the form and removes its border instead of closing
        /// it.
        /// </summary>
        private void DisableShowFormControls()
        {
            this.Visible = false;
            this.FormBorderStyle = FormBorderStyle.None;
        }

        #region "Message functions"

        /// <summary>
        /// Rebuilds the list of message tables shown to the user: every supported table from
        /// ExtraMsg1 through GroupName in enum order, leaving out GroupName when
        /// IsNzAust is set. The loop relies on those ids being contiguous in the enum.
        /// </summary>
        private void RefreshMessageEnabledCount()
        {
            // Clearing first keeps repeated calls from adding duplicate table ids.
            m_aEnabledMessages.Clear();
            for (SlpDataTableId nSlpDataTableId = SlpDataTableId.ExtraMsg1; nSlpDataTableId <= SlpDataTableId.GroupName; nSlpDataTableId++)
            {
                if (m_SlpClient.IsDataViewSupported(nSlpDataTableId) == true)
                {
                    if (SlpUtils.IsNzAust == false || nSlpDataTableId != SlpDataTableId.GroupName)
                    {
                        m_aEnabledMessages.Add(nSlpDataTableId);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Called by the status timer. The flag is reset on every call and set if any scale reports
        /// an alarm. If GetScaleStatusList fails or returns no alarm, both the blink timer and the
        /// label turn off.
        /// </summary>
        public void CheckAlarmStatus()
        {
            // Get status
            m_bHaveAlarm = false;
            SlpArrayList status;
            if (m_SlpClient.GetScaleStatusList(out status) == SlpErrCode.OK)
            {
                foreach (SlpScaleSts aaa in status)
                {
                    if (aaa.m_bHasAlarm)
                    {
                        m_bHaveAlarm = true;
                    }
                }
            }

            // Set status to label
            timerAlarm.Enabled = m_bHaveAlarm;
            // The label is shown at once when an alarm exists; timerAlarm then blinks it.
            labelAlarm.Visible = m_bHaveAlarm;
        }

        private void timerCheckScaleStatus_Tick(object sender, System.EventArgs e)
        {
            CheckAlarmStatus();
        }  // end of timerCheckScaleStatus_Tick 

        private void timerAlarm_Tick(object sender, System.EventArgs e)
        {
            // Blinks the label only while the flag is set. Once CheckAlarmStatus clears the flag,
            // it also stops this timer and hides the label.
            if (m_bHaveAlarm)
                labelAlarm.Visible = !labelAlarm.Visible;
        }  // end of timerAlarm_Tick 

        private void labelAlarm_Click(object sender, System.EventArgs e)
        {
            // Clicking the alarm label opens the scale communications monitor.
            DoNetworkStatus();
        } // end of labelAlarm_Click 

        /// <summary>
        /// Returns the SelectDb result unchanged and shows the matching message. An expired
        /// password is reported with the code for another database, and a cancel shows nothing. The
        /// login loop treats any result other than OK as a failure.
        /// </summary>
        private SlpErrCode DoChangeDb()
        {
            SlpErrCode nResult = ClientUtils.SelectDb(m_SlpClient);
            switch (nResult)
            {
                case SlpErrCode.ERR_PASSWORD_EXPIRED:
                    ClientUtils.ShowErrorMessage(SlpErrCode.ERR_PASSWORD_EXPIRED_OTHER_DB);
                    break;

                case SlpErrCode.OK:
                    break;

                case SlpErrCode.UserCancel:
                    break;

                default:
                    if (m_SlpClient.m_sLastError != "")
                    {
                        MessageBox.Show(m_SlpClient.m_sLastError, SlpApp.theApp.sSoftName);
                    }
                    else
                    {
                        ClientUtils.ShowErrorMessage(SlpErrCode.DbNotOpen);
                    }
                    break;
            }

            return nResult;
        } // end of DoChangeDb 

        private void DoNetworkStatus()
        {
            try
            {
                // The monitor gets the shared client before ShowForm opens it, and any failure is
                // logged and reported as InternalSoftError.
                ScaleCommsMonitor dlgScaleNetwork = new ScaleCommsMonitor();
                dlgScaleNetwork.m_SlpClient = m_SlpClient;
                ShowForm(dlgScaleNetwork);
            }
            catch (System.Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoNetworkStatus 

        #region PLU List functions

        /// <summary>
        /// Clears PluSummary, then gives the PLU list form the PLU table along with the preset
        /// configuration, key, default layout and layout assignment tables.
        /// </summary>
        private void DoAddModDelPlus()
        {
            try
            {
                m_SlpClient.PluSummary = null;
                PluListForm dlgPlu = new PluListForm();
                dlgPlu.m_SlpClient = m_SlpClient;
                dlgPlu.m_tablePlus = m_SlpClient.GetTable(SlpDataTableId.PLU);
                dlgPlu.m_tablePresetConfig = m_SlpClient.GetTable(SlpDataTableId.Net4PresetKeyConfig);
                dlgPlu.m_tablePresetKey = m_SlpClient.GetTable(SlpDataTableId.Net4PresetKeys);
                dlgPlu.m_tablePresetDefLayout = m_SlpClient.GetTable(SlpDataTableId.Net4PresetDefLayout);	// CHG NAV
                dlgPlu.m_tableDefLayoutAssign = m_SlpClient.GetTable(SlpDataTableId.Net4DefLayoutAssign);	// CHG NAV

                ShowForm(dlgPlu);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoAddModDelPlus 

        #endregion

        #region Core PLU functions

        /// <summary>
        /// Picks one of three price-change forms. PriceChangeEmz is used when a WMAI system type
        /// exists and general setting 1 is off. Otherwise PriceChangeZone is used when price zones
        /// are on and zone field 62 is included. Otherwise PriceChangeSingle is used. Only the last
        /// branch clears PluSummary before reading it. In every branch an empty summary shows a
        /// message, calls ResetSelectedNode and opens no form.
        /// </summary>
        private void DoPriceChange()
        {
            try
            {
                if (SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.WMAI)
                    && !SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(1))
                {
                    PriceChangeEmz frmPrice = new PriceChangeEmz();

                    Cursor.Current = Cursors.WaitCursor;
                    frmPrice.m_aPluSummary = m_SlpClient.PluSummary;
                    Cursor.Current = Cursors.Default;

                    frmPrice.m_nCurrentIdx = 0;

                    frmPrice.m_tablePlus = m_SlpClient.GetTable(SlpDataTableId.PLU);
                    // Loads the four price master tables, which must be consecutive ids starting
                    // at PriceMaster2.
                    for (int nCnt = 0; nCnt < 4; nCnt++)
                        frmPrice.m_aTablePriceMaster[nCnt] = m_SlpClient.GetTable((SlpDataTableId)((int)SlpDataTableId.PriceMaster2 + nCnt));
                    frmPrice.m_SlpClient = m_SlpClient;

                    // The count is checked only after the tables are assigned, so with no PLUs the
                    // form is built but never shown.
                    if (frmPrice.m_aPluSummary.Count <= 0)
                    {
                        MessageBox.Show(ResourceManage.GetString("No PLU Exists in database!"), SlpApp.theApp.sSoftName);
                        ResetSelectedNode();
                        return;
                    }

                    ShowForm(frmPrice);
                }
                else if (SlpApp.theApp.theSetup.m_GeneralSettings.IsPriceZonesEnabled &&
                    SlpApp.theApp.theSetup.m_GeneralSettings.m_aZoneFields.Contains(62))
                {
					// メモ欄1が、プライスゾーンに含まれる設定のとき、プライスゾーン対応のプライスチェンジリストを開く
                    PriceChangeZone dlgPrice = new PriceChangeZone();

                    Cursor.Current = Cursors.WaitCursor;
                    dlgPrice.m_aPluSummary = m_SlpClient.PluSummary;
                    Cursor.Current = Cursors.Default;

                    dlgPrice.m_nCurrentIdx = 0;
                    dlgPrice.m_tablePlus = m_SlpClient.GetTable(SlpDataTableId.PLU);
                    dlgPrice.m_tablePriceZone = m_SlpClient.GetTable(SlpDataTableId.PriceZone);
                    dlgPrice.m_SlpClient = m_SlpClient;

                    if (dlgPrice.m_aPluSummary.Count <= 0)
                    {
                        MessageBox.Show(ResourceManage.GetString("No PLU Exists in database!"), SlpApp.theApp.sSoftName);
                        ResetSelectedNode();
                        return;
                    }

                    ShowForm(dlgPrice);
                }
                else
                {
                    // This is the only price-change branch that clears PluSummary before reading
                    // it into the form.
                    m_SlpClient.PluSummary = null;
                    PriceChangeSingle dlgPrice = new PriceChangeSingle();

                    Cursor.Current = Cursors.WaitCursor;
                    dlgPrice.m_aPluSummary = m_SlpClient.PluSummary;
                    Cursor.Current = Cursors.Default;

                    dlgPrice.m_nCurrentIdx = 0;
                    dlgPrice.m_tablePlus = m_SlpClient.GetTable(SlpDataTableId.PLU);
                    dlgPrice.m_SlpClient = m_SlpClient;

                    dlgPrice.m_bSetFocusePrice = false;

                    if (dlgPrice.m_aPluSummary.Count <= 0)
                    {
                        MessageBox.Show(ResourceManage.GetString("No PLU Exists in database!"), SlpApp.theApp.sSoftName);
                        ResetSelectedNode();
                        return;
                    }

                    ShowForm(dlgPrice);
                }
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        #endregion

        #region Campaigns

        /// <summary>
        /// Reads the whole campaign table into a DataTable before opening the form. If Get fails,
        /// the error code is shown and no form opens.
        /// </summary>
        private void DoCampaigns()
        {
            try
            {
                SelectTableCampaign dlgCampaigns = new SelectTableCampaign();

                // 起動時の処理を高速化（PLUのPreReadを止める）
                Cursor.Current = Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList tempAry = m_SlpClient.PluSummary;
                Cursor.Current = Cursors.Default;

                dlgCampaigns.m_SlpClient = m_SlpClient;
                dlgCampaigns.m_table = m_SlpClient.GetTable(SlpDataTableId.Campaigns);
                DataTable dataCampaign;
                // The form needs both the table object and its data, so a failed read stops here
                // rather than opening an empty form.
                SlpErrCode nResult = dlgCampaigns.m_table.Get(out dataCampaign);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgCampaigns.m_dataTable = dataCampaign;

                ShowForm(dlgCampaigns);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoCampaigns 

        /// <summary>
        /// Opens the shared batch list form in list-only mode; DoBatchMode opens the same form in
        /// batch-mode-only mode.
        /// </summary>
        private void DoBatchPriceChanges()
        {
            try
            {
                BatchListForm dlgBatchList = new BatchListForm();
                dlgBatchList.m_SlpClient = m_SlpClient;
                dlgBatchList.m_nBatchListMode = BatchListForm.BatchListMode.BatchListOnlyMode;

                ShowForm(dlgBatchList);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoBatchPriceChanges 

        /// <summary>
        /// Same form as DoBatchPriceChanges, but in BatchModeOnlyMode.
        /// </summary>
        private void DoBatchMode()
        {
            try
            {
                BatchListForm dlgBatchList = new BatchListForm();
                dlgBatchList.m_SlpClient = m_SlpClient;
                dlgBatchList.m_nBatchListMode = BatchListForm.BatchListMode.BatchModeOnlyMode;

                ShowForm(dlgBatchList);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        #endregion

        #region Keyboards functions

        /// <summary>
        /// Gives the form the keyboard table, its key table and the data read from the keyboard
        /// table. Preset key settings come from SlpClient.m_Setup, whereas DoSrPreset takes them
        /// from SlpApp.theApp.theSetup.
        /// </summary>
        private void DoKeyboards()
        {
            try
            {
                AssignKeyboards dlgKeyboards = new AssignKeyboards();

                // 起動時の処理を高速化（PLUのPreReadを止める）
                Cursor.Current = Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList tempAry = m_SlpClient.PluSummary;
                Cursor.Current = Cursors.Default;

                dlgKeyboards.m_SlpClient = m_SlpClient;
                dlgKeyboards.m_table = m_SlpClient.GetTable(SlpDataTableId.Keyboard);
                dlgKeyboards.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.KeyboardKeys);
                DataTable dataKybo;
                // A failed read shows the error code and opens no form.
                SlpErrCode nResult = dlgKeyboards.m_table.Get(out dataKybo);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgKeyboards.m_dataTable = dataKybo;

                dlgKeyboards.m_PresetKeySettings = SlpClient.m_Setup.m_PresetKeySettings;

                ShowForm(dlgKeyboards);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoKeyboards 

        #endregion

        #region Memo Presets reference

        /// <summary>
        /// Same pattern as DoKeyboards, using the memo preset table and with no key table or preset
        /// key settings.
        /// </summary>
        private void DoMemoPresets()
        {
            try
            {
                AssignMemoPresets dlgMemoPresets = new AssignMemoPresets();

                // 起動時の処理を高速化（PLUのPreReadを止める）
                Cursor.Current = Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList tempAry = m_SlpClient.PluSummary;
                Cursor.Current = Cursors.Default;

                dlgMemoPresets.m_SlpClient = m_SlpClient;
                dlgMemoPresets.m_table = m_SlpClient.GetTable(SlpDataTableId.MemoPresets);
                DataTable dataTable;
                SlpErrCode nResult = dlgMemoPresets.m_table.Get(out dataTable);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgMemoPresets.m_dataTable = dataTable;

                ShowForm(dlgMemoPresets);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoMemoPresets 
        #endregion

        #region WMAI Memo Presets reference

        /// <summary>
        /// Same as DoMemoPresets, but it uses the WMAI memo preset table and the
        /// AssignWMAIMemoPresets form.
        /// </summary>
        private void DoWMAIMemoPresets()
        {
            try
            {
                AssignWMAIMemoPresets dlgMemoPresets = new AssignWMAIMemoPresets();

                // 起動時の処理を高速化（PLUのPreReadを止める）
                Cursor.Current = Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList tempAry = m_SlpClient.PluSummary;
                Cursor.Current = Cursors.Default;

                dlgMemoPresets.m_SlpClient = m_SlpClient;
                dlgMemoPresets.m_table = m_SlpClient.GetTable(SlpDataTableId.WMAIMemoPresets);
                DataTable dataTable;
                SlpErrCode nResult = dlgMemoPresets.m_table.Get(out dataTable);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgMemoPresets.m_dataTable = dataTable;

                ShowForm(dlgMemoPresets);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoWMAIMemoPresets 
        #endregion

        #region Index Preset functions

        /// <summary>
        /// SlpUtils.IsUseCategoryKeys picks the category preset tables or the index preset tables,
        /// for both the main table and its key table. The same form class is used in both cases.
        /// </summary>
        private void DoIndexPreset()
        {
            try
            {
                AssignIndexPresets dlgIndexPresets = new AssignIndexPresets();

                // 起動時の処理を高速化（PLUのPreReadを止める）
                Cursor.Current = Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList tempAry = m_SlpClient.PluSummary;
                Cursor.Current = Cursors.Default;

                dlgIndexPresets.m_SlpClient = m_SlpClient;
                if (SlpUtils.IsUseCategoryKeys == true)
                {
                    dlgIndexPresets.m_table = m_SlpClient.GetTable(SlpDataTableId.CategoryPresets);
                    dlgIndexPresets.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.CategoryPresetKeys);
                }
                else
                {
                    dlgIndexPresets.m_table = m_SlpClient.GetTable(SlpDataTableId.IndexPresets);
                    dlgIndexPresets.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.IndexPresetKeys);
                }
                DataTable dataIndex;
                // The data is read from whichever main table was chosen above.
                SlpErrCode nResult = dlgIndexPresets.m_table.Get(out dataIndex);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgIndexPresets.m_dataTable = dataIndex;

                ShowForm(dlgIndexPresets);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoIndexPreset 

        #endregion

        #region SR Preset functions

        /// <summary>
        /// Same pattern as DoKeyboards, using the SR preset table and its key table, with preset
        /// key settings from SlpApp.theApp.theSetup.
        /// </summary>
        private void DoSrPreset()
        {
            try
            {
                AssignSrPresets dlgSrPresets = new AssignSrPresets();

                // 起動時の処理を高速化（PLUのPreReadを止める）
                Cursor.Current = Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList tempAry = m_SlpClient.PluSummary;
                Cursor.Current = Cursors.Default;

                dlgSrPresets.m_SlpClient = m_SlpClient;
                dlgSrPresets.m_table = m_SlpClient.GetTable(SlpDataTableId.SrPresets);
                dlgSrPresets.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.SrPresetKeys);
                DataTable dataSr;
                SlpErrCode nResult = dlgSrPresets.m_table.Get(out dataSr);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgSrPresets.m_dataTable = dataSr;

                dlgSrPresets.m_PresetKeySettings = SlpApp.theApp.theSetup.m_PresetKeySettings;	// CHG NAV
                ShowForm(dlgSrPresets);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }  // end of DoSrPreset 

        #endregion

        #region Instrustion features

        /// <summary>
        /// The caller passes the table id, so one method serves every image table that uses
        /// SelectTableImage. A failed read shows the error code and opens no form.
        /// </summary>
        private void DoImage(SlpDataTableId nTableId)
        {
            try
            {
                SelectTableImage dlgImage = new SelectTableImage();
                dlgImage.m_SlpClient = m_SlpClient;
                dlgImage.m_table = m_SlpClient.GetTable(nTableId);
                DataTable dataTable;
                SlpErrCode nResult = dlgImage.m_table.Get(out dataTable);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgImage.m_dataTable = dataTable;

                ShowForm(dlgImage);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        /// <summary>
        /// Same as DoImage, but opens SelectTableNet4Image for the given table.
        /// </summary>
        private void DoNet4Image(SlpDataTableId nTableId)
        {
            try
            {
                SelectTableNet4Image dlgImage = new SelectTableNet4Image();
                dlgImage.m_SlpClient = m_SlpClient;
                dlgImage.m_table = m_SlpClient.GetTable(nTableId);
                DataTable dataTable;
                SlpErrCode nResult = dlgImage.m_table.Get(out dataTable);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgImage.m_dataTable = dataTable;

                ShowForm(dlgImage);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        /// <summary>
        /// Same as DoImage, but opens SelectTableUni8Image for the given table.
        /// </summary>
        private void DoUni8Image(SlpDataTableId nTableId)
        {
            try
            {
                SelectTableUni8Image dlgImage = new SelectTableUni8Image();
                dlgImage.m_SlpClient = m_SlpClient;
                dlgImage.m_table = m_SlpClient.GetTable(nTableId);
                DataTable dataTable;
                SlpErrCode nResult = dlgImage.m_table.Get(out dataTable);
                if (nResult != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nResult);
                    return;
                }
                dlgImage.m_dataTable = dataTable;

                ShowForm(dlgImage);
            }
            catch (System.Exception x)
            {
                SlpClient.m_EventLog.LogException(x);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        #endregion
    }  // End of MainForm
}  // End of namespace 
