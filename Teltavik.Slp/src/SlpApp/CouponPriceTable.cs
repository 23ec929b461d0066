/*
 * Keeps a single coupon-price record (coupon number, coupon price, reference price) and moves it
 * between the database and scales. UNI7 scales use messages 1097 to send, 97 to delete and 2097 to
 * request, with one serializer for both directions. WMAI, UNI8, UNI9, UNI10 and WMMICRO use NET4
 * text framing. There, a request names the field ids 4411 to 4413, replies are mapped to fields
 * through COUPONPRICEFIELDSIDLIST, and sends and deletes use message 97. IPEMZ is not handled on
 * any path.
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
  public class CouponPriceTable : SlpDbTable
  {
    #region CLASS DEFINITIONS ********************************************************

    /// <summary>
    /// Also the value of MaxRecNo, so record numbers go up to 1 only.
    /// </summary>
    public const int nMaxCouponNo = 1;
    public CouponPriceTable()
    {
    }

    public override int FieldCnt
    {
      get
      {
        // Matches the three AddField calls in AddTableFields.
        return 3;
      }
    }

    public override long MaxRecNo
    {
      get
      {
        return nMaxCouponNo;
      }
    }

    #endregion

    public override void AddTableFields()
    {
      // Common fields
      AddField("CouponNo", dbType.dbInteger, (int)COUPONPRICE_FIELDS.COUPON_NO);
      AddField("CouponPrice", dbType.dbInteger, (int)COUPONPRICE_FIELDS.COUPON_PRICE);
      AddField("ReferencePrice", dbType.dbInteger, (int)COUPONPRICE_FIELDS.REFERENCE_PRICE);
    }

    #region Serialize Overrides

    /// <summary>
    /// Only UNI7 gets message 1097; every other model returns false with nMsgNo 0.
    /// </summary>
    public override bool GetScaleSendData(SlpCommsSerialize ar, System.Data.DataRow row, long nRecNo, out int nMsgNo)
    {

      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ send table - send message 1097
      // UNI7 send table - send message 1097
      // UK UNI7 send table - send message 1097

      nMsgNo = 0;
      if (ar.Model == SlpScaleModel.UNI7)     // NOTE: UNI7 legacy is implemented via Post-IPE RMIS protocol.
      {
        nMsgNo = 1097;
        return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
      }

      return false;
    }

    /// <summary>
    /// Serves both sending and receiving, depending on ar's direction, so the order coupon number,
    /// coupon price, reference price must hold both ways.
    /// </summary>
    public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
    {
      SlpErrCode rc = SlpErrCode.OK;

      try
      {
        SerializeEmzValue(ar, row, (int)COUPONPRICE_FIELDS.COUPON_NO);
        SerializeEmzValue(ar, row, (int)COUPONPRICE_FIELDS.COUPON_PRICE);
        SerializeEmzValue(ar, row, (int)COUPONPRICE_FIELDS.REFERENCE_PRICE);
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
    /// UNI7 replies are parsed by the base class. For any other model nRecNo stays 0, and the
    /// result depends on whether IsValidRecNo accepts 0.
    /// </summary>
    public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
    {
      nRecNo = 0;

      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ receive table - receive message 1098
      // UK UNI7 - receive message 1098

      if (scale.m_nModel == SlpScaleModel.UNI7)
      {
        return base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
      }
      if (IsValidRecNo(nRecNo) == true)
      {
        return SlpErrCode.OK;
      }
      return SlpErrCode.ScaleReceiveDataInvalid;
    }

    public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
    {
      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ send table - send message 97

      nMsgNo = 0;

      // The delete message 97 carries only the record number, and only for UNI7.
      if (ar.Model == SlpScaleModel.UNI7)
      {
        nMsgNo = 97;
        SerializeEmzValueDirect(ar, nSendRecNo);
        return true;
      }
      return false;
    }

    public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, System.Data.DataRow row, long nRecNo, ref bool bUpdateChildren)
    {
      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ receive table - receive message 1098
      // UK UNI7 receive table - receive message 1098

      if (ar.Model == SlpScaleModel.UNI7)
      {
        // UNI7 replies pass through the same serializer used for sending; other models report
        // OperationNotSupported.
        return SerializeScaleDataUni7(ar, row);
      }
      return SlpErrCode.OperationNotSupported;
    }

    /// <summary>
    /// UNI7 sends message 2097 with start value "0,". NET4 models send message 97 with the field-id
    /// line, CR LF, then "0,&lt;dept&gt;,0" and CR LF; for department 2 the second line is "0,2,0".
    /// Other models return false.
    /// </summary>
    public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
    {
      nMsgNo = 0;

      // NOTE: [Protocol E4000_E4063.doc]
      // EMZ get first record request - send message 2097
      // UNI7 get first record request - send message 2097
      // UK UNI7 get first record request - send message 2097
      switch (ar.Model)
      {
        case SlpScaleModel.UNI7:
          {
            nMsgNo = 2097;
            ar.WriteValue("0,");
          }
          break;

        /*
          WMAI
          Request: 0x01,:4411,:4412,:4413<CR><LF>AD97,1,0<CR><LF>
          Response: 0x02,4412,"0420202020202020202020202020202020202020202020"<CR><LF>
          UNI9 New: UNI8Get20180920
          UNI8 New: UNI8Get20180920
          UNI10
          WMMICRO
          Request: 0x01,:4411,:4412,:4413<CR><LF>AD97,1,0<CR><LF>
        */

        case SlpScaleModel.WMAI:
        case SlpScaleModel.UNI9:
        case SlpScaleModel.UNI8:
        case SlpScaleModel.UNI10:
        case SlpScaleModel.WMMICRO:
          {
            nMsgNo = 97;
            ar.WriteValue(":4411,");
            ar.WriteValue(":4412,");
            ar.WriteValue(":4413");
            ar.WriteByteValue(dbConstants.CR);
            ar.WriteByteValue(dbConstants.LF);
            ar.WriteValue("0,");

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
    /// Same layout as the NET4 first request with sDesc as the last value. Message 97 is set
    /// whatever the scale model.
    /// </summary>
    public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
    {
      nMsgNo = 97;
      ar.WriteValue(":4411,");
      ar.WriteValue(":4412,");
      ar.WriteValue(":4413");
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
    /// Returns the position of sFieldId in COUPONPRICEFIELDSIDLIST, used as the field index: "4413"
    /// gives 0, "4415" gives 2. Ids not in the list, including 4411 and 4412, give -1 and are
    /// skipped.
    /// </summary>
    private int GetFieldsIdNet4(string sFieldId)
    {
      int nValue = -1;

      for (int i = 0; i < COUPONPRICEFIELDSIDLIST.Length; i++)
      {
        if (sFieldId == COUPONPRICEFIELDSIDLIST[i].ToString())
        {
          nValue = i;
          break;
        }
      }
      return nValue;
    }

    /// <summary>
    /// Finds the record number first, then finds or creates the row, then writes every recognised
    /// value. With no coupon-number id, nRecNo stays 0 and a row numbered 0 is looked up.
    /// Conversion or indexing failures are logged and reported as ScaleReceiveDataInvalid.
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
            if (nfieldId == (int)COUPONPRICE_FIELDS.COUPON_NO)
            {
              nRecNo = Convert.ToInt64(aValueList[i].ToString());
              break;
            }
          }
        }

        // Find the record or create a new one
        DataRow[] rows = dt.Select("CouponNo = " + nRecNo.ToString());
        if (rows.Length > 0)
        {
          // In compare mode values go into a detached copy, leaving the stored row unchanged.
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
          // A missing record starts from defaults and is flagged new for the caller.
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
            // Every coupon field is numeric, so each value only has escaped and plain quotes
            // removed; "\"250\"" becomes 250.
            string sValue = aValueList[i].ToString();
            sValue = sValue.Replace("\\\"", "");
            sValue = sValue.Replace("\"", "");
            SetValue(row, nfieldId, sValue);
          }
        }
        // Keeps the third received value; fewer than three values throws and is caught as invalid
        // data.
        m_sNet4RequestDesc = aValueList[2].ToString();
        // Only a new row outside compare mode is added to the table.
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
    
    /// <summary>
    /// Only NET4 models are handled, using message 97; this method returns true for them whatever
    /// the serializer reports.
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
        Request: 0x02,1,0,97,"..."<CR><LF>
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
            nMsgNo = 97;
            SerializeScaleDataNet4(ar, row, nScaleId);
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
    /// coupon number, coupon price, reference price, then CR LF. For example, index 1 and
    /// department 2 come first, followed by the three row values.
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

        SerializeEmzValue(ar, row, (int)COUPONPRICE_FIELDS.COUPON_NO);
        SerializeEmzValue(ar, row, (int)COUPONPRICE_FIELDS.COUPON_PRICE);
        SerializeEmzValue(ar, row, (int)COUPONPRICE_FIELDS.REFERENCE_PRICE);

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
    /// Writes the field-id header before value lines. 4411 and 4412 are passed with the flag
    /// cleared and 4413 to 4415 with it set, and the line ends with CR LF.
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
        Request: :4411,:4412,:4413,4414,4415<CR><LF>02,1,0,97,"..."<CR><LF>
        Response: ACK
      */

      SerializeFieldId(ar, "4411", false);
      SerializeFieldId(ar, "4412", false);
      SerializeFieldId(ar, "4413", true);
      SerializeFieldId(ar, "4414", true);
      SerializeFieldId(ar, "4415", true);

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
          Request: 0x01,:4411,:4412,:4413<CR><LF>97,9,0,0<CR><LF>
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
            nMsgNo = 97;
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
    /// The field-id header line is written only when bFirst is set, so several deletes share one
    /// header. Each delete then adds "9,&lt;dept&gt;,&lt;recno&gt;"; record 1 in department 2 gives
    /// "9,2,1".
    /// </summary>
    public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
    {
      if (bFirst == true)
      {
        ar.WriteValue(":4411,:4412,:4413");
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
    /// Each id's position is its field index, so "4413", "4414" and "4415" map to coupon number,
    /// coupon price and reference price in the order of the AddTableFields calls.
    /// </summary>
    public static string[] COUPONPRICEFIELDSIDLIST = new string[] { "4413", "4414", "4415" };
    #endregion
  }
}
