/*
 * Opens the master-data and report dialogs of the main form; each method builds one dialog, fills
 * in what it needs, and passes it to ShowForm. Table-editing commands fetch a table object from
 * m_SlpClient and load its rows with Get. If loading fails, they show that error code and return
 * before the dialog opens. Report commands first set the ReportName of the shared ReportLogControl
 * instance, so it always holds the name from the last report opened. Most methods catch any
 * exception, log it to SlpClient.m_EventLog, and show the generic InternalSoftError in its place.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.SlpClientTools;
using SlpApp = Teltavik.Slp.SlpApp;

namespace SlpMain
{
	public partial class MainForm : Teltavik.Slp.UI.WinControls.FormEx, IParentForm
	{
        #region Master Programing
        /// <summary>
        /// Opens the image table selector for whichever table id the caller passes. The table
        /// object is stored on the dialog before Get is called through that same field, so the
        /// dialog and this method work on one instance. A failed load returns early and the dialog
        /// is never shown.
        /// </summary>
        private void DoUni10Image(SlpDataTableId nTableId)
        {
            try
            {
                SelectTableUni10Image DlgForm = new SelectTableUni10Image();

                DlgForm.m_SlpClient = m_SlpClient;
                DlgForm.m_table = m_SlpClient.GetTable(nTableId);

                // Get hands the loaded rows back in an out DataTable and reports success or
                // failure as an SlpErrCode, not by throwing.
                DataTable dataTable;
                SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

                if (nErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nErrCode);
                    return;
                }

                DlgForm.m_dataTable = dataTable;

                // Reached only after a successful load, so the dialog always gets a filled
                // m_dataTable.
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
				// Any exception from building, loading or showing the dialog ends up here; the
				// user sees only the generic code, and the details are kept in the event log.
				SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// Same load-then-show steps as DoUni10Image, but the Tray table id is fixed.
        /// </summary>
        private void DoWM4000Tray()
        {
			try
			{
                SelectTableTray DlgForm = new SelectTableTray();

				DlgForm.m_SlpClient = m_SlpClient;
                DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Tray);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
        }
        /// <summary>
        /// The three tray commands share EditWMNANOTrayScales and differ only in m_nTrayType: 0
        /// here, 1 in DoWMAITray, 2 in DoWMMICROTray. They load no table and have no try/catch, so
        /// an exception from them reaches the caller.
        /// </summary>
        private void DoWMNANOTray()
        {
            EditWMNANOTrayScales DlgForm = new EditWMNANOTrayScales();
            // Set before ShowForm so the dialog knows its tray type when it opens.
            DlgForm.m_nTrayType = 0;
            DlgForm.m_SlpClient = this.m_SlpClient;
            ShowForm(DlgForm);
        }
        private void DoWMAITray()
        {
            EditWMNANOTrayScales DlgForm = new EditWMNANOTrayScales();
            DlgForm.m_nTrayType = 1;
            DlgForm.m_SlpClient = this.m_SlpClient;
            ShowForm(DlgForm);
        }
        private void DoWMMICROTray()
        {
            EditWMNANOTrayScales DlgForm = new EditWMNANOTrayScales();
            DlgForm.m_nTrayType = 2;
            DlgForm.m_SlpClient = this.m_SlpClient;
            ShowForm(DlgForm);
        }
		/// <summary>
		/// Loads both the normal and the self-service preset tables before opening the dialog. If
		/// either load fails, the dialog is not shown.
		/// </summary>
		private void DoUni7Presets()
		{
			try
			{
                AssignUni7Presets DlgForm = new AssignUni7Presets();

                // The wait cursor covers only the reset and re-read of PluSummary, and the default
                // cursor comes back before any table is fetched.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList pluList = m_SlpClient.PluSummary;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                DlgForm.m_SlpClient = m_SlpClient;

                // Four table objects are handed over, but only m_table and m_tableSelf are loaded
                // here; the two key tables go to the dialog without a Get.
                DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Uni7Presets);
                DlgForm.m_tableSelf = m_SlpClient.GetTable(SlpDataTableId.Uni7SelfPresets);
                DlgForm.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.Uni7PresetKeys);
                DlgForm.m_tableUni7SelfKeys = m_SlpClient.GetTable(SlpDataTableId.Uni7SelfServicePresetKeys);
                DataTable dataTable;
                SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

                if (nErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nErrCode);
                    return;
                }

                DataTable dataTableSelf;
                // Tried only after the first table loaded; if the first load fails, the method
                // returns before this one.
                nErrCode = DlgForm.m_tableSelf.Get(out dataTableSelf);

                if (nErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nErrCode);
                    return;
                }

                // Both DataTables are assigned together, only after both loads succeed, so the
                // dialog never gets one without the other.
                DlgForm.m_dataTable = dataTable;
                DlgForm.m_dataTableSelf = dataTableSelf;

				// To get 'Preset keys' 
				DlgForm.m_PresetKeySettings = SlpApp.theApp.theSetup.m_PresetKeySettings;

				// The preset key settings come from the global setup on SlpApp.theApp, not from
				// m_SlpClient.
				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		/// <summary>
		/// Same steps as DoUni7Presets, using the Uni3 table ids and the Uni3 self-service key
		/// table field.
		/// </summary>
		private void DoUni3Presets()
		{
			try
			{
				AssignUni3Presets DlgForm = new AssignUni3Presets();

				// As in DoUni7Presets, the wait cursor covers only the PluSummary reset and read.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				m_SlpClient.PluSummary = null;
				ArrayList pluList = m_SlpClient.PluSummary;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

				DlgForm.m_SlpClient = m_SlpClient;

				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Uni3Presets);
				DlgForm.m_tableSelf = m_SlpClient.GetTable(SlpDataTableId.Uni3SelfPresets);
				DlgForm.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.Uni3PresetKeys);
				DlgForm.m_tableUni3SelfKeys = m_SlpClient.GetTable(SlpDataTableId.Uni3SelfServicePresetKeys);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DataTable dataTableSelf;
				// A failure here returns after the first table loaded; that first DataTable is
				// then dropped and never reaches the dialog.
				nErrCode = DlgForm.m_tableSelf.Get(out dataTableSelf);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;
				DlgForm.m_dataTableSelf = dataTableSelf;

				// To get 'Preset keys' 
				DlgForm.m_PresetKeySettings = SlpApp.theApp.theSetup.m_PresetKeySettings;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
        /// <summary>
        /// Loads only the preset table; the key, default-layout and layout-assignment tables are
        /// passed as table objects without loading.
        /// </summary>
        private void DoNet4Presets()
        {
            try
            {
                AssignNet4Presets DlgForm = new AssignNet4Presets();

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                m_SlpClient.PluSummary = null;
                ArrayList pluList = m_SlpClient.PluSummary;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                DlgForm.m_SlpClient = m_SlpClient;

                // This dialog uses m_tablePreset and m_dataTablePreset in place of the m_table and
                // m_dataTable names used by the other dialogs.
                DlgForm.m_tablePreset = m_SlpClient.GetTable(SlpDataTableId.Net4Presets);
                DlgForm.m_tableKeyboardKeys = m_SlpClient.GetTable(SlpDataTableId.Net4PresetKeys);
                DlgForm.m_tablePresetDefLayout = m_SlpClient.GetTable(SlpDataTableId.Net4PresetDefLayout );
                DlgForm.m_tableDefLayoutAssign = m_SlpClient.GetTable(SlpDataTableId.Net4DefLayoutAssign);

                DataTable dataTable;
                SlpErrCode nErrCode = DlgForm.m_tablePreset.Get(out dataTable);

                if (nErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nErrCode);
                    return;
                }
                // Assigned only after the preset load succeeded, just before the global preset key
                // settings are attached.
                DlgForm.m_dataTablePreset = dataTable;

                // To get 'Preset keys' 
                DlgForm.m_PresetKeySettings = SlpApp.theApp.theSetup.m_PresetKeySettings;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        /// <summary>
        /// Generic message-table editor: the caller picks the table id, and the load-then-show
        /// steps match DoUni10Image.
        /// </summary>
        private void EditMessages(SlpDataTableId nTableId)
		{
			try
			{
                SelectTableMsg DlgForm = new SelectTableMsg();

				DlgForm.m_SlpClient = m_SlpClient;
                DlgForm.m_table = m_SlpClient.GetTable(nTableId);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
        }

        /// <summary>
        /// Picks the advertisement dialog from general setting 21: true opens AssignScroll, false
        /// opens SelectTableScrollMsg. Both dialogs work on the ScrollMsg table.
        /// </summary>
        private void DoAdvertisementMessages()
        {
            if ( SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting( 21 ) == true )
            {
                this.DoAssignScroll();
            }
            else
            {
                this.DoScrollMsg();
            }

        }


        /// <summary>
        /// Opens the scroll message list on the ScrollMsg table, the same table DoAssignScroll
        /// uses. A load failure shows the code and does not open the dialog.
        /// </summary>
        private void DoScrollMsg()
		{
			try
			{
				SelectTableScrollMsg DlgForm = new SelectTableScrollMsg();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.ScrollMsg);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		/// <summary>
		/// Opens the Scheduler table in the planner selector, with the same load-then-show steps.
		/// </summary>
		private void DoPlanner()
		{
			try
			{
				SelectTablePlanner DlgForm = new SelectTablePlanner();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Scheduler);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}

		/// <summary>
		/// Opens the AssignScroll dialog on the ScrollMsg table. It is reached only through
		/// DoAdvertisementMessages when setting 21 is true.
		/// </summary>
		private void DoAssignScroll()
		{
			try
			{
				AssignScroll DlgForm = new AssignScroll();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.ScrollMsg);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
        }
		/// <summary>
		/// Loads the Operators table and, on success, opens its selector.
		/// </summary>
		private void DoOperators()
		{
			try
			{
				SelectTableOperators DlgForm = new SelectTableOperators();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Operators);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		/// <summary>
		/// Loads the StoreSettings table and, on success, opens the store dialog.
		/// </summary>
		private void DoStore()
		{
			try
			{
				SelectTableStore DlgForm = new SelectTableStore();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.StoreSettings);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		/// <summary>
		/// Loads the RankMaster table and, on success, opens its selector.
		/// </summary>
		private void DoRankMaster()
		{
			try
			{
				SelectTableRankMaster DlgForm = new SelectTableRankMaster();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.RankMaster);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		/// <summary>
		/// Hands over the Customer table and the CustomerItems table, but loads only the Customer
		/// rows here.
		/// </summary>
		private void DoCustomer()
		{
			try
			{
				SelectTableCustomer DlgForm = new SelectTableCustomer();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Customer);
				DlgForm.m_tableItems = m_SlpClient.GetTable(SlpDataTableId.CustomerItems);

                // Only the customer table's result decides whether the dialog opens; the items
                // table is not read here.
                DataTable dataTable;
                SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
		}
		/// <summary>
		/// Passes a parent table (Traceability) and a child table (TraceabilityData); only the
		/// parent's rows are loaded before the dialog opens.
		/// </summary>
		private void DoTraceabilityData()
		{
			try
			{
				SelectTableTraceability DlgForm = new SelectTableTraceability();

				DlgForm.m_SlpClient = m_SlpClient;
				DlgForm.m_table = m_SlpClient.GetTable(SlpDataTableId.Traceability);
				DlgForm.m_tableChild = m_SlpClient.GetTable(SlpDataTableId.TraceabilityData);

				DataTable dataTable;
				SlpErrCode nErrCode = DlgForm.m_table.Get(out dataTable);

				if (nErrCode != SlpErrCode.OK)
				{
					ClientUtils.ShowErrorMessage(nErrCode);
					return;
				}

				DlgForm.m_dataTable = dataTable;

				ShowForm(DlgForm);
			}
			catch (Exception e)
			{
				SlpClient.m_EventLog.LogException(e);

				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
        }
        /// <summary>
        /// 売上データ（通信設定）SalesTransactionDataForm
        /// </summary>
        private void DoSalesTransactionData()
        {
            try
            {
                // Report forms get no table; they receive m_SlpClient and open directly.
                SalesTransactionDataForm DlgForm = new SalesTransactionDataForm();

                // ReportName is set before the dialog exists on screen. If a later step throws,
                // the shared name keeps this value anyway.
                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// PLU商品別表示（通信設定）PluProdForm
        /// </summary>
        private void DoPluProd()
        {
            try
            {
                PluProdForm DlgForm = new PluProdForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;

                object pObject;
                // The dialog needs the general setup, so it is fetched first; an error code stops
                // the dialog from opening.
                SlpErrCode nErrCode = m_SlpClient.GetSetupObject(SlpSetupType.GeneralSettings, false, out pObject);

                if (nErrCode != SlpErrCode.OK)
                {
                    ClientUtils.ShowErrorMessage(nErrCode);
                    return;
                }

                // The returned object is cast to SlpGeneralSetup. If it is some other type, the
                // cast throws, the catch below handles it, and the user sees InternalSoftError.
                DlgForm.m_GeneralSetup = (SlpGeneralSetup)pObject;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 特売PLU商品別集計表（通信設定）MarkdownPluTotalForm
        /// </summary>
        private void DoMarkdownPluTotal()
        {
            try
            {
                // Same steps as the other report forms: set ReportName from m_sLogTaitle, attach
                // the client, show.
                MarkdownPluTotalForm DlgForm = new MarkdownPluTotalForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 部門グループ集計表（通信設定）ReportDeptGroup
        /// </summary>
        private void DoDeptGroup()
        {
            try
            {
                DeptGroupForm DlgForm = new DeptGroupForm();

                // Unlike most report commands, this one takes its log name from the resource key
                // for the department group report, not from m_sLogTaitle.
                String sLogName = ResourceManage.GetString("LogNameDepartmentGroupTotalsReport");
                ReportLogControl.GetInstance().ReportName = sLogName;

                DlgForm.m_SlpClient = m_SlpClient;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 日計集計表（通信設定）DailyTotalForm
        /// </summary>
        private void DoDailyTotal(RptDateType nRptDateType)
        {
            try
            {
                // One form class serves several date types; m_Type is set first and the log name
                // is chosen from the same value.
                DailyTotalForm DlgForm = new DailyTotalForm();

                DlgForm.m_Type = nRptDateType;

                // BATCHDAY and BATCHWEEK each get their own log name from the resources. Any other date
                // type falls back to m_sLogTaitle.
                switch (nRptDateType)
                {
                    case RptDateType.BATCHDAY:
                        String sLogDaily = ResourceManage.GetString("LogNameBatchProductionDaily");
                        ReportLogControl.GetInstance().ReportName = sLogDaily;
                        break;
                    case RptDateType.BATCHWEEK:
                        String sLogWeek = ResourceManage.GetString("LogNameBatchProductionWeekly");
                        ReportLogControl.GetInstance().ReportName = sLogWeek;
                        break;
                    default:
                        ReportLogControl.GetInstance().ReportName = m_sLogTaitle;
                        break;
                }

                // The client is attached after the log name is chosen, whichever switch branch
                // ran.
                DlgForm.m_SlpClient = m_SlpClient;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 時間別集計表（通信設定）HourlyTotalForm
        /// </summary>
        private void DoHourlyTotal(RptProdType nRptProdType)
        {
            try
            {
                HourlyTotalForm DlgForm = new HourlyTotalForm();

                // As in DoDailyTotal, one form class covers several report types through m_Type.
                DlgForm.m_Type = nRptProdType;

                // Only the PRODUCTION variant needs the general setup, so a setup load error can only
                // stop the form from opening for PRODUCTION. The BATCH variant uses a resource log
                // name, and every other variant uses m_sLogTaitle.
                if (nRptProdType == RptProdType.PRODUCTION)
                {
                    // The log name is set before the setup fetch, so if that fetch fails the
                    // shared name still changes although no dialog opens.
                    ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                    object pObject;
                    SlpErrCode nErrCode = m_SlpClient.GetSetupObject(SlpSetupType.GeneralSettings, false, out pObject);

                    if (nErrCode != SlpErrCode.OK)
                    {
                        ClientUtils.ShowErrorMessage(nErrCode);
                        return;
                    }

                    // For types other than PRODUCTION, m_GeneralSetup is left unset on the dialog.
                    DlgForm.m_GeneralSetup = (SlpGeneralSetup)pObject;
                }
                else if (nRptProdType == RptProdType.BATCH)
                {
                    String sLogProduction = ResourceManage.GetString("LogNameBatchProduction");
                    ReportLogControl.GetInstance().ReportName = sLogProduction;
                }
                else
                {
                    ReportLogControl.GetInstance().ReportName = m_sLogTaitle;
                }
                // Runs for every type that got past the PRODUCTION setup check.
                DlgForm.m_SlpClient = m_SlpClient;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        /// <summary>
        /// トレーサビリティデータ商品とロット別集計表（通信設定）TraceabilityProdForm
        /// </summary>
        private void DoTraceabilityProd()
        {
            try
            {
                // Same report steps: log name from m_sLogTaitle, client attached, dialog shown.
                TraceabilityProdForm DlgForm = new TraceabilityProdForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;

                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 商返別集計表（通信設定）ReturnedPluTotalForm
        /// </summary>
        private void DoReturnedPluTotal()
        {
            try
            {
                // Sets ReportName from m_sLogTaitle, then attaches the client and shows the
                // dialog.
                ReturnedPluTotalForm DlgForm = new ReturnedPluTotalForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 預返別集計表（通信設定）DepositReturnedTotalForm
        /// </summary>
        private void DoDepositReturnedTotal()
        {
            try
            {
                // Same steps as DoReturnedPluTotal, with the deposit-returned form.
                DepositReturnedTotalForm DlgForm = new DepositReturnedTotalForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// VAT別集計表（通信設定）VatTotalForm
        /// </summary>
        private void DoVatTotal()
        {
            try
            {
                // Same report steps with the VAT totals form and no setup or table loading.
                VatTotalForm DlgForm = new VatTotalForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 入出金集計表（通信設定）PaidInOutForm
        /// </summary>
        private void DoPaidInOut()
        {
            try
            {
                // Same report steps with PaidInOutForm.
                PaidInOutForm DlgForm = new PaidInOutForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// クーポン商品集計表（通信設定）CouponPriceForm
        /// </summary>
        private void DoCouponPriceTotal()
        {
            try
            {
                // Same report steps with CouponPriceForm.
                CouponPriceForm DlgForm = new CouponPriceForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 店員御取消集計表（通信設定）OperatorVoidTotalForm
        /// </summary>
        private void DoOperatorVoidTotal()
        {
            try
            {
                // Same report steps with OperatorVoidTotalForm.
                OperatorVoidTotalForm DlgForm = new OperatorVoidTotalForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// PLU御取消集計表（通信設定）PluVoidTotalForm
        /// </summary>
        private void DoPluVoidTotal()
        {
            try
            {
                // Same report steps with PluVoidTotalForm.
                PluVoidTotalForm DlgForm = new PluVoidTotalForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// ドロワー開放報告書（通信設定）DrawerReportForm
        /// </summary>
        private void DoDrawerReport()
        {
            try
            {
                // Same report steps with DrawerReportForm.
                DrawerReportForm DlgForm = new DrawerReportForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// 単品品別集計表（通信設定）TranProdForm
        /// </summary>
        private void DoTranProd()
        {
            try
            {
                // Same report steps with TranProdForm.
                TranProdForm DlgForm = new TranProdForm();

                ReportLogControl.GetInstance().ReportName = m_sLogTaitle;

                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }
        /// <summary>
        /// PLU等設定（通信設定）PluForm
        /// </summary>
        private void DoPluForm(RptPluType nRptPluType)
        {
            try
            {
                // Unlike the report commands above, this one does not set ReportName, so
                // ReportLogControl keeps whatever name the last report command stored.
                PluForm DlgForm = new PluForm();

                // The form's variant comes entirely from the caller's RptPluType; no setup or
                // table is loaded here.
                DlgForm.m_Type = nRptPluType;
                DlgForm.m_SlpClient = m_SlpClient;
                ShowForm(DlgForm);
            }
            catch (Exception e)
            {
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
            }
        }

        #endregion
	}
}
