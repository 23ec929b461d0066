/*
 * Defines the database tables behind keyboard presets on NET4-protocol scales: a header table
 * keyed by keyboard number, a per-key layout table, a default-layout table with two extra columns,
 * and a key-to-PLU assignment table. Outgoing messages are text: a header line listing field ids
 * such as ":4481," to ":4486", then a comma-separated command line, each ended by CR LF. Send,
 * delete and request messages are built only for the PIXIE, DX, DX_G, DX_L and HEWIE models; other
 * models get false. On receive, parsed field-id and value lists become new key rows in the first
 * child table, the header row is named and typed from the scale model, and the preset is assigned
 * to the scale.
 */
namespace Teltavik.Slp.SlpApp
{
  using System;
  using System.Data;
  using System.Text;
  using System.Collections;
  using Teltavik.Slp.ScaleDb;
  using Teltavik.Slp.Setup;
  using Teltavik.Slp.Utils;
  using Teltavik.Slp.Resource;
  using System.Collections.Generic;
  using System.Drawing;

  [Serializable()]
  public class Net4PresetsTable : SlpDbTable
  {
    /// <summary>
    /// Returned through nMsgNo by every message this table builds for a supported model;
    /// unsupported models get 0 instead.
    /// </summary>
    public const int MSG_NO = 100;
    /// <summary>
    /// Keyboard model stored in the KEYBOARD_MODEL column, the values of NET4_DEF_SCALEMODEL.
    /// COM is the model of the scales that are none of the others.
    /// </summary>
    public enum KeyboardType
    {
      WMAI = NET4_DEF_SCALEMODEL.WMAI,
      COM = NET4_DEF_SCALEMODEL.UNI9,
      UNI8 = NET4_DEF_SCALEMODEL.UNI8,
      /// <summary>
      /// Stored in KbdType for UNI10 scales unless the received keyboard digit is found in
      /// Uni10KeyboardDic.
      /// </summary>
      UNI10 = NET4_DEF_SCALEMODEL.UNI10_BASIC_RIGHT_101,
      WMMICRO = NET4_DEF_SCALEMODEL.WMMICRO
    }

    /// <summary>
    /// Used to read, write and serialize key-row columns, so it must be set before
    /// SerializeScaleDataNet4 or ProcessReceivedRecordNet4 runs.
    /// </summary>
    public Net4PresetKeyTable m_tableNet4PresetKey;
    public Net4PresetDefLayoutTable m_tableNet4PresetDefLayout;

    /// <summary>
    /// Passed to SlpConvert.WriteNet4Description as the length limit when a key description is
    /// encoded for sending.
    /// </summary>
    public static int MaxDescLength
    {
      get { return 120; }
    }
    #region Constructor
    public Net4PresetsTable()
    {
    }
    #endregion
    
    /// <summary>
    /// Maps the one-digit keyboard number read from received UNI10 data to the value stored in
    /// KbdType. For example, 0x3 gives 0x7, and Uni10NameDic turns 0x7 into the resource key
    /// "Scale19". Digits not listed leave the UNI10 value in place.
    /// </summary>
    private readonly Dictionary<int, int> Uni10KeyboardDic = new Dictionary<int, int>
                                                                 {
                                                                   { 0x2, 0x5 },
                                                                   { 0x3, 0x7 },
                                                                   { 0x4, 0x9 },
                                                                   { 0x5, 0xB },
                                                                   { 0x6, 0x4 },
                                                                   { 0x7, 0x6 },
                                                                   { 0x8, 0x8 },
                                                                   { 0x9, 0xA }
                                                                 };
    /// <summary>
    /// Resource keys for the header name of each mapped UNI10 keyboard value; it is indexed with
    /// the value chosen from Uni10KeyboardDic.
    /// </summary>
    private readonly Dictionary<int, string> Uni10NameDic = new Dictionary<int, string>
                                                                {
                                                                  {0x4, "Scale16"},
                                                                  {0x5, "Scale17"},
                                                                  {0x6, "Scale18"},
                                                                  {0x7, "Scale19"},
                                                                  {0x8, "Scale20"},
                                                                  {0x9, "Scale21"},
                                                                  {0xA, "Scale22"},
                                                                  {0xB, "Scale23"}
                                                                };

    #region Overrides
    /// <summary>
    /// Column indices 0 to 6 must stay in step with FieldCnt and with the indices used by
    /// SetDefaults and ProcessReceivedRecordNet4; group and page names are long binary columns with
    /// sizes 3000 and 5000.
    /// </summary>
    public override void AddTableFields()
    {
      AddField( "KeyboardNo", dbType.dbInteger, 0);
      AddField( "Name", dbType.dbText, 1, 50) ;
      AddField( "KbdType", dbType.dbByte, 2) ;
			AddField( "KbdGroupCount", dbType.dbInteger, 3);
			AddField( "KbdGroupNames", dbType.dbLongBinary, 4, 3000);
			AddField("KbdPageCount", dbType.dbInteger, 5);
			AddField("KbdPageNames", dbType.dbLongBinary, 6, 5000);
    }

