/*
 * Builds the file names used to exchange one kind of scale data with one scale: the name of the
 * data file and the name of its matching answer file. The caller sets setupDef, processType and
 * dataType, then calls DoAction. DoAction picks an extension from the process type and takes base
 * names from the FILENAME settings list, looked up by each member's position in the FILENAME enum.
 * It then adds a suffix and the extension and stores the results in sendFileName, receiveFileName
 * and answerFileName. A false return means no name could be built for that data type and scale
 * type, and the three names are then left empty.
 */
using static AldeLor.TeltavikDriver;

namespace AldeLor
{
    public class FileNameMapping
    {
        /// <summary>
        /// Each member's numeric value is the index of its name in the FILENAME settings list. The
        /// members must therefore stay in the same order as that list, because inserting one shifts
        /// every later index. Most data names are followed directly by their answer name. Item and
        /// Menufact instead list both variants first and their answers after, and Blend pairs with
        /// FormulaAns.
        /// </summary>
        public enum FILENAME
        {
            Item1 = 0,          // 標準
            Item2,              // ECO

            Item1Ans,
            Item2Ans,

            Menufact1,          // 標準
            Menufact2,          // ECO

            Menufact1Ans,
            Menufact2Ans,

            Blend,              // ブレンド(1 Only)
            FormulaAns,
                                                            
            Op,                 // オペレータ
            OpAns,

            Tare,               // 風袋
            TareAns,
                                                            
            Free1,              // 自由項目1
            Free1Ans,
                                                            
            Free2,              // 自由項目2
            Free2Ans,
                                                            
            Free3,              // 自由項目3
            Free3Ans,
                                                            
            Free4,              // 自由項目4
            Free4Ans,
                                                            
            Free5,              // 自由項目5
            Free5Ans,
                                                            
            Inst,               // 取扱説明
            InstAns,
                                                            
            Format,             // フォーマット
                
            FormatAns,
                                              
            Logo,               // ロゴ
                        
            LogoAns,
                                
            Tran,               // 伝票 標準
            TranAns,
                                                
            TranEco,            // 伝票 Eco
            TranEcoAns,

            DateTime,           // ＜日時＞
            DateTimeAns,
        }

        /// <summary>
        /// Compared by exact, case-sensitive string match against setupDef.ScaleType. A scale type
        /// matching none of these leaves the item, manufact, blend and slip cases with no name, so
        /// DoAction returns false for them.
        /// </summary>
        public const string SCALETYPE_WEIGHT = "Weight";
        public const string SCALETYPE_COUNTING = "Counting";
        public const string SCALETYPE_BLEND = "Blend";
        public const string SCALETYPE_ECO = "Eco";

        /// <summary>
        /// Inputs read by DoAction: ScaleType chooses between the standard and Eco names, and
        /// ScaleNo is appended to every name except format and logo names.
        /// </summary>
        public SETUP_DEF setupDef { get; set; }
        public Process processType { get; set; }
        public DATATYPE dataType { get; set; }
        /// <summary>
        /// Outputs that DoAction clears and then fills; they stay empty after a false return.
        /// </summary>
        public string answerFileName { get; set; }
        public string sendFileName { get; set; }
        public string receiveFileName { get; set; }

        /// <summary>
        /// With these defaults dataType matches no case in DoAction, so a fresh object returns
        /// false until dataType is set.
        /// </summary>
        public FileNameMapping()
        {
            setupDef = new SETUP_DEF();
            processType = Process.upload;
            dataType = DATATYPE.ISHDRV_SCALEDATA_NONE;
            answerFileName = string.Empty;
            sendFileName = string.Empty;
            receiveFileName = string.Empty;
        }

