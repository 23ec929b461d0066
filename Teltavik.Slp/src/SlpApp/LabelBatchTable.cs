/*
 * Stores a label batch as a name plus comma-separated PLU numbers and matching quantities, and
 * serializes it for a scale. GetScaleSendData picks a message number and one of two layouts by
 * model. Both layouts walk the two lists in step, writing each number as an 8-digit BCD value with
 * a digit-count byte and a zero byte, then zero-fill the unused slots of a 99-entry block.
 */
using System;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    [Serializable()]
    public class LabelBatchTable : SlpDbTable
    {
        #region properties
        public override int FieldCnt { get { return 4; } }
        public override long MaxRecNo { get { return 999L; } }
        #endregion

        #region constants
        public const int nMaxBatchPlus = 99;
        /// <summary>
        /// Bytes written per unused slot by the padding loops: a batch of 3 PLUs is followed by (99
        /// - 3) * 12 = 1152 zero bytes, and a batch of more than 99 gets none.
        /// </summary>
        public const int nEachPluLength = 12; // = 8 + 2 + 2
        #endregion

        public override void AddTableFields()
        {
            AddField("Batch_No",	    dbType.dbInteger,   0);
            AddField("Name",		    dbType.dbText ,     1, 120);
            AddField("PluNoList",		dbType.dbLongBinary, 2, 1000);
            AddField("QuantityList",		dbType.dbLongBinary, 3, 1000);
        }

        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            // Models not listed return false with nMsgNo left at 0; the result is true only when
            // the chosen serializer returns OK.
            switch (ar.Model)
            {
                case SlpScaleModel.SmartWeigh:
                    nMsgNo = 1025;
                    return SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK;

                case SlpScaleModel.AstraXt:
                case SlpScaleModel.UltraXt:
                    nMsgNo = 40;
                    return SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK;

                case SlpScaleModel.BC4000:
                    // A BC4000 uses the SmartWeigh layout and message 1025 unless IsChinaBc4000
                    // reports the China variant, which takes the AstraXt layout and message 40.
                    if (!SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 1025;
                        return SerializeScaleDataAc4000(ar, row) == SlpErrCode.OK;
                    }

                    nMsgNo = 40;
                    return SerializeScaleDataAstraXt(ar, row) == SlpErrCode.OK;
            }            

            return false;
        }

        public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                int nOffset = ar.m_nOffset;

                // Entries are paired by index, so a quantity list shorter than the PLU list throws
                // and ends in the error path; an empty field splits into one empty string, which
                // Convert.ToInt32 rejects.
                string[] PluNos     = row[2].ToString().Split(new char[] { ',' });
                string[] Quantities = row[3].ToString().Split(new char[] { ',' });

                for (int i = 0; i < PluNos.Length; i++)
                {
                    int nPluNo = Convert.ToInt32(PluNos[i]);
                    int nQuantity = Convert.ToInt32(Quantities[i]);

                    SerializeBcdValue(ar, ref nPluNo,       8);
                    // The count comes from the trimmed text, so "0042" is parsed as 42 but gets a
                    // count of 4.
                    SerializeByteValueDirect(ar, PluNos[i].Trim().Length);
                    SerializeByteValueDirect(ar, 0);

                    SerializeBcdValue(ar, ref nQuantity,    8);
                    SerializeByteValueDirect(ar, Quantities[i].Trim().Length);
                    SerializeByteValueDirect(ar, 0);
                }

                for (int j = 0; j < (nMaxBatchPlus - PluNos.Length) * nEachPluLength; j++)
                    SerializeByteValueDirect(ar, 0);
            }

            #region Exception Handling

            catch (Exception exc)
            {
                theApp.m_EventLog.LogException(exc);
                // The same catch serves both directions, so the returned code tells a bad received
                // record apart from a local failure.
                if (ar.IsReading)
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    err = SlpErrCode.InternalSoftError;
            }

            #endregion

            return err;
        }

        public SlpErrCode SerializeScaleDataAc4000(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                int nOffset = ar.m_nOffset;

                string[] PluNos = row[2].ToString().Split(new char[] { ',' });
                string[] Quantities = row[3].ToString().Split(new char[] { ',' });

                for (int i = 0; i < PluNos.Length; i++)
                {
                    // An odd-length number gets a leading space so that PadRight leaves a leading
                    // zero digit: "123" becomes " 1230000", parsed as 1230000, which is the eight
                    // digits 01230000, while "12" becomes 12000000.
                    if (PluNos[i].Trim().Length % 2 != 0)
                        PluNos[i] = " " + PluNos[i];

                    if (Quantities[i].Trim().Length % 2 != 0)
                        Quantities[i] = " " + Quantities[i];

                    int nPluNo          = Convert.ToInt32(PluNos[i].PadRight(8, '0'));
                    int nQuantity       = Convert.ToInt32(Quantities[i].PadRight(8, '0'));

                    SerializeBcdValue(ar, ref nPluNo, 8);
                    // The zero byte comes before the digit count here, the reverse of the AstraXt
                    // layout; the count uses the trimmed text, so the added space is not counted.
                    SerializeByteValueDirect(ar, 0);

                    SerializeByteValueDirect(ar, PluNos[i].Trim().Length);

                    SerializeBcdValue(ar, ref nQuantity, 8);
                    SerializeByteValueDirect(ar, 0);

                    SerializeByteValueDirect(ar, Quantities[i].Trim().Length);
                }

                for (int j = 0; j < (nMaxBatchPlus - PluNos.Length) * nEachPluLength; j++)
                    SerializeByteValueDirect(ar, 0);
            }

            #region Exception Handling

            catch (Exception exc)
            {
                theApp.m_EventLog.LogException(exc);
                if (ar.IsReading)
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    err = SlpErrCode.InternalSoftError;
            }

            #endregion

            return err;
        }
    }
}