    /// <summary>
    /// Must equal the number of fields added in AddTableFields.
    /// </summary>
    public override int FieldCnt
    {
      get { return 7; }
    }

    /// <summary>
    /// Highest record number reported for this header table.
    /// </summary>
    public override long MaxRecNo
    {
      get { return 999; }
    }

    /// <summary>
    /// For supported models, writes the delete message and reports MSG_NO. Other models set nMsgNo
    /// to 0 and return false, so nothing is written to ar.
    /// </summary>
    public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
    {
			SlpScaleModel model = ar.Model;
			if (model == SlpScaleModel.PIXIE || model == SlpScaleModel.DX || model == SlpScaleModel.DX_G || model == SlpScaleModel.DX_L || model == SlpScaleModel.HEWIE) {
				nMsgNo = MSG_NO;
				SerializeNetDeleteData(ar, nSendRecNo);
			}
			else {
				nMsgNo = 0;
				return false;
			}
			return true;
    }

		/// <summary>
		/// Writes two CR LF terminated lines: the field-id header for ids 4481 to 4486, then a
		/// six-value delete command whose department is derived from the scale id.
		/// </summary>
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo)
		{
      ar.WriteValue(":4481,");
			ar.WriteValue(":4482,");
			ar.WriteValue(":4483,");
			ar.WriteValue(":4484,");
			ar.WriteValue(":4485,");
      
      ar.WriteValue(":4486");
			// Bytes 13 and 10 are CR and LF, which end the header line before the command line
			// starts.
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);

      ar.WriteValue( "9,");                               // Command - Delete data
      ar.WriteValue( GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");                        // DeptNo = ScaleId #
      ar.WriteValue(nSendRecNo.ToString() + ",");         // Record number to be deleted 
      ar.WriteValue( "0,");                              // Delete all records until end
      ar.WriteValue( "0,");                              // No message
      ar.WriteValue( "0");
      ar.WriteByteValue(13);
      ar.WriteByteValue(10);
    }


    /// <summary>
    /// Fills a new header row. For record 5 the name is the Net4Presets table name followed by "
    /// 5"; type and both counts start at 0, and both name lists start empty.
    /// </summary>
    public override void SetDefaults(DataRow dataRow, long nRecNo)
    {
			SetValue(dataRow, 0, nRecNo);
			SetValue(dataRow, 1, SlpUtils.GetSlpDataTableName(SlpDataTableId.Net4Presets) + " " + nRecNo.ToString());
			SetValue(dataRow, 2, 0);
      SetValue(dataRow, 3, 0);
			SetValue(dataRow, 5, 0);
      SetValue(dataRow, 4, "");
			SetValue(dataRow, 6, "");
    }

    /// <summary>
    /// Passes 0 as the last argument of SerializeFieldsId for every id this table sends.
    /// </summary>
    private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
    {
			SerializeFieldsId(ar, sVal, bIncFlag, 0);
    }
    /// <summary>
    /// The 20 ids written here set the value order that SerializeScaleDataNet4 must follow: two
    /// leading values, then 18 key columns. Ids 4483 to 4499 and 4517 are the same strings that
    /// NET4KEYFIELDIDLIST places at key columns 2 to 19. Only 4481 and 4482 are written with
    /// bIncFlag false.
    /// </summary>
    public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
    {	
			SerializeFieldId(ar, "4481", false); // Number of keys(KEYBOARD_TYPE) = 0
			SerializeFieldId(ar, "4482", false); // Keyboard is locked(LOCKED) = 0

			//Start key layout 
			SerializeFieldId(ar, "4483", true); //START_OF_KEYBOARD_LAYOUT
			SerializeFieldId(ar, "4484", true); //LAYOUT_KEY_ID
			SerializeFieldId(ar, "4485", true); //LAYOUT_POSITION
			SerializeFieldId(ar, "4486", true); //GROUP_NUMBER
			SerializeFieldId(ar, "4487", true); //LAYOUT_KEY_COLOR
			SerializeFieldId(ar, "4488", true); //LAYOUT_FONT_COLOR
			SerializeFieldId(ar, "4489", true); //LAYOUT_TOP_KEY_COLOR1
			SerializeFieldId(ar, "4490", true); //LAYOUT_TOP_KEY_COLOR2
			SerializeFieldId(ar, "4491", true); //LAYOUT_TOP_FONT_COLOR
			SerializeFieldId(ar, "4492", true); //LAYOUT_KEY_WIDTH
			SerializeFieldId(ar, "4493", true); //LAYOUT_KEY_HEIGHT
			SerializeFieldId(ar, "4494", true); //LAYOUT_KEY_SHAPE
			SerializeFieldId(ar, "4495", true); //LAYOUT_TOP_KEY_TYPE
			SerializeFieldId(ar, "4496", true); //LAYOUT_TOP_KEY_KEYDATA
			SerializeFieldId(ar, "4497", true); //LAYOUT_TOP_KEY_DATA
			SerializeFieldId(ar, "4498", true); //LAYOUT_TOP_KEY_IMG
			SerializeFieldId(ar, "4499", true); //LAYOUT_TITLE_HEIGHT
			SerializeFieldId(ar, "4517", true); //LAYOUT_KEY_FONT
			//End key layout
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);

