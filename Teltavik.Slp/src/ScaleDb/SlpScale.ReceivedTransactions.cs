/*
 * Turns raw transaction records received from scales into CSV text, builds fixed-layout export
 * lines for one model, and exports database tables to text. ProcessReceivedTransaction walks one
 * record with a single read cursor and picks the field order from the scale model and the
 * configured country. It appends one comma-separated row, ending in a newline, to a StringBuilder
 * owned by the caller. The Net4 and ExportToText methods look up the command's database, lock it,
 * fetch its server tables and pass the work to table-level exporters.
 * ProcessReceivedRecordsMeatCutNet4 splits CR LF delimited text inside raw records into rows and
 * rewrites them as CSV; failures are logged through the application event log rather than thrown.
 */
using System;
using System.Text;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System.Data;
using System.Linq;
using System.Collections;

namespace Teltavik.Slp.ScaleDb
{
	public abstract partial class SlpScale
	{
        /// <summary>
        /// Parses one received record in aRcvData into one CSV row in sb, and for IPEMZ with
        /// bExport set also appends one export line to sExportBulider. Every read takes nIx by ref,
        /// so each field starts where the previous one ended and the reads must keep exactly this
        /// order. An exception is logged and the method still returns OK, with whatever part of the
        /// row was already appended left in sb.
        /// </summary>
        public SlpErrCode ProcessReceivedTransaction(int nFieldCount,
														SlpScaleModel nModel,
														byte[] aRcvData,
														int nDataSize,
														bool bExport,
														ref StringBuilder sb,
														ref StringBuilder sExportBulider,
														DataTable dataTableTrace)
		{
			SlpErrCode errRet = SlpErrCode.OK;
			int nIx = 0; // point to first field
			int nField = 0;
			string strField = "";
			string sLotNo = null;
            // nSchemeNo and sLotNo outlive their reads because together they form the key for the
            // trace lookup near the end; nSchemeNo stays 0 when it is never read.
            int nSchemeNo = 0;
            // Set by every path that skips positions or reads the extra lot and number pair; while
            // it is false, three empty columns and the optional trace columns are appended after
            // the date fields.
            bool bSpaceSkipped = false;

			try
			{
                UTF8Encoding UTF8 = new UTF8Encoding();

                // Filled only in the general branch, from the product number, unit price, weight,
                // price, date string and test number; read only when the IPEMZ export line is
                // built.
                sMeatCutSellExp sExpInfor;
                sExpInfor = new sMeatCutSellExp();


                // This layout tests the instance's model field rather than the parameter and reads
                // 26 numeric fields followed by four string fields, with no skipped positions and
                // no trace columns.
                if (this.m_nModel == SlpScaleModel.WPL5000)
                {
                    string nG = "";
                    string nH = "";
                    string nK = "";

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref nK);
                    sb.Append(nK.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref nG);
                    sb.Append(nG.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref nH);
                    sb.Append(nH.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref nK);
                    sb.Append(nK.ToString());
                    sb.Append(",");
                }
                else if (nModel == SlpScaleModel.SR2000 &&
                        Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Netherlands_Mall)
                {
                    // Netherlands_Mall SR2000 layout: four numbers, two empty columns, nine
                    // numbers, three empty columns, two strings and a final number.
                    string nG = "";
                    string nK = "";


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    sb.Append(",");
                    sb.Append(",");

                    // Moving the cursor forward without a read skips positions that have no CSV
                    // value; the two empty columns just written take their place in the row.
                    nIx += 2;

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");



                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    sb.Append(",");
                    sb.Append(",");
                    sb.Append(",");

                    // Same pattern as above: three skipped positions, matched by the three empty
                    // columns appended before this step.
                    nIx += 3;

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref nG);
                    sb.Append(nG.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref nK);
                    sb.Append(nK.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                }
                else
                {
                    // General layout used by every other model and country combination; it also
                    // feeds sExpInfor for the export line.
                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    // nField still holds the second numeric field here, which becomes the product
                    // number.
                    sExpInfor.ProdNo = nField;

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    // For SR2000 in a European country, fields five and six are not read. Two
                    // empty columns stand in for them, so every later value lands in the same CSV
                    // column as on the path that reads them.
                    if (nModel == SlpScaleModel.SR2000 && SlpUtils.IsEuropeCountry(Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))
                    {
                        sb.Append(",");
                        sb.Append(",");

                        nIx += 2;
                        bSpaceSkipped = true;
                    }
                    else
                    {
                        SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                        sb.Append(nField.ToString());
                        sb.Append(",");


                        SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                        sb.Append(nField.ToString());
                        sb.Append(",");
                    }


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");



                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    // The eighth numeric field read in this branch is taken as the unit price.
                    sExpInfor.UnitPrice = nField;

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");


                    // The thirteenth numeric field is taken as the weight, and the next one, read
                    // below, as the price.
                    sExpInfor.Weight = nField;


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    sExpInfor.Price = nField;


                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    // && binds tighter than ||, so this is (SR2000 in Europe) or (IPEMZ with the
                    // MeatCutTestBuyItem operation supported). Either way three empty columns are
                    // written in place of the scheme number, lot number and the following string.
                    if (nModel == SlpScaleModel.SR2000 && SlpUtils.IsEuropeCountry(Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) ||
                        Teltavik.Slp.SlpApp.theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem) && nModel == SlpScaleModel.IPEMZ)
                    {
                        sb.Append(",");
                        sb.Append(",");
                        sb.Append(",");
                        // The three positions are skipped only when the test-buy operation is
                        // unsupported; on the IPEMZ test-buy path the cursor stays put, so the
                        // next read starts on those positions.
                        if (!Teltavik.Slp.SlpApp.theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem))
                        {
                            nIx += 3;
                        }
                        bSpaceSkipped = true;
                    }
                    else
                    {
                        // Canada and HongKong IPEMZ records do not have the scheme-number field
                        // read here; the cursor moves one position and the column is left empty.
                        if (nModel == SlpScaleModel.IPEMZ &&
                            (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada ||
                             Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong))
                        { //these country/model has one more 2-byte field.
                            nIx += 1;
                            bSpaceSkipped = true;
                        }
                        else
                        {
                            SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nSchemeNo);
                            sb.Append(nSchemeNo.ToString());
                        }
                        sb.Append(",");


