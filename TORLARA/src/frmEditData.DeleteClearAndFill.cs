using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Publics.Share.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TORLARA
{
	public partial class frmEditData : Publics.Share.Util.CommonForm
	{
		private void btnDelete_Click(object sender, EventArgs e)
		{
			string[] logArgs = new string[1] { logs.getMsgLogBtnName(Text, btnDelete.Text) };
			logs.MsgLog("MWMA0003I", logArgs, "");
			try
			{
				try
				{
					Cursor = Cursors.WaitCursor;
					btnDelete.Enabled = false;
					FormatCheckMod.err_check_object err_object = default(FormatCheckMod.err_check_object);
					string[] args = new string[1] { ErrMsgSeikyuNenGetu };
					objCommErr = new CommErr();
					CommErr.err_object err_object2 = default(CommErr.err_object);
					objCommErr.resetErrorMsg(rtbMessage);
					if (Common.alertOkCancel("MWMA0004W", new string[1] { btnDelete.Text }, MsgBoxStyle.DefaultButton2) == MsgBoxResult.Ok)
					{
						drvRezeptData.Delete();
						frmSearchData.DtRezeptData.AcceptChanges();
						if (frmSearchData.OutPutEditDataToCsv(ref frmSearchData.DtRezeptData, logs))
						{
							logs.MsgLog("MWMA0008I", new string[1] { btnDelete.Text }, "");
							err_object2 = objCommErr.setErrorObject("MWMA0008I", err_object, new string[1] { btnDelete.Text });
							objCommErr.alertErrorMsg(err_object2, null);
							Cursor = Cursors.Default;
							btnUpdate.Enabled = true;
						}
						else
						{
							err_object2 = objCommErr.setErrorObject("MWMA0108E", err_object, args);
							objCommErr.alertErrorMsg(err_object2, null);
							Cursor = Cursors.Default;
							btnUpdate.Enabled = true;
							frmSearchData.DvRezeptData = null;
							frmSearchData.DtRezeptData = null;
							drvRezeptData = null;
						}
						Close();
						Dispose();
					}
					else
					{
						logs.MsgLog("MWMA0007I", logArgs, "");
						Cursor = Cursors.Default;
						btnDelete.Enabled = true;
					}
				}
				catch (Publics.Share.WM.Util.WMException ex)
				{
					RichTextBox richTextBox = rtbMessage;
					ex.OutputErrInfo(ref richTextBox, true);
					rtbMessage = richTextBox;
				}
				catch (Exception ex)
				{
					RichTextBox richTextBox = rtbMessage;
					new Publics.Share.WM.Util.WMException(ex, "").OutputErrInfo(ref richTextBox, true);
					rtbMessage = richTextBox;
				}
			}
			finally
			{
				logs.MsgLog("MWMA0004I", logArgs, "");
			}
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			string[] logArgs = new string[1] { logs.getMsgLogBtnName(Text, btnClear.Text) };
			logs.MsgLog("MWMA0003I", logArgs, "");
			try
			{
				try
				{
					Cursor = Cursors.WaitCursor;
					btnClear.Enabled = false;
					switch (EditData_FormType)
					{
					case 0:
						ClearForm();
						break;
					case 1:
						SetRezeptDataToForm();
						break;
					}
					BunbenKbnControl();
					SankaIryoSeidoControl();
					ControlBackColor();
					objCommErr.resetErrorMsg(rtbMessage);
					objCommErr.resetError(this);
					cmbSeidoKbn.Focus();
				}
				catch (Publics.Share.WM.Util.WMException ex)
				{
					RichTextBox richTextBox = rtbMessage;
					ex.OutputErrInfo(ref richTextBox, true);
					rtbMessage = richTextBox;
				}
				catch (Exception ex)
				{
					RichTextBox richTextBox = rtbMessage;
					new Publics.Share.WM.Util.WMException(ex, "").OutputErrInfo(ref richTextBox, true);
					rtbMessage = richTextBox;
				}
			}
			finally
			{
				Cursor = Cursors.Default;
				btnClear.Enabled = true;
				logs.MsgLog("MWMA0004I", logArgs, "");
			}
		}

		private void cmbSeinenGengo_BackColorChanged(object sender, EventArgs e)
		{
			txtSeinenYear.BackColor = cmbSeinenGengo.BackColor;
			txtSeinenMonth.BackColor = cmbSeinenGengo.BackColor;
			txtSeinenDay.BackColor = cmbSeinenGengo.BackColor;
		}

		private void txtSeinenYear_Leave(object sender, EventArgs e)
		{
			txtSeinenYear.Text = Conversions.ToString(DispRemoveZeroValue(txtSeinenYear.Text));
		}

		private void txtSeinenMonth_Leave(object sender, EventArgs e)
		{
			txtSeinenMonth.Text = Conversions.ToString(DispRemoveZeroValue(txtSeinenMonth.Text));
		}

		private void txtSeinenDay_Leave(object sender, EventArgs e)
		{
			txtSeinenDay.Text = Conversions.ToString(DispRemoveZeroValue(txtSeinenDay.Text));
		}

		private void cmbShusanGengo_BackColorChanged(object sender, EventArgs e)
		{
			txtShusanYear.BackColor = cmbShusanGengo.BackColor;
			txtShusanMonth.BackColor = cmbShusanGengo.BackColor;
			txtShusanDay.BackColor = cmbShusanGengo.BackColor;
		}

		private void txtShusanYear_Leave(object sender, EventArgs e)
		{
			txtShusanYear.Text = Conversions.ToString(DispRemoveZeroValue(txtShusanYear.Text));
		}

		private void txtShusanMonth_Leave(object sender, EventArgs e)
		{
			txtShusanMonth.Text = Conversions.ToString(DispRemoveZeroValue(txtShusanMonth.Text));
		}

		private void txtShusanDay_Leave(object sender, EventArgs e)
		{
			txtShusanDay.Text = Conversions.ToString(DispRemoveZeroValue(txtShusanDay.Text));
		}

		private void cmbBunbenKbn_SelectionChangeCommitted(object sender, EventArgs e)
		{
			BunbenKbnControl();
			ControlBackColor();
		}

		private void CreateConboBox()
		{
			string[] logArgs = new string[1] { "コンボ項目コントロール作成処理" };
			logs.DebugMsgLog("MWMA0001D", logArgs, "");
			List<Common.codeProparties> codeList = new List<Common.codeProparties>();
			Publics.Share.WM.Util.WMCommon.setTEISYUTSUSAKIComboBox(cmbTeisyutsusaki, RezeptDataSeikyuNengetu);
			codeList = Common.getCodeList("CWBA004", "1", "1");
			Common.setComboBoxData(cmbSeidoKbn, codeList, true, "0");
			codeList = Common.getCodeList("CWBA005", "1", "1");
			Common.setComboBoxData(cmbFamilyKbn, codeList, true, "0");
			codeList = Common.getCodeList("CWBA003", "1", "1");
			Common.setComboBoxData(cmbBunbenKbn, codeList, true, "0");
			codeList = Common.getCodeList("CWBA006", "1", "1");
			Common.setComboBoxData(cmbSizanUm, codeList, true, "0");
			codeList = Common.getCodeList("CWBA007", "1", "1");
			Common.setComboBoxData(cmbShussanVol, codeList, false, "1");
			codeList = Common.getCodeList("CWBA008", "1", "1");
			Common.setComboBoxData(cmbSankaIryoSeido, codeList, true, "0");
			codeList = Common.getCodeList2("CWBA001", "0", "2");
			Common.setComboBoxData(cmbSeinenGengo, codeList, true, "0");
			codeList = Common.getCodeList("CWBA001", "1", "2");
			Common.setComboBoxData(cmbShusanGengo, codeList, true, "0");
			Common.setComboBoxKijyunGengoData(cmbShusanGengo, false);
			if (!Common.isEmpty(RezeptDataSeikyuNengetu))
			{
				Common.nengappi_status gengoStatus = Common.GetWareki_CD_YM_Status(Strings.Format(DateTime.Parse(Strings.Format(Conversions.ToInteger(RezeptDataSeikyuNengetu), "0000/00'/01'")).AddMonths(-1), "yyyyMMdd"));
				txtShusanYear.Text = Conversions.ToString(DispRemoveZeroValue(gengoStatus.year));
				txtShusanMonth.Text = Conversions.ToString(DispRemoveZeroValue(gengoStatus.month));
				dfltShussanNengetsu.gengo = gengoStatus.gengo;
				dfltShussanNengetsu.year = gengoStatus.year;
				dfltShussanNengetsu.month = gengoStatus.month;
			}
			logs.DebugMsgLog("MWMA0002D", logArgs, "");
		}

		public void SetRezeptDataToForm()
		{
			string[] logArgs = new string[1] { "請求データ設定処理" };
			logs.DebugMsgLog("MWMA0001D", logArgs, "");
			objCommErr = new CommErr();
			objCommErr.resetErrorMsg(rtbMessage);
			objCommErr.resetError(this);
			DataRowView dataRowView = drvRezeptData;
			string seikyuYm = Conversions.ToString(dataRowView["SEIKYU_YM"]);
			lblSeikyuGengo.Text = Common.GetJGengo(Strings.Mid(seikyuYm, 1, 1));
			lblSeikyuNen.Text = Conversions.ToString(Conversion.Val(Strings.Mid(seikyuYm, 2, 2)));
			lblSeikyuTuki.Text = Conversions.ToString(Conversion.Val(Strings.Mid(seikyuYm, 4, 2)));
			cmbTeisyutsusaki.SelectedValue = dataRowView["TEISYUTSUSAKI_CD"];
			txtHokenBango.Text = Strings.Trim(Conversions.ToString(dataRowView["HOKENSHA_NO"]));
			cmbBunbenKbn.SelectedValue = dataRowView["BUNBEN_KBN"];
			cmbSeidoKbn.SelectedValue = dataRowView["KANYUSEIDO_KBN"];
			cmbFamilyKbn.SelectedValue = dataRowView["HON_KAZOK_KBN"];
			txtHiHokensyaKigo.Text = Conversions.ToString(dataRowView["HIHOKENSYA_KIGO"]);
			txtHiHokensyaBango.Text = Conversions.ToString(dataRowView["HIHOKENSYA_BNGO"]);
			txtNinpuSimei.Text = Conversions.ToString(dataRowView["NINPU_SIMEI"]);
			txtZaitaiShu.Value = Conversions.ToString(dataRowView["ZAITAI_SHUSU"]);
			Common.nengappi_status nengappi_status = Common.SetWareki_CD_YMD_Status(Conversions.ToString(dataRowView["SEINEN_YMD"]));
			cmbSeinenGengo.SelectedValue = nengappi_status.gengo;
			txtSeinenYear.Text = Conversions.ToString(DispRemoveZeroValue(nengappi_status.year));
			txtSeinenMonth.Text = Conversions.ToString(DispRemoveZeroValue(nengappi_status.month));
			txtSeinenDay.Text = Conversions.ToString(DispRemoveZeroValue(nengappi_status.day));
			Common.nengappi_status nengappi_status2 = Common.SetWareki_CD_YMD_Status(Conversions.ToString(dataRowView["SHUSAN_YMD"]));
			cmbShusanGengo.SelectedValue = nengappi_status2.gengo;
			txtShusanYear.Text = Conversions.ToString(DispRemoveZeroValue(nengappi_status2.year));
			txtShusanMonth.Text = Conversions.ToString(DispRemoveZeroValue(nengappi_status2.month));
			txtShusanDay.Text = Conversions.ToString(DispRemoveZeroValue(nengappi_status2.day));
			cmbSizanUm.SelectedValue = dataRowView["SHIZAN_UM"];
			// The column is Int32 and the combo's values are text: Mono's ComboBox matches the value
			// as it is given (.NET's converts it through the bound DataView), so it is given as text.
			cmbShussanVol.SelectedValue = Conversions.ToString(dataRowView["SHUSAN_SU"]);
			cmbSankaIryoSeido.SelectedValue = dataRowView["SANKAIRYO_BUNBENKBN"];
			txtNyuinNisu.Value = Conversions.ToString(dataRowView["NYUIN_NISU"]);
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["BIKO"])))
			{
				txtBiko.Text = Conversions.ToString(dataRowView["BIKO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["NYUIN_RYO"])))
			{
				txtNyuinRyou.Value = Conversions.ToString(dataRowView["NYUIN_RYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["SITURYO_SAGAKU"])))
			{
				txtSituryoSagaku.Value = Conversions.ToString(dataRowView["SITURYO_SAGAKU"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["BUNBENKAIJO_RYO"])))
			{
				txtBunbenKaijoRyou.Value = Conversions.ToString(dataRowView["BUNBENKAIJO_RYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["BUNBEN_RYO"])))
			{
				txtBunbenRyou.Value = Conversions.ToString(dataRowView["BUNBEN_RYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["SINSEIJI_HOIKURYO"])))
			{
				txtSinseiKanriHoiku.Value = Conversions.ToString(dataRowView["SINSEIJI_HOIKURYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["KENSAYAKUZAI_RYO"])))
			{
				txtKensaYakzaiRyo.Value = Conversions.ToString(dataRowView["KENSAYAKUZAI_RYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["SYOCHITEATE_RYO"])))
			{
				txtSyochTeateRyou.Value = Conversions.ToString(dataRowView["SYOCHITEATE_RYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["SANKAIRYO_HOSYO"])))
			{
				txtSankaIryoHosyo.Value = Conversions.ToString(dataRowView["SANKAIRYO_HOSYO"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["SONOTA"])))
			{
				txtSonota.Value = Conversions.ToString(dataRowView["SONOTA"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["ICHIBUFUTAN_KIN"])))
			{
				txtIchibuFutanKin.Value = Conversions.ToString(dataRowView["ICHIBUFUTAN_KIN"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["DAIRI_UKETORIGAK"])))
			{
				txtDairiJyuriGaku.Value = Conversions.ToString(dataRowView["DAIRI_UKETORIGAK"]);
			}
			if (!Information.IsDBNull(RuntimeHelpers.GetObjectValue(dataRowView["NINPU_GOKEIKIN"])))
			{
				txtGokeiFutan.Value = Conversions.ToString(dataRowView["NINPU_GOKEIKIN"]);
			}
			dataRowView = null;
			logs.DebugMsgLog("MWMA0002D", logArgs, "");
		}
	}
}
