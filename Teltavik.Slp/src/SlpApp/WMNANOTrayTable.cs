/*
 * Defines a 16-column tray table and converts its rows to and from the comma-separated messages of
 * IPEMZ and UNI7 scales. The columns hold the tray number, scale id, weights, name, dimensions,
 * folder and clamp settings and film options. The send, delete and receive entry points pick a
 * message number by scale model and hand the row to SerializeScaleDataEmz. That method walks one
 * fixed sequence of positions in both directions, taking some from row columns through
 * SerializeEmzValue and filling the rest with constants. The field setup in
 * theApp.theSetup.m_aWmNanoTrayFields decides which columns UNI7 sends leave out and supplies
 * defaults for new rows, and GetSendRecCount counts the records a send command covers for one
 * scale.
 */
using System;
using System.Collections;
using System.Data;       // DataRow

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
  [Serializable]
  public class WMNANOTrayTable : SlpDbTable
  {
    #region CONSTANTS

    /// <summary>
    /// Length passed with the tray name (column 4) to SerializeEmzStringValue; the column itself is
    /// declared with a size of 32.
    /// </summary>
    public const  int  nMaxNameLength = 23;

    #endregion

    #region CONSTRUCTION / DESTRUCTION
    public WMNANOTrayTable() : base()
    {
    }

		#endregion

    #region MEMBERS

    /// <summary>
    /// Must match the number of AddField calls in AddTableFields, which register ids 0 through 15.
    /// </summary>
    public override int FieldCnt
    {
      get { return 16; }
    }

    public override long MaxRecNo
    {
      get { return 9999; }
    }

    #endregion

    #region METHODS
    public override void AddTableFields()
    {
      // These ids are the column numbers used in the rest of the class: SerializeEmzValue takes
      // them as nFieldId, and GetSendRecCount reads alRow[0] as the tray number and alRow[1] as
      // the scale id.
      AddField(  "TrayNo"         , dbType.dbInteger,  0);
      AddField(  "ScaleId"        , dbType.dbInteger,  1);
      AddField(  "TrayWeight"     , dbType.dbInteger,  2);
      AddField(  "FilmWeight"     , dbType.dbInteger,  3);

      // The only text column; the fourth argument sets its size to 32.
      AddField(  "TrayName"       , dbType.dbText,  4, 32);

      AddField(  "TrayLength"     , dbType.dbInteger,  5);
      AddField(  "TrayWidth"      , dbType.dbInteger,  6);
      AddField(  "TrayHeight"     , dbType.dbInteger,  7);

      AddField(  "LRFolderOn"     , dbType.dbInteger,  8);
      AddField(  "LRFolder"       , dbType.dbInteger,  9);

      AddField(  "FrontClamp_C"   , dbType.dbInteger,  10);
      AddField(  "FrontClamp_LR"  , dbType.dbInteger,  11);
      AddField(  "RearClamp_C"    , dbType.dbInteger,  12);
      AddField(  "RearClamp_LR"   , dbType.dbInteger,  13);

      AddField(  "FilmLength"     , dbType.dbInteger,  14);      
      AddField(  "FilmCenteringOn", dbType.dbInteger,  15);
    } //AddTableFields()

    /// <summary>
    /// Serializes one row for sending by record number. IPEMZ and UNI7 get message 1030 and succeed
    /// only if SerializeScaleDataEmz returns OK; any other model returns false with nMsgNo left at
    /// 0. nRecNo has no effect on the message.
    /// </summary>
    public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int  nMsgNo)
    {
      nMsgNo = 0;

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          { 
            nMsgNo = 1030;

            return (SerializeScaleDataEmz(ar, row) == SlpErrCode.OK); 
          }
      }

      return false;
    }  //GetScaleSendData()

    /// <summary>
    /// Same as the record-number overload; the key values are not consulted, so the row alone
    /// decides the message content.
    /// </summary>
    public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, ArrayList aKeyValues, out int nMsgNo)
    {
      nMsgNo = 0;

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          {
            nMsgNo = 1030;

            return (SerializeScaleDataEmz(ar, row) == SlpErrCode.OK);
          }
      }

      return false;
    }  //GetScaleSendData()

    /// <summary>
    /// Builds a delete request: message 30 carrying only the tray number, taken here from
    /// nSendRecNo. Unsupported models return false with nMsgNo at 0.
    /// </summary>
    public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
    {
      nMsgNo = 0;

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          {
            nMsgNo = 30;

            SerializeEmzValueDirect(ar, nSendRecNo);           // TrayNo

            return true;
          }
      }

      return false;
    }  //GetScaleDeleteData()

    /// <summary>
    /// Key-based delete: aKeyValues[0] is the tray number and aKeyValues[1] the scale id, matching
    /// the first two table columns.
    /// </summary>
    public override bool GetScaleDeleteData(SlpCommsSerialize ar, ArrayList aKeyValues, out int nMsgNo)
    {
      nMsgNo = 0;

      // A key list for another scale produces no message and returns false with nMsgNo still 0,
      // e.g. keys {12, 3} while connected to scale 5.
      if ((aKeyValues.Count > 0) && (ar.m_Scale.m_nId != Convert.ToInt32(aKeyValues[1])))
      { return false; }

      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          {
            nMsgNo = 30;

            SerializeEmzValueDirect(ar, Convert.ToInt32(aKeyValues[0]));           // TrayNo

            return true;
          }
      }

      return false;
    }  //GetScaleDeleteData()

    /// <summary>
    /// Prepares a command request. Only a UNI7 scale flagged m_bWM_NANO is handled; it gets message
    /// 2030 with the single value "0,". Every other case, including IPEMZ, returns false.
    /// </summary>
    public override bool GetCommandRequestData (
      SlpCommsSerialize ar, 
			SlpScaleCmd       cmd, 
      out int           nMsgNo
    )
    {
      nMsgNo = 0;

      switch (ar.Model)
      {
        case SlpScaleModel.UNI7:
          {
            if (ar.m_Scale.m_bWM_NANO == true)
            {
              nMsgNo = 2030;
              ar.WriteValue("0,");
            }
            else
            {
              return false;
            }

            break;
          }

        default:
          { return false; }
      }

      return true;
    }  //GetCommandRequestData()

    /// <summary>
    /// Parses a received record into row by running SerializeScaleDataEmz while ar is reading, so
    /// the position sequence used for sending also drives parsing. bUpdateChildren is left
    /// unchanged here, and other models report OperationNotSupported.
    /// </summary>
    public override SlpErrCode ProcessReceivedRecord(
      SlpCommsSerialize ar,
      DataRow row,
      long nRecNo,
      ref bool        bUpdateChildren
    )
    {
      switch (ar.Model)
      {
        case SlpScaleModel.IPEMZ:
        case SlpScaleModel.UNI7:
          { return SerializeScaleDataEmz(ar, row); }
      }

      return SlpErrCode.OperationNotSupported;
    } //ProcessReceivedRecord()

    /// <summary>
    /// Moves one numeric column between the row and the message, in the direction ar is working.
    /// </summary>
    public override void SerializeEmzValue(
      SlpCommsSerialize ar, 
			DataRow       dataRow, 
      int           nFieldId
    )
    {
      // A skipped column is replaced by SkipEmzValue(ar, 1) rather than dropped, so every later
      // position keeps its place in the message.
      if(IsSkipScaleSend(ar, nFieldId))
      {
        SkipEmzValue(ar, 1);
        return;

      }

      if (ar.IsWriting)
      { 
        // Each value ends with a comma, e.g. a TrayWeight of 250 becomes "250,".
        string  sValue = string.Format("{0},", GetNumericValue(dataRow, nFieldId));

        ar.WriteValue (sValue);
      }
      else           // ar.IsReading
      { 
        int  nValue = 0;

        // If the read fails, the row keeps its existing value instead of being set to 0.
        if (ar.ReadNumValue(ref nValue))
        { SetValue (dataRow, nFieldId, nValue); }
      }
    } //SerializeEmzValue()

    /// <summary>
    /// Returns true only when the connected scale's model is UNI7, ar is writing, and the setup
    /// entry for nFieldId exists with flag 1 set. A field missing from the setup is sent normally,
    /// and reading never skips.
    /// </summary>
    public bool IsSkipScaleSend(SlpCommsSerialize ar, int nFieldId)
    {
      if (ar.m_Scale.m_nModel == SlpScaleModel.UNI7 && ar.IsWriting == true)
      {
        SlpField field = theApp.theSetup.m_aWmNanoTrayFields.GetSlpField(nFieldId);
        return (field != null && field.GetFlag(1) != 0);
      }

      return false;
    }

    //++++++++++++++++++++++++++++++
    // Ipe-M and UNI-7
    //++++++++++++++++++++++++++++++
    public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row)
    {
      // The order of calls below is the message layout for both sending and parsing. Adding,
      // removing or moving a call shifts every later position.
      SlpErrCode  eErr = SlpErrCode.OK;

      try
      {
        int  nValue;

        // Row positions go through SerializeEmzValue, which can skip them on UNI7 sends. Constant
        // positions go through SerializeEmzValueDirect with nValue, so their content never comes
        // from the row.
        SerializeEmzValue (ar, row,  0);       // TrayNo

        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);              // TrayFormat

        // The scale id position carries the same constant 1 as the format position, not column 1
        // of the row.
        SerializeEmzValueDirect (ar, nValue);              // ScaleId

        SerializeEmzValue (ar, row,  2);       // TrayWeight

        SerializeEmzValue (ar, row,  3);       // FilmWeight

        SerializeEmzStringValue (ar, row,  4, nMaxNameLength);          // TrayName


        // Clamp Settings

        nValue = 0;      // Not used
        SerializeEmzValueDirect (ar, nValue);              // ClampLength
                           
        nValue = 2;
        SerializeEmzValueDirect (ar, nValue);              // StepWidth
 
        SerializeEmzValue (ar, row,  5);       // TrayLength

        SerializeEmzValue (ar, row,  6);       // TrayWidth

        SerializeEmzValue (ar, row,  7);       // TrayHeight

        // UNI-9 Area Keitai Settings
        nValue = 0xAA;
        SerializeEmzValueDirect (ar, nValue);              // TargetWidthMaxRate 

        // This 0 serves the next five calls. Each nValue assignment holds for every following
        // SerializeEmzValueDirect call until the next assignment.
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TargetWidthMinRate
        SerializeEmzValueDirect (ar, nValue);              // CenterWidthMaxRate 
        SerializeEmzValueDirect (ar, nValue);              // CenterWidthMinRate 
        SerializeEmzValueDirect (ar, nValue);              // CenterErrorLength 
        SerializeEmzValueDirect (ar, nValue);

        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);              // PrintWidthMaxRate
        SerializeEmzValueDirect (ar, nValue);              // PrintWidthMinRate
        SerializeEmzValueDirect (ar, nValue);              // CenterWidthMaxRate 
        SerializeEmzValueDirect (ar, nValue);              // CenterWidthMinRate

        // Ship 4
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // SensorEdgeLeft
        nValue = 2;
        SerializeEmzValueDirect (ar, nValue);              // SensorEdgeRight

        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // ClampDistanceMax
        SerializeEmzValueDirect (ar, nValue);              // ClampDistanceMin
        SerializeEmzValueDirect (ar, nValue);              // ClampPitchMax
        SerializeEmzValueDirect (ar, nValue);              // ClampPitchMin
        SerializeEmzValueDirect (ar, nValue);              // ClampLengthMax
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);              // TrayLengthMax
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);

        //Trim
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);              // ClampPitchMax
        SerializeEmzValueDirect (ar, nValue);              // ClampPitchMin
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);
        SerializeEmzValueDirect (ar, nValue);

        // Starts a block of trim, count and clamp-pitch constants that the two marked blocks after
        // it repeat value for value, except for this leading value.
        nValue = 4;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);
        SerializeEmzValueDirect (ar, nValue);
        nValue = 5;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength4
        SerializeEmzValueDirect (ar, nValue);              // TrimLength3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength2
        nValue = 2;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength1
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth4
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth2
        nValue = 3;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth1
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight4
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight2
        nValue = 4;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight1
       
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount5
        SerializeEmzValueDirect (ar, nValue);              // TrimCount4
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount3
        nValue = 5;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount2
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount1

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 6;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 7;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 8;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax

        //Ver 2
        nValue = 5;
        // Same sequence as the block that starts with nValue = 4, with 5 as the leading value; the
        // next block uses 6.
        SerializeEmzValueDirect (ar, nValue);
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);
        SerializeEmzValueDirect (ar, nValue);
        nValue = 5;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength4
        SerializeEmzValueDirect (ar, nValue);              // TrimLength3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength2
        nValue = 2;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength1
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth4
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth2
        nValue = 3;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth1
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight4
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight2
        nValue = 4;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight1
       
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount5
        SerializeEmzValueDirect (ar, nValue);              // TrimCount4
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount3
        nValue = 5;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount2
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount1

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 6;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 7;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 8;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        
        //Ver 3
        nValue = 6;
        // Third copy of the trim and clamp-pitch block, with 6 as the leading value, followed by
        // one extra 0 position.
        SerializeEmzValueDirect (ar, nValue);
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);
        SerializeEmzValueDirect (ar, nValue);
        nValue = 5;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 1;
        SerializeEmzValueDirect (ar, nValue);
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength4
        SerializeEmzValueDirect (ar, nValue);              // TrimLength3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength2
        nValue = 2;
        SerializeEmzValueDirect (ar, nValue);              // TrimLength1
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth4
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth2
        nValue = 3;
        SerializeEmzValueDirect (ar, nValue);              // TrimWidth1
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight4
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight3
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight2
        nValue = 4;
        SerializeEmzValueDirect (ar, nValue);              // TrimHeight1
       
        nValue = 10;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount5
        SerializeEmzValueDirect (ar, nValue);              // TrimCount4
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount3
        nValue = 5;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount2
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // TrimCount1

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 6;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 7;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax
        nValue = 8;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMin 
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);              // VerticalClampPitchMax

        nValue = 21;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMin
        nValue = 270;
        SerializeEmzValueDirect (ar, nValue);              // HorizontalClampPitchMax

        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);

        // Back to row columns: the folder settings come from columns 8 and 9, and constant
        // positions are interleaved among the clamp columns.
        SerializeEmzValue (ar, row,  8);      // LRFolderOn
        SerializeEmzValue (ar, row,  9);      // LRFolder

        nValue = 0;      // FolderLengthMin - not for Tray Data
        SerializeEmzValueDirect (ar, nValue);            
        SerializeEmzValueDirect (ar, nValue);              // FolderLengthMax

        SerializeEmzValue (ar, row,  10);      // FrontClamp_C

        nValue = 0;      // RearClampMax - not for Tray Data
        SerializeEmzValueDirect (ar, nValue);            
        SerializeEmzValueDirect (ar, nValue);              // RearClampMin

        SerializeEmzValue (ar, row,  11);      // FrontClamp_LR
        SerializeEmzValue (ar, row,  12);      // RearClamp_C
        SerializeEmzValue (ar, row,  13);      // RearClamp_LR
        SerializeEmzValue (ar, row,  14);      // FilmLength

        // nValue still holds the 0 set before RearClampMax, so FilmCentering, FilmEnd and
        // FilmCenter all carry 0.
        SerializeEmzValueDirect (ar, nValue);              // FilmCentering (not used)

        // Ver 4 Start

        SerializeEmzValueDirect (ar, nValue);    // FilmEnd
        SerializeEmzValueDirect (ar, nValue);    // FilmCenter

        // Ver 4 End

        // Not SLP
        nValue = 0;              
        // Column 15 (FilmCenteringOn) follows these four constants, so it sits near the end of the
        // message rather than beside FilmLength.
        SerializeEmzValueDirect (ar, nValue);            // TrayImageFormat
        SerializeEmzValueDirect (ar, nValue);            // SideviewImageFormat
        SerializeEmzValueDirect (ar, nValue);            // TopviewImageFormat
        SerializeEmzValueDirect (ar, nValue);            // RapAccuracyTolerance
        //Intentional - only for Scale to Tray
        SerializeEmzValue (ar, row, 15);      // FilmCenteringOn
        nValue = 0;
        SerializeEmzValueDirect (ar, nValue);            // Hfield
        SerializeEmzValueDirect (ar, nValue);            // NoLongtail
        SerializeEmzValueDirect (ar, nValue);            // ConstantFilmLength
        SerializeEmzValueDirect (ar, nValue);            // FilmTension
        SerializeEmzValueDirect (ar, nValue);            // WrapInfo
        SerializeEmzValueDirect (ar, nValue);
      }  // try
      catch (Exception e)
      {
        (theApp.m_EventLog).LogException (e);

        // Any exception in the sequence is logged and becomes an error code:
        // ScaleReceiveDataInvalid when parsing, InternalSoftError when building. Positions handled
        // before the exception keep their effect, so a failed read can leave the row partly
        // updated.
        if (ar.IsReading)
        { eErr = SlpErrCode.ScaleReceiveDataInvalid; }
        else           // ar.IsWriting
        { eErr = SlpErrCode.InternalSoftError; }
      }  // catch

      return eErr;
    } //SerializeScaleDataEmz()

    /// <summary>
    /// Applies the base defaults first, then overwrites each integer column with the default from
    /// the tray field setup; the text column TrayName keeps the base default.
    /// </summary>
    public override void SetDefaults(DataRow dataRow, long nRecNo)
    {
      base.SetDefaults(dataRow, nRecNo);

      SlpFieldList aFields = theApp.theSetup.m_aWmNanoTrayFields;

      foreach (SlpField field in aFields.m_aFields)
      {
        if(field.m_nType != dbType.dbInteger)
        { continue; }

        // Field id 0 is TrayNo, so it is not overwritten by a setup default.
        if(field.m_nId == 0)
        { continue; }

        SetValue(dataRow, field.m_nId, field.m_nDefaultValue);
      }
    } //SetDefaults()

    //----------
    // Return the required record count to send to the scale.
    //----------
    // Argument:   scale       - the currently selected scale
    //             scaleCmd    - the selected scale command
    //             aAllRecords - all database records
    // Returns:    number of records to be sent.
    //----------
    public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd,
                                         ArrayList aAllRecords)
    {
      long nRecCount = 0;

      // For a multi-key command the scale id is the second start key, as in GetScaleDeleteData. A
      // command aimed at another scale counts nothing.
      if (scaleCmd.IsMultiKeyCommand &&
        Convert.ToInt32(scaleCmd.m_aStartKeyValues[1]) != scale.m_nId)
      {
        return 0;
      }

      foreach (ArrayList alRow in aAllRecords)
      {
        // Records of other scales are never counted. This cast needs column 1 to hold a boxed int,
        // unlike the Convert used for column 0.
        if ((int)alRow[1] != scale.m_nId)
          continue;

        int value = Convert.ToInt32(alRow[0]);
        // Both ranges are inclusive. Multi-key commands compare the tray number with the first
        // start and end keys, others with m_nStartRecNo and m_nEndRecNo; e.g. a range of 5 to 10
        // counts trays 5, 7 and 10 but not 11. Records the scale's filter excludes are left out in
        // both cases.
        if (scaleCmd.IsMultiKeyCommand)
        {
          if(value >= Convert.ToInt32(scaleCmd.m_aStartKeyValues[0]) &&
            value <= Convert.ToInt32(scaleCmd.m_aEndKeyValues[0]) &&
            !scale.ExcludedByFilter(alRow, scaleCmd.m_nTableId))
          {
            ++nRecCount;
          }
        }
        else
        {
          if (value >= scaleCmd.m_nStartRecNo &&
            value <= scaleCmd.m_nEndRecNo &&
            !scale.ExcludedByFilter(alRow, scaleCmd.m_nTableId))
          {
            ++nRecCount;
          }
        }
      }

      return nRecCount;
    }

    #endregion
  } //

} //namespace Teltavik.Slp.SlpApp
