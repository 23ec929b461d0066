/*
 * Keeps the field values of one scale data record in a table keyed by field id, and moves them to
 * and from a communications byte stream. It also defines several setup items that are saved and
 * loaded through SlpArchive. The three SerializeField variants pick a per-type encoder from the
 * field's m_nType, m_bIsBcd, m_bIncMinus and m_nId. Each encoder checks ar.IsWriting: when writing
 * it takes the value from the table, and when reading it stores the decoded value back through
 * SetValue. The setup value classes all follow one pattern: Copy and SlpSerialize handle the base
 * SlpFieldValue first and then their own fields, after a version check.
 */
using System;
using System.Text;
using System.Data;
using Microsoft.Win32.SafeHandles;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

using SlpCommsSerializer = Teltavik.Slp.Utils.SlpCommsSerialize;
using SlpFieldValue = Teltavik.Slp.Setup.SlpFieldValue;

namespace Teltavik.Slp.ScaleDb 
{
    /// <summary>
    /// One record's values as boxed objects. Any setup SlpField description can drive the encoding,
    /// because the block itself holds no layout.
    /// </summary>
    [Serializable]
    public class SlpDataBlock : ISlpSetupItem
    {
        /// <summary>
        /// Keyed by field id. The stored type depends on the encoder that last read the field (such
        /// as int, long, string or byte[]), so the getters convert instead of casting.
        /// </summary>
        public SlpTypeHashtable m_aData = new SlpTypeHashtable();

        public SlpDataBlock() { }
        /// <summary>
        /// The version stamp is handled before the table, so a loaded archive must have been
        /// written in this same order.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion( 100 );
            m_aData.SlpSerialize( ar );
        }

        #region Value Accessibility members
        public object GetObjectValue(int nFieldId)
        {
            return m_aData[nFieldId];
        }
        public int GetNumericValue(int nFieldId)
        {
            // Convert.ToInt32 accepts any stored numeric type or numeric string. A null value
            // gives 0, and a long outside the int range throws OverflowException.
            return Convert.ToInt32( m_aData[ nFieldId ] );
        }
        public long GetLongValue(int nFieldId)
        {
            return Convert.ToInt64(m_aData[nFieldId]);
        }
        public string GetStringValue(int nFieldId)
        {
            // A null stored value becomes an empty string.
            return  Convert.ToString( m_aData[ nFieldId ]);
        }

        public void SetValue(int nFieldId, object oValue)
        {
            // Overwrites any earlier value. The readers below call this only after a successful
            // read, so a failed read keeps the previous value.
            m_aData[ nFieldId ] = oValue;
        }
        #endregion    // END ::Value Accessibility members

