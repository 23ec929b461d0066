/*
 * Handles the data a scale sends back and the bookkeeping after each command. Meat-cut test
 * records are parsed from a received buffer into a CSV line, and for one model also into a
 * fixed-width export line; helpers write the matching CSV header rows. A compare against the
 * database runs in order: InitCompare starts a fresh m_CompareResult, the CompareReceived methods
 * check each received record against its server table and note the numbers that matched, and
 * CompareNotOnScaleRecords then lists active database rows the scale did not send, skipping ranges
 * excluded by m_aFilters. After a command run, UpdateCommandStatus maps m_nCmdResult onto the
 * queued commands and their requests, and a separate comms error log keeps up to ten grouped
 * entries and mails a notice for each new one.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.ServiceProcess;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
    public abstract partial class SlpScale
    {
        /// <summary>
        /// Reads six numeric fields in a fixed order (test no, operator, vendor, product, cost,
        /// weight) from aRcvData and appends them to sb as one comma-terminated CSV line that
        /// matches GetStringBuliderHeader2. A fixed-width line is added to sbExport only when
        /// bExport is set and nModel, not m_nModel, is IPEMZ. Exceptions are logged rather than
        /// returned, so the result is OK on every path, and a read that fails partway leaves a
        /// partial line in sb.
        /// </summary>
        public SlpErrCode ProcessReceivedMeatCut(SlpScaleModel nModel, byte[] aRcvData, int nDataSize, bool bExport, ref StringBuilder sb, ref StringBuilder sbExport)
        {

            SlpErrCode nResCode = SlpErrCode.OK;
            // n1 is reused as the output of every read, so each value must be stored in the struct
            // before the next read replaces it.
            int n1 = 0;

            // Shared cursor that each ReadEmzNumField call moves past the field it consumed; the
            // reads must stay in this order to land on the right fields.
            int nPos = 0;

            SlpScale.sMeatCutBuyExp sMeatCutBuyExp;
            sMeatCutBuyExp = new SlpScale.sMeatCutBuyExp();

            try
            {
                UTF8Encoding encode = new UTF8Encoding();

                SlpConvert.ReadEmzNumField(encode, aRcvData, ref nPos, ref n1);
                sb.Append(n1.ToString());
                sb.Append(",");
                sMeatCutBuyExp.testNo = n1;

                SlpConvert.ReadEmzNumField(encode, aRcvData, ref nPos, ref n1);
                sb.Append(n1.ToString());
                sb.Append(",");
                sMeatCutBuyExp.OperatorNo = n1;

                SlpConvert.ReadEmzNumField(encode, aRcvData, ref nPos, ref n1);
                sb.Append(n1.ToString());
                sb.Append(",");
                sMeatCutBuyExp.VenderNo = n1;

                SlpConvert.ReadEmzNumField(encode, aRcvData, ref nPos, ref n1);
                sb.Append(n1.ToString());
                sb.Append(",");
                sMeatCutBuyExp.ProdNo = n1;

                SlpConvert.ReadEmzNumField(encode, aRcvData, ref nPos, ref n1);
                sb.Append(n1.ToString());
                sb.Append(",");
                // ProdCose holds the cost field and feeds both the Cost column and the unit price
                // calculation below.
                sMeatCutBuyExp.ProdCose = n1;

                SlpConvert.ReadEmzNumField(encode, aRcvData, ref nPos, ref n1);
                sb.Append(n1.ToString());
                sb.Append(",");
                sMeatCutBuyExp.ProdWeight = n1;

                // Ends this record's CSV row whether or not an export line follows.
                sb.Append("\n");


                if (bExport && nModel == SlpScaleModel.IPEMZ)
                {
                    // Defaults used when the lookup or division below throws: one decimal digit
                    // and a price of 0. The price is computed after the lookup, so a failed lookup
                    // also leaves the price at 0.
                    int decLen = 1;
                    Double fPrice = 0;
                    try
                    {
                        // The decimal-digit count of PLU field 62 in the setup sets the precision
                        // of the exported price.
                        decLen = ((SlpField)SlpApp.theApp.theSetup.m_aPluFields.m_aFields[62]).m_nDecPtDigits;

                        // Unit price is cost divided by weight, done in decimal; a weight of 0
                        // throws DivideByZeroException, which the empty catch absorbs, so the
                        // export line still goes out with a price of 0.
                        fPrice = (double)((decimal)sMeatCutBuyExp.ProdCose / sMeatCutBuyExp.ProdWeight);
                        // Rounds to decLen digits and shifts them into a whole number, e.g. cost
                        // 1250 and weight 500 give 2.5, which with decLen 2 becomes 250.
                        // Math.Round here rounds midpoints to even.
                        fPrice = Math.Round(fPrice, decLen) * Math.Pow(10, decLen);

                    }
                    catch { }

                    // Fixed-width record: an 8-character date from the local clock, then each
                    // number right-aligned with leading zeros and cut from the left to widths 2,
                    // 7, 5, 2, 8, 6 and 6, the 3-character station name and the 3-digit scale id,
                    // 50 characters in all before CR LF.
                    string sMeatCutRecord = DateTime.Now.ToString("yyyyMMdd")      //3: Date
                        + CheckMeatCutExportString(sMeatCutBuyExp.testNo, true, 2)      //45: Test No
                        + CheckMeatCutExportString(sMeatCutBuyExp.ProdNo, true, 7)      //68: Product No 
                        + CheckMeatCutExportString(sMeatCutBuyExp.VenderNo, true, 5)      //63: Vedor No
                        + CheckMeatCutExportString(sMeatCutBuyExp.OperatorNo, true, 2)      //46: Operator No
                        + CheckMeatCutExportString(sMeatCutBuyExp.ProdCose, true, 8)      //5: 		Cost
                        + CheckMeatCutExportString(sMeatCutBuyExp.ProdWeight, true, 6)      //6: 		Weight
                        + CheckMeatCutExportString(Convert.ToInt32(fPrice), true, 6)   //20-1:	ProdPrice
                        + CheckMeatCutExportString2(m_sName)               //V1:        Station Name
                        + CheckMeatCutExportString(m_nId, true, 3);        //D13:       Scale Id;

                    sbExport.Append(sMeatCutRecord);
                    sbExport.Append("\r");
                    sbExport.Append("\n");
                }
            }
            catch (System.Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
            }
            return nResCode;
        }

        /// <summary>
        /// Formats a number for the export line by passing its decimal text to the string overload
        /// with '0' as the pad character.
        /// </summary>
        private string CheckMeatCutExportString(int nVal, bool bCutLeft, int nLen)
        {
            string sValue = nVal.ToString();
            return CheckMeatCutExportString(sValue, bCutLeft, nLen, '0');
        }

        /// <summary>
        /// Forces sValue to exactly nLen characters. With bCutLeft the rightmost nLen characters
        /// are kept and padding goes on the left, e.g. 123456789 at width 7 gives 3456789 and 42 at
        /// width 5 gives 00042; without it the leftmost characters are kept and padding goes on the
        /// right. A value already nLen long is returned unchanged.
        /// </summary>
        private string CheckMeatCutExportString(string sValue, bool bCutLeft, int nLen, char sRepalce)
        {
            string sSource = sValue;
            string sTemp = sSource;
            if (sSource.Length > nLen)
            {
                if (bCutLeft)
                {
                    sTemp = sSource.Substring(sSource.Length - nLen);
                }
                else
                {
                    sTemp = sSource.Substring(0, nLen);
                }
            }

            // Tests the length of sSource, not sTemp, so at most one of the two branches alters
            // the value.
            if (sSource.Length < nLen)
            {
                if (bCutLeft)
                {
                    sTemp = sSource.PadLeft(nLen, sRepalce);
                }
                else
                {
                    sTemp = sSource.PadRight(nLen, sRepalce);
                }
            }
            return sTemp;
        }

        /// <summary>
        /// Fits the station name to three characters: longer names keep their first three, e.g.
        /// Deli01 gives Del, and shorter ones are padded with spaces on the left, e.g. A becomes
        /// two spaces then A. Unlike the numeric formatter, truncation here keeps the left end.
        /// </summary>
        private string CheckMeatCutExportString2(string sValue)
        {
            string sSource = sValue;
            string sTemp = sSource;
            if (sSource.Length > 3)
            {
                sTemp = sSource.Substring(0, 3);
            }
            if (sSource.Length < 3)
            {
                sTemp = sSource.PadLeft(3, ' ');
            }
            return sTemp;
        }

        /// <summary>
        /// Header row for the CSV lines written by ProcessReceivedMeatCut: the same six columns in
        /// the same order, each followed by a comma.
        /// </summary>
        private void GetStringBuliderHeader2(ref StringBuilder sb)
        {
            sb.Append("Test_No,Operator_No,Vendor_No,Product_No,ProductCost,ProductWeight,");
            sb.Append("\n");
        }

        /// <summary>
        /// Writes the header row for received transaction data, chosen by m_nModel and the
        /// configured country. The branches are tested in order and the first match wins, so an
        /// IPEMZ scale with the meat-cut test operation enabled gets the Test_No layout even when
        /// the country is Canada, Hong Kong or in Europe.
        /// </summary>
        private void GetStringBuliderHeader(int nFieldCnt, ref StringBuilder sb)
        {
            if (SlpApp.theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem)
                && this.m_nModel == SlpScaleModel.IPEMZ)
            {
                sb.Append("RecNo., Plu_No., DataType, AddFlag, WrappingMode, TrayNo, SalesMode, UnitPrice, ");
                sb.Append("FixedPrice, MarkFlag, MarkAmount, PackQuant, Weight, Price, MarkPrice, SchemeNo, ");
                sb.Append("LotNo, GTIN, Date, Time, Test_No,");
            }
            else if ((this.m_nModel == SlpScaleModel.SR2000) && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))
            {
                // Empty names between commas still take up column positions in this layout.
                sb.Append("RecNo., Plu_No., DataType, AddFlag, ,,  SalesMode, UnitPrice,");
                sb.Append("FixedPrice, MarkFlag, MarkAmount, PackQuant, Weight, Price, MarkPrice,");
                sb.Append(",,,Date,Time,SeqNo,");
            }
            else if ((this.m_nModel == SlpScaleModel.IPEMZ)
                    && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)
            {
                sb.Append("RecNo., Plu_No., DataType, AddFlag, WrappingMode, TrayNo, SalesMode, UnitPrice, ");
                sb.Append("FixedPrice, MarkFlag, MarkAmount, PackQuant, Weight, Price, MarkPrice, SchemeNo, ");
                sb.Append("LotNo, GTIN, Date, Time, SeqNo,");
            }
            else if ((this.m_nModel == SlpScaleModel.IPEMZ)
                    && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)
            {
                sb.Append("RecNo., Plu_No., DataType, AddFlag, WrappingMode, TrayNo, SalesMode, UnitPrice, ");
                sb.Append("FixedPrice, MarkFlag, MarkAmount, PackQuant, Weight, Price, MarkPrice, SchemeNo, ");
                sb.Append("LotNo, GTIN, Date, Time, SeqNo,");
            }
            else if (this.m_nModel == SlpScaleModel.WPL5000)
            {
                sb.Append("RecNo., Plu_No.,StoreAddressNo.,TrayNo,SalesMode,UnitPrice,FixedPrice,MarkFlag,");
                sb.Append("MarkAmount,OrderQuant,PackQuant,Weight, Price,MarkPrice,UpperLimit,LowerLimit,");
                sb.Append("TargerWeight,UpperWeight,T1Weight,T2Weight,WarningWeight,Tare,T1T2Quantity,T1T2Ratio,");
                sb.Append("WeightAverage,WeightStdDev,ProdStartDate,ProdStartTime,ProdEndDate,ProdDateTime,");
            }
            else if (this.m_nModel == SlpScaleModel.UNI9 || this.m_nModel == SlpScaleModel.WMAI
                || this.m_nModel == SlpScaleModel.UNI8 || this.m_nModel == SlpScaleModel.UNI10 || this.m_nModel == SlpScaleModel.WMMICRO)
            {
                sb.Append("RecNo., Plu_No., DataType, AddFlag, WrappingMode, TrayNo, SalesMode, UnitPrice, ");
                sb.Append("FixedPrice, MarkFlag, MarkAmount, PackQuant, Weight, Price, MarkPrice, SchemeNo, ");
                sb.Append("LotNo, GTIN, Date, Time, SeqNo,");

                sb.Append("OperatorNo,");
                sb.Append("MeatCutTestNo,");
                sb.Append("MachineNo,LabelSerialNo,");
            }
            else if (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)
                    && (this.m_nModel == SlpScaleModel.IPEMZ))
            {
                sb.Append("RecNo., Plu_No., DataType, AddFlag, WrappingMode, TrayNo, SalesMode, UnitPrice, ");
                sb.Append("FixedPrice, MarkFlag, MarkAmount, PackQuant, Weight, Price, MarkPrice, SchemeNo, ");
                sb.Append("LotNo, GTIN, Date, Time, SeqNo,");
                sb.Append("TagNo, ReLabel,");
            }
            else
            {
                // The fallback header uses the numeric values of the SlpTransField members as
                // column names instead of text.
                sb.Append((int)SlpTransField.Record + "," + (int)SlpTransField.TabsPluNo + "," + (int)SlpTransField.TabsTranStatus + "," + (int)SlpTransField.TabsAddFlag + ",");
                sb.Append((int)SlpTransField.TabsCategory + "," + (int)SlpTransField.TabsCategoryDept + "," + (int)SlpTransField.TabsModel + "," + (int)SlpTransField.TabsComCode + ",");
                sb.Append((int)SlpTransField.TabsTrayNo + "," + (int)SlpTransField.TabsSalesMode + "," + (int)SlpTransField.TabsUnitPrice + "," + (int)SlpTransField.TabsFixedPrice + ",");
                sb.Append((int)SlpTransField.TabsMkdFlag + "," + (int)SlpTransField.TabsMkdAmount + "," + (int)SlpTransField.TabsPackQuant + "," + (int)SlpTransField.TabsData + ",");
                sb.Append((int)SlpTransField.TabsWeight + "," + (int)SlpTransField.TabsPrice + "," + (int)SlpTransField.TabsMkdPrice + "," + (int)SlpTransField.TabsScheme2Type + "," + (int)SlpTransField.TabsScheme2Data + ",");
                sb.Append((int)SlpTransField.TabsLotNo + "," + (int)SlpTransField.TabsGTIN + "," + (int)SlpTransField.TabsDate + "," + (int)SlpTransField.TabsTime + ",");
                // UNI7 adds five more columns unless the transaction export-format setting tested
                // here is on.
                if (this.m_nModel == SlpScaleModel.UNI7 && (!SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat)))
                {
                    sb.Append((int)SlpTransField.TabsReserved3 + ",");
                    sb.Append((int)SlpTransField.TrabsCustField1 + ",");
                    sb.Append((int)SlpTransField.TrabsCustField2 + ",");
                    sb.Append((int)SlpTransField.TrabsCustField3 + ",");
                    sb.Append((int)SlpTransField.TrabsCustField4 + ",");
                }
            }
            // Every layout ends with a trailing comma before this line break.
            sb.Append("\n");
        }


        /// <summary>
        /// Splits the first buffer of aRcvRecList into one byte array per record for the format and
        /// header/footer tables, using the field sequence of each record; any other table id leaves
        /// the output list empty. Only aRcvRecList[0] is read, and an empty list throws before the
        /// try.
        /// </summary>
        public void ConvertReceivedBuffer(SlpScaleCmd cmd, ArrayList aRcvRecList, out ArrayList aOutRcvRecList)
        {
            aOutRcvRecList = new ArrayList();
            byte[] aByte = (byte[])aRcvRecList[0];


            UTF8Encoding encode = new UTF8Encoding();
            int nPos = 0;
            int nValue = 0;
            string sValue = "";

            int nSingleBufferLen = 0;
            int nBeginPos = 0;
            try
            {
                if (cmd.m_nTableId == (int)(SlpFormatListType.Format))
                {
                    // The loop has no end test: it runs until a read or copy throws, and the catch
                    // then returns with the records already split, so an incomplete record at the
                    // end is dropped.
                    while (true)
                    {
                        // A format record is one string followed by three numbers; the bytes from
                        // nBeginPos up to the cursor after the last read form the record.
                        nBeginPos = nPos;
                        SlpConvert.ReadEmzStringField(encode, aByte, ref nPos, ref sValue);
                        SlpConvert.ReadEmzNumField(encode, aByte, ref nPos, ref nValue);
                        SlpConvert.ReadEmzNumField(encode, aByte, ref nPos, ref nValue);
                        SlpConvert.ReadEmzNumField(encode, aByte, ref nPos, ref nValue);

                        nSingleBufferLen = nPos - nBeginPos;
                        byte[] tempBuffer = new byte[nSingleBufferLen];
                        Array.Copy(aByte, nBeginPos, tempBuffer, 0, nSingleBufferLen);


                        aOutRcvRecList.Add(tempBuffer);

                    }
                }
                // Written as a separate if, but the format loop above only leaves through the
                // catch and its return, so this runs only when the first check did not match.
                if (cmd.m_nTableId == (int)(SlpShareListType.HeaderFooter))
                {
                    while (true)
                    {
                        // A header/footer record is one number followed by one string.
                        nBeginPos = nPos;
                        SlpConvert.ReadEmzNumField(encode, aByte, ref nPos, ref nValue);
                        SlpConvert.ReadEmzStringField(encode, aByte, ref nPos, ref sValue);

                        nSingleBufferLen = nPos - nBeginPos;
                        byte[] tempBuffer = new byte[nSingleBufferLen];
                        Array.Copy(aByte, nBeginPos, tempBuffer, 0, nSingleBufferLen);


                        aOutRcvRecList.Add(tempBuffer);

                    }
                }
            }
            catch
            {
                return;
            }


            return;
        }


        /// <summary>
        /// Starts a compare by replacing m_CompareResult with a new one for this scale id and
        /// writing three detail lines: a summary with the scale name, a timestamp, and the CSV
        /// header RecNo,Result,Detail. The Compare methods below add to this result, so this must
        /// run first. Errors are logged and reported as InternalSoftError.
        /// </summary>
        public SlpErrCode InitCompare(SlpScaleCmd cmd)
        {
            SlpErrCode nResCode = SlpErrCode.OK;
            try
            {
                m_CompareResult = new SlpScaleCompareResult(m_nId);
                string sSummary;
                // Stream scales get their host name in parentheses after the scale name; other
                // scales pass an empty string to the same format.
                if (this is SlpStreamScale)
                {
                    sSummary = string.Format(Resource.ResourceManage.GetString("CompareSummary"),
                        m_sName, " (" + ((SlpStreamScale)this).m_sHostName + ")");
                }
                else
                {
                    sSummary = string.Format(Resource.ResourceManage.GetString("CompareSummary"),
                        m_sName, "");
                }
                // Zone 0 adds no zone text.
                if (m_nPriceZone > 0)
                {
                    sSummary += string.Format(Resource.ResourceManage.GetString("CompareSummaryZone"),
                        m_nPriceZone, SlpApp.theApp.theSetup.m_GeneralSettings.GetZoneName(m_nPriceZone));
                }
                m_CompareResult.m_CompareDetails.Add(sSummary);
                m_CompareResult.m_CompareDetails.Add(DateTime.Now.ToString());
                m_CompareResult.m_CompareDetails.Add("RecNo,Result,Detail");
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nResCode = SlpErrCode.InternalSoftError;
            }
            return nResCode;
        }
        /// <summary>
        /// Compares each received record against the command's server table while holding the
        /// database lock, and adds to m_CompareResult the record number of every record whose
        /// compare returns OK. The returned code is the last record's only; a missing database or
        /// table returns InternalSoftError before any work is done.
        /// </summary>
        public SlpErrCode CompareReceivedRecords(SlpScaleCmd cmd, ArrayList aRcvRecList)
        {
            SlpErrCode nResCode = SlpErrCode.OK;
            long nRecNo = 0;
            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable serverTable = database.GetServerTable(cmd.m_nTableId);
            if (serverTable == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            try
            {
                lock (database)
                {
                    foreach (byte[] aRcvRec in aRcvRecList)
                    {
                        nResCode = serverTable.m_clientTable.CompareReceivedRecord(this, serverTable, aRcvRec, out nRecNo);
                        if (nResCode == SlpErrCode.OK)
                        {
                            m_CompareResult.AddReceivedRec(nRecNo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nResCode = SlpErrCode.InternalSoftError;
            }
            return nResCode;
        }


        /// <summary>
        /// Net4 variant: each received buffer is decoded into a value list and record key sets, and
        /// each key set is turned into a row of the server table's data and compared. sDesc
        /// receives the client table's request description after the last key set of a buffer, or
        /// an empty string if that compare failed.
        /// </summary>
        public SlpErrCode CompareReceivedRecordsNet4(SlpScaleCmd cmd, ArrayList aRcvRecList, ref string sDesc)
        {
            SlpErrCode nResCode = SlpErrCode.OK;

            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable serverTable = database.GetServerTable(cmd.m_nTableId);
            if (serverTable == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            System.Data.DataTable dataTable = serverTable.GetDataTable();

            // Both descriptions are cleared first so text from an earlier call cannot carry into
            // this result.
            sDesc = "";
            serverTable.m_clientTable.m_sNet4RequestDesc = "";

            try
            {
                lock (database)
                {
                    ArrayList aValueList = new ArrayList();
                    ArrayList aRecords = new ArrayList();
                    foreach (byte[] aRcvRec in aRcvRecList)
                    {
                        // Once a buffer ends with an error code, later buffers are not decoded;
                        // only OperationNotSupported is reset to OK below, so the next buffer
                        // still runs.
                        if (nResCode == SlpErrCode.OK)
                        {
                            nResCode = serverTable.m_clientTable.GetReceiveDataNet4(this, serverTable, aRcvRec, out aValueList, out aRecords);
                        }
                        if (nResCode == SlpErrCode.OK && aValueList.Count > 0 && aRecords.Count > 0)
                        {
                            // One serializer is built per buffer and shared by every key set
                            // decoded from it.
                            SlpCommsSerialize commsData = new SlpCommsSerialize(aRcvRec, aRcvRec.Length, true, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                            for (int i = 0; i < aRecords.Count; i++)
                            {
                                ArrayList keys = (ArrayList)aRecords[i];
                                DataRow dataRow = null;
                                long nRecNo = -1;
                                bool bRecordExist = false;
                                bool bRecordChanged = false;
                                // The code from processing is replaced by the compare result on
                                // the next line, so only the compare decides whether the record
                                // number is recorded.
                                nResCode = serverTable.m_clientTable.ProcessReceivedRecordNet4(commsData, dataTable,
                                    aValueList, keys, out dataRow, out nRecNo,
                                    ref bRecordChanged, ref bRecordExist,
                                    true);
                                nResCode = serverTable.m_clientTable.CompareReceivedRecordNet4(this, serverTable, dataRow, bRecordExist, nRecNo);

                                if (nResCode == SlpErrCode.OK)
                                {
                                    m_CompareResult.AddReceivedRec(nRecNo);
                                }

                                // A failed compare clears the description, so sDesc comes back
                                // empty when the last key set fails.
                                if (nResCode != SlpErrCode.OK)
                                {
                                    serverTable.m_clientTable.m_sNet4RequestDesc = "";
                                }

                                if (i == aRecords.Count - 1)
                                    sDesc = serverTable.m_clientTable.m_sNet4RequestDesc;
                            }
                        }
                        else if (nResCode == SlpErrCode.OperationNotSupported)
                        {
                            nResCode = SlpErrCode.OK;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nResCode = SlpErrCode.InternalSoftError;
            }
            return nResCode;
        }


        /// <summary>
        /// Accepts the records without comparing any of them and always returns OK.
        /// </summary>
        public SlpErrCode CompareReceivedRecordsIz(SlpScaleCmd cmd, ArrayList aRcvRecList)
        {
            return SlpErrCode.OK;
        }


        /// <summary>
        /// Lists database records the scale did not send: every active row that passes the
        /// record-number and group-flag filters and whose number is absent from m_CompareRecList is
        /// added as not on scale, with a detail line. E.g. with active rows 1, 2 and 3 and received
        /// numbers 1 and 3, only record 2 is reported. Run it after the received records of the
        /// same compare session have been compared.
        /// </summary>
        public SlpErrCode CompareNotOnScaleRecords(SlpScaleCmd cmd)
        {
            SlpErrCode nResCode = SlpErrCode.OK;
            long nRecNo = 0;
            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable serverTable = database.GetServerTable(cmd.m_nTableId);
            if (serverTable == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            try
            {
                lock (database)
                {
                    System.Data.DataTable dataTable = serverTable.GetDataTable();
                    SlpApp.theApp.m_EventLog.LogMessage(String.Format("Compare received data: Received {0} recs, {1} recs in DB",
                        m_CompareResult.m_CompareRecList.Count, dataTable.Rows.Count));
                    // The not-on-scale list is cleared so repeated calls do not duplicate entries,
                    // while m_CompareRecList keeps the received numbers.
                    m_CompareResult.m_CompareNotOnScaleRecList.Clear();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (serverTable.m_clientTable.IsActive(row))
                        {
                            nRecNo = serverTable.m_clientTable.GetRecordNo(row);
                            // The group flag is read from the GroupFlag column position for every
                            // table and then checked against the GroupFlag filter type.
                            int groupFlag = serverTable.m_clientTable.GetNumericValue(row, (int)SlpGroupListField.GroupFlag);
                            if (this.CheckFilter(cmd.m_nTableId, nRecNo) && this.CheckFilter((int)SlpGroupListFilter.GroupFlag, groupFlag) && !m_CompareResult.m_CompareRecList.Contains(nRecNo))
                            {
                                m_CompareResult.AddNotOnScaleRec(nRecNo);
                                // Detail line format is the record number, a comma and the quoted
                                // localized message, matching the RecNo,Result columns.
                                m_CompareResult.m_CompareDetails.Add(String.Format("{0},\"{1}\"", nRecNo,
                                    Resource.ResourceManage.GetString("CompareNotOnScaleRec")));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nResCode = SlpErrCode.InternalSoftError;
            }
            return nResCode;
        }

        /// <summary>
        /// Returns false when nRecNo lies inside any range of m_aFilters with the same filter type,
        /// bounds included, and true otherwise, including when the list is empty. E.g. a range of
        /// 100 to 199 excludes 100, 150 and 199 but not 200. Some filter types are first remapped
        /// to the plain record filter under country and setting conditions, so the ranges stored
        /// for that type apply instead.
        /// </summary>
        private bool CheckFilter(int nFilterType, long nRecNo)
        {
            // For EU comms or Finland the production table filter is checked as the record filter.
            if (SlpUtils.IsEUComms()
                || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Finland)
            {
                if (nFilterType == (int)SlpRecordListFilter.FilterProductionTable)
                {
                    nFilterType = (int)SlpDiscountListFilter.FilterRecord;
                }
            }

            // The USA and Canada nutrition settings each redirect the combined nutrient and PLU
            // filter to the record filter.
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA
                && SlpUtils.GetSetting(SlpSettingId.EnableNutritionUSAFor2018)
                && nFilterType == (int)SlpNutritionListFilter.NutrientsAndPluNoFilter)
            {
                nFilterType = (int)SlpDiscountListFilter.FilterRecord;
            }

            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada
                && SlpUtils.GetSetting(SlpSettingId.EnableNutritionCANADAFor2019)
                && nFilterType == (int)SlpNutritionListFilter.NutrientsAndPluNoFilter)
            {
                nFilterType = (int)SlpDiscountListFilter.FilterRecord;
            }


            foreach (SlpRecordRange filter in m_aFilters)
            {
                if (nFilterType == filter.m_nFilterType
                    && nRecNo >= filter.m_nStartRecNo
                    && nRecNo <= filter.m_nEndRecNo)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Maps the run's overall result m_nCmdResult onto the queued commands: OK marks them
        /// Finished; scale, host and OS update errors mark them FinishedWithErrors; cancel,
        /// offline, busy, indicator and any unlisted value mark them DoneNeedsResend.
        /// </summary>
        protected void UpdateCommandStatus()
        {
            switch (m_nCmdResult)
            {
                case SlpScaleCmdResult.slpScaleCmdResultOK:
                    MarkCompletedCommands(SlpScaleCmdStatus.Finished);
                    break;
                case SlpScaleCmdResult.slpScaleCmdResultErrorOnScale:
                case SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp:
                case SlpScaleCmdResult.slpScaleCmdResultOpdateOSError:
                    MarkCompletedCommands(SlpScaleCmdStatus.FinishedWithErrors);
                    break;
                case SlpScaleCmdResult.slpScaleCmdResultCancel:
                case SlpScaleCmdResult.slpScaleCmdResultScaleOffline:
                case SlpScaleCmdResult.slpScaleCmdResultBusyOnScale:
                case SlpScaleCmdResult.slpScaleCmdResultOperatingOnIndicator:
                default:
                    MarkCompletedCommands(SlpScaleCmdStatus.DoneNeedsResend);
                    break;
            }
        }

        /// <summary>
        /// Clears m_ActiveCmd, then walks m_aCmdQueue from the front under its lock and gives
        /// nNewCmdStatus to each Executing command other than m_CurrentCmd. Finished commands are
        /// passed over; the first unfinished command that is not such an Executing one stops the
        /// walk, so commands queued behind it keep their status.
        /// </summary>
        protected void MarkCompletedCommands(SlpScaleCmdStatus nNewCmdStatus)
        {
            SlpScaleCmd cmd;
            int i;
            m_ActiveCmd = null;	// Since it has been completed
            bool bStillQueued = false;
            lock (m_aCmdQueue)
            {
                for (i = 0; i < m_aCmdQueue.Count && !bStillQueued; i++)
                {
                    cmd = (SlpScaleCmd)m_aCmdQueue[i];
                    if (!cmd.IsFinished)
                    {
                        if (cmd.m_nStatus == SlpScaleCmdStatus.Executing
                            && cmd != m_CurrentCmd)
                        {
                            // A command that cannot be resent is closed with errors instead of
                            // waiting for a resend.
                            if (nNewCmdStatus == SlpScaleCmdStatus.DoneNeedsResend && !cmd.IsResendCommand)
                            {
                                cmd.m_nStatus = SlpScaleCmdStatus.FinishedWithErrors;
                            }
                            else
                            {
                                cmd.m_nStatus = nNewCmdStatus;
                            }
                            // An error status is copied into the command's request, and a fatal
                            // error drops the request's other queued commands. AbortRequest takes
                            // the same lock again, which Monitor allows on the same thread.
                            if (cmd.m_nStatus == SlpScaleCmdStatus.FinishedWithErrors)
                            {
                                UpdateRequestError(cmd, m_nCmdResult);
                            }
                            if (IsFatalRequestError(cmd))
                            {
                                AbortRequest(cmd);
                            }
                        }
                        else
                        {
                            bStillQueued = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fatal only when the scale's last error code is CompareDiff and IsAstraComms is false for
        /// m_nModel; the command itself is not consulted.
        /// </summary>
        protected bool IsFatalRequestError(SlpScaleCmd cmd)
        {
            if (!SlpUtils.IsAstraComms(m_nModel)
                && m_nScaleErrorCode == (int)SlpErrCodeScale.CompareDiff)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes every queued command other than cmd that shares its request id, skipping
        /// commands without request status. cmd.m_RequestSts must be non-null, as it is read before
        /// the loop.
        /// </summary>
        protected void AbortRequest(SlpScaleCmd cmd)
        {
            int nRequestId = cmd.m_RequestSts.m_nRequestId;

            lock (m_aCmdQueue)
            {
                SlpScaleCmd tempCmd;
                for (int i = 0; i < m_aCmdQueue.Count; i++)
                {
                    tempCmd = (SlpScaleCmd)m_aCmdQueue[i];
                    if (tempCmd != cmd
                        && tempCmd.m_RequestSts != null
                        && tempCmd.m_RequestSts.m_nRequestId == nRequestId)
                    {
                        RemoveCommand(tempCmd);
                        // Steps back after RemoveCommand so that, if the list shrank, the entry
                        // that moved into slot i is checked too.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Records the current m_nScaleErrorCode for cmd in m_aCommsErrors under the scale's own
        /// lock and sets m_bHasAlarm. A repeat of an existing entry only bumps its count and time
        /// and returns without a mail; otherwise a new entry is added, or replaces the entry with
        /// the oldest last event once ten are held, and a notification mail is sent.
        /// </summary>
        protected void AddScaleCommsErrorToLog(SlpScaleCmd cmd)
        {
            lock (this)
            {
                m_bHasAlarm = true;

                SlpScaleElogEntry oldestError = null;
                SlpScaleElogEntry newError;
                string sScaleAlarmSubject;
                string sScaleAlarmContent;

                foreach (SlpScaleElogEntry errorLog in m_aCommsErrors)
                {
                    // A match needs the same error id and production flag, and the table id stored
                    // either plain or with the UsageFee offset that entries for operations outside
                    // the listed ones get.
                    if (errorLog.m_nErrorId == m_nScaleErrorCode
                        && errorLog.m_bIsProdTable == cmd.IsProdDataCmd)
                    {
                        if (errorLog.m_nTableId == cmd.m_nTableId
                            || errorLog.m_nTableId == (cmd.m_nTableId + (int)SlpFormatListType.UsageFee))
                        {
                            errorLog.m_nCount++;
                            errorLog.m_dtLastEvent = DateTime.Now;
                            return;
                        }
                    }
                    // Tracks the least recently updated entry during the scan, to be replaced when
                    // the log is full.
                    if (oldestError == null
                        || errorLog.m_dtLastEvent < oldestError.m_dtLastEvent)
                    {
                        oldestError = errorLog;
                    }
                }

                // The table id kept in the entry encodes the kind of operation: plain for data
                // operations, plain with the production flag for production operations, plus the
                // Normal offset for receiving transactions into production, and plus the UsageFee
                // offset for all others. Only IZ7000 data operations and transaction-to-production
                // receives keep the item id.
                if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend
                    || cmd.m_nOp == SlpScaleOp.slpScaleOpReceive
                    || cmd.m_nOp == SlpScaleOp.slpScaleOpDelete
                    || cmd.m_nOp == SlpScaleOp.slpScaleOpPriceChange
                    || cmd.m_nOp == SlpScaleOp.slpScaleOpMkdPriceChange)
                {
                    if (m_nModel == SlpScaleModel.IZ7000)
                    {
                        newError = new SlpScaleElogEntry(m_nScaleErrorCode,
                            cmd.m_nTableId, m_nScaleErrorItemId);
                    }
                    else
                    {
                        newError = new SlpScaleElogEntry(m_nScaleErrorCode, cmd.m_nTableId);
                    }
                }
                else if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendProd
                    || cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveProd
                    || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd)
                {
                    newError = new SlpScaleElogEntry(m_nScaleErrorCode, cmd.m_nTableId);
                    newError.m_bIsProdTable = true;
                }
                else if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveTransToProd)
                {
                    newError = new SlpScaleElogEntry(m_nScaleErrorCode,
                        cmd.m_nTableId + (int)SlpDataListType.Normal, m_nScaleErrorItemId);
                    newError.m_bIsProdTable = true;
                }
                else
                {
                    newError = new SlpScaleElogEntry(m_nScaleErrorCode, cmd.m_nTableId + (int)SlpFormatListType.UsageFee);
                }

                // Ten entries at most; when full, the oldest entry found above is overwritten in
                // place.
                if (m_aCommsErrors.Count < 10)
                {
                    m_aCommsErrors.Add(newError);
                }
                else
                {
                    int i = m_aCommsErrors.IndexOf(oldestError);
                    m_aCommsErrors[i] = newError;
                }

                sScaleAlarmSubject = m_sName + "Has Error";
                sScaleAlarmContent = "Time:" + newError.m_dtLastEvent.ToString()
                    + "\r\nError Count:" + newError.m_nCount.ToString()
                    + "\r\nError Id:" + newError.m_nErrorId.ToString();
                // The item id is added to the mail only when it is non-zero.
                if (newError.m_nErrorItemId != 0)
                {
                    sScaleAlarmContent += "Error Item Id:" + newError.m_nErrorItemId.ToString();
                }
                SlpApp.theApp.theSetup.m_Emails.SendNotifyMail
                    (SlpEmailTrigger.ErrorOnScaleComms, sScaleAlarmSubject, sScaleAlarmContent);
            }
        }


        /// <summary>
        /// Stores the first error of a request in cmd.m_RequestSts; commands without request status
        /// and requests that already hold an error are left unchanged, so later failures never
        /// overwrite the first.
        /// </summary>
        protected void UpdateRequestError(SlpScaleCmd cmd, SlpScaleCmdResult nCmdResult)
        {
            if (cmd.m_RequestSts == null)
            {
                return;
            }
            if (cmd.m_RequestSts.m_nErrorCode != SlpErrCode.OK)
            {	// error condition already set
                return;
            }
            switch (nCmdResult)
            {
                case SlpScaleCmdResult.slpScaleCmdResultErrorOnScale:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.ErrorOnScale;
                    cmd.m_RequestSts.m_nScaleErrorCode = m_nScaleErrorCode;
                    // The per-scale code is updated only for a scale already present in
                    // m_aScaleErrorCodes; no entry is added here.
                    if (cmd.m_RequestSts.m_aScaleErrorCodes.ContainsKey(m_ScaleDef))
                    {
                        cmd.m_RequestSts.m_aScaleErrorCodes[m_ScaleDef] = m_nScaleErrorCode;
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.InternalSoftError;
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultScaleOffline:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.ScaleConnectError;
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultBusyOnScale:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.BusyOnScale;
                    cmd.m_RequestSts.m_nScaleErrorCode = m_nScaleErrorCode;
                    if (cmd.m_RequestSts.m_aScaleErrorCodes.ContainsKey(m_ScaleDef))
                    {
                        cmd.m_RequestSts.m_aScaleErrorCodes[m_ScaleDef] = m_nScaleErrorCode;
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultOperatingOnIndicator:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.OperatingOnIndicator;
                    break;

                // OS update errors report ErrorOnScale with the scale code but leave the per-scale
                // map untouched.
                case SlpScaleCmdResult.slpScaleCmdResultOpdateOSError:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.ErrorOnScale;
                    cmd.m_RequestSts.m_nScaleErrorCode = m_nScaleErrorCode;
                    break;

                // Cancel and any unlisted result are reported as a comms error.
                case SlpScaleCmdResult.slpScaleCmdResultCancel:
                default:
                    cmd.m_RequestSts.m_nErrorCode = SlpErrCode.ScaleCommsError;
                    break;
            }
        }
    }
}
