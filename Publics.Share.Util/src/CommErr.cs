/*
 * Collects input values from a form's controls into a SeikyuDataCheckObject and shows validation
 * errors back on the form. getSeikyuDataCheckObject walks the controls and copies each value into
 * the check slot whose CheckId equals the control's Name. Along the way it gathers era, year,
 * month and day parts into three nengappi_status fields, which setNengappiData combines into dates
 * in fixed slots. err_object values carry a message and a list of control names; setErrorMsg
 * writes messages to a RichTextBox, setError paints the named controls pink, and resetErrorMsg and
 * resetError undo both.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static Publics.Share.Util.Common;
using static Publics.Share.Util.FormatCheckMod;
using static Publics.Share.Util.SeikyuDataCheckConstants;

namespace Publics.Share.Util
{
    public class CommErr
    {
        /// <summary>
        /// Values returned for a ticked or unticked CheckBox by getCheckObjectItemValue.
        /// </summary>
        private const string CHECKED_VALUE = "1";
        private const string UNCHECKED_VALUE = "0";
        /// <summary>
        /// Date parts gathered by tmpNengappiData during a scan; they are not cleared between
        /// calls, so a part whose control is absent keeps the value from an earlier scan.
        /// </summary>
        private nengappi_status seinengappiNengappi;
        private nengappi_status shussanNengappi;
        private nengappi_status seikyuNengappi;

        /// <summary>
        /// One error to report: the message ID and text, the failing check's name and value, and
        /// errObjectIdList, the control names that setError paints.
        /// </summary>
        public struct err_object
        {
            public string errObjectId;
            public string errMessageId;
            public string errMessage;
            public string errObjectName;
            public string errObjectValue;
            // 削除依頼情報
            public string errHenreiCd;
            public string errHenreiJiyu;
            public List<string> errObjectIdList;
        }

        public CommErr() : base()
        {
            seinengappiNengappi = new nengappi_status();
            shussanNengappi = new nengappi_status();
            seikyuNengappi = new nengappi_status();
        }

        public SeikyuDataCheckObject getSeikyuDataCheckObject(Control form)
        {
            // 請求データチェックオブジェクト
            SeikyuDataCheckObject rtnSeikyuDataCheckObj = new SeikyuDataCheckObject();
            // システムデータチェックオブジェクト
            err_check_object checkObject = new err_check_object();
            // Only top-level controls and the direct children of a GroupBox are visited; controls
            // inside other containers or nested deeper are not read.
            for (int controlNumber = 0, loopTo = form.Controls.Count - 1; controlNumber <= loopTo; controlNumber++)
            {
                if (form.Controls[controlNumber] is GroupBox == true)
                {
                    for (int groupControlNumber = 0, loopTo1 = ((GroupBox)form.Controls[controlNumber]).Controls.Count - 1; groupControlNumber <= loopTo1; groupControlNumber++)
                    {
                        var tmp = ((GroupBox)form.Controls[controlNumber]).Controls[groupControlNumber];
                        // Every visited control is offered to tmpNengappiData before slot
                        // matching, so date parts are gathered even from controls that fill no
                        // slot.
                        tmpNengappiData(tmp);
                        // Slots 0 through 30 are searched; the first slot whose CheckId equals the
                        // control Name takes the value and the search stops, so a name fills at
                        // most one slot.
                        for (int i = 0; i <= 30; i++)
                        {
                            checkObject = rtnSeikyuDataCheckObj[i];
                            if (tmp.Name.Equals(checkObject.CheckId))
                            {
                                checkObject.CheckValue = getCheckObjectItemValue(tmp);
                                rtnSeikyuDataCheckObj[i] = checkObject;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    var tmp = form.Controls[controlNumber];
                    tmpNengappiData(tmp);
                    for (int i = 0; i <= 30; i++)
                    {
                        checkObject = rtnSeikyuDataCheckObj[i];
                        if (tmp.Name.Equals(checkObject.CheckId))
                        {
                            checkObject.CheckValue = getCheckObjectItemValue(tmp);
                            rtnSeikyuDataCheckObj[i] = checkObject;
                            break;
                        }
                    }
                }
            }

            // This runs after the whole scan, so every date part has been gathered before the
            // parts are combined into slots 11, 13 and 2.
            rtnSeikyuDataCheckObj = setNengappiData(rtnSeikyuDataCheckObj);

            return rtnSeikyuDataCheckObj;
        }

        /// <summary>
        /// Routes a control to a date part by its Name and ignores unknown names. Text boxes give
        /// their Text and combo boxes their selected value, with each year, month and day passed
        /// through ZERO_SUPRESS with 2. The lblSeikyu labels are read through
        /// getCheckObjectItemValue, and the era label is then mapped by Common.GetJGengoCd.
        /// </summary>
        private void tmpNengappiData(Control c)
        {
            switch (c.Name.ToString())
            {
                case "cmbSeinenGengo":
                    {
                        seinengappiNengappi.gengo = getCheckObjectItemValue(c);
                        break;
                    }

                case "txtSeinenYear":
                    {
                        seinengappiNengappi.year = ZERO_SUPRESS(c.Text, 2);
                        break;
                    }

                case "txtSeinenMonth":
                    {
                        seinengappiNengappi.month = ZERO_SUPRESS(c.Text, 2);
                        break;
                    }

                case "txtSeinenDay":
                    {
                        seinengappiNengappi.day = ZERO_SUPRESS(c.Text, 2);
                        break;
                    }

                case "cmbShusanGengo":
                    {
                        shussanNengappi.gengo = getCheckObjectItemValue(c);
                        break;
                    }

                case "txtShusanYear":
                    {
                        shussanNengappi.year = ZERO_SUPRESS(c.Text, 2);
                        break;
                    }

                case "txtShusanMonth":
                    {
                        shussanNengappi.month = ZERO_SUPRESS(c.Text, 2);
                        break;
                    }

                case "txtShusanDay":
                    {
                        shussanNengappi.day = ZERO_SUPRESS(c.Text, 2);
                        break;
                    }

                case "lblSeikyuGengo":
                    {
                        seikyuNengappi.gengo = getCheckObjectItemValue(c);
                        seikyuNengappi.gengo = Common.GetJGengoCd(seikyuNengappi.gengo);
                        break;
                    }

                case "lblSeikyuNen":
                    {
                        seikyuNengappi.year = ZERO_SUPRESS(getCheckObjectItemValue(c), 2);
                        break;
                    }

                case "lblSeikyuTuki":
                    {
                        seikyuNengappi.month = ZERO_SUPRESS(getCheckObjectItemValue(c), 2);
                        break;
                    }
            }
        }

        /// <summary>
        /// A date is written only when all of its parts are non-empty; otherwise its slot is left
        /// as it was. The two full dates must also pass FormatCheckMod.isWaDate, are converted with
        /// GetSeireki_YMD, and keep their era in CheckEra. The seikyu date has no day part, so it
        /// needs only era, year and month, goes through GetSeireki_YM and gets no CheckEra.
        /// </summary>
        private SeikyuDataCheckObject setNengappiData(SeikyuDataCheckObject seikyuData)
        {
            err_check_object checkObject = new err_check_object();
            if (isEmpty(seinengappiNengappi.gengo) == false)
            {
                if (isEmpty(seinengappiNengappi.year) == false)
                {
                    if (isEmpty(seinengappiNengappi.month) == false)
                    {
                        if (isEmpty(seinengappiNengappi.day) == false)
                        {
                            if (FormatCheckMod.isWaDate(seinengappiNengappi))
                            {
                                checkObject = seikyuData[11];
                                checkObject.CheckValue = GetSeireki_YMD(seinengappiNengappi);
                                checkObject.CheckEra = seinengappiNengappi.gengo;
                                seikyuData[11] = checkObject;
                            }
                        }
                    }
                }
            }

            if (isEmpty(shussanNengappi.gengo) == false)
            {
                if (isEmpty(shussanNengappi.year) == false)
                {
                    if (isEmpty(shussanNengappi.month) == false)
                    {
                        if (isEmpty(shussanNengappi.day) == false)
                        {
                            if (FormatCheckMod.isWaDate(shussanNengappi))
                            {
                                checkObject = seikyuData[13];
                                checkObject.CheckValue = GetSeireki_YMD(shussanNengappi);
                                checkObject.CheckEra = shussanNengappi.gengo;
                                seikyuData[13] = checkObject;
                            }
                        }
                    }
                }
            }

            if (isEmpty(seikyuNengappi.gengo) == false)
            {
                if (isEmpty(seikyuNengappi.year) == false)
                {
                    if (isEmpty(seikyuNengappi.month) == false)
                    {
                        checkObject = seikyuData[2];
                        checkObject.CheckValue = GetSeireki_YM(seikyuNengappi);
                        seikyuData[2] = checkObject;
                    }
                }
            }

            return seikyuData;
        }

        /// <summary>
        /// A stored errMessage is shown as it is, and subs is only used when errMessage is Nothing
        /// and the text is looked up by errMessageId. The box style is chosen from the message ID,
        /// and the title is empty.
        /// </summary>
        public void alertErrorMsg(err_object errObject, string[] subs = null)
        {
            string tmpStr = "";
            if (Information.IsNothing(errObject.errMessage))
            {
                tmpStr = Message.GetMessage(errObject.errMessageId, subs).MsgVal.ToString();
            }
            else
            {
                tmpStr = errObject.errMessage.ToString() + "";
            }
            Interaction.MsgBox(tmpStr, Common.getMsgBoxStyleType(errObject.errMessageId), "");
        }

        /// <summary>
        /// Writes one line as "ID：message". With Addmode false it replaces the box contents; with
        /// Addmode true it appends, adding a line break first only when the box already has text,
        /// so the first line never starts blank.
        /// </summary>
        public void setErrorMsg(err_object errObjectList, RichTextBox errMessageBox, bool Addmode = false)
        {
            string errMessageIdErMsg = "" + errObjectList.errMessageId.ToString() + "：" + errObjectList.errMessage.ToString();
            if (Addmode == false)
            {
                errMessageBox.Lines = new string[0];             // 0で初期化しないと、１件目が表示されないため
                errMessageBox.Text = errMessageIdErMsg;
            }
            else
            {
                if (errMessageBox.Text == "")
                {
                    errMessageBox.AppendText(errMessageIdErMsg);
                }
                else
                {
                    errMessageBox.AppendText("\r\n" + errMessageIdErMsg);
                }
            }
        }

        /// <summary>
        /// Paints every control named in errObjectIdList, running one search over the form's
        /// controls for each name.
        /// </summary>
        public void setError(err_object errObjectList, Control form)
        {
            string errObject = "";
            for (int errObjectNumber = 0, loopTo = errObjectList.errObjectIdList.Count - 1; errObjectNumber <= loopTo; errObjectNumber++)
            {
                errObject = errObjectList.errObjectIdList[errObjectNumber].ToString();
                setErrorBackColor((Control.ControlCollection)form.Controls, errObject);
            }
        }

        /// <summary>
        /// Replaces the box contents with one "ID：message" line per error, in list order; an empty
        /// list leaves the box empty.
        /// </summary>
        public void setErrorMsg(List<err_object> errObjectList, RichTextBox errMessageBox)
        {
            // Count - 1 + 1 equals Count, giving one line for each error.
            string[] errMessageIdErMsg = new string[errObjectList.Count - 1 + 1];

            for (int errObjectNumber = 0, loopTo = errObjectList.Count - 1; errObjectNumber <= loopTo; errObjectNumber++)
                errMessageIdErMsg[errObjectNumber] = "" + errObjectList[errObjectNumber].errMessageId.ToString() + "：" + errObjectList[errObjectNumber].errMessage.ToString();

            errMessageBox.Lines = errMessageIdErMsg;
        }

        /// <summary>
        /// Paints the controls of all errors; a name listed in several errors is simply painted
        /// again.
        /// </summary>
        public void setError(List<err_object> errObjectList, Control form)
        {
            for (int errObjectLiestNumber = 0, loopTo = errObjectList.Count - 1; errObjectLiestNumber <= loopTo; errObjectLiestNumber++)
            {
                string errObject = "";
                for (int errObjectNumber = 0, loopTo1 = errObjectList[errObjectLiestNumber].errObjectIdList.Count - 1; errObjectNumber <= loopTo1; errObjectNumber++)
                {
                    errObject = errObjectList[errObjectLiestNumber].errObjectIdList[errObjectNumber].ToString();
                    setErrorBackColor((Control.ControlCollection)form.Controls, errObject);
                }
            }
        }

        /// <summary>
        /// Finds the first control whose Name equals errObjectId among top-level controls and
        /// GroupBox children and paints it pink. Both return and break end the search at that first
        /// match, and a name that is not found changes nothing.
        /// </summary>
        private void setErrorBackColor(Control.ControlCollection cMenber, string errObjectId)
        {
            Control c = new Control();
            string n = "";

            for (int errObjectNumber = 0, loopTo = cMenber.Count - 1; errObjectNumber <= loopTo; errObjectNumber++)
            {
                if (cMenber[errObjectNumber] is GroupBox)
                {
                    // Checkして色変え
                    for (int i = 0, loopTo1 = ((GroupBox)cMenber[errObjectNumber]).Controls.Count - 1; i <= loopTo1; i++)
                    {
                        c = ((GroupBox)cMenber[errObjectNumber]).Controls[i];
                        n = c.Name;
                        if (n.Equals(errObjectId))
                        {
                            // Pink is also the marker resetErrorBackColor looks for, so the two
                            // colors must stay the same.
                            c.BackColor = Color.Pink;
                            return;
                        }
                    }
                }
                else
                {
                    c = cMenber[errObjectNumber];
                    n = c.Name;
                    if (n.Equals(errObjectId))
                    {
                        c.BackColor = Color.Pink;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all lines, the same reset that setErrorMsg does before writing when it is not
        /// adding.
        /// </summary>
        public void resetErrorMsg(RichTextBox errMessageBox)
        {
            errMessageBox.Lines = new string[0];
        }

        public void resetError(Control form)
        {
            Control.ControlCollection c = form.Controls;
            resetErrorBackColor(c);
        }

        /// <summary>
        /// Restores only controls that are still pink, over the same two levels setErrorBackColor
        /// reaches. Enabled check boxes and disabled controls go back to SystemColors.Control, and
        /// other enabled controls go back to SystemColors.Window. A control that had another color
        /// before it turned pink gets one of these defaults, not its earlier color.
        /// </summary>
        private void resetErrorBackColor(Control.ControlCollection cMenber)
        {
            Control c = new Control();
            for (int i = 0, loopTo = cMenber.Count - 1; i <= loopTo; i++)
            {
                if (cMenber[i] is GroupBox)
                {
                    // Checkして色変え
                    for (int j = 0, loopTo1 = ((GroupBox)cMenber[i]).Controls.Count - 1; j <= loopTo1; j++)
                    {
                        c = ((GroupBox)cMenber[i]).Controls[j];
                        if (c.BackColor == Color.Pink)
                        {
                            if (c.Enabled)
                            {
                                if (c is CheckBox)
                                {
                                    c.BackColor = SystemColors.Control;
                                }
                                else
                                {
                                    c.BackColor = SystemColors.Window;
                                }
                            }
                            else
                            {
                                c.BackColor = SystemColors.Control;
                            }
                        }
                    }
                }
                else
                {
                    c = cMenber[i];
                    if (c.BackColor == Color.Pink)
                    {
                        if (c.Enabled)
                        {
                            if (c is CheckBox)
                            {
                                c.BackColor = SystemColors.Control;
                            }
                            else
                            {
                                c.BackColor = SystemColors.Window;
                            }
                        }
                        else
                        {
                            c.BackColor = SystemColors.Control;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null subs becomes an empty array before the lookup; the only control highlighted for
        /// this error is checkObject.CheckId.
        /// </summary>
        public err_object setErrorObject(string msgId, err_check_object checkObject, string[] subs = null)
        {
            if (subs == null)
                subs = new string[0];

            return setErrorObjects(msgId, checkObject, subs);
        }

        public err_object setErrorObjects(string msgId, err_check_object checkObject, string[] subs, List<string> errObjectIds = null)
        {
            err_object errObject = new err_object();
            errObject = setErrorMessages(msgId, checkObject.CheckId, subs, errObjectIds);
            // When CommInfo.Env is "WM", the check name and value are left unset on the error.
            if (CommInfo.Env != "WM")
            {
                errObject.errObjectName = checkObject.CheckName;
                errObject.errObjectValue = checkObject.CheckValue;
            }
            return errObject;
        }

        public err_object setErrorMessage(string msgId, string checkObjectId, string[] subs = null)
        {
            if (subs == null)
                subs = new string[0];

            return setErrorMessages(msgId, checkObjectId, subs);
        }

        /// <summary>
        /// The message ID and text are taken from the looked-up message. When errObjectIds is empty
        /// according to Common.isEmpty, it becomes a one-item list holding checkObjectId, so
        /// setError always has at least the checked control to paint. Example: setErrorMessages(id,
        /// "txtA", subs) gives errObjectIdList ["txtA"].
        /// </summary>
        public err_object setErrorMessages(string msgId, string checkObjectId, string[] subs, List<string> errObjectIds = null)
        {
            err_object errObject = new err_object();
            var m = Message.GetMessage(msgId, subs);

            errObject.errObjectId = checkObjectId;
            errObject.errMessageId = m.MsgId;
            errObject.errMessage = m.MsgVal;

            if (Common.isEmpty(errObjectIds))
            {
                errObjectIds = new List<string>();
                errObjectIds.Add(checkObjectId);
            }
            errObject.errObjectIdList = errObjectIds;

            return errObject;
        }

        /// <summary>
        /// Builds a check object for one control: its Name as CheckId, the caller's itemName as the
        /// display name, and its value as read by getCheckObjectItemValue.
        /// </summary>
        public err_check_object getCheckObject(Control form, string itemName)
        {
            err_check_object checkObject = new err_check_object();
            checkObject.CheckId = form.Name;
            checkObject.CheckName = itemName;
            checkObject.CheckValue = getCheckObjectItemValue(form);
            return checkObject;
        }

        /// <summary>
        /// Reads a control's value by type, testing in a fixed order. The two number-only boxes
        /// give Value; TextBox, Label and MaskedTextBox give Text; ComboBox gives SelectedValue as
        /// a string; CheckBox gives "1" or "0". Any other control type yields an empty string. The
        /// number-only boxes are tested before TextBox, so their Value wins over any later match.
        /// </summary>
        public string getCheckObjectItemValue(Control form)
        {
            string tmpCheckValue = "";

            if (form is UserTextBox_NumOnly)
                tmpCheckValue = ((UserTextBox_NumOnly)form).Value;
            else if (form is UserTextBox_NumOnly_ForZero)
                tmpCheckValue = ((UserTextBox_NumOnly_ForZero)form).Value;
            else if (form is TextBox)
                tmpCheckValue = ((TextBox)form).Text;
            else if (form is ComboBox v)
                tmpCheckValue = Conversions.ToString(v.SelectedValue);
            else if (form is Label)
                tmpCheckValue = ((Label)form).Text;
            else if (form is MaskedTextBox)
                tmpCheckValue = ((MaskedTextBox)form).Text;
            else if (form is CheckBox)
            {
                CheckBox checkBox = (CheckBox)form;
                tmpCheckValue = UNCHECKED_VALUE;
                if (checkBox.Checked)
                    tmpCheckValue = CHECKED_VALUE;
            }
            return tmpCheckValue;
        }
    }
}