        #region Serialise Operation Member functions - based on the "SlpField SlpField.m_nType"
        /// <summary>
        /// Encodes one field using the Uni7 rules. Byte and short fields honour m_bIncMinus for
        /// two's-complement negatives, and integers go to either the plain 4-byte path or the Uni7
        /// long path.
        /// </summary>
        public void SerializeFieldUni7(SlpCommsSerializer ar, int nFieldId, SlpField field)
        {
            switch (field.m_nType)
            {
                case dbType.dbAscii:
                    SerializeAsciiValue(ar, nFieldId, field.m_nSize);

                    break;

                case dbType.dbByte:
                    if (field.m_bIsBcd == true)
                    {
                        // Passes twice m_nSize as the length, for example 6 for a 3-byte field, in
                        // line with two BCD digits per byte.
                        SerializeBcdValue(ar, nFieldId, field.m_nSize * 2);
                    }
                    else
                    {
                        if (field.m_bIncMinus == true)
                        {
                           
                            // m_bIncMinus selects the variant that turns raw bytes above 0x7F into
                            // negative numbers.
                            SerializeByteValueforMinus(ar, nFieldId, field);
                        }
                        else
                        {
                            SerializeByteValue(ar, nFieldId);
                        }
                    }

                    break;

                case dbType.dbShortInt:
                    if (field.m_bIncMinus == true)
                    {
                        SerializeShortIntValueUni7forMinus(ar, nFieldId, field);
                    }
                    else
                    {
                        SerializeShortIntValueUni7(ar, nFieldId);
                    }
                    break;

                case dbType.dbInteger:
                    // These five field ids always use SerializeLongIntValue and ignore
                    // m_bIncMinus. Every other integer goes through SerializeLongIntValueUni7,
                    // which checks m_bIncMinus itself.
                    if (  (field.m_nId == (int)dbFieldId.dbidPick)
                       || (field.m_nId == (int)dbFieldId.dbidGive)
                       || (field.m_nId == (int)dbFieldId.dbidUnitID0)
                       || (field.m_nId == (int)dbFieldId.dbidUnitID2)
                       || (field.m_nId == (int)dbFieldId.dbidUnitID3)
                       )
                    {
                        SerializeLongIntValue(ar, nFieldId);
                    }
                    else
                    {
                        SerializeLongIntValueUni7(ar, nFieldId , field);
                    }


                    break;

                case dbType.dbLongBinary:
                    SerializeBinaryValue(ar, nFieldId, field.m_nSize);
                    break;

                case dbType.dbText:
                    if (ar.IsWriting)
                    {
                        // Writes the value's string form with m_nSize passed as the length.
                        string str = GetStringValue(nFieldId);
                        ar.WriteAsciiStringValue(str, field.m_nSize);
                    }
                    else
                    {
                        string str = "";
                        // The value is stored only when the read succeeds.
                        if (ar.ReadAsciiStringValue(ref str,field.m_nSize))
                        {
                            SetValue(nFieldId, str);
                        }
                    }
                    break;

                default:
                    // Any type without a case stops serialization here, with the field's name and
                    // type in the message.
                    throw new Exception(string.Format("Unsupported field type used in data block serialization. Field {0}, Type = {1}", field.m_sName, Convert.ToString(field.m_nType)));
            }
        }
        /// <summary>
        /// Same as SerializeFieldUni7 except for two cases. Byte fields that are not BCD and all
        /// short fields ignore m_bIncMinus and always take the unsigned encoders. Integers still
        /// reach the signed long path through SerializeLongIntValueUni7.
        /// </summary>
        public void SerializeFieldNet4(SlpCommsSerializer ar, int nFieldId, SlpField field)
        {
            switch (field.m_nType)
            {
                case dbType.dbAscii:
                    SerializeAsciiValue(ar, nFieldId, field.m_nSize);

                    break;
                case dbType.dbByte:
                    if (field.m_bIsBcd == true)
                    {
                        SerializeBcdValue(ar, nFieldId, field.m_nSize * 2);
                    }
                    else
                    {
                        SerializeByteValue(ar, nFieldId);

                    }
                    break;
                case dbType.dbShortInt:
                    SerializeShortIntValueUni7(ar, nFieldId);
                    break;
                case dbType.dbInteger:
                    if ((field.m_nId == (int)dbFieldId.dbidPick)
                       || (field.m_nId == (int)dbFieldId.dbidGive)
                       || (field.m_nId == (int)dbFieldId.dbidUnitID0)
                       || (field.m_nId == (int)dbFieldId.dbidUnitID2)
                       || (field.m_nId == (int)dbFieldId.dbidUnitID3)
                       )
                    {
                        SerializeLongIntValue(ar, nFieldId);
                    }
                    else
                    {
                        SerializeLongIntValueUni7(ar, nFieldId , field);
                    }


                    break;

                case dbType.dbLongBinary:
                    SerializeBinaryValue(ar, nFieldId, field.m_nSize);
                    break;

                case dbType.dbText:
                    if (ar.IsWriting)
                    {
                        string str = GetStringValue(nFieldId);
                        ar.WriteAsciiStringValue(str, field.m_nSize);
                    }
                    else
                    {
                        string str = "";

                        if (ar.ReadAsciiStringValue(ref str, field.m_nSize))
                        {
                            SetValue(nFieldId, str);
                        }
                    }

                    break;

                default:
                    throw new Exception(string.Format("Unsupported field type used in data block serialization. Field {0}, Type = {1}", field.m_sName, Convert.ToString(field.m_nType)));
            }
        }

