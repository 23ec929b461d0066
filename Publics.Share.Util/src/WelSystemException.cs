/*
 * An exception type whose constructors report the error as a side effect. The three-argument
 * constructor shows an alert for the message id and substitutions, then logs the id, the
 * substitutions and the full text of the inner exception. The string and Exception constructors
 * lead into it by building further instances, using the id "MWMA9999E" and the message as the
 * single substitution.
 */
using System;

namespace Publics.Share.Util
{

    // ==========================================================
    // ClassName    :WelSystemException
    // Description  :PGスタック
    // Version      :1.0
    // Create Date  :2009/01/15
    // ==========================================================
    public class WelSystemException : System.Exception
    {
        /// <summary>
        /// システムエラーを表示する
        /// </summary>
        /// <param name="message">システムエラー内容</param>
        /// <remarks></remarks>
        public WelSystemException(String message)
        {
            // The plain message is wrapped in an Exception so that it can go through the Exception
            // overload.
            Exception ex = new Exception(message);
            WelSystemException werr = new WelSystemException(ex);
        }

        /// <summary>
        /// システムエラーを表示する
        /// </summary>
        /// <param name="inner">システムエラー内容</param>
        /// <remarks></remarks>
        public WelSystemException(Exception inner)
        {


            // This fallback text is used only when Common.isEmpty reports the inner message as
            // empty. inner must not be null, because its Message is read directly.
            String wMessage = "システムエラーが発生しました。";

            if ((!Common.isEmpty(inner.Message)))
            {
                wMessage = inner.Message;
            }

            string[] subs = { wMessage };
            // This id is the same value as MessageIdConstants.SYSTEM_ERROR_MESSAGE_ID.
            WelSystemException werr = new WelSystemException("MWMA9999E", inner, subs);
        }

        /// <summary>
        /// System内でのException発生時の、
        /// Exceptionが発生したPGのエラー行がわからないの問題をカバーする共通メソッド。
        /// </summary>
        /// <param name="msgId">メッセージID</param>
        /// <param name="inner">発生した例外</param>
        /// <param name="subs">メッセージの置換文字列</param>
        /// <remarks>
        /// メッセージを表示し、引数で渡された例外の内容をエラーログに出力する。
        /// </remarks>
        public WelSystemException(String msgId, Exception inner, string[] subs = null)
        {

            // The logger is created before the alert, but it is written to only after
            // Common.alertMsg returns.
            LogComposer plog = new LogComposer();

            //
            //取得したException情報により、エラーログを作成
            //
            Common.alertMsg(msgId, subs);
            // Exception.ToString includes the type, message and stack trace, which helps locate
            // the line that failed.
            string detail = inner.ToString();
            plog.MsgLog(msgId, subs, detail);
        }
    }
}
