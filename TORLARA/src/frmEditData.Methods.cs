/*
 * Moves values between an edit screen's controls and the bound row drvRezeptData, validates the
 * inputs, writes a row as a comma-joined line to a Shift-JIS file, and keeps the dependent fee
 * boxes enabled, coloured and totalled. Combo box values drive the locking: BunbenKbnControl,
 * SankaIryoHosyoAmtControl, SankaIryoSeidoControl and BunbenkubunControl clear or fix fields and
 * toggle Enabled. ControlBackColor reads those Enabled flags, so it only reflects them when called
 * after the locking methods. SetFormToRezeptData also reads Enabled to choose between a typed
 * amount and a null or zero. Each amount box's TextChanged handler recomputes the total through
 * SumTotal.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Publics.Share.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TORLARA
{
    public partial class frmEditData : CommonForm
    {
        #region メソッド
        // 画面入力項目からレセプトデータ情報を設定
        public void SetFormToRezeptData()
        {
            // The same args array goes to the start and end debug messages, so both name this
            // step.
            string[] args = { "更新データメモリ更新処理" };
            logs.DebugMsgLog("MWMA0001D", args);

            // Writes go through the view into its underlying DataRow; this method does not call
            // EndEdit or save anything itself.
            DataRowView drowEdit = drvRezeptData;

            drowEdit["TEISYUTSUSAKI_CD"] = cmbTeisyutsusaki.SelectedValue;
            // Each code column has a _DISP companion, resolved by Common.getCodeName from a code
            // table id and the selected value.
            drowEdit["TEISYUTSUSAKI_DISP"] = Common.getCodeName("CWBA009", Conversions.ToString(cmbTeisyutsusaki.SelectedValue), "1", "1");
            // PadLeft pads with spaces on the left to width 8, so "123456" becomes "  123456";
            // longer text is kept whole.
            drowEdit["HOKENSHA_NO"] = txtHokenBango.Text.PadLeft(8);
            drowEdit["SEIKYU_YM"] = Common.GetWareki_CD(RezeptDataSeikyuNengetu, 0);
            drowEdit["BUNBEN_KBN"] = cmbBunbenKbn.SelectedValue;
            drowEdit["BUNBEN_KBN_DISP"] = Common.getCodeName("CWBA003", Conversions.ToString(cmbBunbenKbn.SelectedValue), "2", "1");
            // These two columns are always cleared to DBNull, whatever the screen shows.
            drowEdit["IRYOKIKAN_NO"] = System.DBNull.Value;
            drowEdit["BUNBENKANRI_NO"] = System.DBNull.Value;
            drowEdit["KANYUSEIDO_KBN"] = cmbSeidoKbn.SelectedValue;
            drowEdit["KANYUSEIDO_KBN_DISP"] = Common.getCodeName("CWBA004", Conversions.ToString(cmbSeidoKbn.SelectedValue), "1", "1");
            drowEdit["HON_KAZOK_KBN"] = cmbFamilyKbn.SelectedValue;
            // This is the only getCodeName call here that passes just the table id and the value.
            drowEdit["HON_KAZOK_KBN_DISP"] = Common.getCodeName("CWBA005", Conversions.ToString(cmbFamilyKbn.SelectedValue));
            drowEdit["HIHOKENSYA_KIGO"] = txtHiHokensyaKigo.Text;
            drowEdit["HIHOKENSYA_BNGO"] = txtHiHokensyaBango.Text;
            drowEdit["NINPU_SIMEI"] = txtNinpuSimei.Text;
            // The era code is joined with year, month and day, each parsed to an integer and
            // formatted to two digits: era "4", year "5", month "12", day "3" gives "4051203".
            // Conversions.ToInteger throws on empty or non-numeric text, so a blank date box makes
            // this method throw.
            drowEdit["SEINEN_YMD"] = cmbSeinenGengo.SelectedValue +  Strings.Format(Conversions.ToInteger(((TextBox)txtSeinenYear).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtSeinenMonth).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtSeinenDay).Text), "00");
            // The same string is rebuilt and passed to GetDISP_GYYMMDD for the display column; the
            // two expressions must stay in step.
            drowEdit["SEINEN_YMD_DISP"] = Common.GetDISP_GYYMMDD(Conversions.ToString(cmbSeinenGengo.SelectedValue +  Strings.Format(Conversions.ToInteger(((TextBox)txtSeinenYear).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtSeinenMonth).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtSeinenDay).Text), "00")));

            // The week count is stored as raw text, not through GetTxtNumericData, so an empty box
            // stores "" rather than DBNull.
            drowEdit["ZAITAI_SHUSU"] = ((TextBox)txtZaitaiShu).Text;
            // Same era-plus-two-digit scheme as the birth date above, with the same throw on blank
            // boxes.
            drowEdit["SHUSAN_YMD"] = cmbShusanGengo.SelectedValue +  Strings.Format(Conversions.ToInteger(((TextBox)txtShusanYear).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtShusanMonth).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtShusanDay).Text), "00");
            drowEdit["SHUSAN_YMD_DISP"] = Common.GetDISP_GYYMMDD(Conversions.ToString(cmbShusanGengo.SelectedValue +  Strings.Format(Conversions.ToInteger(((TextBox)txtShusanYear).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtShusanMonth).Text), "00") +  Strings.Format(Conversions.ToInteger(((TextBox)txtShusanDay).Text), "00")));
            drowEdit["SHIZAN_UM"] = cmbSizanUm.SelectedValue;
            drowEdit["SHIZAN_UM_DISP"] = Common.getCodeName("CWBA006", Conversions.ToString(cmbSizanUm.SelectedValue), "1", "1");
            drowEdit["SHUSAN_SU"] = cmbShussanVol.SelectedValue;
            drowEdit["SANKAIRYO_BUNBENKBN"] = cmbSankaIryoSeido.SelectedValue;
            drowEdit["SANKAIRYO_BUNBENKBN_DISP"] = Common.getCodeName("CWBA008", Conversions.ToString(cmbSankaIryoSeido.SelectedValue), "1", "1");
            drowEdit["BIKO"] = txtBiko.Text;
            // The overload is chosen by the control's declared type: UserTextBox_NumOnly yields
            // DBNull when empty, UserTextBox_NumOnly_ForZero yields 0.
            drowEdit["NYUIN_NISU"] = GetTxtNumericData(txtNyuinNisu);
            drowEdit["NYUIN_RYO"] = GetTxtNumericData(txtNyuinRyou);
            drowEdit["SITURYO_SAGAKU"] = GetTxtNumericData(txtSituryoSagaku);
            // A disabled box is stored as DBNull rather than its text; BunbenKbnControl disables
            // these two depending on the selected delivery class.
            if (!txtBunbenKaijoRyou.Enabled)
            {
                drowEdit["BUNBENKAIJO_RYO"] = System.DBNull.Value;
            }
            else
            {
                drowEdit["BUNBENKAIJO_RYO"] = GetTxtNumericData(txtBunbenKaijoRyou);
            }

            if (!txtBunbenRyou.Enabled)
            {
                drowEdit["BUNBEN_RYO"] = System.DBNull.Value;
            }
            else
            {
                drowEdit["BUNBEN_RYO"] = GetTxtNumericData(txtBunbenRyou);
            }

            drowEdit["SINSEIJI_HOIKURYO"] = GetTxtNumericData(txtSinseiKanriHoiku);
            drowEdit["KENSAYAKUZAI_RYO"] = GetTxtNumericData(txtKensaYakzaiRyo);
            drowEdit["SYOCHITEATE_RYO"] = GetTxtNumericData(txtSyochTeateRyou);
            // Unlike the two boxes above, a disabled box here stores 0, not DBNull, which matches
            // the 0 that SankaIryoHosyoAmtControl puts in the box when it locks it.
            if (!txtSankaIryoHosyo.Enabled)
            {
                drowEdit["SANKAIRYO_HOSYO"] = 0;
            }
            else
            {
                drowEdit["SANKAIRYO_HOSYO"] = GetTxtNumericData(txtSankaIryoHosyo);
            }
            drowEdit["SONOTA"] = GetTxtNumericData(txtSonota);
            drowEdit["ICHIBUFUTAN_KIN"] = GetTxtNumericData(txtIchibuFutanKin);
            drowEdit["DAIRI_UKETORIGAK"] = GetTxtNumericData(txtDairiJyuriGaku);
            drowEdit["NINPU_GOKEIKIN"] = GetTxtNumericData(txtGokeiFutan);
            // Clearing the local reference does not affect the row or drvRezeptData.
            drowEdit = null;

            logs.DebugMsgLog("MWMA0002D", args);

        }

        // 　TextboxNumericオブジェクトからTextプロパティの値を取得する処理
        public object GetTxtNumericData(UserTextBox_NumOnly objTxtBox)
        {
            // The initial "" is never returned, because both branches overwrite it.
            object RtnObj = "";

            // CompareString with binary comparison treats a null Value the same as "", so both
            // give DBNull.
            if (Operators.CompareString(objTxtBox.Value, "", false) == 0)
            {
                RtnObj = DBNull.Value;
            }
            else
            {
                RtnObj = objTxtBox.Value;
            }

            return RtnObj;
        }

        // TextboxNumericオブジェクトからTextプロパティの値を取得する処理（0デフォルト）
        public object GetTxtNumericData(UserTextBox_NumOnly_ForZero objTxtBox)
        {
            // Same as the overload above, except that an empty or null Value gives 0 instead of
            // DBNull.
            object RtnObj = "";

            if (Operators.CompareString(objTxtBox.Value, "", false) == 0)
            {
                RtnObj = 0;
            }
            else
            {
                RtnObj = objTxtBox.Value;
            }

            return RtnObj;
        }

        // 新規登録処理　ＣＳＶ出力処理
        public bool OutputNewDataToCsv(DataTable dt)
        {
            // A failed write returns false; any exception is wrapped, shown in rtbMessage and
            // rethrown.
            try
            {
                string[] args = { "新規データ書込み処理" };

                logs.DebugMsgLog("MWMA0001D", args);

                string InputData = "";
                bool bApend = true;

                // 入力レセプトデータ画面から取得したデータをレセプトデータファイルに出力
                for (int i = 0; i <= 30; i++)
                {
                    // Only the first row is read, and columns 0 through 30 (31 values) are joined
                    // with commas without quoting, so the table needs at least one row and 31
                    // columns or this throws.
                    if (i == 0)
                    {
                        InputData += dt.Rows[0][i].ToString();
                    }
                    else
                    {
                        InputData += "," + dt.Rows[0][i].ToString();
                    }
                }


                // レセプトファイル出力先
                string RezeptFileDirectory = Publics.Share.WM.Util.WMCommon.getRezeptFileDirectory();
                // Short-circuiting means makeDirectory runs only when the directory is missing; if
                // that fails, the exception goes to the catch below.
                if (!Common.CheckDirectoryExist(RezeptFileDirectory) && !Common.makeDirectory(RezeptFileDirectory))
                {
                    throw new Exception(RezeptFileDirectory + ":フォルダの作成に失敗しました。");
                }
                // Convert.ToChar(92) is a backslash, and two are appended between the directory
                // and the file name. The result is kept in the RezeptFilePath field.
                RezeptFilePath = RezeptFileDirectory + Convert.ToChar(92) + Convert.ToChar(92) + Publics.Share.WM.Util.WMCommon.getRezeptFileName();
                // レセ電ファイルがない場合
                if (!Common.CheckFileExist(RezeptFilePath))
                {
                    // CSVファイル先頭行に項目名を出力
                    bApend = false;
                    // This branch runs only when the file does not exist yet, and it leaves bApend
                    // false for the write that follows.
                    logs.DebugLog("InputData：" + InputData);
                    if (!Common.WriteAdd(RezeptFilePath, InputData, bApend, System.Text.Encoding.GetEncoding("Shift-Jis")))
                    {
                        logs.DebugMsgLog("MWMA0002D", args);
                        return false;
                    }
                }

                // This write uses the current bApend, which is true only when the file already
                // existed.
                if (!Common.WriteAdd(RezeptFilePath, InputData, bApend, System.Text.Encoding.GetEncoding("Shift-Jis")))
                {
                    logs.DebugMsgLog("MWMA0002D", args);
                    return false;
                }

                logs.DebugMsgLog("MWMA0002D", args);
                return true;
            }

            catch (Exception ex)
            {
                // OutputErrInfo takes the box by ref, so it goes through a local and the possibly
                // replaced reference is stored back.
                CommException commException = new Publics.Share.WM.Util.WMException(ex);
                RichTextBox message = rtbMessage;
                commException.OutputErrInfo(ref message, true);
                rtbMessage = message;
                // Callers receive the wrapping CommException, not the original exception.
                throw commException;
            }
        }

        // 入力項目チェック処理
        public bool InputCheck()
        {
            string[] args = { " 入力項目チェック処理" };
            logs.DebugMsgLog("MWMA0001D", args);

            List<CommErr.err_object> err_data = new List<CommErr.err_object>();
            // A new objCommErr replaces the old one on every call; ClearForm also uses this field,
            // so it relies on the field having been assigned.
            objCommErr = new CommErr();

            // チェック対象オブジェクト取得
            Publics.Share.Util.SeikyuDataCheckConstants.SeikyuDataCheckObject objSeikyuDataCheck = objCommErr.getSeikyuDataCheckObject(this);
            // 書式チェック実行
            err_data = FormatCheckMod.formatCheck(err_data, objSeikyuDataCheck);

            // The clerical check runs only when the format check found nothing, so errors from the
            // two stages are never mixed.
            if (err_data.Count == 0)
            {
                // The clerical check starts from a fresh empty list.
                err_data = new List<CommErr.err_object>();
                // 事務点検チェック
                err_data = ClericalWorkCheckMod.clericalWorkCheck(err_data, objSeikyuDataCheck);
            }

            //エラー情報を、エラーメッセージ、書式指定にエラーお表示する
            if (err_data.Count == 0)
            {
                logs.DebugMsgLog("MWMA0002D", args);
                return true;
            }
            else
            {
                // エラーメッセージ表示
                objCommErr.setErrorMsg(err_data, rtbMessage);
                // Errors are both listed in rtbMessage and marked on the offending controls of
                // this form.
                objCommErr.setError(err_data, this);

                logs.DebugMsgLog("MWMA0002D", args);

                return false;
            }
        }

        // 分娩区分による制御処理
        public void BunbenKbnControl()
        {
            string[] args = { "分娩区分による請求関連入力項目の制御処理" };
            logs.DebugMsgLog("MWMA0001D", args);

            // All three boxes are re-enabled first, so changing the selection undoes an earlier
            // lock.
            txtBunbenKaijoRyou.Enabled = true;
            txtBunbenRyou.Enabled = true;
            txtIchibuFutanKin.Enabled = true;

            // SelectedValue "1" clears and locks the release fee and the partial-payment boxes,
            // "2" clears and locks the delivery fee box, and any other value leaves all three
            // enabled.
            if (Operators.ConditionalCompareObjectEqual(cmbBunbenKbn.SelectedValue, "1", false))
            {
                txtBunbenKaijoRyou.Value = "";
                txtBunbenKaijoRyou.Enabled = false;
                txtIchibuFutanKin.Value = "";
                txtIchibuFutanKin.Enabled = false;
            }
            else if (Operators.ConditionalCompareObjectEqual(cmbBunbenKbn.SelectedValue, "2", false))
            {
                txtBunbenRyou.Value = "";
                txtBunbenRyou.Enabled = false;
            }
            // Back colours are not changed here; ControlBackColor does that from the Enabled
            // flags.
            logs.DebugMsgLog("MWMA0002D", args);
        }
        #endregion


        // 参加医療制度による制御処理
        public void SankaIryoSeidoControl()
        {
            List<Common.codeProparties> codes = new List<Common.codeProparties>();
            // When BunbenKikanNo is empty, the combo is loaded from CWBA008, set to "2" and
            // locked; "2" is the same code that SankaIryoHosyoAmtControl treats as locking the
            // amount.
            if (Operators.CompareString(Publics.Share.WM.Util.CommWMInfo.BunbenKikanNo, "", false) == 0)
            {
                codes = Common.getCodeList("CWBA008", "1", "1");
                Common.setComboBoxData(cmbSankaIryoSeido, codes, true, "2");
                cmbSankaIryoSeido.Enabled = false;
            }
        }

        #region "ComboBoxのイベントハンドラ"
        // 「2：参加」を選択時、参加医療出産費を「0」固定にしテキストボックスを直接編集できないようにする
        private void cmbSankaIryoSeido_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every selection change re-applies the amount lock.
            SankaIryoHosyoAmtControl();
        }
        #endregion
        #region "TextBoxのイベントハンドラ"

        // 「2：参加」を選択時、参加医療出産費を「0」固定にしテキストボックスを直接編集できないようにする
        private void SankaIryoHosyoAmtControl()
        {
            // string.Equals(object) matches only a string "2", so a SelectedValue holding the
            // integer 2 takes the else branch.
            if ("2".Equals(cmbSankaIryoSeido.SelectedValue))
            {
                txtSankaIryoHosyo.Enabled = false;
                // Setting Text raises TextChanged when the text changes, so SumTotal recomputes
                // the total with this 0.
                txtSankaIryoHosyo.Text = Convert.ToString(0);
            }
            else
            {
                // Re-enabling leaves whatever text the box holds, including a 0 set while it was
                // locked.
                txtSankaIryoHosyo.Enabled = true;
            }
        }

        // 科別コードが「0」の場合は分娩区分を固定し入力不可にする
        public void BunbenkubunControl()
        {
            List<Common.codeProparties> codes = new List<Common.codeProparties>();
            // When KabetsuCd is "0", the delivery class is loaded from CWBA003, fixed to "1" and
            // locked; together with BunbenKbnControl, "1" locks the release fee and
            // partial-payment boxes.
            if (Operators.CompareString(Publics.Share.WM.Util.CommWMInfo.KabetsuCd, "0", false) == 0)
            {
                codes = Common.getCodeList("CWBA003", "1", "1");
                Common.setComboBoxData(cmbBunbenKbn, codes, true, "1");
                cmbBunbenKbn.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// An enabled box gets the Window colour and a disabled one the grey Control colour; only
        /// these three boxes are handled, and txtSankaIryoHosyo is not.
        /// </summary>
        public void ControlBackColor()
        {
            if (txtBunbenKaijoRyou.Enabled == true)
            {
                txtBunbenKaijoRyou.BackColor = SystemColors.Window;
            }
            else
            {
                txtBunbenKaijoRyou.BackColor = SystemColors.Control;
            }

            if (txtBunbenRyou.Enabled == true)
            {
                txtBunbenRyou.BackColor = SystemColors.Window;
            }
            else
            {
                txtBunbenRyou.BackColor = SystemColors.Control;
            }

            if (txtIchibuFutanKin.Enabled == true)
            {
                txtIchibuFutanKin.BackColor = SystemColors.Window;
            }
            else
            {
                txtIchibuFutanKin.BackColor = SystemColors.Control;
            }
        }

        // 　テキストボックスが変更された場合は合計金額を更新
        private void SumTotal()
        {
            // The non-short-circuit & evaluates all ten checks. When every box is empty, the total
            // is blanked rather than shown as 0.
            if (Common.isEmpty(txtNyuinRyou.Text)
                & Common.isEmpty(txtSituryoSagaku.Text)
                & Common.isEmpty(txtBunbenKaijoRyou.Text)
                & Common.isEmpty(txtBunbenRyou.Text)
                & Common.isEmpty(txtSinseiKanriHoiku.Text)
                & Common.isEmpty(txtKensaYakzaiRyo.Text)
                & Common.isEmpty(txtSyochTeateRyou.Text)
                & Common.isEmpty(txtSankaIryoHosyo.Text)
                & Common.isEmpty(txtSonota.Text)
                & Common.isEmpty(txtIchibuFutanKin.Text)
                )
            {
                txtGokeiFutan.Value = "";
                return;

            }

            // Empty boxes count as 0; for example, 300000 in the hospital fee and 5000 in the room
            // difference with all others empty gives "305000". The total box itself and the day
            // count are not summed. checked throws OverflowException past the long range, and
            // non-numeric text makes ToLong throw.
            long total = checked(Conversions.ToLong(Common.isEmpty(txtNyuinRyou.Text) ? (object)0 : txtNyuinRyou.Text) +
            Conversions.ToLong(Common.isEmpty(txtSituryoSagaku.Text) ? (object)0 : txtSituryoSagaku.Text) +
            Conversions.ToLong(Common.isEmpty(txtBunbenKaijoRyou.Text) ? (object)0 : txtBunbenKaijoRyou.Text) +
            Conversions.ToLong(Common.isEmpty(txtBunbenRyou.Text) ? (object)0 : txtBunbenRyou.Text) +
            Conversions.ToLong(Common.isEmpty(txtSinseiKanriHoiku.Text) ? (object)0 : txtSinseiKanriHoiku.Text) +
            Conversions.ToLong(Common.isEmpty(txtKensaYakzaiRyo.Text) ? (object)0 : txtKensaYakzaiRyo.Text) +
            Conversions.ToLong(Common.isEmpty(txtSyochTeateRyou.Text) ? (object)0 : txtSyochTeateRyou.Text) +
            Conversions.ToLong(Common.isEmpty(txtSankaIryoHosyo.Text) ? (object)0 : txtSankaIryoHosyo.Text) +
            Conversions.ToLong(Common.isEmpty(txtSonota.Text) ? (object)0 : txtSonota.Text) +
            Conversions.ToLong(Common.isEmpty(txtIchibuFutanKin.Text) ? (object)0 : txtIchibuFutanKin.Text));
            txtGokeiFutan.Value = Conversions.ToString(total);
        }

        /// <summary>
        /// Each amount box's TextChanged handler only calls SumTotal, so any edit, including a
        /// programmatic clear or lock, refreshes the total.
        /// </summary>
        private void txtBunbenRyou_TextChanged1(object sender, EventArgs e)
        {
            SumTotal();
        }

        private void txtBunbenKaijoRyou_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }
        private void txtNyuinRyou_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }
        private void txtSituryoSagaku_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }

        private void txtSinseiKanriHoiku_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }

        private void txtKensaYakzaiRyo_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }

        private void txtSyochTeateRyou_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }

        private void txtSankaIryoHosyo_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }
        private void txtSonota_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }

        /// <summary>
        /// The partial-payment amount is added into the total like every other fee.
        /// </summary>
        private void txtIchibuFutanKin_TextChanged(object sender, EventArgs e)
        {
            SumTotal();
        }
        #region "Formのイベントハンドラ"
        /// <summary>
        /// Controls are reset first and the defaults are applied afterwards, so the defaults are
        /// not wiped; resetting errors uses the objCommErr left by InputCheck.
        /// </summary>
        public void ClearForm()
        {
            string[] args = { "入力フォームクリア処理" };
            logs.DebugMsgLog("MWMA0001D", args);
            // 入力コントロールクリア処理
            Common.ClearInputControl(this);
            objCommErr.resetErrorMsg(rtbMessage);
            objCommErr.resetError(this);

            // 初期値設定
            cmbShussanVol.SelectedValue = "1";      // 出生胎数

            // The default birth date sets era, year and month from dfltShussanNengetsu; the day
            // box is left as cleared.
            cmbShusanGengo.SelectedValue = dfltShussanNengetsu.gengo;
            // The stored two-digit year and month are shown without a leading zero, so "05" shows
            // as "5".
            txtShusanYear.Text = Convert.ToString(DispRemoveZeroValue(dfltShussanNengetsu.year));
            txtShusanMonth.Text = Convert.ToString(DispRemoveZeroValue(dfltShussanNengetsu.month));
            // 提出先
            cmbTeisyutsusaki.SelectedValue = "2";

            logs.DebugMsgLog("MWMA0002D", args);
        }

        /// <summary>
        /// ０埋めを除く
        /// </summary>
        /// <param name="value">文字列</param>
        /// <returns>０埋めを除いた文字列</returns>
        private object DispRemoveZeroValue(string value)
        {
            // Only two-character strings that start with "0" are trimmed: "05" becomes "5" and
            // "00" becomes "0", while "5", "123" and empty values come back unchanged.
            if (!Common.isEmpty(value)
                && value.Length == 2
                && "0".Equals(value.Substring(0, 1)))
            {
                value = value.Substring(1, 1);
            }
            return value;
        }

        private void frmEditData_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus the way Tab does.
            if (e.KeyCode == Keys.Return)
            {
                // When the name box has focus, Enter moves on only if its ImeModeFlg is false;
                // otherwise the key is left to the box. The flag is evaluated late-bound through
                // AndObject and NotObject.
                if (!txtNinpuSimei.Focused
                    || Conversions.ToBoolean(Operators.AndObject(txtNinpuSimei.Focused, Operators.NotObject(txtNinpuSimei.ImeModeFlg))))
                {
                    // Shift + return キーが押された時には逆方向フォーカス
                    bool bForward = !(e.Modifiers == Keys.Shift);
                    // Only tab stops are visited, nested controls are included, and the order
                    // wraps around at the ends.
                    SelectNextControl(this.ActiveControl, bForward, true, true, true);
                    // returnキーが押された時のビープ音を鳴らさないようにする
                    e.Handled = true;
                }
            }

        }
        #endregion
    }
}
