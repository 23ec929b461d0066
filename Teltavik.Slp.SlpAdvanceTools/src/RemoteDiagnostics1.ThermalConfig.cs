/*
 * Shows a scale's thermal print head settings, memory figures and faulty head dots in a
 * diagnostics form. It lets the operator edit head 1 settings and send them back, and it dumps the
 * shown values to a text file. On load and on refresh, doRequest and getScaleInfo run first.
 * RefreshThermalConfig then turns the raw scaleInfo values into a 52-slot string array that
 * getMessage copies into text boxes, and refreshBadHeadList decodes the per-head dot status bytes
 * into list views and aFaultyDots. Dump2File reads those boxes and aFaultyDots, so it reflects the
 * last refresh plus any unsent edits. The shared nfi format object is set to one decimal by
 * RefreshThermalConfig and to three by refreshBadHeadList.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text;

using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public partial class RemoteDiagnostics1 : FormEx
    {
        /// <summary>
        /// Copies the strings built by RefreshThermalConfig into the text boxes. The array needs at
        /// least 19 entries, and 51 for the IL-2000SA models, or indexing throws. Slot 9 is passed
        /// through ResourceManage.GetString rather than shown as it is.
        /// </summary>
        public void getMessage(string[] aStrings)
        {

            txtScales.Text = aStrings[8];
            txtModel.Text = ResourceManage.GetString(aStrings[9]);
            txtProID.Text = aStrings[7];
            txtMsize.Text = aStrings[5];
            txtFreeM.Text = aStrings[6];
            txtHeadR.Text = aStrings[12];
            txtPrintDistance.Text = aStrings[13];
            txtPrintDensity.Text = aStrings[14];
            // Head 1's label check reads slot 4, filled from m_nSensorAD, while heads 2 to 5 read
            // slot 16 plus the margin, where their own m_nSensorAD2 to m_nSensorAD5 values are
            // stored.
            txtLabelCheck.Text = aStrings[4];
            txtLabelLen.Text = aStrings[15];
            txtLableSensor.Text = aStrings[17];
            txtPeerSensor.Text = aStrings[18];

            // When IL-2000SA supports to make the dual size labels
            if (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A ||
                    scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D)
            {
                // Each further head's fields sit 8 slots after the previous head's, so head n (2
                // to 5) uses slots 12+8(n-1) to 18+8(n-1). Head 5's peel sensor value therefore
                // comes from slot 50.
                int nMangin = 0;

                //	Head 2
                nMangin = 8;

                txtHeadR2.Text = aStrings[12 + nMangin];
                txtPrintDistance2.Text = aStrings[13 + nMangin];
                txtPrintDensity2.Text = aStrings[14 + nMangin];
                // Slots 16 and 15 are read in swapped order here, label check from 16 and label
                // length from 15, which matches where RefreshThermalConfig stores the sensor AD
                // value and the label length for these heads.
                txtLabelCheck2.Text = aStrings[16 + nMangin];
                txtLabelLen2.Text = aStrings[15 + nMangin];
                txtLableSensor2.Text = aStrings[17 + nMangin];
                txtPeerSensor2.Text = aStrings[18 + nMangin];

                //	Head 3
                nMangin = 16;

                txtHeadR3.Text = aStrings[12 + nMangin];
                txtPrintDistance3.Text = aStrings[13 + nMangin];
                txtPrintDensity3.Text = aStrings[14 + nMangin];
                txtLabelCheck3.Text = aStrings[16 + nMangin];
                txtLabelLen3.Text = aStrings[15 + nMangin];
                txtLableSensor3.Text = aStrings[17 + nMangin];
                txtPeerSensor3.Text = aStrings[18 + nMangin];

                //	Head 4
                nMangin = 24;

                txtHeadR4.Text = aStrings[12 + nMangin];
                txtPrintDistance4.Text = aStrings[13 + nMangin];
                txtPrintDensity4.Text = aStrings[14 + nMangin];
                txtLabelCheck4.Text = aStrings[16 + nMangin];
                txtLabelLen4.Text = aStrings[15 + nMangin];
                txtLableSensor4.Text = aStrings[17 + nMangin];
                txtPeerSensor4.Text = aStrings[18 + nMangin];

                //	Head 5
                nMangin = 32;

                txtHeadR5.Text = aStrings[12 + nMangin];
                txtPrintDistance5.Text = aStrings[13 + nMangin];
                txtPrintDensity5.Text = aStrings[14 + nMangin];
                txtLabelCheck5.Text = aStrings[16 + nMangin];
                txtLabelLen5.Text = aStrings[15 + nMangin];
                txtLableSensor5.Text = aStrings[17 + nMangin];
                txtPeerSensor5.Text = aStrings[18 + nMangin];
            }
        }

        /// <summary>
        /// Sets the head 1 editable boxes and the Send button from nFlg. A value of 0 makes them
        /// read-only and colours them with backcolor, which is captured at load. Any other value
        /// makes them writable on white. txtLabelCheck is not touched. This must run after
        /// backcolor has been read.
        /// </summary>
        private void isSendEnabled()
        {
            // When scale supports to send thermal head data, read only set to false.
            if (nFlg == 0)
            {
                txtHeadR.ReadOnly = true;
                txtHeadR.BackColor = backcolor;
                txtPrintDistance.ReadOnly = true;
                txtPrintDistance.BackColor = backcolor;
                txtPrintDensity.ReadOnly = true;
                txtPrintDensity.BackColor = backcolor;
                txtLabelLen.ReadOnly = true;
                txtLabelLen.BackColor = backcolor;
                txtLableSensor.ReadOnly = true;
                txtLableSensor.BackColor = backcolor;
                txtPeerSensor.ReadOnly = true;
                txtPeerSensor.BackColor = backcolor;
                btSend.Enabled = false;
            }
            else
            {
                txtHeadR.ReadOnly = false;
                txtHeadR.BackColor = Color.White;
                txtPrintDistance.ReadOnly = false;
                txtPrintDistance.BackColor = Color.White;
                txtPrintDensity.ReadOnly = false;
                txtPrintDensity.BackColor = Color.White;
                // Making it possible to update to certain scale's json file.
                txtLabelLen.ReadOnly = false;
                txtLabelLen.BackColor = Color.White;
                txtLableSensor.ReadOnly = false;
                txtLableSensor.BackColor = Color.White;
                txtPeerSensor.ReadOnly = false;
                txtPeerSensor.BackColor = Color.White;
                btSend.Enabled = true;
            }
        }

        /// <summary>
        /// Asks for a target file, writes the dump, then offers to open it. If the dialog is
        /// cancelled, nothing is written. If the write fails, the exception text is shown instead
        /// of the offer.
        /// </summary>
        private void btDump_Click(object sender, System.EventArgs e)
        {
            using (SaveFileDialog dlgSaveFile = new SaveFileDialog())
            {
                //	Filtering by text files
                dlgSaveFile.Filter = "Text Files(*.txt)|*.txt|All Files(*.*)|*.*";
                // The dialog asks before replacing an existing file; once confirmed, Dump2File
                // overwrites it rather than appending.
                dlgSaveFile.OverwritePrompt = true;

                //	make scale name as the default of diagnostic file,
                //	because user doesn't remind scale name when dump the file
                dlgSaveFile.FileName = scaleSts.m_sName + "_Diag.txt";

                if (dlgSaveFile.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        Dump2File(dlgSaveFile.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, theApp.sSoftName,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }


                    // The prompt is shown only after Dump2File returns without an exception.
                    if (MessageBox.Show(ResourceManage.GetString("Configuration data saved to file. Do you wish to view the file Contents?"),
                                             theApp.sSoftName,
                                             MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation)
                                             == DialogResult.Yes)
                    {
                        ViewFile(dlgSaveFile.FileName);
                    }
                }
            }

        }

        /// <summary>
        /// Writes a fixed 22-line header followed by one line per entry in aFaultyDots, so the
        /// array is sized 22 + aFaultyDots.Count. Any exception, such as an unwritable path, is
        /// logged and passed on to the caller.
        /// </summary>
        private void Dump2File(string dir)
        {
            try
            {
                string[] aThermalMsg = new string[22 + aFaultyDots.Count];

                int k;
                // Gap length is taken from scaleSts.m_ScaleInfo rather than from a text box and
                // divided by 10.0, so a stored 25 is written as 2.5 mm.
                double nGapLen = scaleSts.m_ScaleInfo.m_ThermConfig.m_nGapLen / 10.0;

                aThermalMsg[0] = "       Scale Diagnostic Data";
                aThermalMsg[1] = "       ------------------------";
                aThermalMsg[2] = "";
                // DateTime.Now.ToString formats the time with the current culture's date and time
                // pattern.
                aThermalMsg[3] = "  Printed: " + DateTime.Now.ToString();
                aThermalMsg[4] = "";
                aThermalMsg[5] = "  Scale:   " + string.Format("{0}", txtScales.Text);
                aThermalMsg[6] = "";
                aThermalMsg[7] = "Model:           " + string.Format("{0}", txtModel.Text);
                aThermalMsg[8] = "Program Version: " + string.Format("{0}", txtProID.Text.TrimStart());
                aThermalMsg[9] = "Total Memory:    " + string.Format("{0}", txtMsize.Text);
                aThermalMsg[10] = "Free Memory:     " + string.Format("{0}", txtFreeM.Text);
                aThermalMsg[11] = "";
                aThermalMsg[12] = "Thermal Head Data:";
                // The thermal lines use only head 1's boxes; the head 2 to 5 boxes shown for
                // IL-2000SA models do not appear in the file.
                aThermalMsg[13] = "Head resistance:       " + string.Format("{0}", txtHeadR.Text);
                aThermalMsg[14] = "Print distance:        " + string.Format("{0}", txtPrintDistance.Text);
                aThermalMsg[15] = "Print density:         " + string.Format("{0}", txtPrintDensity.Text) + "  (1=Light, 9=Dark)";
                aThermalMsg[16] = "label sensor check:    " + string.Format("{0}", txtLabelCheck.Text);
                aThermalMsg[17] = "Label length:          " + string.Format("{0}", txtLabelLen.Text) + " mm";
                aThermalMsg[18] = "Gap length:            " + string.Format("{0}", nGapLen) + " mm";
                aThermalMsg[19] = "label sensor distance: " + string.Format("{0}", txtLableSensor.Text) + " mm";
                aThermalMsg[20] = "Faulty head dots:";
                aThermalMsg[21] = "  Column (Dot No.)    Position (Distance from left end of print head)";

                string[] badheads = new string[aFaultyDots.Count];
                // ToArray(typeof(string)) requires every aFaultyDots entry to be a string, which
                // holds because refreshBadHeadList adds only strings.
                badheads = (string[])aFaultyDots.ToArray(typeof(string));

                for (k = 0; k < aFaultyDots.Count; k++)
                {
                    aThermalMsg[22 + k] = string.Format("{0}", badheads[k]);
                }

                // StreamWriter creates or truncates the file and writes UTF-8 text. The using
                // block closes it even if a write throws.
                using (StreamWriter file = new StreamWriter(dir))
                {
                    foreach (string sMsg in aThermalMsg)
                    {
                        file.WriteLine(sMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace after logging, so btDump_Click can
                // show the message and skip the view prompt.
                SlpClient.m_EventLog.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Assigning FileName replaces the "notepad" passed to the constructor. With
        /// UseShellExecute, the shell opens the dump in the program associated with its extension.
        /// The process is started and not waited on.
        /// </summary>
        private void ViewFile(string dir)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("notepad");
            startInfo.FileName = dir;
            startInfo.UseShellExecute = true;

            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();
        }

        private void btClose_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void btRefresh_Click(object sender, System.EventArgs e)
        {
            // The existing controls are kept, so only the data is reloaded.
            doRequest();
            // getScaleInfo must run before the two refresh calls because both read scaleInfo.
            // RefreshThermalConfig also resets nfi to one decimal before refreshBadHeadList
            // switches it to three.
            getScaleInfo();
            RefreshThermalConfig();
            refreshBadHeadList();
        }

        /// <summary>
        /// Converts scaleInfo's raw fields to text and passes them to getMessage. When scaleInfo is
        /// null, nothing changes. Any exception is logged only, and the boxes keep their previous
        /// text. Slots 0 to 19 cover the scale and head 1. Slots 20 to 51 hold heads 2 to 5, eight
        /// slots per head, and are filled only for IL-2000SA models.
        /// </summary>
        private void RefreshThermalConfig()
        {
            try
            {
                if (scaleInfo != null)
                {
                    string[] aMsg = new string[52];
                    double nConversionRate = 3;
                    double nUnit = 10000000;
                    double nMm = 10.0;
                    double nHeadDist = scaleInfo.m_ThermConfig.m_nHeadDist;
                    double nLable = 0.0;
                    // For these seven models, the shown label length includes the gap: m_nLabelLen
                    // 400 and m_nGapLen 30 give (400+30)/10 = 43.0. Other models show
                    // m_nLabelLen/10 alone, which is the form SetSendData writes back.
                    if ((scaleSts.m_nModel == SlpScaleModel.SR_2000A_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.NET_3_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.NET_4_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL2000CA) ||
                        (scaleSts.m_nModel == SlpScaleModel.WPFNet_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D))
                    {
                        nLable = ((scaleInfo.m_ThermConfig.m_nLabelLen + scaleInfo.m_ThermConfig.m_nGapLen) / nMm);
                    }
                    else
                    {
                        nLable = (scaleInfo.m_ThermConfig.m_nLabelLen) / nMm;
                    }
                    // Sensor distances are stored in tenths, so a stored 125 is shown as 12.5.
                    double nLableSensor = (scaleInfo.m_ThermConfig.m_nLabelSensorDist) / nMm;

                    double nPeerSensor = (scaleInfo.m_ThermConfig.m_nPeelSensorDist) / nMm;
                    double nPrintDis = 0.0;

                    if ((scaleSts.m_nModel == SlpScaleModel.SR_2000A_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.NET_3_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.NET_4_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL2000CA) ||
                        (scaleSts.m_nModel == SlpScaleModel.WPFNet_D) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D))
                    {
                        // The int cast and the integer division by 10000 drop the remainder before
                        // the division by 10.0: 123456 becomes 12, then 1.2.
                        nPrintDis = Math.Round(((int)nHeadDist / 10000 / 10.0), 1);
                    }
                    else
                    {
                        // Other models scale by 3/10000000: a stored 5000000 gives
                        // 15000000/10000000 = 1.5, which SetSendData turns back into 5000000.
                        nPrintDis = Math.Round((double)((nHeadDist * nConversionRate) / nUnit), 1); /*mms*/
                    }

                    // nfi is shared with refreshBadHeadList, which sets three digits, so it is set
                    // to one here before any "N" formatting. "N" also inserts nfi's group
                    // separators in large values.
                    nfi.NumberDecimalDigits = 1;
                    // Slot 0 holds scaleInfo's own m_nHeadResistance. The value shown for head 1
                    // is slot 12, taken from m_ThermConfig.
                    aMsg[0] = string.Format("{0}", scaleInfo.m_nHeadResistance);
                    // This evaluates (10*3)/10000000 = 0.000003, which rounds to 0.
                    aMsg[1] = string.Format("{0}", Math.Round((double)((nMm * nConversionRate) / nUnit), 1)); /*mms*/
                    aMsg[2] = string.Format("{0}", scaleInfo.m_nHeadPrintDensity);
                    aMsg[3] = string.Format("{0}", scaleInfo.m_bIsHeadStsValid);
                    aMsg[4] = string.Format("{0}", scaleInfo.m_nSensorAD);
                    // The KB suffix is added here, so the dump writes memory sizes exactly as the
                    // boxes show them.
                    aMsg[5] = string.Format("{0}KB", scaleInfo.m_nTotalMem);
                    aMsg[6] = string.Format("{0}KB", scaleInfo.m_nFreeMem);
                    // If m_sProgID is null, TrimStart throws. The catch below logs it, and no box
                    // is updated.
                    aMsg[7] = string.Format("{0}", scaleInfo.m_sProgID.TrimStart());
                    aMsg[8] = string.Format("ID={0}:{1}", scaleSts.m_nId, scaleSts.m_sName);

                    // NET_3_D is split by flags checked in order, so m_bUNI_3 wins over m_bUNI_5
                    // and m_bWM_NANO, and when none is set the text is "UNI7". All other models
                    // except SR_2000A_D show the enum member's name.
                    if (scaleSts.m_nModel == SlpScaleModel.SR_2000A_D)
                    {
                        aMsg[9] = "SR-2000A/IL-2000SA";
                    }
                    else if (scaleSts.m_nModel == SlpScaleModel.NET_3_D)
                    {
                        if (scaleSts.m_bUNI_3)
                            aMsg[9] = "UNI-3";
                        else if (scaleSts.m_bUNI_5)
                            aMsg[9] = "UNI-5";
                        else if (scaleSts.m_bWM_NANO)
                            aMsg[9] = "WM-NANO";
                        else
                            aMsg[9] = "UNI7";
                    }
                    else
                    {
                        aMsg[9] = string.Format("{0}", scaleSts.m_nModel);
                    }

                    aMsg[10] = string.Format("{0}", scaleSts.m_nId);
                    aMsg[11] = string.Format("{0}", scaleSts.m_sName);
                    aMsg[12] = string.Format("{0}", scaleInfo.m_ThermConfig.m_nHeadResistance);
                    aMsg[13] = string.Format("{0}", nPrintDis.ToString("N", nfi));
                    aMsg[14] = string.Format("{0}", scaleInfo.m_ThermConfig.m_nDensity);
                    aMsg[15] = string.Format("{0}", nLable.ToString("N", nfi));
                    // Slot 16 holds head 1's raw gap length, while heads 2 to 5 store their sensor
                    // AD value at slot 16 plus the margin.
                    aMsg[16] = string.Format("{0}", scaleInfo.m_ThermConfig.m_nGapLen);
                    aMsg[17] = string.Format("{0}", nLableSensor.ToString("N", nfi));
                    aMsg[18] = string.Format("{0}", nPeerSensor.ToString("N", nfi));
                    aMsg[19] = string.Format("{0}", scaleInfo.m_ThermConfig.m_nHeadErr);

                    // When IL-2000SA supports to make the dual size labels
                    if ((scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A) ||
                        (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D))
                    {
                        // Heads 2 to 5 always use the division form of print distance and the
                        // label-plus-gap form of label length, as head 1 does for these models.
                        // Their values come from m_ThermConfig2 to m_ThermConfig5.
                        int nMangin = 0;

                        //	Head 2
                        nMangin = 8;

                        aMsg[12 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig2.m_nHeadResistance);

                        nHeadDist = scaleInfo.m_ThermConfig2.m_nHeadDist;
                        nPrintDis = Math.Round(((int)nHeadDist / 10000 / 10.0), 1);
                        aMsg[13 + nMangin] = string.Format("{0}", nPrintDis.ToString("N", nfi));
                        aMsg[14 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig2.m_nDensity);

                        nLable = ((scaleInfo.m_ThermConfig2.m_nLabelLen + scaleInfo.m_ThermConfig2.m_nGapLen) / nMm);
                        aMsg[15 + nMangin] = string.Format("{0}", nLable.ToString("N", nfi));
                        aMsg[16 + nMangin] = string.Format("{0}", scaleInfo.m_nSensorAD2);

                        nLableSensor = (scaleInfo.m_ThermConfig2.m_nLabelSensorDist) / nMm;
                        aMsg[17 + nMangin] = string.Format("{0}", nLableSensor.ToString("N", nfi));

                        nPeerSensor = (scaleInfo.m_ThermConfig2.m_nPeelSensorDist) / nMm;
                        aMsg[18 + nMangin] = string.Format("{0}", nPeerSensor.ToString("N", nfi));

                        aMsg[19 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig2.m_nHeadErr);

                        //	Head 3
                        nMangin = 16;

                        aMsg[12 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig3.m_nHeadResistance);

                        nHeadDist = scaleInfo.m_ThermConfig3.m_nHeadDist;
                        nPrintDis = Math.Round(((int)nHeadDist / 10000 / 10.0), 1);
                        aMsg[13 + nMangin] = string.Format("{0}", nPrintDis.ToString("N", nfi));
                        aMsg[14 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig3.m_nDensity);

                        nLable = ((scaleInfo.m_ThermConfig3.m_nLabelLen + scaleInfo.m_ThermConfig3.m_nGapLen) / nMm);
                        aMsg[15 + nMangin] = string.Format("{0}", nLable.ToString("N", nfi));
                        aMsg[16 + nMangin] = string.Format("{0}", scaleInfo.m_nSensorAD3);

                        nLableSensor = (scaleInfo.m_ThermConfig3.m_nLabelSensorDist) / nMm;
                        aMsg[17 + nMangin] = string.Format("{0}", nLableSensor.ToString("N", nfi));

                        nPeerSensor = (scaleInfo.m_ThermConfig3.m_nPeelSensorDist) / nMm;
                        aMsg[18 + nMangin] = string.Format("{0}", nPeerSensor.ToString("N", nfi));

                        aMsg[19 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig3.m_nHeadErr);

                        //	Head 4
                        nMangin = 24;

                        aMsg[12 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig4.m_nHeadResistance);

                        nHeadDist = scaleInfo.m_ThermConfig4.m_nHeadDist;
                        nPrintDis = Math.Round(((int)nHeadDist / 10000 / 10.0), 1);
                        aMsg[13 + nMangin] = string.Format("{0}", nPrintDis.ToString("N", nfi));
                        aMsg[14 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig4.m_nDensity);

                        nLable = ((scaleInfo.m_ThermConfig4.m_nLabelLen + scaleInfo.m_ThermConfig4.m_nGapLen) / nMm);
                        aMsg[15 + nMangin] = string.Format("{0}", nLable.ToString("N", nfi));
                        aMsg[16 + nMangin] = string.Format("{0}", scaleInfo.m_nSensorAD4);

                        nLableSensor = (scaleInfo.m_ThermConfig4.m_nLabelSensorDist) / nMm;
                        aMsg[17 + nMangin] = string.Format("{0}", nLableSensor.ToString("N", nfi));

                        nPeerSensor = (scaleInfo.m_ThermConfig4.m_nPeelSensorDist) / nMm;
                        aMsg[18 + nMangin] = string.Format("{0}", nPeerSensor.ToString("N", nfi));

                        aMsg[19 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig4.m_nHeadErr);

                        //	Head 5
                        nMangin = 32;

                        aMsg[12 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig5.m_nHeadResistance);

                        nHeadDist = scaleInfo.m_ThermConfig5.m_nHeadDist;
                        nPrintDis = Math.Round(((int)nHeadDist / 10000 / 10.0), 1);
                        aMsg[13 + nMangin] = string.Format("{0}", nPrintDis.ToString("N", nfi));
                        aMsg[14 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig5.m_nDensity);

                        nLable = ((scaleInfo.m_ThermConfig5.m_nLabelLen + scaleInfo.m_ThermConfig5.m_nGapLen) / nMm);
                        aMsg[15 + nMangin] = string.Format("{0}", nLable.ToString("N", nfi));
                        aMsg[16 + nMangin] = string.Format("{0}", scaleInfo.m_nSensorAD5);

                        nLableSensor = (scaleInfo.m_ThermConfig5.m_nLabelSensorDist) / nMm;
                        aMsg[17 + nMangin] = string.Format("{0}", nLableSensor.ToString("N", nfi));

                        nPeerSensor = (scaleInfo.m_ThermConfig5.m_nPeelSensorDist) / nMm;
                        aMsg[18 + nMangin] = string.Format("{0}", nPeerSensor.ToString("N", nfi));

                        aMsg[19 + nMangin] = string.Format("{0}", scaleInfo.m_ThermConfig5.m_nHeadErr);
                    }

                    // getMessage runs only after every slot is built, so an exception partway
                    // through leaves all boxes unchanged.
                    getMessage(aMsg);
                }
            }
            catch (Exception ex)
            {
                SlpClient.m_EventLog.LogException(ex);
            }
        }

        /// <summary>
        /// Settles editability and visibility before loading data. backcolor must be read before
        /// isSendEnabled uses it, and nFlg must have its final value before isSendEnabled runs.
        /// Data then loads in the same order as Refresh, with initBadHeadList creating the two list
        /// columns before refreshBadHeadList fills the rows.
        /// </summary>
        private void RemoteDiagnostics_Load(object sender, System.EventArgs e)
        {
            backcolor = txtHeadR.BackColor;

            // If scale supports, make scale able to save thermal data.
            if (!m_SlpClient.IsOperationSupported(SlpOperationId.SUPPORT_THERMALHEADDATA))
            {
                // nFlg is 0 when the scale does not report SUPPORT_THERMALHEADDATA and 1 when it
                // does.
                nFlg = 0;
            }
            else
            {
                nFlg = 1;
            }

            //	apply to lablesensor distance
            if (scaleSts.m_nModel == SlpScaleModel.NET_3_D ||
                scaleSts.m_nModel == SlpScaleModel.NET_4_D ||
                // When new scale model is added - the IL-2000CA model
                scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A ||
                scaleSts.m_nModel == SlpScaleModel.IL2000CA ||
                scaleSts.m_nModel == SlpScaleModel.WPFNet_D ||
                scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D)
            {
                // label sensor is removed
                lblPeelSensorDistance.Visible = false;
                txtPeerSensor.Visible = false;
                lblPeelSensorDistanceMM.Visible = false;

                // When IL-2000SA supports to make the dual size labels
                if ((scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A) || (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D))
                {
                    // The head 1 controls were just hidden, so copying their Visible values hides
                    // the peel sensor controls of heads 2 to 5 as well.
                    lblPeelSensorDistance2.Visible = lblPeelSensorDistance3.Visible = lblPeelSensorDistance4.Visible = lblPeelSensorDistance5.Visible = lblPeelSensorDistance.Visible;
                    txtPeerSensor2.Visible = txtPeerSensor3.Visible = txtPeerSensor4.Visible = txtPeerSensor5.Visible = txtPeerSensor.Visible;

                    lblPeelSensorDistanceMM2.Visible = lblPeelSensorDistanceMM3.Visible = lblPeelSensorDistanceMM4.Visible = lblPeelSensorDistanceMM5.Visible = lblPeelSensorDistanceMM.Visible;
                }
            }

            // For these seven models, nFlg is forced to 0 whatever the support check found, so
            // Send stays disabled, and Dump and Refresh are disabled too. SR_2000A_D is in this
            // list but not the one above, so it keeps its peel sensor controls.
            if ((scaleSts.m_nModel == SlpScaleModel.SR_2000A_D) ||
                (scaleSts.m_nModel == SlpScaleModel.NET_3_D) ||
                (scaleSts.m_nModel == SlpScaleModel.NET_4_D) ||
                (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_A) ||
                (scaleSts.m_nModel == SlpScaleModel.IL2000CA) ||
                (scaleSts.m_nModel == SlpScaleModel.WPFNet_D) ||
                (scaleSts.m_nModel == SlpScaleModel.IL_2000SA_D))
            {
                nFlg = 0;
                btDump.Enabled = false;
                btRefresh.Enabled = false;
            }

            isSendEnabled();

            doRequest();
            getScaleInfo();

            RefreshThermalConfig();

            initBadHeadList();
            refreshBadHeadList();

            // The three buttons are hidden after isSendEnabled has set Send's Enabled state.
            if (theApp.m_bIsSilkVersion)
            {
                this.btSend.Visible = false;
                this.btDump.Visible = false;
                this.btRefresh.Visible = false;
            }
        }

        /// <summary>
        /// Picks the target scales, writes the head 1 boxes into scaleInfo, queues two UPD commands
        /// and waits in a progress dialog. The success event and message appear only when the
        /// request is accepted and the progress result is Finished.
        /// </summary>
        private void btSend_Click(object sender, System.EventArgs e)
        {
            int nRequestId;

            ArrayList aSelDests = new ArrayList();

            using (SelectScales frmSel = new SelectScales(m_SlpClient, (int)scaleSts.m_nModel))
            {
                // When IsSelectNeeded is false, the dialog is not shown and its m_SelectScales
                // list is used as it is.
                if (frmSel.IsSelectNeeded())
                {
                    if (frmSel.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }
                aSelDests = frmSel.m_SelectScales;
            }
            // scaleInfo is fetched again before SetSendData, so the edited values go into the
            // object that the first command then carries as its tag.
            getScaleInfo();
            try
            {
                SetSendData(scaleInfo);
            }
            catch (Exception ex)
            {
                // A parse failure, such as letters in a box or a density above 255 for byte.Parse,
                // shows the exception text and sends nothing.
                MessageBox.Show(ex.Message, theApp.sSoftName,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string strMsg = ResourceManage.GetString("Sending thermal configuration data to scale completed OK");

            ArrayList aCmds = new ArrayList();
            SlpScaleCmd cmdEvent = null;

            // Only this first command carries scaleInfo in m_Tag; the second one is queued without
            // a tag.
            cmdEvent = new SlpScaleCmd(SlpScaleOp.UPD, 3, 0, 0);
            cmdEvent.m_Tag = scaleInfo;
            aCmds.Add(cmdEvent);

            cmdEvent = new SlpScaleCmd(SlpScaleOp.UPD, 13, 0, 0);
            aCmds.Add(cmdEvent);

            // If RequestScaleOp returns anything but OK, the method ends without a message.
            if (m_SlpClient.RequestScaleOp(aSelDests, aCmds, out nRequestId) == SlpErrCode.OK)
            {
                using (ScaleCommsProgress frmComm = new ScaleCommsProgress())
                {
                    frmComm.m_nRequestId = nRequestId;
                    frmComm.m_SlpClient = m_SlpClient;
                    frmComm.ShowDialog();

                    // If the request ends in any state but Finished, the method returns here
                    // without logging the event or showing the success message.
                    if (frmComm.m_Result != SlpScaleCmdStatus.Finished)
                    {
                        return;
                    }
                }

                string strEvent;
                strEvent = String.Format(ResourceManage.GetString("ThermalHeadMessage"),
                    scaleSts.m_sAddress, scaleSts.m_nId);

                SlpClient.m_EventLog.LogAppEvent(0, strEvent);

                MessageBox.Show(strMsg,
                         theApp.sSoftName,
                         MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Writes only head 1's fields back into scaleInfo, reversing RefreshThermalConfig's
        /// conversions for the non-listed models. A print distance of 1.5 becomes
        /// round(1.5*10000000/3) = 5000000, and a label length of 43.0 becomes 430. Decimal boxes
        /// parse with nfi, while integer boxes use the current culture. A parse failure throws to
        /// btSend_Click, and fields assigned before it keep their new values.
        /// </summary>
        private void SetSendData(SlpScaleInfo scaleInfo)
        {
            scaleInfo.m_ThermConfig.m_nHeadResistance = Int32.Parse(txtHeadR.Text);
            scaleInfo.m_ThermConfig.m_nHeadDist = (int)Math.Round((Double.Parse(txtPrintDistance.Text, nfi) * 10000000.0 / 3.0), 0);

            scaleInfo.m_ThermConfig.m_nDensity = byte.Parse(txtPrintDensity.Text);
            scaleInfo.m_ThermConfig.m_nLabelLen = (int)Math.Round((Double.Parse(txtLabelLen.Text, nfi) * 10.0), 0);
            scaleInfo.m_ThermConfig.m_nLabelSensorDist = (int)Math.Round((Double.Parse(txtLableSensor.Text, nfi) * 10.0), 0);
            scaleInfo.m_ThermConfig.m_nPeelSensorDist = (int)Math.Round((Double.Parse(txtPeerSensor.Text, nfi) * 10.0), 0);

            scaleInfo.m_nModel = scaleSts.m_nModel;
        }

        private void initBadHeadList()
        {
            // Clearing first lets this run more than once without adding duplicate columns.
            listViewHeadDot.Columns.Clear();
            //	Column count is fixed as 2 columns,
            //	because we can know from scale.

            listViewHeadDot.Columns.Add(ResourceManage.GetString("Column (Dot No)"), 100, HorizontalAlignment.Left);
            listViewHeadDot.Columns.Add(ResourceManage.GetString("Position (Distance from left side)"), 200, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Rebuilds the faulty dot lists of all five heads from the status bytes behind
        /// GetHeadStatus. Each byte covers eight dots, and bytes that IsNormalDotStatus accepts are
        /// skipped. Each bit that CheckBit rejects becomes a row. Any exception ends the scan
        /// silently, leaving the rows added so far.
        /// </summary>
        private void refreshBadHeadList()
        {
            int i, j, nLevel;
            double nHeadPos = 0.0;		// The position of head dot.
            try
            {
                // Both lists are cleared first, so repeated refreshes do not pile up entries.
                listViewHeadDot.Items.Clear();
                aFaultyDots.Clear();
                ListViewItem vi = null;
                string[] strDotInfo = new string[2];
                ListViewEx m_HeadStatus = null;
                SlpArrayList arrHeadStatus = null;
                SlpArrayList arrHeadStatusCol = null;

                // When IL-2000SA supports to make the dual size labels
                // Scale supports to have differnt heads data.
                int nConnectedHead = 0;
                for (int k = 0; k < 5; k++)
                {
                    GetHeadStatus(k, out m_HeadStatus, out arrHeadStatus, out arrHeadStatusCol);
                    m_HeadStatus.Items.Clear();
                    // m_aHeadStatusSizeList[k] sets how many status bytes are read for head k;
                    // zero skips that head.
                    nConnectedHead = (int)scaleInfo.m_aHeadStatusSizeList[k];

                    for (i = 0; i < nConnectedHead; i++)
                    {
                        // The Count check skips indexes past the end of the status array instead
                        // of throwing.
                        if ((arrHeadStatus.Count > i) && (!IsNormalDotStatus((byte)arrHeadStatus[i])))
                        {
                            for (j = 0; j < 8; j++)
                            {
                                // With CheckBit's rule, a dot is faulty when its bit is set on the
                                // six models listed there, and when its bit is clear on any other
                                // model.
                                if (!CheckBit((byte)arrHeadStatus[i], j))
                                {
                                    nLevel = 0;
                                    // The matching bit of arrHeadStatusCol sets the level. If
                                    // CheckBit accepts it, the level is 1 and icon 0 is used;
                                    // otherwise the level is 0 and icon 1.
                                    if (CheckBit((byte)arrHeadStatusCol[i], j))
                                        nLevel = 1;

                                    // This leaves nfi at three decimals after the scan;
                                    // RefreshThermalConfig sets it back to one before its own
                                    // formatting.
                                    nfi.NumberDecimalDigits = 3;

                                    // The dot number is j + 8i. For byte 2, bit 3 (dot 19), the
                                    // position is 19*83/1000 = 1.577 mm on NET-4 scales,
                                    // 19*125/1000 = 2.375 mm on SR_2000A and NET_3_D, and
                                    // 19*135/1000 = 2.565 mm otherwise.
                                    if (Utils.SlpUtils.IsNet4Scale(scaleInfo.m_nModel))
                                        nHeadPos = (((double)(j + (i * 8)) * 83) / 1000.0); /*mms*/
                                    else if (scaleInfo.m_nModel == SlpScaleModel.SR_2000A_D ||
                                            scaleInfo.m_nModel == SlpScaleModel.SR_2000A_A ||
                                            scaleInfo.m_nModel == SlpScaleModel.NET_3_D)
                                        nHeadPos = (((double)(j + (i * 8)) * 125) / 1000.0); /*mms*/
                                    else
                                        nHeadPos = (((double)(j + (i * 8)) * 135) / 1000.0); /*mms*/

                                    // The padding in the branches below shrinks by one space once
                                    // the count of earlier entries reaches 10 and again at 100; it
                                    // depends on that count, not on the width of the dot number.
                                    // From 1000 entries on, strDot stays empty and an empty line
                                    // is added.
                                    string strDot = "";
                                    strDotInfo[0] = string.Format("{0}", (j + (i * 8)));
                                    strDotInfo[1] = nHeadPos.ToString("N", nfi) + " mm";
                                    // Only head index 0 feeds aFaultyDots, so Dump2File lists
                                    // faulty dots for the first head alone.
                                    if (k == 0)
                                    {
                                        // Checking need at the end.
                                        if (aFaultyDots.Count < 10)
                                        {
                                            strDot = "    " + strDotInfo[0] + "                     " + strDotInfo[1];
                                        }
                                        else if (aFaultyDots.Count < 100)
                                        {
                                            strDot = "    " + strDotInfo[0] + "                    " + strDotInfo[1];
                                        }
                                        else if (aFaultyDots.Count < 1000)
                                        {
                                            strDot = "    " + strDotInfo[0] + "                   " + strDotInfo[1];
                                        }

                                        aFaultyDots.Add(strDot);
                                    }

                                    //	init item
                                    vi = new ListViewItem(strDotInfo);

                                    //	choose icon
                                    if (nLevel == 0)
                                        vi.ImageIndex = 1;
                                    else
                                        vi.ImageIndex = 0;

                                    //	display the list
                                    m_HeadStatus.Items.Add(vi);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A status byte counts as normal, with no faulty dot, when it is 0x00 on the six listed
        /// models and 0xFF on any other model, matching CheckBit's bit polarity.
        /// </summary>
        private bool IsNormalDotStatus(byte nDotStatus)
        {
            bool bRet = true;
            switch (scaleInfo.m_nModel)
            {
                case SlpScaleModel.NET_3_D:
                case SlpScaleModel.IL_2000SA_A:
                case SlpScaleModel.NET_4_D:
                case SlpScaleModel.IL2000CA:
                case SlpScaleModel.WPFNet_D:
                case SlpScaleModel.IL_2000SA_D:
                    if (nDotStatus != 0x00)
                    {
                        bRet = false;
                    }
                    break;
                default:
                    if (nDotStatus != 0xff)
                    {
                        bRet = false;
                    }
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Reports whether bit pIdx of pData reads as OK. On the six listed models a clear masked
        /// bit is OK; on others a set bit is OK. pIdx indexes wBitMask, and callers pass 0 to 7. If
        /// wBitMask[pIdx] were 0x08, a byte 0x08 would give false on NET_3_D and true on
        /// SR_2000A_D.
        /// </summary>
        private bool CheckBit(byte pData, int pIdx)
        {
            bool bRet = true;

            switch (scaleInfo.m_nModel)
            {
                // When new scale model is added - the IL-2000CA model
                case SlpScaleModel.NET_3_D:
                case SlpScaleModel.IL_2000SA_A:
                case SlpScaleModel.NET_4_D:
                case SlpScaleModel.IL2000CA:
                case SlpScaleModel.WPFNet_D:
                case SlpScaleModel.IL_2000SA_D:

                    bRet = ((pData & wBitMask[pIdx]) == 0);
                    break;

                default:
                    bRet = ((pData & wBitMask[pIdx]) > 0);
                    break;
            }

            return bRet;
        }
    }
}