        /// <summary>
        /// The general encoder. Short and integer fields may be BCD here. Non-BCD integers always
        /// use SerializeLongIntValue and short fields use SerializeShortIntValue, with no special
        /// field ids and no m_bIncMinus handling.
        /// </summary>
        public void SerializeField(SlpCommsSerializer ar, int nFieldId, SlpField field)
        {
            switch (field.m_nType)
            {
                case dbType.dbAscii:
                    SerializeAsciiValue(ar, nFieldId, field.m_nSize);
                    break;

                case dbType.dbByte:
                    if (field.m_bIsBcd == true)
                    {
                        SerializeBcdValue(ar, nFieldId, field.m_nSize * 2);
                    }
                    else
                    {
                        SerializeByteValue(ar, nFieldId);
                    }
                    break;

                case dbType.dbShortInt:
                    if (field.m_bIsBcd == true)
                    {
                        SerializeBcdValue(ar, nFieldId, field.m_nSize * 2);
                    }
                    else
                    {
                        SerializeShortIntValue(ar, nFieldId);
                    }
                    break;

                case dbType.dbInteger:
                    if (field.m_bIsBcd == true)
                    {
                        SerializeBcdValue(ar, nFieldId, field.m_nSize * 2);
                    }
                    else
                    {
                        SerializeLongIntValue(ar, nFieldId);
                    }
                    break;

                case dbType.dbLongBinary:
                    SerializeBinaryValue(ar, nFieldId, field.m_nSize);
                    break;

                case dbType.dbText:
                    if (ar.IsWriting)
                    {
                        string str = GetStringValue(nFieldId);
                        ar.WriteAsciiStringValue(str, field.m_nSize);
                    }
                    else
                    {
                        string str = "";

                        if (ar.ReadAsciiStringValue(ref str, field.m_nSize))
                        {
                            SetValue(nFieldId, str);
                        }
                    }
                    break;

                default:
                    throw new Exception(string.Format("Unsupported field type used in data block serialization. Field {0}, Type = {1}", field.m_sName, Convert.ToString(field.m_nType)));
            }
        }

        /// <summary>
        /// nLen comes from the callers as twice the field size. On read, the decoded int replaces
        /// the value only if ReadBcdValue reports success.
        /// </summary>
        public void SerializeBcdValue(SlpCommsSerializer ar, int nFieldId, int nLen)
        {
            if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);

