/*
 * Keeps a table of cooking-time records (number, base time, minutes, label number, description
 * length and cooking-method text) and turns rows into scale messages and back. Two protocols are
 * handled, chosen by scale model. The UNI7 and IPEMZ path uses message 1082 to send, 82 to delete
 * and 2082 to request. The NET4 path covers WMAI, UNI8, UNI9, UNI10 and WMMICRO: a header line of
 * field ids is followed by comma-separated value lines, and replies are matched back to fields
 * through COOKINGTMFIELDSIDLIST. Both send paths carry the same field sequence, and neither sends
 * LabelNo or DescLen.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
  [Serializable]
  public class CookingTmTable : SlpDbTable
  {
    #region Class Constants

    /// <summary>
    /// Upper limit for the cooking-method text. IsTextLengthOk checks text against it, and it also
    /// sizes the stored field and caps the description in both the UNI7 and NET4 serializers.
    /// </summary>
    public const int nMaxMsgLengthUni7 = 0x200; // 512 bytes

    #endregion

    #region CLASS DEFNINITION ********************************************************

    public CookingTmTable()
    {
    }

    /// <summary>
    /// Matches the six AddField calls in AddTableFields.
    /// </summary>
    public override int FieldCnt
    {
      get
      {
        return 6;
      }
    }

    public override long MaxRecNo
    {
      get
      {
        return 9999;
      }
    }

    public override void AddTableFields()
    {
      AddField("CookingTimeNo", dbType.dbInteger, (int)COOKINGTIME_FIELDS.COOKINGTIME_NO);
      AddField("BaseTime", dbType.dbInteger, (int)COOKINGTIME_FIELDS.BASETIME);
      AddField("Ming", dbType.dbInteger, (int)COOKINGTIME_FIELDS.MIN);

      AddField("LabelNo", dbType.dbInteger, (int)COOKINGTIME_FIELDS.LABELNO);
      AddField("DescLen", dbType.dbInteger, (int)COOKINGTIME_FIELDS.DESCLEN);
      // The binary column holds nMaxMsgLengthUni7 + 2 bytes, which is 514.
      AddField("CookingMethod", dbType.dbLongBinary, (int)COOKINGTIME_FIELDS.COOKINGMETHOD, nMaxMsgLengthUni7 + 2);
    }

    /// <summary>
    /// Checks text only when the setup has a UNI7 scale type. In that case nMaxLen comes back as
    /// 512, and the text fails if it has 512 or more characters or if encoding it with the country
    /// code page overflows. With no UNI7 scale the method returns true and nMaxLen stays 0.
    /// </summary>
    static public bool IsTextLengthOk(string sDescText, out int nMaxLen)
    {
      bool bOverflow = false;

      int nLen = 0;
      // Scratch buffer that only receives the encoded bytes so overflow can be detected; the
      // result is thrown away.
      byte[] aData = new byte[4096];
      System.Text.Encoding aCodePage = SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

      nMaxLen = 0;

      nLen = 0;

      if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7) == true)
      {
        nMaxLen = nMaxMsgLengthUni7;
        // The character count is checked before encoding, so over-long text returns early without
        // being encoded.
        if (sDescText.Length >= nMaxMsgLengthUni7)
          return false;
        SlpConvert.WriteAc4000Description(aCodePage, aData, ref nLen, sDescText, nMaxLen, out bOverflow);
        if (bOverflow == true)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns 512 whatever table id is passed.
    /// </summary>
    static public int GetMaxDataLength(MsgTextType nTableId)
    {
      int nMaxLenData = nMaxMsgLengthUni7;
      return nMaxLenData;
    }

    #endregion

    #region SERIALIZE OVERRIDES

    /// <summary>
    /// For UNI7 this always serializes with message 1082. IPEMZ is sent only when the comms are EU
    /// or the country version is Finland. Every other model, including IPEMZ outside those cases,
    /// returns false with nMsgNo 0.
    /// </summary>
    public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
    {
      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ send table - send message 1082
      // UNI7 send table - send message 1082
      // UK UNI7 send table - send message 1082

      nMsgNo = 0;
      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
          {
            if (SlpUtils.IsEUComms(ar) || (ar.m_nCountryVersion == SlpCountryVersion.Finland))
            {
              nMsgNo = 1082;
              return SerializeScaleDataUni7(ar, row) == SlpErrCode.OK;
            }
          }
          break;

        case SlpScaleModel.UNI7:
          {
            nMsgNo = 1082;
            return SerializeScaleDataUni7(ar, row) == SlpErrCode.OK;
          }
      }
      return false;
    }

    /// <summary>
    /// Used both for sending and for receiving, depending on the direction of ar. The field order
    /// (number, base time, minutes, cooking-method text capped at 512) must therefore stay the same
    /// both ways. LabelNo and DescLen are not part of this message.
    /// </summary>
    public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
    {
      SlpErrCode rc = SlpErrCode.OK;
      
      try
      {
        SerializeEmzValue(ar, row, (int)COOKINGTIME_FIELDS.COOKINGTIME_NO);

        SerializeEmzValue(ar, row, (int)COOKINGTIME_FIELDS.BASETIME);
        SerializeEmzValue(ar, row, (int)COOKINGTIME_FIELDS.MIN);
        SerializeSr2000Description(ar, row, (int)COOKINGTIME_FIELDS.COOKINGMETHOD, nMaxMsgLengthUni7);
      }
      catch (System.Exception exc)
      {
        theApp.m_EventLog.LogException(exc);

        // The same exception becomes a receive-data error when reading and an internal error when
        // writing.
        if (ar.IsReading == true)
          rc = SlpErrCode.ScaleReceiveDataInvalid;
        else
          rc = SlpErrCode.InternalSoftError;
      }
      return rc;
    }

    /// <summary>
    /// Only IPEMZ and UNI7 replies are parsed by the base class; every other model reports invalid
    /// receive data with nRecNo 0.
    /// </summary>
    public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
    {
      nRecNo = 0;

      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ receive table - receive message 1083

      switch (scale.m_nModel)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          {
            return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
          }
        default:
          break;
      }
      return SlpErrCode.ScaleReceiveDataInvalid;
    }

    /// <summary>
    /// The delete message 82 carries only the record number, and only for IPEMZ and UNI7.
    /// </summary>
    public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
    {
      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ send table - send message 82

      nMsgNo = 0;

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          {
            nMsgNo = 82;
            SerializeEmzValueDirect(ar, nSendRecNo);
            return true;
          }
      }
      return false;
    }

    /// <summary>
    /// Follows the same model and country rules as GetScaleSendData, so a record is read back only
    /// when it could have been sent.
    /// </summary>
    public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
    {
      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ receive table - receive message 1083
      // UK UNI7 receive table - receive message 1083

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
          {
            if (SlpUtils.IsEUComms(ar) || (ar.m_nCountryVersion == SlpCountryVersion.Finland))
            {
              return SerializeScaleDataUni7(ar, row);
            }
          }
          break;

        case SlpScaleModel.UNI7:
          {
            return SerializeScaleDataUni7(ar, row);
          }
      }
      return SlpErrCode.OperationNotSupported;
    }

    /// <summary>
    /// Builds the first-record request. IPEMZ and UNI7 send message 2082 with start value "0,".
    /// NET4 models send message 82 with the field-id line, CR LF, then "0,&lt;dept&gt;,0" and CR
    /// LF; for department 3 the second line is "0,3,0".
    /// </summary>
    public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
    {
      nMsgNo = 0;

      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ get first cooktime request - send message 2082
      // UNI7 get first cooktime request - send message 2082

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          {
            nMsgNo = 2082;
            ar.WriteValue("0,");
          }
          break;

        // NOTE: NET4 protocol - for Getting Data
        // Test by calling "ant dictToScale -d"
        // WMAI
        // UNI9 New: UNI8Get20180920
        // UNI8 New: UNI8Get20180920
        // UNI10
        // WMMICRO
        /*
          Request: 0x01,:4059,:4060,:4061<CR><LF>82,1,0<CR><LF>
          Response: 0x02,4059,4060,4061,"CookTime3E"<CR><LF>
          Request: 0x01,:4059,:4060,:4061<CR><LF>82,1,1<CR><LF>
          Response: 0x02,4059,4060,4061,"CookTime2E"<CR><LF>
          Request: 0x01,:4059,:4060,:4061<CR><LF>82,1,2<CR><LF>
          Response: 0x02,4059,4060,4061"CookTime1E"<CR><LF>
        */
        case SlpScaleModel.WMAI:
        case SlpScaleModel.UNI9:
        case SlpScaleModel.UNI8:
        case SlpScaleModel.UNI10:
        case SlpScaleModel.WMMICRO:
          {
            nMsgNo = 82;
            ar.WriteValue(":4059,");
            ar.WriteValue(":4060,");
            ar.WriteValue(":4061");
            ar.WriteByteValue(dbConstants.CR);
            ar.WriteByteValue(dbConstants.LF);
            ar.WriteValue("0,");
            // The department number is looked up from the scale's id, not taken from the row.
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue("0");
            ar.WriteByteValue(dbConstants.CR);
            ar.WriteByteValue(dbConstants.LF);
          }
          break;

        default:
          return false;
      }
      return true;
    }

    /// <summary>
    /// Same layout as the NET4 first request, except the last value is sDesc instead of 0. Message
    /// number 82 is set whatever the scale model.
    /// </summary>
    public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
    {
      nMsgNo = 82;
      ar.WriteValue(":4059,");
      ar.WriteValue(":4060,");
      ar.WriteValue(":4061");
      ar.WriteByteValue(dbConstants.CR);
      ar.WriteByteValue(dbConstants.LF);
      ar.WriteValue("0,");
      ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
      ar.WriteValue(sDesc);
      ar.WriteByteValue(dbConstants.CR);
      ar.WriteByteValue(dbConstants.LF);
      
      return true;
    }

    /// <summary>
    /// Returns the position of sFieldId in COOKINGTMFIELDSIDLIST, which is then used as the field
    /// index; if the id appears more than once the first match wins. For example "4063" gives 2,
    /// and an unknown id gives -1.
    /// </summary>
    private int GetFieldsIdNet4(string sFieldId)
    {
      int nValue = -1;

      for (int i = 0; i < COOKINGTMFIELDSIDLIST.Length; i++)
      {
        if (sFieldId == COOKINGTMFIELDSIDLIST[i].ToString())
        {
          nValue = i;
          break;
        }
      }
      return nValue;
    }

    /// <summary>
    /// Makes two passes over the parsed field ids. The first pass finds the record number so the
    /// matching row can be found or created. The second pass writes every recognised value into
    /// that row. If no record-number id is present, nRecNo stays 0 and a row numbered 0 is looked
    /// up. Any exception, such as a bad number, is logged and returns ScaleReceiveDataInvalid.
    /// </summary>
    public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList,
                                                         out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
    {
      SlpErrCode rc = SlpErrCode.OK;

      nRecNo = 0;
      row = null;

      try
      {
        // Find the recno field
        for (int i = 0; i < aFieldIdList.Count; i++)
        {
          int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
          if (nfieldId != -1)
          {
            if (nfieldId == (int)COOKINGTIME_FIELDS.COOKINGTIME_NO)
            {
              nRecNo = Convert.ToInt64(aValueList[i].ToString());
              break;
            }
          }
        }

        // Find the record or create a new one
        DataRow[] rows = dt.Select("CookingTimeNo = " + nRecNo.ToString());
        if (rows.Length > 0)
        {
          // In compare mode the incoming values go into a detached copy of the stored row, so the
          // table itself is left unchanged.
          if (bCompare == true)
          {
            DataRow newRow = dt.NewRow();
            SetDefaults(newRow, nRecNo);

            SlpDbServerTable.CopyRowData(newRow, rows[0]);
            row = newRow;
          }
          else
          {
            row = rows[0];
          }
        }
        else
        {
          // A missing record starts from defaults and is flagged new, so the caller can tell
          // whether it was inserted.
          row = dt.NewRow();
          SetDefaults(row, nRecNo);
          bIsNew = true;
        }

        // Process the table value fields
        for (int i = 0; i < aFieldIdList.Count; i++)
        {
          int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
          if (nfieldId != -1)
          {

            // Numeric values have escaped and plain quotes removed, so "\"15\"" becomes 15 before
            // SetValue.
            if (IsStringValue(nfieldId) == false)
            {
              string sValue = aValueList[i].ToString();
              sValue = sValue.Replace("\\\"", "");
              sValue = sValue.Replace("\"", "");
              
              SetValue(row, nfieldId, sValue);
            }
            else
            {
              // For <String>, find the "<ArrayOfString>" and read until we find "</ArrayOfString>"
              string sValue = aValueList[i].ToString();
              // The cooking-method text goes through the NET4 description reader instead of quote
              // stripping.
              sValue = SlpConvert.ReadNet4Description(sValue);
              SetValue(row, nfieldId, sValue);
            }
          }
        }
        // Keeps the third received value. This throws when fewer than three values arrived, and
        // the catch block turns that into ScaleReceiveDataInvalid.
        m_sNet4RequestDesc = aValueList[2].ToString();
        // Detached compare rows and rows that already exist are never added; only a new row
        // outside compare mode is added to the table.
        if ((bIsNew == true) && (bCompare == false))
          dt.Rows.Add(row);
        
        bUpdateChildren = false;
      }
      catch (System.Exception exc)
      {
        theApp.m_EventLog.LogException(exc);
        rc = SlpErrCode.ScaleReceiveDataInvalid;
      }
      return rc;
    }

    private bool IsStringValue(int nfieldId)
    {
      if (nfieldId == (int)COOKINGTIME_FIELDS.COOKINGMETHOD)
        return true;

      return false;
    }


    /// <summary>
    /// Only NET4 models are handled, using message 82. The result is false if serialization reports
    /// any error.
    /// </summary>
    public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
    {
      nMsgNo = 0;

      // NOTE: NET4 protocol - Send for Setting Data
      // Test by calling "ant dicttoscale -g"
      // Test by calling "ant dicttoscale -p"
      // WMAI
      // UNI8 New: UNI8Set20180920
      // UNI9 New: UNI8Set20180920
      // UNI10
      // WMMICRO
      /*
          Request: 0x02,1,0,81,"COOK_TME"<CR><LF>
          Response: ACK
      */

      switch (ar.Model)
      {
        case SlpScaleModel.WMAI:
        case SlpScaleModel.UNI9:
        case SlpScaleModel.UNI8:
        case SlpScaleModel.UNI10:
        case SlpScaleModel.WMMICRO:
          {
            nMsgNo = 82;
            if (SerializeScaleDataNet4(ar, row, nScaleId) != SlpErrCode.OK)
              return false;
          }
          break;

        default:
          {
            nMsgNo = 0;
            return false;
          }
      }
      return true;
    }

    /// <summary>
    /// Writes one value line in the order of the GetSendFieldsIdNet4 header: index 1, department,
    /// record number, base time, minutes, then the quoted description followed by a comma, and
    /// finally CR LF.
    /// </summary>
    public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
    {
      SlpErrCode rc = SlpErrCode.OK;

      try
      {
        int nIndexNo = 1;
        SerializeEmzValueDirect(ar, nIndexNo);

        int nDeptNo = GetNet4DeptNo(nScaleId);
        SerializeEmzValueDirect(ar, nDeptNo);

        SerializeEmzValue(ar, row, (int)COOKINGTIME_FIELDS.COOKINGTIME_NO);
        SerializeEmzValue(ar, row, (int)COOKINGTIME_FIELDS.BASETIME);
        SerializeEmzValue(ar, row, (int)COOKINGTIME_FIELDS.MIN);
        // The description is capped at 512 by the NET4 writer and then sent in UTF-8 inside double
        // quotes.
        string sDate = SlpConvert.WriteNet4Description(GetStringValue(row, (int)COOKINGTIME_FIELDS.COOKINGMETHOD), nMaxMsgLengthUni7);
        ar.WriteUTF8Value("\"" + sDate + "\",");
        
        ar.WriteByteValue(dbConstants.CR);
        ar.WriteByteValue(dbConstants.LF);        
      }
      catch (System.Exception exc)
      {
        theApp.m_EventLog.LogException(exc);

        if (ar.IsReading == true)
          rc = SlpErrCode.ScaleReceiveDataInvalid;
        else
          rc = SlpErrCode.InternalSoftError;
      }
      return rc;
    }

    /// <summary>
    /// Writes the field-id header that goes before value lines. 4059 and 4060 are passed with the
    /// flag cleared and 4061 to 4064 with it set, and the line ends with CR LF.
    /// </summary>
    public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
    {
      // NOTE: NET4 protocol - send for Setting Data
      // WMAI
      // UNI8 New: UNI8Set20180920
      // UNI9 New: UNI8Set20180920
      // UNI10
      // WMMICRO
      /*
          Request: :4059,:4060,:4061,4062,4063,4064<CR><LF>02,1,0,81,"COOK_TME"<CR><LF>
          Response: ACK
      */

      SerializeFieldId(ar, "4059", false);
      SerializeFieldId(ar, "4060", false);
      SerializeFieldId(ar, "4061", true);
      SerializeFieldId(ar, "4062", true);
      SerializeFieldId(ar, "4063", true);
      SerializeFieldId(ar, "4064", true);
      

      ar.WriteByteValue(dbConstants.CR);
      ar.WriteByteValue(dbConstants.LF);
      return true;
    }

    private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
    {
      SerializeFieldsId(ar, sVal, bIncFlag, 0);
    }

    public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
    {
      // NOTE: NET4 protocol - for Deleting Data
      // Test by calling "ant dicttoscale -d"
      // WMAI
      // UNI8 New: UNI8Set20180920
      // UNI9 New: UNI8Set20180920
      // UNI10
      // WMMICRO
      /*
          Request: 0x01,:4059,:4060,:4061<CR><LF>82,9,0,0<CR><LF>
          Response: ACK
      */

      switch (ar.Model)
      {
        case SlpScaleModel.WMAI:
        case SlpScaleModel.UNI9:
        case SlpScaleModel.UNI8:
        case SlpScaleModel.UNI10:
        case SlpScaleModel.WMMICRO:
          {
            nMsgNo = 82;
            SerializeNetDeleteData(ar, nSendRecNo, bFirst);
          }
          break;

        default:
          {
            nMsgNo = 0;
            return false;
          }
      }
      return true;
    }

    /// <summary>
    /// The field-id header line is written only when bFirst is set, so several deletes can share
    /// one header. Each delete then adds "9,&lt;dept&gt;,&lt;recno&gt;"; record 12 in department 1
    /// gives "9,1,12".
    /// </summary>
    public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
    {
      if (bFirst == true)
      {
        ar.WriteValue(":4059,:4060,:4061");
        ar.WriteByteValue(dbConstants.CR);
        ar.WriteByteValue(dbConstants.LF);
      }
      ar.WriteValue("9,");
      ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
      ar.WriteValue(nSendRecNo.ToString());

      ar.WriteByteValue(dbConstants.CR);
      ar.WriteByteValue(dbConstants.LF);
    }
    /// <summary>
    /// The position of each id is the field index that GetFieldsIdNet4 returns. Positions 3 and 4
    /// hold "0000", so incoming data can only reach them through that value.
    /// </summary>
    public static string[] COOKINGTMFIELDSIDLIST = new string[] { "4061", "4062", "4063", "0000", "0000", "4064" };
    #endregion
  }
}
