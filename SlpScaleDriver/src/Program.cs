/*
 * Runs a command-line text import into the scale system's data tables. Main creates the shared
 * client and the event log, checks the argument count and hands an importtextfile command to
 * importText. importText turns the options into an SlpSetupImport, checks the file and the
 * SlpMain.cfg setup, logs in, opens the database and runs TextImport.DoImport. Main decides
 * whether the executable is named MT800 and stores that in a static flag, which importText later
 * reads to decide which replace imports to refuse. Main's finally block logs an end message, and
 * its catch swallows any exception that reaches it.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.SlpScaleDriver
{
    class Program
    {
        /// <summary>
        /// Fixed credentials: the user name is also stored as m_sUserName before both values are
        /// passed to UserLogin.
        /// </summary>
        const string LOGIN_USERNAME = "Administrator";
        const string LOGIN_PASSWORD = "<LOGIN_PASSWORD>";
        /// <summary>
        /// Created at the start of Main and then used by importText for setup loading, login,
        /// database access and the import; its static m_EventLog is where every message in this
        /// file is written.
        /// </summary>
        static SlpClient m_SlpClient;
        /// <summary>
        /// Set when the executable's file name, without extension and in any case, is MT800;
        /// importText then allows replace imports for PLU data only, while otherwise replace is
        /// refused for every table.
        /// </summary>
        static bool m_bIsSilkVersion;
        
        static void Main(string[] args)
        {
            m_SlpClient = new SlpClient();
            try
            {
                string logname = "SlpCmdLog.txt";
                // For example, MT800.exe or mt800.exe matches, and the replace below turns
                // SlpCmdLog.txt into MT800CmdLog.txt.
                if (Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath).ToUpper() == "MT800")
                {
                    logname = logname.Replace("Slp", "MT800");
                    m_bIsSilkVersion = true;
                }

                // The log must exist before anything else is logged; its keep-days value comes
                // from the freshly constructed client.
                SlpClient.m_EventLog = new SlpEventLog(logname, m_SlpClient.m_nEventLogKeepDays);                
                SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("TextImportStart"));

                // Accepts three to six arguments: the command, at least one option and the file
                // path, as in importtextfile -fplu items.txt; at most four options fit before the
                // path.
                if (args.Length <= 2 || args.Length >= 7)
                {
                    SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("InvalidOption"));
                    return;
                }

                // The command is matched case-insensitively; any other command passes the count
                // check and only logs the start and end messages.
                if (args[0].ToLower() == "importtextfile")
                {
                    importText(args);
                }
            }
            catch
            {
                // Any exception escaping setup or import is dropped here, so the process reports
                // nothing beyond what was already logged.
                ;//do nothing
            }
            finally
            {
                // Runs on every path, including the early return for a bad argument count.
                SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("TextImportEnd"));
            }
        }

        /// <summary>
        /// Parses options, validates the file and configuration, then logs in and imports; the
        /// checked failures log a message and return instead of throwing.
        /// </summary>
        private static void importText(string[] param)
        {
            //オプション
            int nOptionPos = 1;

            //返値用インスタンス  
            SlpSetupImport formObj = new SlpSetupImport();
                       
            // Defaults that apply when no option overrides them: update, comma-separated text and
            // Unicode descriptions, with the result also sent to the scales.
            formObj.m_bSendToScales = true;
            formObj.m_TextImportOpType = DataOpType.Update;
            formObj.m_TextFormat = TextFormat.comma;
            formObj.m_DescTextFormat = DescTextFormat.Unicode;


            //check option
            for (int i = 1; i < (param.Length - 1); i++)
            {
                // Options are matched on their first two characters only, so a shorter argument is
                // rejected outright, and -update works the same as -u.
                if (param[nOptionPos].Length < 2)
                {
                    SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("InvalidOption"));
                    return;
                }

                string optionValue = param[nOptionPos].Substring(0, 2).ToLower();

                // The loop runs Length-2 times and reads only positions before the last argument,
                // so the last argument is never taken as an option. A recognized option advances
                // nOptionPos; one matching no case does not, so later passes re-read it and it
                // ends up as the file path.
                switch (optionValue)
                {
                    case "-u":
                        formObj.m_TextImportOpType = DataOpType.Update;
                        nOptionPos++;
                        break;
                    case "-e":
                        formObj.m_TextImportOpType = DataOpType.REPLACE;
                        nOptionPos++;
                        break;
                    case "-a":
                        formObj.m_TextImportOpType = DataOpType.Add;
                        nOptionPos++;
                        break;
                    case "-d":
                        formObj.m_TextImportOpType = DataOpType.Delete;
                        nOptionPos++;
                        break;
                    case "-c":
                        formObj.m_TextFormat = TextFormat.comma;
                        nOptionPos++;
                        break;
                    case "-t":
                        formObj.m_TextFormat = TextFormat.tab;
                        nOptionPos++;
                        break;
                    case "-h":
                        formObj.m_DescTextFormat = DescTextFormat.CommaPrefix;
                        nOptionPos++;
                        break;
                    case "-n":
                        formObj.m_DescTextFormat = DescTextFormat.Unicode;
                        nOptionPos++;
                        break;
                    case "-q":
                        formObj.m_DescTextFormat = DescTextFormat.QuotationMark;
                        nOptionPos++;
                        break;
                    case "-f":
                        // The table name follows -f with no space, so -fFreeMsg3 becomes freemsg3
                        // after lowering.
                        string strOption = param[nOptionPos].Substring(2);
                        nOptionPos++;
                        switch (strOption.ToLower())
                        {
                            case "plu":
                                formObj.m_nImportData = (int)SlpDataTableId.PLU;
                                break;
                            case "exmsg":
                                formObj.m_nImportData = (int)SlpDataTableId.ExtraMsg1;
                                break;
                            case "exmsg2":
                                formObj.m_nImportData = (int)SlpDataTableId.ExtraMsg2;
                                break;
                            case "exmsg3":
                                formObj.m_nImportData = (int)SlpDataTableId.ExtraMsg3;
                                break;
                            case "freemsg1":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg1;
                                break;
                            case "freemsg2":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg2;
                                break;
                            case "freemsg3":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg3;
                                break;
                            case "freemsg4":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg4;
                                break;
                            case "freemsg5":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg5;
                                break;
                            case "freemsg6":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg6;
                                break;
                            case "freemsg7":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg7;
                                break;
                            case "freemsg8":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg8;
                                break;
                            case "freemsg9":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg9;
                                break;
                            case "freemsg10":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg10;
                                break;
                            case "freemsg11":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg11;
                                break;
                            case "freemsg12":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg12;
                                break;
                            case "freemsg13":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg13;
                                break;
                            case "freemsg14":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg14;
                                break;
                            case "freemsg15":
                                formObj.m_nImportData = (int)SlpDataTableId.FreeMsg15;
                                break;
                            case "keyboard":
                                formObj.m_nImportData = (int)SlpDataTableId.Keyboard;
                                break;
                            case "uni3prst_bench":
                                formObj.m_nImportData = (int)SlpDataTableId.Uni3SelfPresets;
                                break;
                            case "uni3prst_hang":
                                formObj.m_nImportData = (int)SlpDataTableId.Uni3Presets;
                                break;
                            case "scroll":
                                formObj.m_nImportData = (int)SlpDataTableId.ScrollMsg;
                                break;
                            default:
                                // An unknown table name ends the import before any file or setup
                                // check is made.
                                SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("DataTypeNoSet"));
                                return;
                        }
                        break;
                }

            }

            // For example, importtextfile -fplu -t items.txt has Length 4; two passes consume
            // -fplu and -t, leaving nOptionPos at 3, which is the path.
            string FilePath = param[nOptionPos];

            //ファイルのパスチェック
            FileInfo fileInfo = new FileInfo(FilePath);
            if (fileInfo.Exists)
            {
                formObj.m_sFilePath = FilePath;
            }
            else
            {
                // A missing path that starts with a dash is an option the loop did not consume, so
                // it is reported as an invalid option rather than a missing file.
                if (FilePath.Length > 0 && FilePath.Substring(0, 1) == "-")
                {
                    SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("InvalidOption"));
                    return;
                }

                SlpClient.m_EventLog.LogMessage(ResourceManage.GetString("FileNotFind"));
                return;
            }


            //SlpMain.cfg file existance check
            string file_cfg = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\SlpMain.cfg";
            // The configuration comes from SlpMain.cfg in the application base directory. These
            // early exits call ClientUtils.Shutdown themselves because they return before the try
            // whose finally shuts the client down.
            SlpErrCode err = ClientUtils.CheckClientSetup(m_SlpClient, file_cfg);
            //Profile file check NG
            if (err != SlpErrCode.OK)
            {
                ClientUtils.ShowErrorMessage(err);
                ClientUtils.Shutdown();
                return;
            }

            //Load SlpMain.cfg file
            err = m_SlpClient.LoadSetup(file_cfg);
            if (err != SlpErrCode.OK)
            {
                // Error text reported by the client takes precedence over the generic message for
                // the code.
                if (m_SlpClient.m_sLastError != "")
                {
                    Console.Write(m_SlpClient.m_sLastError);
                }
                else
                {
                    ClientUtils.ShowErrorMessage(err);
                }
                ClientUtils.Shutdown();
                return;
            }

            //インポート処理
            err = SlpErrCode.OK;
            int nErrPos = -1;
            // err starts as OK, so the finally below prints nothing unless a check or the import
            // sets a failure code.
            try
            {

                //WebForm.Initializeに相当する処理
                bool bIsServerMode = false;
                // The startup runs in this order: initialize, enable database support, create the
                // local setup and user name, make sure a server setup exists, log in, reset table
                // layouts and open the database; TextImport is built only after all of that.
                m_SlpClient.WebFormInitialize(out bIsServerMode);
                //DBサーバ使用
                m_SlpClient.EnableDbSupport = true;

                //ローカルプロパティセットアップ情報作成
                SlpApp.theApp.theSetup = new SlpSetup();

                //ユーザー名設定
                m_SlpClient.m_sUserName = LOGIN_USERNAME;

                //サーバセットアップ作成
                if (m_SlpClient.m_SetupServer == null)
                {
                    m_SlpClient.m_SetupServer = new SetupServer();
                }

                //ログイン処理
                m_SlpClient.UserLogin(LOGIN_USERNAME, LOGIN_PASSWORD, true);

                //各テーブルのレイアウト情報を格納する配列リセット
                m_SlpClient.m_aTables = new ArrayList();

                //DB Open
                m_SlpClient.OpenDb(0);
                ArrayList resultKeyCodeList = new ArrayList();
                ArrayList appPluList = new ArrayList();

                //インポート処理準備
                TextImport textImport = new TextImport(m_SlpClient, formObj);


                //【食品加重】インポート可能機能チェック（名称入力時）
                if (m_bIsSilkVersion)
                {
                    //PLU以外の置換はインポートしない
                    if (formObj.m_TextImportOpType == DataOpType.REPLACE)
                    {
                        // On MT800, replace is accepted only for PLU data; for any other table err
                        // is set, which skips DoImport below.
                        if (formObj.m_nImportData != (int)SlpDataTableId.PLU)
                        {
                            err = SlpErrCode.OperationNotSupported;
                            string nTable = string.Format("specified import data is not support this operation. [Data]={0}, [Operation]={1}", SlpUtils.GetSlpDataTableName((SlpDataTableId)formObj.m_nImportData), SlpUtils.GetDataOpTypeName(formObj.m_TextImportOpType));
                            SlpClient.m_EventLog.LogError(nTable);
                        }
                    }

                }
                //【生鮮Textインポート機能】
                else
                {
                    //置換はインポートしない
                    if (formObj.m_TextImportOpType == DataOpType.REPLACE)
                    {
                        // Outside MT800, replace is refused for every table.
                        err = SlpErrCode.OperationNotSupported;
                        string nOpType = string.Format("specified import operation is not supported. [Operation]={0}", SlpUtils.GetDataOpTypeName(formObj.m_TextImportOpType));
                        SlpClient.m_EventLog.LogError(nOpType);
                    }

                }

                //インポート可能機能の場合、インポート実行
                if (err == SlpErrCode.OK)
                {
                    // The parsed options reach DoImport through formObj, which was given to the
                    // TextImport constructor.
                    err = textImport.DoImport(out nErrPos, null, false, out resultKeyCodeList, out appPluList);
                }

                //書式エラーはログに出力
                if ((int)err == (int)SlpErrCode.TextFormatError)
                {
                    // Format errors get an extra log line, and the code is still printed to the
                    // console by the finally block.
                    SlpClient.m_EventLog.LogError(ResourceManage.GetString("TextFormatError"));
                }

                // Returning here still runs the finally block, which prints any error and shuts
                // the client down.
                return;
            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown, so Main's catch never sees it; if it
                // happened before any check set err, the finally block prints nothing to the
                // console.
                SlpClient.m_EventLog.LogException(ex);
                SlpClient.m_EventLog.LogError(ResourceManage.GetString("ImportErrorEnd"));
                return;
            }
            finally
            {
                if (err != SlpErrCode.OK)
                {
                    Console.Write(SlpUtils.GetErrorMessage(err));
                }
                // The session ends with the driver, and with it the setup event handler it left on
                // the server, which would fail the server's next setup change once the driver is gone.
                m_SlpClient.Shutdown();
            }
        }
    }
}
