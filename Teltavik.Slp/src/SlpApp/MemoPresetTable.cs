/*
 * Keeps one memo-key preset per record as a '#'-joined list of numbers and exchanges it with IPEMZ
 * scales; other models are refused. The constructor sets the list length from the country setting:
 * 280 entries, or 350 for Australia. SetDefaults fills a new row with that many zeros. Sending
 * runs GetScaleSendData → SerializeScaleDataEmz → WriteValue, and receiving runs
 * ProcessReceivedRecord → SerializeScaleDataEmz → ReadValue, with the serializer's direction
 * choosing the branch. Taiwan setups exchange only the first 56 entries in both directions.
 */
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class MemoPresetTable : SlpDbTable
    {
        /// <summary>
        /// An instance field rather than a constant because the constructor raises it to 350 on
        /// Australian setups.
        /// </summary>
        public int NUM_OTHER = 280;
        /// <summary>
        /// Number of entries read or written when the setup is Taiwan.
        /// </summary>
        public const int NUM_TAIWAN = 56;
        /// <summary>
        /// Separator between entries in the PluList field; stored lists never end with it.
        /// </summary>
        public const string SPLIT_CHAR = "#";

        public MemoPresetTable()
        {
            // The country setting is read once, at construction, so a later change to the setting
            // does not resize an existing instance.
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia)
            {
                NUM_OTHER = 350;
            }
        }

        public override int FieldCnt
        {
            get { return (4); }
        }

        public override long MaxRecNo
        {
            get { return (999); }
        }

        public override void AddTableFields()
        {
            this.AddField("Keyboard_No", dbType.dbInteger, (int)MEMOKEY_FIELDS.KEYBOARD_NO);
            this.AddField("Name", dbType.dbText, (int)MEMOKEY_FIELDS.KEYBOARD_NAME, 40);
            // PluList holds the '#'-joined text, up to 3000 characters; 350 single-digit zeros
            // with separators take 699.
            this.AddField("PluList", dbType.dbLongBinary, (int)MEMOKEY_FIELDS.PLULIST, 3000);
            this.AddField("Country", dbType.dbInteger, (int)MEMOKEY_FIELDS.COUNTRY);
        }

        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            string sValue = "";
            // Writes NUM_OTHER zeros, each followed by '#', then cuts the final separator: with
            // 280 entries the result is '0#0#...#0', 559 characters long.
            for (int i = 0; i < NUM_OTHER; i++)
            {
                sValue += "0" + MemoPresetTable.SPLIT_CHAR;
            }
            sValue = sValue.Substring(0, sValue.Length - 1);
            this.SetValue(dataRow, (int)MEMOKEY_FIELDS.PLULIST, sValue);

            // The record number doubles as the keyboard number, and Country stores the setup's
            // version, which WriteValue reads back on Australian setups.
            this.SetValue(dataRow, (int)MEMOKEY_FIELDS.KEYBOARD_NO, nRecNo);
            this.SetValue(dataRow, (int)MEMOKEY_FIELDS.COUNTRY, (int)theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
        }

        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData,
            out long nRecNo)
        {
            // Uses the preset already linked to the scale; zero or less means none, so a free
            // record number is taken and assigned to the scale as its keyboard. The method always
            // reports OK.
            nRecNo = scale.m_nMemoPresetId;
            if (nRecNo <= 0)
            {
                nRecNo = GetUnusedRecordNo(table);
                SlpErrCode ss = theApp.theScales.AssignKeyboardToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, 0, (int)nRecNo);
            }

            return (SlpErrCode.OK);
        }

        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            // Only IPEMZ scales are served, with message 1018; any other model returns false and
            // leaves nMsgNo at 0. A serialization error also makes the result false.
            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                nMsgNo = 1018;
                return this.SerializeScaleDataEmz(ar, row) == SlpErrCode.OK;
            }

            return false;
        }

        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                // Deleting sends message 18 with a single 0 value; nSendRecNo does not appear in
                // the message.
                nMsgNo = 18;
                SerializeEmzValueDirect(ar, 0);
                return true;
            }

            return false;
        }

        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                // Requests the preset with message 2018 and a lone '0,' argument.
                nMsgNo = 2018;
                ar.WriteValue("0,");
            }
            else
            {
                return false;
            }

            return true;
        }

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo,
            ref bool bUpdateChildren)
        {
            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                // Before the entries are read, the row takes the scale's name and the current
                // country version.
                this.SetValue(row, (int)MEMOKEY_FIELDS.KEYBOARD_NAME, ar.m_Scale.m_sName);
                this.SetValue(row, (int)MEMOKEY_FIELDS.COUNTRY, (int)theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                return this.SerializeScaleDataEmz(ar, row);
            }

            return (SlpErrCode.OperationNotSupported);
        }

        public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                // The serializer's direction decides the branch: writing sends the row's list, and
                // reading rebuilds it. Any exception is logged and returned as
                // ScaleReceiveDataInvalid on a read or InternalSoftError on a write, so callers
                // get a code instead of an exception.
                if (ar.IsWriting)
                {
                    this.WriteValue(ar, row);
                }
                else
                {
                    this.ReadValue(ar, row);
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    err = SlpErrCode.InternalSoftError;
                }
            }

            return err;
        }

        private void WriteValue(SlpCommsSerialize ar, DataRow row)
        {
            // Each entry is parsed with Convert.ToInt32. A non-numeric entry, or a list shorter
            // than the count being sent, throws, and SerializeScaleDataEmz reports it.
            string[] sValue = GetStringValue(row, (int)MEMOKEY_FIELDS.PLULIST).Split(MemoPresetTable.SPLIT_CHAR.ToCharArray());
            // On an Australian setup, only rows whose Country is 2 are sent, with NUM_OTHER (350)
            // values; other rows send nothing. Otherwise a Taiwan setup sends the first 56 entries
            // and every other country sends NUM_OTHER (280).
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Australia)
            {
                int nCountry = GetNumericValue(row, (int)MEMOKEY_FIELDS.COUNTRY);
                if (nCountry == 2)//2 > Australia
                {
                    for (int i = 0; i < NUM_OTHER; i++)
                    {
                        this.SerializeEmzValueDirect(ar, Convert.ToInt32(sValue[i]));
                    }
                    return;
                }
            }
            else
            {
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                {
                    for (int i = 0; i < NUM_TAIWAN; i++)
                    {
                        this.SerializeEmzValueDirect(ar, Convert.ToInt32(sValue[i]));
                    }
                    return;
                }

                for (int i = 0; i < NUM_OTHER; i++)
                {
                    this.SerializeEmzValueDirect(ar, Convert.ToInt32(sValue[i]));
                }
            }
        }

        private void ReadValue(SlpCommsSerialize ar, DataRow row)
        {
            string sValue = "";
            int nValue = 0;
            // Reads as many values as WriteValue would send for the same country (56 for Taiwan,
            // otherwise NUM_OTHER), taking each from SerializeEmzValueDirect's return value. For
            // example, reads of 5, 0 and 12 give '5#0#12' once the trailing separator is cut.
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
            {
                for (int i = 0; i < NUM_TAIWAN; i++)
                {
                    nValue = this.SerializeEmzValueDirect(ar, 0);
                    sValue = sValue + nValue.ToString().Trim() + MemoPresetTable.SPLIT_CHAR;
                }
            }
            else
            {
                for (int i = 0; i < NUM_OTHER; i++)
                {
                    nValue = this.SerializeEmzValueDirect(ar, 0);
                    sValue = sValue + nValue.ToString().Trim() + MemoPresetTable.SPLIT_CHAR;
                }
            }

            sValue = sValue.Substring(0, sValue.Length - 1);
            this.SetValue(row, (int)MEMOKEY_FIELDS.PLULIST, sValue);
        }

    }
}
