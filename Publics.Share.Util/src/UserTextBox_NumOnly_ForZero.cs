using System;

namespace Publics.Share.Util
{
    /// <summary>
    /// 数値のみ入力できるテキストボックス(金額・日数用)。UserTextBox_NumOnly と同じく入力を数字に限り、
    /// 桁区切りで表示しますが、0 は空欄にせず 0 のまま残します。
    /// </summary>
    public class UserTextBox_NumOnly_ForZero : UserTextBox_NumOnly
    {
        protected override void OnLeave(EventArgs e)
        {
            bool zero = Text.Replace(",", "") == "0";
            base.OnLeave(e);
            if (zero)
            {
                Value = "0";
            }
        }
    }
}
