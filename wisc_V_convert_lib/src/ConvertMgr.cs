/*
 * Loads a set of serialized lookup tables from subfolders of one data folder and answers
 * conversion and comparison queries against them. The queries cover raw score to scaled or process
 * score by age, raw score to an approximate age string, critical values for score differences by
 * age and significance level, and how often a given difference occurs. AllDataRead must run before
 * any Get method, because every lookup reads fields it fills and several read single-object tables
 * without a null check. Most lookups walk a list in order, take the first entry whose age, range
 * or key matches, and return 0, 0.0, null or an empty string when nothing matches. The frequency
 * lookups share two matchers: getAppearRate for threshold bands and isAppearRateComp for
 * exact-difference rows headed by an open-ended top row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// Holds every table in a private field that is filled only through AllDataRead. AllDataRead
    /// calls one private loader per subfolder, joining each subfolder name to the given folder with
    /// a backslash. List fields start empty and their loaders append to them, so a second
    /// AllDataRead call adds every table again after the first copies, and first-match lookups keep
    /// returning the first copies. Single-object fields are replaced instead. A missing subfolder
    /// makes Directory.GetFiles throw, which stops AllDataRead partway and leaves the later tables
    /// unloaded.
    /// </summary>
    public class ConvertMgr
    {
        /// <summary>低得点全ての合計点データ</summary>
        private List<ConvertLowTestScore> _oLowTestScoreList = new List<ConvertLowTestScore>();
        /// <summary>合成得点の範囲とパターン毎の出現率</summary>
        private List<ConvertSynth> _oSynthList = new List<ConvertSynth>();
        /// <summary>指標得点ディスクレパンシー判定基準</summary>
        private ConvertIndicatorJudge _oIndicatorJudge = null;
        /// <summary>指標得点の合成得点に基づく，得点差と出現率の相関表</summary>
        private List<ConvertIndicatorAppearRate> _oIndicatorAppearRateList = new List<ConvertIndicatorAppearRate>();
        /// <summary>差が0以外判定基準</summary>
        private ConvertLowTestJudge _oLowTestJudge = null;
        /// <summary>全下位検査の得点間差の出現率</summary>
        private ConvertLowTestAppearRate _oLowTestAppearRate = null;
        /// <summary>指標得点対比較判定基準</summary>
        private ConvertComIndiJudge _oComIndiJudge = null;
        /// <summary>指標得点対比較判定基準を満たした際の出現率</summary>
        private List<ConvertComIndiAppearRate> _oComIndiAppearRateList = new List<ConvertComIndiAppearRate>();
        /// <summary>下位検査点対比較判定基準</summary>
        private ConvertComLowJudge _oComLowJudge = null;
        /// <summary>下位検査点の得点間差の出現率</summary>
        private ConvertComLowAppearRate _oComLowAppearRate = null;
        /// <summary>補助的な指標の対比較判定基準</summary>
        private ConvertSubComIndiJudge _oSubComIndiJudge = null;
        /// <summary>補助的な指標の得点間差の出現率表</summary>
        private List<ConvertSubComIndiAppearRate> _oSubComIndiAppearRateList = new List<ConvertSubComIndiAppearRate>();
        /// <summary>プロセス得点全ての合計点データ</summary>
        private List<ConvertProcScore> _oProcScoreList = new List<ConvertProcScore>();
        /// <summary>プロセス得点の対比較判定基準</summary>
        private ConvertComProcJudge _oComProcJudge = null;
        /// <summary>プロセス得点の対比較判定基準での出現率</summary>
        private ConvertComProcAppearRate _oComProcAppearRate = null;
        /// <summary>PAC基準12</summary>
        private List<AppearRateAgeGroup> _oProcAppearRateListC12List = new List<AppearRateAgeGroup>();
        /// <summary>PAC基準13</summary>
        private List<AppearRateAgeGroupDetailed> _oProcAppearRateListC13List = new List<AppearRateAgeGroupDetailed>();
        /// <summary>FSIQプロポーション</summary>
        private ConvertFSIQProportion _oFSIQProportion = null;
        /// <summary>ディスクレパンシー出現率(規準間の認知)</summary>
        private List<ConvertDiscrepancyAppearRate> _oDiscrepancyAppearRateList = new List<ConvertDiscrepancyAppearRate>();
        /// <summary>粗点表（おおよその年齢）</summary>
        private ConvertRoughAge _oRoughAge = null;

        /// <summary>
        /// Does no work; the object stays empty until AllDataRead is called with the data folder.
        /// </summary>
        public ConvertMgr()
        {
        }

        /// <summary>
        /// 拡張子objのデータを全て読み込む
        /// </summary>
        /// <param name="sFilePath"></param>
        public void AllDataRead(string sFilePath)
        {
            // 低得点群
            lowTestRead(sFilePath + @"\LowTest");
            // 合成得点
            synthRead(sFilePath + @"\Synth");

            // 指標得点判定基準表
            indicatorJudgeRead(sFilePath + @"\IndicatorJudge");

            // 指標得点
            indicatorAppearRateRead(sFilePath + @"\IndicatorAppearRate");

            // 差が0以上判定基準
            lowTestJudgeRead(sFilePath + @"\LowTestJudge");
            // 下位検査の単独差の出現率表
            lowTestAppearRateRead(sFilePath + @"\LowTestAppearRate");

            // 指標得点対比較判定基準
            comIndiJudgeRead(sFilePath + @"\ComIndiJudge");
            // 指標得点対比較判定基準で差が得られた際の出現率表
            comIndiAppearRate(sFilePath + @"\ComIndiAppearRate");

            // 下位検査の対比較判定基準
            comLowJudgeRead(sFilePath + @"\ComLowJudge");
            // 下位検査の得点間差の出現率表
            comLowAppearRateRead(sFilePath + @"\ComLowAppearRate");

            // 補助的な指標の対比較判定基準
            subComIndiJudgeRead(sFilePath + @"\SubComIndiJudge");
            // 補助的な指標の得点間差の出現率表
            subComIndiAppearRateRead(sFilePath + @"\SubComIndiAppearRate");

            // プロセス得点判定基準表
            procScoreRead(sFilePath + @"\ProcScore");

            // プロセス得点対比較判定基準
            comProcJudgeRead(sFilePath + @"\ComProcJudge");
            // プロセス得点対比較判定基準で差が得られた際の出現率
            comProcAppearRateRead(sFilePath + @"\ComProcAppearRate");

            // PAC基準12
            procAppearRateC12Read(sFilePath + @"\ProcAppearRateC12");

            // PAC基準13
            procAppearRateC13Read(sFilePath + @"\ProcAppearRateC13");

            // FSIQプロポーション
            FSIQProportionRead(sFilePath + @"\FSIQProportion");

            // ディスクレパンシー出現率
            discrepancyAppearRateRead(sFilePath + @"\Discrepancy");

            // 粗点表読み込み（おおよその換算）
            roughYearRead(sFilePath + @"\RoughAge");
        }

        /// <summary>
        /// Writes an object graph to sFileName with BinaryFormatter, in the same format objectRead
        /// reads back. The object's type and every type it references must be serializable, or
        /// Serialize throws. The loaders only pick up files matching *.obj, and the name given here
        /// is used exactly as passed, so the caller must include that extension for a written table
        /// to be found by AllDataRead.
        /// </summary>
        public void ObjectWrite(object oData, string sFileName)
        {
            // FileMode.Create replaces the content of an existing file of that name, so an earlier
            // table at the same path is lost as soon as the stream opens, even if serialization
            // then fails.
            FileStream oFileStream = new FileStream(sFileName, FileMode.Create, FileAccess.Write);

            // BinaryFormatterを作成する
            BinaryFormatter oBinaryFormatter = new BinaryFormatter();

            // バイナリ形式でシリアル化
            oBinaryFormatter.Serialize(oFileStream, oData);

            // Close flushes the buffered bytes; the file holds the complete table only after this
            // call returns.
            oFileStream.Close();
        }

        /// <summary>
        /// オブジェクトの読み込み
        /// </summary>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        private object objectRead(string sFileName)
        {
            // FileMode.Open never creates a file, so a path that does not exist throws
            // FileNotFoundException instead of producing an empty table.
            FileStream oFileStream = new FileStream(sFileName, FileMode.Open, FileAccess.Read);

            // A new formatter is made for each call; nothing is kept between reads.
            BinaryFormatter binFormatter = new BinaryFormatter();

            // Deserialize rebuilds the object graph stored by Serialize and returns it typed as
            // object. Each loader casts the result to the table type it expects, so a file holding
            // a different type fails at that cast with InvalidCastException and stops AllDataRead.
            object oRet = binFormatter.Deserialize(oFileStream);

            // Closing here releases the handle before the loader's loop opens the next file in the
            // same folder.
            oFileStream.Close();

            return oRet;
        }

        /// <summary>
        /// 低得点
        /// </summary>
        /// <param name="sFilePath"></param>
        private void lowTestRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Every .obj file in the folder becomes one entry, in the order GetFiles returns
                // them. GetLowTestScore later uses the first entry whose age band holds the given
                // age, so if two files had overlapping bands the one listed earlier would win. An
                // empty folder leaves the list empty, and every later scaled-score lookup returns
                // 0.
                _oLowTestScoreList.Add((ConvertLowTestScore)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// 合成得点
        /// </summary>
        /// <param name="sFilePath"></param>
        private void synthRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // One ConvertSynth per file. GetSynth stops at the first entry of a given
                // indicator type, so at most one file per indicator type is ever consulted.
                _oSynthList.Add((ConvertSynth)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// 指標得点の判定基準
        /// </summary>
        /// <param name="sFilePath"></param>
        private void indicatorJudgeRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Only one criteria table is kept: the loop exits after the first file GetFiles
                // returns, so any other .obj files in the folder are ignored. With no file the
                // field stays null, and GetIndicatorJudge throws NullReferenceException when it
                // reads oListData.
                _oIndicatorJudge = (ConvertIndicatorJudge)objectRead(iFilePath);
                // Leaving after one pass is what limits the load to a single file. Without it,
                // each file would overwrite the field and the last listed file would win, as in
                // the frequency-table loaders below.
                break;
            }
        }

        /// <summary>
        /// 指標得点対比較判定基準
        /// </summary>
        /// <param name="sFilePath"></param>
        private void comIndiJudgeRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Uses the same single-file pattern: only the first listed file is read. An empty
                // ComIndiJudge folder leaves _oComIndiJudge null, and GetComIndiJudge then
                // dereferences it.
                _oComIndiJudge = (ConvertComIndiJudge)objectRead(iFilePath);
                break;
            }
        }

        /// <summary>
        /// 補助的な指標の対比較判定基準
        /// </summary>
        /// <param name="sFilePath"></param>
        private void subComIndiJudgeRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Takes the first listed file only. GetSubComIndiJudge reads oListData on this
                // field without a null check, so the SubComIndiJudge folder must contain at least
                // one .obj file.
                _oSubComIndiJudge = (ConvertSubComIndiJudge)objectRead(iFilePath);
                break;
            }
        }

        /// <summary>
        /// Loads the subtest pair criteria from the first .obj file in the folder. The resulting
        /// object carries two lists: one shared by SigLevel_01 and SigLevel_05, and one shared by
        /// SigLevel_10 and SigLevel_15. GetComLowJudge tells the two levels in each list apart by
        /// the order of the pair key.
        /// </summary>
        private void comLowJudgeRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Only this first object is used. GetComLowJudge dereferences it directly, so the
                // folder must not be empty.
                _oComLowJudge = (ConvertComLowJudge)objectRead(iFilePath);
                break;
            }
        }

        /// <summary>
        /// プロセス得点の対比較判定基準
        /// </summary>
        /// <param name="sFilePath"></param>
        private void comProcJudgeRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Reads the first listed file only. The object supplies four separate per-level
                // pair lists to GetComProcJudge. An empty folder leaves the field null.
                _oComProcJudge = (ConvertComProcJudge)objectRead(iFilePath);
                break;
            }
        }

        /// <summary>
        /// 差の判定基準の読み込み
        /// </summary>
        /// <param name="sFilePath"></param>
        private void lowTestJudgeRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Keeps the first file, as the other judge loaders do. By contrast,
                // lowTestAppearRateRead and the other single-table frequency loaders keep the last
                // file, so a folder holding several files is resolved differently depending on
                // which loader reads it.
                _oLowTestJudge = (ConvertLowTestJudge)objectRead(iFilePath);
                break;
            }
        }

        /// <summary>
        /// Loads every indicator frequency table into one list for GetIndicatorAppearRate. For the
        /// All case that method reads index 0 directly; otherwise it scans all entries, index 0
        /// included, for an FSIQ composite range.
        /// </summary>
        private void indicatorAppearRateRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");
            // in name order, as Windows lists them: the first table is the whole-sample one
            Array.Sort(aryFilePath, StringComparer.OrdinalIgnoreCase);

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Files are added in the sorted order, so renaming a file can move it to index 0.
                // OrdinalIgnoreCase compares character codes without regard to case, so digits
                // sort before letters, and two names that differ only in case tie.
                _oIndicatorAppearRateList.Add((ConvertIndicatorAppearRate)objectRead(iFilePath));
            }
        }
        /// <summary>
        /// Loads the indicator pair frequency tables in the same sorted way. GetComIndiAppearRate
        /// also reads index 0 directly for the whole-sample case and scans the list by FSIQ range
        /// otherwise.
        /// </summary>
        private void comIndiAppearRate(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");
            // in name order, as Windows lists them: the first table is the whole-sample one
            Array.Sort(aryFilePath, StringComparer.OrdinalIgnoreCase);

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Tables land in sorted-name order. The FSIQ range scan in GetComIndiAppearRate
                // returns the first table whose range holds the score, so earlier names take
                // priority when ranges overlap.
                _oComIndiAppearRateList.Add((ConvertComIndiAppearRate)objectRead(iFilePath));
            }
        }
        /// <summary>
        /// 補助的な指標の得点間差の出現率
        /// </summary>
        /// <param name="sFilePath"></param>
        private void subComIndiAppearRateRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Unlike the two loaders above, this list is not sorted. GetSubComIndiAppearRate
                // chooses tables by their isAll and IsGeneralAbilityIndex flags and by synth score
                // range, not by position. File order therefore matters only if two tables carry
                // the same flags and overlapping ranges.
                _oSubComIndiAppearRateList.Add((ConvertSubComIndiAppearRate)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// 低得点の単独差の出現率
        /// </summary>
        /// <param name="sFilePath"></param>
        private void lowTestAppearRateRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // There is no break, so each file overwrites the field and the table from the last
                // file GetFiles returns is the one kept. An empty folder leaves the field null,
                // and GetLowTestAppearRate dereferences it directly.
                _oLowTestAppearRate = (ConvertLowTestAppearRate)objectRead(iFilePath);
            }
        }

        /// <summary>
        /// 下位検査対比較を満たした際の出現率
        /// </summary>
        /// <param name="sFilePath"></param>
        private void comLowAppearRateRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Uses the same last-file-wins assignment. GetComLowAppearRate reads oListData
                // from this field without a null check.
                _oComLowAppearRate = (ConvertComLowAppearRate)objectRead(iFilePath);
            }
        }

        /// <summary>
        /// プロセス得点対比較判定基準で差が得られた際の出現率
        /// </summary>
        /// <param name="sFilePath"></param>
        private void comProcAppearRateRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // The last listed file wins. GetComProcAppearRate reads this field's oListData
                // directly, so the folder needs at least one file.
                _oComProcAppearRate = (ConvertComProcAppearRate)objectRead(iFilePath);
            }
        }

        /// <summary>
        /// プロセス得点全て
        /// </summary>
        /// <param name="sFilePath"></param>
        private void procScoreRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Adds process score tables by age band, one per file, in GetFiles order.
                // GetProcScore uses the first table whose band holds the age.
                _oProcScoreList.Add((ConvertProcScore)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// PAC基準12
        /// </summary>
        /// <param name="sFilePath"></param>
        private void procAppearRateC12Read(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Each file adds one age group. GetProcAppearRateC12 matches groups by iAge and
                // uses the group with iAge 0 for the All case. If two files share an iAge, the one
                // listed first is used.
                _oProcAppearRateListC12List.Add((AppearRateAgeGroup)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// PAC基準13
        /// </summary>
        /// <param name="sFilePath"></param>
        private void procAppearRateC13Read(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Adds detailed groups, one per file. GetProcAppearRateC13 picks the first group
                // whose iAge equals the requested age exactly.
                _oProcAppearRateListC13List.Add((AppearRateAgeGroupDetailed)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// FSIQプロポーション
        /// </summary>
        /// <param name="sFilePath"></param>
        private void FSIQProportionRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // The last listed file wins. GetFSIQProportion indexes oMap on this field
                // directly, so the folder must not be empty.
                _oFSIQProportion = (ConvertFSIQProportion)objectRead(iFilePath);
            }
        }

        /// <summary>
        /// ディスクレパンシー出現率
        /// </summary>
        /// <param name="sFilePath"></param>
        private void discrepancyAppearRateRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // Each file contributes one table tagged with a sheet name, an isAll flag and an
                // age. GetDiscrepancyAppearRate filters on those tags, so file order matters only
                // when two files carry the same tags.
                _oDiscrepancyAppearRateList.Add((ConvertDiscrepancyAppearRate)objectRead(iFilePath));
            }
        }

        /// <summary>
        /// 粗点表からおおよその年齢を算出
        /// </summary>
        /// <param name="sFilePath"></param>
        private void roughYearRead(string sFilePath)
        {
            // フォルダから.objを取り出す
            string[] aryFilePath = System.IO.Directory.GetFiles(sFilePath, "*.obj");

            // ファイルごとにオブジェクトの生成を行う
            foreach (string iFilePath in aryFilePath)
            {
                // The last listed file wins. GetAgeFromRoughScore reads the list fields of this
                // object directly, so without a file every call throws NullReferenceException.
                _oRoughAge = (ConvertRoughAge)objectRead(iFilePath);
            }
        }

        #region 粗点から評価点
        /// <summary>
        /// 粗点から評価点
        /// </summary>
        /// <param name="enRoughDataType"></param>
        /// <param name="iAgeYear"></param>
        /// <param name="iAgeMonth"></param>
        /// <param name="iRoughScore"></param>
        /// <returns></returns>
        public int GetLowTestScore(ConvertDefine.EN_RoughDataType enRoughDataType, int iAgeYear, int iAgeMonth, int iRoughScore)
        {
            // 0 doubles as the not-found result. It is returned when no age band holds the age,
            // when the subtest type has no case below, or when the raw score falls outside every
            // range, so callers cannot tell these cases apart from a real result of 0.
            int iRet = 0;
            foreach (ConvertLowTestScore oTestScore in _oLowTestScoreList)
            {
                // Age is flattened to total months so that bands starting or ending partway
                // through a year compare correctly. For example, 6 years 3 months gives 6*12+3 =
                // 75, which lies inside a band from 6:0 (72) to 6:3 (75) because both ends are
                // inclusive. The value is the same on every pass of the loop.
                int iAzumAge = (iAgeYear * 12) + iAgeMonth;

                // Both band ends are inclusive. If bands overlapped, the first one in list order
                // would be used, because the break after the switch ends the search.
                if (oTestScore.iLowAgeYear * 12 + oTestScore.iLowAgeMonth <= iAzumAge
                    && oTestScore.iHighAgeYear * 12 + oTestScore.iHighAgeMonth >= iAzumAge)
                {
                    // Each handled subtest type maps to its own raw-to-scaled list in the band.
                    // Process types such as BDn have no case here and leave 0; GetProcScore
                    // handles them.
                    switch (enRoughDataType)
                    {
                        case ConvertDefine.EN_RoughDataType.BD:
                            iRet = getScoreFromRough(oTestScore.oListBD, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.SI:
                            iRet = getScoreFromRough(oTestScore.oListSI, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.MR:
                            iRet = getScoreFromRough(oTestScore.oListMR, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.DS:
                            iRet = getScoreFromRough(oTestScore.oListDS, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.CD:
                            iRet = getScoreFromRough(oTestScore.oListCD, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.VC:
                            iRet = getScoreFromRough(oTestScore.oListVC, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.FW:
                            iRet = getScoreFromRough(oTestScore.oListFW, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.VP:
                            iRet = getScoreFromRough(oTestScore.oListVP, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.PS:
                            iRet = getScoreFromRough(oTestScore.oListPS, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.SS:
                            iRet = getScoreFromRough(oTestScore.oListSS, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.IN:
                            iRet = getScoreFromRough(oTestScore.oListIN, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.PC:
                            iRet = getScoreFromRough(oTestScore.oListPC, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.LN:
                            iRet = getScoreFromRough(oTestScore.oListLN, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.CA:
                            iRet = getScoreFromRough(oTestScore.oListCA, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.CO:
                            iRet = getScoreFromRough(oTestScore.oListCO, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.AR:
                            iRet = getScoreFromRough(oTestScore.oListAR, iRoughScore);
                            break;
                    }
                    // Leaves the band loop after the first age match, whether or not the raw score
                    // was found in it, so a later band is never tried.
                    break;
                }
            }

            // The scaled score from the first matching age band, or 0.
            return iRet;
        }

        /// <summary>
        /// 粗点から評価点
        /// </summary>
        /// <param name="enRoughType"></param>
        /// <param name="iAgeYear"></param>
        /// <param name="iAgeMonth"></param>
        /// <param name="iRoughScore"></param>
        /// <returns></returns>
        public int GetProcScore(ConvertDefine.EN_RoughDataType enRoughType, int iAgeYear, int iAgeMonth, int iRoughScore)
        {
            // Mirrors GetLowTestScore but reads the process score tables. 0 again means no band,
            // an unhandled type, or a raw score out of range.
            int iRet = 0;
            foreach (ConvertProcScore oProcScore in _oProcScoreList)
            {
                // Uses the same month arithmetic as GetLowTestScore: 10 years 11 months becomes
                // 131.
                int iAzumAge = (iAgeYear * 12) + iAgeMonth;

                if (oProcScore.iLowAgeYear * 12 + oProcScore.iLowAgeMonth <= iAzumAge
                    && oProcScore.iHighAgeYear * 12 + oProcScore.iHighAgeMonth >= iAzumAge)
                {
                    // Only the seven process types are handled here. Passing a main subtest type
                    // such as BD returns 0 even when the age band is found.
                    switch (enRoughType)
                    {
                        case ConvertDefine.EN_RoughDataType.BDn:
                            iRet = getScoreFromRough(oProcScore.oListBDn, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.BDp:
                            iRet = getScoreFromRough(oProcScore.oListBDp, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.DSf:
                            iRet = getScoreFromRough(oProcScore.oListDSf, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.DSb:
                            iRet = getScoreFromRough(oProcScore.oListDSb, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.DSs:
                            iRet = getScoreFromRough(oProcScore.oListDSs, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.CAr:
                            iRet = getScoreFromRough(oProcScore.oListCAr, iRoughScore);
                            break;
                        case ConvertDefine.EN_RoughDataType.CAs:
                            iRet = getScoreFromRough(oProcScore.oListCAs, iRoughScore);
                            break;
                    }
                    // The first matching age band ends the search, as in GetLowTestScore.
                    break;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Scans a raw-to-scaled list for the first part whose inclusive range from iRowRoughScore
        /// to iHighRoughScore holds the raw score, and returns that part's iScore. For example,
        /// with parts 0–2→1, 3–4→2 and 5–7→3, a raw score of 4 returns 2. A score outside every
        /// range returns 0. If two ranges overlapped, the earlier part would win.
        /// </summary>
        private int getScoreFromRough(List<ConvertRoughScorePart> oList, int iRoughScore)
        {
            int iRet = 0;
            foreach (ConvertRoughScorePart oRoughScore in oList)
            {
                if (oRoughScore.iRowRoughScore <= iRoughScore && oRoughScore.iHighRoughScore >= iRoughScore)
                {
                    iRet = oRoughScore.iScore;
                    break;
                }
            }
            return iRet;
        }
        #endregion

        #region 粗点表から実年齢に変換
        /// <summary>
        /// Returns the age string stored with the first range that holds the raw score, for the
        /// subtest chosen by enRoughDataType. The CD and SS tables hold two blocks back to back,
        /// each starting with a row whose low raw score is 0, and iAge decides which block is
        /// searched. Every other type searches its whole list. An unhandled type or an out-of-range
        /// score gives an empty string.
        /// </summary>
        public string GetAgeFromRoughScore(ConvertDefine.EN_RoughDataType enRoughDataType, int iRoughScore, int iAge)
        {
            string sRet = string.Empty;
            // These filtered copies are built only for CD and SS. For other types they stay empty
            // and are not passed on.
            List<ConvertRoughAgePart> oCDlist = new List<ConvertRoughAgePart>();
            List<ConvertRoughAgePart> oSSlist = new List<ConvertRoughAgePart>();
            if (enRoughDataType == ConvertDefine.EN_RoughDataType.CD)
            {
                // Ages below 8 use the first block: rows are copied until a second zero-start row
                // appears. For example, with low scores 0, 5, 10, 0, 4, 8 the copy is 0, 5, 10.
                if (iAge < 8)
                {
                    int iInCount = 0;
                    foreach (ConvertRoughAgePart oRough in _oRoughAge.oListCD)
                    {
                        // iInCount counts the zero-start rows seen so far, including the current
                        // one. It is 1 throughout the first block and 2 once the second block
                        // begins.
                        if (oRough.iRowRoughScore == 0)
                        {
                            iInCount++;
                        }
                        // The check comes after counting, so the row that opens the second block
                        // is not copied.
                        if (iInCount > 1)
                        {
                            break;
                        }
                        oCDlist.Add(oRough);
                    }
                }
                else
                {
                    // Ages 8 and up skip the first block: rows are copied only while the counter
                    // is not 1. With low scores 0, 5, 10, 0, 4, 8 the copy is 0, 4, 8. Any rows
                    // before the first zero-start row (counter 0) and any rows of a third block
                    // (counter 3) would also be copied.
                    int iInCount = 0;
                    foreach (ConvertRoughAgePart oRough in _oRoughAge.oListCD)
                    {
                        if (oRough.iRowRoughScore == 0)
                        {
                            iInCount++;
                        }
                        // This branch is empty, which drops the rows of the first block.
                        if (iInCount == 1)
                        {
                        }
                        else
                        {
                            oCDlist.Add(oRough);
                        }
                    }
                }
            }
            else if (enRoughDataType == ConvertDefine.EN_RoughDataType.SS)
            {
                // Applies the same two-block split to the SS table, with the same age threshold as
                // for CD.
                if (iAge < 8)
                {
                    int iInCount = 0;
                    foreach (ConvertRoughAgePart oRough in _oRoughAge.oListSS)
                    {
                        if (oRough.iRowRoughScore == 0)
                        {
                            iInCount++;
                        }
                        if (iInCount > 1)
                        {
                            break;
                        }
                        oSSlist.Add(oRough);
                    }
                }
                else
                {
                    int iInCount = 0;
                    foreach (ConvertRoughAgePart oRough in _oRoughAge.oListSS)
                    {
                        if (oRough.iRowRoughScore == 0)
                        {
                            iInCount++;
                        }
                        if (iInCount == 1)
                        {
                        }
                        else
                        {
                            oSSlist.Add(oRough);
                        }
                    }
                }
            }
            // CD and SS pass their filtered copies. Every other handled type passes its full
            // table, including the process types that GetLowTestScore does not handle.
            switch (enRoughDataType)
            {
                case ConvertDefine.EN_RoughDataType.BD:
                    sRet = getAgeFromRough(_oRoughAge.oListBD, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.SI:
                    sRet = getAgeFromRough(_oRoughAge.oListSI, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.MR:
                    sRet = getAgeFromRough(_oRoughAge.oListMR, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.DS:
                    sRet = getAgeFromRough(_oRoughAge.oListDS, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.CD:
                    sRet = getAgeFromRough(oCDlist, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.VC:
                    sRet = getAgeFromRough(_oRoughAge.oListVC, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.FW:
                    sRet = getAgeFromRough(_oRoughAge.oListFW, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.VP:
                    sRet = getAgeFromRough(_oRoughAge.oListVP, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.PS:
                    sRet = getAgeFromRough(_oRoughAge.oListPS, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.SS:
                    sRet = getAgeFromRough(oSSlist, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.IN:
                    sRet = getAgeFromRough(_oRoughAge.oListIN, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.PC:
                    sRet = getAgeFromRough(_oRoughAge.oListPC, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.LN:
                    sRet = getAgeFromRough(_oRoughAge.oListLN, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.CA:
                    sRet = getAgeFromRough(_oRoughAge.oListCA, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.CO:
                    sRet = getAgeFromRough(_oRoughAge.oListCO, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.AR:
                    sRet = getAgeFromRough(_oRoughAge.oListAR, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.BDn:
                    sRet = getAgeFromRough(_oRoughAge.oListBDn, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.BDp:
                    sRet = getAgeFromRough(_oRoughAge.oListBDp, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.DSf:
                    sRet = getAgeFromRough(_oRoughAge.oListDSf, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.DSb:
                    sRet = getAgeFromRough(_oRoughAge.oListDSb, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.DSs:
                    sRet = getAgeFromRough(_oRoughAge.oListDSs, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.CAr:
                    sRet = getAgeFromRough(_oRoughAge.oListCAr, iRoughScore);
                    break;
                case ConvertDefine.EN_RoughDataType.CAs:
                    sRet = getAgeFromRough(_oRoughAge.oListCAs, iRoughScore);
                    break;
            }

            // Empty when the type has no case above or when no range holds the score.
            return sRet;
        }
        /// <summary>
        /// Uses the same first-inclusive-range search as getScoreFromRough but returns the part's
        /// sAge text. For example, with parts 0–3 and 4–6, a raw score of 5 returns the second
        /// part's text. An empty list or an unmatched score returns an empty string.
        /// </summary>
        private string getAgeFromRough(List<ConvertRoughAgePart> oList, int iRoughScore)
        {
            string sRet = string.Empty;
            foreach (ConvertRoughAgePart oRoughScore in oList)
            {
                if (oRoughScore.iRowRoughScore <= iRoughScore && oRoughScore.iHighRoughScore >= iRoughScore)
                {
                    sRet = oRoughScore.sAge;
                    break;
                }
            }
            return sRet;
        }
        #endregion
        #region FSIQプロポーション
        /// <summary>
        /// FSIQプロポーション
        /// </summary>
        /// <param name="iFSIQScore"></param>
        /// <returns></returns>
        public int GetFSIQProportion(int iFSIQScore)
        {
            // Looks up the proportion directly by FSIQ score through oMap's indexer. Nothing here
            // checks that the table was loaded or that the score is present, so both cases are
            // left to the null field and to the indexer.
            return _oFSIQProportion.oMap[iFSIQScore];
        }
        #endregion
        #region 合成得点と出現率
        /// <summary>
        /// Finds the first ConvertSynth for the indicator type and, inside it, the part whose
        /// iScore equals the given score exactly. Returns null when the type has no table or the
        /// score is not listed, so callers must null-check before reading the part.
        /// </summary>
        public ConvertSynthPart GetSynth(ConvertDefine.EN_IndicatorType enIndicatorType, int iScore)
        {
            ConvertSynthPart oSynthPart = null;

            foreach (ConvertSynth oSynth in _oSynthList)
            {
                if (oSynth.enIndicatorType == enIndicatorType)
                {
                    foreach (ConvertSynthPart oPart in oSynth.oListData)
                    {
                        // Matches exactly: composite tables are keyed here by single scores, not
                        // by ranges.
                        if (oPart.iScore == iScore)
                        {
                            oSynthPart = oPart;
                            break;
                        }
                    }
                    // Stops after the first table of the matching type even when the score was not
                    // in it, so a second table for the same type is never searched.
                    break;
                }
            }
            // Null when no table or no score matched.
            return oSynthPart;
        }
        #endregion
        #region 指標得点
        /// <summary>
        /// Returns the critical difference for one indicator against MIS or FSIQ, for an age and a
        /// significance level. Ages match iAge exactly with no range, so an age without its own
        /// entry yields 0.0. An unhandled level, an indicator outside VCI, VSI, FRI, WMI and PSI,
        /// or a comparison other than MIS and FSIQ also yields 0.0.
        /// </summary>
        public double GetIndicatorJudge(int iAge, ConvertDefine.EN_IndicatorType enIndicatorType,
            ConvertDefine.EN_ComparisonScore enComparisonScore, ConvertDefine.EN_SignificanceLevel enSignificanceLevel)
        {
            double dRet = 0.0;

            ConvertIndicatorJudgeAge oIndicatorJudgeAge = null;
            ConvertIndicatorJudgePart oIndicatorJudgePart = null;
            // Throws NullReferenceException if the IndicatorJudge folder had no file, because
            // _oIndicatorJudge is read without a check.
            foreach (ConvertIndicatorJudgeAge oJudgeAge in _oIndicatorJudge.oListData)
            {
                if (oJudgeAge.iAge == iAge)
                {
                    oIndicatorJudgeAge = oJudgeAge;
                    break;
                }
            }
            // Each age entry carries one part per significance level. The part holds a column for
            // every indicator-versus-MIS and indicator-versus-FSIQ pair.
            if (oIndicatorJudgeAge != null)
            {
                switch (enSignificanceLevel)
                {
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_01:
                        oIndicatorJudgePart = oIndicatorJudgeAge.oSigLevel01Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_05:
                        oIndicatorJudgePart = oIndicatorJudgeAge.oSigLevel05Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_10:
                        oIndicatorJudgePart = oIndicatorJudgeAge.oSigLevel10Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_15:
                        oIndicatorJudgePart = oIndicatorJudgeAge.oSigLevel15Data;
                        break;
                }
            }

            if (oIndicatorJudgePart != null)
            {
                switch (enIndicatorType)
                {
                    case ConvertDefine.EN_IndicatorType.VCI:
                        // MIS and FSIQ select different columns of the same part; any other
                        // comparison value leaves 0.0.
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oIndicatorJudgePart.dMIS_VCI;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oIndicatorJudgePart.dFSIQ_VCI;
                        break;
                    case ConvertDefine.EN_IndicatorType.VSI:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oIndicatorJudgePart.dMIS_VSI;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oIndicatorJudgePart.dFSIQ_VSI;
                        break;
                    case ConvertDefine.EN_IndicatorType.FRI:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oIndicatorJudgePart.dMIS_FRI;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oIndicatorJudgePart.dFSIQ_FRI;
                        break;
                    case ConvertDefine.EN_IndicatorType.WMI:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oIndicatorJudgePart.dMIS_WMI;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oIndicatorJudgePart.dFSIQ_WMI;
                        break;
                    case ConvertDefine.EN_IndicatorType.PSI:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oIndicatorJudgePart.dMIS_PSI;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oIndicatorJudgePart.dFSIQ_PSI;
                        break;
                }
            }
            // The selected column value, or 0.0 when any step above found nothing.
            return dRet;
        }

        /// <summary>
        /// Returns the critical difference for a pair of main indicators at an exact age and
        /// significance level. Pairs are matched in one fixed order only, VCI before VSI before FRI
        /// before WMI before PSI, which gives ten pairs. Asking for (VSI, VCI) instead of (VCI,
        /// VSI) matches nothing and returns 0.0, so callers must pass each pair in that order.
        /// </summary>
        public double GetComIndiJudge(int iAge, ConvertDefine.EN_IndicatorType enIndicatorType1,
    ConvertDefine.EN_IndicatorType enIndicatorType2, ConvertDefine.EN_SignificanceLevel enSignificanceLevel)
        {
            double dRet = 0.0;

            ConvertComIndiJudgeAge oComIndiJudgeAge = null;
            ConvertComIndiJudgePart oComIndiJudgePart = null;
            // Uses the same exact-age scan as GetIndicatorJudge; _oComIndiJudge must have been
            // loaded.
            foreach (ConvertComIndiJudgeAge oJudgeAge in _oComIndiJudge.oListData)
            {
                if (oJudgeAge.iAge == iAge)
                {
                    oComIndiJudgeAge = oJudgeAge;
                    break;
                }
            }
            if (oComIndiJudgeAge != null)
            {
                switch (enSignificanceLevel)
                {
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_01:
                        oComIndiJudgePart = oComIndiJudgeAge.oSigLevel01Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_05:
                        oComIndiJudgePart = oComIndiJudgeAge.oSigLevel05Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_10:
                        oComIndiJudgePart = oComIndiJudgeAge.oSigLevel10Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_15:
                        oComIndiJudgePart = oComIndiJudgeAge.oSigLevel15Data;
                        break;
                }
            }
            if (oComIndiJudgePart != null)
            {
                // Each branch maps one ordered pair to its column. A pair of an indicator with
                // itself falls through every branch and leaves 0.0.
                if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VCI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.VSI)
                {
                    dRet = oComIndiJudgePart.dVCI_VSI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VCI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.FRI)
                {
                    dRet = oComIndiJudgePart.dVCI_FRI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VCI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.WMI)
                {
                    dRet = oComIndiJudgePart.dVCI_WMI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VCI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                {
                    dRet = oComIndiJudgePart.dVCI_PSI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VSI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.FRI)
                {
                    dRet = oComIndiJudgePart.dVSI_FRI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VSI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.WMI)
                {
                    dRet = oComIndiJudgePart.dVSI_WMI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.VSI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                {
                    dRet = oComIndiJudgePart.dVSI_PSI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.FRI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.WMI)
                {
                    dRet = oComIndiJudgePart.dFRI_WMI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.FRI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                {
                    dRet = oComIndiJudgePart.dFRI_PSI;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.WMI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                {
                    dRet = oComIndiJudgePart.dWMI_PSI;
                }
            }
            // 0.0 for reversed, identical or unlisted pairs, as well as for a missing age or
            // level.
            return dRet;
        }
        #endregion
        #region 補助的な指標
        /// <summary>
        /// 補助的な指標対比較での判定基準
        /// </summary>
        /// <param name="iAge"></param>
        /// <param name="enIndicatorType1"></param>
        /// <param name="enIndicatorType2"></param>
        /// <param name="enSignificanceLevel"></param>
        /// <returns></returns>
        public double GetSubComIndiJudge(int iAge, ConvertDefine.EN_IndicatorType enIndicatorType1,
    ConvertDefine.EN_IndicatorType enIndicatorType2, ConvertDefine.EN_SignificanceLevel enSignificanceLevel)
        {
            // Critical difference for the three supplementary pairs GAI–FSIQ, GAI–CPI and WMI–AWMI
            // at an exact age and level. Any other pair, including these three in reverse order,
            // returns 0.0.
            double dRet = 0.0;

            ConvertSubComIndiJudgeAge oSubComIndiJudgeAge = null;
            ConvertSubComIndiJudgePart oSubComIndiJudgePart = null;
            // Reads _oSubComIndiJudge without a null check, so the SubComIndiJudge folder must
            // have supplied a table.
            foreach (ConvertSubComIndiJudgeAge oJudgeAge in _oSubComIndiJudge.oListData)
            {
                if (oJudgeAge.iAge == iAge)
                {
                    oSubComIndiJudgeAge = oJudgeAge;
                    break;
                }
            }

            if (oSubComIndiJudgeAge != null)
            {
                switch (enSignificanceLevel)
                {
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_01:
                        oSubComIndiJudgePart = oSubComIndiJudgeAge.oSigLevel01Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_05:
                        oSubComIndiJudgePart = oSubComIndiJudgeAge.oSigLevel05Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_10:
                        oSubComIndiJudgePart = oSubComIndiJudgeAge.oSigLevel10Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_15:
                        oSubComIndiJudgePart = oSubComIndiJudgeAge.oSigLevel15Data;
                        break;
                }
            }

            if (oSubComIndiJudgePart != null)
            {
                if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.GAI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.FSIQ)
                {
                    dRet = oSubComIndiJudgePart.GaiFsiq;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.GAI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.CPI)
                {
                    dRet = oSubComIndiJudgePart.GaiCpi;
                }
                else if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.WMI
                    && enIndicatorType2 == ConvertDefine.EN_IndicatorType.AWMI)
                {
                    dRet = oSubComIndiJudgePart.WmiAwmi;
                }
            }
            return dRet;
        }
        #endregion
        #region 低得点の差
        /// <summary>
        /// 差が0以上判定基準
        /// </summary>
        /// <param name="iAge"></param>
        /// <param name="enRoughDataType"></param>
        /// <param name="enComparisonScore"></param>
        /// <param name="enSignificanceLevel"></param>
        /// <returns></returns>
        public double GetLowTestJudge(int iAge, ConvertDefine.EN_RoughDataType enRoughDataType,
            ConvertDefine.EN_ComparisonScore enComparisonScore, ConvertDefine.EN_SignificanceLevel enSignificanceLevel)
        {
            // Critical difference between one subtest and MIS or FSIQ at an exact age and level.
            // Ten subtests have columns: BD, SI, MR, DS, VC, FW, VP, PS, CD and SS. Any other
            // subtest, such as IN or AR, any comparison other than MIS or FSIQ, and any age
            // without an entry returns 0.0.
            double dRet = 0.0;

            ConvertLowTestJudgeAge oLowTestJudgeAge = null;
            ConvertLowTestJudgePart oLowTestJudgePart = null;
            // _oLowTestJudge is read without a check, so an empty LowTestJudge folder makes this
            // throw.
            foreach (ConvertLowTestJudgeAge oJudgeAge in _oLowTestJudge.oListData)
            {
                if (oJudgeAge.iAge == iAge)
                {
                    oLowTestJudgeAge = oJudgeAge;
                    break;
                }
            }
            if (oLowTestJudgeAge != null)
            {
                switch (enSignificanceLevel)
                {
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_01:
                        oLowTestJudgePart = oLowTestJudgeAge.oSigLevel01Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_05:
                        oLowTestJudgePart = oLowTestJudgeAge.oSigLevel05Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_10:
                        oLowTestJudgePart = oLowTestJudgeAge.oSigLevel10Data;
                        break;
                    case ConvertDefine.EN_SignificanceLevel.SigLevel_15:
                        oLowTestJudgePart = oLowTestJudgeAge.oSigLevel15Data;
                        break;
                }
            }

            if (oLowTestJudgePart != null)
            {
                // The subtest type picks a pair of columns, then the comparison picks MIS or FSIQ
                // within it.
                switch (enRoughDataType)
                {
                    case ConvertDefine.EN_RoughDataType.BD:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_BD;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_BD;
                        break;
                    case ConvertDefine.EN_RoughDataType.SI:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_SI;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_SI;
                        break;
                    case ConvertDefine.EN_RoughDataType.MR:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_MR;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_MR;
                        break;
                    case ConvertDefine.EN_RoughDataType.DS:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_DS;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_DS;
                        break;
                    case ConvertDefine.EN_RoughDataType.VC:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_VC;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_VC;
                        break;
                    case ConvertDefine.EN_RoughDataType.FW:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_FW;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_FW;
                        break;
                    case ConvertDefine.EN_RoughDataType.VP:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_VP;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_VP;
                        break;
                    case ConvertDefine.EN_RoughDataType.PS:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_PS;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_PS;
                        break;
                    case ConvertDefine.EN_RoughDataType.CD:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_CD;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_CD;
                        break;
                    case ConvertDefine.EN_RoughDataType.SS:
                        if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            dRet = oLowTestJudgePart.dMIS_SS;
                        else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            dRet = oLowTestJudgePart.dFSIQ_SS;
                        break;
                }
            }
            // 0.0 when the age, level, subtest or comparison had no match.
            return dRet;
        }
        #endregion
        #region 下位検査の対比較判定基準
        /// <summary>
        /// 下位検査の対比較判定基準
        /// </summary>
        /// <param name="enRoughDataType1"></param>
        /// <param name="enRoughDataType2"></param>
        /// <param name="enSignificanceLevel"></param>
        /// <returns></returns>
        public double GetComLowJudge(ConvertDefine.EN_RoughDataType enRoughDataType1, ConvertDefine.EN_RoughDataType enRoughDataType2,
            ConvertDefine.EN_SignificanceLevel enSignificanceLevel)
        {
            // Returns the critical difference for a subtest pair. The table packs two levels into
            // each list: SigLevel_01 and SigLevel_05 share oSigLevel01_05DataList, and SigLevel_10
            // and SigLevel_15 share oSigLevel10_15DataList. Within a list, the first level of each
            // pair is stored under the pair as given and the second level under the swapped pair,
            // so the orientation of the lookup key selects the level.
            double dRet = 0.0;

            List<ConvertComRoughJudgePart> oRoughJudgeList = null;
            // Defaults to the given order; only the two explicit level groups below change it.
            ConvertDefine.EN_RoughDataType enSmall = enRoughDataType1;
            ConvertDefine.EN_RoughDataType enBig = enRoughDataType2;
            // SigLevel_01 and SigLevel_10 search the pair as given.
            if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_01
                || enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_10)
            {
                enSmall = enRoughDataType1;
                enBig = enRoughDataType2;
            }
            else if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_05
                || enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_15)
            {
                // SigLevel_05 and SigLevel_15 search the swapped pair. For example, asking for
                // (BD, SI) at SigLevel_05 looks for a row with enRoughDataType1 = SI and
                // enRoughDataType2 = BD in the shared list. Callers must therefore pass the pair
                // in the order the table uses for SigLevel_01; otherwise the two levels trade
                // places.
                enSmall = enRoughDataType2;
                enBig = enRoughDataType1;
            }
            // The list is chosen separately from the orientation. A level outside the four handled
            // ones leaves the list null and the result 0.0.
            if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_01
                || enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_05)
            {
                oRoughJudgeList = _oComLowJudge.oSigLevel01_05DataList;
            }
            else if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_10
                || enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_15)
            {
                oRoughJudgeList = _oComLowJudge.oSigLevel10_15DataList;
            }

            if (oRoughJudgeList != null)
            {
                foreach (ConvertComRoughJudgePart oRoughJudge in oRoughJudgeList)
                {
                    // The first row with exactly this ordered key wins; a missing pair returns
                    // 0.0.
                    if (oRoughJudge.enRoughDataType1 == enSmall
                        && oRoughJudge.enRoughDataType2 == enBig)
                    {
                        dRet = oRoughJudge.dData;
                        break;
                    }
                }
            }

            // 0.0 for an unhandled level or an unmatched pair.
            return dRet;
        }
        #endregion
        #region プロセス得点
        /// <summary>
        /// プロセス得点の判定基準
        /// </summary>
        /// <param name="enRoughDataType1"></param>
        /// <param name="enRoughDataType2"></param>
        /// <param name="enSignificanceLevel"></param>
        /// <returns></returns>
        public double GetComProcJudge(ConvertDefine.EN_RoughDataType enRoughDataType1, ConvertDefine.EN_RoughDataType enRoughDataType2,
            ConvertDefine.EN_SignificanceLevel enSignificanceLevel)
        {
            double dRet = 0.0;

            // Process pairs keep one list per level, so, unlike GetComLowJudge, the pair is
            // searched only in the order given.
            List<ConvertComRoughJudgePart> oRoughJudgeList = null;
            if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_01)
            {
                oRoughJudgeList = _oComProcJudge.oSigLevel01DataList;
            }
            else if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_05)
            {
                oRoughJudgeList = _oComProcJudge.oSigLevel05DataList;
            }
            else if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_10)
            {
                oRoughJudgeList = _oComProcJudge.oSigLevel10DataList;
            }
            else if (enSignificanceLevel == ConvertDefine.EN_SignificanceLevel.SigLevel_15)
            {
                oRoughJudgeList = _oComProcJudge.oSigLevel15DataList;
            }

            if (oRoughJudgeList != null)
            {
                foreach (ConvertComRoughJudgePart oRoughJudge in oRoughJudgeList)
                {
                    // Matches the ordered pair: (DSb, DSf) does not find a row stored as (DSf,
                    // DSb), and 0.0 is returned.
                    if (oRoughJudge.enRoughDataType1 == enRoughDataType1
                        && oRoughJudge.enRoughDataType2 == enRoughDataType2)
                    {
                        dRet = oRoughJudge.dData;
                        break;
                    }
                }
            }
            return dRet;
        }
        #endregion
        #region 出現率
        /// <summary>
        /// 指標の上位群と下位群の得点間の出現率
        /// </summary>
        /// <param name="iSynthFSIQScore"></param>
        /// <param name="dDiffScore"></param>
        /// <param name="enIndicatorType"></param>
        /// <param name="enComparisonScore"></param>
        /// <param name="enStandardType"></param>
        /// <returns></returns>
        public string GetIndicatorAppearRate(int iSynthFSIQScore, double dDiffScore, ConvertDefine.EN_IndicatorType enIndicatorType,
            ConvertDefine.EN_ComparisonScore enComparisonScore, ConvertDefine.EN_StandardType enStandardType)
        {
            // Returns the frequency label for the gap between one indicator and MIS or FSIQ. For
            // EN_StandardType.All the table is the one at index 0; otherwise it is the first table
            // whose FSIQ composite range holds iSynthFSIQScore. In the chosen table each row
            // carries one threshold per column and a shared sBaseRate label. The sign of
            // dDiffScore picks the Minus or Plus column, and the row whose threshold band holds
            // |dDiffScore| supplies its label.
            string sRet = string.Empty;
            List<ConvertIndicatorAppearRatePart> oListData = null;
            if (enStandardType == ConvertDefine.EN_StandardType.All)
            {
                // An empty list gives no table and an empty result instead of an index error.
                if (_oIndicatorAppearRateList.Count > 0)
                    oListData = _oIndicatorAppearRateList[0].oListData;
            }
            else
            {
                // Every standard type other than All lands here. The scan starts at index 0, so
                // the table used for All is also tested against the FSIQ range.
                foreach (ConvertIndicatorAppearRate oIndicatorAppearRate in _oIndicatorAppearRateList)
                {
                    if (oIndicatorAppearRate.iFSIQLowSynthScore <= iSynthFSIQScore
                        && oIndicatorAppearRate.iFSIQHighSynthScore >= iSynthFSIQScore)
                    {
                        oListData = oIndicatorAppearRate.oListData;
                        break;
                    }
                }
            }

            if (oListData != null)
            {
                // getAppearRate writes sRet on every call and blanks it on a miss, so the loop
                // must stop right after the first hit. bFind, checked at the top of the next pass,
                // does that.
                bool bFind = false;
                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    ConvertIndicatorAppearRatePart oNextData = null;
                    ConvertIndicatorAppearRatePart oThisData = oListData[i];

                    // Row i covers the band from its own threshold up to, but not including, the
                    // next row's threshold in the same column. The last row has no next row, so
                    // its band runs up to 100000.
                    if (i < oListData.Count - 1)
                    {
                        oNextData = oListData[i + 1];
                    }

                    switch (enIndicatorType)
                    {
                        case ConvertDefine.EN_IndicatorType.VCI:
                            // VCI, VSI, FRI, WMI and PSI are the handled indicators. Any other
                            // type makes no call on any pass and leaves the result empty.
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    // Negative differences read the Minus column; zero and
                                    // positive differences read Plus. For example, with thresholds
                                    // 0, 5, 10 in dVCI_MIS_Minus and dDiffScore = -7, |−7| = 7 is
                                    // outside row 0's band [0, 5) and inside row 1's band [5, 10),
                                    // so row 1's sBaseRate is returned.
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVCI_MIS_Minus;
                                    // Thresholds have to rise down the column for the bands to
                                    // join up. A difference below the first row's threshold
                                    // matches no row and yields an empty string.
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVCI_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVCI_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVCI_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVCI_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVCI_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVCI_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVCI_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.VSI:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVSI_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVSI_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVSI_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVSI_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVSI_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVSI_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVSI_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVSI_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.FRI:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFRI_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFRI_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFRI_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFRI_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFRI_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFRI_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFRI_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFRI_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.WMI:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dWMI_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dWMI_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dWMI_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dWMI_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dWMI_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dWMI_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dWMI_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dWMI_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.PSI:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPSI_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPSI_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPSI_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPSI_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPSI_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPSI_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPSI_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPSI_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                    }
                }
            }
            // Empty when no table was found, when the indicator or comparison is not handled, or
            // when no band holds the difference.
            return sRet;
        }

        /// <summary>
        /// 指標得点間の出現率
        /// </summary>
        /// <param name="iSynthFSIQScore"></param>
        /// <param name="dDiffScore"></param>
        /// <param name="enIndicatorType1"></param>
        /// <param name="enIndicatorType2"></param>
        /// <param name="enStandardType"></param>
        /// <returns></returns>
        public string GetComIndiAppearRate(int iSynthFSIQScore, double dDiffScore, ConvertDefine.EN_IndicatorType enIndicatorType1,
            ConvertDefine.EN_IndicatorType enIndicatorType2, ConvertDefine.EN_StandardType enStandardType)
        {
            // Returns the frequency of an exact gap between two main indicators, read from one
            // column of a table whose rows are keyed by integer differences. The table is chosen
            // as in GetIndicatorAppearRate: index 0 for All, otherwise the first FSIQ range match.
            // Row 0 is the open-ended top row and matches any difference at or above its iDiff;
            // later rows match only their own iDiff. The value returned is the column's own
            // number, not a shared label.
            string sRet = string.Empty;
            List<ConvertComIndiAppearRatePart> oListData = null;
            if (enStandardType == ConvertDefine.EN_StandardType.All)
            {
                // Because the list is sorted by file name at load time, index 0 holds the table
                // whose file name sorts first.
                if (_oComIndiAppearRateList.Count > 0)
                    oListData = _oComIndiAppearRateList[0].oListData;
            }
            else
            {
                foreach (ConvertComIndiAppearRate oIndiAppearRate in _oComIndiAppearRateList)
                {
                    if (oIndiAppearRate.iFSIQLowSynthScore <= iSynthFSIQScore
                        && oIndiAppearRate.iFSIQHighSynthScore >= iSynthFSIQScore)
                    {
                        oListData = oIndiAppearRate.oListData;
                        break;
                    }
                }
            }

            bool bFind = false;
            if (oListData != null)
            {
                // Taken from the first row so that every later call to isAppearRateComp can tell
                // whether it is looking at the top row.
                ConvertComIndiAppearRatePart oMaxDiffData = null;

                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    ConvertComIndiAppearRatePart oDiffData = oListData[i];

                    // oMaxDiffData is set on the first pass and never changed. Row 0 is also
                    // tested as the current row on that pass, so it can match immediately.
                    if (i == 0)
                    {
                        oMaxDiffData = oListData[i];
                    }

                    // Uses the same fixed pair order as GetComIndiJudge. A reversed or unlisted
                    // pair never calls isAppearRateComp and returns an empty string.
                    switch (enIndicatorType1)
                    {
                        case ConvertDefine.EN_IndicatorType.VCI:
                            if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.VSI)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    // The double difference is cast to int, which truncates toward
                                    // zero: -7.9 becomes -7 and is compared with the row whose
                                    // iDiff is 7. The sign test above uses the untruncated value,
                                    // so -0.4 reads the Minus column even though it becomes 0.
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_VSI_Minus);
                                }
                                else
                                {
                                    // For example, with rows whose iDiff is 30, 29, 28 and so on,
                                    // a difference of 34 meets the top row (30 ≤ 34) and returns
                                    // that row's Plus value. A difference of 12 passes over the
                                    // top row and matches the row whose iDiff is 12.
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_VSI_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.FRI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_FRI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_FRI_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.WMI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_WMI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_WMI_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_PSI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVCI_PSI_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.VSI:
                            if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.FRI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVSI_FRI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVSI_FRI_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.WMI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVSI_WMI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVSI_WMI_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVSI_PSI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dVSI_PSI_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.FRI:
                            if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.WMI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dFRI_WMI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dFRI_WMI_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dFRI_PSI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dFRI_PSI_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.WMI:
                            if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.PSI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dWMI_PSI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dWMI_PSI_Plus);
                                }
                            }
                            break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// Returns the frequency of a gap for the supplementary pairs GAI–FSIQ, GAI–CPI and
        /// WMI–AWMI. Tables are chosen by flags rather than by position. GAI as the first indicator
        /// selects tables marked IsGeneralAbilityIndex, and any other first indicator selects the
        /// rest. All takes the isAll table; Level also requires iSynthScore to lie within the
        /// table's range. Rows are then matched as in GetComIndiAppearRate.
        /// </summary>
        public string GetSubComIndiAppearRate(int iSynthScore, double dDiffScore, ConvertDefine.EN_IndicatorType enIndicatorType1,
            ConvertDefine.EN_IndicatorType enIndicatorType2, ConvertDefine.EN_StandardType enStandardType)
        {
            string sRet = string.Empty;
            List<ConvertSubComIndiAppearRatePart> oListData = null;
            foreach (ConvertSubComIndiAppearRate oIndiAppearRate in _oSubComIndiAppearRateList)
            {
                // Standard types other than All and Level match no table and return an empty
                // string.
                if (enStandardType == ConvertDefine.EN_StandardType.All)
                {
                    if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.GAI)
                    {
                        if (oIndiAppearRate.isAll == true && oIndiAppearRate.IsGeneralAbilityIndex == true)
                        {
                            oListData = oIndiAppearRate.oListData;
                            break;
                        }
                    }
                    else
                    {
                        // Every non-GAI first indicator shares the non-GAI tables, which is where
                        // WMI–AWMI is read.
                        if (oIndiAppearRate.isAll == true && oIndiAppearRate.IsGeneralAbilityIndex == false)
                        {
                            oListData = oIndiAppearRate.oListData;
                            break;
                        }
                    }
                }
                else if (enStandardType == ConvertDefine.EN_StandardType.Level)
                {
                    if (enIndicatorType1 == ConvertDefine.EN_IndicatorType.GAI)
                    {
                        if (oIndiAppearRate.isAll == false && oIndiAppearRate.IsGeneralAbilityIndex == true)
                        {
                            if (oIndiAppearRate.iLowSynthScore <= iSynthScore
                            && oIndiAppearRate.iHighSynthScore >= iSynthScore)
                            {
                                oListData = oIndiAppearRate.oListData;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (oIndiAppearRate.isAll == false && oIndiAppearRate.IsGeneralAbilityIndex == false)
                        {
                            if (oIndiAppearRate.iLowSynthScore <= iSynthScore
                                && oIndiAppearRate.iHighSynthScore >= iSynthScore)
                            {
                                oListData = oIndiAppearRate.oListData;
                                break;
                            }
                        }
                    }
                }
            }

            bool bFind = false;
            if (oListData != null)
            {
                ConvertSubComIndiAppearRatePart oMaxDiffData = null;

                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    ConvertSubComIndiAppearRatePart oDiffData = oListData[i];

                    if (i == 0)
                    {
                        oMaxDiffData = oListData[i];
                    }

                    // Only GAI–FSIQ, GAI–CPI and WMI–AWMI have columns; other pairs leave sRet
                    // empty.
                    switch (enIndicatorType1)
                    {
                        case ConvertDefine.EN_IndicatorType.GAI:
                            if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.FSIQ)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dGAI_FSIQ_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dGAI_FSIQ_Plus);
                                }
                            }
                            else if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.CPI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dGAI_CPI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dGAI_CPI_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_IndicatorType.WMI:
                            if (enIndicatorType2 == ConvertDefine.EN_IndicatorType.AWMI)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dWMI_AWMI_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dWMI_AWMI_Plus);
                                }
                            }
                            break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// 下位検査の得点間差の出現率表
        /// </summary>
        /// <param name="dDiffScore"></param>
        /// <param name="enRoughDataType"></param>
        /// <param name="enComparisonScore"></param>
        /// <returns></returns>
        public string GetLowTestAppearRate(double dDiffScore, ConvertDefine.EN_RoughDataType enRoughDataType,
            ConvertDefine.EN_ComparisonScore enComparisonScore)
        {
            // Returns the frequency label for one subtest's gap from MIS or FSIQ, using the single
            // LowTestAppearRate table with no standard type or score range to choose. Matching
            // uses the threshold-band scheme of GetIndicatorAppearRate: the sign picks Minus or
            // Plus, |dDiffScore| picks the row, and the row's sBaseRate is returned.
            string sRet = string.Empty;
            List<ConvertLowTestAppearRatePart> oListData = null;
            // The field is read without a null check, so this throws if the folder supplied no
            // table.
            oListData = _oLowTestAppearRate.oListData;

            bool bFind = false;
            if (oListData != null)
            {
                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    ConvertLowTestAppearRatePart oNextData = null;
                    ConvertLowTestAppearRatePart oThisData = oListData[i];
                    
                    // The next row's value in the same column closes the band; 100000 bounds the
                    // last row.
                    if (i < oListData.Count - 1)
                    {
                        oNextData = oListData[i + 1];
                    }

                    // Ten subtests are handled: BD, SI, MR, DS, CD, VC, FW, VP, PS and SS. Other
                    // types give an empty string.
                    switch (enRoughDataType)
                    {
                        case ConvertDefine.EN_RoughDataType.BD:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    // For example, with thresholds 0, 3, 6 in dBD_MIS_Minus, a
                                    // difference of -3 gives 3, which is outside row 0's band [0,
                                    // 3) and inside row 1's band [3, 6).
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dBD_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dBD_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dBD_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dBD_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dBD_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dBD_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dBD_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dBD_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.SI:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSI_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSI_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSI_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSI_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSI_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSI_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSI_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSI_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.MR:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dMR_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dMR_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dMR_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dMR_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dMR_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dMR_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dMR_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dMR_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.DS:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dDS_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dDS_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dDS_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dDS_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dDS_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dDS_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dDS_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dDS_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.CD:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dCD_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dCD_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dCD_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dCD_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dCD_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dCD_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dCD_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dCD_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.VC:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVC_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVC_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVC_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVC_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVC_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVC_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVC_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVC_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.FW:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFW_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFW_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFW_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFW_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFW_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFW_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dFW_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dFW_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.VP:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVP_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVP_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVP_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVP_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVP_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVP_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dVP_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dVP_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.PS:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPS_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPS_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPS_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPS_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPS_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPS_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dPS_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dPS_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.SS:
                            if (enComparisonScore == ConvertDefine.EN_ComparisonScore.MIS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSS_MIS_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSS_MIS_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSS_MIS_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSS_MIS_Plus, dCompData, oThisData);
                                }
                            }
                            else if (enComparisonScore == ConvertDefine.EN_ComparisonScore.FSIQ)
                            {
                                if (dDiffScore < 0)
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSS_FSIQ_Minus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSS_FSIQ_Minus, dCompData, oThisData);
                                }
                                else
                                {
                                    double dCompData = 100000;
                                    if (oNextData != null)
                                        dCompData = oNextData.dSS_FSIQ_Plus;
                                    bFind = getAppearRate(out sRet, dDiffScore, oThisData.dSS_FSIQ_Plus, dCompData, oThisData);
                                }
                            }
                            break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// 下位検査対比較時の出現率
        /// </summary>
        /// <param name="dDiffScore"></param>
        /// <param name="enRoughDataType1"></param>
        /// <param name="enRoughDataType2"></param>
        /// <returns></returns>
        public string GetComLowAppearRate(double dDiffScore, ConvertDefine.EN_RoughDataType enRoughDataType1, ConvertDefine.EN_RoughDataType enRoughDataType2)
        {
            // Returns the frequency of an exact gap between two subtests from the single
            // ComLowAppearRate table, using the top-row-or-exact rule of isAppearRateComp. Only
            // the ordered pairs SI–VC, BD–VP, MR–FW, DS–PS, DS–LN, CD–SS and FW–AR have columns.
            string sRet = string.Empty;
            // Dereferences _oComLowAppearRate directly, so the folder must have supplied a table.
            List<ConvertComLowAppearRatePart> oListData = _oComLowAppearRate.oListData;
            bool bFind = false;
            if (oListData != null)
            {
                ConvertComLowAppearRatePart oMaxDiffData = null;

                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    ConvertComLowAppearRatePart oDiffData = oListData[i];

                    if (i == 0)
                    {
                        // Row 0 matches every difference at or above its iDiff, so any later row
                        // with a larger iDiff could never be reached.
                        oMaxDiffData = oListData[i];
                    }

                    // Pairs are matched in one order only: asking for (VC, SI) finds no column and
                    // returns an empty string.
                    switch (enRoughDataType1)
                    {
                        case ConvertDefine.EN_RoughDataType.SI:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.VC)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dSI_VC_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dSI_VC_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.BD:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.VP)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dBD_VP_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dBD_VP_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.MR:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.FW)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dMR_FW_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dMR_FW_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.DS:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.PS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDS_PS_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDS_PS_Plus);
                                }
                            }
                            else if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.LN)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDS_LN_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDS_LN_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.CD:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.SS)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dCD_SS_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dCD_SS_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.FW:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.AR)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dFW_AR_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dFW_AR_Plus);
                                }
                            }
                            break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// プロセス得点差間での出現率
        /// </summary>
        /// <param name="dDiffScore"></param>
        /// <param name="enRoughDataType1"></param>
        /// <param name="enRoughDataType2"></param>
        /// <returns></returns>
        public string GetComProcAppearRate(double dDiffScore, ConvertDefine.EN_RoughDataType enRoughDataType1, ConvertDefine.EN_RoughDataType enRoughDataType2)
        {
            // Looks up the exact gap for process score pairs from the ComProcAppearRate table,
            // using the same top-row-or-exact rule as GetComLowAppearRate.
            string sRet = string.Empty;
            // Read without a null check, like the other single-table frequency lookups.
            List<ConvertComProcAppearRatePart> oListData = _oComProcAppearRate.oListData;
            bool bFind = false;
            if (oListData != null)
            {
                ConvertComProcAppearRatePart oMaxDiffData = null;

                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    ConvertComProcAppearRatePart oDiffData = oListData[i];

                    if (i == 0)
                    {
                        oMaxDiffData = oListData[i];
                    }

                    // BD pairs with BDn and BDp, DSf with DSb and DSs, DSb with DSs, LN with DSs,
                    // and CAr with CAs. Other combinations, including these in reverse, make no
                    // call and return an empty string.
                    switch (enRoughDataType1)
                    {
                        case ConvertDefine.EN_RoughDataType.BD:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.BDn)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dBD_BDn_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dBD_BDn_Plus);
                                }
                            }
                            else if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.BDp)
                            {
                                // 指標下位
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dBD_BDp_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dBD_BDp_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.DSf:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.DSb)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDSf_DSb_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDSf_DSb_Plus);
                                }
                            }
                            else if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.DSs)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDSf_DSs_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDSf_DSs_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.DSb:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.DSs)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDSb_DSs_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dDSb_DSs_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.LN:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.DSs)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dLN_DSs_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dLN_DSs_Plus);
                                }
                            }
                            break;
                        case ConvertDefine.EN_RoughDataType.CAr:
                            if (enRoughDataType2 == ConvertDefine.EN_RoughDataType.CAs)
                            {
                                if (dDiffScore < 0)
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dCAr_CAs_Minus);
                                }
                                else
                                {
                                    bFind = isAppearRateComp(out sRet, oMaxDiffData.iDiff, oDiffData.iDiff, (int)dDiffScore, oDiffData.dCAr_CAs_Plus);
                                }
                            }
                            break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// プロセス得点出現率
        /// </summary>
        /// <param name="iAge"></param>
        /// <param name="iRoughScore"></param>
        /// <param name="enRoughDataType"></param>
        /// <param name="enStandardType"></param>
        /// <returns></returns>
        public string GetProcAppearRateC12(int iAge, int iRoughScore, ConvertDefine.EN_RoughDataType enRoughDataType, ConvertDefine.EN_StandardType enStandardType)
        {
            // Returns the frequency for a single process raw score. All selects the age group
            // whose iAge is 0; any other standard type selects the group whose iAge equals the
            // given age. Within that group, the first row marked isValidity with the exact raw
            // score and type supplies dAppearRate.
            string sRet = string.Empty;

            AppearRateAgeGroup oDataList = null;
            foreach (AppearRateAgeGroup oList in _oProcAppearRateListC12List)
            {
                if (enStandardType == ConvertDefine.EN_StandardType.All)
                {
                    // An iAge of 0 marks the group used for All, so a non-All request for age 0
                    // picks that same group.
                    if (oList.iAge == 0)
                    {
                        oDataList = oList;
                        break;
                    }
                }
                else
                {
                    if (oList.iAge == iAge)
                    {
                        oDataList = oList;
                        break;
                    }
                }
            }

            if (oDataList != null)
            {
                foreach (RoughScoreAppearRate oData in oDataList.oListData)
                {
                    // Rows not marked isValidity are skipped even when score and type match, and
                    // leave the result empty.
                    if (oData.isValidity
                        && oData.iRoughScore == iRoughScore
                        && oData.enRoughDataType == enRoughDataType)
                    {
                        // Formats the double with ToString and appends ".0" when no period
                        // appears, so 3 becomes "3.0" while 2.5 stays "2.5".
                        sRet = oData.dAppearRate.ToString();
                        if (!sRet.Contains("."))
                        {
                            sRet += ".0";
                        }
                        break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// 出現率
        /// </summary>
        /// <param name="iAge"></param>
        /// <param name="dRoughScore"></param>
        /// <param name="enRoughDataType"></param>
        /// <returns></returns>
        public string GetProcAppearRateC13(int iAge, double dRoughScore, ConvertDefine.EN_RoughDataType enRoughDataType)
        {
            // Returns the frequency label for a process raw score in the detailed tables, chosen
            // by exact iAge only; this lookup has no All option. Each row holds one threshold per
            // type column and a shared sBaseRate. The band that holds the score picks the row, as
            // in GetIndicatorAppearRate.
            string sRet = string.Empty;

            List<RoughScoreAppearRateDetail> oListData = null;
            foreach (AppearRateAgeGroupDetailed oData in _oProcAppearRateListC13List)
            {
                if (oData.iAge == iAge)
                {
                    // The first group with an equal iAge wins; an age without a group gives an
                    // empty string.
                    oListData = oData.oListData;
                    break;
                }
            }

            if (oListData != null)
            {
                bool bFind = false;
                for (int i = 0; i < oListData.Count; i++)
                {
                    if (bFind)
                        break;

                    RoughScoreAppearRateDetail oNextData = null;
                    RoughScoreAppearRateDetail oThisData = oListData[i];

                    if (i < oListData.Count - 1)
                    {
                        oNextData = oListData[i + 1];
                    }

                    // Reset on each pass so that the last row's band runs up to 100000; for every
                    // other row, the next row's value in the same column replaces it.
                    double dCompData = 100000;

                    switch (enRoughDataType)
                    {
                        // Only BDde, BDre, CDre, SSse and SSre have columns; other types leave the
                        // result empty.
                        case ConvertDefine.EN_RoughDataType.BDde:
                            if (oNextData != null)
                                dCompData = oNextData.BdDeRate;
                            // getAppearRate takes the absolute value, so 4 and -4 fall in the same
                            // band. With thresholds 0, 3, 6, a score of 4 lands in [3, 6) and
                            // returns row 1's label.
                            bFind = getAppearRate(out sRet, dRoughScore, oThisData.BdDeRate, dCompData, oThisData);
                            break;
                        case ConvertDefine.EN_RoughDataType.BDre:
                            if (oNextData != null)
                                dCompData = oNextData.BdReRate;
                            bFind = getAppearRate(out sRet, dRoughScore, oThisData.BdReRate, dCompData, oThisData);
                            break;
                        case ConvertDefine.EN_RoughDataType.CDre:
                            if (oNextData != null)
                                dCompData = oNextData.CdReRate;
                            bFind = getAppearRate(out sRet, dRoughScore, oThisData.CdReRate, dCompData, oThisData);
                            break;
                        case ConvertDefine.EN_RoughDataType.SSse:
                            if (oNextData != null)
                                dCompData = oNextData.SsSeRate;
                            bFind = getAppearRate(out sRet, dRoughScore, oThisData.SsSeRate, dCompData, oThisData);
                            break;
                        case ConvertDefine.EN_RoughDataType.SSre:
                            if (oNextData != null)
                                dCompData = oNextData.SsReRate;
                            bFind = getAppearRate(out sRet, dRoughScore, oThisData.SsReRate, dCompData, oThisData);
                            break;
                    }
                }
            }
            return sRet;
        }
        /// <summary>
        /// ディスクレパンシー出現率
        /// </summary>
        /// <param name="sSheet"></param>
        /// <param name="iAge"></param>
        /// <param name="iDiff"></param>
        /// <param name="enStandardType"></param>
        /// <returns></returns>
        public string GetDiscrepancyAppearRate(string sSheet, int iAge, int iDiff, ConvertDefine.EN_StandardType enStandardType)
        {
            // Returns the discrepancy frequency text for an exact difference. Tables are filtered
            // first by sheet name, then by isAll for All or by exact age for Level; other standard
            // types match nothing. The stored sValue is returned with ≥ and ≤ replaced by ≧ and ≦.
            string sRet = string.Empty;
            ConvertDiscrepancyAppearRate oDataList = null;
            foreach (ConvertDiscrepancyAppearRate oList in _oDiscrepancyAppearRateList)
            {
                // String == compares ordinally and case-sensitively, so the sheet name must match
                // exactly.
                if (oList.sSheet == sSheet)
                {
                    if (enStandardType == ConvertDefine.EN_StandardType.All)
                    {
                        // The first isAll table with this sheet name is used, and its age is
                        // ignored.
                        if (oList.isAll)
                        {
                            oDataList = oList;
                            break;
                        }
                    }
                    else
                    {
                        if (enStandardType == ConvertDefine.EN_StandardType.Level)
                        {
                            // Level matches ages exactly. isAll is not checked on this path, so a
                            // table flagged isAll with a matching age would also be eligible here.
                            if (iAge == oList.iAge)
                            {
                                oDataList = oList;
                                break;
                            }
                        }
                    }
                }
            }

            if (oDataList != null)
            {
                foreach (ConvertDiscrepancyAppearRatePart oData in oDataList.oListData)
                {
                    // Matches the integer exactly; a difference not listed in the table gives an
                    // empty string.
                    if (oData.iDiff == iDiff)
                    {
                        // Applies the same symbol substitution as getAppearRate, so text from both
                        // kinds of table comes back with ≧ and ≦.
                        sRet = oData.sValue.Replace("≥", "≧").Replace("≤", "≦");
                        break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// Tests whether |dDiffScore| falls in the half-open band [dLowData, dHighData) and, if so,
        /// returns the row's shared sBaseRate label with ≥ and ≤ replaced by ≧ and ≦. On a miss,
        /// sAppearRate is set to empty, which is why callers stop their loops at the first true.
        /// For example, low 5 and high 10 accept 5 and 9.9 but not 10, which belongs to the next
        /// row.
        /// </summary>
        public bool getAppearRate(out string sAppearRate, double dDiffScore, double dLowData, double dHighData, ConvertAppearRatePartBase oDataPart)
        {
            double dDiff = Math.Abs(dDiffScore);
            // The lower bound is inclusive and the upper bound exclusive, so a value equal to the
            // next row's threshold moves to that row instead of matching both.
            if (dHighData > dDiff && dDiff >= dLowData)
            {
                sAppearRate = oDataPart.sBaseRate.Replace("≥", "≧").Replace("≤", "≦");
                return true;
            }
            else
            {
                sAppearRate = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Matches an integer difference against one row of an exact-difference table. iMax is the
        /// first row's iDiff and iCompareDiff is the current row's. When they are equal, the row
        /// counts as the top row and accepts any |iDiff| at or above iMax; otherwise the row
        /// accepts only an |iDiff| equal to its own value. On a hit the column value is returned as
        /// text, with ".0" added when it has no period; on a miss the text is empty.
        /// </summary>
        public bool isAppearRateComp(out string sAppearRate, int iMax, int iCompareDiff, int iDiff, double dAppearRateData)
        {
            int iAbsDiff = Math.Abs(iDiff);
            // Equal values, not position, mark the top row, so a later row whose iDiff equals the
            // first row's also takes the at-or-above branch.
            if (iMax == iCompareDiff)
            {
                // For example, with a top row of 25, a difference of -31 gives 31 ≥ 25 and returns
                // the top row's value. A difference of 24 fails here and is tried against the
                // following rows.
                if (iMax <= iAbsDiff)
                {
                    // ToString uses the current culture; the ".0" suffix is added only when the
                    // text contains no period.
                    sAppearRate = dAppearRateData.ToString();
                    if (!sAppearRate.Contains("."))
                    {
                        sAppearRate = sAppearRate + ".0";
                    }
                    return true;
                }
                else
                {
                    sAppearRate = string.Empty;
                    return false;
                }
            }
            else
            {
                // A difference smaller than every listed iDiff, or one the table skips, matches no
                // row, and the caller returns an empty string.
                if (iAbsDiff == iCompareDiff)
                {
                    sAppearRate = dAppearRateData.ToString();
                    if (!sAppearRate.Contains("."))
                    {
                        sAppearRate = sAppearRate + ".0";
                    }
                    return true;
                }
                else
                {
                    sAppearRate = string.Empty;
                    return false;
                }
            }
        }
        #endregion
    }
}
