/*
 * Turns a click on the menu tree into the screen shown in the main window.
 * treeViewMenu_BeforeSelect runs first: it resets the colours of the node being left, and it can
 * cancel the move away from the scheduler screen when that form reports an error. In that case it
 * raises m_bIsError, which treeViewMenu_GotFocus then reads once. treeViewMenu_AfterSelect sets
 * the title, closes every MDI child, highlights the new node and calls the Do* routine matched to
 * NodeInfo.Function. ShowForm, ShowNextForm and ReturnForm share m_ActiveForm and m_PreviousForm
 * to swap docked child forms, ShowRefDialog opens the indicator record pickers, and
 * MainForm_Closing stops the timers and shuts down the client.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using Teltavik.Slp;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.Behavior;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.SlpClientTools.Indicator;
using Teltavik.Slp.Resource;
using SlpApp = Teltavik.Slp.SlpApp;


namespace SlpMain
{
	public partial class MainForm : FormEx, IParentForm
	{
		#region // Initialization for Load Menu 
		
		/// <summary>
		/// Runs after the tree selection has changed. It acts only on Item nodes: it retitles the
		/// form, closes all open MDI children, marks the node and opens the screen for the node's
		/// Function string. Any exception is logged and reported, not rethrown, and m_IsMenuChange
		/// is always cleared on the way out.
		/// </summary>
		private void treeViewMenu_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// While m_bIsInitialize is true, selection changes do nothing: the title stays, no
			// child form closes and no screen opens.
			if (m_bIsInitialize)
			{
				return;
			}
			try
			{
				System.Windows.Forms.TreeNode theNode;
				// If SelectedNode is null, or its Tag is not a NodeInfo on the next cast, the
				// exception lands in the catch below. It is logged there and the user sees
				// InternalSoftError.
				theNode = ((System.Windows.Forms.TreeView)sender).SelectedNode;

				NodeInfo theNI;
				theNI = (NodeInfo)theNode.Tag;

				// Nodes of any other NodeInfo.NodeType only reach the finally block, so clicking
				// them changes nothing on screen.
				if (theNI.Type == NodeInfo.NodeType.Item) 
				{
					//Title
					this.Text = ResourceManage.GetString(theNI.Name);

					// In the lite build, the node named TreeItemTitle2 takes its title from a
					// different resource key than its own name.
					if (SlpApp.theApp.m_bIsLiteVersion)
						if (theNI.Name == "TreeItemTitle2")
							this.Text = ResourceManage.GetString("About ScaleLink Pro 5 Lite");

					// m_sLogTaitle keeps the title without the database suffix. For example, a
					// resource title "X" and database name "Y" give m_sLogTaitle "X" and a window
					// text of "X - Y".
					m_sLogTaitle = this.Text;
					//Add Server Database Name
					this.Text += " - " + m_SlpClient.GetDBName;
					// m_IsMenuChange stays true for the whole switch below, so code run by the Do*
					// routines can tell that a menu change is in progress. The finally block sets
					// it back to false even when a routine throws.
					m_IsMenuChange = true;

					//Close Another Form
					for (int nIndex = MdiChildren.Length - 1; nIndex >= 0; nIndex --)
					{						
						// Closing a child removes it from MdiChildren, so the children are walked
						// from the end so every one gets closed. GC.Collect after each
						// close reclaims the closed form before the next screen is built.
						MdiChildren[nIndex].Close();
						GC.Collect();
					}
					//Record SelectItem
					theNode.BackColor = Color.Blue;
					theNode.ForeColor = Color.White;
				
					// m_TreeNode remembers the node just chosen. Its blue and white colours stay
					// until treeViewMenu_BeforeSelect resets them as the selection moves away.
					m_TreeNode = ((System.Windows.Forms.TreeView)treeViewMenu).SelectedNode;

					//Form Open
					switch(theNI.Function)
					{
						// Each case matches the exact Function string stored in the node's
						// NodeInfo, so a label that differs by a single character or space falls
						// to default and opens nothing. The title is still changed and the
						// children are still closed in that case.
						case "Add/Modify/Delete PLUs":			// Add/Modify/Delete PLUs
							DoAddModDelPlus();
							break;

						case "Price Changes":			// Price Changes
							DoPriceChange();
							break;

						case "Campaigns":				// Campaigns
							DoCampaigns();
							break;
						
						case "Batch Price Changes":			// Run Batch File Operations
							DoBatchPriceChanges();
							break;

						case "Batch Mode":				// Batch Mode
							DoBatchMode();
							break;
							
						case "Keyboard Presets":				// Keyboard Presets
							DoKeyboards();
							break;

						case "Memo Presets":				// Memo Presets
							DoMemoPresets();
							break;

						case "WMAI Memo Presets":				// WMAI Memo Presets
							DoWMAIMemoPresets();
							break;

						case "Category Presets":		// Category Presets
							DoIndexPreset();
							break;
							
							case "SR Presets":				// SR Presets
							DoSrPreset();
							break;

						case "SR Images":				// SR Images
							// SR and UNI-7 images share DoImage and differ only by the table id
							// passed in.
							DoImage(SlpDataTableId.SrKeyImage);
							break;
							
						case "UNI-7 Presets":			// Uni7 Presets
							DoUni7Presets();
							break;           

						case "UNI-3 Presets":			// Uni3 Presets
							DoUni3Presets();
							break;  

						case "NET4 Presets":			// Net4 Presets
							DoNet4Presets();
							break;

						case "UNI-7 Images":					// Uni7 Images
							DoImage(SlpDataTableId.Uni7KeyImage);
							break;
								
						case "Label Batch Printing":			// Label Batch Printing
							DoLabelBatch();
							break;

						case "Net4 Images":			// Net4 Images
							DoNet4Image(SlpDataTableId.Net4Image);
							break;

						case "UNI-8 Images":			// UNI-8 Images
							DoUni8Image(SlpDataTableId.Uni8Image);
							break;

						case "UNI-10 Images":			// UNI-10 Images
							DoUni10Image(SlpDataTableId.Uni10Image);
							break;
									
						// The message-style tables (extra, free, coupon, comment, ingredients,
						// storage, POP, origin, and later department and group names) all open
						// through EditMessages; only the SlpDataTableId changes.
						case "Extra Message1":			// Extra Message1
							EditMessages(SlpDataTableId.ExtraMsg1);
							break;
						case "Extra Message2":			// Extra Message2
							EditMessages(SlpDataTableId.ExtraMsg2);
							break;
						case "Extra Message3":			// Extra Message3
							EditMessages(SlpDataTableId.ExtraMsg3);
							break;
						case "Coupon":				// Coupon
							EditMessages(SlpDataTableId.Coupon);
							break;
						case "Comment":				// Comment
							EditMessages(SlpDataTableId.Comment);
							break;
						case "Free Message1":			// Free Message1
							EditMessages(SlpDataTableId.FreeMsg1);
							break;
						case "Free Message2":			// Free Message2
							EditMessages(SlpDataTableId.FreeMsg2);
							break;
						case "Free Message3":			// Free Message3
							EditMessages(SlpDataTableId.FreeMsg3);
							break;
						case "Free Message4":			// Free Message4
							EditMessages(SlpDataTableId.FreeMsg4);
							break;
                        case "Free Message5":			// Free Message5
                            EditMessages(SlpDataTableId.FreeMsg5);
                            break;
						case "Free Message6":			// Free Message6
							EditMessages(SlpDataTableId.FreeMsg6);
							break;							
						case "Free Message7":			// Free Message7
							EditMessages(SlpDataTableId.FreeMsg7);
							break;
						case "Free Message8":			// Free Message8
							EditMessages(SlpDataTableId.FreeMsg8);
							break;
						case "Free Message9":			// Free Message9
							EditMessages(SlpDataTableId.FreeMsg9);
							break;
						case "Free Message10":				// Free Message10
							EditMessages(SlpDataTableId.FreeMsg10);
							break;
						case "Free Message11":				// Free Message11
							EditMessages(SlpDataTableId.FreeMsg11);
							break;
						case "Free Message12":				// Free Message12
							EditMessages(SlpDataTableId.FreeMsg12);
							break;
						case "Free Message13":				// Free Message13
							EditMessages(SlpDataTableId.FreeMsg13);
							break;
						case "Free Message14":				// Free Message14
							EditMessages(SlpDataTableId.FreeMsg14);
							break;
						case "Free Message15":				// Free Message15
							EditMessages(SlpDataTableId.FreeMsg15);
							break;
						case "Ingredients":			// Ingredients
							EditMessages(SlpDataTableId.Ingredients);
							break;
						case "Free Message Name":		// Free Message Name
							EditMessages(SlpDataTableId.FreeMsgName);
							break;
						case "Storage Temperature":			// Storage Temperature
							EditMessages(SlpDataTableId.StoreTemp);
							break;
						case "Storage Instructions":			// Storage Instructions
							EditMessages(SlpDataTableId.StoreInstruct);
							break;
						case "POP Message":				// POP Message
							EditMessages(SlpDataTableId.PopMsg);
							break;
						case "Origin":					// Origin		
							EditMessages(SlpDataTableId.Origin);
							break;
						case "Advertisement Messages":	// Advertisement Messages
							DoAdvertisementMessages();
							break;
						case "Planner(Scheduler)":				// Planner(Scheduler)
							DoPlanner();
							break;
						case "Operators":				// Operators
							DoOperators();
							break;
						case "Store Setting":					// Store Setting
							DoStore();
							break;
						case "Department Names":		// Department Names
							EditMessages(SlpDataTableId.DeptName);
							break;
						case "Group Names":	// Group Names
							EditMessages(SlpDataTableId.GroupName);
							break;
						
						case "WM4000 Trays":	// WM4000 Trays
							DoWM4000Tray();
							break;
						case "WM-NANO Trays":	// WM-NANO Trays
							DoWMNANOTray();
							break;
						case "WM-AI Trays":		// WM-AI Trays
							DoWMAITray();
							break;

						case "WM-MICRO Trays":	// WM-MICRO Trays
							DoWMMICROTray();
							break;

						case "Sales Transaction Data":	// Sales Transaction Data
							DoSalesTransactionData();
							break;

							
						case "PLU Total":				// PLU Total
							DoPluProd();
							break;

						case "Dept & Group Total":		// Dept & Group Total
							DoDeptGroup();
							break;

						case "Daily Totals":			// Daily Totals
							// Daily and weekly totals, including the batch variants further down,
							// share DoDailyTotal and differ only by RptDateType.
							DoDailyTotal(RptDateType.DAY);
							break;

						case "Weekly Totals":			// Weekly Totals
							DoDailyTotal(RptDateType.WEEK);
							break;

						case "Hourly Totals":			// Hourly Totals
							// Hourly, operator, scale and batch production totals share
							// DoHourlyTotal and differ only by RptProdType.
							DoHourlyTotal(RptProdType.PRODUCTION);
							break;

						case "Operator Totals":		// Operator Totals
							DoHourlyTotal(RptProdType.OPERATOR);
							break;

						case "Scale Totals":			// Scale Totals
							DoHourlyTotal(RptProdType.SCALE);
							break;

						case "Batch Prod Totals":		// Batch Production Totals
							DoHourlyTotal(RptProdType.BATCH);
							break;

						case "Batch Daily Totals":		// Batch Daily Totals
							DoDailyTotal(RptDateType.BATCHDAY);
							break;

						case "Batch Weekly Totals":		// Batch Weekly Totals
							DoDailyTotal(RptDateType.BATCHWEEK);
							break;

						case "Traceability Totals":	// Traceability Totals
							DoTraceabilityProd();
							break;

						case "Discounted PLU Totals":		// Discounted PLU Totals
							DoMarkdownPluTotal();
							break;

						case "Returned PLU Totals":		// Returned PLU Totals
							DoReturnedPluTotal();
							break;

						case "Deposit Returned Totals":	// Deposit Returned Totals
							DoDepositReturnedTotal();
							break;

						case "VAT Totals":				// VAT Totals
							DoVatTotal();
							break;

						case "Paid In / Out":				// Paid In / Out
							DoPaidInOut();
							break;

						case "Stamp Price Totals":		// Stamp Price Totals
							DoCouponPriceTotal();
							break;
						
						case "Operator Void Totals":		// Operator Void Totals
							DoOperatorVoidTotal();
							break;
						
						case "PLU Void Totals":			// PLU Void Totals
							DoPluVoidTotal();
							break;
							
						case "Drawer Open":			// Drawer Open
							DoDrawerReport();
							break;
							
						case "PLU List":				// PLU List
							// The PLU list, price zone, profit and EAN code list reports all open
							// through DoPluForm, which picks the report from the RptPluType passed
							// in.
							DoPluForm(RptPluType.PLU_LIST_REPORT);
							break;

						case "Message List":			// Message List
							DoMsgList();
							break;

						case "PLU by Price Zone":	// PLU by Price Zone
							DoPluForm(RptPluType.PLU_LIST_BY_PRICEZONE_REPORT);
							break;

						case "PLU Profit List":			// PLU Profit List
							DoPluForm(RptPluType.PLU_LIST_PROFIT_REPORT);
							break;

						case "SR & UNI-7 Preset Image":				// SR & UNI-7 Preset Image
							DoReportImage();
							break;

						case "Scale Network Status":	// Scale Network Status

							DoNetworkStatus();
							break;

						case "Send & Receive":			// Send & Receive
							DoSendReceive();
							break;

						case "Receive and Delete Totals From Scales":		// Receive and Delete Totals From Scales
							DoReceiveProd();
							break;
							
						case "Receive Transaction Data":		// Receive Transaction Data
							DoReceiveTransactionData();
							break;
							
						case "Delete Totals on Scale…":		//	Delete Totals on Scale…
							DoDeleteScaleTotals();
							break;
							
						case "Delete Totals From Database":		// Delete Totals From Database
							DoDeleteDbTotals();
							break;

						case "Adjust Production Totals":		// Adjust Production Totals
							DoAdjPLUProdData();
							break;

						case "Delete Records":			// Delete Records
							DoDeleteRecords();
							break;
							
						case "Import From Text File":	// Import From Text File
							// The dialog opens at the file path stored in the import setup. Only
							// OK starts DoTextImport; cancelling calls ResetSelectedNode instead,
							// so no import runs.
							OpenFileDialog openFileDialog = new OpenFileDialog();
							openFileDialog.Filter = ResourceManage.GetString("TitleTextFilter");
							openFileDialog.FileName = SlpApp.theApp.theSetup.m_Import.m_sFilePath;
							if(openFileDialog.ShowDialog() == DialogResult.OK)
							{
								this.DoTextImport(openFileDialog.FileName);

							}
							else
							{
								ResetSelectedNode();
							}
							break;
							
						case "Export To Text File":		// Export To Text File
							// This follows the same pattern as import but starts from the export
							// setup path. Cancelling calls ResetSelectedNode and nothing is
							// written.
							SaveFileDialog saveFileDialog = new SaveFileDialog();
							saveFileDialog.FileName = SlpApp.theApp.theSetup.m_Export.m_sFilePath;
							saveFileDialog.Filter = ResourceManage.GetString("TitleTextFilter");
							if(saveFileDialog.ShowDialog() == DialogResult.OK)
							{
								this.DoTextExport(saveFileDialog.FileName);
								 
							}
							else
							{
								ResetSelectedNode();
							}
							break;
							
						case "Import Host Data":			// Import Host Data
							// The progress form is handed to DoHostImport. The finally disposes it
							// and calls ResetSelectedNode whether the import succeeds or throws,
							// and the rethrow sends any failure on to the outer catch, which logs
							// it.
							ImportProgressShow fmProcess = new ImportProgressShow();
							try
							{
							
								ClientUtils.DoHostImport(m_SlpClient,fmProcess);
							
							}
							
							catch(Exception)
							{
							
								throw;
							
							}
							finally
							{
                                if (fmProcess != null)
                                    fmProcess.Dispose();

								ResetSelectedNode();
							}
							break;

                        case "EU Allergen Settings":				// EU Allergen Settings
							DoSetupAllergen();
							break;
						case "Scheduler":				// Scheduler
							DoEditSchedules();
							break;
							
							
						case "Update Date and Time on Scale":			// Update Date and Time on Scale
							DoUpdateScaleTime();
							break;
							
						case "Unit Type":				// Unit Type
							DoUnitType();
							break;
							
						case "Menu Protect":			// Menu Protect
							DoMenuProtect();
							break;
	
						case "Currency":		// Currency
							DoCurrency();
							break;

						case "Tax":			// Tax
							DoTax();
							break;
							
						case "Scheme Table":			// Scheme Table
							DoScheme();
							break;

						case "Gen Table":				// Gen Table
							DoGEN();
							break;

						case "Lookup Table":			// Lookup Table
							DoLookupTB();
							break;
							
						case "Cooking Time":			// Cooking Time
							DoCookingTm();
							break;
							
						case "Stamp Price":			// Stamp Price
							DoCouponPrice();
							break;
						
						case "Mince Traceability Data":			// Mince Traceability Data
							DoMinTraceData();
							break;
							
						case "Receipt Description":		// Receipt Description
							DoReceiptDescriptions();
							break;
							
						case "Server Settings":				// Server Settings
							DoSettings();
							break;
							
						case "Currency Convert":		// Currency Convert
							DoCurrenyConvert();
							break;

						case "Exchange Rate":			// Exchange Rate
							DoExchangeRate();
							break;

						case "Change Database":		// Change Database
							DoChangeDatabase();
							break;
							
						case "Save As…":				// Save As…
							DoSaveAs();
							break;
		
						case "Refresh Setup Data":		// Refresh Setup Data
							DoRefreshSetup();
							break;

						case "Database Utilitys":				// Database Utilitys
							DoDbUtils();
							break;

						case "Update All PLUs to Pricer-Server":			// Update All PLUs to Pricer-Server
							DoUpdateAllPlusToPricerESL();
							break;

						case "Help":				// Help
							DoSlpHelp();
							break;

						case "About SLP-V":					// About SLP-V
							DoAbout();
							break;

						case "IndicatorItem":			// Indicator Item
							DoIndicatorItem();
							break;

						case "IndicatorBlend":		// Indicator Blend
							DoIndicatorBlend();
							break;

						case "IndicatorManufacturer":	// Indicator Manufacturer
							DoIndicatorManufacturer();
							break;

						case "IndicatorTare":			// Indicator Tare
							DoIndicatorTare();
							break;

						case "IndicatorFree1":		// Indicator Free Message1
							DoIndicatorMessages(SlpDataTableId.IzFreeMsg1);
							break;

						case "IndicatorFree2":		// Indicator Free Message2
							DoIndicatorMessages(SlpDataTableId.IzFreeMsg2);
							break;

						case "IndicatorFree3":		// Indicator Free Message3
							DoIndicatorMessages(SlpDataTableId.IzFreeMsg3);
							break;

						case "IndicatorFree4":		// Indicator Free Message4
							DoIndicatorMessages(SlpDataTableId.IzFreeMsg4);
							break;

						case "IndicatorFree5":		// Indicator Free Message5
							DoIndicatorMessages(SlpDataTableId.IzFreeMsg5);
							break;

						case "IndicatorInstruction":	// Indicator Instruction
							DoIndicatorInstruction();
							break;

						case "IndicatorOperator":		// Indicator Operator
							DoIndicatorOperator();
							break;

						case "IndicatorProductionTotals":	// Indicator Production Totals
							DoIndicatorProductionTotal();
							break;

						case "IndicatorItemList":		// Indicator Item List
							DoIndicatorItemList(RptItemType.IZ_ITEMLIST_REPORT);
							break;

						case "Setup Utility":			// Setup Utility
							DoSetupUtility();
							break;

						case "RankMaster":			// RankMaster
							DoRankMaster();
							break;
						
						case "Pricer EAN Code List":		// Pricer EAN Code List
							DoPluForm(RptPluType.PLU_LIST_WITHEANCODE_REPORT);
							break;	

						case "CustomerAccount":		// CustomerAccount
							DoCustomer();
							break;
							
						case "Traceability Data":			// Traceability Data
							DoTraceabilityData();
							break;
							
						case "Production Transaction Data":				// Production Transaction Data
							DoTranProd();
							break;

						default:
							break;
					}
				}
			}
			catch(Exception ex)
			{
				// A failure from any screen routine ends here. It is logged with its details, the
				// user sees only the generic InternalSoftError, and the event handler returns
				// normally.
				SlpClient.m_EventLog.LogException(ex);
				ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError);
			}
			finally
			{
				//Form Initialize.
				m_IsMenuChange = false;
			}
		}

		/// <summary>
		/// Runs when the tree regains focus. If treeViewMenu_BeforeSelect flagged a scheduler
		/// error, and the active form is still EditScheduleItem, focus goes back to that form's
		/// faulty field. The flag is cleared on every call, so it takes effect only once per error.
		/// </summary>
		private void treeViewMenu_GotFocus(object sender, System.EventArgs e)
		{
			if (m_bIsError)
			{
				if (m_ActiveForm != null)
				{
					// The form is recognised by its short type name, compared as a string, rather
					// than by a type test.
					if (m_ActiveForm.GetType().Name == "EditScheduleItem")
					{
						((EditScheduleItem) m_ActiveForm).SetErrorFocus();
					}
				}
			}
			m_bIsError = false;
		}
		#endregion

		/// <summary>
		/// Runs before the selection changes, while SelectedNode is still the node being left. When
		/// leaving the Scheduler node whose EditScheduleItem is active, the form is closed and its
		/// m_bIsError field is read. If it is true, the move is cancelled and control returns
		/// early, so the scheduler node keeps its highlight.
		/// </summary>
		private void treeViewMenu_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			if (m_bIsInitialize)
			{
				return;
			}
			System.Windows.Forms.TreeNode theNode;
			theNode = ((System.Windows.Forms.TreeView)sender).SelectedNode;
			if (theNode != null)
			{
				NodeInfo theNI;
				theNI = (NodeInfo)theNode.Tag;
				if (theNI.Function == "Scheduler")
				{
					if (m_ActiveForm != null)
					{
						if (m_ActiveForm.GetType().Name == "EditScheduleItem")
						{
							// Close runs before m_bIsError is read, so the field reflects what the
							// form recorded during its own closing.
							m_ActiveForm.Close();
							if (((EditScheduleItem) m_ActiveForm).m_bIsError == true)
							{
								// Cancelling keeps the Scheduler node selected. Focus goes to the
								// second MDI child only when more than one child exists, which
								// avoids indexing past the end. m_bIsError is then picked up by
								// treeViewMenu_GotFocus.
								e.Cancel = true;
								if (MdiChildren.Count() > 1)
								{
									MdiChildren[1].Focus();
								}
								m_bIsError = true;
								return;
							}
						}
					}
				}
			}
			if(theNode != null)
			{
				NodeInfo theNI;
				theNI = (NodeInfo)theNode.Tag;
				// Only Item nodes get their colours reset, which matches treeViewMenu_AfterSelect,
				// as that handler highlights only Item nodes.
				if(theNI.Type == NodeInfo.NodeType.Item) 
				{
					theNode.BackColor = SlpColor.DefaultBackColor;
					theNode.ForeColor = SlpColor.ChileNodeForeColor;
				}
			}
		}

		/// <summary>
		/// Replaces whatever is on screen. Both the active form and any form kept by ShowNextForm
		/// are closed and their fields cleared before frm is stored, so the new form is never the
		/// one being closed. frm is then shown as a borderless MDI child that fills the client
		/// area.
		/// </summary>
		public void ShowForm(Form frm)
		{
			//Close previous form and next form.
			if (m_ActiveForm != null)
			{
				m_ActiveForm.Close();
				m_ActiveForm = null;
			}

			if (m_PreviousForm != null)
			{
				m_PreviousForm.Close();
				m_PreviousForm = null;
			}
			GC.Collect();

			m_ActiveForm = frm;
			//Show form
			frm.MdiParent		= this;
			frm.Dock			= DockStyle.Fill;
			frm.FormBorderStyle	= FormBorderStyle.None;
			frm.StartPosition	= FormStartPosition.Manual;
			frm.Show();
		}

		/// <summary>
		/// Opens frm on top of the current form without closing it. The current form moves into
		/// m_PreviousForm and stays open behind the new one. Only one earlier form is held: a
		/// second call replaces m_PreviousForm with the form active at that time.
		/// </summary>
		public void ShowNextForm(Form frm)
		{
			if (m_ActiveForm != null)
			{
				m_PreviousForm = m_ActiveForm;
				m_ActiveForm = null;
				GC.Collect();
			}

			m_ActiveForm = frm;
			//Show next form.
			frm.MdiParent		= this;
			frm.Dock			= DockStyle.Fill;
			frm.FormBorderStyle	= FormBorderStyle.None;
			frm.StartPosition	= FormStartPosition.Manual;
			frm.Show();
		}

		/// <summary>
		/// Closes only the active form and clears m_ActiveForm. m_PreviousForm is left as it is,
		/// and it is closed by the next ShowForm call.
		/// </summary>
		public void ReturnForm()
		{
			if (m_ActiveForm != null)
			{
				m_ActiveForm.Close();
				m_ActiveForm = null;
			}
		}

		#region // Show Selected List 

		/// <summary>
		/// Opens a modal picker for one indicator table and returns true with the chosen record
		/// number in nValue, or false with nValue 0. A non-OK result from loading the table returns
		/// false before any dialog appears. Each dialog sits in a using block, so it is disposed on
		/// every return path.
		/// </summary>
		public bool ShowRefDialog(SlpClient slpClient, SlpIzTableId nTableId, int nInitValue, out int nValue)
		{
			// nValue is set first so that every early return false leaves it at 0.
			nValue = 0;
			DataTable dt;

			switch(nTableId)
			{
				case SlpIzTableId.ITEM_IZ_ID: // Show item list
					{
						using(SelectTableIzItem theDlg = new SelectTableIzItem())
						{
							// The item picker differs from the other cases. It loads no DataTable
							// here, and receives and returns the selection through m_nSelectedItem
							// rather than through m_nInitValue and GetSelectedRecNo.
							theDlg.m_SlpClient = slpClient;
							theDlg.m_nSelectedItem = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
							nValue = Convert.ToInt32(theDlg.m_nSelectedItem);
						}
					}
					break;

				case SlpIzTableId.BLEND_IZ_ID: // Show blend list
					{
						using(SelectTableIzBlend theDlg = new SelectTableIzBlend())
						{
							theDlg.m_nSelectMode = SelectionListMode.INITIAL;
							theDlg.m_SlpClient = slpClient;
							// The table is fetched through the form's own m_SlpClient, while the
							// dialog receives the slpClient argument.
							theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzBlend);
							if(theDlg.m_table.Get(out dt) != SlpErrCode.OK) 
							{
								return false;
							}
							theDlg.m_dataTable = dt;
							theDlg.m_nInitValue = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
                            nValue = (int)theDlg.GetSelectedRecNo();
						}
					}
					break;

				case SlpIzTableId.MANUFACTURER_IZ_ID: // Show manufacturer list
					{
						using(SelectTableIzManufacturer theDlg = new SelectTableIzManufacturer())
						{
							theDlg.m_nSelectMode = SelectionListMode.INITIAL;
							theDlg.m_SlpClient = slpClient;
							theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzManufacturer);
							if(theDlg.m_table.Get(out dt) != SlpErrCode.OK) 
							{
								return false;
							}
							theDlg.m_dataTable = dt;
							theDlg.m_nInitValue = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
                            nValue = (int)theDlg.GetSelectedRecNo();
						}
					}
					break;

				// All five message ids share one picker. The chain below chooses the table, for
				// example MESSAGE3_IZ_ID loads IzFreeMsg3. The final else can only be
				// MESSAGE5_IZ_ID, since only these five ids reach this case.
				case SlpIzTableId.MESSAGE1_IZ_ID: // Show Message1 list
				case SlpIzTableId.MESSAGE2_IZ_ID: // Show Message2 list
				case SlpIzTableId.MESSAGE3_IZ_ID: // Show Message3 list
				case SlpIzTableId.MESSAGE4_IZ_ID: // Show Message4 list
				case SlpIzTableId.MESSAGE5_IZ_ID: // Show Message5 list
					{
						using(SelectTableIzMsg theDlg = new SelectTableIzMsg())
						{
							theDlg.m_nSelectMode = SelectionListMode.INITIAL;
							// Unlike the other cases, this picker is given the form's m_SlpClient,
							// not the slpClient argument.
							theDlg.m_SlpClient = m_SlpClient;
							if(nTableId == SlpIzTableId.MESSAGE1_IZ_ID)
							{
								theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzFreeMsg1);
							}
							else if(nTableId == SlpIzTableId.MESSAGE2_IZ_ID)
							{
								theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzFreeMsg2);
							}
							else if(nTableId == SlpIzTableId.MESSAGE3_IZ_ID)
							{
								theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzFreeMsg3);
							}
							else if(nTableId == SlpIzTableId.MESSAGE4_IZ_ID)
							{
								theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzFreeMsg4);
							}
							else
							{
								theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzFreeMsg5);
							}
							if(theDlg.m_table.Get(out dt) != SlpErrCode.OK) 
							{
								return false;
							}
							theDlg.m_dataTable = dt;
							theDlg.m_nInitValue = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
                            nValue = (int)theDlg.GetSelectedRecNo();
						}
					}
					break;

				case SlpIzTableId.TARE_IZ_ID: // Show Tare list
					{
						using(SelectTableIzTare theDlg = new SelectTableIzTare())
						{
							theDlg.m_nSelectMode = SelectionListMode.INITIAL;
							theDlg.m_SlpClient = slpClient;
							theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzTare);
							if(theDlg.m_table.Get(out dt) != SlpErrCode.OK) 
							{
								return false;
							}
							theDlg.m_dataTable = dt;
							theDlg.m_nInitValue = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
                            nValue = (int)theDlg.GetSelectedRecNo();
						}
					}
					break;

				case SlpIzTableId.OPERATOR_IZ_ID: // Show Operator list
					{
						using(SelectTableIzOperators theDlg = new SelectTableIzOperators())
						{
							theDlg.m_nSelectMode = SelectionListMode.INITIAL;
							theDlg.m_SlpClient = slpClient;
							theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzOperator);
							if(theDlg.m_table.Get(out dt) != SlpErrCode.OK) 
							{
								return false;
							}
							theDlg.m_dataTable = dt;
							theDlg.m_nInitValue = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
                            nValue = (int)theDlg.GetSelectedRecNo();
						}
					}
					break;

				case SlpIzTableId.INSTRUCTION_IZ_ID: // Show Instruction list
					{
						using(SelectTableIzInstruction theDlg = new SelectTableIzInstruction())
						{
							theDlg.m_nSelectMode = SelectionListMode.INITIAL;
							theDlg.m_SlpClient = slpClient;
							theDlg.m_table = m_SlpClient.GetTable(SlpDataTableId.IzInstruction);
							if(theDlg.m_table.Get(out dt) != SlpErrCode.OK) 
							{
								return false;
							}
							theDlg.m_dataTable = dt;
							theDlg.m_nInitValue = nInitValue;
							if(theDlg.ShowDialog() != DialogResult.OK) 
							{
								return false;
							}
                            nValue = (int)theDlg.GetSelectedRecNo();
						}
					}
					break;

				// Any table id without a case returns false at once, with nValue 0 and no dialog
				// shown.
				default:
					return false;
			}
			return true;
		}

		#endregion

		/// <summary>
		/// Linear search of m_aEnabledMessages that returns true at the first entry equal to
		/// nCompareTableID. An empty list gives false, and duplicate entries do not change the
		/// result.
		/// </summary>
		private bool IsBuildMessageMenu(SlpDataTableId nCompareTableID)
		{
			bool bRtnValue = false;

			foreach (SlpDataTableId nTableId in m_aEnabledMessages)
			{
				if (nTableId == nCompareTableID)
				{
					bRtnValue = true;
					break;
				}
			}
			return bRtnValue;
		}

		#region // Save Changed Data

		/// <summary>
		/// Save the data which is editting into the database when application is closing.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//Stop clock. 
			timerAlarm.Enabled = false;
			// Both timers are stopped before any cleanup, so neither fires again while the client
			// is shutting down.
			timerCheckScaleStatus.Enabled = false;

			// Every step shares one try, so an exception from any step skips the rest. For
			// example, if SaveFormSizeForUser throws, batch mode is not ended and Shutdown and
			// Save never run; control goes straight to the catch.
			try 
			{
				if (m_bmpLogo != null)
				{
					m_bmpLogo.Dispose();
				}

				//Save Size.
				m_SlpClient.SaveFormSizeForUser(this);

				// End Batch mode.
				if (m_SlpClient.IsBatchMode)
				{
					// Batch mode is ended before Shutdown and Save, and only when the client
					// reports that it is in batch mode.
					m_SlpClient.EndBatchMode();
				}

				m_SlpClient.Shutdown();
				m_SlpClient.Save();
			}
			catch (Exception ex) 
			{
				// If logging the exception throws as well, the inner catch still shows the same
				// backup-failed message, so the user sees it either way.
				try
				{
                    SlpClient.m_EventLog.LogException(ex);
					ClientUtils.ShowErrorMessage(SlpErrCode.ERR_MSGID_BACKUP_FAILED);
				}
				catch
				{
					//If server is off, It is normal.
					ClientUtils.ShowErrorMessage(SlpErrCode.ERR_MSGID_BACKUP_FAILED);
				}
			}
			finally
			{
				//Monitoring Form Shown.
				this.MonitoringForm(true);

				// Closing is never cancelled here. Even when saving failed, the monitoring form is
				// shown again and the main form goes on to close.
				e.Cancel = false;
			}
		}
		#endregion

	}
}
