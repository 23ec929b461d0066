using System;
using Publics.Share.Util;

namespace Publics.Share.WM.Util
{
    /// <summary>
    /// 医療機関向け(WM)の業務例外: CommException のメッセージ表示とログ出力をそのまま使います。
    /// </summary>
    public class WMException : CommException
    {
        public WMException(Exception inner, string addInfo = "")
            : base(inner, addInfo)
        {
        }

        public WMException(string messageId, string[] messageSub, Exception inner, string addInfo = "")
            : base(messageId, messageSub, inner, addInfo)
        {
        }
    }
}
