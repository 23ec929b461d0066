/*
 * Exports PLU production, minus-PLU or top/lowest PLU sales totals for one scheduled item to a
 * comma-separated text file. DoExportPluProd copies the schedule settings into the radio-flag and
 * combo fields and picks the report field list. It then either builds top/lowest rows from sales
 * transaction data, or runs GenerateReportXml or GenerateMinusReportXml, which fill aTotalRecords
 * and m_aFieldNameList through GetProdReportData. That pipeline fetches records, narrows them by
 * date, scale, scale group, PLU, department and group, merges them per PLU, builds display rows
 * with descriptions, appends a Total row and formats decimal fields. Instance fields carry the
 * state between steps, so DoInitialSettings and the field-list setup must run before any data is
 * generated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// One instance serves one export run, and its public fields are both inputs and scratch state.
    /// m_SlpClient and m_scheduleItem must be set before DoExportPluProd is called; everything else
    /// is filled from them.
    /// </summary>
    public class TextExportPluProd
    {

        
        /// <summary>
        /// Client for every table, setup, scale and PLU lookup; it is dereferenced without a null
        /// check throughout.
        /// </summary>
        public SlpClient m_SlpClient; //Slp Client;
        /// <summary>
        /// Supplies the PLU production settings (m_PluProd) and NextExecTime, which fix the date
        /// window, filters, sort order and output path.
        /// </summary>
        public ScheduleItem m_scheduleItem;
        public string m_sErrorMsg = "";
        public string m_sFilePath ;
        public string m_sDelim = "";
        /// <summary>
        /// Filter summary written to the event log after a successful write; each generate method
        /// rebuilds it from scratch.
        /// </summary>
        public string m_sConditionForLog = "";
        /// <summary>
        /// Final display rows, each an ArrayList of column values in m_aFieldNameList order, with
        /// the Total row last when any data rows exist.
        /// </summary>
        private ArrayList aTotalRecords;
        /// <summary>
        /// Refilled from the client on every GetScaleId call rather than cached.
        /// </summary>
        private SlpArrayList scaleList;
        /// <summary>
        /// Header names aligned column for column with aTotalRecords; a Description entry follows
        /// the PLU number column.
        /// </summary>
        private ArrayList m_aFieldNameList;
        #region Properties
        /// <summary>
        /// Price master tables 2 to 5 at indexes 0 to 3, loaded by GenerateReportXml and read by
        /// GetDisplayRecords for the extension price columns.
        /// </summary>
        public List<SlpDbTable> m_PriceMasterTableList = new List<SlpDbTable>(); 
        /// <summary>
        /// Wide defaults that every generate path overwrites from the schedule before filtering.
        /// </summary>
        public DateTime StartDate = DateTime.Parse("1900-1-1");
        public DateTime EndDate = DateTime.Parse("2999-12-31");
        /// <summary>
        /// Inclusive PLU range applied by GetIntRangeRecords; the generate methods replace it with
        /// the schedule's range.
        /// </summary>
        public int StartPluNo=0;
        public int EndPluNo = 99999999;
        /// <summary>
        /// Department and group bounds are set to the same message number, so the filter is one
        /// value; -1 from a failed name lookup fails the greater-than-zero test and leaves the
        /// filter off.
        /// </summary>
        public int StartDeptNo = 0;
        public int EndDeptNo = 99999999;
        public int StartGroupNo = 0;
        public int EndGroupNo = 99999999;
        /// <summary>
        /// -1 means no single-scale filter; GetScaleId returns -1 when the scheduled scale name
        /// matches no scale.
        /// </summary>
        public int ScaleId = -1;
        /// <summary>
        /// Raw record column used to sort rows before they become display rows; set from
        /// GetOrderField.
        /// </summary>
        public int orderField = -1;
        /// <summary>
        /// 0 means production plus sales, 1 production only and 2 sales only, as read by
        /// GetProdOrSalesData; -1 passes every row through unchanged.
        /// </summary>
        public int nProdorSales = -1;
        public string StartLotNo = "0";
        public string EndLotNo = "999999999999999999999999999999";
        /// <summary>
        /// Read once when the instance is created; it selects the transaction production layout
        /// (TRANPROD_FIELDS) instead of the PLU production layout everywhere below.
        /// </summary>
        bool IsTranProd = SlpUtils.IsIPEMZHK;
        /// <summary>
        /// Empty means no scale group filter; when a group is chosen, GetScaleIdOfScaleGroup puts 0
        /// first, followed by the group's scale ids.
        /// </summary>
        public ArrayList ScaleIdOfScaleGroup = new ArrayList();
        protected int dateColId = -1;
        /// <summary>
        /// Raw record column indexes set by the GetSourceList methods; -1 turns the matching filter
        /// in GetProdReportData off.
        /// </summary>
        protected int scaleColId = -1;
        protected int pluColId = -1;
        /// <summary>
        /// Only GetSourceList sets this, and only for the transaction layout, which is what enables
        /// the special date filter.
        /// </summary>
        protected int dateSpeColId =-1;
        /// <summary>
        /// Column positions inside a department or group message record, used by
        /// GetMsgNoByDescText.
        /// </summary>
        private const int COL_MSG_DESCRIPTION = 4;
        private const int COL_MSG_MESSAGE_NO = 0;
        /// <summary>
        /// Data type value for correction records, whose weight, price, marked price and pack
        /// quantity are subtracted in GetTranProdRecords.
        /// </summary>
        private const int TRAN_ITEM_TYPE_CORRECTION = 2;
        /// <summary>
        /// Printable filter line (type, dates, scale, department, group) built alongside the log
        /// text.
        /// </summary>
        private string m_sCondition = "";
        #endregion Properties

        #region Class Variables
        /// <summary>
        /// Report content choice; DoInitialSettings only ever sets one of these to true, and none
        /// of them when the stored value matches no case.
        /// </summary>
        public bool bRadioPluTotals;
        public bool bRadioMinusPluTotals;
        public bool bRadioPluTopLowestSaleTotals;

        /// <summary>
        /// Production/sales choice; it is turned into nProdorSales by GenerateReportXml.
        /// </summary>
        public bool bRadioProdandSales;
        public bool bRadioProd;
        public bool bRadioSales;

        /// <summary>
        /// Line display choice; the first-line option truncates descriptions through
        /// GetFirstRowData.
        /// </summary>
        public bool bRadioAllLine;
        public bool bRadioFirstLine;

        /// <summary>
        /// Printable fields in display order after ProdReportFieldComparer sorting; each m_nId is
        /// also the column index of that value in a raw record.
        /// </summary>
        private ArrayList m_aFields;
        /// <summary>
        /// Working record list that GetProdReportData replaces at each filter and aggregation step.
        /// </summary>
        ArrayList allList;

        /// <summary>
        /// Set only by InitMinusReportFileds when the first sorted field is editable; it adds a
        /// blank leading column to the header and every data row and shifts column indexes by one
        /// in the formatting and summing code.
        /// </summary>
        protected bool bFirstColumnIsCalColumn;

        /// <summary>
        /// Copies of the schedule settings made by DoInitialSettings, used for sorting, scale group
        /// lookup and log text.
        /// </summary>
        public int nComboSortBy;
        public int nNumTextFrom;
        public int nNumTextTo;
        public int nComboScaleGroupSelectedIndex;

        public String sCombDept;
        public String sCombGroup;
        public String sComboScale;
        public String sComboScaleGroup;

        public DateTime datePickerFrom;
        public DateTime datePickerTo;

        #endregion Class Variables

        /// <summary>
        /// Runs one export. The top/lowest mode builds its own rows and header. The other modes
        /// build aTotalRecords and m_aFieldNameList and write them with the description column
        /// quoted. Write errors inside the try block are logged and returned as an error, and the
        /// streams are closed in finally. When there is no data the method logs "No Report Data!" and creates no file.
        /// </summary>
        public SlpErrCode DoExportPluProd(ExportProgressShow progress)
        {
            // Declared outside the branches so that the write error path and the final logging
            // share one result.
            SlpErrCode e = new SlpErrCode();
            string ss = "";
            FileStream fs = null;
            StreamWriter sw = null;

            // Must run first, because the radio flags it sets decide which field list is loaded
            // and which report path is taken.
            DoInitialSettings();

            // Loads m_aFields before any data is generated, since filtering, merging, display and
            // formatting all index records through these fields.
            if (bRadioMinusPluTotals)
            {
                InitMinusReportFileds(SlpApp.theApp.theSetup.m_SlpSetupProdReport.m_aMinusPluFields.m_aFields);
            }
            else if (IsTranProd)
            {
                InitReportFileds(SlpApp.theApp.theSetup.m_SlpSetupProdTransaction.m_aTransactionProdFields.m_aFields);
            }
            else
            {
                InitReportFileds(SlpApp.theApp.theSetup.m_SlpSetupProdReport.GetPluProdFieldsWithExtension().m_aFields);
            }

            // The top/lowest path needs both the server capability and the flag. If the flag is
            // set but the report is unsupported, GenerateReportXml returns at once, both lists
            // stay null and the method returns without writing a file.
            if (m_SlpClient.IsReportSupported(SlpReportId.PluTopLowest10ScaleTotals) && bRadioPluTopLowestSaleTotals)
            {
                // Window runs back the configured number of days from the next execution time; for
                // example, 7 export days ending on the 10th start on the 3rd.
                StartDate = m_scheduleItem.NextExecTime.AddDays(-m_scheduleItem.m_PluProd.m_nExportDays);
                EndDate = m_scheduleItem.NextExecTime;

                // A monthly schedule with both day counts at 31 uses the whole calendar month of
                // NextExecTime instead; a leap-year February gives day 1 to day 29.
                if (m_scheduleItem.m_PluProd.m_nRepeatTypeforPluProd == (int)ScheduleRepeatType.Monthly &&
                    m_scheduleItem.m_PluProd.m_nExportDays == 31 && m_scheduleItem.m_PluProd.m_nExportMonthlyDays == 31)
                {
                    StartDate = new DateTime(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month, 1);
                    EndDate = new DateTime(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month, DateTime.DaysInMonth(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month));
                }
                var topLowestPluSalesDataList = GenerateTopLowestPluSalesDataList(StartDate, EndDate);
                // An empty list, including one cut short by an exception inside the generator,
                // logs "No Report Data!" and returns without creating the file.
                if (topLowestPluSalesDataList.Count <= 0)
                {
                    m_sConditionForLog = string.Format("No Report Data!");
                    SlpApp.theApp.m_EventLog.LogMessage(m_sConditionForLog);                    
                    return e;
                }

                // With the time stamp option, the local time is inserted between the file name and
                // its extension: dir\report.csv becomes dir\report followed by ddMMyyyyHHmmss and
                // then .csv.
                var fileName = m_scheduleItem.m_PluProd.m_sExportFilePath;
                if (m_scheduleItem.m_PluProd.m_bAddTimeStampToName)
                {
                    var extension = Path.GetExtension(fileName);
                    var name = Path.GetFileNameWithoutExtension(fileName);
                    var path = Path.GetDirectoryName(fileName);
                    var curDateTime = DateTime.Now.ToString("ddMMyyyyHHmmss");
                    fileName = string.Format(@"{0}\{1}{2}{3}", path, name, curDateTime, extension);
                }
                // FileMode.Create overwrites an existing file, and FileShare.None keeps other
                // processes from opening it while it is written.
                using (FileStream fs1 = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (StreamWriter m_StreamWriter = new StreamWriter(fs1, Encoding.Default))
                    {
                        // Header cells are localized titles, each wrapped in double quotes.
                        string sDelim = String.Empty;
                        sDelim = string.Format("\"{0}\"", ResourceManage.GetString("From"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("To"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("Type"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("PLU No."));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("Name"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("Weight"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("Quantity"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("Price"));
                        sDelim += string.Format(",\"{0}\"", ResourceManage.GetString("Sales %"));
                        m_StreamWriter.WriteLine(sDelim);

                        // Each row repeats the period; the title, dates and name are quoted, while
                        // the numeric values are written unquoted as their formatted text.
                        foreach (var data in topLowestPluSalesDataList)
                        {
                            sDelim = String.Empty;
                            sDelim += string.Format("\"{0}\"", StartDate.ToShortDateString());
                            sDelim += string.Format(",\"{0}\"", EndDate.ToShortDateString());
                            sDelim += string.Format(",\"{0}\"", data.ReportTitle);
                            sDelim += string.Format(",{0}", data.PluNo.ToString());
                            // The generator joins the two description lines with "\n", which is
                            // turned into a space here so that each record stays on one line.
                            sDelim += string.Format(",\"{0}\"", data.Name.Replace("\n", " "));
                            sDelim += string.Format(",{0}", data.WeightFormatExp.ToString());
                            sDelim += string.Format(",{0}", data.QuantityFormatExp.ToString());
                            sDelim += string.Format(",{0}", data.PriceFormatExp.ToString());
                            sDelim += string.Format(",{0}", data.SalesPercentFormatExp.ToString());
                            m_StreamWriter.WriteLine(sDelim);
                        }
                    }
                }
                // Logs the date range condition that the generator stored in m_sConditionForLog.
                SlpApp.theApp.m_EventLog.LogMessage(m_sConditionForLog);
            }
            else
            {
				if (bRadioMinusPluTotals)
                {
                    GenerateMinusReportXml();
                }
                else
                {
                    GenerateReportXml();
                }

                // Both stay null when the generator returned early or threw before assigning them,
                // so no file is written and the result stays as initialized.
                if (m_aFieldNameList==null || aTotalRecords==null)
                {
                    return e;
                }
                // The Total row is appended only when data rows exist, so a count of zero really
                // means no rows.
                if (aTotalRecords.Count <= 0)
                {
                    m_sConditionForLog = string.Format("No Report Data!");
                    SlpApp.theApp.m_EventLog.LogMessage(m_sConditionForLog);
                    return e;
                }

                var sPath = m_scheduleItem.m_PluProd.m_sExportFilePath;
                if (m_scheduleItem.m_PluProd.m_bAddTimeStampToName)
                {
                    var extension = Path.GetExtension(sPath);
                    var name = Path.GetFileNameWithoutExtension(sPath);
                    var path = Path.GetDirectoryName(sPath);
                    var curDateTime = DateTime.Now.ToString("ddMMyyyyHHmmss");
                    sPath = string.Format(@"{0}\{1}{2}{3}", path, name, curDateTime, extension);
                }
                // The outer fs and sw are reused so the finally block can close whatever was
                // opened before a failure.
                fs = null;
                sw = null;

                string sline = "";
                string sLines = "";
                int nDescColumn = -1;
                int i = 0;

                try
                {
                    fs = new FileStream(sPath, FileMode.Create, FileAccess.Write, FileShare.None);
                    sw = new StreamWriter(fs, Encoding.Default);

                    // Finds the column to quote by comparing header text with the localized
                    // "Description" string; this matches because both field-name builders insert
                    // that same string.
                    for (i = 0; i < m_aFieldNameList.Count; i++)
                    {
                        if (m_aFieldNameList[i].ToString().Trim() == ResourceManage.GetString("Description").Trim())
                        {
                            nDescColumn = i;
                        }

                        sline = sline + m_aFieldNameList[i].ToString() + ",";
                    }

                    // Drops the trailing comma. With an empty field list, Substring(0, -1) throws,
                    // which the catch reports as InternalSoftError.
                    sw.WriteLine(sline.Substring(0, sline.Length - 1));
                    
                    // Only the description cell is quoted, and its CRLF line breaks become spaces;
                    // every other value is written with ToString as it stands.
                    foreach (ArrayList objarray in aTotalRecords)
                    {
                        sLines = "";

                        for (i = 0; i < objarray.Count; i++)
                        {
                            if (i == nDescColumn)
                            {
                                sLines = sLines + "\"" + objarray[i].ToString().Replace("\r\n"," ") + "\",";
                            }
                            else
                            {
                                sLines = sLines + objarray[i].ToString() + ",";
                            }
                        }

                        sw.WriteLine(sLines.Substring(0, sLines.Length - 1));
                    }

                    SlpApp.theApp.m_EventLog.LogMessage(m_sConditionForLog);
                }
                catch (Exception ex)
                {
                    // Any write failure is logged with the exception and returned as
                    // InternalSoftError; the partial file is left on disk.
                    SlpClient.m_EventLog.LogException(ex, SlpUtils.GetErrorMessage(SlpErrCode.InternalSoftError));
                    e = SlpErrCode.InternalSoftError;
                }
                finally
                {
                    // The writer is closed before the underlying stream so that buffered text is
                    // flushed first.
                    if (sw != null)
                        sw.Close();
                    if (fs != null)
                        fs.Close();
                }
            }

            // Non-OK results are written to both the local event log and the server log using the
            // localized error template.
            if (e != SlpErrCode.OK)
            {
                ss = ResourceManage.GetString("LogTextExportError");
                ss = string.Format(ss, SlpUtils.GetErrorMessage(e));
                SlpClient.m_EventLog.LogMessage(ss);
                m_SlpClient.WriteServerLog(ss);
            }
            return e;
        }
        /// <summary>
        /// Translates the stored integer choices into the radio flags and copies the remaining
        /// settings into the combo fields. Values outside the enum cases leave every flag in that
        /// group false; an unknown production/sales choice then behaves as sales only in
        /// GenerateReportXml.
        /// </summary>
        private void DoInitialSettings()
        {

            switch (m_scheduleItem.m_PluProd.m_nPluContents)
            {
                case (int)enPluContents.PluTotals:
                    bRadioPluTotals = true;
                    break;
                case (int)enPluContents.MinusPluTotals:
                    bRadioMinusPluTotals = true;
                    break;
                case (int)enPluContents.TopLowestPluSalesTotals:
                    bRadioPluTopLowestSaleTotals = true;
                    break;
            }

            switch (m_scheduleItem.m_PluProd.m_nExportType)
            {
                case (int)enExportType.ProductionandSalesTotals:
                    bRadioProdandSales = true;
                    break;
                case (int)enExportType.ProductionTotalsonly:
                    bRadioProd = true;
                    break;
                case (int)enExportType.SalesTotalsonly:
                    bRadioSales = true;
                    break;
            }

            switch (m_scheduleItem.m_PluProd.m_nShowPluLines)
            {
                case (int)enShowPluLines.AllLines:
                    bRadioAllLine = true;
                    break;
                case (int)enShowPluLines.FirstLineOnly:
                    bRadioFirstLine = true;
                    break;
            }

            nComboSortBy = m_scheduleItem.m_PluProd.m_nSortby;
            nNumTextFrom = m_scheduleItem.m_PluProd.m_nPluNumFrom;
            nNumTextTo = m_scheduleItem.m_PluProd.m_nPluNumTo;
            nComboScaleGroupSelectedIndex = m_scheduleItem.m_PluProd.m_nScalesGroup;
            sCombDept = m_scheduleItem.m_PluProd.m_sDepartment;
            sCombGroup = m_scheduleItem.m_PluProd.m_sGroup;
            sComboScale = m_scheduleItem.m_PluProd.m_sScales;
            sComboScaleGroup = m_scheduleItem.m_PluProd.m_sScalesGroup;

        }
        /// <summary>
        /// Builds the top and lowest ten PLUs by summed price from sales transaction records in the
        /// window. Each returned item also carries the single subtotal sum for the whole period. On
        /// an exception it logs the error and returns whatever was added so far.
        /// </summary>
        private List<TopLowestPluSalesDataForScheduler> GenerateTopLowestPluSalesDataList(DateTime dtStartDate, DateTime dtEndDate)
        {
            var topLowestPluSalesDataList = new List<TopLowestPluSalesDataForScheduler>();
            Stopwatch sw_2 = new Stopwatch();
            sw_2.Start();
            try
            {
                // Only the date range is logged for this report, and it is prefixed with ", " as
                // the other conditions are.
                this.m_sConditionForLog = string.Format(", {0}{1} - {2}", ResourceManage.GetString("Date Range:"), dtStartDate, dtEndDate);
                ArrayList names = new ArrayList();

                // The order of these column ids fixes the column order of each returned record,
                // which the indexes read below depend on.
                names.Add(15);
                names.Add(20);
                names.Add(30);
                names.Add(33);
                names.Add(24);

                names.Add(1);
                names.Add(6);
                names.Add(45);

                ArrayList records;
                // The start and end are widened to whole days, from midnight to 23:59:59.
                m_SlpClient.GetSelSTranRecords(SlpSTranTableId.SalesTransactionData, names, dtStartDate.ToString("yyyy-MM-dd 0:00:00"), dtEndDate.ToString("yyyy-MM-dd 23:59:59"), out records);

                // Sorting by the PLU column puts each PLU's records next to each other, which the
                // grouping loop relies on.
                ArrayComparerByNumeric compare = new ArrayComparerByNumeric(0);
                records.Sort(compare);

                //records: plu = 0; weight = 1; weight = 2; quantity = 3; price = 4; item = 5; item_type = 6; subtot = 7
                if (records.Count > 0)
                {

                    // -1 guarantees that the first record opens a new group.
                    int prevPluNo = -1;
                    int nSumSubTotalPrice = 0;
                    TopLowestPluSalesDataForScheduler topLowestPluSales = null;
                    var todoData = new List<TopLowestPluSalesDataForScheduler>();
                    foreach (ArrayList rec in records)
                    {
                        // A PLU number different from the previous record starts a new aggregate,
                        // with decimal settings taken from the PLU weight and unit price fields.
                        if (Convert.ToInt32(rec[0]) != prevPluNo)
                        {
                            prevPluNo = Convert.ToInt32(rec[0]);
                            topLowestPluSales = new TopLowestPluSalesDataForScheduler();
                            topLowestPluSales.CurrencyUnit = SlpApp.theApp.theSetup.m_GeneralSettings.m_sCurrency;
                            topLowestPluSales.DecPtDigitsWeight = SlpClient.m_Setup.m_aPluFields.GetSlpField((int)PLU_FIELDS.FIXWGHT).m_nDecPtDigits;
                            topLowestPluSales.DecPtDigitsPrice = SlpClient.m_Setup.m_aPluFields.GetSlpField((int)PLU_FIELDS.UNITPRICE).m_nDecPtDigits;
                            topLowestPluSales.Group = TopLowestPluSalesDataForScheduler.GroupType.Top;
                            topLowestPluSales.PluNo = prevPluNo;

                            // The name is the two description lines joined by "\n", or the
                            // localized "Unknown" when the PLU summary is missing.
                            var pluInfo = this.m_SlpClient.GetPluSummary(prevPluNo);
                            if (pluInfo != null)
                            {
                                topLowestPluSales.Name = pluInfo.m_sDescLine1 + "\n" + pluInfo.m_sDescLine2;
                            }
                            else
                            {
                                topLowestPluSales.Name = ResourceManage.GetString("Unknown");
                            }
                            todoData.Add(topLowestPluSales);
                        }

                        // Both weight columns add into the one Weight total.
                        topLowestPluSales.Weight += Convert.ToInt32(rec[1]);//weight
                        topLowestPluSales.Weight += Convert.ToInt32(rec[2]);//weight
                        topLowestPluSales.Quantity += Convert.ToInt32(rec[3]);//quantity
                        topLowestPluSales.Price += Convert.ToInt32(rec[4]);//price

                        // Only records that pass the item and item type test add to
                        // nSumSubTotalPrice, which is one running total across all PLUs, not a
                        // per-PLU figure.
                        if (Convert.ToInt32(rec[5]) == 1)
                        {
                            if (Convert.ToInt32(rec[6]) == 0 || Convert.ToInt32(rec[6]) == 4)
                            {
                                nSumSubTotalPrice += Convert.ToInt32(rec[7]);
                            }
                        }
                    }

                    // Drops PLU numbers of zero or below, then ranks by summed price, highest
                    // first.
                    todoData = todoData.Where(x => x.PluNo > 0).OrderByDescending(x => x.Price).ToList();
                    // Up to ten top entries are cloned so that the same data object can also
                    // appear in the lowest group with a different Group value.
                    for (int i = 0; i < todoData.Count && i < 10; i++)
                    {
                        topLowestPluSales = todoData[i].Clone();
                        topLowestPluSales.Group = TopLowestPluSalesDataForScheduler.GroupType.Top;
                        topLowestPluSales.SumSubTotalPrice = nSumSubTotalPrice;
                        topLowestPluSalesDataList.Add(topLowestPluSales);
                    }
                    // The lowest group is the last ten in the descending list and exists only when
                    // there are more than ten PLUs. With 15 PLUs, ranks 1 to 10 are top and ranks
                    // 6 to 15 are lowest, so ranks 6 to 10 appear in both groups.
                    if (todoData.Count > 10)
                    {
                        for (int i = todoData.Count - 10; i < todoData.Count; i++)
                        {
                            topLowestPluSales = todoData[i].Clone();
                            topLowestPluSales.Group = TopLowestPluSalesDataForScheduler.GroupType.Lowest;
                            topLowestPluSales.SumSubTotalPrice = nSumSubTotalPrice;
                            topLowestPluSalesDataList.Add(topLowestPluSales);
                        }
                    }
                }
                sw_2.Stop();
            }
            catch (Exception exception)
            {
                sw_2.Stop();
                SlpClient.m_EventLog.LogException(exception);
                SlpErrCode error = SlpErrCode.InternalSoftError;
                SlpClient.m_EventLog.LogError(error);
            }
            // The elapsed time is logged on both the success and the failure path.
            SlpClient.m_EventLog.LogMessage("[GenerateTopLowestPluSalesDataForSchedulerList] Time that was used to create data= " + sw_2.Elapsed.ToString());
            return topLowestPluSalesDataList;
        }

        /// <summary>
        /// Maps the sort choice to the raw column that GetDisplayRecords and GetDisplayMinusRecords
        /// sort by. The transaction layout has its own column set; any unknown choice sorts by PLU
        /// number.
        /// </summary>
        private int GetOrderField()
        {
            if (SlpUtils.IsIPEMZHK)
            {
                switch (nComboSortBy)
                {
                    case (int)enSeqOrderNo.PluNoOrder:
                        return (int)TRANPROD_FIELDS.PLUNO;
                    case (int)enSeqOrderNo.DescOrder:
                        return (int)TRANPROD_FIELDS.WEIGHT;
                    case (int)enSeqOrderNo.DeptOrder:
                        return (int)TRANPROD_FIELDS.PRICE;
                    case (int)enSeqOrderNo.GroupOrder:
                        return (int)TRANPROD_FIELDS.MARKPRICE;
                    default:
                        return (int)TRANPROD_FIELDS.PLUNO;
                }
            }

            switch (nComboSortBy)
            {
                case (int)enSeqOrderNo.PluNoOrder:
                    return (int)PLUPROD_FIELDS.PLUNO;
                case (int)enSeqOrderNo.DescOrder:
                    return (int)PLUPROD_FIELDS.SHORTNAME;
                case (int)enSeqOrderNo.DeptOrder:
                    return (int)PLUPROD_FIELDS.DEPT_NO;
                case (int)enSeqOrderNo.GroupOrder:
                    return (int)PLUPROD_FIELDS.GROUP_NO;
                default:
                    return (int)PLUPROD_FIELDS.PLUNO;
            }
        }

        /// <summary>
        /// Returns the id of the first scale whose name equals the given text exactly, or -1 when
        /// none matches, which disables the single-scale filter.
        /// </summary>
        private int GetScaleId(string sScaleName)
        {
            m_SlpClient.GetScaleStatusList(out scaleList);

            foreach (SlpScaleSts sc in scaleList)
            {
                if (sc.m_sName == sScaleName)
                {
                    return sc.m_nId;
                }
            }
            return -1;
        }
        /// <summary>
        /// Prepares the minus-PLU report by setting the date window, PLU range, scale, department,
        /// group and sort order, then fills aTotalRecords, the header list and the log text.
        /// Exceptions are logged and swallowed, which can leave aTotalRecords and m_aFieldNameList
        /// null for DoExportPluProd to detect.
        /// </summary>
        private void GenerateMinusReportXml()
        {
            try
            {

                // Same window rule as the top/lowest path: the export days before NextExecTime, or
                // the whole calendar month in the monthly 31/31 case.
                StartDate = m_scheduleItem.NextExecTime.AddDays(-m_scheduleItem.m_PluProd.m_nExportDays);
                EndDate = m_scheduleItem.NextExecTime;
                if (m_scheduleItem.m_PluProd.m_nRepeatTypeforPluProd == (int)ScheduleRepeatType.Monthly &&
                    m_scheduleItem.m_PluProd.m_nExportDays == 31 && m_scheduleItem.m_PluProd.m_nExportMonthlyDays == 31)
                {
                    StartDate = new DateTime(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month, 1);
                    EndDate = new DateTime(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month, DateTime.DaysInMonth(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month));
                }
                StartPluNo = m_scheduleItem.m_PluProd.m_nPluNumFrom;
                EndPluNo = m_scheduleItem.m_PluProd.m_nPluNumTo;

                ScaleId = GetScaleId(m_scheduleItem.m_PluProd.m_sScales);

                // Department and group names are resolved to message numbers; no match gives -1,
                // which leaves that filter off in GetProdReportData.
                StartDeptNo = GetMsgNoByDescText(m_SlpClient, SlpDataTableId.DeptName, m_scheduleItem.m_PluProd.m_sDepartment);
                EndDeptNo = StartDeptNo;
                StartGroupNo = GetMsgNoByDescText(m_SlpClient, SlpDataTableId.GroupName, m_scheduleItem.m_PluProd.m_sGroup);
                EndGroupNo = StartGroupNo;
                orderField = GetOrderField();
                aTotalRecords = GetProdReportData();
                // The first-line option also writes m_bFirstRow into the shared general setup
                // before the descriptions are truncated.
                if (bRadioFirstLine)
                {
                    SetIsFirstRowShow();
                    aTotalRecords = GetFirstRowData(aTotalRecords);
                }

                // Logs the schedule's PLU range as copied into nNumTextFrom and nNumTextTo.
                m_sConditionForLog = string.Format("{0}: {1} - {2}", ResourceManage.GetString("PLU No."), nNumTextFrom, nNumTextTo);

                // Builds the printable condition line; the department and group are shown by their
                // selected names, not the resolved numbers.
                string sLines = ResourceManage.GetString("Date Range:") + StartDate.ToShortDateString() + " - " + EndDate.ToShortDateString() + "     " +
                    ResourceManage.GetString("Scale:") + sComboScale;
                sLines = sLines + "\t" + ResourceManage.GetString("Department:") + sCombDept + "     " +
                    ResourceManage.GetString("Group:") + sCombGroup;

                // Header names must come from the same m_aFields as the rows so that the
                // Description column lines up.
                m_aFieldNameList = GetDisplayProdMinusReportFieldNames();
                m_sCondition = sLines;
                m_sConditionForLog += string.Format(", {0} {1}, {2} {3}, {4} {5}, {6}: {7}, {8}{9} - {10}",
                    ResourceManage.GetString("Department:"), sCombDept,
                    ResourceManage.GetString("Group:"), sCombGroup,
                    ResourceManage.GetString("Scale:"), sComboScale,
                    ResourceManage.GetString("Scale Group"), sComboScaleGroup,
                    ResourceManage.GetString("Date Range:"), StartDate.ToShortDateString(), EndDate.ToShortDateString());

                if (bRadioAllLine)
                {
                    m_sConditionForLog += string.Format(", {0}{1}", ResourceManage.GetString("PrintType"), "Show All Lines");
                }
                else if (bRadioFirstLine)
                {
                    m_sConditionForLog += string.Format(", {0}{1}", ResourceManage.GetString("PrintType"), "Show 1st Line Only");
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex, SlpUtils.GetErrorMessage(SlpErrCode.InternalSoftError));
            }

        }
		/// <summary>
		/// Prepares the PLU production or transaction production report the same way as
		/// GenerateMinusReportXml, and also loads the price master tables and applies the scale
		/// group and production/sales choices. Exceptions are logged and swallowed.
		/// </summary>
		private void GenerateReportXml()
        {
            try
            {

                // The top/lowest report is written elsewhere, so this method leaves both result
                // lists untouched.
                if (bRadioPluTopLowestSaleTotals)
                {
                    return;
                }

                // Loads the four tables whose ids start at PriceMaster2; GetDisplayRecords reads
                // them by index 0 to 3 for PRICEMASTER2 to PRICEMASTER5.
                m_PriceMasterTableList = new List<SlpDbTable>();
                for (int k = 0; k < 4; k++)
                {
                    m_PriceMasterTableList.Add(m_SlpClient.GetTable((SlpDataTableId)((int)SlpDataTableId.PriceMaster2 + k)));
                }

                StartDate = m_scheduleItem.NextExecTime.AddDays(-m_scheduleItem.m_PluProd.m_nExportDays);
                EndDate = m_scheduleItem.NextExecTime;
                if (m_scheduleItem.m_PluProd.m_nRepeatTypeforPluProd == (int)ScheduleRepeatType.Monthly &&
                    m_scheduleItem.m_PluProd.m_nExportDays == 31 && m_scheduleItem.m_PluProd.m_nExportMonthlyDays == 31)
                {
                    StartDate = new DateTime(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month, 1);
                    EndDate = new DateTime(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month, DateTime.DaysInMonth(m_scheduleItem.NextExecTime.Year, m_scheduleItem.NextExecTime.Month));
                }
                StartPluNo = m_scheduleItem.m_PluProd.m_nPluNumFrom;
                EndPluNo = m_scheduleItem.m_PluProd.m_nPluNumTo;

                ScaleId = GetScaleId(m_scheduleItem.m_PluProd.m_sScales);

                StartDeptNo = GetMsgNoByDescText(m_SlpClient, SlpDataTableId.DeptName, m_scheduleItem.m_PluProd.m_sDepartment);
                EndDeptNo = StartDeptNo;
                StartGroupNo = GetMsgNoByDescText(m_SlpClient, SlpDataTableId.GroupName, m_scheduleItem.m_PluProd.m_sGroup);
                EndGroupNo = StartGroupNo;
                orderField = GetOrderField();
                // The scale group and production/sales choices apply only to the PLU production
                // layout; in the transaction layout nProdorSales keeps its current value.
                if (!SlpUtils.IsIPEMZHK)
                {
                    ScaleIdOfScaleGroup = GetScaleIdOfScaleGroup(nComboScaleGroupSelectedIndex);

                    if (bRadioProdandSales)
                        nProdorSales = 0;
                    else if (bRadioProd)
                        nProdorSales = 1;
                    else
                        nProdorSales = 2;
                }

                // GetProdReportData uses every value set above, so it must come after them.
                aTotalRecords = GetProdReportData();
                if (bRadioFirstLine)
                {
                    SetIsFirstRowShow();
                    aTotalRecords = GetFirstRowData(aTotalRecords);
                }

                string sLines = "";
                m_sConditionForLog = "";
                // Only the PLU totals report starts the condition with its Type text; otherwise
                // the log text begins with the ", " of the PLU range part.
                if (bRadioPluTotals)
                {
                    sLines += ResourceManage.GetString("Type:");
                    if (bRadioProdandSales)
                        sLines += ResourceManage.GetString("Production and Sales Totals");
                    else if (bRadioProd)
                        sLines += ResourceManage.GetString("Production Totals only");
                    else
                        sLines += ResourceManage.GetString("Sales Totals only");

                    m_sConditionForLog = sLines;
                    sLines += "\t";
                }

                m_sConditionForLog += string.Format(", {0}: {1} - {2}", ResourceManage.GetString("PLU No."), nNumTextFrom, nNumTextTo);

                sLines += ResourceManage.GetString("Date Range:") + StartDate.ToShortDateString() + " - " + EndDate.ToShortDateString() + "     " +
                    ResourceManage.GetString("Scale:") + sComboScale;
                sLines = sLines + "\t" + ResourceManage.GetString("Department:") + sCombDept + "     " +
                    ResourceManage.GetString("Group:") + sCombGroup;

                // The header is built after the rows, but both follow m_aFields order.
                ArrayList displayReportFileds = GetDisplayProdReportFieldNames();

                m_aFieldNameList = displayReportFileds;

                m_sCondition = sLines;
                m_sConditionForLog += string.Format(", {0} {1}, {2} {3}, {4} {5}, {6}: {7}, {8}{9} - {10}",
                    ResourceManage.GetString("Department:"), sCombDept,
                    ResourceManage.GetString("Group:"), sCombGroup,
                    ResourceManage.GetString("Scale:"), sComboScale,
                    ResourceManage.GetString("Scale Group"), sComboScaleGroup,
                    ResourceManage.GetString("Date Range:"), StartDate.ToShortDateString(), EndDate.ToShortDateString());
                if (bRadioAllLine)
                {
                    m_sConditionForLog += string.Format(", {0}{1}", ResourceManage.GetString("PrintType"), "Show All Lines");
                }
                else if (bRadioFirstLine)
                {
                    m_sConditionForLog += string.Format(", {0}{1}", ResourceManage.GetString("PrintType"), "Show 1st Line Only");
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex, SlpUtils.GetErrorMessage(SlpErrCode.InternalSoftError));
            }

        }
        /// <summary>
        /// Loads every record of the given message table and returns the number of the first one
        /// whose description text matches, or -1.
        /// </summary>
        public static int GetMsgNoByDescText(SlpClient slp_client, SlpDataTableId table_id, string desc_text)
        {

            ArrayList msg_list;
            slp_client.GetAllRecords(table_id, null, out msg_list);

            return GetMsgNoByDescText(msg_list, desc_text);

        }
        /// <summary>
        /// Compares the text form of the description column exactly; an empty list or no match
        /// returns -1.
        /// </summary>
        public static int GetMsgNoByDescText(ArrayList msg_list, string desc_text)
        {

            foreach (ArrayList rec in msg_list)
            {
                if (SlpDescTextUtils.GetAsText(rec[COL_MSG_DESCRIPTION].ToString()) == desc_text)
                {
                    return (int)rec[COL_MSG_MESSAGE_NO];
                }
            }
            return -1;
        }

        /// <summary>
        /// Stores the first-line choice in the general setup on the server. The fetch with true is
        /// paired with LockSetupObject(..., false) after the put; a failed fetch is logged and the
        /// method returns without changing anything.
        /// </summary>
        private void SetIsFirstRowShow()
        {
            object setupObject;

            SlpErrCode error = m_SlpClient.GetSetupObject(SlpSetupType.GeneralSettings, true, out setupObject);
            if (error != SlpErrCode.OK)
            {
                SlpClient.m_EventLog.LogMessage(error);
                return;
            }

            ((SlpGeneralSetup)setupObject).m_bFirstRow = bRadioFirstLine;

            m_SlpClient.PutSetupObject(SlpSetupType.GeneralSettings, setupObject);
            m_SlpClient.LockSetupObject(SlpSetupType.GeneralSettings, false);
        }

        /// <summary>
        /// Get Scale Id Of Scale Group Index
        /// </summary>
        /// <param name="ScaleGroupIndex"></param>
        /// <returns></returns>
        private ArrayList GetScaleIdOfScaleGroup(int ScaleGroupIndex)
        {
            ArrayList scaleIds = new ArrayList();
            if (ScaleGroupIndex > 0)
            {
                // Scale id 0 is always accepted together with the group's scales.
                scaleIds.Add(0);
                SlpScaleGroupDef scaleGroup = (SlpScaleGroupDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleGroupDefs[ScaleGroupIndex - 1];
                int nScaleGroupId = scaleGroup.m_nId;

                // Collects every configured scale whose group number equals the chosen group's id.
                foreach (SlpScaleDef scaleDef in SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs)
                {
                    if (scaleDef.m_nScaleGroupNo == nScaleGroupId)
                    {
                        scaleIds.Add(scaleDef.m_nId);
                    }
                }
            }
            return scaleIds;
        }

        /// <summary>
        /// Keeps the printable fields except the scale and date columns (and, in the transaction
        /// layout, the other excluded ids), then sorts them into display order. Any exception
        /// leaves m_aFields partly filled.
        /// </summary>
        private void InitReportFileds(ArrayList aReportFileds)
        {
            try
            {
                m_aFields = new ArrayList();

                foreach (SlpField sf in aReportFileds)
                {
                    if (IsTranProd)
                    {
                        if (sf.m_nId == (int)TRANPROD_FIELDS.SCALE_ID || sf.m_nId == (int)TRANPROD_FIELDS.CREATEDATA || sf.m_nId == (int)TRANPROD_FIELDS.LOTNO || sf.m_nId == 18 || sf.m_nId == 19)
                            continue;
                        else if (sf.m_nId == (int)TRANPROD_FIELDS.CREATTIME)
                            continue;
                    }
                    else {
                        if (sf.m_nId == (int)PLUPROD_FIELDS.SCALE_ID || sf.m_nId == (int)PLUPROD_FIELDS.DATE)
                            continue;
                    }
                    if (sf.m_bIsPrint)
                    {
                        m_aFields.Add(sf);
                    }
                }

                IComparer myComparer = new ProdReportFieldComparer();
                m_aFields.Sort(myComparer);
            }
            catch
            { }
        }
        /// <summary>
        /// Same selection for the minus report. It also sets bFirstColumnIsCalColumn when the first
        /// sorted field is editable, which shifts every later column by one.
        /// </summary>
        private void InitMinusReportFileds(ArrayList aReportFileds)
        {
            try
            {
                m_aFields = new ArrayList();

                foreach (SlpField sf in aReportFileds)
                {
                    if (sf.m_nId != (int)PLUPROD_FIELDS.SCALE_ID && sf.m_nId != (int)PLUPROD_FIELDS.DATE && sf.m_bIsPrint)
                    {
                        m_aFields.Add(sf);
                    }
                }
				IComparer myComparer = new ProdReportFieldComparer();
                m_aFields.Sort(myComparer);
                // Only the minus field setup sets this flag to true; the other setup never changes
                // it.
                if (m_aFields.Count > 0 && ((SlpField)m_aFields[0]).m_bIsEdit)
                {
                    bFirstColumnIsCalColumn = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Truncates each row's description at its first CRLF, so "Apple\r\nRed" becomes "Apple".
        /// Fewer than two rows are returned untouched; the list already includes the Total row.
        /// </summary>
        public ArrayList GetFirstRowData(ArrayList aTotalRecords)
        {
            if (aTotalRecords.Count < 2)
            {
                return aTotalRecords;
            }

            // Column positions here count fields in m_aFields order, with the description assumed
            // to sit right after the matched field.
            if (!IsTranProd)
            {
                foreach (ArrayList ar in aTotalRecords)
                {
                    int i = 0;
                    foreach (object sf in m_aFields)
                    {
                        if (((SlpField)sf).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                        {
                            string sDesc = ar[i + 1].ToString();
                            int p = sDesc.IndexOf("\r\n");
                            // No line break, or one at position 0, leaves the text as it is.
                            if (p <= 0)
                            {
                                break;
                            }
                            ar[i + 1] = sDesc.Substring(0, p);
                            break;
                        }
                        i++;
                    }
                }
            }
            else
            {
                // The transaction layout looks for the field with id PLUPROD_FIELDS.SHORTNAME
                // instead of the PLU number field.
                foreach (ArrayList ar in aTotalRecords)
                {
                    int i = 0;
                    foreach (object sf in m_aFields)
                    {
                        if (((SlpField)sf).m_nId == (int)PLUPROD_FIELDS.SHORTNAME)
                        {
                            string sDesc = ar[i + 1].ToString();
                            int p = sDesc.IndexOf("\r\n");
                            if (p <= 0)
                            {
                                break;
                            }
                            ar[i + 1] = sDesc.Substring(0, p);
                            break;
                        }
                        i++;
                    }
                }
            }
            return aTotalRecords;
        }
        /// <summary>
        /// Loads the raw production records for the window and sets the column ids that drive
        /// filtering. The transaction layout passes short date strings and enables the special date
        /// filter; the PLU layout passes whole-day timestamps.
        /// </summary>
        private void GetSourceList()
        {
            if (IsTranProd)
            {
                pluColId = (int)TRANPROD_FIELDS.PLUNO;
                scaleColId = (int)TRANPROD_FIELDS.SCALE_ID;
                dateSpeColId = (int)TRANPROD_FIELDS.CREATEDATA;
                m_SlpClient.GetSelectProdRecords(SlpProdTableId.TransactionProd, null, StartDate.ToShortDateString(), EndDate.ToShortDateString(), out allList);
            }
            else
            {
                pluColId = (int)PLUPROD_FIELDS.PLUNO;
                scaleColId = (int)PLUPROD_FIELDS.SCALE_ID;
                m_SlpClient.GetSelectProdRecords(SlpProdTableId.PluProd, null, StartDate.ToString("yyyy-MM-dd 0:00:00"), EndDate.ToString("yyyy-MM-dd 23:59:59"), out allList);
            }
        }
        /// <summary>
        /// The minus-PLU table uses the PLU production column layout and does not set dateSpeColId.
        /// </summary>
        private void GetSourceListMinusReport()
        {
            pluColId = (int)PLUPROD_FIELDS.PLUNO;
            scaleColId = (int)PLUPROD_FIELDS.SCALE_ID;
            m_SlpClient.GetSelectProdRecords(SlpProdTableId.MinusPlu, null, StartDate.ToString("yyyy-MM-dd 0:00:00"), EndDate.ToString("yyyy-MM-dd 23:59:59"), out allList);
        }

        /// <summary>
        /// Filters run in a fixed order (special date, single scale, scale group, PLU range,
        /// department, group), followed by merging per PLU, conversion to display rows, the Total
        /// row and formatting. The Total row is added before formatting, so its sums are added as
        /// raw integers and then formatted with the rest.
        /// </summary>
        private ArrayList GetProdReportData()
        {
            if (bRadioMinusPluTotals)
            {
                GetSourceListMinusReport();
            }
            else
            {
                GetSourceList();
            }

            // Only the transaction layout sets dateSpeColId, so only it gets the lot flag date
            // filter.
            if (dateSpeColId != -1)
                allList = GetDateSpeRangeRecords(allList, StartDate, EndDate, dateSpeColId);

            if (scaleColId != -1 && ScaleId != -1)
                allList = GetIntRangeRecords(allList, ScaleId, ScaleId, scaleColId);

            if (ScaleIdOfScaleGroup.Count > 0  && scaleColId != -1)
                allList = GetScaleGroupNoRangeRecords(allList, ScaleIdOfScaleGroup, scaleColId);

            if (pluColId != -1)
                allList = GetIntRangeRecords(allList, StartPluNo, EndPluNo, pluColId);

            // The department and group filters look each PLU up in the PLU table by the record's
            // PLU column.
            if (StartDeptNo > 0)
                allList = GetMsgNoRangeRecords(m_SlpClient, allList, pluColId, (int)PLU_FIELDS.DEPT, StartDeptNo, EndDeptNo);

            if (StartGroupNo > 0)
                allList = GetMsgNoRangeRecords(m_SlpClient, allList, pluColId, (int)PLU_FIELDS.GROUP, StartGroupNo, EndGroupNo);

            if (bRadioMinusPluTotals)
            {
                allList = GetMinusTotalRecords(allList);
            }
            else
            {
                allList = GetTotalRecords(allList);
            }
            if (bRadioMinusPluTotals)
            {
                allList = GetDisplayMinusRecords(allList);
                CalculateMinusProdReportSummary(allList);
                FormatMinusProdReportLines(allList);
            }
            else
            {
                allList = GetDisplayRecords(allList);
                CalculateProdReportSummary(allList);
                FormatProdReportLines(allList);
            }
            return allList;
        }
        /// <summary>
        /// Builds the header in m_aFields order with the localized "Description" inserted after the
        /// PLU number field; for example, [PLU No, Weight, Price] becomes [PLU No, Description,
        /// Weight, Price], plus a leading blank when bFirstColumnIsCalColumn is set.
        /// </summary>
        public ArrayList GetDisplayProdReportFieldNames()
        {
            ArrayList fieldNames = new ArrayList();
            foreach (SlpField sf in m_aFields)
            {
                fieldNames.Add(sf.m_sName);
                if (!IsTranProd && sf.m_nId == (int)PLUPROD_FIELDS.PLUNO)
                {
                    fieldNames.Add(ResourceManage.GetString("Description"));
                }
                else if (IsTranProd && sf.m_nId == (int)TRANPROD_FIELDS.PLUNO)
                {
                    fieldNames.Add(ResourceManage.GetString("Description"));
                }
            }

            if (bFirstColumnIsCalColumn)
            {
                fieldNames.Insert(0, "     ");
            }
            return fieldNames;
        }
        /// <summary>
        /// Header builder for the minus report, which always uses the PLU production PLU field id.
        /// </summary>
        private ArrayList GetDisplayProdMinusReportFieldNames()
        {
            ArrayList fieldNames = new ArrayList();
            foreach (SlpField sf in m_aFields)
            {
                fieldNames.Add(sf.m_sName);
                if (sf.m_nId == (int)PLUPROD_FIELDS.PLUNO)
                {
                    fieldNames.Add(ResourceManage.GetString("Description"));
                }
            }

            if (bFirstColumnIsCalColumn)
            {
                fieldNames.Insert(0, "     ");
            }
            return fieldNames;
        }

        /// <summary>
        /// Sorts the source in place by the date column and keeps records whose date part lies
        /// between the start and end dates, both inclusive.
        /// </summary>
        private ArrayList GetDateRangeRecords(ArrayList source_list, DateTime start_date, DateTime end_date, int col_id)
        {

            IComparer compare = new ArrayComparerByDate(col_id);
            source_list.Sort(compare);

            ArrayList result_list = new ArrayList();

            foreach (ArrayList rec in source_list)
            {
                DateTime col_date = (DateTime)rec[col_id];

                if (col_date.Date.CompareTo(start_date.Date) >= 0)
                {
                    if (col_date.Date.CompareTo(end_date.Date) <= 0)
                    {
                        result_list.Add(rec);
                    }
                }

            }
            return result_list;
        }
        /// <summary>
        /// Drops correction records, then keeps records dated from the start day up to the day
        /// before the end. It adds records from the day before the start only when flagged as start
        /// data, and end-day records only when not flagged as start data. For a start on day 10 and
        /// an end on day 12: days 10 and 11 pass in full, day 9 passes only start data and day 12
        /// only other data.
        /// </summary>
        private ArrayList GetDateSpeRangeRecords(ArrayList source_list, DateTime start_date, DateTime end_date, int col_id)
        {

            IComparer compare = new ArrayComparerByDate(col_id);
            source_list.Sort(compare);

            ArrayList result_list = new ArrayList();

            foreach (ArrayList rec in source_list)
            {
                if (Convert.ToInt32(rec[6]) != (int)enLotFlag.CorrectionData && Convert.ToInt32(rec[5]) != (int)enLotFlag.CorrectionData)
                {
                    DateTime col_date = (DateTime)rec[col_id];

                    if (col_date.Date.CompareTo(start_date.Date) >= 0)
                    {
                        if (col_date.Date.CompareTo(end_date.Date) < 0)
                        {
                            result_list.Add(rec);
                        }
                    }
                    if (col_date.Date.AddDays(1).CompareTo(start_date.Date) == 0 && Convert.ToInt32(rec[5]) == (int)enLotFlag.StartData)
                    {
                        result_list.Add(rec);
                    }
                    if (col_date.Date.CompareTo(end_date.Date) == 0 && Convert.ToInt32(rec[5]) != (int)enLotFlag.StartData)
                    {
                        result_list.Add(rec);
                    }
                }
            }

            return result_list;
        }
        /// <summary>
        /// Leading zeros are removed by an Int64 round trip before comparing, and the range test
        /// uses String.CompareTo, so the order is textual.
        /// </summary>
        private ArrayList GetStrRangeRecords(ArrayList array_list, string start_no, string end_no, int col_id)
        {

            ArrayList result_list = new ArrayList();
            string rec_str_no;

            foreach (ArrayList rec in array_list)
            {
                rec_str_no = Convert.ToString(rec[col_id]);
                if (rec_str_no.StartsWith("0"))
                {
                    rec_str_no = Convert.ToInt64(rec_str_no).ToString();
                }

                if ((rec_str_no.CompareTo(start_no) >= 0) && (rec_str_no.CompareTo(end_no) <= 0))
                {
                    result_list.Add(rec);
                }

            }
            return result_list;
        }
        /// <summary>
        /// Inclusive integer range on one column; a value that Convert.ToInt32 cannot convert
        /// throws to the caller.
        /// </summary>
        private ArrayList GetIntRangeRecords(ArrayList array_list, int start_no, int end_no, int col_id)
        {
            ArrayList result_list = new ArrayList();
            int rec_int_no;

            foreach (ArrayList rec in array_list)
            {

                rec_int_no = Convert.ToInt32(rec[col_id]);

                if ((rec_int_no >= start_no) && (rec_int_no <= end_no))
                {
                    result_list.Add(rec);
                }
            }

            return result_list;
        }
        /// <summary>
        /// Get Scale Group No Range Records
        /// </summary>
        /// <param name="array_list">allList</param>
        /// <param name="aScaleIdsOfGroup">scaleIds in specific group</param>
        /// <param name="col_id">Prod table-> idSLPScale</param>
        /// <returns></returns>
        private ArrayList GetScaleGroupNoRangeRecords(ArrayList array_list, ArrayList aScaleIdsOfGroup, int col_id)
        {
            ArrayList result_list = new ArrayList();
            foreach (int rec_int_no in aScaleIdsOfGroup)
            {
                foreach (ArrayList rec in array_list)
                {
                    if (Convert.ToInt32(rec[col_id]) == rec_int_no)
                    {
                        result_list.Add(rec);
                    }
                }
            }

            return result_list;
        }

        /// <summary>
        /// Keeps records whose PLU, found in the PLU table by column 0, has a message number in the
        /// given column within the inclusive range. Returns null when the PLU table cannot be read;
        /// each record scans the PLU list until its first match.
        /// </summary>
        private ArrayList GetMsgNoRangeRecords(SlpClient slpClient, ArrayList source_list, int rpt_plu_col, int plu_msg_col, int start_msg_no, int end_msg_no)
        {

            ArrayList result_list = new ArrayList();

            ArrayList pluLists = new ArrayList();

            if (slpClient.GetAllRecords(SlpDataTableId.PLU, null, out pluLists) != SlpErrCode.OK)
            {
                return null;
            }

            int plu_no;
            foreach (ArrayList rec in source_list)
            {
                plu_no = (int)rec[rpt_plu_col];
                foreach (ArrayList plu_rec in pluLists)
                {
                    if ((int)plu_rec[0] == plu_no && (int)plu_rec[plu_msg_col] >= start_msg_no && (int)plu_rec[plu_msg_col] <= end_msg_no)
                    {
                        result_list.Add(rec);
                        break;
                    }
                }


            }

            return result_list;
        }
        /// <summary>
        /// For the transaction layout the records pass through unchanged, because
        /// GetTranProdRecords merges them later. Otherwise rows are adjusted by GetProdOrSalesData,
        /// sorted by column 3, and adjacent rows with the same column 3 value are merged into the
        /// first one, whose editable fields accumulate; for example, weights 100 and 250 become
        /// 350.
        /// </summary>
        private ArrayList GetTotalRecords(ArrayList array_list)
        {
            int lastPluNo = Int32.MinValue, tmpValue = 0;
            if (IsTranProd)
            {
                return array_list;
            }
            else
            {
                array_list = GetProdOrSalesData(array_list);

                IComparer compare = new ArrayComparerByNumeric(3);
                array_list.Sort(compare);

                ArrayList resultList = new ArrayList();

                //By PluNo Summary
                foreach (ArrayList objarray in array_list)
                {
                    if ((int)objarray[3] != lastPluNo)
                    {
                        lastPluNo = (int)objarray[3];
                        resultList.Add(objarray);
                    }
                    else//Calculate
                    {
                        ArrayList prev = (ArrayList)resultList[resultList.Count - 1];
                        foreach (SlpField sf in m_aFields)
                        {
                            if (sf.m_bIsEdit)
                            {
                                // Editable field values are cast straight to int, and the first
                                // row object of each group is changed in place.
                                tmpValue = (int)prev[sf.m_nId];
                                tmpValue += (int)objarray[sf.m_nId];
                                prev[sf.m_nId] = tmpValue;
                            }
                        }
                    }
                }
                return resultList;
            }
        }
        /// <summary>
        /// Rewrites or drops rows by the production/sales choice, changing the row objects in
        /// place. Combined mode adds the sales values into the production columns (quantity 5 plus
        /// sales 3 gives 8). Production-only drops rows whose production values are all zero.
        /// Sales-only drops rows whose sales values are all zero and copies the sales values into
        /// the production columns so later steps read one set.
        /// </summary>
        private ArrayList GetProdOrSalesData(ArrayList array_list)
        {
            ArrayList retList = new ArrayList();

            foreach (ArrayList rec in array_list)
            {
                //bRadioSaleProdRad nProdorSales == 0, bRadioProdRad nProdorSales == 1, bRadioSaleRad nProdorSales == 2,
                if (nProdorSales == 0)
                {
                    rec[(int)PLUPROD_FIELDS.QUANTITY] = Convert.ToInt32(rec[(int)PLUPROD_FIELDS.QUANTITY])
                        + Convert.ToInt32(rec[(int)PLUPROD_FIELDS.QUANTITY_SALES]);
                    rec[(int)PLUPROD_FIELDS.WEIGHT] = Convert.ToInt32(rec[(int)PLUPROD_FIELDS.WEIGHT])
                        + Convert.ToInt32(rec[(int)PLUPROD_FIELDS.WEIGHT_SALES]);
                    rec[(int)PLUPROD_FIELDS.PRICE] = Convert.ToInt32(rec[(int)PLUPROD_FIELDS.PRICE])
                        + Convert.ToInt32(rec[(int)PLUPROD_FIELDS.PRICE_SALES]);
                }
                else if (nProdorSales == 1)
                {
                    if (Convert.ToInt32(rec[(int)PLUPROD_FIELDS.QUANTITY]) == 0 && Convert.ToInt32(rec[(int)PLUPROD_FIELDS.WEIGHT]) == 0
                        && Convert.ToInt32(rec[(int)PLUPROD_FIELDS.PRICE]) == 0)
                        continue;
                }
                else if(nProdorSales == 2)
                {
                    if (Convert.ToInt32(rec[(int)PLUPROD_FIELDS.QUANTITY_SALES]) == 0 && Convert.ToInt32(rec[(int)PLUPROD_FIELDS.WEIGHT_SALES]) == 0
                        && Convert.ToInt32(rec[(int)PLUPROD_FIELDS.PRICE_SALES]) == 0)
                        continue;
                    rec[(int)PLUPROD_FIELDS.QUANTITY] = rec[(int)PLUPROD_FIELDS.QUANTITY_SALES];
                    rec[(int)PLUPROD_FIELDS.WEIGHT] = rec[(int)PLUPROD_FIELDS.WEIGHT_SALES];
                    rec[(int)PLUPROD_FIELDS.PRICE] = rec[(int)PLUPROD_FIELDS.PRICE_SALES];
                }
                retList.Add(rec);
            }
            return retList;
        }
        /// <summary>
        /// Sorts by orderField and turns each raw record into a display row in m_aFields order.
        /// Each PLU field is followed by its description, or the localized not-on-file text. In the
        /// PLU layout, fields with ids above 19 are extension price columns looked up per PLU; they
        /// show "0" when the PLU number does not parse or no price is found.
        /// </summary>
        private ArrayList GetDisplayRecords(ArrayList array_list)
        {
            IComparer compare = new ArrayComparerByNumeric(orderField);
            array_list.Sort(compare);
            ArrayList resultList = new ArrayList();
            ArrayList displayFields;
            SlpApp.PluSummary pluSummary = null;
            int colPlu =(int) PLUPROD_FIELDS.PLUNO;
            if (IsTranProd)
            {
                // Transaction records are merged per PLU after sorting, so the first record of
                // each PLU in sort order supplies the kept row.
                array_list = GetTranProdRecords(array_list);
                colPlu = (int)TRANPROD_FIELDS.PLUNO;
            }
            foreach (ArrayList array in array_list)
            {

                displayFields = new ArrayList();

                foreach (SlpField sf in m_aFields)
                {
                    if (!IsTranProd && sf.m_nId > 19)
                    {
                        int iValue;
                        string pricevalue = "0";
                        SlpDbTable tempTable = null;
                        if (int.TryParse(array[colPlu].ToString(), out iValue))
                        {
                            // PRICEMASTER1 is the PLU's own price from its summary; the other
                            // extension ids read the unit price of the first matching row in their
                            // price master table.
                            if (sf.m_nId == (int)PLUPROD_EXTENSION_REPORT_FIELDS.PRICEMASTER1)
                            {
                                pluSummary = m_SlpClient.GetPluSummary(iValue);
                                if (pluSummary != null)
                                {
                                    pricevalue = pluSummary.m_nPrice.ToString();
                                }

                            }
                            else
                            {
                                DataTable tView;
                                switch (sf.m_nId)
                                {
                                    case (int)PLUPROD_EXTENSION_REPORT_FIELDS.PRICEMASTER2:
                                        tempTable = m_PriceMasterTableList[0];
                                        break;
                                    case (int)PLUPROD_EXTENSION_REPORT_FIELDS.PRICEMASTER3:
                                        tempTable = m_PriceMasterTableList[1];
                                        break;
                                    case (int)PLUPROD_EXTENSION_REPORT_FIELDS.PRICEMASTER4:
                                        tempTable = m_PriceMasterTableList[2];
                                        break;
                                    case (int)PLUPROD_EXTENSION_REPORT_FIELDS.PRICEMASTER5:
                                        tempTable = m_PriceMasterTableList[3];
                                        break;
                                }
                                if (tempTable != null)
                                {

                                    tempTable.Get(iValue, out tView);


                                    if (tView != null && tView.Rows.Count > 0)
                                    {
                                        int tempPrice = tempTable.GetNumericValue(tView.Rows[0], (int)PLU_FIELDS.UNITPRICE);
                                        pricevalue = tempPrice.ToString();
                                    }
                                }
                            }
                        }
                        displayFields.Add(pricevalue);
                    }
                    else
                    {
                        displayFields.Add(array[sf.m_nId]);
                        // The description is looked up by PLU number; a value that fails
                        // conversion is looked up as PLU 0.
                        if ((int)sf.m_nId == colPlu)
                        {

                            int pluId = 0;
                            try
                            {
                                pluId = Convert.ToInt32(array[colPlu].ToString());
                            }
                            catch { pluId = 0; }

                            pluSummary = m_SlpClient.GetPluSummary(pluId);
                            if (pluSummary != null)
                            {
                                displayFields.Add(pluSummary.m_sDescLine);
                            }
                            else
                            {
                                displayFields.Add(ResourceManage.GetString("<PLU Not On File>"));
                            }
                        }
                    }
                }

                // A blank leading cell keeps rows aligned with the blank leading header.
                if (bFirstColumnIsCalColumn)
                {
                    displayFields.Insert(0, " ");
                }

                resultList.Add(displayFields);
            }
            return resultList;
        }
        /// <summary>
        /// Merges transaction records into one row per PLU by searching the rows kept so far. A
        /// PLU's first record is kept with its DATE column rewritten from the creation time and, if
        /// it is a correction, its amounts negated. Later records add their weight, price, marked
        /// price and pack quantity, or subtract them when they are corrections; for example, 500
        /// followed by a 200 correction gives 300.
        /// </summary>
        private ArrayList GetTranProdRecords(ArrayList data_list)
        {
            int count = 0;
            ArrayList resultList = new ArrayList();
            ArrayList prevArrayList = new ArrayList();
            foreach (ArrayList evArray in data_list)
            {
                count++;
                DateTime date;
                if (count == 1)
                {
                    date = Convert.ToDateTime(evArray[(int)TRANPROD_FIELDS.DATE]);
                    evArray[(int)TRANPROD_FIELDS.DATE] = date.Date.ToString();
                    DateTime dT = Convert.ToDateTime(evArray[(int)TRANPROD_FIELDS.CREATTIME]);
                    evArray[(int)TRANPROD_FIELDS.DATE] = dT.Hour.ToString() + dT.Minute.ToString();
                    if (Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.DATATYPE]) == TRAN_ITEM_TYPE_CORRECTION)
                    {
                        evArray[(int)TRANPROD_FIELDS.WEIGHT] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.WEIGHT]);
                        evArray[(int)TRANPROD_FIELDS.PRICE] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PRICE]);
                        evArray[(int)TRANPROD_FIELDS.MARKPRICE] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.MARKPRICE]);
                        evArray[(int)TRANPROD_FIELDS.PACKQUANT] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PACKQUANT]);
                    }
                    resultList.Add(evArray);
                }
                else
                {
                    int value = Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PLUNO]);
                    bool adds = false;
                    // Each PLU is added only once, so at most one kept row matches; the scan grows
                    // with the number of distinct PLUs.
                    foreach (ArrayList resultarr in resultList)
                    {
                        if (value == Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.PLUNO]))
                        {
                            if (Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.DATATYPE]) == TRAN_ITEM_TYPE_CORRECTION)
                            {
                                resultarr[(int)TRANPROD_FIELDS.WEIGHT] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.WEIGHT]) - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.WEIGHT]);
                                resultarr[(int)TRANPROD_FIELDS.PRICE] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.PRICE]) - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PRICE]);
                                resultarr[(int)TRANPROD_FIELDS.MARKPRICE] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.MARKPRICE]) - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.MARKPRICE]);
                                resultarr[(int)TRANPROD_FIELDS.PACKQUANT] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.PACKQUANT]) - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PACKQUANT]);
                            }
                            else
                            {
                                resultarr[(int)TRANPROD_FIELDS.WEIGHT] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.WEIGHT]) + Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.WEIGHT]);
                                resultarr[(int)TRANPROD_FIELDS.PRICE] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.PRICE]) + Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PRICE]);
                                resultarr[(int)TRANPROD_FIELDS.MARKPRICE] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.MARKPRICE]) + Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.MARKPRICE]);
                                resultarr[(int)TRANPROD_FIELDS.PACKQUANT] = Convert.ToInt32(resultarr[(int)TRANPROD_FIELDS.PACKQUANT]) + Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PACKQUANT]);
                            }
                            adds = true;
                        }
                    }
                    if (!adds)
                    {
                        date = Convert.ToDateTime(evArray[(int)TRANPROD_FIELDS.DATE]);
                        evArray[(int)TRANPROD_FIELDS.DATE] = date.Date.ToString();
                        DateTime dT = Convert.ToDateTime(evArray[(int)TRANPROD_FIELDS.CREATTIME]);
                        evArray[(int)TRANPROD_FIELDS.DATE] = dT.Hour.ToString() + dT.Minute.ToString();
                        if (Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.DATATYPE]) == TRAN_ITEM_TYPE_CORRECTION)
                        {
                            evArray[(int)TRANPROD_FIELDS.WEIGHT] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.WEIGHT]);
                            evArray[(int)TRANPROD_FIELDS.PRICE] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PRICE]);
                            evArray[(int)TRANPROD_FIELDS.MARKPRICE] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.MARKPRICE]);
                            evArray[(int)TRANPROD_FIELDS.PACKQUANT] = 0 - Convert.ToInt32(evArray[(int)TRANPROD_FIELDS.PACKQUANT]);
                        }
                        resultList.Add(evArray);
                    }

                }
            }
            return resultList;
        }
        /// <summary>
        /// Appends a Total row made of the localized label followed by the per-column sums. Nothing
        /// is appended for an empty list, which lets DoExportPluProd treat a zero count as no data.
        /// </summary>
        private void CalculateProdReportSummary(ArrayList data_list)
        {
            if (data_list.Count <= 0)
                return;

            ArrayList t_aList = new ArrayList();
            if (IsTranProd)
            {
                // The transaction summary list is empty, so in that layout the Total row holds
                // only the label.
                t_aList = CalculateTranProdReportSummary(data_list);
            }
            else
            {
                t_aList = CalculatePLUProdReportSummary(data_list);
            }
            ArrayList totalList = new ArrayList();

            totalList.Add(ResourceManage.GetString("Total"));

            foreach (object ob in t_aList)
            {
                totalList.Add(ob);
            }

            data_list.Add(totalList);
        }
        /// <summary>
        /// Formats decimal fields in place through SlpField.FormatValue, formatting negatives from
        /// their absolute value with a "-" prefix. m counts display columns and jumps one extra
        /// after the PLU field to skip the description. For fields [PLU, Weight] and row [101,
        /// Apple, 1500], PLU moves m to 2 and Weight formats column 2.
        /// </summary>
        private void FormatProdReportLines(ArrayList source_list)
        {
            if (m_aFields.Count == 0)
            {
                return;
            }

            string sId;

            foreach (ArrayList ar in source_list)
            {
                int m = 0;
                for (int i = 0; i < m_aFields.Count; i++)
                {
                    SlpField sf = (SlpField)m_aFields[i];
                    if (sf != null)
                    {
                        try
                        {
                            // With the blank leading column, every data column is one position
                            // further right, hence m + 1.
                            if (bFirstColumnIsCalColumn)
                            {
                                if (sf.m_nDecPtDigits > 0)
                                {
                                    if (Convert.ToInt32(ar[m + 1]) < 0)
                                    {
                                        int iTemp = Math.Abs(Convert.ToInt32(ar[m + 1]));
                                        sId = sf.FormatValue(iTemp);
                                        ar[m + 1] = "-" + sId;
                                    }
                                    else
                                    {
                                        sId = sf.FormatValue(Convert.ToInt32(ar[m + 1]));
                                        ar[m + 1] = sId;
                                    }
                                }
                                else if (IsTranProd && ((SlpField)m_aFields[i]).m_nId == (int)TRANPROD_FIELDS.PLUNO)
                                {
                                    m++;
                                }
                                else if (((SlpField)m_aFields[i]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                                {
                                    m++;
                                }
                            }
                            else
                            {
                                if (IsTranProd)
                                {
                                    if (((SlpField)m_aFields[i]).m_nId == (int)TRANPROD_FIELDS.PLUNO)
                                    {
                                        m++;
                                    }
                                    else if (sf.m_nDecPtDigits > 0)
                                    {
                                        if (Convert.ToInt32(ar[m]) < 0)
                                        {
                                            int iTemp = Math.Abs(Convert.ToInt32(ar[m]));
                                            sId = sf.FormatValue(iTemp);
                                            ar[m] = "-" + sId;
                                        }
                                        else
                                        {
                                            sId = sf.FormatValue(Convert.ToInt32(ar[m]));
                                            ar[m] = sId;
                                        }
                                    }
                                }
                                else
                                {
                                    if (((SlpField)m_aFields[i]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                                    {
                                        m++;
                                    }
                                    else if (sf.m_nDecPtDigits > 0)
                                    {
                                        if (Convert.ToInt32(ar[m]) < 0)
                                        {
                                            int iTemp = Math.Abs(Convert.ToInt32(ar[m]));
                                            sId = sf.FormatValue(iTemp);
                                            ar[m] = "-" + sId;
                                        }
                                        else
                                        {
                                            sId = sf.FormatValue(Convert.ToInt32(ar[m]));
                                            ar[m] = sId;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        { }
                    }
                    m++;
                }
            }
        }
        /// <summary>
        /// Returns an empty list, so the transaction Total row carries no sums.
        /// </summary>
        private ArrayList CalculateTranProdReportSummary(ArrayList data_list)
        {
            ArrayList calList = new ArrayList();
            return calList;
        }
        /// <summary>
        /// Sums the editable columns over all display rows, starting at column 1 and skipping the
        /// PLU and description cells. The first row adds one entry per column so that calList[i -
        /// 1] lines up with column i; later rows add into those entries. For fields [PLU, Weight,
        /// Qty] and row [101, Apple, 200, 3], the result is ["", 200, 3], so the Total row reads
        /// [Total, "", 200, 3].
        /// </summary>
        private ArrayList CalculatePLUProdReportSummary(ArrayList data_list)
        {
            ArrayList calList = new ArrayList();

            int firstRecord = 0, m = 0;
            foreach (ArrayList ar in data_list)
            {
                m = 0;
                for (int i = 1; i < ar.Count; i++)
                {
                    // The first row decides the length and layout of calList; non-editable columns
                    // get empty strings.
                    if (firstRecord == 0)
                    {
                        if (bFirstColumnIsCalColumn)
                        {
                            if (((SlpField)m_aFields[m]).m_bIsEdit)
                            {
                                calList.Add(Convert.ToInt32(ar[i]));
                            }
                            else if (((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                calList.Add(""); calList.Add(""); i++;//Description
                            }
                            else
                                calList.Add("");
                        }
                        else
                        {
                            // Without the leading blank, column i relates to field m + 1, because
                            // column 0 already holds field 0.
                            if (((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                calList.Add("");
                                i++;//Description
                            }
                            if (((SlpField)m_aFields[m + 1]).m_bIsEdit)
                            {
                                calList.Add(Convert.ToInt32(ar[i]));
                            }
                            else if (((SlpField)m_aFields[m + 1]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                calList.Add(""); calList.Add(""); i++;//Description
                            }
                            else
                                calList.Add("");
                        }
                    }
                    else
                    {
                        // Later rows only add values; the column skips must match those made for
                        // the first row, or the sums shift to the wrong columns.
                        if (bFirstColumnIsCalColumn)
                        {
                            if (((SlpField)m_aFields[m]).m_bIsEdit)
                            {
                                calList[i - 1] = Convert.ToInt32(calList[i - 1]) + Convert.ToInt32(ar[i]);
                            }
                            else if (((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                i++;//Description
                            }
                        }
                        else
                        {
                            if (((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                i++;//Description
                            }
                            if (((SlpField)m_aFields[m + 1]).m_bIsEdit)
                            {
                                calList[i - 1] = Convert.ToInt32(calList[i - 1]) + Convert.ToInt32(ar[i]);
                            }
                            else if (((SlpField)m_aFields[m + 1]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                i++;//Description
                            }
                        }
                    }
                    m++;
                }
                firstRecord++;
            }

            return calList;
        }

        #region MinusReport



        /// <summary>
        /// Sorts minus records by the PLU number column and merges adjacent rows of the same PLU,
        /// adding each editable field into the first row in place; no production/sales step applies
        /// here.
        /// </summary>
        private ArrayList GetMinusTotalRecords(ArrayList array_list)
        {

            IComparer compare = new ArrayComparerByNumeric((int)PLUPROD_FIELDS.PLUNO);
            array_list.Sort(compare);

            int lastPluNo = Int32.MinValue, tmpValue = 0;

            ArrayList resultList = new ArrayList();
            foreach (ArrayList objarray in array_list)
            {
                if ((int)objarray[(int)PLUPROD_FIELDS.PLUNO] != lastPluNo)
                {
                    lastPluNo = (int)objarray[(int)PLUPROD_FIELDS.PLUNO];
                    resultList.Add(objarray);
                }
                else//Calculate
                {
                    ArrayList prev = (ArrayList)resultList[resultList.Count - 1];
                    foreach (SlpField sf in m_aFields)
                    {
                        if (sf.m_bIsEdit)
                        {
                            tmpValue = (int)prev[sf.m_nId];
                            tmpValue += (int)objarray[sf.m_nId];
                            prev[sf.m_nId] = tmpValue;
                        }
                    }
                }
            }
            return resultList;
        }
        /// <summary>
        /// Sorts by orderField and builds display rows in m_aFields order, inserting the PLU
        /// description after the PLU number field and a blank lead cell when
        /// bFirstColumnIsCalColumn is set.
        /// </summary>
        private ArrayList GetDisplayMinusRecords(ArrayList array_list)
        {
            IComparer compare = new ArrayComparerByNumeric(orderField);
            array_list.Sort(compare);
            ArrayList resultList = new ArrayList();
            SlpApp.PluSummary pluSummary = null;
            foreach (ArrayList array in array_list)
            {

                ArrayList displayFields = new ArrayList();

                foreach (SlpField sf in m_aFields)
                {
                    if (sf.m_nId == (int)PLUPROD_FIELDS.PLUNO)
                    {
                        displayFields.Add(array[sf.m_nId]);
                        int pluIdIndex = (int)PLUPROD_FIELDS.PLUNO;
                        int pluId = 0;
                        try
                        {
                            pluId = Convert.ToInt32(array[pluIdIndex].ToString());
                        }
                        catch {pluId = 0;}
                       
                        // A PLU number that fails conversion is looked up as PLU 0, which normally
                        // yields the not-on-file text.
                        pluSummary = m_SlpClient.GetPluSummary(pluId);
                        if (pluSummary != null)
                        {
                            displayFields.Add(pluSummary.m_sDescLine);
                        }
                        else
                        {
                            displayFields.Add(ResourceManage.GetString("<PLU Not On File>"));
                        }
                    }
                    else
                    {
                        displayFields.Add(array[sf.m_nId]);
                    }
                }

                if (bFirstColumnIsCalColumn)
                {
                    displayFields.Insert(0, " ");
                }
                resultList.Add(displayFields);
            }
            return resultList;
        }
        /// <summary>
        /// Appends the Total row for the minus report. Nothing is added when there are no rows, so
        /// the export sees a zero count.
        /// </summary>
        private void CalculateMinusProdReportSummary(ArrayList data_list)
        {
            if (data_list.Count <= 0)
                return;

            ArrayList t_aList = new ArrayList();
            t_aList = CalculateMinusPluReportSummary(data_list);

            ArrayList totalList = new ArrayList();

            totalList.Add(ResourceManage.GetString("Total"));

            foreach (object ob in t_aList)
            {
                totalList.Add(ob);
            }

            data_list.Add(totalList);
        }
        /// <summary>
        /// Same column walk as the PLU production summary, with two differences: the PLU skip
        /// without the leading blank applies only when PLU is the first field, and a later PLU
        /// field adds two blanks and skips its description.
        /// </summary>
        private ArrayList CalculateMinusPluReportSummary(ArrayList data_list)
        {
            ArrayList calList = new ArrayList();

            int firstRecord = 0, m = 0;
            foreach (ArrayList ar in data_list)
            {
                m = 0;
                for (int i = 1; i < ar.Count; i++)
                {
                    if (firstRecord == 0)
                    {
                        if (bFirstColumnIsCalColumn)
                        {
                            if (((SlpField)m_aFields[m]).m_bIsEdit)
                            {
                                calList.Add(Convert.ToInt32(ar[i]));
                            }
                            else if (((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                calList.Add(""); calList.Add(""); i++;//Description
                            }
                            else
                                calList.Add("");
                        }
                        else
                        {
                            // The m == 0 test keeps this skip to the first field, so it is not
                            // repeated when the following check meets the PLU field.
                            if (m == 0 && ((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                calList.Add("");
                                i++;//Description
                            }
                            if (((SlpField)m_aFields[m + 1]).m_bIsEdit)
                            {
                                calList.Add(Convert.ToInt32(ar[i]));
                            }
                            else if (m > 0 && ((SlpField)m_aFields[m + 1]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                calList.Add(""); calList.Add(""); i++;//Description
                            }
                            else
                                calList.Add("");
                        }
                    }
                    else
                    {
                        if (bFirstColumnIsCalColumn)
                        {
                            if (((SlpField)m_aFields[m]).m_bIsEdit)
                            {
                                calList[i - 1] = Convert.ToInt32(calList[i - 1]) + Convert.ToInt32(ar[i]);
                            }
                            else if (((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                i++;//Description
                            }
                        }
                        else
                        {
                            if (m == 0 && ((SlpField)m_aFields[m]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                i++;//Description
                            }
                            if (((SlpField)m_aFields[m + 1]).m_bIsEdit)
                            {
                                calList[i - 1] = Convert.ToInt32(calList[i - 1]) + Convert.ToInt32(ar[i]);
                            }
                            else if (m>0 && ((SlpField)m_aFields[m + 1]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                            {
                                i++;//Description
                            }
                        }
                    }
                    m++;
                }
                firstRecord++;
            }

            return calList;
        }
        /// <summary>
        /// Formats decimal fields in place for the minus report using the same column walk as
        /// FormatProdReportLines, but passes negative values straight to FormatValue.
        /// </summary>
        private void FormatMinusProdReportLines(ArrayList source_list)
        {
            if (m_aFields.Count == 0)
            {
                return;
            }

            string sId;
            foreach (ArrayList ar in source_list)
            {
                int m = 0;
                for (int i = 0; i < m_aFields.Count; i++)
                {
                    SlpField sf = (SlpField)m_aFields[i];
                    if (sf != null)
                    {
                        try
                        {
                            // The blank leading column moves every data column one place right, so
                            // formatted values go to m + 1.
                            if (bFirstColumnIsCalColumn)
                            {
                                if (sf.m_nDecPtDigits > 0)
                                {
                                    sId = sf.FormatValue(Convert.ToInt32(ar[m + 1]));
                                    ar[m + 1] = sId;
                                }
                                else if (((SlpField)m_aFields[i]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                                {
                                    m++;
                                }
                            }
                            else
                            {
                                if (((SlpField)m_aFields[i]).m_nId == (int)PLUPROD_FIELDS.PLUNO)
                                {
                                    m++;
                                }
                                else if (sf.m_nDecPtDigits > 0)
                                {
                                    sId = sf.FormatValue(Convert.ToInt32(ar[m]));
                                    ar[m] = sId;
                                }
                            }
                        }
                        catch
                        { }
                    }
                    m++;
                }
            }
        }

        #endregion MinusReport
    }
}
