/*
 * Builds per-scale meat cut test text files from production transactions. CreateTWCSTCFile first
 * collects test records from Scale*Mctb*.csv and INMCTBP_*.DAT files in the work TransactionData
 * folder, keeps only those whose scale and test number appear in the transaction table, and
 * deletes the input files. It then formats each transaction row into a fixed-width line for a
 * per-scale INMCTSP buffer, adding a zero-filled test record for any test number not yet
 * collected. Every test record is formatted into a per-scale INMCTBP buffer. Each buffer is
 * written as a .tmp file named after the scale and renamed to .txt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using ICSharpCode.SharpZipLib.Zip;
using Teltavik.Slp.Utils;


namespace Teltavik.Slp.Utils
{
    public class TWCSTC_MeatCutTest
    {
        #region 台対応
        /// <summary>
        /// Returns OK without writing anything when the feature flag is off or there are no
        /// transaction rows. Returns InternalSoftError when any step inside the outer try throws,
        /// apart from the per-file rename. Input files are read only from the work folder;
        /// sOutputDir chooses where output goes and defaults to that folder.
        /// </summary>
        public SlpErrCode CreateTWCSTCFile(SlpDbTable tableTranProd, DataTable dtTranProd, string sOutputDir = "")
        {
            SlpErrCode eError = SlpErrCode.OK;

            // One run date, formatted yyyyMMdd, stamps every output line.
            string sToday = DateTime.Today.ToString("yyyyMMdd");
            string sWorkPath;       // ファイルを読み込むパス
            string sLine = string.Empty;

            SlpScaleDef scaledef = null;

            string sScaleName = string.Empty;
            //ファイル作成用バッファ
            Dictionary<int, string> dicScaleFileBody1 = new Dictionary<int, string>();
            Dictionary<int, string> dicScaleFileBody2 = new Dictionary<int, string>();

            // 台湾でしか処理しない
            if (!SlpUtils.IsTaiwanAlrezaMeatCutTest)
            {
                return SlpErrCode.OK;
            }

            sWorkPath = Path.Combine(SlpApp.theApp.m_sWorkDirectory, "TransactionData");

            if (string.IsNullOrEmpty(sOutputDir))
            {
                sOutputDir = sWorkPath;
            }
            SlpApp.theApp.m_EventLog.LogMessage(string.Format("[CreateTWCSTCFile] function start. (Output folder = {0})", sOutputDir));

            //フォルダがなければ作る
            if (!Directory.Exists(sOutputDir))
            {
                // The output folder is created before the empty-data check, so it exists even when
                // nothing is written. This step is outside the try, so a failure here propagates
                // to the caller instead of returning InternalSoftError.
                Directory.CreateDirectory(sOutputDir);
            }

            // TransactionData がなければ処理不要
            if (dtTranProd == null || dtTranProd.Rows.Count == 0)
            {
                // Missing transaction data is logged as an error but still reported as OK.
                SlpApp.theApp.m_EventLog.LogError("  Production Transaction Data not found.");
                return SlpErrCode.OK;
            }

            try
            {
                int nScaleId;
                List<MeatCutTestEntity> lstMeatCutTest = new List<MeatCutTestEntity>();

                string sFileName = string.Empty;
                // Transactionファイルを読み込む
                string[] fileEntries = Directory.GetFiles(sWorkPath, "Scale*Mctb*.csv");
                foreach (string fname in fileEntries)
                {
                    sFileName = Path.GetFileName(fname);
                    // The scale ID is the text between position 5 and the first '('; for example,
                    // "Scale3(A)Mctb.csv" gives 3. A name without '(' throws and sends the whole
                    // run to the catch below. A name that does not parse is skipped but still
                    // deleted later.
                    if (Int32.TryParse(sFileName.Substring(5, sFileName.IndexOf("(") - 5), out nScaleId))
                    {
                        using (FileStream sr = new FileStream(fname,
                                                            FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (StreamReader st = new StreamReader(sr))
                        {
                            // 1行目読み飛ばす。
                            st.ReadLine();

                            // Each data line needs at least six comma-separated fields; a shorter
                            // line throws.
                            while (st.Peek() >= 0)
                            {
                                string[] strArray = st.ReadLine().Split(',');
                                MeatCutTestEntity mctEntity = new MeatCutTestEntity();
                                mctEntity.ScaleId = nScaleId;
                                mctEntity.Test_No = strArray[0];
                                mctEntity.Operator_No = strArray[1];
                                mctEntity.Vendor_No = strArray[2];
                                mctEntity.Product_No = strArray[3];
                                mctEntity.ProductCost = strArray[4];
                                mctEntity.ProductWeight = strArray[5];

                                // A record is kept only if some transaction row has the same scale
                                // ID in column 2 and the same text in column 25. Column 25 is
                                // treated as the test number throughout.
                                if (dtTranProd.AsEnumerable().Where(x => Convert.ToInt32(x[2]) == mctEntity.ScaleId &&
                                                                         x[25].ToString() == mctEntity.Test_No).Any())
                                {
                                    lstMeatCutTest.Add(mctEntity);
                                }
                            }

                        }
                    }
                }

                //ファイルを一度削除
                foreach (string fname in fileEntries)
                {
                    // Every matched CSV is deleted after reading, including files whose name gave
                    // no scale ID and files whose records were all filtered out.
                    File.Delete(fname);
                }

                // fileEntries now holds only the DAT files, so the next delete loop removes only
                // these.
                fileEntries = Directory.GetFiles(sWorkPath, "INMCTBP_*.DAT");
                foreach (string fname in fileEntries)
                {
                    sFileName = Path.GetFileName(fname);
                    // The scale ID lies between position 8 and the first '.'; for example,
                    // "INMCTBP_7.DAT" gives 7.
                    if (Int32.TryParse(sFileName.Substring(8, sFileName.IndexOf(".") - 8), out nScaleId))
                    {
                        using (FileStream sr = new FileStream(fname,
                                                            FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (StreamReader st = new StreamReader(sr))
                        {
                            while (st.Peek() >= 0)
                            {
                                sLine = st.ReadLine();
                                MeatCutTestEntity mctEntity = new MeatCutTestEntity();
                                mctEntity.ScaleId = nScaleId;
                                // Fixed-width layout: test number at 8–9, product 10–16, vendor
                                // 17–21, operator 22–23, cost 24–31 and weight 32–37. A line
                                // shorter than 38 characters throws.
                                mctEntity.Test_No = sLine.Substring(8, 2);
                                mctEntity.Operator_No = sLine.Substring(22, 2);
                                mctEntity.Vendor_No = sLine.Substring(17, 5);
                                mctEntity.Product_No = sLine.Substring(10, 7);
                                mctEntity.ProductCost = sLine.Substring(24, 8);
                                mctEntity.ProductWeight = sLine.Substring(32, 6);

                                if (dtTranProd.AsEnumerable().Where(x => Convert.ToInt32(x[2]) == mctEntity.ScaleId &&
                                                                        x[25].ToString() == mctEntity.Test_No).Any())
                                {
                                    lstMeatCutTest.Add(mctEntity);
                                }
                            }
                        }
                    }
                }

                //ファイルを一度削除
                foreach (string fname in fileEntries)
                {
                    File.Delete(fname);
                }

                // Transactions are ordered by column 2, then column 0, so the lines in each
                // scale's buffer follow that order.
                EnumerableRowCollection<DataRow> dr =
                    from x in dtTranProd.AsEnumerable()
                    orderby x[2], x[0]
                    select x;

                for (int i = 0; i < dr.Count(); i++)
                {
                    DataRow drTranHist = dr.ToList()[i];

                    // 抽出した秤id
                    nScaleId = Convert.ToInt32(drTranHist[(int)TransactionFieldIndex.m_ScaleId]);

                    // Test_Noがリストになければ追加
                    if (!(lstMeatCutTest.Where(x => x.ScaleId == nScaleId && x.Test_No == drTranHist[25].ToString())).Any())
                    {
                        MeatCutTestEntity mctEntity = new MeatCutTestEntity();
                        mctEntity.ScaleId = nScaleId;
                        mctEntity.Test_No = drTranHist[25].ToString();
                        mctEntity.Operator_No = "0";
                        mctEntity.Vendor_No = "0";
                        mctEntity.Product_No = "0";
                        mctEntity.ProductCost = "0";
                        mctEntity.ProductWeight = "0";
                        lstMeatCutTest.Add(mctEntity);
                    }

                    StringBuilder sbLine = new StringBuilder();
                    // Each field is left-padded with zeros, then cut to its width, keeping the
                    // leftmost characters. Warehouse 12 becomes "00012", while a seven-character
                    // value in a six-wide field keeps its first six. The line is 47 characters
                    // plus LF: 5 + 2 + 8 + 6 + 10 + 6 + 10.
                    sbLine.Append(SlpApp.theApp.theSetup.m_GeneralSettings.m_nWarehouseNo.ToString().PadLeft(5, '0').Substring(0, 5));
                    sbLine.Append(drTranHist[25].ToString().PadLeft(2, '0').Substring(0, 2));
                    sbLine.Append(sToday);
                    sbLine.Append(drTranHist[4].ToString().PadLeft(6, '0').Substring(0, 6));
                    sbLine.Append(drTranHist[15].ToString().PadLeft(10, '0').Substring(0, 10));
                    //価格モードにより、重量又は個数を追加
                    int nPriceMode = Convert.ToInt32(drTranHist[(int)TransactionFieldIndex.m_PriceMode]);
                    // Weight and price modes take column 10, both count modes take column 11, and
                    // any other mode writes six zeros.
                    switch (nPriceMode)
                    {
                        case (int)PriceMode.WEIGHT:         //重量
                        case (int)PriceMode.PRICE:          //金額
                            sbLine.Append(drTranHist[10].ToString().PadLeft(6, '0').Substring(0, 6));
                            break;
                        case (int)PriceMode.COUNT_BY_WGT:   //個数（重量）
                        case (int)PriceMode.COUNT_BY_PRC:   //個数（金額）
                            sbLine.Append(drTranHist[11].ToString().PadLeft(6, '0').Substring(0, 6));
                            break;
                        default:
                            sbLine.Append("000000");
                            break;
                    }
                    sbLine.Append(drTranHist[16].ToString().PadLeft(10, '0').Substring(0, 10));
                    // Lines end with a bare LF, not CR LF.
                    sbLine.Append("\n");

                    // 秤
                    if (dicScaleFileBody1.ContainsKey(nScaleId))
                    {
                        dicScaleFileBody1[nScaleId] = dicScaleFileBody1[nScaleId] + sbLine.ToString();
                    }
                    else
                    {
                        dicScaleFileBody1.Add(nScaleId, sbLine.ToString());
                    }
                }
                // Records are grouped by scale and ordered by test number as text, so an unpadded
                // "10" sorts before "9".
                List<MeatCutTestEntity> l2 = lstMeatCutTest.OrderBy(x => x.ScaleId).ThenBy(x => x.Test_No).ToList();
                for (int i = 0; i < l2.Count; i++)
                {
                    MeatCutTestEntity mctEntity = l2.ToList()[i];
                    StringBuilder sbLine = new StringBuilder();
                    // This line is 48 characters plus LF, ending in a fixed six-zero field: 5 + 2
                    // + 8 + 6 + 5 + 2 + 8 + 6 + 6.
                    sbLine.Append(SlpApp.theApp.theSetup.m_GeneralSettings.m_nWarehouseNo.ToString().PadLeft(5, '0').Substring(0, 5));
                    sbLine.Append(mctEntity.Test_No.PadLeft(2, '0').Substring(0, 2));
                    sbLine.Append(sToday);
                    sbLine.Append(mctEntity.Product_No.PadLeft(6, '0').Substring(0, 6));
                    sbLine.Append(mctEntity.Vendor_No.PadLeft(5, '0').Substring(0, 5));
                    sbLine.Append(mctEntity.Operator_No.PadLeft(2, '0').Substring(0, 2));
                    sbLine.Append(mctEntity.ProductCost.PadLeft(8, '0').Substring(0, 8));
                    sbLine.Append(mctEntity.ProductWeight.PadLeft(6, '0').Substring(0, 6));
                    sbLine.Append("000000");
                    sbLine.Append("\n");

                    if (dicScaleFileBody2.ContainsKey(mctEntity.ScaleId))
                    {
                        dicScaleFileBody2[mctEntity.ScaleId] = dicScaleFileBody2[mctEntity.ScaleId] + sbLine.ToString();
                    }
                    else
                    {
                        dicScaleFileBody2.Add(mctEntity.ScaleId, sbLine.ToString());
                    }
                }

                //　ファイル作成
                foreach (string fname in Directory.GetFiles(sOutputDir, "*INMCTBP.tmp"))
                {
                    File.Delete(fname);
                }

                foreach (string fname in Directory.GetFiles(sOutputDir, "*INMCTSP.tmp"))
                {
                    File.Delete(fname);
                }

                //INMCTBP一時ファイルの作成
                foreach (KeyValuePair<int, string> kvp in dicScaleFileBody2)
                {
                    //秤名称を取得
                    scaledef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef((int)kvp.Key);

                    // A scale ID without a definition is named "Unknown". Two scales sharing a
                    // name, or several unknown scales, write to the same file, so the later buffer
                    // replaces the earlier one.
                    if (scaledef == null)
                    {
                        sScaleName = "Unknown";
                    }
                    else
                    {
                        sScaleName = scaledef.m_sName;
                    }
                    sFileName = string.Format("{0}INMCTBP.tmp", sScaleName);
                    // FileMode.Create truncates any existing .tmp file, and the file is closed
                    // before the rename.
                    using (FileStream fs = new FileStream(Path.Combine(sOutputDir, sFileName),
                                                        FileMode.Create, FileAccess.Write, FileShare.None))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(kvp.Value);
                    }

                    // 一時ファイルをtxtに変更
                    string sTargetFile = Path.Combine(sOutputDir, Path.GetFileNameWithoutExtension(sFileName) + ".txt");
                    // The .txt name appears only after its content is fully written. File.Delete
                    // does not throw when the target is missing. A failed rename is logged, and
                    // the remaining scales are still processed.
                    try
                    {
                        File.Delete(sTargetFile);
                        File.Move(Path.Combine(sOutputDir, sFileName), sTargetFile);
                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("  File creation succeeded. ({0})", sTargetFile));
                    }
                    catch (Exception x)
                    {
                        SlpApp.theApp.m_EventLog.LogException(x, string.Format("  File Creation failed. (path={0})", sTargetFile));
                    }
                }

                //INMCTSP一時ファイルの作成
                foreach (KeyValuePair<int, string> kvp in dicScaleFileBody1)
                {
                    //秤名称を取得
                    scaledef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef((int)kvp.Key);

                    // Same naming and rename rules as the INMCTBP loop; here the transaction lines
                    // from dicScaleFileBody1 go to INMCTSP files.
                    if (scaledef == null)
                    {
                        sScaleName = "Unknown";
                    }
                    else
                    {
                        sScaleName = scaledef.m_sName;
                    }
                    sFileName = string.Format("{0}INMCTSP.tmp", sScaleName);
                    using (FileStream fs = new FileStream(Path.Combine(sOutputDir, sFileName),
                                                        FileMode.Create, FileAccess.Write, FileShare.None))
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(kvp.Value);
                    }

                    // 一時ファイルをtxtに変更
                    string sTargetFile = Path.Combine(sOutputDir, Path.GetFileNameWithoutExtension(sFileName) + ".txt");
                    try
                    {
                        File.Delete(sTargetFile);
                        File.Move(Path.Combine(sOutputDir, sFileName), sTargetFile);
                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("  File creation succeeded. ({0})", sTargetFile));
                    }
                    catch (Exception x)
                    {
                        SlpApp.theApp.m_EventLog.LogException(x, string.Format("  File Creation failed. (path={0})", sTargetFile));
                    }
                }
            }
            catch (Exception x)
            {
                // Any exception outside the per-file rename stops the run here, including a bad
                // file name or a short input line. Input files already deleted are not restored.
                eError = SlpErrCode.InternalSoftError;
                SlpApp.theApp.m_EventLog.LogException(x);
            }

            return eError;
        }
        #endregion
    }
}
