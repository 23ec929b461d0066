/*
 * Turns one IZ transaction record into a CSV row and writes it to a CSV file. The record arrives
 * as raw bytes split into lines by CR LF pairs. The constructor reads the second line as header
 * cells and the third as data cells, and lists header cells it cannot map. GetValue maps a
 * database field id to a data cell: it matches either the ID after a colon in a header cell or the
 * bare header name, and returns the cell at the same index. GetDbDataString passes each table
 * field through GetValue and RegulationValue, and ExportToCsv picks the file name and open mode
 * from the record's own date and time, the scale id and settings, writing the header line only
 * into new files.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Holds the parsed header and data cells of one record; every lookup reads these two lists,
    /// which are fixed once the constructor returns.
    /// </summary>
    public class IzTranProdImportData
    {
        /// <summary>
        /// Only its field list is used: it fixes the order and names of the CSV columns and the
        /// type RegulationValue applies to each field id.
        /// </summary>
        private IzTableTranProd m_dbTable = null;  // M_DBINTERF.H
        private List<string> m_sIzHeaderLine = null;
        private List<string> m_sIzDataLine = null;

        /// <summary>
        /// Returns the list itself, not a copy, filled only by the constructor.
        /// </summary>
        public List<string> DisableFieldNameList
        {
            get { return m_sDisableFieldNameList; }
        }

        /// <summary>
        /// Maps each database field id (0 to 107) to the bare header name that GetValue matches
        /// case-insensitively. Names repeat (ItemNo at 20 and 92; likewise ItemName, Itemcode,
        /// SubCode1, SubCode2), so on a header without IDs both ids of a pair resolve to the first
        /// such column.
        /// </summary>
        private Dictionary<int, string> m_dictFieldId2IzFieldName = new Dictionary<int, string>()
        {
            {0,"Date"},
            {1,"Time"},
            {2,"IndicatorNo"},
            {3,"Lot"},
            {4,"Lot2"},
            {5,"PrintSerialNumber"},
            {6,"PrintSerial"},
            {7,"ProductionTotalFlag"},
            {8,"Weight"},
            {9,"Unit"},
            {10,"Qty"},
            {11,"NormalSubtotalWeight"},
            {12,"NormalSubtotalWeightSymbol"},
            {13,"NormalSubtotalNumber"},
            {14,"OverSubtotalWeight"},
            {15,"OverSubtotalWeightSymbol" },
            {16,"OverSubtotalNumber"},
            {17,"LightSubtotalWeight"},
            {18,"LightSubtotalWeightSymbol"},
            {19,"LightSubtotalNumber"},
            {20,"ItemNo"},
            {21,"UnitWgt"},
            {22,"UnitWgtSymbol"},
            {23,"SafeFactor"},
            {24,"TargetQty"},
            {25,"Itemcode"},
            {26,"Location"},
            {27,"Tare"},
            {28,"TareSymbol"},
            {29,"StandardValue"},
            {30,"StandardValueSymbol"},
            {31,"WeightUpperLimit" },
            {32,"WeightUpperLimitSymbol"},
            {33,"WeightLowerLimit"},
            {34,"WeightLowerLimitSymbol"},
            {35,"Setting1"},
            {36,"Setting1Symbol"},
            {37,"Setting2"},
            {38,"Setting2Symbol"},
            {39,"Setting3"},
            {40,"Setting3Symbol"},
            {41,"SubtotalTarget"},
            {42,"SubtotalTargetSymbol"},
            {43,"StockWeight/Qty"},
            {44,"StockWeight/QtySymbol"},
            {45,"OrderWeight/Qty"},
            {46,"OrderWeight/QtySymbol"},
            {47,"StockQty"},
            {48,"OrderQty"},
            {49,"SubCode1" },
            {50,"SubCode2"},
            {51,"SubtotalPreset"},
            {52,"ItemName"},
            {53,"ManufacturerNo"},
            {54,"ManufacturerName"},
            {55,"ManufacturerAddress"},
            {56,"NormalSubtotalQty"},
            {57,"OverSubtotalQty"},
            {58,"LightSubtotalQty"},
            {59,"ScaleNo"},
            {60,"GrossWeight"},
            {61,"GrossWeightSymbol"},
            {62,"Tare1"},
            {63,"Tare1Symbol"},
            {64,"Tare2"},
            {65,"Tare2Symbol"},
            {66,"Tare1No"},
            {67,"Tare1Name"},
            {68,"Tare2No"},
            {69,"Tare2Name"},
            {70,"NumberOfTare2"},
            {71,"OperatorNo"},
            {72,"OperatorName"},
            {73,"Free1No"},
            {74,"Free1Desc"},
            {75,"Free2No"},
            {76,"Free2Desc"},
            {77,"Free3No"},
            {78,"Free3Desc"},
            {79,"Free4No"},
            {80,"Free4Desc"},
            {81,"Free5No"},
            {82,"Free5Desc"},
            {83,"ProcessDate"},
            {84,"ProcessTime"},
            {85,"UseByDate"},
            {86,"UseByTime"},
            {87,"BlendNo"},
            {88,"BlendName"},
            {89,"BlendCode"},
            {90,"BlendSubCode1"},
            {91,"BlendSubCode2"},
            {92,"ItemNo"},
            {93,"ItemName"},
            {94,"Itemcode"},
            {95,"SubCode1"},
            {96,"SubCode2"},
            {97,"NumberOfTotalBatch"},
            {98,"NumberOfTotalItem"},
            {99,"NumberOfBatch"},
            {100,"NumberOfItem"},
            {101,"BlendWeight"},
            {102,"BlendWeightSymbol"},
            {103,"InstructionCode"},
            {104,"RecordNo"},
            {105,"MaterialLotNo"},
            {106,"SSCCCodeNo"},
            {107, "Lot3"}
        };

        /// <summary>
        /// Maps the same field ids to the ID carried by a "name:headerId" cell; the key set equals
        /// the name map's, so GetValue throws KeyNotFoundException for any id outside 0 to 107.
        /// </summary>
        private Dictionary<int, string> m_dictFieldId2IzHeaderID = new Dictionary<int, string>()
        {
            {0,"7037"},
            {1,"7038"},
            {2,"7039"},
            {3,"7040"},
            {4,"7041"},
            {5,"7042"},
            {6,"7043"},
            {7,"7044"},
            {8,"7045"},
            {9,"7046"},
            {10,"7047"},
            {11,"7048"},
            {12,"7049"},
            {13,"7050"},
            {14,"7051"},
            {15,"7052"},
            {16,"7053"},
            {17,"7054"},
            {18,"7055"},
            {19,"7056"},
            {20,"7001"},
            {21,"7028"},
            {22,"7029"},
            {23,"7030"},
            {24,"7031"},
            {25,"7002"},
            {26,"7003"},
            {27,"7004"},
            {28,"7005"},
            {29,"7006"},
            {30,"7007"},
            {31,"7008"},
            {32,"7009"},
            {33,"7010"},
            {34,"7011"},
            {35,"7012"},
            {36,"7013"},
            {37,"7014"},
            {38,"7015"},
            {39,"7016"},
            {40,"7017"},
            {41,"7018"},
            {42,"7019"},
            {43,"7020"},
            {44,"7021"},
            {45,"7022"},
            {46,"7023"},
            {47,"7032"},
            {48,"7033"},
            {49,"7024" },
            {50,"7025"},
            {51,"7026"},
            {52,"7027"},
            {53,"7034"},
            {54,"7035"},
            {55,"7036"},
            {56,"7090"},
            {57,"7091"},
            {58,"7092"},
            {59,"7079"},
            {60,"7102"},
            {61,"7103"},
            {62,"7110"},
            {63,"7111"},
            {64,"7112"},
            {65,"7113"},
            {66,"7114"},
            {67,"7115"},
            {68,"7116"},
            {69,"7117"},
            {70,"7137"},
            {71,"7118"},
            {72,"7119"},
            {73,"7120"},
            {74,"7121"},
            {75,"7122"},
            {76,"7123"},
            {77,"7124"},
            {78,"7125"},
            {79,"7126"},
            {80,"7127"},
            {81,"7128"},
            {82,"7129"},
            {83,"7130"},
            {84,"7131"},
            {85,"7132"},
            {86,"7133"},
            {87,"7069"},
            {88,"7070"},
            {89,"7071"},
            {90,"7072"},
            {91,"7073"},
            {92,"7074"},
            {93,"7075"},
            {94,"7076"},
            {95,"7077"},
            {96,"7078"},
            {97,"7081"},
            {98,"7082"},
            {99,"7083"},
            {100,"7084"},
            {101,"7088"},
            {102,"7089"},
            {103,"7144"},
            {104,"7145"},
            {105,"7150"},
            {106,"7151"},
            {107,"7159"}
        };

        /// <summary>
        /// Header cells matching no known header ID or field name; filled only in the constructor.
        /// </summary>
        private List<string> m_sDisableFieldNameList = new List<string>();

        /// <summary>
        /// The same raw bytes are scanned twice, once for each line wanted.
        /// </summary>
        public IzTranProdImportData(List<byte> bytesDataPart)
        {
            // Created first, because the export and value methods all read its field list.
            m_dbTable = new IzTableTranProd();

            // 一行目はヘッダー部分
            m_sIzHeaderLine = GetSpecificLine(bytesDataPart, 2, null);
            // 二行目はデータ部分
            m_sIzDataLine = GetSpecificLine(bytesDataPart, 3, null);

            // DbにはないのでSlpAppがサポートしていないフィールド一覧
            // SlpAppで使用しないフィールドならフィールドID指定でないため問題ない
            // 取り込み側の設定以上のデータが来る可能性がある為、問題点の抽出を行う
            m_sDisableFieldNameList.Clear();

            // Upper-cased copies of all known names, so the bare-name test below is
            // case-insensitive in the same way as GetValue.
            List<string> sDbFileds = new List<string>() { };
            foreach (string sDestFileds in m_dictFieldId2IzFieldName.Values)
            {
                sDbFileds.Add(sDestFileds.ToUpper());
            }

            foreach (string sHeaderLine in m_sIzHeaderLine)
            {
                // A cell such as "Weight:7045" splits into name and ID; only element 1 is checked,
                // so anything after a second colon is ignored.
                string[] sHeaderFileds = sHeaderLine.Split(':');

                // A cell with an ID is judged only by that ID, even when its name is known; a cell
                // without one is judged only by its name.
                if (1 < sHeaderFileds.Length)
                {
                    if (!m_dictFieldId2IzHeaderID.ContainsValue(sHeaderFileds[1]))
                    {
                        // Only the name part is recorded, not the whole cell.
                        m_sDisableFieldNameList.Add(sHeaderFileds[0]);
                    }
                }
                else
                {
                    if (!sDbFileds.Contains(sHeaderFileds[0].ToUpper()))
                    {
                        m_sDisableFieldNameList.Add(sHeaderFileds[0]);
                    }
                }
            }
        }

        // ↓↓2014/10/22 コードの整形(メソッド名変更)

        /// <summary>
        /// 指定行のデータをList<string>に格納
        /// </summary>
        /// <param name="bytesDataPart">取得するデータ</param>
        /// <param name="nSpecificLineNo">指定行数</param>
        private List<string> GetSpecificLine(List<byte> bytesDataPart, int nSpecificLineNo, string sTrimPattern)
        {
            // Receives the bytes of the requested line only, without its CR LF.
            List<byte> bytesOneLine = new List<byte>();

            #region データパースにList<byte>を使用するのはパフォーマンスが悪い為、各行をSourceByte[](byteOneLine)に格納する
            int nLineCnt = 1;
            for (int nPos = 0; bytesDataPart.Count > nPos; nPos++)
            {
                // A lone CR or LF is not a break and stays in the line's bytes, as does a CR that
                // is the last byte.
                if (13 == bytesDataPart[nPos] && bytesDataPart.Count > nPos + 1 && 10 == bytesDataPart[nPos + 1])
                {
                    // Skips both terminator bytes so the first byte of the next line is handled by
                    // the checks below in this same pass.
                    nPos += 2;
                    nLineCnt++;
                }
                // The bounds check covers a CR LF at the very end of the data, where nPos now
                // points past the last byte.
                if (nSpecificLineNo == nLineCnt && bytesDataPart.Count > nPos)
                {
                    bytesOneLine.Add(bytesDataPart[nPos]);
                }
                // Stops once past the wanted line; asking for a line beyond the data collects no
                // bytes and so returns an empty list.
                if (nSpecificLineNo < nLineCnt)
                {
                    break;
                }
            }
            #endregion

            #region ヘッダー部分格納
            List<string> sLineData = new List<string>();
            // Decoding follows the country version setting, so the same bytes can give different
            // text under different settings.
            Encoding enc = Utils.SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

            // TextFieldParser splits on commas but keeps a double-quoted cell whole, so a quoted
            // comma stays inside one cell.
            using (MemoryStream ms = new MemoryStream(bytesOneLine.ToArray()))
            using (Microsoft.VisualBasic.FileIO.TextFieldParser sr = new Microsoft.VisualBasic.FileIO.TextFieldParser(ms, enc))
            {
                // フィールドは行頭から始まる
                sr.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                // フィールド区切り文字はカンマ
                sr.Delimiters = new string[] { "," };
                // フィールドで囲まれた改行を許可
                sr.HasFieldsEnclosedInQuotes = true;
                // 一行目のLineは存在する
                if (!sr.EndOfData)
                {
                    // Only the first record the parser reads is returned; an empty line leaves the
                    // list empty.
                    sLineData = new List<string>(sr.ReadFields());
                }
            }
            #endregion

            return sLineData;
        }

/// <summary>
/// DBと同じ項目順に格納されたStringList返却
/// </summary>
/// <returns></returns>
        #region マージ・メッセージ対応
        public string GetDbHeaderString()
        {
            // Names follow the table's own field order, the same order GetDbDataString walks, so
            // header and data columns line up.
            StringBuilder builder = new StringBuilder();
            bool bFirst = true;
            ArrayList listfield = new ArrayList(m_dbTable.m_aFields);

            foreach (SlpDbField field in listfield)
            {
                if (!bFirst)
                {
                    builder.Append(",");
                }
                builder.Append(field.m_sName);
                bFirst = false;
            }
            return builder.ToString();
        }

        public string GetDbDataString()
        {
            StringBuilder builder = new StringBuilder();
            bool bFirst = true;

            foreach (SlpDbField field in new ArrayList(m_dbTable.m_aFields))
            {
                // A field whose id has no entry in the two maps makes GetValue throw, so every
                // table field needs an id in 0 to 107.
                string sValue = GetValue((int)field.m_nFieldId);

                // 得られた値を編集する(DB用に修正)
                sValue = RegulationValue(field.m_nFieldId, sValue);

                // The separator goes before every value but the first, so n fields give n-1
                // commas.
                if (!bFirst)
                {
                    builder.Append(",");
                }
                builder.Append(sValue);
                bFirst = false;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the cell as written to the CSV: a missing value becomes empty, an empty number
        /// becomes "0", and text is quoted.
        /// </summary>
        private string RegulationValue(Int32 nDbFieldId, string sValue)
        {
            if (sValue == null) sValue = String.Empty;

            SlpDbField field = m_dbTable.GetField(nDbFieldId);

            // 指定したフィールドの値がDbに登録可能のフィールドタイプを判定する(暫定対応の為、修正の可能性あり)
            switch (field.m_nType)
            {
                // Int、Decimalに入りそうにない文字列が格納されていないかを確認する
                case dbType.dbInteger:
                    // A failed conversion is only logged; the original text is still returned and
                    // written, e.g. "12a" stays "12a".
                    if (sValue.Equals(String.Empty)) sValue = "0";
                    try
                    {
                        Convert.ToInt32(sValue);
                    }
                    catch (System.Exception E)
                    {
                        string s = field.m_sName + "(" + field.m_nType.ToString() + "): " + sValue;
                        theApp.m_EventLog.LogException(E, s);
                    }
                    break;

                case dbType.dbDecimal:
                    // Same rule as for integers: empty becomes "0", and unparsable text is logged
                    // but kept.
                    if (sValue.Equals(String.Empty)) sValue = "0";
                    try
                    {
                        Convert.ToDecimal(sValue);
                    }
                    catch (System.Exception E)
                    {
                        string s = field.m_sName + "(" + field.m_nType.ToString() + "): " + sValue;
                        theApp.m_EventLog.LogException(E, s);
                    }
                    break;

                // "が入っていないものもあるためencloseする
                case dbType.dbText:
                    // Wraps the value in quotes and doubles inner quotes, e.g. ab"c becomes
                    // "ab""c"; types other than integer, decimal and text pass through unchanged.
                    sValue = "\"" + sValue.Replace("\"", "\"\"") + "\"";
                    break;
            }

            return sValue;
        }
        #endregion

        public void GetInstructionKey(out int nCode, out int nRecNo)
        {
            // Reads field ids 103 and 104; each is 0 when the column is missing or not an integer.
            nCode = GetIntValue(103, 0);
            nRecNo = GetIntValue(104, 0);
        }

        //=============================================
        // 指示値取得
        //=============================================
        public int GetIntValue(int nDbFieldId, int nDefault)
        {
            // Null means no header cell matched, so the default comes back without logging.
            string value = GetValue(nDbFieldId);
            int nRet = nDefault;

            if (value != null)
            {
                try
                {
                    // On failure nRet still holds nDefault, so a value like "abc" yields nDefault
                    // plus a log entry.
                    nRet = Convert.ToInt32(value);
                }
                catch (System.Exception E)
                {
                    SlpDbField field = m_dbTable.GetField(nDbFieldId);
                    // nRet.GetType() is always System.Int32 here, so the log names the target
                    // type, not the value's.
                    string s = field.m_sName + "(" + nRet.GetType().ToString() + "): " + value;
                    theApp.m_EventLog.LogException(E, s);
                }
            }
            return nRet;
        }

        //=============================================
        // 指定フィールド値取得
        //=============================================
        /// <summary>
        /// 入力された値を出力上でタグ付けされているデータを取得する
        /// </summary>
        /// <param name="nDbFieldId"></param>
        /// <returns></returns>
        public string GetValue(int nDbFieldId)
        {
            // Stays null when no header cell matches; callers treat null as missing.
            string sValue = null;   //戻り値
            // Both lookups run before the scan, so an unknown id throws even when the header is
            // empty.
            string sIzFieldName = m_dictFieldId2IzFieldName[nDbFieldId];
            string sIzHeaderID = m_dictFieldId2IzHeaderID[nDbFieldId];

            #region ヘッダーからIZ7000フィールド名と合致するものを探す
            int nCnt;
            for (nCnt = 0; nCnt < m_sIzHeaderLine.Count; nCnt++)
            {
                // ヘッダーには",:ヘッダーID"の形式で格納されていることがある為、区切り文字":"でheader部分を分ける
                // ":"がなければ最初の[0]がheader、","があればそのまま"～"とつないだものがheader
                string[] sHeaderSplit = m_sIzHeaderLine[nCnt].Split(':');

                // A cell with an ID matches only by exact ID text: for id 8 the ID is "7045", so
                // "Weight:7045" matches, while a bare "weight" cell is matched by name instead.
                if (1 < sHeaderSplit.Length)
                {
                    if (sIzHeaderID == sHeaderSplit[1])
                    {
                        #region 合致したらデータを返す
                        // The first matching cell wins; later cells for the same field are never
                        // read.
                        sValue = m_sIzDataLine[nCnt];
                        break;
                        #endregion
                    }
                }
                else
                {
                    // Bare names compare upper-cased, so "weight" and "WEIGHT" both match id 8.
                    if (sIzFieldName.ToUpper() == sHeaderSplit[0].ToUpper())
                    {
                        #region 合致したらデータを返す
                        sValue = m_sIzDataLine[nCnt];
                        break;
                        #endregion
                    }
                }
            }
            #endregion

            return sValue;
        }
        // ↑↑2014/10/22 コードの整形(メソッド名変更)

        #region マージ・メッセージ対応

        /// <summary>
        /// OutputDirectory以下の日付別ディレクトリにIZDデータ保存
        /// </summary>
        /// <param name="nScaleId"></param>
        /// <param name="sIpAddress"></param>
        /// <param name="sMsg"></param>
        /// <returns></returns>
        public bool ExportToCsv(int nScaleId, string sIpAddress, out string sMsg)
        {
            // sMsg is set on every return path, either to a success message or to the reason for
            // failing.
            sMsg = string.Empty;

            #region ファイル名に使用する値を初期化
            // Replaced below by the record's own date and time; if parsing fails the method
            // returns before using it.
            DateTime dateTime = DateTime.Now;

            // タイムスタンプ
            string sDate = GetValue(0);
            string sTime = GetValue(1);
            // A transaction with no PrintSerial column makes GetValue return null here, and it is
            // treated as an empty serial. The pad is used only in per-transaction file
            // names, e.g. "42" becomes "000042".
            string sCheck = (GetValue(6) ?? string.Empty).PadLeft(6, '0');

            FileMode fileModeCreate = FileMode.Create;
            string sFileName = null;

            #region DateTimeに変換
            try
            {
                // Date is read as year/month/day and time as hour:minute:second; a missing Date or
                // Time column (null) or an out-of-range part throws here and lands in the catch.
                string[] sdArray = sDate.Split('/');
                string[] stArray = sTime.Split(':');

                dateTime = new DateTime(
                    int.Parse(sdArray[0]),
                    int.Parse(sdArray[1]),
                    int.Parse(sdArray[2]),
                    int.Parse(stArray[0]),
                    int.Parse(stArray[1]),
                    int.Parse(stArray[2])
                    );
            }
            catch
            {
                // Nothing is written when date or time cannot be parsed; the caller gets false and
                // this message.
                sMsg = string.Format("Convert error (Date or Time of IZ-7000 transaction data). use system date and time. [Error data: Date={0}, Time={1}]", sDate, sTime);
                return false;
            }
            #endregion

            #endregion

            #region csvファイル名を取得
            // A scale id of 3 gives "Scale3"; a negative id keeps "Undefined".
            string sPostfix = "Undefined";
            if (nScaleId >= 0)
            {
                sPostfix = string.Format("Scale{0}", nScaleId.ToString());
            }
            // Base folder for all exports; both branches below create it when missing.
            string sOutputDirectory = theApp.m_sWorkDirectory + @"\TransactionData";
            #region ファイル作成間隔７日
            // In this mode one file collects up to seven days of records for a scale and address.
            if (Teltavik.Slp.Utils.SlpUtils.IsIndonesiaRaltetro)
            {
                bool isExistsFile = false;
                string sFileShortName = null;
                DateTime targetDateTime = dateTime;

                if (!Directory.Exists(sOutputDirectory))
                {
                    Directory.CreateDirectory(sOutputDirectory);
                }

                // Looks for a file named for the record's day or any of the six days before,
                // nearest first; a record dated the 10th appends to a file named for the 5th if
                // none newer exists, while a file named seven days back is not found, so a new
                // file starts.
                for (int i = 0; i < 7; i++)
                {
                    if (i >= 1) targetDateTime = dateTime.AddDays(-i);
                    sFileShortName = sPostfix + string.Format("({0})IZTran{1}.csv", sIpAddress, targetDateTime.ToString("ddMMyyyy"));
                    sFileName = Path.Combine(sOutputDirectory, sFileShortName);
                    if (File.Exists(sFileName))
                    {
                        isExistsFile = true;
                        fileModeCreate = FileMode.Append;
                        break;
                    }
                }

                // When nothing was found the new file is named for the record's day; otherwise
                // targetDateTime already holds the found file's day.
                if (fileModeCreate == FileMode.Create)
                {
                    targetDateTime = dateTime;
                }
                sFileShortName = sPostfix + string.Format("({0})IZTran{1}.csv", sIpAddress, targetDateTime.ToString("ddMMyyyy"));
                sFileName = Path.Combine(sOutputDirectory, sFileShortName);
                // FileShare.None makes a concurrent open of the same file fail with an exception,
                // which this method does not catch.
                using (FileStream fileStream = new FileStream(sFileName, fileModeCreate, FileAccess.Write, FileShare.None))
                using (StreamWriter sw = new StreamWriter(fileStream))
                {
                    // The header goes only into a file the search did not find, so appended files
                    // keep a single header.
                    if (!isExistsFile)
                    {
                        // ヘッダー行の出力
                        sw.WriteLine(GetDbHeaderString());
                    }

                    // データ行の出力
                    sw.WriteLine(GetDbDataString());
                }
                sMsg = string.Format("Iz transaction data export Success. [{0}]", Path.GetFileName(sFileName));

                return true;
            }
            #endregion

            #region システム設定開始
            // With the option off, each record gets its own file named by date, time to the second
            // and the six-digit serial, opened with FileMode.Create; with it on, one file per day
            // is appended to.
            if (theApp.theSetup.m_GeneralSettings.checkBoxIzCsvCheck == false)
            {
                sPostfix += string.Format("({0})IZTran{1}{2}.csv", sIpAddress, dateTime.ToString("ddMMyyyyHHmmss"), sCheck);
            }
            else
            {
                sPostfix += string.Format("({0})IZTran{1}.csv", sIpAddress, dateTime.ToString("ddMMyyyy"));
                fileModeCreate = FileMode.Append;
            }
            #endregion

            // When the setting is on, the file goes into a yyyyMMdd subfolder named for the
            // record's date.
            if (Teltavik.Slp.Utils.SlpUtils.GetSetting(Teltavik.Slp.Setup.SlpSettingId.ExportTranToSeparatedFolerByDate))
            {
                sOutputDirectory = Path.Combine(sOutputDirectory, dateTime.ToString("yyyyMMdd"));
            }
            if (!Directory.Exists(sOutputDirectory))
            {
                Directory.CreateDirectory(sOutputDirectory);
            }

            sFileName = Path.Combine(sOutputDirectory, sPostfix);

            // Checked before the stream opens, because opening creates the file; a new file gets
            // the header line, an existing one only the data line.
            bool isFileExists = File.Exists(sFileName);

        using (FileStream fileStream = new FileStream(sFileName, fileModeCreate, FileAccess.Write, FileShare.None))
        using (StreamWriter sw = new StreamWriter(fileStream))
        {
            if (!isFileExists)
            {
                // ヘッダー行の出力
                sw.WriteLine(GetDbHeaderString());
            }

            // データ行の出力
            sw.WriteLine(GetDbDataString());
        }
        #endregion

            sMsg = string.Format("Iz transaction data export Success. [{0}]", Path.GetFileName(sFileName));

            return true;
        }
        #endregion
    }
}