        /// <summary>
        /// Builds the data file name in sb1 and the answer file name in sb2, and returns true only
        /// if both end up non-empty. para is read only for originalFileName, and only for format
        /// and logo data.
        /// </summary>
        public bool DoAction(FtpOperatePara para)
        {
            bool ret = true;

            // Cleared first so that a failed call does not leave names from an earlier call.
            sendFileName = string.Empty;
            answerFileName = string.Empty;
            receiveFileName = string.Empty;

            System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
            System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
            string strCommand = string.Empty;

            string[] aryBuf;

            string extBIN = ".BIN";
            string extBMP = ".BMP";

            // 拡張子を決定
            if (processType == Process.upload || processType == Process.download)
            {
                // Data types ordered at or after ISHDRV_SCALEDATA_DEF in the DATATYPE enum use
                // .DEF and the rest use .CSV, so this depends on that enum's order. A process type
                // other than upload, download or delete leaves the extension empty.
                if (DATATYPE.ISHDRV_SCALEDATA_DEF <= dataType)
                {
                    strCommand = ".DEF";
                }
                else
                {
                    strCommand = ".CSV";
                }

            }
            else if (processType == Process.delete)
            {
                strCommand = ".DEL";
            }

            // ファイル名を決定
            switch (dataType)
            {
                // Each case appends only a base name; the scale number and extension are added
                // after the switch. A data type with no case, such as ISHDRV_SCALEDATA_NONE,
                // leaves both builders empty.
                case DATATYPE.ISHDRV_SCALEDATA_ITEM:
                case DATATYPE.ISHDRV_SCALEDATA_ITEMDEF:
                    // Weight, counting and blend scales share the standard item names, and Eco
                    // scales use the second set. Any other scale type appends nothing.
                    switch (setupDef.ScaleType)
                    {
                        case SCALETYPE_WEIGHT:
                        case SCALETYPE_COUNTING:
                        case SCALETYPE_BLEND:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Item1]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Item1Ans]);
                            break;
                        case SCALETYPE_ECO:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Item2]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Item2Ans]);
                            break;
                    }
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_MENUFACT:
                case DATATYPE.ISHDRV_SCALEDATA_MENUFACTDEF:
                    switch (setupDef.ScaleType)
                    {
                        case SCALETYPE_WEIGHT:
                        case SCALETYPE_COUNTING:
                        case SCALETYPE_BLEND:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Menufact1]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Menufact1Ans]);
                            break;
                        case SCALETYPE_ECO:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Menufact2]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Menufact2Ans]);
                            break;
                    }
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_BLEND:
                case DATATYPE.ISHDRV_SCALEDATA_BLENDDEF:
                    // Blend data has names only on a blend scale; on any other scale type the call
                    // returns false.
                    switch (setupDef.ScaleType)
                    {
                        case SCALETYPE_BLEND:    // ブレンドのみ 
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Blend]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.FormulaAns]);
                            break;
                    }
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_TARE:
                case DATATYPE.ISHDRV_SCALEDATA_TAREDEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Tare]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.TareAns]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_OP:
                case DATATYPE.ISHDRV_SCALEDATA_OPDEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Op]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.OpAns]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_FREE1:
                case DATATYPE.ISHDRV_SCALEDATA_FREE1DEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free1]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free1Ans]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_FREE2:
                case DATATYPE.ISHDRV_SCALEDATA_FREE2DEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free2]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free2Ans]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_FREE3:
                case DATATYPE.ISHDRV_SCALEDATA_FREE3DEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free3]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free3Ans]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_FREE4:
                case DATATYPE.ISHDRV_SCALEDATA_FREE4DEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free4]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free4Ans]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_FREE5:
                case DATATYPE.ISHDRV_SCALEDATA_FREE5DEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free5]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Free5Ans]);
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_INST:
                case DATATYPE.ISHDRV_SCALEDATA_INSTDEF:
                    // Unlike the item and slip cases, instruction data has no names on a blend
                    // scale, while Eco scales share the standard names.
                    switch (setupDef.ScaleType)
                    {
                        case SCALETYPE_WEIGHT:
                        case SCALETYPE_COUNTING:
                        case SCALETYPE_ECO:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Inst]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.InstAns]);
                            break;
                        default:
                            break;
                    }
                    break;

                // Only this one DATATYPE value is listed for slips; Eco scales get their own slip
                // names.
                case DATATYPE.ISHDRV_SCALEDATA_TRAN:
                    switch (setupDef.ScaleType)
                    {
                        case SCALETYPE_WEIGHT:
                        case SCALETYPE_COUNTING:
                        case SCALETYPE_BLEND:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Tran]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.TranAns]);
                            break;
                        case SCALETYPE_ECO:
                            sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.TranEco]);
                            sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.TranEcoAns]);
                            break;
                    }
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_FORMAT:
                    // The last '-'-separated piece of originalFileName takes the place of the
                    // scale number, and a name with no '-' is used whole. For example, "A-B-07" on
                    // upload gives the format base name plus "07.BIN" as the data name. It gives
                    // the answer base name plus "07" and the upload extension as the answer name.
                    aryBuf = para.originalFileName.Split('-');
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Format]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.FormatAns]);
                    // On delete, neither the suffix nor the scale number is added, so both names
                    // are just the base name plus .DEL.
                    if (processType == Process.delete)
                    {
                        sb1.Append(strCommand);
                        sb2.Append(strCommand);
                    }
                    else
                    {
                        sb1.Append(aryBuf[aryBuf.Length - 1]);
                        sb1.Append(extBIN);
                        sb2.Append(aryBuf[aryBuf.Length - 1]);
                        sb2.Append(strCommand);
                    }
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_LOGO:
                    // Same steps as the format case, except that the data file gets .BMP instead
                    // of .BIN.
                    aryBuf = para.originalFileName.Split('-');
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.Logo]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.LogoAns]);
                    if (processType == Process.delete)
                    {
                        sb1.Append(strCommand);
                        sb2.Append(strCommand);
                    }
                    else
                    {
                        sb1.Append(aryBuf[aryBuf.Length - 1]);
                        sb1.Append(extBMP);
                        sb2.Append(aryBuf[aryBuf.Length - 1]);
                        sb2.Append(strCommand);
                    }
                    break;

                case DATATYPE.ISHDRV_SCALEDATA_DATETIME:
                case DATATYPE.ISHDRV_SCALEDATA_DATETIMEDEF:
                    sb1.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.DateTime]);
                    sb2.Append(Properties.Settings.Default.FILENAME[(int)FILENAME.DateTimeAns]);
                    break;
            }

            // An empty entry in the settings list also counts as no name here and makes the call
            // fail.
            if (!string.IsNullOrEmpty(sb1.ToString()) && !string.IsNullOrEmpty(sb2.ToString()))
            {
                // Format and logo names already carry their suffix and extension from the switch.
                if (dataType != DATATYPE.ISHDRV_SCALEDATA_FORMAT &&
                    dataType != DATATYPE.ISHDRV_SCALEDATA_LOGO)
                {
                    // For example, a base name ABC, ScaleNo 5 and a .CSV extension give ABC5.CSV.
                    sb1.Append(setupDef.ScaleNo);
                    sb1.Append(strCommand);
                    sb2.Append(setupDef.ScaleNo);
                    sb2.Append(strCommand);
                }
                // Send and receive names are the same string; only the answer name differs.
                receiveFileName = sb1.ToString();
                sendFileName = sb1.ToString();
                answerFileName = sb2.ToString();
            }
            else
            {
                ret = false;
            }

            return ret;
        }
    }
}
