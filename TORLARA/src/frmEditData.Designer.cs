using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace TORLARA
{
    public partial class frmEditData : Publics.Share.Util.CommonForm
    {
        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtBunbenKaijoRyou
        {
            get
            {
                return _txtBunbenKaijoRyou;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtBunbenKaijoRyou_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtBunbenKaijoRyou;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtBunbenKaijoRyou = value;
                withEventsVariable = _txtBunbenKaijoRyou;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtSituryoSagaku
        {
            get
            {
                return _txtSituryoSagaku;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSituryoSagaku_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtSituryoSagaku;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtSituryoSagaku = value;
                withEventsVariable = _txtSituryoSagaku;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtNyuinRyou
        {
            get
            {
                return _txtNyuinRyou;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtNyuinRyou_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtNyuinRyou;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtNyuinRyou = value;
                withEventsVariable = _txtNyuinRyou;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtSyochTeateRyou
        {
            get
            {
                return _txtSyochTeateRyou;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSyochTeateRyou_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtSyochTeateRyou;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtSyochTeateRyou = value;
                withEventsVariable = _txtSyochTeateRyou;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtKensaYakzaiRyo
        {
            get
            {
                return _txtKensaYakzaiRyo;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtKensaYakzaiRyo_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtKensaYakzaiRyo;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtKensaYakzaiRyo = value;
                withEventsVariable = _txtKensaYakzaiRyo;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtSinseiKanriHoiku
        {
            get
            {
                return _txtSinseiKanriHoiku;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSinseiKanriHoiku_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtSinseiKanriHoiku;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtSinseiKanriHoiku = value;
                withEventsVariable = _txtSinseiKanriHoiku;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtSankaIryoHosyo
        {
            get
            {
                return _txtSankaIryoHosyo;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSankaIryoHosyo_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtSankaIryoHosyo;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtSankaIryoHosyo = value;
                withEventsVariable = _txtSankaIryoHosyo;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtDairiJyuriGaku
        {
            get
            {
                return _txtDairiJyuriGaku;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtDairiJyuriGaku = value;
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtIchibuFutanKin
        {
            get
            {
                return _txtIchibuFutanKin;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtIchibuFutanKin_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtIchibuFutanKin;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtIchibuFutanKin = value;
                withEventsVariable = _txtIchibuFutanKin;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtSonota
        {
            get
            {
                return _txtSonota;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSonota_TextChanged);
                Publics.Share.Util.UserTextBox_NumOnly_ForZero withEventsVariable = _txtSonota;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged -= handler;
                }

                _txtSonota = value;
                withEventsVariable = _txtSonota;
                if (withEventsVariable != null)
                {
                    withEventsVariable.TextChanged += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtGokeiFutan
        {
            get
            {
                return _txtGokeiFutan;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtGokeiFutan = value;
            }
        }

        internal virtual Label Label3
        {
            get
            {
                return _Label3;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label3 = value;
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly_ForZero txtNyuinNisu
        {
            get
            {
                return _txtNyuinNisu;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtNyuinNisu = value;
            }
        }

        internal virtual ComboBox cmbTeisyutsusaki
        {
            get
            {
                return _cmbTeisyutsusaki;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _cmbTeisyutsusaki = value;
            }
        }

        internal virtual Label lblTeisyutuSaki
        {
            get
            {
                return _lblTeisyutuSaki;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _lblTeisyutuSaki = value;
            }
        }

        internal virtual Label Label6
        {
            get
            {
                return _Label6;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label6 = value;
            }
        }

        internal virtual Label Label4
        {
            get
            {
                return _Label4;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label4 = value;
            }
        }

        internal virtual Label Label13
        {
            get
            {
                return _Label13;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label13 = value;
            }
        }

        internal virtual Label Label14
        {
            get
            {
                return _Label14;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label14 = value;
            }
        }

        internal virtual Label Label16
        {
            get
            {
                return _Label16;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label16 = value;
            }
        }

        internal virtual Label Label15
        {
            get
            {
                return _Label15;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label15 = value;
            }
        }

        internal virtual Label Label17
        {
            get
            {
                return _Label17;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label17 = value;
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly txtShusanYear
        {
            get
            {
                return _txtShusanYear;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtShusanYear_Leave);
                Publics.Share.Util.UserTextBox_NumOnly withEventsVariable = _txtShusanYear;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave -= handler;
                }

                _txtShusanYear = value;
                withEventsVariable = _txtShusanYear;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly txtSeinenYear
        {
            get
            {
                return _txtSeinenYear;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSeinenYear_Leave);
                Publics.Share.Util.UserTextBox_NumOnly withEventsVariable = _txtSeinenYear;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave -= handler;
                }

                _txtSeinenYear = value;
                withEventsVariable = _txtSeinenYear;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly txtSeinenDay
        {
            get
            {
                return _txtSeinenDay;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSeinenDay_Leave);
                Publics.Share.Util.UserTextBox_NumOnly withEventsVariable = _txtSeinenDay;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave -= handler;
                }

                _txtSeinenDay = value;
                withEventsVariable = _txtSeinenDay;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly txtSeinenMonth
        {
            get
            {
                return _txtSeinenMonth;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtSeinenMonth_Leave);
                Publics.Share.Util.UserTextBox_NumOnly withEventsVariable = _txtSeinenMonth;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave -= handler;
                }

                _txtSeinenMonth = value;
                withEventsVariable = _txtSeinenMonth;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly txtShusanMonth
        {
            get
            {
                return _txtShusanMonth;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtShusanMonth_Leave);
                Publics.Share.Util.UserTextBox_NumOnly withEventsVariable = _txtShusanMonth;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave -= handler;
                }

                _txtShusanMonth = value;
                withEventsVariable = _txtShusanMonth;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave += handler;
                }
            }
        }

        internal virtual Publics.Share.Util.UserTextBox_NumOnly txtShusanDay
        {
            get
            {
                return _txtShusanDay;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(this.txtShusanDay_Leave);
                Publics.Share.Util.UserTextBox_NumOnly withEventsVariable = _txtShusanDay;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave -= handler;
                }

                _txtShusanDay = value;
                withEventsVariable = _txtShusanDay;
                if (withEventsVariable != null)
                {
                    withEventsVariable.Leave += handler;
                }
            }
        }

        private void frm_EditData_Load(object sender, EventArgs e)
        {
            string functionId;
            if (EditData_FormType == 0)
            {
                this.Text = FORMNAME_NEW;
                btnUpdate.Text = CONTROL_NAME_NEW;
                btnDelete.Visible = false;
                functionId = "WMA100";

                // 請求年月のset
                RezeptDataSeikyuNengetu = Publics.Share.Util.CommInfo.SeikyuNenGetu;
            }
            else
            {
                this.Text = FORMNAME_EDIT;
                btnUpdate.Text = CONTROL_NAME_EDIT;
                btnDelete.Visible = true;
                functionId = "WMA300";
            }
            WindowColorEdit();

            logs = new Publics.Share.Util.LogComposer();
            logs.FuncId = functionId;
            string mode = this.Text;
            logs.MsgLog("MWMA0003I", new[] { mode }, "");

            // 請求年月
            Label wkSeiki, wkYear, wkMonth;  // 和暦,西暦,月

            try
            {
                // 窓口
                lblKabetu.Text = Publics.Share.Util.Common.getCodeName("CWBA002", Publics.Share.WM.Util.CommWMInfo.KabetsuCd);
                lblKikanCD.Text = Publics.Share.WM.Util.CommWMInfo.IryoKikanCd;
                lblKikanName.Text = Publics.Share.WM.Util.CommWMInfo.IryoKikanName;

                // 請求年月
                wkSeiki = lblSeikyuGengo;
                wkYear = lblSeikyuNen;
                wkMonth = lblSeikyuTuki;
                Publics.Share.Util.Common.SetLabelNengetu(RezeptDataSeikyuNengetu, ref wkSeiki, ref wkYear, ref wkMonth);
                lblSeikyuTuki = wkMonth;
                lblSeikyuNen = wkYear;
                lblSeikyuGengo = wkSeiki;

                // コンボボックスのセット
                switch (EditData_FormType)
                {
                    case 0:
                        {
                            CreateConboBox();
                            ClearForm();
                            break;
                        }
                    case 1:
                        {
                            // “請求データ詳細画面の表示処理”
                            drvRezeptData = frmSearchData.DvRezeptData[frmSearchData.SelectedRowIndex];
                            object[] seikyuYmArgs = new object[] { drvRezeptData["SEIKYU_YM"] };
                            bool[] copyBack = new bool[] { true };
                            object seirekiYm = NewLateBinding.LateGet(null, typeof(Publics.Share.Util.Common), "GetSeireki_YM", seikyuYmArgs, null, null, copyBack);
                            if (copyBack[0])
                            {
                                drvRezeptData["SEIKYU_YM"] = seikyuYmArgs[0];
                            }
                            RezeptDataSeikyuNengetu = Conversions.ToString(seirekiYm);

                            CreateConboBox();
                            SetRezeptDataToForm();
                            break;
                        }
                }

                // エラーメッセージ
                ErrMsgSeikyuNenGetu = "請求書データ(" + lblSeikyuGengo.Text + lblSeikyuNen.Text + "年" + lblSeikyuTuki.Text + "月分)";

                // 窓口制御
                WindowControl();

                // SHIFT+TAB対応
                this.KeyPreview = true;
                this.KeyDown += frmEditData_KeyDown;
            }
            catch (Publics.Share.WM.Util.WMException wmEx)
            {
                RichTextBox msgBox = rtbMessage;
                wmEx.OutputErrInfo(ref msgBox, true);
                rtbMessage = msgBox;
            }
            catch (Exception ex)
            {
                RichTextBox msgBox = rtbMessage;
                new Publics.Share.WM.Util.WMException(ex, "").OutputErrInfo(ref msgBox, true);
                rtbMessage = msgBox;
                btnClear.Enabled = false;
                btnDelete.Enabled = false;
                btnUpdate.Enabled = false;
            }
        }

        private void WindowControl()
        {
            // 分娩区分
            BunbenkubunControl();

            // 分娩介助料
            BunbenKbnControl();

            // 産科医療保障制度
            SankaIryoSeidoControl();

            // 産科医療保障制度のAmount
            SankaIryoHosyoAmtControl();

            // 窓口制御
            ControlBackColor();
        }

        private void frmEditData_FormClosing(object sender, FormClosingEventArgs e)
        {
            EditData_FormType = 0;
            string exitMode = this.Text;
            logs.MsgLog("MWMA0004I", new[] { exitMode }, "");
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            try
            {
                switch (EditData_FormType)
                {
                    case 0:
                        {
                            string btnInfo = logs.getMsgLogBtnName(this.Text, btnBack.Text);
                            string backMode = My.MyProject.Forms.frmMenu.Text;
                            logs.MsgLog("MWMA0005I", new[] { btnInfo, backMode }, "");
                            frmSearchData.DvRezeptData = null;
                            frmSearchData.DtRezeptData = null;
                            frmSearchData.DsRezeptData = null;
                            break;
                        }
                    case 1:
                        {
                            string btnInfo = logs.getMsgLogBtnName(this.Text, btnBack.Text);
                            string backMode = My.MyProject.Forms.frmSearchData.Text;
                            logs.MsgLog("MWMA0005I", new[] { btnInfo, backMode }, "");
                            break;
                        }
                }
                drvRezeptData = null;
                this.Close();
                this.Dispose();
                GC.Collect();
            }
            catch (Exception ex)
            {
                RichTextBox msgBox = rtbMessage;
                new Publics.Share.WM.Util.WMException(ex, "").OutputErrInfo(ref msgBox, true);
                rtbMessage = msgBox;
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                btnUpdate.Enabled = false;
                string btnInfo = logs.getMsgLogBtnName(this.Text, btnUpdate.Text);
                logs.MsgLog("MWMA0003I", new[] { btnInfo }, "");

                // 入力チェック
                Publics.Share.Util.FormatCheckMod.err_check_object errCtrl = default(Publics.Share.Util.FormatCheckMod.err_check_object);
                var arrErrInfo = new[] { ErrMsgSeikyuNenGetu };
                objCommErr = new Publics.Share.Util.CommErr();
                Publics.Share.Util.CommErr.err_object err = default(Publics.Share.Util.CommErr.err_object);
                objCommErr.resetErrorMsg(rtbMessage);
                objCommErr.resetError(this);

                if (InputCheck())
                {
                    // ファイル存在チェック
                    if (EditData_FormType == 1 & Publics.Share.Util.Common.CheckFileExist(Publics.Share.WM.Util.WMCommon.getRezeptFilePath(RezeptDataSeikyuNengetu)) == false)
                    {
                        logs.MsgLog("MWMA0105E", new[] { ErrMsgSeikyuNenGetu }, "");
                        err = objCommErr.setErrorObject("MWMA0107E", errCtrl, arrErrInfo);
                        objCommErr.setErrorMsg(err, rtbMessage, false);
                        logs.MsgLog("MWMA0004I", new[] { btnInfo }, "");
                        this.Cursor = Cursors.Default;
                        btnDelete.Enabled = false;
                        btnUpdate.Enabled = false;
                        return;
                    }


                    switch (EditData_FormType)
                    {
                        case 0:
                            {
                                // 確認メッセージ
                                if (Publics.Share.Util.Common.alertOkCancel("MWMA0004W", new[] { btnUpdate.Text }, MsgBoxStyle.OkOnly) == MsgBoxResult.Ok)
                                {
                                    frmSearchData.DsRezeptData = new DataSet();
                                    frmSearchData.DtRezeptData = frmSearchData.DsRezeptData.Tables.Add(NEW_DATA_TABLE_NAME);
                                    frmSearchData.CreateRezeptDataDT(frmSearchData.DtRezeptData);
                                    frmSearchData.DvRezeptData = new DataView(frmSearchData.DtRezeptData);

                                    drvRezeptData = frmSearchData.DvRezeptData.AddNew();
                                    SetFormToRezeptData();

                                    drvRezeptData.EndEdit();

                                    // CSV出力
                                    if (!OutputNewDataToCsv(frmSearchData.DtRezeptData))
                                    {
                                        logs.MsgLog("MWMA0115E", new[] { ErrMsgSeikyuNenGetu }, "");
                                        err = objCommErr.setErrorObject("MWMA0102E", errCtrl, arrErrInfo);
                                        objCommErr.setErrorMsg(err, rtbMessage, false);
                                    }
                                    else
                                    {
                                        // 正常終了
                                        logs.MsgLog("MWMA0008I", new[] { btnUpdate.Text }, "");
                                        err = objCommErr.setErrorObject("MWMA0008I", errCtrl, new[] { btnUpdate.Text });
                                        objCommErr.alertErrorMsg(err, null);
                                        // 画面初期化
                                        ClearForm();
                                        BunbenKbnControl();
                                        SankaIryoSeidoControl();
                                    }

                                    // 変数初期化
                                    drvRezeptData = null;
                                    frmSearchData.DvRezeptData = null;
                                    frmSearchData.DtRezeptData = null;
                                    frmSearchData.DsRezeptData = null;
                                }
                                else
                                {
                                    logs.MsgLog("MWMA0007I", new[] { btnInfo }, "");
                                }

                                break;
                            }
                        case 1:
                            {
                                // 確認メッセージ
                                if (Publics.Share.Util.Common.alertOkCancel("MWMA0004W", new[] { btnUpdate.Text }, MsgBoxStyle.OkOnly) == MsgBoxResult.Ok)
                                {
                                    // 更新
                                    SetFormToRezeptData();

                                    // CSV出力
                                    if (!frmSearchData.OutPutEditDataToCsv(ref frmSearchData.DtRezeptData, logs))
                                    {
                                        logs.MsgLog("MWMA0105E", new[] { ErrMsgSeikyuNenGetu }, "");
                                        err = objCommErr.setErrorObject("MWMA0108E", errCtrl, arrErrInfo);
                                        objCommErr.alertErrorMsg(err, null);
                                        this.Cursor = Cursors.Default;
                                        btnUpdate.Enabled = true;
                                        frmSearchData.DvRezeptData = null;
                                        frmSearchData.DtRezeptData = null;
                                        drvRezeptData = null;
                                    }
                                    else
                                    {

                                        // 正常終了
                                        logs.MsgLog("MWMA0008I", new[] { btnUpdate.Text }, "");
                                        err = objCommErr.setErrorObject("MWMA0008I", errCtrl, new[] { btnUpdate.Text });
                                        objCommErr.alertErrorMsg(err, null);
                                        drvRezeptData.EndEdit();
                                    }

                                    logs.MsgLog("MWMA0004I", new[] { btnInfo }, "");
                                    this.Close();
                                    this.Dispose();
                                    return;
                                }
                                else
                                {
                                    logs.MsgLog("MWMA0007I", new[] { btnInfo }, "");
                                }

                                break;
                            }
                    }
                }

                logs.MsgLog("MWMA0004I", new[] { btnInfo }, "");
                this.Cursor = Cursors.Default;
                btnUpdate.Enabled = true;
            }

            catch (Publics.Share.WM.Util.WMException wmEx)
            {
                RichTextBox msgBox = rtbMessage;
                wmEx.OutputErrInfo(ref msgBox, true);
                rtbMessage = msgBox;
                this.Cursor = Cursors.Default;
                btnUpdate.Enabled = true;
            }
            catch (Exception ex)
            {
                RichTextBox msgBox = rtbMessage;
                new Publics.Share.WM.Util.WMException(ex, "").OutputErrInfo(ref msgBox, true);
                rtbMessage = msgBox;
                this.Cursor = Cursors.Default;
                btnUpdate.Enabled = true;
            }
        }
    }
}