      return true;
    }
    /// <summary>
    /// Same model gate as the delete path; for supported models, the key row is written through
    /// SerializeScaleDataNet4 with MSG_NO.
    /// </summary>
    public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
    {	
			nMsgNo = 0;
			SlpScaleModel model = ar.Model;
			if (model == SlpScaleModel.PIXIE || model == SlpScaleModel.DX || model == SlpScaleModel.DX_G || model == SlpScaleModel.DX_L || model == SlpScaleModel.HEWIE)
			{
				nMsgNo = MSG_NO;
				SerializeScaleDataNet4(ar, row, nScaleId);
			}
			else {
				nMsgNo = 0;
				return false;
			}
			return true;
    }

    /// <summary>
    /// Writes one CR LF terminated data line in the field order set by GetSendFieldsIdNet4: a fixed
    /// keyboard number, the department number, then key columns 2 to 19 in column order. Colour
    /// strings are rotated by ConvertRGB, and the description is encoded with its font attribute.
    /// Any exception is logged and turned into InternalSoftError, but values already written to ar
    /// stay there.
    /// </summary>
    public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
    {
      SlpErrCode rc = SlpErrCode.OK;
      try
      {
        //Uni keyboard No or Presets No
        int nRecNo = 1;
        SerializeEmzValueDirect(ar, nRecNo);

        int nDeptNo = GetNet4DeptNo(nScaleId);
        SerializeEmzValueDirect(ar, nDeptNo);

        //Key location
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 2);
        
        //Group number
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 3);

        //Page number
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 4);

        //Key number
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 5);

        //Key color
        string sRgbColor = m_tableNet4PresetKey.GetStringValue(row, 6);
        // With bReceived false, the first two characters move to the end; for example "FF102030"
        // becomes "102030FF". A string that is not 8 characters long is sent unchanged.
        ConvertRGB(ref sRgbColor, false);
        m_tableNet4PresetKey.SerializeEmzStringValueDirect2(ar, sRgbColor, 8);

        //Char color
        sRgbColor = m_tableNet4PresetKey.GetStringValue(row, 7);
        ConvertRGB(ref sRgbColor, false);
        m_tableNet4PresetKey.SerializeEmzStringValueDirect2(ar, sRgbColor, 8);

        //Sub key color
        sRgbColor = m_tableNet4PresetKey.GetStringValue(row, 8);
        ConvertRGB(ref sRgbColor, false);
        m_tableNet4PresetKey.SerializeEmzStringValueDirect2(ar, sRgbColor, 8);

        //Sub char color
        sRgbColor = m_tableNet4PresetKey.GetStringValue(row, 9);
        ConvertRGB(ref sRgbColor, false);
        m_tableNet4PresetKey.SerializeEmzStringValueDirect2(ar, sRgbColor, 8);

        //Key width 
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 10);
        
        //Key height 
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 11);
        
        //Key shape
        //UNi COM doesn't have user bitmap key type.
        if (ar.m_Scale.m_nModel == SlpScaleModel.UNI10 && (int)row[12] == 1)
        {
          // On UNI10, shape 1 is replaced by shape 7 before the value is serialized.
          row[12] = 7;
        }
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 12);

        //Key Type
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 13);

        //Key Data 
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 14);

        //Sub Key Data
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 15);

        //Description
        string sDesc = m_tableNet4PresetKey.GetStringValue(row, 16);
        // Column 20 (KeyFont) is folded into the encoded description. The index that
        // WriteNet4Description returns is then passed as the last argument when the description is
        // serialized.
        int nAttribute = m_tableNet4PresetKey.GetNumericValue(row, 20);
        int nIndex = 0;
        sDesc = SlpConvert.WriteNet4Description(sDesc, nAttribute, MaxDescLength, out nIndex);
        m_tableNet4PresetKey.SerializeEmzStringValueDirect2(ar, sDesc, nIndex);

        //Key image number
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 17);

        //Title Height
        m_tableNet4PresetKey.SerializeEmzValue(ar, row, 18);

        //Sub Description
        string sSubDesc = m_tableNet4PresetKey.GetStringValue(row, 19);
        m_tableNet4PresetKey.SerializeEmzStringValueDirect2(ar, sSubDesc, 20);
       
        ar.WriteByteValue(13);
        ar.WriteByteValue(10);
      }
      catch (Exception e)
      {
        theApp.m_EventLog.LogException(e);
        rc = SlpErrCode.InternalSoftError;
      }
      return rc;
    }

		

    /// <summary>
    /// Collects the key rows for one header row by finding, in the first child table, the rows
    /// whose record range is exactly this row's record number. If an exception occurs, it is
    /// logged, and the rows collected so far are returned, possibly none.
    /// </summary>
    public ArrayList GetKeyRows(SlpCommsSerialize ar, DataRow row)
    {
      ArrayList rows = new ArrayList();
      try
      {
        long nRecordNo = GetRecordNo(row);
				// Child table 0 of the table being transferred is taken to be the key table's
				// server table; GetKeyRows and ProcessReceivedRecordNet4 both rely on this.
				SlpDbServerTable table = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
        DataTable dt = table.GetDataTable();
        DataRow[] rs = table.FindRows(dt, nRecordNo, nRecordNo);
        foreach (DataRow r in rs)
        {
          rows.Add(r);
        }
      }
      catch (Exception e)
      {
        theApp.m_EventLog.LogException(e);
      }
      return rows;
    }

		
    /// <summary>
    /// Builds the request that asks a supported scale for its preset data: the 4481 to 4486 header
    /// line, then an execute command with command 0, the department, and zeros. Other models return
    /// false with nMsgNo 0.
    /// </summary>
    public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
    {
			nMsgNo = 0;
			SlpScaleModel model = ar.Model;
			if (model == SlpScaleModel.PIXIE || model == SlpScaleModel.DX || model == SlpScaleModel.DX_G || model == SlpScaleModel.DX_L || model == SlpScaleModel.HEWIE)
			{
				nMsgNo = MSG_NO;

        ar.WriteValue(":4481,");
        ar.WriteValue(":4482,");
        ar.WriteValue(":4483,");
        ar.WriteValue(":4484,");
        ar.WriteValue(":4485,");
      
        ar.WriteValue(":4486");
        ar.WriteByteValue(13);
        ar.WriteByteValue(10);

        ar.WriteValue("0,");             // Command - Execute
        ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");       // PLU Department     
        ar.WriteValue("0,");
        ar.WriteValue("0,");             // No Message
        ar.WriteValue("0,");
        ar.WriteValue("0");             
        ar.WriteByteValue(13);
        ar.WriteByteValue(10);

			}        
			else {
				return false;
			}

      return true;
    }

    /// <summary>
    /// Unlike the other builders, this has no model check and always returns true. sDesc is written
    /// verbatim as the rest of the command line, so it must already be comma-separated, like the
    /// four values ProcessReceivedRecordNet4 stores in m_sNet4RequestDesc.
    /// </summary>
    public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
    {
			nMsgNo = MSG_NO;

      ar.WriteValue(":4481,");
			ar.WriteValue(":4482,");
			ar.WriteValue(":4483,");
			ar.WriteValue(":4484,");
			ar.WriteValue(":4485,");

			ar.WriteValue(":4486");
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);

			ar.WriteValue("0,");             // Command - Execute
			ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");       // PLU Department     
			ar.WriteValue(sDesc);
			ar.WriteByteValue(13);
			ar.WriteByteValue(10);

      return true;  
    }

    /// <summary>
    /// Rotates an 8-character colour string in one of two directions, and the two are inverses.
    /// Sending moves the first two characters to the end; receiving moves the last two to the
    /// front, so "102030FF" comes back as "FF102030". Any other length is left unchanged.
    /// </summary>
    private void ConvertRGB(ref string sRgb, bool bReceived)
    {
      if (sRgb.Length != 8)
        return;
      //0x4887 key color,0x4889 sub key color 0x4488 character color 0x4490 sub character color
      if (bReceived)
      {// To optimize the speed of scale processing, convert them to original color format - RGB
        string sHex = sRgb.Substring(6, 2);
        string sHex2 = sRgb.Substring(0, 6);
        sRgb = sHex + sHex2;
      }
      else
      {// Convert color format from RGB to RRGGBB
        string sHex = sRgb.Substring(0, 2);
        string sHex2 = sRgb.Substring(2, 6);
        sRgb = sHex2 + sHex;
      }
    }

    /// <summary>
    /// Turns a received preset message into database rows. The header row is found or created under
    /// the scale's keyboard id, then named and typed from the scale model. Each value list in
    /// allValueList becomes a new key row, added both to the child table's data table and to the
    /// keyboard's key rows. Finally, counts are set, the preset is assigned to the scale, and
    /// bUpdateChildren is raised. Any exception gives ScaleReceiveDataInvalid.
    /// </summary>
    public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList,
        ArrayList allValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren,
      ref bool bIsNew, bool bCompare)
    {
      SlpErrCode rc = SlpErrCode.OK;
      nRecNo = 0;
      row = null;
      bIsNew = false;
      bCompare = false;

      try
      {
        // A keyboard id of 0 or less means the scale has none yet, so an unused record number is
        // taken from the header table instead.
        nRecNo = ar.m_Scale.m_nKeyboardId;

        //Get a new record no if the scale has no keyboard id yet
        if (nRecNo <= 0)
          nRecNo = ar.m_Table.m_clientTable.GetUnusedRecordNo(ar.m_Table);

        SlpScaleModel model = ar.m_Scale.m_nModel;
        // Models not listed below fall back to COM, which is named with resource "Scale12".
        int nBoardType = (int)KeyboardType.COM;
        if (model == SlpScaleModel.WMAI)
          nBoardType = (int)KeyboardType.WMAI;
        else if (model == SlpScaleModel.UNI8)
          nBoardType = (int)KeyboardType.UNI8;
        else if (model == SlpScaleModel.UNI10)
          nBoardType = (int)KeyboardType.UNI10;
        else if (model == SlpScaleModel.WMMICRO)
          nBoardType = (int)KeyboardType.WMMICRO;
        // Rows.Find searches by primary key, so dt must have one on KeyboardNo; otherwise Find
        // throws and the record is reported invalid.
        DataRow foundRow = dt.Rows.Find(new object[] { nRecNo });

        if (foundRow == null)
        {
          foundRow = dt.NewRow();
          bIsNew = true;
        }

        //Name
        ar.m_Table.m_clientTable.SetValue(foundRow, 0, nRecNo);
        if (nBoardType == (int)KeyboardType.WMAI)
        {
          ar.m_Table.m_clientTable.SetValue(foundRow, 1, ResourceManage.GetString("Scale11") + " Presets " + nRecNo.ToString());
        }
        else if (nBoardType == (int)KeyboardType.UNI8)
        {
          ar.m_Table.m_clientTable.SetValue(foundRow, 1, ResourceManage.GetString("Scale14") + " Presets " + nRecNo.ToString());
        }
        else if (nBoardType == (int)KeyboardType.UNI10)
        {
          // Reads a one-character number at offset 25 of the raw received bytes. UNI10 sets
          // KbdType here from that number, which is why the later KbdType write skips UNI10.
          int nIndex = 25;
          int nKeyborad = SlpConvert.Ascii2Num(Encoding.UTF8, ar.m_aData, ref nIndex, 1);
          int keyboardType = (int)KeyboardType.UNI10;
          if (Uni10KeyboardDic.ContainsKey(nKeyborad))
          {
            keyboardType = Uni10KeyboardDic[nKeyborad];
          }
          ar.m_Table.m_clientTable.SetValue(foundRow, 2, keyboardType);
          ar.m_Table.m_clientTable.SetValue(foundRow, 1, ResourceManage.GetString(Uni10NameDic[keyboardType]) + " Presets " + nRecNo.ToString());
        }
        else if (nBoardType == (int)KeyboardType.WMMICRO)
        {
          ar.m_Table.m_clientTable.SetValue(foundRow, 1, ResourceManage.GetString("Scale24") + " Presets " + nRecNo.ToString());
        }
				else
        {
          ar.m_Table.m_clientTable.SetValue(foundRow, 1, ResourceManage.GetString("Scale12") + " Presets " + nRecNo.ToString());  
        }

        // Every non-UNI10 model stores its board type directly in KbdType.
        if (ar.m_Scale.m_nModel != SlpScaleModel.UNI10)
        {
          ar.m_Table.m_clientTable.SetValue(foundRow, 2, nBoardType);
        }
        // dtBatch is the child server table's full data table, while dtKeys receives the rows
        // already stored for this keyboard number through Get.
        SlpDbServerTable serverTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
        DataTable dtBatch = serverTable.GetDataTable();
        DataTable dtKeys;
        serverTable.Get(nRecNo, nRecNo, (SlpBatch)null, out dtKeys);
        foreach (ArrayList aValueList in allValueList)
        {
          DataRow newRow = dtKeys.NewRow();
          serverTable.m_clientTable.SetDefaults(newRow, nRecNo);
          m_tableNet4PresetKey.SetValue(newRow, 0, nRecNo);
          // Key ids continue after the rows already in dtKeys. With 3 stored keys, the first
          // received key gets id 4 and the next gets 5, because each new row is added to dtKeys at
          // the end of its iteration.
          int nNewKeyId = dtKeys.Rows.Count + 1;
          m_tableNet4PresetKey.SetValue(newRow, 1, nNewKeyId);

          // aFieldIdList and aValueList are parallel by position. Each id is turned into a
          // key-table column through NET4KEYFIELDIDLIST, and ids not found there (-1) are skipped.
          for (int i = 0; i < aFieldIdList.Count; i++)
          {
            int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
            if (nfieldId != -1)
            {
              // The four colour ids map to columns 6 to 9 and are rotated back with
              // ConvertRGB(true) before storage.
              if (aFieldIdList[i].ToString() == "4487" || aFieldIdList[i].ToString() == "4489" ||
                aFieldIdList[i].ToString() == "4488" || aFieldIdList[i].ToString() == "4490"
                )
              {
                string sRgb = aValueList[i].ToString();
                ConvertRGB(ref sRgb, true);
                m_tableNet4PresetKey.SetValue(newRow, nfieldId, sRgb);
              }
              else if (!IsStringValue(nfieldId))
              {
                string svalue = aValueList[i].ToString();
                // Id 4493 maps to column 12 (KeyShape). On UNI10, a value outside 1 to 4, such as
                // 7, is stored as 1. The check runs before quotes are stripped, so a non-numeric
                // value makes Convert.ToInt32 throw and the record is reported invalid.
                if ((aFieldIdList[i].ToString() == "4493") && (ar.m_Scale.m_nModel == SlpScaleModel.UNI10))
                {
                  if (Convert.ToInt32(svalue) < 1 || Convert.ToInt32(svalue) > 4)
                  {
                    svalue = "1";
                  }
                }
                // Escaped quotes are removed first, then plain quotes, so a value such as "\"12\""
                // is stored as 12.
                svalue = svalue.Replace("\\\"", "");
                svalue = svalue.Replace("\"", "");
                m_tableNet4PresetKey.SetValue(newRow, nfieldId, svalue);
              }
              else
              {
                string svalue = aValueList[i].ToString();
                // The description (column 16) loses every quote character; the sub description
                // (column 19) loses only one enclosing pair of quotes.
                if (nfieldId == 16)
                {
                  svalue = svalue.Replace("\"", "");
                }
                else//fix hex char bug = when result: "S"=>S, 19200 = 19200, 4200""=>4200
                {
                  // An empty string here makes Substring throw, which ends the whole record as
                  // ScaleReceiveDataInvalid.
                  if (svalue.Substring(0, 1) == "\"" && svalue.Substring(svalue.Length - 1, 1) == "\"")
                    svalue = svalue.Substring(1, svalue.Length - 2);
                }
                m_tableNet4PresetKey.SetValue(newRow, nfieldId, svalue);
              }
            }
          }

          // Default colours are stored as ARGB hex: white is "FFFFFFFF" and black is "FF000000".
          // These defaults, and the width, height, font and title height below, replace any
          // received values in columns 21 to 30.
          m_tableNet4PresetKey.SetValue(newRow, 24, Color.White.ToArgb().ToString("X"));
          m_tableNet4PresetKey.SetValue(newRow, 25, Color.Black.ToArgb().ToString("X"));
          m_tableNet4PresetKey.SetValue(newRow, 26, Color.White.ToArgb().ToString("X"));
          m_tableNet4PresetKey.SetValue(newRow, 27, Color.Black.ToArgb().ToString("X"));
          m_tableNet4PresetKey.SetValue(newRow, 23, 15); //Default font - large
          m_tableNet4PresetKey.SetValue(newRow, 21, 30); //Default key width
          m_tableNet4PresetKey.SetValue(newRow, 22, 17); //Default key height
          m_tableNet4PresetKey.SetValue(newRow, 30, 10); //Default title height
          // Names come from the received group and page numbers; group 2 gives "Preset Key Group
          // 2".
          string sGroupName = "Preset Key Group " + m_tableNet4PresetKey.GetNumericValue(newRow, 3).ToString();
          string sPageName = "Preset Key Page " + m_tableNet4PresetKey.GetNumericValue(newRow, 4).ToString();
          m_tableNet4PresetKey.SetValue(newRow, 28, sGroupName); //group name
          m_tableNet4PresetKey.SetValue(newRow, 29, sPageName); //page name
          //Sub description font
          if (m_tableNet4PresetKey.GetStringValue(newRow, 16).Length > 11)
          {
            int nFont = Convert.ToInt32(m_tableNet4PresetKey.GetStringValue(newRow, 16).Substring(12, 2), 16);
            m_tableNet4PresetKey.SetValue(newRow, 20, nFont);
            string sDesc = m_tableNet4PresetKey.GetStringValue(newRow, 16);
            string sRealDesc = sDesc.Substring(0, 16);
            sDesc = sDesc.Replace(sRealDesc, Environment.NewLine);
            // The two-character test matches Environment.NewLine where it is "\r\n".
            if (sDesc.Substring(0, 2) == Environment.NewLine)
              sDesc = sDesc.Substring(2);
            m_tableNet4PresetKey.SetValue(newRow, 16, sDesc);
          }
          else
          {
            //by default
            m_tableNet4PresetKey.SetValue(newRow, 20, 15);
          }

          //Save preset key layout
          DataRow MyRow = dtBatch.NewRow();
          // The copy goes into the child table's data table. The original row goes into dtKeys,
          // which advances the key-id count for the next iteration.
          m_tableNet4PresetKey.CopyRowValues(MyRow, newRow);
          dtBatch.Rows.Add(MyRow);
          dtKeys.Rows.Add(newRow);

          //Request description for the next command
          m_sNet4RequestDesc = aValueList[2] + "," + aValueList[3] + "," + aValueList[4] + "," + aValueList[5];
        }
        // Page names are cleared, and both counts are set to 1 whatever group and page numbers the
        // keys carry.
        ar.m_Table.m_clientTable.SetValue(foundRow, 6, "");
        ar.m_Table.m_clientTable.SetValue(foundRow, 3, 1); //Groups count
        ar.m_Table.m_clientTable.SetValue(foundRow, 5, 1); //page count

        // A row found in dt was edited in place; only a newly created row has to be added.
        if (bIsNew)
          dt.Rows.Add(foundRow);

        // The scale setting is updated before bUpdateChildren is raised, so callers see both
        // changes only when no exception occurred.
        theApp.theScales.AssignNet4PresetToScale(
          theApp.theSetup.m_ScaleSettings, ar.m_Scale.m_nId, (int)nRecNo);
        bUpdateChildren = true;

      }
      catch (Exception e)
      {
        theApp.m_EventLog.LogException(e);
        rc = SlpErrCode.ScaleReceiveDataInvalid;
      }
      return rc;
    }
    
    /// <summary>
    /// Only Description (16) and SubDesc (19) take the string path; colour columns are handled
    /// before this test is reached.
    /// </summary>
    private bool IsStringValue(int nfieldId)
    {
      if (nfieldId == 16 || nfieldId == 19)
        return true;
      else
        return false;
    }

    /// <summary>
    /// A linear search that returns the first matching position, which is the key-table column. An
    /// unknown id gives -1.
    /// </summary>
    private int GetFieldsIdNet4(string sFieldId)
    {
      int nIndex = -1;
      for (int i = 0; i < NET4KEYFIELDIDLIST.Length; i++)
      {
        if (sFieldId == NET4KEYFIELDIDLIST[i].ToString())
        {
          nIndex = i;
          break;
        }
      }
      return nIndex;
    }
    #endregion

    /// <summary>
    /// Position in this array is the Net4PresetKeyTable column index, and "0000" marks columns with
    /// no protocol id. The 31 entries cover columns 0 to 30; column 31, LayoutKeyId, has no entry.
    /// </summary>
    public static string[] NET4KEYFIELDIDLIST = {
       "0000","0000",
       "4483","4484","4485","4486",
       "4487","4488","4489","4490",
       "4491","4492","4493","4494",
       "4495","4496","4497","4498",
       "4499","4517",
      "0000","0000","0000","0000",
      "0000","0000","0000","0000",
      "0000","0000","0000"
      };
  }

  /// <summary>
  /// NET4PresetKeyTable
  /// </summary>
  [Serializable()]
  public class Net4PresetKeyTable : SlpDbTable
  {
    #region Constructor
    public Net4PresetKeyTable()
    {
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Column 0 links each key to its header's KeyboardNo, and column 1 numbers keys within that
    /// keyboard. These indices are shared with NET4KEYFIELDIDLIST and Net4PresetDefLayoutTable, so
    /// reordering them breaks both send and receive.
    /// </summary>
    public override void AddTableFields()
    {
      AddField( "KeyboardNo",     dbType.dbInteger,   0) ;
      AddField( "KeyId",          dbType.dbInteger,   1) ;
      AddField( "KeyLocation",    dbType.dbInteger,   2) ; 
      AddField( "GroupNo",        dbType.dbInteger,   3) ; 
			AddField("PageNo", dbType.dbInteger, 4);
      AddField( "KeyNo",          dbType.dbInteger,   5) ; 
      AddField( "KeyColor",       dbType.dbText,      6, 10) ; 
      AddField( "CharColor",      dbType.dbText,      7, 10) ; 
      AddField( "SubKeyColor",    dbType.dbText,      8, 10) ; 
      AddField( "SubCharColor",   dbType.dbText,      9, 10) ; 
      AddField( "KeyWidth",       dbType.dbInteger,   10) ; 
      AddField( "KeyHeight",      dbType.dbInteger,   11) ; 
      AddField( "KeyShape",       dbType.dbInteger,   12) ; 
      AddField( "KeyType",        dbType.dbInteger,   13) ; 
      AddField( "KeyData",        dbType.dbInteger,   14) ; 
      AddField( "SubKeyData",     dbType.dbInteger,   15) ; 
      AddField( "Description",    dbType.dbText,      16, 140) ; 
      AddField( "KeyImgNo",       dbType.dbInteger,   17) ; 
      AddField( "TitleHeight",    dbType.dbInteger,   18) ; 
      AddField( "SubDesc",        dbType.dbText,      19, 140) ; 
      AddField( "KeyFont",        dbType.dbInteger,   20) ; 
      AddField( "DefaultKeyWidth",        dbType.dbInteger,   21) ;  
      AddField( "DefaultKeyHeight",       dbType.dbInteger,   22) ; 
      AddField( "DefaultFont",            dbType.dbInteger,   23) ; 
      AddField( "DefaultKeyColor",        dbType.dbText,      24, 10) ; 
      AddField( "DefaultCharColor",       dbType.dbText,      25, 10) ; 
      AddField( "DefaultSubKeyColor",     dbType.dbText,      26, 10) ; 
      AddField( "DefaultSubCharColor",    dbType.dbText,      27, 10) ; 
      AddField( "GroupName",              dbType.dbText,      28, 40) ; 
      AddField( "PageName",               dbType.dbText,      29, 40) ; 
			AddField( "DefaultTitleHeight",     dbType.dbInteger,   30) ;
			AddField("LayoutKeyId",             dbType.dbInteger,   31);
    }

    /// <summary>
    /// Must equal the 32 fields added in AddTableFields.
    /// </summary>
    public override int FieldCnt
    { 
      get { return 32; }
    }

    public override long MaxRecNo
    {
      get { return 99999999; }
    }

    /// <summary>
    /// Counts the records whose first value equals the scale's keyboard id. It stops after the
    /// first record numbered beyond the command's end record; that record is checked for a match
    /// before the break. For keyboard 5 with end record 5, records 3, 5, 5, 6 give 2. The early
    /// stop only helps if aAllRecords is ordered by record number.
    /// </summary>
    public override long GetSendRecCount(ScaleDb.SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
    {
      long nCnt = 0;
      foreach (ArrayList row in aAllRecords)
      {
        int nRecNo = Convert.ToInt32(row[0]);
        if (Convert.ToInt32(row[0]) == scale.m_nKeyboardId)
        {
          nCnt++;
        }
        if (nRecNo > scaleCmd.m_nEndRecNo)
        {
          break;
        }
      }
      return nCnt;
    }
    #endregion
  }

  [Serializable()]
  public class Net4PresetDefLayoutTable : SlpDbTable
  {
    #region Constructor
    public Net4PresetDefLayoutTable()
    {
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Uses the same 32 column indices as Net4PresetKeyTable, plus MaxLines (32) and
    /// AutomatedKeyLayoutFlag (33), so key-column indices mean the same in both tables.
    /// </summary>
    public override void AddTableFields()
    {
      AddField( "KeyboardNo",     dbType.dbInteger,   0) ;
      AddField( "KeyId",          dbType.dbInteger,   1) ;
      AddField( "KeyLocation",    dbType.dbInteger,   2) ; 
      AddField( "GroupNo",        dbType.dbInteger,   3) ; 
			AddField("PageNo", dbType.dbInteger, 4);
      AddField( "KeyNo",          dbType.dbInteger,   5) ; 
      AddField( "KeyColor",       dbType.dbText,      6, 10) ; 
      AddField( "CharColor",      dbType.dbText,      7, 10) ; 
      AddField( "SubKeyColor",    dbType.dbText,      8, 10) ; 
      AddField( "SubCharColor",   dbType.dbText,      9, 10) ; 
      AddField( "KeyWidth",       dbType.dbInteger,   10) ; 
      AddField( "KeyHeight",      dbType.dbInteger,   11) ; 
      AddField( "KeyShape",       dbType.dbInteger,   12) ; 
      AddField( "KeyType",        dbType.dbInteger,   13) ; 
      AddField( "KeyData",        dbType.dbInteger,   14) ; 
      AddField( "SubKeyData",     dbType.dbInteger,   15) ; 
      AddField( "Description",    dbType.dbText,      16, 140) ; 
      AddField( "KeyImgNo",       dbType.dbInteger,   17) ; 
      AddField( "TitleHeight",    dbType.dbInteger,   18) ; 
      AddField( "SubDesc",        dbType.dbText,      19, 140) ; 
      AddField( "KeyFont",        dbType.dbInteger,   20) ; 
      AddField( "DefaultKeyWidth",        dbType.dbInteger,   21) ; 
      AddField( "DefaultKeyHeight",       dbType.dbInteger,   22) ; 
      AddField( "DefaultFont",            dbType.dbInteger,   23) ; 
      AddField( "DefaultKeyColor",        dbType.dbText,      24, 10) ; 
      AddField( "DefaultCharColor",       dbType.dbText,      25, 10) ; 
      AddField( "DefaultSubKeyColor",     dbType.dbText,      26, 10) ; 
      AddField( "DefaultSubCharColor",    dbType.dbText,      27, 10) ; 
      AddField( "GroupName",              dbType.dbText,      28, 40) ; 
      AddField( "PageName",               dbType.dbText,      29, 40) ; 
			AddField( "DefaultTitleHeight",     dbType.dbInteger,   30) ;
      AddField("LayoutKeyId", dbType.dbInteger, 31);
      AddField( "MaxLines",     dbType.dbInteger,   32) ;
      AddField( "AutomatedKeyLayoutFlag", dbType.dbByte, 33);
    }

    /// <summary>
    /// Must equal the 34 fields added in AddTableFields.
    /// </summary>
    public override int FieldCnt
    { 
      get { return 34; }
    }

    public override long MaxRecNo
    {
      get { return 99999999; }
    }
    #endregion
  }

  /// <summary>
  /// NET4DefLayoutAssignTable
  /// </summary>
  [Serializable()]
  public class Net4DefLayoutAssignTable : SlpDbTable
  {
		#region Constructor
		public Net4DefLayoutAssignTable()
		{
		}
    #endregion

    #region Overrides
    /// <summary>
    /// Links a keyboard and key location to a layout key id and a PLU number, four columns in all.
    /// </summary>
    public override void AddTableFields()
    {
      AddField( "KeyboardNo",     dbType.dbInteger,   0) ;
      AddField( "KeyLocation",    dbType.dbInteger,   1) ; 
      AddField( "LayoutKeyId",    dbType.dbInteger,   2) ; 
			AddField("PluNo", dbType.dbInteger, 3);
    }

    public override int FieldCnt
    { 
      get { return 4; }
    }

    public override long MaxRecNo
    {
      get { return 99999999; }
    }
		#endregion
	}
	
}