                ar.WriteBcdValue(nValue, nLen);
            }
            else
            {
                int nValue = 0;

                if (ar.ReadBcdValue(ref nValue, nLen))
                {
                    SetValue(nFieldId, nValue);
                }
            }
        }

        public void SerializeAsciiValue(SlpCommsSerializer ar, int nFieldId, int nLen)
        {
           if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);

                // The value is written as a number, with a space passed as the fill character and
                // nLen as the width.
                ar.WriteAsciiValue2(nValue, ' ', nLen);
            }
            else
            {
                int nValue = 0;

                // The ASCII digits are read back into an int, and the value is stored only on
                // success.
                if (ar.ReadAsciiValue(ref nValue,  nLen))
                {
                    SetValue(nFieldId, nValue);
                }
            }
        }

        /// <summary>
        /// One byte. The stored value goes through GetNumericValue first, so it must convert to
        /// int.
        /// </summary>
        public void SerializeByteValue(SlpCommsSerializer ar, int nFieldId)
        {
            if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);

                ar.WriteByteValue( nValue);
            }
            else
            {
                int nValue = 0;

                if (ar.ReadByteValue(ref nValue))
                {
                    SetValue(nFieldId, nValue);
                }
            }
        }

        /// <summary>
        /// Reading relies on the raw byte that sits just before the serializer's offset after
        /// ReadByteValue.
        /// </summary>
        public void SerializeByteValueforMinus(SlpCommsSerializer ar, int nFieldId, SlpField field)
        {
            if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);
                ar.WriteByteValueforMinus(nValue);
            }
            else
            {
                int nValue = 0;

                if (ar.ReadByteValue(ref nValue))
                {
                    // Sign-extends by pairing the raw byte with 0xFF as the high byte of a
                    // little-endian Int16. For example, 0xFE becomes {0xFE, 0xFF}, which is -2.
                    // Values up to 0x7F are stored unchanged.
                    if (nValue > 0x7F)
                    {        
                        byte[] aIntData = { ar.m_aData[ar.m_nOffset - 1], 0xFF };
                        int nConvert = BitConverter.ToInt16(aIntData, 0);
                        nValue = nConvert;
                    }
                    SetValue(nFieldId, nValue);
                    
                }
            }
        }

        /// <summary>
        /// Unsigned Uni7 16-bit field. When writing, the two bytes are sent only if Num2ns returns
        /// true; otherwise nothing is written for this field.
        /// </summary>
        public void SerializeShortIntValueUni7(SlpCommsSerializer ar, int nFieldId)
        {
            if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);
                byte[] aIntData = new byte[2];
                


                if( SlpConvert.Num2ns(aIntData, nValue, 0))
                {
                    ar.WriteBinValue(aIntData);
                }


                
            }
            else
            {
                long nValue = 0;

                byte[] aIntData = ar.ReadBinValue(2);
                // ReadHexValue fills a long, so this path stores a long in the table.
                ar.ReadHexValue(aIntData, ref nValue, 2);

                SetValue(nFieldId, nValue);
            }
        }
        /// <summary>
        /// Signed 16-bit field, sent high byte first.
        /// </summary>
        public void SerializeShortIntValueUni7forMinus(SlpCommsSerializer ar, int nFieldId, SlpField field)
        {

            //Conver to Minus Number
            if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);
                byte[] aIntData = new byte[2];
                // BitConverter gives the host's byte order; on a little-endian host bytes 0 and 1
                // are the low 16 bits. For example, -2 gives FE FF FF FF, so FF FE is written.
                // Values outside the 16-bit range lose their upper bytes.
                aIntData = BitConverter.GetBytes(nValue);
                byte[] aData = new byte[2];
                aData[0] = aIntData[1];
                aData[1] = aIntData[0];

                ar.WriteBinValue(aData);
            }
            else
            {
                long nValue = 0;

                byte[] aIntData = new byte[4];
                byte[] aData = ar.ReadBinValue(2);
                // The two big-endian bytes are reversed into the low half of a zero-filled 4-byte
                // little-endian buffer. For example, FF FE becomes {FE, FF, 00, 00}, which is
                // 65534.
                aIntData[0] = aData[1];
                aIntData[1] = aData[0];
                aIntData[2] = 0x00;
                aIntData[3] = 0x00;
                
                nValue = BitConverter.ToInt32(aIntData, 0);

                // Anything above 32767 had its sign bit set. Filling the top bytes with 0xFF turns
                // 65534 into -2. This branch stores an int, while non-negative values are stored
                // as a long.
                if (nValue > 32767)
                {
                    aIntData[2] = 0xff;
                    aIntData[3] = 0xff;              
                    int nConvert = BitConverter.ToInt32(aIntData, 0);
                    
                    SetValue(nFieldId, nConvert);
                    return;
                }

                SetValue(nFieldId, nValue);
            

            }
        }
        /// <summary>
        /// 32-bit Uni7 field. With m_bIncMinus set, the value is sent as a big-endian
        /// two's-complement int; otherwise it goes through Long2nl and ReadHexValue.
        /// </summary>
        public void SerializeLongIntValueUni7(SlpCommsSerializer ar , int nFieldId, SlpField field)
        {
            if (field.m_bIncMinus == true)
            {
              
                if (ar.IsWriting)
                {

                    long nValue = GetLongValue(nFieldId);
                    byte[] aIntData = new byte[4];

                    byte[] aData = new byte[4];
                    // The long is cast to int first, so only its low 32 bits are sent. For
                    // example, -5 gives FB FF FF FF on a little-endian host, and the bytes are
                    // reversed to FF FF FF FB.
                    aIntData = BitConverter.GetBytes((int)nValue);
                    aData[0] = aIntData[3];
                    aData[1] = aIntData[2];
                    aData[2] = aIntData[1];
                    aData[3] = aIntData[0];
                    ar.WriteBinValue(aData);

                }
                else
                {
                    long nValue = 0;
                    byte[] aIntData = ar.ReadBinValue(4);
                    // Reverses the four bytes back into little-endian order, so FF FF FF FB reads
                    // as -5. The result is stored as a long.
                    nValue = BitConverter.ToInt32( new byte[] {aIntData[3],aIntData[2],aIntData[1],aIntData[0]},0);
                    SetValue(nFieldId, nValue);
                }

            }
            else
            {
            if (ar.IsWriting)
            {
                long nValue = GetLongValue(nFieldId);
                byte[] aIntData = new byte[4];

                // Nothing is written for this field when Long2nl returns false.
                if (SlpConvert.Long2nl(aIntData, nValue, 0))
                {
                    ar.WriteBinValue(aIntData);
                }

            }
            else
            {
                long nValue = 0;
                byte[] aIntData = ar.ReadBinValue(4);
                ar.ReadHexValue(aIntData, ref nValue, 4);

                SetValue(nFieldId, nValue);
            }
            }

        }
        /// <summary>
        /// Unsigned 16-bit field for SerializeField, built with the same Num2ns write step as the
        /// Uni7 variant.
        /// </summary>
        public void SerializeShortIntValue(SlpCommsSerializer ar, int nFieldId)
        {
           
            if (ar.IsWriting)
            {
                int nValue = GetNumericValue(nFieldId);
                byte[] aIntData = new byte[2];

                if (SlpConvert.Num2ns(aIntData, nValue, 0))
                {
                    ar.WriteBinValue(aIntData);
                }

            }
            else
            {
                int nValue = 0;

                byte[] aIntData = ar.ReadBinValue(2);

                // Stores the value returned by Ns2Num, not the nValue passed by reference.
                SetValue(nFieldId,SlpConvert.Ns2Num(aIntData, ref nValue));
                
            }
        }

        /// <summary>
        /// 4-byte integer used by SerializeField and by the five special field ids in the Uni7 and
        /// Net4 variants. The write is skipped if Long2nl returns false.
        /// </summary>
        public void SerializeLongIntValue(SlpCommsSerializer ar, int nFieldId)
        {
            if (ar.IsWriting)
            {
                long nValue = GetLongValue(nFieldId);
                byte[] aIntData =new byte[4] ;

                if (SlpConvert.Long2nl(aIntData, nValue, 0))
                {
                    ar.WriteBinValue(aIntData);
                }
            }
            else
            {
                int nValue = 0;

                byte[] aIntData = ar.ReadBinValue(4);
                // As in the short case, the stored value is Nl2Long's return value.
                SetValue(nFieldId, SlpConvert.Nl2Long(aIntData, ref nValue ));
            }
        }

        /// <summary>
        /// Fixed-size binary field of exactly nSize bytes in both directions.
        /// </summary>
        public void SerializeBinaryValue(SlpCommsSerializer ar, int nFieldId, int nSize)
        {
            if (ar.IsWriting)
            {
                object oValue = GetObjectValue(nFieldId);

                // Convert the object to a byte[] for serialization.
                byte[] aValue = new byte[nSize];
                // A byte[] is truncated or zero-padded to nSize. For example, 3 bytes with nSize 5
                // send those 3 bytes and then two zeros. A null value or one that is not a byte[]
                // sends nSize zero bytes.
                if (oValue is byte[])
                {
                    Array.Copy((byte[])oValue, aValue, Math.Min(((byte[])oValue).Length, nSize));
                }
                ar.WriteBinValue(aValue);
            }
            else
            {
                // Read in a byte[] object;
                byte[] aValue = ar.ReadBinValue(nSize);
                
                // The stored array is the one returned by ReadBinValue.
                SetValue(nFieldId, aValue);
            }
        }
        #endregion   // End ::Serialise Operation Member functions
    }

    /// <summary>
    /// Field value that also carries an Orientation.
    /// </summary>
    [Serializable]
    public class SlpOrientValue : SlpFieldValue
    {
        public Orientation m_nOrientation;

        public SlpOrientValue() { }
        public SlpOrientValue(SlpOrientValue slpValue) { Copy(slpValue); }
        /// <summary>
        /// The typed overload is used only when the runtime type is SlpOrientValue, so the
        /// orientation is copied only then; any other value gets just the base copy.
        /// </summary>
        public override void Copy(SlpFieldValue slpValue)
        {
            if (slpValue is SlpOrientValue)
            {
                Copy((SlpOrientValue)slpValue);
                return;
            }

            base.Copy(slpValue);
        }

        public void Copy(SlpOrientValue slpValue)
        {
            base.Copy(slpValue);

            m_nOrientation = slpValue.m_nOrientation;
        }

        /// <summary>
        /// Base data comes first, then a version stamp of 100, then the orientation. Load and save
        /// depend on this order.
        /// </summary>
        public override void SlpSerialize(SlpArchive ar)
        {
            base.SlpSerialize(ar);

            ar.CheckVersion( 100 );

            // The enum goes through an int, because the archive serializes Int32 by reference.
            int temp = (int) m_nOrientation;
            ar.SerializeInt32(ref temp);
            m_nOrientation = (Orientation) temp;
        }
    }

    [Serializable]
    public class SlpFontValue : SlpFieldValue
    {
        /// <summary>
        /// Fonts that a print id with a special meaning (filler, logo map) may use, by their value
        /// (m_nValue) in the font list of the label setup. The values are this build's own: no
        /// setup file in the tree names them.
        /// </summary>
        public enum FontId
        {
            Alphanumeric = 0,
            Mixed = 1,
        }

        // Specifies the Height in Dots for the Font type
        public int m_nHeight;

        // Specifies the Width in Dots for the Font type
        public int m_nWidth;

        //TRUE is Aplha char are OK for this Font.  Usually true of Numerics and FixedText.
        public bool m_bAlphaOK;

        //TRUE if numeric chars are OK for the Font.  Usually true for Alpha and FixedText.
        public bool m_bNumberOK;

        //True if the Font is a fixed text type. (i.e. Text or Nutrients or Catchlines) NOT a variable Text Font
        public bool m_bFixedTextOK;

        //True if Lower case letters are supported by the Font.
        public bool m_bLowerCaseOK;

        //True if the Font are Kangi Font
        public bool m_bIsDoubleByte;

        public SlpFontValue() { }
        public SlpFontValue(SlpFontValue slpValue) { Copy(slpValue); }
        /// <summary>
        /// Dispatches to the typed Copy when the source is a font value, so the dot sizes and flags
        /// are copied too.
        /// </summary>
        public override void Copy(SlpFieldValue slpValue)
        {
            if (slpValue is SlpFontValue)
            {
                Copy((SlpFontValue)slpValue);
                return;
            }

            base.Copy(slpValue);
        }

        public void Copy(SlpFontValue slpValue)
        {
            base.Copy(slpValue);

            m_nHeight = slpValue.m_nHeight;
            m_nWidth = slpValue.m_nWidth;
            m_bAlphaOK = slpValue.m_bAlphaOK;
            m_bNumberOK = slpValue.m_bNumberOK;
            m_bFixedTextOK = slpValue.m_bFixedTextOK;
            m_bLowerCaseOK = slpValue.m_bLowerCaseOK;
            m_bIsDoubleByte = slpValue.m_bIsDoubleByte;
        }

        /// <summary>
        /// After the base data and the version stamp, the order is height, width and then the five
        /// flags in declaration order. The load order must match.
        /// </summary>
        public override void SlpSerialize(SlpArchive ar)
        {
            base.SlpSerialize(ar);

            ar.CheckVersion( 100 );

            ar.SerializeInt32(ref m_nHeight);
            ar.SerializeInt32(ref m_nWidth);
            ar.SerializeBoolean(ref m_bAlphaOK);
            ar.SerializeBoolean(ref m_bNumberOK);
            ar.SerializeBoolean(ref m_bFixedTextOK);
            ar.SerializeBoolean(ref m_bLowerCaseOK);
            ar.SerializeBoolean(ref m_bIsDoubleByte);
        }
    }

    /// <summary>
    /// Field value with an attached image held as raw bytes.
    /// </summary>
    [Serializable]
    public class SlpImageIdValue : SlpFieldValue
    {
        public byte[] m_aLogoImage;

        public SlpImageIdValue() { }
        public SlpImageIdValue(SlpImageIdValue slpValue) { Copy(slpValue); }
        public override void Copy(SlpFieldValue slpValue)
        {
            if (slpValue is SlpImageIdValue)
            {
                Copy((SlpImageIdValue)slpValue);
                return;
            }

            base.Copy(slpValue);
        }

        public void Copy(SlpImageIdValue slpValue)
        {
            base.Copy(slpValue);

            // Array assignment, so both objects share one byte array afterwards.
            m_aLogoImage = slpValue.m_aLogoImage;
        }

        public override void SlpSerialize(SlpArchive ar)
        {
            base.SlpSerialize(ar);

            ar.CheckVersion( 100 );

            int nLen = 0;

            // When loading, the length prefix is read first and a new array of that size is
            // allocated. When saving, the current array length is written.
            if (ar.IsLoading())
            {
                ar.SerializeInt32(ref nLen);

                m_aLogoImage = new byte[nLen];

            }
            else
            {
                nLen = m_aLogoImage.Length;
                ar.SerializeInt32(ref nLen);
            }

            // Each byte is serialized one at a time after the length, so a length of 0 writes or
            // reads only the prefix.
            for (int i = 0; i < nLen; i++)
            {
                ar.SerializeByte(ref m_aLogoImage[i]);
            }
        }
    }


    /// <summary>
    /// Field value that adds bold, reverse and underline flags.
    /// </summary>
    [Serializable]
    public class SlpFontTypeValue : SlpFieldValue
    {
        //Set the Font Bold
        public bool m_bBold;

        //Set the font reverse black and white printing
        public bool m_bReverse;

        //Set the under line on
        public bool m_bUnderline;

        public SlpFontTypeValue() { }
        public SlpFontTypeValue(SlpFontTypeValue slpValue) { Copy(slpValue); }
        public override void Copy(SlpFieldValue slpValue)
        {
            if (slpValue is SlpFontTypeValue)
            {
                Copy((SlpFontTypeValue)slpValue);
                return;
            }

            base.Copy(slpValue);
        }

        public void Copy(SlpFontTypeValue slpValue)
        {
            base.Copy(slpValue);

            m_bBold = slpValue.m_bBold;
            m_bReverse = slpValue.m_bReverse;
            m_bUnderline = slpValue.m_bUnderline;
        }

        /// <summary>
        /// The three flags follow the base data and the version stamp, in declaration order.
        /// </summary>
        public override void SlpSerialize(SlpArchive ar)
        {
            base.SlpSerialize(ar);

            ar.CheckVersion( 100 );

            ar.SerializeBoolean(ref m_bBold);
            ar.SerializeBoolean(ref m_bReverse);
            ar.SerializeBoolean(ref m_bUnderline);
        }
    }

    /// <summary>
    /// A unit type: its name, item type, default code, item codes and property list.
    /// </summary>
    [Serializable]
    public class SlpUnitType : ISlpSetupItem
    {
        /// <summary>The item type of barcode units, as the label designer compares it.</summary>
        public const int unitTypeBarcode = (int)SlpItemType.Barcode;

        public string       m_sName;
        public string       m_sChildName = string.Empty; // Handles backwards compatibility with copy of Setup file for SlpManipulation
        public SlpItemType  m_nItemType;
        public int          m_nDefaultCode;
        public SlpArrayList m_aItemCodes = new SlpArrayList();
        public SlpArrayList m_aProperties = new SlpArrayList();

        public SlpUnitType() { }
        public void SlpSerialize(SlpArchive ar)
        {
            int temp;
            // The version value returned here gates the fields that were added later.
            int nVersion = ar.CheckVersion(102);

            ar.SerializeString(ref m_sName);

            temp = (int)m_nItemType;
            ar.SerializeInt32(ref temp);
            m_nItemType = (SlpItemType)temp;
            // Only version 100 archives being loaded are shifted: a stored 7 becomes 8, and any
            // higher value also moves up by one.
            if (ar.IsLoading() && nVersion == 100 && (int)m_nItemType >= 7)
            {
                m_nItemType += 1; // Skip COMPLINKX ... Doh!
            }

            ar.SerializeInt32(ref m_nDefaultCode);

            m_aItemCodes.SlpSerialize(ar);
            m_aProperties.SlpSerialize(ar);

            // m_sChildName exists only in archives above version 101. Older ones keep the empty
            // default.
            if (nVersion > 101)
            {
                ar.SerializeString(ref m_sChildName);
            }

            // This runs on both load and save, so an empty child name always ends up equal to
            // m_sName.
            if (string.IsNullOrEmpty(m_sChildName))
            {
                m_sChildName = m_sName;
            }
        }

        /// <summary>
        /// Copies field by field. The lists are rebuilt instead of shared, so later changes to one
        /// object do not affect the other.
        /// </summary>
        public void Copy(SlpUnitType src)
        {
            m_sName = src.m_sName;
            m_sChildName = src.m_sChildName;
            m_nItemType = src.m_nItemType;
            m_nDefaultCode = src.m_nDefaultCode;

            m_aItemCodes.Clear();
            // Each item code is copied with the SlpFieldValue constructor, and every element must
            // be an SlpFieldValue or the cast throws.
            foreach (SlpFieldValue fieldValue in src.m_aItemCodes)
            {
                SlpFieldValue newFieldValue = new SlpFieldValue(fieldValue);
                m_aItemCodes.Add(newFieldValue);
            }

            m_aProperties.Clear();
            // Properties are boxed ints, copied by value.
            foreach (int nProperty in src.m_aProperties)
            {
                m_aProperties.Add(nProperty);
            }
        }

        public bool NeedsAlphaFont()
        {
            // Only VariableText units need an alphanumeric font.
            if (m_nItemType == SlpItemType.VariableText)
            {
                return true;
            }

            return false;
        }
        public bool NeedsNumericFont()
        {
            switch (m_nItemType)
            {
                // These three comp-link types share the numeric font rule with Numeric.
                case SlpItemType.CompLinkPick: // Fall through
                case SlpItemType.CompLinkGive: // Fall through
                case SlpItemType.CompLink3: // Fall through
                case SlpItemType.Numeric:
                    return true;
            }

            return false;
        }
        public bool NeedsFixedTextFont()
        {
            // Only FixedText units need a fixed-text font.
            if (m_nItemType == SlpItemType.FixedText)
            {
                return true;
            }

            return false;
        }
    }

    // Print Id Stuff
    [Serializable]
    public class SlpPrintID : ISlpSetupItem
    {
        /// <summary>
        /// A print id entry: names, special meaning, id number and default item types.
        /// </summary>
        public string m_sName;
        public string m_sShortName;
        public SlpPrintIdMeaning m_nSpecialMeaning;
        public int m_nPrintID;
        public int m_nDefaultItemType;
        public SlpArrayList m_aDefaultItemTypeList = new SlpArrayList();

        public SlpPrintID() { }

        public SlpPrintID(string sShortName, int nPrintID)
        {
            m_sShortName = sShortName;
            m_nPrintID = nPrintID;
        }

        public void SlpSerialize(SlpArchive ar)
        {
            // Version 101 added m_aDefaultItemTypeList; version 100 archives do not contain it.
            int nVersion = ar.CheckVersion(101);

            ar.SerializeString(ref m_sName);
            ar.SerializeString(ref m_sShortName);

            int temp = (int)m_nSpecialMeaning;
            ar.SerializeInt32(ref temp);
            m_nSpecialMeaning = (SlpPrintIdMeaning)temp;

            ar.SerializeInt32(ref m_nPrintID);
            ar.SerializeInt32(ref m_nDefaultItemType);

            if (nVersion > 100)
            {
                m_aDefaultItemTypeList.SlpSerialize(ar);
            }

            // For really old ones the the m_aDefaultItemTypeList list was empty
            if (m_aDefaultItemTypeList.Count == 0)
            {
                // This also runs when saving, so an object whose list is empty gains
                // m_nDefaultItemType as its only entry after serialization.
                m_aDefaultItemTypeList.Add(m_nDefaultItemType);
            }

        }

        /// <summary>
        /// The list is rebuilt from the source's ints, so the two objects never share it.
        /// </summary>
        public void Copy(SlpPrintID src)
        {
            m_sName = src.m_sName;
            m_sShortName = src.m_sShortName;
            m_nSpecialMeaning = src.m_nSpecialMeaning;
            m_nPrintID = src.m_nPrintID;
            m_nDefaultItemType = src.m_nDefaultItemType;

            m_aDefaultItemTypeList.Clear();
            foreach (int nItemType in src.m_aDefaultItemTypeList)
            {
                m_aDefaultItemTypeList.Add(nItemType);
            }
        }
    }

    // Logo Id stuff
    [Serializable]
    public class SlpSetupLogo : ISlpSetupItem
    {
        /// <summary>
        /// The scale model that the logo setup applies to.
        /// </summary>
        public SlpScaleModel m_nModel;

        public SlpSetupLogo() { }

        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            // The enum goes through an int, after a version stamp of 100.
            int temp = (int)m_nModel;
            ar.SerializeInt32(ref temp);
            m_nModel = (SlpScaleModel)temp;
        }
    }
}
