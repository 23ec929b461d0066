using System;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// テキストインポート例外クラス
    /// </summary>
    public class TextImportException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sMsg">メッセージ</param>
        public TextImportException(string sMsg) : base(sMsg) { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sMsg">メッセージ</param>
        /// <param name="nLineNo">行番号</param>
        /// <param name="sLine">行テキスト</param>
        public TextImportException(string sMsg, int nLineNo, string sLine) : base(sMsg)
        {
            // The message-only constructor leaves CurrentLineNo at 0 and CurrentLine null, so
            // callers reporting the position should treat 0 as no line known.
            CurrentLineNo = nLineNo;
            CurrentLine = sLine;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sMsg">メッセージ</param>
        /// <param name="ex">例外オブジェクト</param>
        /// <param name="nLineNo">行番号</param>
        /// <param name="sLine">行テキスト</param>
        public TextImportException(string sMsg, Exception ex, int nLineNo, string sLine) : base(sMsg, ex)
        {
            // The underlying error is kept as InnerException, while the line number and text are
            // stored as given; nothing here checks them, and both properties stay settable after
            // construction.
            CurrentLineNo = nLineNo;
            CurrentLine = sLine;
        }
        /// <summary>
        /// 行番号
        /// </summary>
        public int CurrentLineNo { get; set; }
        /// <summary>
        /// 行テキスト
        /// </summary>
        public string CurrentLine { get; set; }
    }
}
