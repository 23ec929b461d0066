/*
 * Carries an error as an exception together with an optional message ID, substitution values and
 * extra text, and reports it in one place. Each constructor resets the fields and calls initObj,
 * which starts the extra text and creates a LogComposer with the current function and user IDs.
 * SetAddInfo and the SetAddInfo* helpers append caller-labelled dumps of check objects, data rows
 * or reader rows to that text. OutputErrInfo shows the message in a RichTextBox (one overload
 * only), logs the message ID, then logs the full exception with the extra text, and catches any
 * failure of its own.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using static Publics.Share.Util.Common;
using static Publics.Share.Util.FormatCheckMod;

namespace Publics.Share.Util
{
    public class CommException : Exception
    {
        /// <summary>
        /// The message ID is used for both the screen line and the message log; it stays empty when
        /// none was given.
        /// </summary>
        protected string m_messageIdValue;         // メッセージID値
        protected string[] m_messageSubValue;      // メッセージ差込値
        protected string m_addInfoValue;           // その他情報値
        /// <summary>
        /// Created in initObj with the function and user IDs current at construction time.
        /// </summary>
        protected LogComposer m_logs;          // ログオブジェクト

        // メッセージIDプロパティ
        public virtual string messageId
        {
            get
            {
                return m_messageIdValue;
            }
        }

        // メッセージ差込値プロパティ
        public virtual string[] MessageSub
        {
            get
            {
                return m_messageSubValue;
            }
        }

        // 追加情報プロパティ
        public virtual string AddInfo
        {
            get
            {
                return m_addInfoValue;
            }

            // Empty values are ignored, so assigning an empty string never clears text that has
            // already been gathered.
            set
            {
                if (isEmpty(value) == false)
                {
                    m_addInfoValue = value;
                }
            }
        }

        // コンストラクタ
        public CommException(string exMessage, Exception inner, string addInfo = "")
            : base(exMessage, inner)
        {
            // 初期化
            m_messageIdValue = "";
            m_messageSubValue = null;
            m_addInfoValue = "";

            // 初期処理
            initObj(addInfo);
        }

        /// <summary>
        /// Used when only the inner exception is known; the fixed text is what Exception.Message
        /// returns.
        /// </summary>
        public CommException(Exception inner, string addInfo = "")
            : base("想定外のエラーが発生しました。", inner)
        {
            // 初期化
            m_messageIdValue = "";
            m_messageSubValue = null;
            m_addInfoValue = "";

            // 初期処理
            initObj(addInfo);
        }

        /// <summary>
        /// setMessageID runs before initObj; an empty messageId leaves both the ID and the subs
        /// unset.
        /// </summary>
        public CommException(string messageId, string[] messageSub, Exception inner, string addInfo = "")
            : base("想定外のエラーが発生しました。", inner)
        {
            // 初期化
            m_messageIdValue = "";
            m_messageSubValue = null;
            m_addInfoValue = "";

            // メッセージIDとメッセージ差込値設定
            setMessageID(messageId, messageSub);

            // 初期処理
            initObj(addInfo);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected void initObj(string addInfo)
        {
            // 追加情報初期値の改行付与
            AddInfo = addInfo + "\r\n";

            // ログオブジェクト設定
            m_logs = new LogComposer();
            // 機能ID設定
            m_logs.FuncId = CommInfo.FuncID;
            // ユーザID設定
            m_logs.UserId = CommInfo.UserID;
        }

        /// <summary>
        /// 同時に設定すべきプロパティを１つのメソッドにしまとめることも可能
        /// </summary>
        /// <param name="messageId"></param>
        /// <param name="subs"></param>
        protected void setMessageID(string messageId, string[] subs)
        {
            // The ID and subs are stored together and only when an ID is given, so subs are never
            // kept without an ID.
            if (!Common.isEmpty(messageId))
            {
                m_messageIdValue = messageId;
                m_messageSubValue = subs;
            }
        }

        /// <summary>
        /// 例外時詳細情報をログ出力
        /// </summary>
        protected virtual void loggingExceptionInfo()
        {
            // The logged block is the full Exception.ToString output (type, message, stack trace
            // and inner exceptions), then the gathered extra text under its own header when it is
            // non-empty, then a closing rule. It is all written through the LogComposer created in
            // initObj.
            string log_str = "";

            try
            {
                // 例外情報ヘッダ--
                log_str = log_str + "【ExceptionInformation】-------------------------------------------------------------------------------------------------------\r\n";
                log_str = log_str + this.ToString() + "\r\n";

                // 追加情報ヘッダ
                if (!Common.isEmpty(m_addInfoValue))
                {
                    log_str = log_str + "<AddInformation>--------------------------------------------------------------------------------------------------------------------------------------\r\n";
                    log_str = log_str + m_addInfoValue;
                }

                // 例外情報フッター
                log_str = log_str + "-----------------------------------------------------------------------------------------------------------------------------------------------------";

                // ログ出力
                m_logs.Log(log_str);
            }
            catch (Exception ex)
            {
                // Rethrown as it is, so that OutputErrInfo's handler reports the failure.
                throw;
            }
        }

        protected void loggingMsg(string messageId, string[] messageSub)
        {
            // メッセージログ出力
            try
            {
                if (!Common.isEmpty(messageId))
                {
                    // A new LogComposer writes the message-ID log on each call; nothing is written
                    // when there is no ID.
                    var composer = new LogComposer();
                    composer.MsgLog(messageId, messageSub);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Always appends to the box rather than replacing its contents. Without a message ID it
        /// falls back to MWMA9999E with a fixed substitution text, so the user still sees a line.
        /// </summary>
        protected void setDispMsg(ref RichTextBox rtbMessage)
        {
            // dispMsg（ RichTextBox2行分 ）を設定
            var commErr = new CommErr();
            try
            {
                if (!Common.isEmpty(m_messageIdValue))
                {
                    commErr.setErrorMsg(commErr.setErrorObject(m_messageIdValue, new err_check_object(), m_messageSubValue), rtbMessage, true);
                }
                else
                {
                    commErr.setErrorMsg(commErr.setErrorObject("MWMA9999E", new err_check_object(), new string[] { "処理中に想定外のエラ－が発生しました。ログを参照し、" }), rtbMessage, true);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                commErr = null;
            }
        }

        /// <summary>
        /// 追加情報
        /// </summary>
        /// <param name="addInfo"></param>
        public void SetAddInfo(string addInfo)
        {
            // 呼出先メソッド情報取得
            MethodBase stackFrame = new StackFrame(1).GetMethod();

            // StackFrame(1) is the method that called SetAddInfo, so each entry is headed
            // 【Namespace.Type.Method】 of that caller.
            string addInfoHeadder = "【" + stackFrame.DeclaringType.FullName
                + "." + stackFrame.Name + "】" + "\r\n";

            if (!Common.isEmpty(addInfo))
            {
                // Writes the field directly, appending after the text initObj started; an empty
                // addInfo adds nothing, not even the header.
                m_addInfoValue += addInfoHeadder + addInfo + "\r\n";
            }
        }

        /// <summary>
        /// Adds one line: the caller header, then CheckId, CheckName and CheckValue in brackets,
        /// with empty values shown as [], then etcInfo on its own line when given. Any failure
        /// while building drops the whole line and clears the VB error state instead of throwing.
        /// </summary>
        public void SetAddInfoErrChkObj(err_check_object errChkObj, string etcInfo = "")
        {
            string addInfo = "";

            try
            {
                string checkId = Conversions.ToString(Interaction.IIf(Common.isEmpty(errChkObj.CheckId), "", errChkObj.CheckId));
                string checkName = Conversions.ToString(Interaction.IIf(Common.isEmpty(errChkObj.CheckName), "", errChkObj.CheckName));
                string checkValue = Conversions.ToString(Interaction.IIf(Common.isEmpty(errChkObj.CheckValue), "", errChkObj.CheckValue));

                // 呼出先メソッド情報取得
                MethodBase stackFrame = new StackFrame(1).GetMethod();

                addInfo = addInfo + "【" + stackFrame.DeclaringType.FullName + "." + stackFrame.Name + "】" + "-- errCheckObject -- ";

                addInfo = addInfo + " *CheckId：[" + checkId + "] ";
                addInfo = addInfo + " *CheckName：[" + checkName + "] ";
                addInfo = addInfo + " *CheckValue：[" + checkValue + "] ";
                addInfo += "\r\n";

                if (!Common.isEmpty(etcInfo))
                {
                    addInfo += etcInfo + "\r\n";
                }
            }
            catch (Exception ex)
            {
                addInfo = "";
                ProjectData.ClearProjectError();
            }
            AddInfo += addInfo;

        }

        /// <summary>
        /// Writes a list header, or empty placeholders for a null or empty list, then etcInfo, and
        /// only afterwards one SetAddInfoErrChkObj line per element. Those element lines are headed
        /// with SetAddInfoErrChkObjList, since that is the caller one frame up from
        /// SetAddInfoErrChkObj. Example: a list of two elements gives a header line followed by two
        /// bracketed lines.
        /// </summary>
        public void SetAddInfoErrChkObjList(List<err_check_object> checkObjectList, string etcInfo = "")
        {
            string addInfo = "";
            bool initChkFlg = false;
            try
            {
                // 呼出先メソッド情報取得
                MethodBase stackFrame = new StackFrame(1).GetMethod();

                addInfo = addInfo + "【" + stackFrame.DeclaringType.FullName + "." + stackFrame.Name + "】" + "-- errCheckObjectList -- ";

                if (Common.isEmpty(checkObjectList) || checkObjectList.Count == 0)
                {
                    addInfo += " *CheckId：[] ";
                    addInfo += " *CheckName：[] ";
                    addInfo += " *CheckValue：[] ";
                }
                else
                {
                    initChkFlg = true;
                }
                addInfo += "\r\n";

                if (!Common.isEmpty(etcInfo))
                {
                    addInfo += etcInfo + "\r\n";
                }
            }
            catch (Exception ex)
            {
                addInfo = "";
                ProjectData.ClearProjectError();
            }
            AddInfo += addInfo;

            // The element loop sits outside the try, so the header is appended first; initChkFlg
            // is set only when the list has items.
            if (initChkFlg == true)
            {
                for (int i = 0, loopTo = checkObjectList.Count - 1; i <= loopTo; i++)
                {
                    SetAddInfoErrChkObj(checkObjectList[i]);
                }
            }
        }

        /// <summary>
        /// Skipped for a null row or for a table with no columns.
        /// </summary>
        public void SetAddInfoDR(DataRow dr, string etcInfo = "")
        {
            if (!(Common.isEmpty(dr) || dr.Table.Columns.Count == 0))
            {
                string addInfo = "";

                try
                {
                    // 呼出先メソッド情報取得
                    MethodBase stackFrame = new StackFrame(1).GetMethod();

                    addInfo = addInfo + "【" + stackFrame.DeclaringType.FullName + "." + stackFrame.Name + "】" + "*DataTableName：[" + dr.Table.TableName + "]\r\n";

                    for (int columnNumber = 0, loopTo = dr.Table.Columns.Count - 1; columnNumber <= loopTo; columnNumber++)
                    {
                        // Columns are numbered from 1 in table order; a row with ID=5 and NAME=A
                        // gives "1.ID：[5] 2.NAME：[A] ". A DBNull value prints as [].
                        addInfo = addInfo + checked((columnNumber + 1).ToString() + ".") + dr.Table.Columns[columnNumber].ColumnName + "：[" + dr[columnNumber].ToString() + "] ";
                    }
                    addInfo += "\r\n";

                    if (!Common.isEmpty(etcInfo))
                    {
                        addInfo += etcInfo + "\r\n";
                    }
                }
                catch (Exception ex)
                {
                    addInfo = "";
                    ProjectData.ClearProjectError();
                }
                AddInfo += addInfo;
            }
        }

        /// <summary>
        /// Runs only for a non-null, open reader that has rows, and prints the row the reader is
        /// currently on; it does not call Read.
        /// </summary>
        public void SetAddInfoOraReader(System.Data.OracleClient.OracleDataReader oraReader, string etcInfo = "")
        {
            if (!(Common.isEmpty(oraReader)) && oraReader.IsClosed == false && oraReader.HasRows)
            {
                string addInfo = "";

                try
                {
                    // 呼出先メソッド情報取得
                    MethodBase stackFrame = new StackFrame(1).GetMethod();

                    addInfo = addInfo + "【" + stackFrame.DeclaringType.FullName + "." + stackFrame.Name + "】" + "*ResaultTable：\r\n";

                    for (int fieldNumber = 0, loopTo = oraReader.FieldCount - 1; fieldNumber <= loopTo; fieldNumber++)
                    {
                        // Fields are numbered from 1, as in SetAddInfoDR. If GetValue throws, for
                        // instance before the first Read, the catch discards the whole block.
                        addInfo = addInfo + checked((fieldNumber + 1).ToString() + ".") + oraReader.GetName(fieldNumber) + "：[" + oraReader.GetValue(fieldNumber).ToString() + "] ";
                    }
                    addInfo += "\r\n";

                    if (!Common.isEmpty(etcInfo))
                    {
                        addInfo += etcInfo + "\r\n";
                    }
                }
                catch (Exception ex)
                {
                    addInfo = "";
                    ProjectData.ClearProjectError();
                }
                AddInfo += addInfo;
            }
        }

        /// <summary>
        /// エラ－情報出力（共通ハンドル処理）
        /// </summary>
        /// <param name="rtbMessage"></param>
        /// <param name="msgLogFlg"></param>
        public virtual void OutputErrInfo(ref RichTextBox rtbMessage, bool msgLogFlg = true)
        {
            // The order is: screen message, then the message-ID log when msgLogFlg is true, then
            // the exception log. Any failure, including rethrows from those steps, is shown in a
            // critical message box with the stored ID and the exception text instead of reaching
            // the caller.
            try
            {

                // 確認画面メッセージ設定
                setDispMsg(ref rtbMessage);

                if (msgLogFlg)
                {
                    // ログ出力
                    loggingMsg(m_messageIdValue, m_messageSubValue);
                }

                // ログ
                loggingExceptionInfo();
            }
            catch (Exception ex)
            {
                string errMsg = "エラ－情報出力中に例外が発生しました。システム管理者にご連絡ください。\r\n";
                errMsg = errMsg + "ExceptionInformation：\r\n" + "SetMessageId：" + m_messageIdValue + "\r\n" + "StuckTrace：" + ex.ToString();
                Interaction.MsgBox(errMsg, MsgBoxStyle.Critical, "");
            }
        }

        /// <summary>
        /// Works like the RichTextBox overload but writes no screen message, only the two logs.
        /// </summary>
        public virtual void OutputErrInfo(bool msgLogFlg = true)
        {
            try
            {

                if (msgLogFlg)
                {
                    // ログ出力
                    loggingMsg(m_messageIdValue, m_messageSubValue);
                }

                // ログ
                loggingExceptionInfo();
            }
            catch (Exception ex)
            {
                string errMsg = "エラ－情報出力中に例外が発生しました。システム管理者にご連絡ください。\r\n";
                errMsg = errMsg + "ExceptionInformation：\r\n" + "SetMessageId：" + m_messageIdValue + "\r\n" + "StuckTrace：" + ex.ToString();
                Interaction.MsgBox(errMsg, MsgBoxStyle.Critical, "");
            }
        }
    }
}
