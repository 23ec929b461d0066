/*
 * Handlers for main-menu commands on the main form: each builds a tool form, gives it the shared
 * m_SlpClient and shows it through ShowForm. Table editors first load their DataTable through
 * GetTable(...).Get and show the error instead of the form when loading fails. Scale commands
 * first start a request on the client, then pass the request id and the start error code to a
 * ScaleCommsProgress form. Most handlers log exceptions to SlpClient.m_EventLog and show
 * InternalSoftError; the database handlers (change, save as, refresh) rethrow instead and call
 * ResetSelectedNode in a finally block.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.IO.Ports;

using System.Windows.Forms;
using System.Text;

using System.Net.Sockets;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.AppLogic;


using Teltavik.Slp.UI;
using Teltavik.Slp.UI.WinControls;

using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.SlpAdvanceTools;
using SlpApp = Teltavik.Slp;



namespace SlpMain
{
    /// <summary>
    /// MainForm
    /// </summary>
    public partial class MainForm : FormEx, IParentForm
	{
		/// <summary>
		/// Any exception from building the form or from ShowForm is logged and reported as the
		/// generic internal error, so it does not reach the caller.
		/// </summary>
		private void DoMsgList()
		{
			try
			{
				MsgListForm frm = new MsgListForm();
				frm.m_SlpClient = m_SlpClient;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		private void DoReportImage()
		{
			try
			{
				ImageForm frm = new ImageForm();
				frm.m_SlpClient = m_SlpClient;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Starts no request of its own; the monitor gets only the client and the
		/// m_bShowSendReceiveFirst flag.
		/// </summary>
		private void DoSendReceive()
		{
			try
			{
				ScaleCommsMonitor frm = new ScaleCommsMonitor();
				frm.m_SlpClient = m_SlpClient;
				frm.m_bShowSendReceiveFirst = true;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}		
		}

		/// <summary>
		/// Unlike DoReceiveTransactionData, no request is started here and no m_nRequestId is set,
		/// so the progress form gets only flags and the email trigger.
		/// </summary>
		private void DoReceiveProd()
		{
			try
			{
				// When general setting 49 is on, m_bIsProd, m_bIncSr2000 and m_eParamErrCode are
				// not assigned, so they keep the values ScaleCommsProgress starts with.
				if (SlpApp.SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(49))
				{
					ScaleCommsProgress frm = new ScaleCommsProgress();
					frm.m_bCallAtMainMenu = true;

					frm.m_SlpClient = m_SlpClient;
					frm.m_bShowScaleBusyError = true;
					frm.m_bSendEmail = true;
					frm.m_eMailTrigger = SlpEmailTrigger.ReadProdTotals;
					frm.IsVisbleProgress = false;
					ShowForm(frm);
				} 
				else
				{
					bool bIsProd = false;
					bool bIncSr2000 = false;
					SlpErrCode eErrCode = SlpErrCode.OK;
					ScaleCommsProgress frm = new ScaleCommsProgress();
					frm.m_SlpClient = m_SlpClient;
					frm.m_bShowScaleBusyError = true;
					// bIsProd is false, so m_bIsProd becomes true; m_bIncSr2000 is false and
					// m_eParamErrCode is OK.
					frm.m_bIsProd = !bIsProd;
					frm.m_bIncSr2000 = bIncSr2000;
					frm.m_bSendEmail = true;
					frm.m_eMailTrigger = SlpEmailTrigger.ReadProdTotals;
                    frm.m_eParamErrCode = eErrCode;
					frm.IsVisbleProgress = false;
					frm.m_bCallAtMainMenu = true;
					ShowForm(frm);
				}
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
        private void DoReceiveTransactionData()
		{
			try
			{
				int nRequestId;
				// The returned code is not checked here: the form is shown even when starting the
				// request fails, with that code passed in m_eParamErrCode.
				SlpErrCode eErrCode =  m_SlpClient.ReceiveTransactionFromScale(out nRequestId);
				ScaleCommsProgress frm = new ScaleCommsProgress();
				frm.m_nRequestId = nRequestId;

				frm.m_SlpClient = m_SlpClient;
				frm.m_bShowScaleBusyError = true;
                frm.m_bConvertMeatCut = true;
				frm.m_bSendEmail = true;
                frm.m_eMailTrigger = SlpEmailTrigger.ReadTransTotals;
                frm.m_eParamErrCode = eErrCode;
				frm.IsVisbleProgress = false;
                
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// The confirmation runs outside the try block. ResetSelectedNode is called here only when
		/// the user cancels.
		/// </summary>
		private void DoDeleteScaleTotals()
		{
			if(MessageBox.Show(ResourceManage.GetString("MsgAskDelScaleProd"), SlpApp.SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel) != DialogResult.OK)
			{
                ResetSelectedNode();
				return;
			}
			try
			{
				int nRequestId;
				// As with the other scale requests, the start error goes to the progress form
				// rather than being shown here.
				SlpErrCode eErrCode =  m_SlpClient.DeleteProdOnScale(out nRequestId);
                ScaleCommsProgress frm = new ScaleCommsProgress();
                frm.m_nRequestId = nRequestId;
				frm.m_SlpClient = m_SlpClient;
				frm.m_eParamErrCode = eErrCode;

				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}		
		}

		/// <summary>
		/// Deletes the totals directly in the database with no progress form. Because of the
		/// finally block, the selected node is reset on every path, including cancel and failure.
		/// </summary>
		private void DoDeleteDbTotals()
		{		
			try
			{		
				if(MessageBox.Show(ResourceManage.GetString("MsgAskDelDbProd"), SlpApp.SlpApp.theApp.sSoftName, MessageBoxButtons.OKCancel) != DialogResult.OK)
				{
					return;
				}

				SlpErrCode eErrCode =  m_SlpClient.DeleteProdOnDb();
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
				}
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);		
			}
            finally
            {
                ResetSelectedNode();
            }
		}

		/// <summary>
		/// Opens the range-delete form fixed to the PLU table.
		/// </summary>
		private void DoDeleteRecords()
		{
			try
			{
				DeleteRange frm = new DeleteRange();
				frm.m_SlpClient = m_SlpClient;
				frm.m_nTableId = SlpDataTableId.PLU;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		
		/// <summary>
		/// Exceptions are only logged here, so the user sees no error message. The keyboard number
		/// and single-keyboard flag are overwritten on the fetched import settings before the form
		/// sees them.
		/// </summary>
		private void DoTextImport(string fileName)
		{
			try
			{
				SetupTextImport frm = new SetupTextImport();
				frm.m_sFilePathName = fileName;
				frm.m_SlpClient = m_SlpClient;
				object obj;
				// The returned error code is ignored; obj is cast to SlpSetupImport directly.
				m_SlpClient.GetSetupObject(SlpSetupType.TextImport, false, out obj);
				frm.m_ImportSettings = (Teltavik.Slp.Setup.SlpSetupImport)obj;
				frm.m_ImportSettings.m_nKeyboardNo = 0;
				frm.m_ImportSettings.m_bIsSingleKeyboard = false;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
			}
		}

		/// <summary>
		/// Has no try block, so an exception from GetSetupObject, the cast or ShowForm reaches the
		/// caller.
		/// </summary>
		private void DoTextExport(string fileName)
		{
			SetupTextExport frm = new SetupTextExport();
			frm.m_sFilePathName = fileName;
			frm.m_SlpClient = m_SlpClient;
			object obj;
			m_SlpClient.GetSetupObject(SlpSetupType.TextExport, false, out obj);
			frm.m_ExportSettings = (Teltavik.Slp.Setup.SlpSetupExport)obj;
			frm.m_ExportSettings.m_bIsSingleKeyboard = false;
			ShowForm(frm);
		}
		
		/// <summary>
		/// This is the only GetSetupObject call in these handlers that passes true and checks for
		/// DataIsLocked.
		/// </summary>
		private void DoEditSchedules()
		{
            SelectSetupSchedules frm = new SelectSetupSchedules();
			try
			{	
				frm.m_SlpClient = m_SlpClient;
				object obj;
				SlpErrCode eErrCode = m_SlpClient.GetSetupObject(SlpSetupType.ScheduledOps, true, out obj);
				if(eErrCode != SlpErrCode.OK)
				{
					// A locked schedule list shows the scheduler-busy message and resets the node.
					// Any other error is logged and shown without a node reset.
					if(eErrCode == SlpErrCode.DataIsLocked)
					{
						ClientUtils.ShowErrorMessage(eErrCode, ResourceManage.GetString("MsgSchedulerBusy"));
                        ResetSelectedNode();
					}
					else
					{
						SlpClient.m_EventLog.LogError(eErrCode);
						ClientUtils.ShowErrorMessage(eErrCode);
					}
					return;
				}
				frm.m_Schedules = (Teltavik.Slp.SlpApp.ScheduledOpList)obj;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);		
			}
		}

		private void DoAdjPLUProdData()
		{
			try
			{
				AdjustProdData frm = new AdjustProdData();
				frm.m_SlpClient = m_SlpClient;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}		
		}

		private void DoUpdateScaleTime()
		{
			try
			{
				int nRequestId;
				// Passes null as the first argument; as in the other scale commands, the progress
				// form receives the request id and the start error.
				SlpErrCode eErrCode =  m_SlpClient.SendDateTimeToScale(null, out nRequestId);
                ScaleCommsProgress frm = new ScaleCommsProgress();
                frm.m_nRequestId = nRequestId;
				frm.m_SlpClient = m_SlpClient;
				frm.m_eParamErrCode = eErrCode;

				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}		
		}

		/// <summary>
		/// Table editors follow one pattern: fetch the table object, load its rows into a
		/// DataTable, and open the form only when loading returns OK. Any other code is shown and
		/// the form is dropped.
		/// </summary>
		private void DoUnitType()
		{
			try
			{
				SelectTableUnit frm = new SelectTableUnit();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.UnitType);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

        /// <summary>
        /// Same load-then-show pattern, for the MenuProtect table.
        /// </summary>
        private void DoMenuProtect()
        {
            try
            {
                EditMenuProtectSetting frm = new EditMenuProtectSetting();
                frm.m_SlpClient = m_SlpClient;
                frm.m_table = m_SlpClient.GetTable(SlpDataTableId.MenuProtect);
                DataTable dt;
                SlpErrCode eErrCode = frm.m_table.Get(out dt);
                if (eErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(eErrCode);
                    return;
                }
                frm.m_dataTable = dt;
                ShowForm(frm);
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

		/// <summary>
		/// Same load-then-show pattern, for the Currency table.
		/// </summary>
		private void DoCurrency()
		{
			try
			{
				SelectTableCurrency frm = new SelectTableCurrency();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.Currency);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the Tax table.
		/// </summary>
		private void DoTax()
		{
			try
			{
				SelectTableTax frm = new SelectTableTax();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.Tax);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Two tables are handed over, but only the Scheme table is loaded here. The SchemeText
		/// table object is passed unloaded.
		/// </summary>
		private void DoScheme()
		{
			try
			{
				SelectScheme frm = new SelectScheme();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.Scheme);
				frm.m_tableSchemeText = m_SlpClient.GetTable(SlpDataTableId.SchemeText);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the Gen table.
		/// </summary>
		private void DoGEN()
		{
			try
			{
				SelectGen frm = new SelectGen();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.Gen);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the LabelBatch table.
		/// </summary>
		private void DoLabelBatch()
		{
			try
			{
				SelectTableLabelBatch frm = new SelectTableLabelBatch();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.LabelBatch);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the Lookup table.
		/// </summary>
		private void DoLookupTB()
		{
			try
			{
				SelectLookup frm = new SelectLookup();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.Lookup);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the CookingTime table.
		/// </summary>
		private void DoCookingTm()
		{
			try
			{
				SelectCookingTime frm = new SelectCookingTime();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.CookingTime);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the CouponPrice table.
		/// </summary>
		private void DoCouponPrice()
		{
			try
			{
				EditCouponPrice frm = new EditCouponPrice();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.CouponPrice);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Same load-then-show pattern, for the ReceiptDescription table.
		/// </summary>
		private void DoReceiptDescriptions()
		{
			try
			{
				EditReceiptDescriptions frm = new EditReceiptDescriptions();
				frm.m_SlpClient = m_SlpClient;
				frm.m_table = m_SlpClient.GetTable(SlpDataTableId.ReceiptDescription);
				DataTable dt;
				SlpErrCode eErrCode = frm.m_table.Get(out dt);
				if(eErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
				frm.m_dataTable = dt;
				ShowForm(frm);
			}
			catch(Exception ex)
			{
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// The settings form gets only copies of the server host and port, not the client. There is
		/// no try block, so exceptions reach the caller.
		/// </summary>
		private void DoSettings()
		{
			EditSlpClientSettings frm = new EditSlpClientSettings();
			frm.m_sServerHost = m_SlpClient.m_sServerHost;
			frm.m_nServerPort = m_SlpClient.m_nServerPort;
			ShowForm(frm);
		}

		/// <summary>
		/// Same load-then-show pattern, for the MinceTraceabilityData table.
		/// </summary>
		private void DoMinTraceData()
		{
			try
			{
				SelectMinceTraceabilityData frm = new SelectMinceTraceabilityData();
                frm.m_SlpClient = m_SlpClient;
                frm.m_table = m_SlpClient.GetTable(SlpDataTableId.MinceTraceabilityData);
                DataTable dt;
                SlpErrCode eErrCode = frm.m_table.Get(out dt);
                if (eErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(eErrCode);
                    return;
                }
                frm.m_dataTable = dt;
                ShowForm(frm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        /// <summary>
        /// No table is loaded and there is no try block; the form gets only the client.
        /// </summary>
        private void DoCurrenyConvert()
        {
            CurrencyConvertPriceSetting frm = new CurrencyConvertPriceSetting();
            frm.m_SlpClient = m_SlpClient;
            ShowForm(frm);
        }

        /// <summary>
        /// Same load-then-show pattern, for the ExchangeRate table.
        /// </summary>
        private void DoExchangeRate()
        {
            try
            {
                ExchangeRate frm = new ExchangeRate();
                frm.m_SlpClient = m_SlpClient;
                frm.m_table = m_SlpClient.GetTable(SlpDataTableId.ExchangeRate);
                DataTable dt;
                SlpErrCode eErrCode = frm.m_table.Get(out dt);
                if (eErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(eErrCode);
                    return;
                }
                frm.m_dataTable = dt;
                ShowForm(frm);
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        /// <summary>
        /// The node is reset here before the database choice and again in ChangeDatabase's finally
        /// block.
        /// </summary>
        private void DoChangeDatabase()
		{
            ResetSelectedNode();
            ChangeDatabase();
		}

        private void ChangeDatabase()
		{
			try
			{
				// OK and ERR_PROD_DB_DELETED both fall through to the image-path setup and the log
				// entry. ERR_PROD_DB_NOTFOUND is shown as the renamed-database error and returns.
				// Any other code shows the client's last error text, or DbOpenError when that text
				// is empty.
				SlpErrCode err = ClientUtils.SelectDb(m_SlpClient);
				switch(err)
				{
					case SlpErrCode.OK:
						break;
					case SlpErrCode.ERR_PROD_DB_NOTFOUND:
					    ClientUtils.ShowErrorMessage(SlpErrCode.ERR_SCRIPT_PDB_DATABASE_RENAMED);
						return;
					case SlpErrCode.ERR_PROD_DB_DELETED:
						break;
					default:
						if (m_SlpClient.m_sLastError != "")
						{
							MessageBox.Show(m_SlpClient.m_sLastError, SlpApp.SlpApp.theApp.sSoftName);
						}
						else
						{
							ClientUtils.ShowErrorMessage(SlpErrCode.DbOpenError);
						}
						return;
				}

                // The three image directory paths are set on the client before the switch is
                // logged.
                m_SlpClient.SetNet4ImageDirPath();
                m_SlpClient.SetUni8ImageDirPath();
                m_SlpClient.SetUni10ImageDirPath();

				// Logs the name from m_DbDef, as it stands after the selection.
				SlpApp.SlpApp.theApp.m_EventLog.LogMessage(string.Format("Change Database ({0})", m_SlpClient.m_DbDef.m_sDbName));
			}
			catch (Exception x)
			{
				// The exception goes back to the caller; only the finally block adds behaviour.
				throw x;
			}
			finally
            {
                ResetSelectedNode();
            }
		}

		/// <summary>
		/// If the dialog is cancelled, the method returns and the finally block still resets the
		/// node.
		/// </summary>
		private void DoSaveAs()
		{
			try
			{
				System.Windows.Forms.SaveFileDialog dlg = new SaveFileDialog();
				dlg.Filter = ResourceManage.GetString("TitleMdbFilter");
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					return;
				}
			
				object obj;
				m_SlpClient.GetSetupObject(SlpSetupType.dbSettings, false, out obj);
				SlpDbSettings dbsetting = (SlpDbSettings)obj;

				// The check is case-sensitive: "Shop" becomes "Shop.mdb", but "Shop.MDB" becomes
				// "Shop.MDB.mdb".
				if (!dlg.FileName.EndsWith(".mdb"))
				{
					dlg.FileName += ".mdb";
				}

				// In single and remote modes the first database definition is copied; department
				// mode below uses the last opened index. In any other mode nothing is copied or
				// reopened.
				if (SlpDbMode.slpDbModeSingleDb == dbsetting.m_nMode || SlpDbMode.SLP_DBM_REMOTE == dbsetting.m_nMode)
				{
					// The database is closed before its file is copied, and reopened only after
					// the changed settings are stored with PutSetupObject.
					m_SlpClient.CloseDb();

					SlpDbDef def = (SlpDbDef) ((ArrayList) dbsetting.m_aDbDefs)[0];
                    // ProdDbName is read before m_sDbName changes and again after. The production
                    // database file is copied from the old path to the path the property gives for
                    // the new name; both copies overwrite existing files.
                    string sProdDbName = def.ProdDbName;
					File.Copy(def.m_sDbName, dlg.FileName, true);
					def.m_sDbName = dlg.FileName;
                    File.Copy(sProdDbName, def.ProdDbName, true);

					m_SlpClient.PutSetupObject(SlpSetupType.dbSettings, dbsetting);
					m_SlpClient.OpenDb(0);
				}
				if (SlpDbMode.slpDbModeDepartment == dbsetting.m_nMode)
				{
					m_SlpClient.CloseDb();

					// Uses the definition at m_nLastDbIdx, and the same index is reopened.
					SlpDbDef def = (SlpDbDef) ((ArrayList) dbsetting.m_aDbDefs)[m_SlpClient.m_nLastDbIdx];
                    string sProdDbName = def.ProdDbName;
					File.Copy(def.m_sDbName, dlg.FileName, true);
					def.m_sDbName = dlg.FileName;
                    File.Copy(sProdDbName, def.ProdDbName, true);

					m_SlpClient.PutSetupObject(SlpSetupType.dbSettings, dbsetting);
					m_SlpClient.OpenDb(m_SlpClient.m_nLastDbIdx);
				}
			}
			catch (Exception x)
			{
				throw x;
			}
			finally
            {
                ResetSelectedNode();
            }
		}

		/// <summary>
		/// After the setup is reloaded, only ERR_NO_KEYBOARDS stops the refresh. Any other code
		/// from loading the keyboard table is ignored, and the refresh steps below run in order.
		/// </summary>
		private void DoRefreshSetup()
		{

			try
			{
                m_SlpClient.RefreshSetup();

				DataTable dt;
				SlpErrCode eErrCode =  m_SlpClient.GetTable(SlpDataTableId.Keyboard).Get(out dt);
				if(eErrCode == SlpErrCode.ERR_NO_KEYBOARDS)
				{
					ClientUtils.ShowErrorMessage(eErrCode);
					return;
				}
                RefreshAllowPricerESL();
                RefreshMessageEnabledCount();
                ImportXml();                        // Auto import XML file
                SetLogoImage();
            }
			catch (Exception x)
			{
				throw x;
			}
            finally
            {
                ResetSelectedNode();
            }
        }

        /// <summary>
        /// Flattens a tree depth-first, each parent before its children. For roots A (children A1,
        /// A2) and B, the result is A, A1, A2, B. GetNodeCount(false) counts direct children only;
        /// deeper levels come from the recursion.
        /// </summary>
        private ArrayList GetAllNodes(TreeNodeCollection Nodes)
        {
            ArrayList list = new ArrayList();

            foreach (TreeNode node in Nodes)
            {
                list.Add(node);
                if (node.GetNodeCount(false) > 0)
                {
                    list.AddRange(GetAllNodes(node.Nodes));
                }
            }
            return list;
        }

		private void DoDbUtils()
		{
			DbUtilities frm = new DbUtilities();
			frm.m_SlpClient = m_SlpClient;
			ShowForm(frm);		
		}

		/// <summary>
		/// The dialog is modal and disposed by the using block. The title is set on the shared
		/// client, so it stays there after the dialog closes.
		/// </summary>
		private void DoSetupUtility()
		{
			try
			{
                using (SetupUtility SetupForm = new SetupUtility(false))
                {
                    SetupForm.m_SlpClient = m_SlpClient;
                    SetupForm.m_SlpClient.m_sTitle = ResourceManage.GetString("SetupUtility");
                    SetupForm.ShowDialog();
                }
			}
			catch
			{
				throw;
			}
            finally
            {
                // Runs the full refresh whether the dialog closes normally or throws; the refresh
                // also resets the selected node.
                DoRefreshSetup();
            }
		}
		
		/// <summary>
		/// The lite flag is checked first, so if both flags are set the lite help file is used.
		/// Each help file is looked up in the application's startup folder.
		/// </summary>
		private void DoSlpHelp()
		{
			if( SlpApp.SlpApp.theApp.m_bIsLiteVersion )
			{
                Help.ShowHelp( this, Application.StartupPath + @"\ScaleLinkPro5LiteHelp.chm", HelpNavigator.Topic, "IndexLite.htm");
			}
            else if (SlpApp.SlpApp.theApp.m_bIsSilkVersion)
            {
                Help.ShowHelp( this, Application.StartupPath + @"\800SeriesSoftwareHelp.chm", HelpNavigator.Topic, "Index.htm");
            }
            else
            {
                Help.ShowHelp(this, Application.StartupPath + @"\ScaleLinkPro5Help.chm", HelpNavigator.Topic, "Index.htm");
            }

            ResetSelectedNode();
		}

		/// <summary>
		/// No client is passed, and there is no try block, so exceptions reach the caller.
		/// </summary>
		private void DoAbout()
		{
			AboutSetupUtil frm = new AboutSetupUtil();
			frm.m_nOpenForm = 1;
			ShowForm(frm);
		}

    }



}
