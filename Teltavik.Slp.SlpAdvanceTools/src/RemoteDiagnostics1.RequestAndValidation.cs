/*
 * Handles the remote-diagnostics form's head-status reset, its refresh cycle and the checks on the
 * printer-setting text boxes. A reset writes one model-dependent fill byte into every head slot's
 * current and old status lists on scaleInfo. doRefresh then asks the scale for thermal, printer
 * and head data, waits on a modal progress dialog, reloads scaleInfo and shows or hides one tab
 * page per head slot. Each setting box has a Validating handler that cancels the focus change and
 * sets an error on errorProvider1 for empty or out-of-range text, and a Validated handler that
 * clears the error and rewrites the text. IsNumeric and IsNumeric2 share the nfi format settings
 * and together decide when whole-number input to a decimal field is read as tenths.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public partial class RemoteDiagnostics1 : FormEx
	{
		/// <summary>
		/// Asks for confirmation, then writes one fill value over the status of every head dot on
		/// every reported head slot, in both the current and the old status lists, and reloads
		/// everything from the scale.
		/// </summary>
		private void btClear_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(
                                ResourceManage.GetString("This will reset the status of all print heads to OK, then refresh any new burnt-out heads from the scale.Use this after replacing the print head."), 
				SlpApp.theApp.sSoftName, 
				MessageBoxButtons.OKCancel,
				MessageBoxIcon.Exclamation) != DialogResult.OK)
			{
				// Cancelling or closing the box leaves both status lists and the display
				// untouched.
				return;
			}

            int i;
            byte b;
            ListViewEx listViewCtrl = null;
            SlpArrayList aHeadStatus = null;
            SlpArrayList aOldHeadStatus = null;

			// The fill byte is 0xFF for most models and 0 for HS9700_ and Net4 scales. The same
			// value goes into the current and the old list, so the two match after the reset.
			b = 0xff;
			if (scaleInfo.m_nModel == SlpScaleModel.HS9700_ || Utils.SlpUtils.IsNet4Scale(scaleInfo.m_nModel))
			{
				b = 0;
			}

            // Walks up to five head slots. Heads beyond the end of m_aHeadStatusSizeList are
            // treated as absent and skipped.
            for (int j = 0; j < 5 && j < scaleInfo.m_aHeadStatusSizeList.Count; j++)
            {
                // The returned lists are the ones held by scaleInfo, not copies, so the writes
                // below change scaleInfo directly.
                this.GetHeadStatus(j, out listViewCtrl, out aHeadStatus, out aOldHeadStatus);
                // The slot's size from m_aHeadStatusSizeList sets how many entries are written.
                // Entries past a list's current end are appended, so a size of 64 with 60 entries
                // overwrites 60 and adds 4. Entries beyond the size are left as they are.
                for (i = 0; i < (int)scaleInfo.m_aHeadStatusSizeList[j]; i++)
                {
                    if (i < aHeadStatus.Count)
                    {
                        aHeadStatus[i] = b;
                    }
                    else
                    {
                        aHeadStatus.Add(b);
                    }
                    if (i < aOldHeadStatus.Count)
                    {
                        aOldHeadStatus[i] = b;
                    }
                    else
                    {
                        aOldHeadStatus.Add(b);
                    }
                }
            }


			// Runs the full request-and-reload cycle; if the fetch in getScaleInfo succeeds,
			// scaleInfo becomes the newly fetched object.
			doRefresh();
		}

		/// <summary>
		/// Runs the refresh steps in a fixed order. The scale is asked for fresh data, and the
		/// progress dialog closes, before getScaleInfo reads it. The thermal-config and bad-head
		/// refreshes run only after scaleInfo has been reloaded and the tab pages updated.
		/// </summary>
		private void doRefresh()
		{
            // Records txtHeadR's current background colour in backcolor before the other refresh
            // steps run.
            this.backcolor = this.txtHeadR.BackColor;
            this.doRequest();
            this.getScaleInfo();
            this.RefreshThermalConfig();
            this.refreshBadHeadList();
		}

        /// <summary>
        /// Reloads scaleInfo for aScales, then shows one tab page for each head slot with a
        /// positive size and removes the rest, keeping the shown pages in m_TabPageCtrlList order.
        /// </summary>
        private void getScaleInfo()
        {
            SlpArrayList rg;
            // This local holds the error code and hides the field of the same name, so the field
            // is reached through this.
            SlpErrCode scaleInfo;

            scaleInfo = m_SlpClient.GetScaleInfoList(aScales, out rg);
            // Only a zero code with at least one entry replaces the field, and only the first
            // entry is used. Otherwise the previous scaleInfo is kept and the tab pages below
            // follow its sizes.
            if ((scaleInfo == 0) && (rg.Count > 0))
            {
                this.scaleInfo = (SlpScaleInfo)rg[0];
            }

            // Counts the pages already shown and is used as the insert position. For example,
            // sizes [64, 0, 32] keep page 0 at position 0, remove page 1 and insert page 2 at
            // position 1.
            int nCtrlNum = 0;
            for (int nTagPageIndex = 0; nTagPageIndex < this.m_TabPageCtrlList.Count; nTagPageIndex++)
            {
                // A page whose index is past the end of the size list, or whose size is 0, goes to
                // the removal branch.
                if ((this.scaleInfo.m_aHeadStatusSizeList.Count > nTagPageIndex) && ((int)this.scaleInfo.m_aHeadStatusSizeList[nTagPageIndex] > 0))
                {
                    // Pages that are already present are not moved; only missing ones are
                    // inserted.
                    if (!tabPrinterInfo.TabPages.Contains(this.m_TabPageCtrlList[nTagPageIndex]))
                    {
                        this.tabPrinterInfo.TabPages.Insert(nCtrlNum, this.m_TabPageCtrlList[nTagPageIndex]);
                    }
                    nCtrlNum++;
                }
                else
                {
                    if (tabPrinterInfo.TabPages.Contains(this.m_TabPageCtrlList[nTagPageIndex]))
                    {
                        tabPrinterInfo.TabPages.Remove(this.m_TabPageCtrlList[nTagPageIndex]);
                    }
                }
            }

      
        }

		/// <summary>
		/// Sends one batch of six MANUAL_SCALE_INFO requests to aScales. If the client accepts it,
		/// the method blocks on a modal progress dialog that tracks the request id until the dialog
		/// closes.
		/// </summary>
		private void doRequest()
		{
			int nRequestId;
			ArrayList rgRequest = new ArrayList();
			SlpScaleCmd cmd = null;

			// Any exception from building the batch, sending it or showing the dialog is caught
			// and discarded, so doRefresh goes on with its later steps.
			try
			{
                // Each command carries an info field code and two zero arguments. All six go in
                // one RequestScaleOp call, so a single request id covers the whole batch.
                cmd = new SlpScaleCmd(SlpScaleOp.MANUAL_SCALE_INFO, (int)SlpScaleInfoField.THERMAL_CONFIG, 0L, 0L);
                rgRequest.Add(cmd);

				cmd = new SlpScaleCmd(SlpScaleOp.MANUAL_SCALE_INFO, (int)SlpScaleInfoField.PRINTER_INFO, 0L, 0L);
				rgRequest.Add(cmd);
				
                cmd = new SlpScaleCmd(SlpScaleOp.MANUAL_SCALE_INFO, (int)SlpScaleInfoField.THERMAL_REGISTERS, 0L, 0L);
				rgRequest.Add(cmd);
				
				cmd = new SlpScaleCmd(SlpScaleOp.MANUAL_SCALE_INFO, (int)SlpScaleInfoField.HEAD_LIST, 0L, 0L);
				rgRequest.Add(cmd);
				
				cmd = new SlpScaleCmd(SlpScaleOp.MANUAL_SCALE_INFO, (int)SlpScaleInfoField.BURNT_OUT, 0L, 0L);
				rgRequest.Add(cmd);
				
				cmd = new SlpScaleCmd(SlpScaleOp.MANUAL_SCALE_INFO, (int)SlpScaleInfoField.HEAD_DISABLED_COUNT, 0L, 0L);
				rgRequest.Add(cmd);

				// workaround for hs9700 reset head
				if (scaleSts.m_nModel == SlpScaleModel.HS9700 
					|| scaleSts.m_nModel == SlpScaleModel.HS9700_LS)
				{
					// This runs on the UI thread when reached from a click, freezing the form for
					// 3 seconds before the request is sent. The model check reads scaleSts, not
					// scaleInfo.
					System.Threading.Thread.Sleep(3000);
				}

				// A non-OK result skips the dialog, and the caller continues straight to reloading
				// scale info.
				if (m_SlpClient.RequestScaleOp(aScales, rgRequest, out nRequestId) ==SlpErrCode.OK)
				{
					// ShowDialog returns only when the dialog closes, and using disposes the
					// dialog afterwards.
					using (ScaleCommsProgress progress = new ScaleCommsProgress())
					{
						progress.m_nRequestId = nRequestId;
						progress.m_SlpClient = this.m_SlpClient;
						progress.ShowDialog();
					}

				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Runs once validation has passed and clears the error. When the text is a plain whole
        /// number, it is read as tenths and rewritten with one decimal, so "1234" becomes "123.4".
        /// Text that IsNumeric accepts is left as typed.
        /// </summary>
        private void txtLabelLen_Validated(object sender, System.EventArgs e)
        {
            double label_len;
            this.errorProvider1.SetError(this.txtLabelLen, "");
            if (!IsNumeric(this.txtLabelLen.Text) && IsNumeric2(this.txtLabelLen.Text))
            {
                label_len = double.Parse(this.txtLabelLen.Text, nfi) / 10;
                // Sets the digit count on the shared nfi, so any later "N" formatting through nfi
                // also uses one decimal.
                nfi.NumberDecimalDigits = 1;
                this.txtLabelLen.Text = String.Format("{0}", label_len.ToString("N", nfi));
            }
        }

        /// <summary>
        /// Empty text cancels with strErrMess, and unreadable text cancels with strMess. A plain
        /// whole number is taken as tenths and must give 0 to 242.5, so "2425" passes and "2426"
        /// fails. Any other number is checked as typed, so "242.6" fails. Cancelling keeps focus in
        /// the box.
        /// </summary>
        private void txtLabelLen_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.txtLabelLen.Text.Trim() == "")
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(this.txtLabelLen, strErrMess);
                }
                else if (!IsNumeric(this.txtLabelLen.Text))
                {
                    // IsNumeric was false, so the text is either a plain whole number or not a
                    // number at all; IsNumeric2 tells the two apart.
                    if (!IsNumeric2(this.txtLabelLen.Text))
                    {
                        e.Cancel = true;
                        // Selecting the whole text lets the user retype it at once.
                        this.txtLabelLen.Select(0, this.txtLabelLen.Text.Length);
                        this.errorProvider1.SetError(this.txtLabelLen, strMess);
                        return;
                    }
                    if (((double.Parse(this.txtLabelLen.Text, nfi) / 10) > 242.5) || ((double.Parse(this.txtLabelLen.Text, nfi) / 10) < 0))
                    {
                        e.Cancel = true;
                        this.txtLabelLen.Select(0, this.txtLabelLen.Text.Length);
                        this.errorProvider1.SetError(this.txtLabelLen, strMess);
                    }
                }
                else if ((double.Parse(this.txtLabelLen.Text, nfi) > 242.5) || (double.Parse(this.txtLabelLen.Text, nfi) < 0))
                {
                    e.Cancel = true;
                    this.txtLabelLen.Select(0, this.txtLabelLen.Text.Length);
                    this.errorProvider1.SetError(this.txtLabelLen, strMess);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, a message is shown and the text is cleared without
                // setting e.Cancel, so focus can still leave the box.
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ResourceManage.GetString("MsgValNotNum"));
                this.txtLabelLen.Text = "";
            }
        }

        /// <summary>
        /// Same checks as txtLabelLen_Validating with a range of 0 to 999.9, so a plain whole
        /// number up to 9999 passes as tenths.
        /// </summary>
        private void txtLableSensor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.txtLableSensor.Text.Trim() == "")
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(this.txtLableSensor, strErrMess);
                }
                else if (!IsNumeric(this.txtLableSensor.Text))
                {
                    if (!IsNumeric2(this.txtLableSensor.Text))
                    {
                        e.Cancel = true;
                        this.txtLableSensor.Select(0, this.txtLableSensor.Text.Length);
                        this.errorProvider1.SetError(this.txtLableSensor, strMess);
                        return;
                    }
                    if (((double.Parse(this.txtLableSensor.Text, nfi) / 10) > 999.9) || ((double.Parse(this.txtLableSensor.Text, nfi) / 10) < 0))
                    {
                        e.Cancel = true;
                        this.txtLableSensor.Select(0, this.txtLableSensor.Text.Length);
                        this.errorProvider1.SetError(this.txtLableSensor, strMess);
                    }
                }
                else if ((double.Parse(this.txtLableSensor.Text, nfi) > 999.9) || (double.Parse(this.txtLableSensor.Text, nfi) < 0))
                {
                    e.Cancel = true;
                    this.txtLableSensor.Select(0, this.txtLableSensor.Text.Length);
                    this.errorProvider1.SetError(this.txtLableSensor, strMess);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ResourceManage.GetString("MsgValNotNum"));
                this.txtLableSensor.Text = "";
            }
        }

        /// <summary>
        /// Same rewrite as txtLabelLen_Validated, so "555" becomes "55.5".
        /// </summary>
        private void txtLableSensor_Validated(object sender, System.EventArgs e)
        {
            double lable_sensor_point;
            this.errorProvider1.SetError(this.txtLableSensor, "");
            if (!IsNumeric(this.txtLableSensor.Text) && IsNumeric2(this.txtLableSensor.Text))
            {
                lable_sensor_point = double.Parse(this.txtLableSensor.Text, nfi) / 10;
                nfi.NumberDecimalDigits = 1;
                this.txtLableSensor.Text = String.Format("{0}", lable_sensor_point.ToString("N", nfi));
            }
        }

        /// <summary>
        /// Same tenths rewrite, so "995" becomes "99.5".
        /// </summary>
        private void txtPeerSensor_Validated(object sender, System.EventArgs e)
        {
            double peer_sensor_point;
            this.errorProvider1.SetError(this.txtPeerSensor, "");
            if (!IsNumeric(this.txtPeerSensor.Text) && IsNumeric2(this.txtPeerSensor.Text))
            {
                peer_sensor_point = double.Parse(this.txtPeerSensor.Text, nfi) / 10;
                nfi.NumberDecimalDigits = 1;
                this.txtPeerSensor.Text = String.Format("{0}", peer_sensor_point.ToString("N", nfi));
            }
        }

        /// <summary>
        /// Same checks with a range of 0 to 99.9, so "999" passes as 99.9 and "1000" fails as 100.
        /// </summary>
        private void txtPeerSensor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.txtPeerSensor.Text.Trim() == "")
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(this.txtPeerSensor, strErrMess);
                }
                else if (!IsNumeric(this.txtPeerSensor.Text))
                {
                    if (!IsNumeric2(this.txtPeerSensor.Text))
                    {
                        e.Cancel = true;
                        this.txtPeerSensor.Select(0, this.txtPeerSensor.Text.Length);
                        this.errorProvider1.SetError(this.txtPeerSensor, strMess);
                        return;
                    }

                    if (((double.Parse(this.txtPeerSensor.Text, nfi) / 10) > 99.9) || ((double.Parse(this.txtPeerSensor.Text, nfi) / 10) < 0))
                    {
                        e.Cancel = true;
                        this.txtPeerSensor.Select(0, this.txtPeerSensor.Text.Length);
                        this.errorProvider1.SetError(this.txtPeerSensor, strMess);
                    }
                }
                else if ((double.Parse(this.txtPeerSensor.Text, nfi) > 99.9) || (double.Parse(this.txtPeerSensor.Text, nfi) < 0))
                {
                    e.Cancel = true;
                    this.txtPeerSensor.Select(0, this.txtPeerSensor.Text.Length);
                    this.errorProvider1.SetError(this.txtPeerSensor, strMess);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ResourceManage.GetString("MsgValNotNum"));
                this.txtPeerSensor.Text = "";
            }
        }

        /// <summary>
        /// Accepts only a whole number from 0 to 999. int.Parse uses the current culture, not nfi,
        /// and text it cannot read, such as "12.5", goes to the catch path that clears the box.
        /// </summary>
        private void txtHeadR_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.txtHeadR.Text.Trim() == "")
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(this.txtHeadR, strErrMess);
                }
                else
                {
                    if ((int.Parse(this.txtHeadR.Text) > 999) || (int.Parse(this.txtHeadR.Text) < 0))
                    {
                        e.Cancel = true;
                        this.txtHeadR.Select(0, this.txtHeadR.Text.Length);
                        this.errorProvider1.SetError(this.txtHeadR, strMess);
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ResourceManage.GetString("MsgValNotNum"));
                this.txtHeadR.Text = "";
            }
        }

        /// <summary>
        /// Rewrites a decorated whole number in plain form, so "012" becomes "12". A plain whole
        /// number makes IsNumeric false and is left alone.
        /// </summary>
        private void txtHeadR_Validated(object sender, System.EventArgs e)
        {
            this.errorProvider1.SetError(this.txtHeadR, "");
            if (IsNumeric(this.txtHeadR.Text))
            {
                double nTemp;
                nTemp = double.Parse(this.txtHeadR.Text, nfi);
                this.txtHeadR.Text = String.Format("{0}", (int)(nTemp));
            }
        }

        /// <summary>
        /// Same tenths rewrite as the label fields, so "995" becomes "99.5".
        /// </summary>
        private void txtPrintDistance_Validated(object sender, System.EventArgs e)
        {
            double print_distance;
            this.errorProvider1.SetError(this.txtPrintDistance, "");
            if (!IsNumeric(this.txtPrintDistance.Text) && IsNumeric2(this.txtPrintDistance.Text))
            {
                
                print_distance = double.Parse(this.txtPrintDistance.Text, nfi) / 10;
                nfi.NumberDecimalDigits = 1;
                this.txtPrintDistance.Text = String.Format("{0}", print_distance.ToString("N", nfi));
            }
        }

        /// <summary>
        /// Same checks with a range of 0 to 99.9 for plain whole numbers taken as tenths and for
        /// numbers as typed.
        /// </summary>
        private void txtPrintDistance_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.txtPrintDistance.Text.Trim() == "")
                {
                    e.Cancel = true;
                    this.errorProvider1.SetError(this.txtPrintDistance, strErrMess);
                }
                else if (!IsNumeric(this.txtPrintDistance.Text))
                {
                    if (!IsNumeric2(this.txtPrintDistance.Text))
                    {
                        e.Cancel = true;
                        this.txtPrintDistance.Select(0, this.txtPrintDistance.Text.Length);
                        this.errorProvider1.SetError(this.txtPrintDistance, strMess);
                        return;
                    }
                    if (((double.Parse(this.txtPrintDistance.Text, nfi) / 10) > 99.9) || ((double.Parse(this.txtPrintDistance.Text, nfi) / 10) < 0))
                    {
                        e.Cancel = true;
                        this.txtPrintDistance.Select(0, this.txtPrintDistance.Text.Length);
                        this.errorProvider1.SetError(this.txtPrintDistance, strMess);
                    }
                }
                else if ((double.Parse(this.txtPrintDistance.Text, nfi) > 99.9) || (double.Parse(this.txtPrintDistance.Text, nfi) < 0))
                {
                    e.Cancel = true;
                    this.txtPrintDistance.Select(0, this.txtPrintDistance.Text.Length);
                    this.errorProvider1.SetError(this.txtPrintDistance, strMess);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ResourceManage.GetString("MsgValNotNum"));
                this.txtPrintDistance.Text = "";
            }
        }

        /// <summary>
        /// Range checks are done in Validating; this only clears the error shown there.
        /// </summary>
        private void txtPrintDensity_Validated(object sender, System.EventArgs e)
        {
            this.errorProvider1.SetError(this.txtPrintDensity, "");
        }

        private void txtPrintDensity_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (!IsNumeric2(this.txtPrintDensity.Text.Trim()))
                {
                    e.Cancel = true;
                    this.txtPrintDensity.Select(0, this.txtPrintDensity.Text.Length);
                    this.errorProvider1.SetError(this.txtPrintDensity, strMess);
                }
                else
                {
                    if (this.txtPrintDensity.Text.Trim() == "")
                    {
                        e.Cancel = true;
                        this.errorProvider1.SetError(this.txtPrintDensity, strErrMess);
                    }
                    else
                    {
                        // Zero is rejected along with any value above 9.
                        if ((int.Parse(this.txtPrintDensity.Text) > 9) || (int.Parse(this.txtPrintDensity.Text) <= 0))
                        {
                            e.Cancel = true;
                            this.txtPrintDensity.Select(0, this.txtPrintDensity.Text.Length);
                            this.errorProvider1.SetError(this.txtPrintDensity, strMess);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, ResourceManage.GetString("MsgValNotNum"));
                this.txtPrintDensity.Text = "";
            }
        }

        /// <summary>
        /// Returns true only for text that parses with nfi and is not written as a plain integer.
        /// "12.5" is true because the value has a fraction. "12.0" and "012" are true because their
        /// length differs from "12". "12" is false, as is any text that does not parse.
        /// </summary>
        private bool IsNumeric(string sValue)
        {
            try
            {
                double temp = double.Parse(sValue, nfi);
                int ntemp = (int)temp;
                string num = String.Format("{0}", ntemp);
                double tempdouble = ntemp;
                if (temp != tempdouble)
                {
                    return true;
                }
                else
                {
                    // The value is whole here, so only the text length decides between plain and
                    // decorated forms.
                    if (sValue.Length != num.Length) return true;
                    else return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private bool IsNumeric2(string sValue)
        {
            try
            {
                Convert.ToDouble(sValue, nfi);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Single-bit masks ordered from the most significant bit, so wBitMask[k] selects bit 7
        /// minus k of a byte.
        /// </summary>
        private static byte[] wBitMask = new byte[8] { 128, 64, 32, 16, 8, 4, 2, 1 };

        /// <summary>
        /// Maps head slot index 0 to 4 to its list view and to the matching current and old status
        /// lists on scaleInfo. Any other index leaves all three outputs null.
        /// </summary>
        private void GetHeadStatus(int nIndx,
            out ListViewEx listViewCtrl,
            out SlpArrayList aHeadStatus,
            out SlpArrayList aOldHeadStatus)
        {
            // Setting every output first lets the default case leave the method with all out
            // parameters assigned.
            listViewCtrl = null;
            aHeadStatus = null;
            aOldHeadStatus = null;

            switch (nIndx)
            {
                default:
                    break;
                case 0:
                    listViewCtrl = this.listViewHeadDot;
                    aHeadStatus = this.scaleInfo.m_aHeadSts;
                    aOldHeadStatus = this.scaleInfo.m_aOldHeadSts;
                    break;
                case 1:
                    listViewCtrl = this.listViewHeadDot2;
                    aHeadStatus = this.scaleInfo.m_aHeadSts2;
                    aOldHeadStatus = this.scaleInfo.m_aOldHeadSts2;
                    break;
                case 2:
                    listViewCtrl = this.listViewHeadDot3;
                    aHeadStatus = this.scaleInfo.m_aHeadSts3;
                    aOldHeadStatus = this.scaleInfo.m_aOldHeadSts3;
                    break;
                case 3:
                    listViewCtrl = this.listViewHeadDot4;
                    aHeadStatus = this.scaleInfo.m_aHeadSts4;
                    aOldHeadStatus = this.scaleInfo.m_aOldHeadSts4;
                    break;
                case 4:
                    listViewCtrl = this.listViewHeadDot5;
                    aHeadStatus = this.scaleInfo.m_aHeadSts5;
                    aOldHeadStatus = this.scaleInfo.m_aOldHeadSts5;
                    break;
            }
        }
	}
}
