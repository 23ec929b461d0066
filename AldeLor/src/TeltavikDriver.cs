/*
 * Drives one run of a scale data transfer. ParseCommandLine stores the operation (-u, -d or -v),
 * the data type from -f and the file name, and may turn on slplink mode with inline setup lines.
 * ReadSetupFile turns those lines, or the lines of scalesetup.txt, into SETUP_DEF entries through
 * StoreSetupData. FtpOperate passes the list and the parsed values to DoAction of an FtpOperate
 * instance and keeps its counts. All methods share the instance fields that LogMsg reads to format
 * messages, and each returns zero on success or a nonzero status, often a LOG value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Timers;


namespace AldeLor
{
    /// <summary>
    /// Holds all per-run state; Main creates one instance and calls its steps in the order their
    /// fields depend on.
    /// </summary>
    public class TeltavikDriver
    {
        //指定機能
        public enum Process
        {
            /// <summary>
            /// Chosen by -u, -d and -v respectively; upload is also the default when no option sets
            /// it.
            /// </summary>
            upload,
            delete,
            download
        }

        //データ位置
        public enum DATATYPE
        {
            /// <summary>
            /// Values 1 to 28 match positions in the DATATYPE setting list: GetIndicatorDataType
            /// sets the member whose number equals the matched index, and LogMsg indexes that list
            /// by this value.
            /// </summary>
            ISHDRV_SCALEDATA_NONE = 0,
            ISHDRV_SCALEDATA_ITEM,
            ISHDRV_SCALEDATA_MENUFACT,
            ISHDRV_SCALEDATA_BLEND,
            ISHDRV_SCALEDATA_TARE,
            ISHDRV_SCALEDATA_OP,
            ISHDRV_SCALEDATA_FREE1,
            ISHDRV_SCALEDATA_FREE2,
            ISHDRV_SCALEDATA_FREE3,
            ISHDRV_SCALEDATA_FREE4,
            ISHDRV_SCALEDATA_FREE5,
            ISHDRV_SCALEDATA_INST,
            ISHDRV_SCALEDATA_FORMAT,
            ISHDRV_SCALEDATA_LOGO,
            ISHDRV_SCALEDATA_DATETIME,
            ISHDRV_SCALEDATA_TRAN,
            ISHDRV_SCALEDATA_ITEMDEF,
            ISHDRV_SCALEDATA_MENUFACTDEF,
            ISHDRV_SCALEDATA_BLENDDEF,
            ISHDRV_SCALEDATA_TAREDEF,
            ISHDRV_SCALEDATA_OPDEF,
            ISHDRV_SCALEDATA_FREE1DEF,
            ISHDRV_SCALEDATA_FREE2DEF,
            ISHDRV_SCALEDATA_FREE3DEF,
            ISHDRV_SCALEDATA_FREE4DEF,
            ISHDRV_SCALEDATA_FREE5DEF,
            ISHDRV_SCALEDATA_INSTDEF,
            /// <summary>
            /// GetIndicatorDataType refuses index 27, so it never assigns this member.
            /// </summary>
            ISHDRV_SCALEDATA_TRANDEF,
            ISHDRV_SCALEDATA_DATETIMEDEF,
            // The first definition type: FileNameMapping gives ".DEF" to every type from here on.
            ISHDRV_SCALEDATA_DEF = ISHDRV_SCALEDATA_ITEMDEF
        }

        //エラー種類
        public enum ERROR_CODE
        {
            /// <summary>
            /// The methods shown return LOG values on failure, so callers test a status only
            /// against NORMAL and treat anything else as failure.
            /// </summary>
            NORMAL = 0, //正常
            BADDATATYPE = 1, //取り込みデータ種類不良
            NOIMPORTFILE = 2, //該当ファイル無し
            SETUPOPENERROR = 3, //セットアップファイル読込エラー
            OPNOTSUPPORTED = 4, //Opernation未サポート
            SYSTEMERROR = 99
        }

        //ログ文言
        public enum LOG
        {
            /// <summary>
            /// Each value indexes the LOG_SENTENCE setting in LogMsg, so that list needs an entry
            /// at every position used; several values are also returned as failure statuses.
            /// </summary>
            ISHDRV_STR_EMPTY = 0, //空白
            ISHDRV_STR_LOGADDOP, //---ADD処理　：%s--- ※%sは取り込みデータ種類
            ISHDRV_STR_LOGDELOP, //---DEL処理　：%s--- ※%sは取り込みデータ種類
            ISHDRV_STR_LOGDNLOP, //---ダウンロード処理　：%s--- ※%sは取り込みデータ種類
            ISHDRV_STR_DRIVEROPOK, //ドライバ処理終了
            ISHDRV_STR_DRIVEROPNG, //ドライバ処理終了(エラー)
            ISHDRV_STR_BADDATATYPE, //取り込みデータ種類不良エラー
            ISHDRV_STR_NOIMPORTFILE, //該当ファイル無しエラー
            ISHDRV_STR_SETUPOPENERROR, //セットアップファイル読込エラー
            ISHDRV_STR_FTPCONNECTER, //FTP接続エラー
            ISHDRV_STR_FTPOPERATION, //FTP処理エラー
            ISHDRV_STR_OPNOTSUPPORTED, //未サポートOperationエラー
            ISHDRV_STR_SYSTEMERROR, //システムエラー
            ISHDRV_STR_IMPORTSUMMARY_ERROR, //インポートSUM文１(ERROR)
            ISHDRV_STR_IMPORTSUMMARY_OK, //インポートSUM文２(正常終了)
            ISHDRV_STR_FTPDISCONNECT_ERROR, //接続できていないがFTPのクローズを要求
            ISHDRV_STR_SCALECOUNT_ERROR, //計量システムの接続エラー文言
            ISHDRV_STR_FTP_SEQUENCE_OK, //インポートOKの場合にログ出力
            DRV_STR_FTP_FTPRETRY, //FTP接続失敗時のリトライ用ログ
        }

        //セットアップ項目を格納
        public struct SETUP_DEF
        {
            /// <summary>
            /// Filled by StoreSetupData from one line of key=value pairs; an entry is kept only
            /// when ScaleNo parses to zero or more and name, type, IP, user and password are all
            /// set.
            /// </summary>
            public string ScaleName;        //計量システム名
            public string ScaleNo;          //計量システムNo.(内部管理用)
            public string ScaleType;        //計量システム種類(I00A,G01A)
            public IPAddress Ip;            //IPアドレス
            /// <summary>
            /// Starts as the PORT setting and is replaced only by a numeric port entry.
            /// </summary>
            public int Port;                //ポート番号
            public string User;             //ユーザー
            public string Password;         //パスワード
        }

        //成功件数カウント
        private string originalFileName = string.Empty;
        /// <summary>
        /// Copied from the FtpOperate result and printed by the summary log messages.
        /// </summary>
        private int scaleSuccessProc = 0;
        private int scaleFailProc = 0;
        /// <summary>
        /// The last of -u, -d or -v wins; LogMsg also uses it to pick the verb word of the summary.
        /// </summary>
        private Process processType = Process.upload;
        /// <summary>
        /// Stays NONE unless a -f value matches a DATATYPE setting entry.
        /// </summary>
        private DATATYPE dataType = DATATYPE.ISHDRV_SCALEDATA_NONE;
        //セットアップ項目リスト
        private List<SETUP_DEF> listSetupDef = null;
        //SLPLink対応パラメーター
        private bool _slpLinkMode = false;
        /// <summary>
        /// Read by Main to decide whether to wait for a key before exiting.
        /// </summary>
        internal bool SlpLinkMode
        {
            get { return _slpLinkMode; }
        }
        /// <summary>
        /// Setup lines given inline after -slplink, split on '%'; read instead of scalesetup.txt in
        /// slplink mode.
        /// </summary>
        private string[] _scalSsetupInfo = null;
        //コンストラクタ
        public TeltavikDriver()
        {
            listSetupDef = new List<SETUP_DEF>();
            scaleSuccessProc = 0;
            scaleFailProc = 0;
        }

		/// <summary>
		/// セットアップ情報ファイルを読み込み、計量システムへの通信情報を格納
		/// </summary>
		/// <returns>成功時0を返却</returns>
		public int ReadSetupFile()
		{
			// Any exception while reading or storing, such as a missing file or a failed number or
			// IP parse in StoreSetupData, lands in the catch; lines stored before the failing one
			// stay in the list.
			try
			{
				if (_slpLinkMode)
				{
					// Each '%'-separated piece is stored as given; unlike the file path, blank
					// pieces and ';' lines are not filtered here, though a blank piece yields no
					// entry.
					foreach (string setupData in _scalSsetupInfo)
					{
						StoreSetupData(setupData);
						Console.WriteLine(setupData);
					}
				}
				else
                {
					// The file is looked up in the current working directory, not in the
					// executable's folder used for the data file and the log.
					string exeDirPath = Directory.GetCurrentDirectory();
					using (StreamReader sr = new StreamReader(exeDirPath + "\\scalesetup.txt"))
					{
						while (!sr.EndOfStream)
						{
							string readText = sr.ReadLine();
							// Blank lines and lines starting with ';' are skipped as comments; the
							// empty test runs first so Substring(0, 1) always has a character to
							// take.
							if (!string.IsNullOrEmpty(readText) && !readText.Substring(0, 1).Equals(";"))
								StoreSetupData(readText);
						}
					}
				}
			}
			catch
			{
				LogMsg((int)LOG.ISHDRV_STR_SETUPOPENERROR);
				return (int)LOG.ISHDRV_STR_SETUPOPENERROR;
			}
			// A run with no valid scale fails even if reading succeeded, e.g. a file whose only
			// line lacks a password.
			if (listSetupDef.Count == 0)
			{
				//セットアップファイルリストに文言無しの場合エラー終了
				LogMsg((int)LOG.ISHDRV_STR_SCALECOUNT_ERROR);
				return (int)LOG.ISHDRV_STR_SCALECOUNT_ERROR;
			}
			else
				return (int)ERROR_CODE.NORMAL;
		}

        /// <summary>
        /// コマンドラインを解析
        /// </summary>
        /// <param name="args"> アプリケーションのコマンドライン引数</param>
        /// <returns>成功時0を返却</returns>
        public int ParseCommandLine(string[] args)
        {
            // Holds the first failure status; the loop stops at the first argument that makes it
            // nonzero, so later arguments are not examined.
            int checkResult = (int)ERROR_CODE.NORMAL;
            // Counts operation options, and 99 marks an unknown option, so the final check passes
            // only when exactly one of -u, -d or -v was given.
            int pluralFlag = 0;
            bool dataCheckFlag = false;
            bool fileNameCheckFlag = false;


            //基本的に空の場合はエラー終了
            for (int argCount = 0; (argCount < args.Length) && checkResult == (int)ERROR_CODE.NORMAL; argCount++)
            {
                // An argument starting with '-' is an option chosen by its second character; any
                // other argument is taken as the data file name.
                if (args[argCount].Substring(0, 1).Equals("-"))
                {
                    switch (args[argCount].Substring(1, 1))
                    {
                        case "u":
                            processType = Process.upload;
                            pluralFlag++;
                            break;

                        case "d":
                            processType = Process.delete;
                            pluralFlag++;
                            break;
                        case "v":
                            processType = Process.download;
                            pluralFlag++;
                            break;

                        case "f":
                            // The type code follows -f directly, e.g. '-fABC' passes 'ABC'; a
                            // failed match stops the loop.
                            checkResult = GetIndicatorDataType(args[argCount].Replace("-f", string.Empty));
                            dataCheckFlag = true;
                            break;
                        case "s":
                            // -slplink carries the setup lines joined by '%'; any other -s option
                            // counts as unknown.
                            if (args[argCount].IndexOf("slplink") > -1)
                            {
                                _slpLinkMode = true;
                                // Removing '-slplink' leaves the inline setup text, split into one
                                // entry per scale.
                                _scalSsetupInfo = args[argCount].Replace("-slplink", string.Empty).Split('%');
                            }
                            else
                            {
                                pluralFlag = 99;
                            }
                            break;

                        //オプション指定无しの場合はエラーへ
                        default:
                            {
                                pluralFlag = 99;
                                break;
                            }
                    }
                }
                else
                {
                    // With several names the last one is kept, but each one is checked for
                    // existence as it is met.
                    originalFileName = args[argCount];
                    fileNameCheckFlag = true;
                    // Outside slplink mode the name is taken relative to the executable's folder,
                    // in slplink mode as given; since the flag is set within this same loop,
                    // -slplink must come before the file name for that to apply.
                    string dataPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\" + args[argCount];
					if (_slpLinkMode)
					{
						dataPath = originalFileName;
					}
                    if (!File.Exists(dataPath))
                    {
                        LogMsg((int)LOG.ISHDRV_STR_NOIMPORTFILE);
                        checkResult = (int)LOG.ISHDRV_STR_NOIMPORTFILE;
                    }
                }
            }

            //処理種類複数指定
            if ((pluralFlag != 1) || args.Length == 0 || dataCheckFlag == false || fileNameCheckFlag == false)
            {
                // This status replaces any earlier one: a missing file given as the first argument
                // stops the loop before -f is seen, so NOIMPORTFILE is logged but this status is
                // returned. Also e.g. '-u -d -fABC file' gives pluralFlag 2 and fails here.
                checkResult = (int)LOG.ISHDRV_STR_OPNOTSUPPORTED;
                LogMsg((int)LOG.ISHDRV_STR_OPNOTSUPPORTED);
            }
            return checkResult;
        }

        /// <summary>
        /// 計量システムにFTP通信を行う
        /// </summary>
        /// <returns>成功時0を返却</returns>
        public int FtpOperate()
        {
            int resultSts = (int)ERROR_CODE.NORMAL;

            // Receives the scale list built by ReadSetupFile, so that step must have run first.
            FtpOperate ftpOp = new FtpOperate( listSetupDef );

            // Carries the values ParseCommandLine stored into the fields.
            FtpOperatePara para = new FtpOperatePara();
            para.processType = processType;
            para.dataType = dataType;
            para.originalFileName = originalFileName;
            para.slpLinkMode = _slpLinkMode;
            FtpOperateRes res = ftpOp.DoAction( para );
            
            // The returned status becomes this method's result, and the counts are kept in fields
            // so LogMsg's summaries can print them.
            resultSts = res.sts;
			scaleSuccessProc = res.scaleSuccessProc;
			scaleFailProc = res.scaleFailProc;
            //ログ出力用に成功件数と失敗件数をグローバル変数にセットする
            if (scaleSuccessProc > 0)
			{
				// The per-operation line is logged only when at least one scale succeeded.
				if (processType == Process.upload)
				{
					LogMsg((int)LOG.ISHDRV_STR_LOGADDOP);
				}
				else if (processType == Process.delete)
				{
					LogMsg((int)LOG.ISHDRV_STR_LOGDELOP);
				}
				else if (processType == Process.download)
				{
					LogMsg((int)LOG.ISHDRV_STR_LOGDNLOP);
				}
			}
			// Any failed scale selects the error summary, which also prints the failure count;
			// otherwise the OK summary prints the success count.
			if(scaleFailProc > 0)
				LogMsg((int)LOG.ISHDRV_STR_IMPORTSUMMARY_ERROR);
			else
				LogMsg((int)LOG.ISHDRV_STR_IMPORTSUMMARY_OK);



            return resultSts;
        }

		/// <summary>
		/// ログファイル出力を行う（エラーログ用）
		/// </summary>
		/// <param name="sts"></param>
		public void LogMsg(int sts)
		{
			// An empty SETUP_DEF has null ScaleNo and ScaleName, so no scale number or name goes
			// into the message.
			LogMsg(sts, new SETUP_DEF(), null);
		}

		/// <summary>
		/// ログファイル出力を行う（エラーログ用）
		/// </summary>
		/// <param name="sts"></param>
		/// <param name="setupDef"></param>
		public void LogMsg(int sts, SETUP_DEF setupDef)
		{
			LogMsg(sts, setupDef, null);
		}

		/// <summary>
		/// ログファイル出力を行う（エラーログ用）
		/// </summary>
		/// <param name="sts"></param>
		/// <param name="str"></param>
		public void LogMsg(int sts, string str)
		{
			LogMsg(sts, new SETUP_DEF(), str);
		}


		/// <summary>
		/// ログファイル出力を行う（ログ出力全体）
		/// </summary>
		/// <param name="sts">ログにセットする文</param>
		public void LogMsg(int sts, SETUP_DEF setupDef, string str)
		{
			// The LOG value indexes the LOG_SENTENCE setting; the result is used as a format
			// string whose arguments are chosen by the switch below.
			string logStr = AldeLor.Properties.Settings.Default.LOG_SENTENCE[sts];
			string ipStr = string.Empty;
			string processStr = string.Empty;
			string scaleNo = string.Empty;

			// The verb word is used only by the two summary messages.
			if (processType == Process.upload)
				processStr = "additions";
			else if (processType == Process.delete)
				processStr = "deletions";
			else if (processType == Process.download)
				processStr = "download";

			// ログ出力に倍々の値を記載する処理追加 START UPDATE2015/09/03
			if (!string.IsNullOrEmpty(setupDef.ScaleNo) && int.Parse(setupDef.ScaleNo) > -1)
				scaleNo = "ScaleNo=" + setupDef.ScaleNo;

			if (!string.IsNullOrEmpty(setupDef.ScaleName))
				ipStr = setupDef.ScaleName;

			// Values not listed fall to default and log an empty string, e.g. ISHDRV_STR_EMPTY or
			// ISHDRV_STR_FTPCONNECTER.
			switch (sts)
			{
				case (int)LOG.ISHDRV_STR_LOGADDOP:
				case (int)LOG.ISHDRV_STR_LOGDELOP:
					// dataType indexes the DATATYPE setting and gives back the code matched by -f;
					// for NONE it gives entry 0, which GetIndicatorDataType overwrites before
					// logging a type error.
					logStr = string.Format(logStr, AldeLor.Properties.Settings.Default.DATATYPE[(int)dataType], originalFileName);
					break;
				case (int)LOG.ISHDRV_STR_LOGDNLOP:
					logStr = string.Format(logStr, AldeLor.Properties.Settings.Default.DATATYPE[(int)dataType]);
					break;
				case (int)LOG.ISHDRV_STR_DRIVEROPOK:
					logStr = string.Format(logStr, AldeLor.Properties.Settings.Default.VERSION_DEF);
					break;

				case (int)LOG.ISHDRV_STR_BADDATATYPE:
					// With a matched type this shows its code; with NONE it shows entry 0, i.e.
					// the rejected argument or 'empty'.
					logStr = string.Format(logStr, AldeLor.Properties.Settings.Default.DATATYPE[(int)dataType], scaleNo);
					break;
				case (int)LOG.ISHDRV_STR_NOIMPORTFILE:
					logStr = string.Format(logStr, originalFileName);
					break;
				case (int)LOG.ISHDRV_STR_SETUPOPENERROR:
					break;
				case (int)LOG.ISHDRV_STR_SYSTEMERROR:
					logStr = string.Format(logStr, scaleNo);
					break;
				case (int)LOG.ISHDRV_STR_IMPORTSUMMARY_ERROR:
					// Example: with 3 scales, 2 successes and 1 failure the arguments are 3, the
					// verb word, 2 and 1.
					logStr = string.Format(logStr, listSetupDef.Count, processStr, scaleSuccessProc, scaleFailProc);
					break;
				case (int)LOG.ISHDRV_STR_IMPORTSUMMARY_OK:
					logStr = string.Format(logStr, listSetupDef.Count, processStr, scaleSuccessProc);
					break;
				case (int)LOG.ISHDRV_STR_DRIVEROPNG:
                case (int)LOG.ISHDRV_STR_OPNOTSUPPORTED:
				case (int)LOG.ISHDRV_STR_SCALECOUNT_ERROR:
					break;
				default:
					logStr = string.Empty;
					break;
			}
            // ログ出力に倍々の値を記載する処理追加 END UPDATE2015/09/03

			// SLPLink対応 START UPDATE2015/07/20
            try
            {
			    //出力場所は固定
    			string logPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + "\\" + AldeLor.Properties.Settings.Default.LOGFILENAME;
				// In slplink mode the LOGFILENAME setting, possibly replaced by a setup entry at
				// index 0, is used as is, so a relative name resolves against the working
				// directory.
				if (_slpLinkMode)
					logPath = AldeLor.Properties.Settings.Default.LOGFILENAME;
    			// The file is opened for appending with the system default encoding and reopened
    			// for every message.
    			using (StreamWriter textWriter = new StreamWriter(logPath, true, Encoding.Default))
	    		{
		    		Console.WriteLine(logStr);
					// Normal mode writes an RFC1123-style timestamp and a blank separator line;
					// slplink mode writes one line with the general date-time format.
					if (!_slpLinkMode)
					{
                        textWriter.WriteLine(DateTime.Now.ToString("R") + " : " + logStr);
                        textWriter.WriteLine();
                    }
					else
						textWriter.WriteLine(DateTime.Now.ToString("G") + "  " + logStr);
				}
				// SLPLink対応 ENDUPDATE2015/07/20
            }
            catch (Exception ex)
            {
                // A logging failure is only reported on the console, so it never changes the
                // caller's status.
                Console.WriteLine("Failed to create log files." + ex.Message + "/" + ex.StackTrace.ToString());
                Console.WriteLine();
            }

        }

        /// <summary>
        /// データファイルの拡張子及び-fオプションを解析しデータ種類(enum)を格納する
        /// </summary>
        /// <param name="arg"> コマンドライン引数</param>
        /// <returns>成功時0を返却</returns>
        private int GetIndicatorDataType(string arg)
        {
            //データファイルに指定可能な拡張子の種類を格納する定義からループする
            for (int settingCount = 0; settingCount < AldeLor.Properties.Settings.Default.DATATYPE.Count; settingCount++)
            {
                //パラメーターの”-f”とデータファイルから作成した"**0CCCCC0"(**0CCCCC0で判定のため"-f"部は取り除済み)'**='はFREE要素のためFREEかそうでないかだけを propertiesの拡張子のカウント番地により、同じ-fオプション値から処理を振り分ける
                if (arg.Equals(AldeLor.Properties.Settings.Default.DATATYPE[settingCount]))
                {
                    // Each accepted index sets the DATATYPE member with the same number, e.g. a
                    // match at index 16 sets ISHDRV_SCALEDATA_ITEMDEF, whose value is 16.
                    switch (settingCount)
                    {
                        case 1:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_ITEM;
                            break;

                        case 2:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_MENUFACT;
                            break;

                        case 3:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_BLEND;
                            break;

                        case 4:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_TARE;
                            break;

                        case 5:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_OP;
                            break;

                        case 6:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE1;
                            break;

                        case 7:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE2;
                            break;

                        case 8:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE3;
                            break;

                        case 9:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE4;
                            break;

                        case 10:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE5;
                            break;

                        case 11:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_INST;
                            break;

                        case 16:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_ITEMDEF;
                            break;

                        case 17:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_MENUFACTDEF;
                            break;

                        case 18:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_BLENDDEF;
                            break;

                        case 19:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_TAREDEF;
                            break;

                        case 20:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_OPDEF;
                            break;

                        case 21:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE1DEF;
                            break;

                        case 22:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE2DEF;
                            break;

                        case 23:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE3DEF;
                            break;

                        case 24:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE4DEF;
                            break;

                        case 25:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FREE5DEF;
                            break;

                        case 26:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_INSTDEF;
                            break;
                        case 15:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_TRAN;
                            break;

                        case 12:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_FORMAT;
                            break;

                        case 13:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_LOGO;
                            break;


                        case 14:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_DATETIME;
                            break;

                        case 28:
                            dataType = DATATYPE.ISHDRV_SCALEDATA_DATETIMEDEF;
                            break;
						
                        //指定無しもしくは未サポートの場合はエラーへ
                        case 0:
                        // Indexes 0 and 27 are refused; writing 'empty' into entry 0 makes the
                        // type error message, which formats DATATYPE[(int)dataType], show that
                        // word while dataType is still NONE.
                        case 27:
                            {
                                AldeLor.Properties.Settings.Default.DATATYPE[0] = "empty";
                                LogMsg((int)LOG.ISHDRV_STR_BADDATATYPE);
                                return (int)LOG.ISHDRV_STR_BADDATATYPE;
                            }
                    }
                    // Returns on the first match, so a code listed twice resolves to its lower
                    // index.
                    return (int)ERROR_CODE.NORMAL;
                }
                // Once the last entry fails to match, entry 0 is overwritten with the argument so
                // the error message below shows the unknown code.
                if ((settingCount + 1) == AldeLor.Properties.Settings.Default.DATATYPE.Count)
                    AldeLor.Properties.Settings.Default.DATATYPE[0] = arg;
            }

            LogMsg((int)LOG.ISHDRV_STR_BADDATATYPE);
            return (int)LOG.ISHDRV_STR_BADDATATYPE;
        }

        /// <summary>
        /// セットアップファイルの記載から計量システムへの接続情報を格納
        /// </summary>
        /// <param name="setupData">セットアップファイルから取得した接続情報</param>
        private void StoreSetupData(string setupData)
        {
            // A line is comma-separated key=value parts, e.g. 'K1=a,K2=b'; key names come from the
            // SETUP_DEF setting list, and their position selects the field set below.
            string[] setupParts = setupData.Split(',');
            SETUP_DEF setupDef = new SETUP_DEF();
            setupDef = new SETUP_DEF();
            // int.MinValue marks a line with no scale number, so such a line is not stored.
            int scaleNo = int.MinValue;
			//DEFAULTポート番号はセットする
			setupDef.Port = AldeLor.Properties.Settings.Default.PORT;

            for (int setupPartsCnt = 0; setupPartsCnt < setupParts.Length; setupPartsCnt++)
            {
                for (int settuDefCount = 0; settuDefCount < AldeLor.Properties.Settings.Default.SETUP_DEF.Count; settuDefCount++)
                {
                    // A part matches when the text before '=' contains a listed name; the first
                    // matching name is used, and a part containing SOCKET in any letter case is
                    // ignored.
                    if (setupParts[setupPartsCnt].Split('=')[0].Contains(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount]) && !(setupParts[setupPartsCnt].ToUpper().Contains("SOCKET")))
                    {
                        // Index 5 sets the port. A non-numeric port entry keeps the default
                        // from settings.
                        switch (settuDefCount)
                        {
                            case 0:
                                // The value is the part with every 'key=' removed, e.g. 'K1=abc'
                                // gives 'abc'; index 0 replaces the log file name in settings, so
                                // later log lines go to that file.
                                AldeLor.Properties.Settings.Default.LOGFILENAME = setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty);
                                break;
                            case 1:
                                setupDef.ScaleName = setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty);
                                break;
                            case 2:
                                setupDef.ScaleNo = setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty);
                                // A non-numeric scale number throws here, and ReadSetupFile
                                // reports that as a setup read error.
                                scaleNo = int.Parse(setupDef.ScaleNo);
                                break;
                            case 3:
                                setupDef.ScaleType = setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty);
                                break;
                            case 4:
								// An invalid address throws here and likewise ends setup reading
								// with an error.
								setupDef.Ip = IPAddress.Parse(setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty));
                                break;
                            case 5:
                                try
                                {
                                    setupDef.Port = int.Parse(setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty));
                                }
                                catch
                                {
                                    //なにもしない(デフォルト値を使用する)
                                }
                                break;
                            case 6:
								setupDef.User = setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty);
                                break;
                            case 7:
                                setupDef.Password = setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty);
                                break;

                            case 8:
                                try
                                {
                                    // Timeouts are given in seconds and stored in milliseconds,
                                    // e.g. 5 becomes 5000; they are shared settings, so the last
                                    // line that sets one applies to every scale.
                                    AldeLor.Properties.Settings.Default.CONNECTION_TIMEOUT = (int.Parse(setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty)) * 1000);
                                }
                                catch
                                {
                                    //なにもしない(デフォルト値を使用する)
                                }
                                break;
                            case 9:
                                try
                                {
                                    AldeLor.Properties.Settings.Default.ANSWERCHECK_TIMEOUT = (int.Parse(setupParts[setupPartsCnt].Replace(AldeLor.Properties.Settings.Default.SETUP_DEF[settuDefCount] + "=", string.Empty)) * 1000);
                                }
                                catch
                                {
                                    //なにもしない(デフォルト値を使用する)
                            }
                                break;
                        }
                        // Stops the key search for this part at the first matching name.
                        break;
                    }
                }
            }
            // A line needs at least two parts, so one holding a single key, such as only the log
            // file entry, changes settings but adds no scale.
            if(setupParts.Length > 1)
            {
                // ScaleNo must be zero or more; Port is not checked because it always holds at
                // least the default.
                if (scaleNo > -1 && !string.IsNullOrEmpty(setupDef.ScaleName) && !string.IsNullOrEmpty(setupDef.ScaleType) && setupDef.Ip != null && !string.IsNullOrEmpty(setupDef.User) && !string.IsNullOrEmpty(setupDef.Password))
                {
                    listSetupDef.Add(setupDef);
                }
            }
        }
    }
}
