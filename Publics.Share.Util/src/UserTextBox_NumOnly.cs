/*
 * A TextBox that limits typed and pasted characters to a permitted set (digits by default) and
 * shows numbers with thousands separators while it is not being edited. WndProc intercepts
 * character and paste messages before the native control sees them. It uses OnChar to drop
 * disallowed keystrokes and OnPaste to insert only the permitted characters from the clipboard.
 * Gaining focus strips the commas so the user edits raw digits. Leaving stores the text in Value,
 * reformats it, and blanks an all-zero result. The background color follows Enabled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Publics.Share.Util
{
    public class UserTextBox_NumOnly : TextBox
    {

        private TextBox _TextBox1;
        internal virtual TextBox TextBox1
        {
            get
            {
                return _TextBox1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _TextBox1 = value;
            }
        }

        //******************************************************************************
        //  数値・日付範囲指定テキストボックス用のプロパティ＆メソッド＆イベントの定義
        //******************************************************************************

        //↓↓↓FW追加初期化漏れ分フィールド初期化↓↓↓
        private string m_Value;

        /// <summary>
        /// Paste filtering applies only while this array is non-null and non-empty; otherwise the
        /// default paste runs.
        /// </summary>
        private char[] _PermitChars;
        private string KANMA_FORMAT;
        private string STR_KAMMA;
        private string BLANK;
        //↑↑↑FW追加初期化漏れ分フィールド初期化↑↑↑

        public UserTextBox_NumOnly()
        {
            //↓↓↓FW追加初期化漏れ分フィールド初期化↓↓↓
            m_Value = "";
            _PermitChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            // A Visual Basic format pattern that groups thousands with commas, so 1234567 is shown
            // as "1,234,567".
            KANMA_FORMAT = "#,0.";
            // This is used as a Regex pattern; a comma has no special meaning there, so it matches
            // literally.
            STR_KAMMA = ",";
            BLANK = "";
            //↑↑↑FW追加初期化漏れ分フィールド初期化↑↑↑

            this.EnabledChanged += new System.EventHandler(UserTextBox_NumOnly_EnabledChanged);
            this.GotFocus += new System.EventHandler(UserTextBox_NumOnly_GotFocus);
            this.Leave += new System.EventHandler(UserTextBox_NumOnly_Leave);
        }

        private void InitializeComponent()
        {
            this.TextBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // TextBox1
            // 
            this.TextBox1.Location = new System.Drawing.Point( 0, 0 );
            this.TextBox1.MaxLength = 8;
            this.TextBox1.Name = "TextBox1";
            this.TextBox1.Size = new System.Drawing.Size( 100, 19 );
            this.TextBox1.TabIndex = 0;
            this.ResumeLayout( false );
        }

        /// <summary>
        /// テキストボックスの値
        /// </summary>
        /// <returns></returns>
        public string Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // The raw string is stored whatever it is. Non-numeric, non-empty input leaves
                // Text unchanged, so Value and Text can differ. Null clears Text, because
                // CompareString treats null as empty.
                m_Value = value;
                if (Information.IsNumeric(value))
                {
                    // Value keeps the unformatted string while Text gets the grouped form:
                    // "1234567" becomes "1,234,567".
                    this.Text = Strings.Format(Conversion.Val(value), KANMA_FORMAT);
                }
                else if (Operators.CompareString(value, "", false) == 0)
                {
                    this.Text = "";
                }
            }
        }

        /// <summary>
        /// 入力可能な文字
        /// </summary>
        /// <returns></returns>
        public char[] PermitChars
        {
            get
            {
                return _PermitChars;
            }
            set
            {
                _PermitChars = value;
            }
        }
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // These are the standard Win32 message ids for a typed character and a paste request.
            const UInt32 WM_CHAR = 0x102;
            const UInt32 WM_PASTE = 0x302;

            switch ((UInt32)m.Msg)
            {
                //文字入力の場合
                case WM_CHAR:
                    System.Windows.Forms.KeyPressEventArgs ex
                        = new System.Windows.Forms.KeyPressEventArgs(Strings.ChrW(m.WParam.ToInt32()));
                    this.OnChar(ex);
                    // Returning here skips base.WndProc, so a rejected character never reaches the
                    // native edit control.
                    if (ex.Handled)
                    {
                        //このコントロールのイベントプロシージャ内で処理済みの場合
                        return;
                    }
                    break;

                //貼り付けの場合
                case WM_PASTE:
                    //許可した文字のみ入力する場合
                    if (this.PermitChars != null && this.PermitChars.Length > 0)
                    {
                        // The filtered insert fully replaces the native paste; the return keeps
                        // the unfiltered paste from also running.
                        this.OnPaste(new System.EventArgs());
                        return;
                    }
                    break;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// 文字入力を処理するイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnChar(System.Windows.Forms.KeyPressEventArgs e)
        {
            // Control characters such as Backspace always pass, so editing keys keep working
            // whatever PermitChars holds.
            if (char.IsControl(e.KeyChar))
            {
                //Backspaceなどの場合
                return;
            }

            //入力できる文字以外の場合
            if (!HasPermitChars(e.KeyChar, this.PermitChars))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 貼り付けを処理するイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPaste(System.EventArgs e)
        {
            // The "as string" cast yields null when the clipboard holds no text, and then nothing
            // is pasted.
            string stText = Clipboard.GetDataObject().GetData(System.Windows.Forms.DataFormats.Text) as string;

            if (stText != null)
            {
                //入力できない文字を削除して、貼り付ける
                this.SelectedText = GetPermitedString(stText, this.PermitChars);
            }
        }

        /// <summary>
        /// 文字が含まれているかを調べる
        /// </summary>
        /// <param name="chTarget"></param>
        /// <param name="chPermits"></param>
        /// <returns></returns>
        private static bool HasPermitChars(char chTarget, char[] chPermits)
        {
            bool blnPermit = false;
            foreach (char chPermit in chPermits)
            {
                if (chTarget == chPermit)
                {
                    blnPermit = true;
                    break;
                }
            }
            return blnPermit;
        }

        /// <summary>
        /// 文字列から入力可能な文字のみ取り出す
        /// </summary>
        /// <param name="stTarget"></param>
        /// <param name="chPermits"></param>
        /// <returns></returns>
        private static string GetPermitedString(string stTarget, char[] chPermits)
        {
            string stPermited = string.Empty;
            // With the default digits, "1,234円" is reduced to "1234".
            foreach (char ch in stTarget)
            {
                if (HasPermitChars(ch, chPermits))
                {
                    stPermited += Conversions.ToString(ch);
                }
            }
            return stPermited;
        }

        private void UserTextBox_NumOnly_EnabledChanged(object sender, System.EventArgs e)
        {
            // An enabled box shows the Window color; a disabled one shows the Control color, like
            // other disabled inputs.
            if (this.Enabled)
            {
                this.BackColor = System.Drawing.SystemColors.Window;
            }
            else
            {
                this.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        private void UserTextBox_NumOnly_GotFocus(object sender, System.EventArgs e)
        {
            // Removing the commas lets the user edit the plain digits, and the caret is moved to
            // the end.
            this.Text = Regex.Replace(this.Text, STR_KAMMA, BLANK);
            this.SelectionStart = this.Text.Length;
        }

        private void UserTextBox_NumOnly_Leave(object sender, System.EventArgs e)
        {
            // Value is taken before reformatting, so it holds the plain digits, for example "1234"
            // rather than "1,234".
            this.m_Value = this.Text;
            if (Information.IsNumeric(this.m_Value))
            {
                this.Text = Strings.Format(Conversions.ToInteger(this.Text), KANMA_FORMAT);
            }
            // An input such as "000" converts to 0 and formats to "0". Here both the text and
            // Value are then cleared.
            if (Operators.CompareString(this.Text, "0", false) == 0)
            {
                this.Text = "";
                this.m_Value = this.Text;
            }
            this.SelectionStart = this.Text.Length;
        }
    }
}