                        if ((nModel == SlpScaleModel.IPEMZ) && (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)) //these country/model has one more 2-byte field.
                        {
                            nIx += 1;
                            bSpaceSkipped = true;
                        }
                        else
                        {
                            // The lot number goes into the row as received, then has its double
                            // quotes trimmed so it can be compared with the unquoted values in
                            // column 0 of the trace table.
                            SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref sLotNo);
                            sb.Append(sLotNo);
                            sLotNo = sLotNo.Trim(new char[] { '"' });
                        }


                        sb.Append(",");

                        if (nModel == SlpScaleModel.IPEMZ &&
                            (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada ||
                             Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)) //these country/model has one more 2-byte field.
                        {
                            nIx += 1;
                            bSpaceSkipped = true;
                        }
                        else
                        {
                            SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref strField);
                            sb.Append(strField);
                        }
                        sb.Append(",");
                    }


                    // This string becomes sExpInfor.Dates, which starts the IPEMZ export line
                    // unchanged.
                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref strField);
                    sb.Append(strField.ToString());
                    sExpInfor.Dates = strField;

                    sb.Append(",");

                    SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref strField);
                    sb.Append(strField.ToString());
                    sb.Append(",");

                    SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                    sb.Append(nField.ToString());
                    sb.Append(",");

                    // The number read just after the two date strings is kept as the test number
                    // for the export line.
                    sExpInfor.testNo = nField;


                    // This path overwrites sLotNo with the untrimmed value read here; it also sets
                    // bSpaceSkipped, so that value is never used as a lookup key.
                    if (SlpUtils.IsEuropeCountry(Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) &&
                        (nModel == SlpScaleModel.IPEMZ) &&
                        Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Canada) //Canda country has one  2-byte more.
                    {
                        SlpConvert.ReadEmzNumStringField(UTF8, aRcvData, ref nIx, ref sLotNo);
                        sb.Append(sLotNo);
                        sb.Append(",");

                        SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                        sb.Append(nField.ToString());
                        sb.Append(",");

                        bSpaceSkipped = true;
                    }
                    else if (nFieldCount > 21 &&
                        (nModel == SlpScaleModel.UNI7))
                    {
                        // UNI7 records reporting more than 21 fields carry one extra trailing
                        // number.
                        SlpConvert.ReadEmzNumField(UTF8, aRcvData, ref nIx, ref nField);
                        sb.Append(nField.ToString());
                        sb.Append(",");
                    }

                    // Only rows that took no skipping path get the three empty columns and, for
                    // UNI7, the trace data.
                    if (bSpaceSkipped == false)
                    {
                        sb.Append(",");
                        sb.Append(",");
                        sb.Append(",");

                        if (nModel == SlpScaleModel.UNI7 &&
                            !SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat))
                        {
                            // UNI7 rows outside the Bizerba export format get an extra column
                            // holding 0 ahead of the trace columns.
                            sb.Append("0,");
                        }

                        // Matches trace rows by lot number in column 0 and scheme number in column
                        // 2, newest first by column 1. Example: two matches with column 1 values 3
                        // and 7 yield the row with 7 first. The query is deferred and runs only
                        // when it is enumerated below.
                        OrderedEnumerableRowCollection<DataRow> records = dataTableTrace.AsEnumerable().Where(x =>
                                      Convert.ToString(x[0]) == sLotNo &&
                                      Convert.ToInt32(x[2]) == nSchemeNo).
                                      OrderByDescending(x => x[1]);


                        if (m_nModel == SlpScaleModel.UNI7 &&
                        !SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat))
                        {
                            // Count() and ToList() each enumerate the query, so the trace table is
                            // filtered twice when a match exists.
                            if (records.Count() > 0)
                            {
                                DataRow dr = records.ToList()[0];

                                // From the first match, columns 15, 18 and 1 are written in quotes
                                // and column 3 without them. With no match, the same four columns
                                // are written as three empty quoted strings and one empty field.
                                sb.Append("\"" + dr[15].ToString() + "\",");
                                sb.Append("\"" + dr[18].ToString() + "\",");
                                sb.Append("\"" + dr[1].ToString() + "\",");

                                sb.Append(dr[3].ToString() + ",");

                            }
                            else
                            {
                                sb.Append("\"\",");
                                sb.Append("\"\",");
                                sb.Append("\"\",");

                                sb.Append(",");
                            }
                        }
                    }

                }

                // Every branch ends its row with a bare newline, while export lines below end with
                // CR LF.
                sb.Append("\n"); // end of record

                if (bExport)
                {
                    if (nModel == SlpScaleModel.IPEMZ)
                    {
                        string strLine = "";

                        // Each numeric value is passed to CheckMeatCutExportString with a width
                        // argument: 2 for the test number, 7 for the product, 6 for the weight, 8
                        // for the price, 5 for the unit price and 3 for the scale id. The scale
                        // name goes through CheckMeatCutExportString2.
                        strLine = sExpInfor.Dates +
                                  CheckMeatCutExportString(sExpInfor.testNo, true, 2) +
                                  CheckMeatCutExportString(sExpInfor.ProdNo, true, 7) +
                                  CheckMeatCutExportString(sExpInfor.Weight, true, 6) +
                                  CheckMeatCutExportString(sExpInfor.Price, true, 8) +
                                  CheckMeatCutExportString(sExpInfor.UnitPrice, true, 5) +
                                  CheckMeatCutExportString2(m_sName) +
                                  CheckMeatCutExportString(m_nId, true, 3);

                        sExportBulider.Append(strLine);
                        sExportBulider.Append('\r');
                        sExportBulider.Append('\n');
                    }
                }

			}
			catch (Exception ex)
			{
				// The exception is logged and errRet is left as OK.
				SlpApp.theApp.m_EventLog.LogException(ex);
			}

			return( errRet );
		}




        /// <summary>
        /// Builds CSV for Net4 transactions by passing the received field and value lists to one of
        /// two table-level exporters, chosen by the ExportTranForBizerbaFormat setting. Both paths
        /// hold a lock on the command's database while they read its tables.
        /// </summary>
        public SlpErrCode ProcessReceivedTransactionNet4(SlpScaleCmd cmd,
														SlpScaleModel m_nModel,
														ArrayList aFieldIdList,
														ArrayList aValueList,
														ref StringBuilder sb,
														ArrayList aReceiveLabelRecNoforCSV,
														ArrayList aReceiveDateTimeforCSV,
														ArrayList aLabelSerialNoList)
		{
			SlpErrCode errRet = SlpErrCode.OK;
	        
			try
			{
				if(SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat))
				{
					SlpDb mydb = GetDatabase(cmd); // get DB

					if(mydb == null)
					{
						return SlpErrCode.InternalSoftError;
					}

					// Returning from inside the lock still releases it, so a missing table ends
					// the call without leaving the database locked.
					lock(mydb)
					{
						SlpDbServerTable productTable = mydb.GetServerTable(1);

						if(productTable == null) 
						{
							return SlpErrCode.InternalSoftError;
						}
				        
						// Only the Bizerba path uses table 1 alone, and its result becomes the
						// return value.
						errRet = SlpApp.TableTranProd.CreateBIZERBAFormatNet4(productTable, aValueList, ref sb, aLabelSerialNoList, aReceiveLabelRecNoforCSV, aReceiveDateTimeforCSV);
					}
				}
				else
				{
					SlpDb mydb = GetDatabase(cmd); // get DB

					if(mydb == null)
					{
						return SlpErrCode.InternalSoftError;
					}

					lock(mydb)
					{  
						// Get Tables
						SlpDbServerTable productTable = mydb.GetServerTable(1);
						// The text export also needs table 135, and it fails with
						// InternalSoftError if either table is missing.
						SlpDbServerTable productTrace = mydb.GetServerTable(135);

						if((productTable == null) ||
							(productTrace == null)) 
						{
							return SlpErrCode.InternalSoftError;
						}
				        
						// The exporter's result is not assigned, so this path returns OK unless a
						// table lookup failed.
						SlpApp.TableTranProd.ExportToTextNet4(aFieldIdList, aValueList, ref sb, aLabelSerialNoList, aReceiveLabelRecNoforCSV, aReceiveDateTimeforCSV,  productTable, productTrace);
					}
				}
			}
			catch(Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
			}

			return errRet;
		}

        /// <summary>
        /// Exports the table named by cmd.m_nTableId through its client table, passing the scale
        /// and the product table. Missing tables and exceptions both return InternalSoftError.
        /// </summary>
        public SlpErrCode ExportToText(SlpScaleCmd cmd)
        {
            SlpErrCode errRet = SlpErrCode.OK;

            SlpDb mydb = GetDatabase(cmd); // get DB

            if (mydb == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            try
            {
                lock (mydb) {
                    SlpDbServerTable pTable = mydb.GetServerTable(cmd.m_nTableId);

                    if(pTable == null)
                    {
                        return SlpErrCode.InternalSoftError;
                    }

                    // The product table comes from the database looked up by cmd.m_nDbId through
                    // the application, not from mydb, while the lock is held only on mydb.
                    SlpDbServerTable productTable = SlpApp.theApp.GetDbById(cmd.m_nDbId).GetServerTable(1);

                    if(productTable == null)
                    {
                        return SlpErrCode.InternalSoftError;
                    }

                    DataTable pDataTable = pTable.GetDataTable();

                    pTable.m_clientTable.ExportToText(this, pDataTable, productTable);
                }
            }
            catch(Exception ex)
            {
                SlpApp.theApp.m_EventLog.LogException(ex);
                errRet = SlpErrCode.InternalSoftError;
            }

            return errRet;
        }


        /// <summary>
        /// Turns each raw meat-cut record into CSV rows in sbMeatCut. Text starts at offset 0x22
        /// (34), lines end with CR LF, and the first line is a header that is skipped. sDesc ends
        /// up as the first written column of the last row across all records.
        /// </summary>
        public SlpErrCode ProcessReceivedRecordsMeatCutNet4(SlpScaleCmd cmd,
														ArrayList aRcvRecList,
														ref StringBuilder sbMeatCut, ref string sDesc)
		{
			SlpErrCode errRet = SlpErrCode.OK;
            int  nDataStart;
            int nLine = 0;

            sDesc = "";
			try
			{
                foreach (byte[] myItem in aRcvRecList)
                {
                    ArrayList arrHeader = new ArrayList();
                    // Matches the loop start at index 34; each record starts its own line parsing
                    // and row list.
                    nDataStart = 0x0022;

                    nLine = 1; //start ofColumn meat data

                    for (int i = 34; i < myItem.Length; i++)
                    {
                        if (myItem[i] == 0x0D && i + 1 < myItem.Length && myItem[i + 1] == 0x0A) // end of line.
                        {
                            // Copies from nDataStart through the LF. Example: nDataStart 50 and a
                            // CR at 70 copy bytes 50 to 71, 22 bytes. Because nDataStart then
                            // becomes the CR index, every later line starts with the previous
                            // line's CR LF.
                            byte[] dataLine = new byte[i - nDataStart + 2];

                            Array.Copy(myItem, nDataStart, dataLine, 0, i - nDataStart + 2);
                            nDataStart = i;

                            // Only the first line is skipped; after this nLine stays at 2.
                            if (nLine == 1)
                            {
                                nLine++;
                                continue; //skip column
                            }

                            // A line of just CR LF (copied with the preceding CR LF as four bytes)
                            // marks the end of the data. Parsing of this record stops there, and
                            // the rows already read are still written.
                            if (dataLine.Length < 5) //0D0A is the end point. after it is lock data.
                            {
                                break; // empty
                            }

                            int sValuePos;
                            string sValue = "";
                            ArrayList arrValues = new ArrayList();

                            // Lines that begin with the copied CR LF start their first value after
                            // those two bytes.
                            if ((dataLine[0] == 0x0D) && (dataLine[1] == 0x0A))
                                sValuePos = 2; //Row Data (2)skip 0D0A
                            else
                                sValuePos = 0;

                            // Starting at 1 keeps the leading CR of a copied line from being taken
                            // as the line's end.
                            for (int j = 1; j < dataLine.Length; j++)
                            {
                                if (dataLine[j] == 0x2c) //extract comma
                                {
                                    int nCount = sValuePos;

                                    sValue = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, dataLine, ref nCount, j - sValuePos);

                                    // A value that opens with a quote but does not close with one
                                    // spans a comma, so sValuePos is kept and the next comma
                                    // extends it. Example: "a,b" yields "a at the first comma and
                                    // is skipped, then "a,b" with its quotes kept at the second.
                                    if ((sValue != "") && (sValue.Substring(0, 1) == "\"") && (sValue.Substring(sValue.Length - 1, 1) != "\""))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        sValuePos = j + 1;

                                        arrValues.Add(sValue);
                                    }

                                }
                                // The trailing CR LF closes the last value and adds the finished
                                // row to the record's list.
                                if (dataLine[j] == 0x0D && dataLine.Length > j + 1 && dataLine[j + 1] == 0x0A)
                                {
                                    int nCount2 = sValuePos;

                                    sValue = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, dataLine, ref nCount2, j - sValuePos);

                                    arrValues.Add(sValue);

                                    arrHeader.Add(arrValues);
                                }
                            }
                        }
                    }

                    // Columns 0 and 1 of each row are dropped; a row with fewer than three values
                    // throws, which is caught below and leaves the rows already written in
                    // sbMeatCut.
                    if (arrHeader.Count > 0)
                    {
                        foreach (ArrayList arrRow in arrHeader)
                        {
                            sbMeatCut.Append(arrRow[2].ToString());

                            for (int i = 3; i < arrRow.Count; i++)
                            {
                                sbMeatCut.Append(",");
                                sbMeatCut.Append(arrRow[i].ToString());
                            }
                            sbMeatCut.Append('\r');
                            sbMeatCut.Append('\n');

                            sDesc = arrRow[2].ToString();
                        }
                    }
                }
            }
            catch(Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
				// Unlike the transaction parser, a failure here is reported as InternalSoftError.
				errRet = SlpErrCode.InternalSoftError;
			}

			return errRet;
		}



    }
}
