/*
 * Decides whether a menu node, identified by its display name, is offered to the user. Each known
 * name maps to one or more capability queries on m_SlpClient (data view, report or operation
 * support), and many answers are then narrowed by the scale models in the application setup, by
 * application settings, or by flags on SlpUtils. After the switch, a flag-driven filter can clear
 * any result except six listed names. IsUni3Exist scans the configured scale definitions for the
 * UNI-3 check. Results read live client and setup state, so the same name can give a different
 * answer after setup or connection changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Utils;
using SlpApp = Teltavik.Slp.SlpApp;

namespace SlpMain
{
    public partial class MainForm : FormEx, IParentForm
    {
        /// <summary>
        /// Determines whether the menu node is supported.
        /// </summary>
        /// <param name="sNodeName">The node name.</param>
        /// <returns>
        /// 	<c>true</c> if the specified node is supported; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSupported(string sNodeName)
        {
            // Starts false, so any name without a case label, including a null or misspelled one,
            // returns false and the node is hidden. C# switch on string compares exactly and
            // case-sensitively, so each label must match the caller's text character for
            // character.
            bool bIsSupported = false;
            // Locals declared inside one case, such as bSchemeControl and bIsLicense, are scoped
            // to the whole switch block in C#. A new case cannot reuse those names.
            switch (sNodeName)
            {
                #region Products
                case "Add/Modify/Delete PLUs":
                    // Most product entries depend only on whether the client supports a view of
                    // the matching data table.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.PLU);
                    break;
                case "Price Changes":
                    // Price Changes is gated by an operation, while Batch Price Changes below is
                    // gated by a data table. The two nodes can therefore differ for the same
                    // client.
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.PriceChanges);
                    break;
                case "Campaigns":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Campaigns);
                    break;
                case "Batch Price Changes":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.PriceChanges);
                    break;
                case "Batch Mode":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.BatchMode);
                    break;
                case "Keyboard Presets":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Keyboard);
                    break;
                case "Memo Presets":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.MemoPresets);
                    break;
                case "WMAI Memo Presets":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.WMAIMemoPresets);
                    break;
                case "Category Presets":
                    // Category Presets is shown if either table is supported. For example,
                    // CategoryPresets false and IndexPresets true gives true.
                    bool bSchemeControl = m_SlpClient.IsDataViewSupported(SlpDataTableId.CategoryPresets);
                    bool bGenControl = m_SlpClient.IsDataViewSupported(SlpDataTableId.IndexPresets);
                    bIsSupported = bSchemeControl || bGenControl;
                    break;
                case "SR Presets":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.SrPresets);
                    break;
                case "SR Images":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.SrKeyImage);
                    break;
                case "UNI-7 Presets":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Uni7Presets);
                    break;
                case "UNI-3 Presets":
                    // UNI-3 presets need both the table support and a UNI7 scale definition
                    // flagged as UNI-3.
                    bIsSupported =m_SlpClient.IsDataViewSupported(SlpDataTableId.Uni3Presets);
                    // Short-circuit evaluation skips the IsUni3Exist scan when the table is
                    // already unsupported.
                    bIsSupported = bIsSupported && IsUni3Exist();
                    break;
                case "NET4 Presets":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Net4Presets);
                    // Cleared unless at least one of the five listed models exists in the setup.
                    // For example, a setup with only UNI7 scales hides this node even when the
                    // client supports the table.
                    if(false == SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.WMAI)
                        && false == SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.IP)
                        && false == SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.AW_JP)
                        && false == SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.IP_US)
                        && false == SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.WMMICRO))
                        bIsSupported = false;
                    break;
                case "UNI-7 Images":
                    // The image nodes here depend only on the matching image table.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Uni7KeyImage);
                    break;
                case "Label Batch Printing":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.LabelBatch);
                    break;
                case "Net4 Images":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Net4Image);
                    break;
                case "UNI-8 Images":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Uni8Image);
                    break;
                case "UNI-10 Images":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Uni10Image);
                    break;
              
                    #endregion

                #region Messages
                case "Extra Message1":
                    // Every message entry except the last two delegates the whole decision to
                    // IsBuildMessageMenu, passing that message's table id.
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.ExtraMsg1);
                    break;
                case "Extra Message2":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.ExtraMsg2);
                    break;
                case "Extra Message3":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.ExtraMsg3);
                    break;
                case "Coupon":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.Coupon);
                    break;
                case "Comment":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.Comment);
                    break;
                case "Free Message1":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg1);
                    break;
                case "Free Message2":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg2);
                    break;
                case "Free Message3":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg3);
                    break;
                case "Free Message4":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg4);
                    break;
                case "Free Message5":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg5);
                    break;
                case "Free Message6":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg6);
                    break;
                case "Free Message7":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg7);
                    break;
                case "Free Message8":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg8);
                    break;
                case "Free Message9":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg9);
                    break;
                case "Free Message10":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg10);
                    break;
                case "Free Message11":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg11);
                    break;
                case "Free Message12":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg12);
                    break;
                case "Free Message13":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg13);
                    break;
                case "Free Message14":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg14);
                    break;
                case "Free Message15":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsg15);
                    break;
                case "Ingredients":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.Ingredients);
                    break;
                case "Free Message Name":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.FreeMsgName);
                    break;
                case "Storage Temperature":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.StoreTemp);
                    break;
                case "Storage Instructions":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.StoreInstruct);
                    break;
                case "POP Message":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.PopMsg);
                    break;
                case "Origin":
                    bIsSupported = IsBuildMessageMenu(SlpDataTableId.Origin);
                    break;
                case "Advertisement Messages":
                    // Advertisement Messages and Planner(Scheduler) use the client's data-view
                    // check directly rather than IsBuildMessageMenu.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.ScrollMsg);
                    break;
                case "Planner(Scheduler)":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Scheduler);
                    break;
                #endregion

                #region Setup
                case "Operators":
                    // Setup entries start from data-view support. Several are then cleared by
                    // scale-model checks.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Operators);
                    break;
                case "Store Setting":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.StoreSettings);
                    break;
                case "Department Names":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.DeptName);
                    // Cleared when SysTypeOnlyExist reports AP, a different query from the
                    // SysTypeExist presence checks used elsewhere in this method.
                    if (SlpApp.theApp.theSetup.SysTypeOnlyExist(SlpScaleModel.AP))
                        bIsSupported = false;
                    break;
                case "Group Names":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.GroupName);
                    if (SlpApp.theApp.theSetup.SysTypeOnlyExist(SlpScaleModel.AP))
                        bIsSupported = false;
                    break;
                case "WM4000 Trays":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Tray);
                    // Kept only if an LP or an AP model is configured. A setup that passes
                    // SysTypeOnlyExist for AP therefore hides Department Names but can still show
                    // this node.
                    if(!(SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.LP) 
                        || SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.AP)))
                        bIsSupported = false;
                    break;
                case "WM-NANO Trays":
                    // WM-NANO Trays make no client capability query; bExistWMNANO alone decides.
                    bIsSupported = bExistWMNANO();
                    break;
                case "WM-AI Trays":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.WMAITray);
                    // The WM-AI tray table is shown only when a WMAI scale is configured.
                    if (!SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.WMAI))
                        bIsSupported = false;
                    break;
                case "WM-MICRO Trays":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.WMMICROTray);
                    // The WM-MICRO tray table is shown only when a WMMICRO scale is configured.
                    if (!SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.WMMICRO))
                        bIsSupported = false;                       
                    break;
                case "RankMaster":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.RankMaster);
                    // RankMaster also requires SlpUtils.EnableSlpVFunc. When that flag is false,
                    // the table support is ignored.
                    if (false == SlpUtils.EnableSlpVFunc)
                        bIsSupported = false;
                    break;

                case "CustomerAccount":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Customer);
                    // Customer accounts are kept only when an IP_US, IP or AW_JP model is present.
                    // All three tests must fail to clear the result.
                    if (!SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.IP_US)
                        && !SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.IP)
                        && !SlpApp.theApp.theSetup.SysTypeExist(SlpScaleModel.AW_JP))
                        bIsSupported = false;
                    break;

                case "Traceability Data":
                    // Traceability Data has no model restriction, unlike the tray and account
                    // entries above.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Traceability);
                    break;
                #endregion

                #region Reports
                case "Sales Transaction Data":
                    // Report entries ask the client about the matching report id.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.SalesTransData);
                    break;
                case "Production Transaction Data":
                    // Hidden whenever the performance setting is on. Because the setting is tested
                    // first, the report query is skipped by short-circuit in that case.
                    bIsSupported = !SlpUtils.GetSetting(SlpSettingId.SlpSettings_PerformanceSetting)
                        && m_SlpClient.IsReportSupported(SlpReportId.ProdTransData);
                    break;
                case "PLU Total":
                    // Shown if any one of the three report ids is supported, so a client with only
                    // the on-scale production total still gets this node.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PLU_SALES)
                            || m_SlpClient.IsReportSupported(SlpReportId.PluProduct)
                            || m_SlpClient.IsReportSupported(SlpReportId.PRODUCTION_TOTAL_ON_SCALE);
                    break;
                case "Dept & Group Total":
                    // The menu labels and report ids do not always share wording, so look up the
                    // id from the case label, not by guessing from the name.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.DeptGroupProduct);
                    break;
                case "Daily Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PluDailyTotals);
                    break;
                case "Weekly Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PluWeeklyTotals);
                    break;
                case "Hourly Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PluHourlyTotals);
                    break;
                case "Operator Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.OpTotals);
                    break;
                case "Scale Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.ScaleTotals)
                                    || m_SlpClient.IsReportSupported(SlpReportId.ScaleTotals);
                    break;
                case "Batch Prod Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.BatchProd);
                    break;
                case "Batch Daily Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.BatchDailyProd);
                    break;
                case "Batch Weekly Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.BatchWeeklyProd);
                    break;
                case "Traceability Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.TraceabilityProd);
                    break;
                case "Discounted PLU Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.MarkdownPlu);
                    break;
                case "Returned PLU Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.ReturnedPlu);
                    break;
                case "Deposit Returned Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.DepositReturned);
                    break;
                case "VAT Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.VAT);
                    break;
                case "Paid In / Out":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PaidInOut);
                    break;
                case "Stamp Price Totals":
                    // This label is backed by the CouponPrice report id, matching the Stamp Price
                    // setup entry that uses the CouponPrice table.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.CouponPrice);
                    break;
                case "Operator Void Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.OperatorVoid);
                    break;
                case "PLU Void Totals":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PluVoid);
                    break;
                case "Drawer Open":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.DrawerReport);
                    break;
                case "PLU List":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PluList);
                    break;
                case "Message List":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.MessageList);
                    break;
                case "PLU by Price Zone":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.PluPriceZone);
                    break;
                case "PLU Profit List":
                    // PLU Profit List maps to the Profit report.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.Profit);
                    break;
                case "SR & UNI-7 Preset Image":
                    // One report id covers images for both preset families named in the label.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.Image);
                    break;
                case "Pricer EAN Code List":
                    bIsSupported =
                        m_SlpClient.IsReportSupported(SlpReportId.PricerEANCodeList);
                    break;
                #endregion

                #region Operations
                case "Scale Network Status":
                    // Operation entries mostly map one-to-one to an operation id on the client.
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.ScaleNetWorkStatus);
                    break;
                case "Send & Receive":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.SndAndRcv);
                    break;
                case "Receive and Delete Totals From Scales":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.ReadTotalsFromScales);
                    break;
                case "Receive Transaction Data":
                    // Shown if the client supports either transaction table. The
                    // SlpUtils.IsIPEMZHK flag then hides it regardless.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.SalesTransactionData)
                                || m_SlpClient.IsDataViewSupported(SlpDataTableId.TransactionData);
                    if(SlpUtils.IsIPEMZHK)
                        bIsSupported = false;
                    break;
                // The label ends in a single ellipsis character, not three dots. The caller's node
                // text must use the same character or this case never matches.
                case "Delete Totals on Scale…":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.DeleteTotalOnScale);
                    break;
                case "Delete Totals From Database":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.DeleteTotalFromDb);
                    break;
                case "Delete Records":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.BulkDeletions);
                    break;
                case "Import From Text File":
                    // Import and export are separate operation ids and can be enabled
                    // independently.
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.TextImport);
                    break;
                case "Export To Text File":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.TextExport);
                    break;
                case "Import Host Data":
                    // Both parts are needed: the operation must be supported, and the
                    // configuration must match one of the listed customer flags or codes. Codes
                    // are compared after ToUpper, so "caldatix" and "CALDATIX" both match.
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.HostImport) &&
                        (SlpUtils.IsZalviMex ||
                         SlpClient.m_Setup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "SYLAVIK" ||
                         SlpClient.m_Setup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "GALVENEX" ||
                         SlpClient.m_Setup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "JALVAVIA" ||
                         SlpClient.m_Setup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "WELNERIA" ||
                         SlpUtils.IsArRenbenex ||
                         SlpUtils.IsArPelsanix ||
                         SlpUtils.IsZentaViaDta ||
                         SlpUtils.IsAltaRel ||
                         SlpUtils.IsSurefire ||
                         SlpUtils.IsCyvoZa ||
                         SlpClient.m_Setup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "CALDATIX" ||
                         SlpUtils.IsZentaViaDtaLatvia ||
                         SlpUtils.IsQuaraLia);
                    break;
                case "EU Allergen Settings":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.EUAllergenSettings);
                    break;
                case "Scheduler":
                    // All three must hold: the operation is supported, the client is a remote
                    // server, and the application is not the lite version. For example, a lite
                    // build on a remote server still gets false.
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.Scheduler)
                                && m_SlpClient.m_bIsRemoteServer && !SlpApp.theApp.m_bIsLiteVersion;
                    break;
                case "Adjust Production Totals":
                    // Adjusting production totals and updating scale time are plain operation
                    // checks with no setup narrowing.
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.AdjustProd);
                    break;
                case "Update Date and Time on Scale":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.UpdateDateTime);
                    break;
                #endregion

                #region SetUp
                case "Unit Type":
                    // These setup entries use data-view support unless a case says otherwise.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.UnitType);
                    break;
                case "Menu Protect":
                    // Menu Protect needs both the table view and the SLPV_MenuProtect operation.
                    // Either one alone is not enough.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.MenuProtect) &&
                                    m_SlpClient.IsOperationSupported(SlpOperationId.SLPV_MenuProtect)
                                    ;
                    break;
                case "Currency":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Currency);
                    break;
                case "Tax":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Tax);
                    break;
                case "Scheme Table":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Scheme);
                    break;

                case "Gen Table":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Gen);
                    break;
                case "Lookup Table":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.Lookup);
                    break;
                case "Cooking Time":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.CookingTime);
                    break;
                case "Stamp Price":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.CouponPrice);
                    break;
                case "Mince Traceability Data":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.MinceTraceabilityData);
                    break;
                case "Receipt Description":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.ReceiptDescription);
                    break;
                case "Server Settings":
                    // The remote-server test comes first, so a local client never reaches the
                    // operation query.
                    bIsSupported = m_SlpClient.m_bIsRemoteServer
                                && m_SlpClient.IsOperationSupported(SlpOperationId.ServerSettings);
                    break;
                case "Currency Convert":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.CurrencyConvert);
                    // Cleared under the same AP-only check used for Department and Group Names.
                    if (SlpApp.theApp.theSetup.SysTypeOnlyExist(SlpScaleModel.AP))
                        bIsSupported = false;
                    break;

                case "Exchange Rate":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.ExchangeRate);
                    break;
                case "Change Database":
                    // Taken directly from the client's AllowChangeDb property, with no table or
                    // operation query.
                    bIsSupported = m_SlpClient.AllowChangeDb;
                    break;

                case "Save As…":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.FileSaveAs);
                    // This null check must stay before the engine comparison below. Without it, a
                    // supported operation with no database definition would throw when m_DbDef is
                    // dereferenced.
                    if (m_SlpClient.m_DbDef == null)
                        bIsSupported = false;
                    if (bIsSupported)
                        bIsSupported = (m_SlpClient.m_DbDef.m_nDbEngine == SlpDbEngine.Jet);
                    break;

                case "Database Utilitys":
                    bIsSupported = m_SlpClient.IsOperationSupported(SlpOperationId.DbUtils);
                    break;
               case "Update All PLUs to Pricer-Server":
                    bool bIsLicense;
                    // The out parameter is always assigned by the call, so bIsLicense is
                    // definitely assigned before it is read on the next line.
                    m_SlpClient.GetConnectToEslLicense(out bIsLicense);
                    // Three conditions must all be true: the license reported by the client, the
                    // stored EnableToConnectToThePricerEsl setting, and the operation support. A
                    // missing license short-circuits the other two.
                    bIsSupported = bIsLicense && SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(
                        (int)SlpSettingId.EnableToConnectToThePricerEsl)
                        && m_SlpClient.IsOperationSupported(SlpOperationId.UpdateAllPlusToPricerESL);
                    break;
                #endregion
                #region Help & Utility
                case "Refresh Setup Data":
                case "Help":
                case "About SLP-V":
                    // These three are unconditionally true inside the switch. The filter after the
                    // switch can still clear Help, because it is not in that list.
                    bIsSupported = true;
                    break;

                #endregion

                #region Indicator

                case "IndicatorItem":
                    // Indicator entries use the Iz-prefixed tables and reports.
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzItem);
                    break;
                case "IndicatorBlend":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzBlend);
                    // IndicatorBlend is cleared unless the setup reports a scale with the Blend
                    // specification.
                    if(false == SlpApp.theApp.theSetup.SysTypeIzScaleSpecificationExist(
                        ScaleSpecification.Blend))
                        bIsSupported = false;
                    break;
                case "IndicatorManufacturer":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzManufacturer);
                    break;
                case "IndicatorTare":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzTare);
                    break;
                case "IndicatorFree1":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzFreeMsg1);
                    break;
                case "IndicatorFree2":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzFreeMsg2);
                    break;
                case "IndicatorFree3":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzFreeMsg3);
                    break;
                case "IndicatorFree4":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzFreeMsg4);
                    break;
                case "IndicatorFree5":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzFreeMsg5);
                    break;
                case "IndicatorInstruction":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzInstruction);
                    // IndicatorInstruction is the reverse case: it is cleared when Blend is
                    // reported as the only specification. A setup that has Blend plus another
                    // specification keeps it.
                    if(SlpApp.theApp.theSetup.SysTypeIzScaleSpecificationOnlyExist(
                        ScaleSpecification.Blend))
                        bIsSupported = false;
                    break;
                case "IndicatorOperator":
                    bIsSupported = m_SlpClient.IsDataViewSupported(SlpDataTableId.IzOperator);
                    break;
                case "IndicatorProductionTotals":
                    // Indicator reports depend only on report support.
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.IzProductionTotals);
                    break;
                case "IndicatorItemList":
                    bIsSupported = m_SlpClient.IsReportSupported(SlpReportId.IzItemList);
                    break;
                case "Setup Utility":
                    // Setup Utility is shown only in the lite version, the opposite of the
                    // Scheduler operation, which requires a non-lite version.
                    bIsSupported = SlpApp.theApp.m_bIsLiteVersion;
                    break;
                #endregion
            }

            // Applied after the switch so it overrides every case above. Keep it last; moving it
            // earlier would let the switch overwrite its result.
            if (SlpUtils.IsCPSWHO)
            {
                // Acts as a whitelist: any name not in this list is forced false. It never forces
                // true, so "PLU List" stays false if its report is unsupported, and unknown names
                // stay false.
                if (sNodeName != "Add/Modify/Delete PLUs"
                    && sNodeName != "Net4 Images"
                    && sNodeName != "PLU List"
                    && sNodeName != "Database Utilitys"
                    && sNodeName != "Refresh Setup Data"
                    && sNodeName != "About SLP-V")
                    bIsSupported = false;
            }

            // Null input ends here as false, since no case matches and the filter can only clear.
            return bIsSupported;
        }

        /// <summary>
        /// Returns true at the first scale definition that is a UNI7 model with the UNI-3 flag set.
        /// An empty definition list returns false.
        /// </summary>
        private bool IsUni3Exist()
        {
            foreach (SlpScaleDef def in SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs)
            {
                // Both tests are required. A definition with m_bUNI_3 set but a different model is
                // ignored.
                if (def.m_nModel == SlpScaleModel.UNI7 && def.m_bUNI_3)
                    return true;
            }
            return false;
        }
    }

}
