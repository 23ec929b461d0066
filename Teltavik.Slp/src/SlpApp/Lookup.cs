/*
 * Defines two table definitions, one for lookup attributes and one for their data entries, and
 * converts rows to and from two scale protocols. For IPEMZ and UNI7 models the
 * SerializeScaleDataUni7 methods move fields in a fixed order through base-class helpers, and the
 * same code handles sending and receiving depending on ar.IsReading. For the Net4 models (WMAI,
 * UNI8, UNI9, UNI10, WMMICRO), requests and records are text lines: a header of colon-prefixed
 * field ids, then comma-separated values starting with a command code and the department number
 * from GetNet4DeptNo, each line ended by CR LF. Received Net4 records arrive as parallel field-id
 * and value lists; they are matched to existing rows by key and then update that row, fill a
 * detached compare copy, or become a new row. Part of each received value list is kept in
 * m_sNet4RequestDesc.
 */
using System;
using System.Data; 
using Teltavik.Slp.ScaleDb;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
 
namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Lookup attribute table keyed by AttributeId; the Net4 receive path finds existing rows by
	/// that column.
	/// </summary>
	[Serializable]
	public class LookupTable : SlpDbTable
	{
		#region Construction & Destruction
		public LookupTable()
		{}

		/// <summary>
		/// Equals the number of fields added in AddTableFields.
		/// </summary>
		public override int FieldCnt
		{
			get{ return 2;} 
		}

		public override long MaxRecNo
		{
			get { return 9999; }
		} 
		#endregion 

		#region Table definition
		public override void AddTableFields()
		{
			AddField("AttributeId", dbType.dbInteger, 0 );
			// Name is declared with 34 here, while every scale serializer in this class writes it
			// with length 32.
			AddField("Name", dbType.dbText, 1 , 34);			 			
		}
		#endregion
		#region EMZ Comms Functions
		/// <summary>
		/// EMZ models get message 2085 with a single "0," argument. Net4 models get message 85 with
		/// a header line of three field ids and then a value line of 0, the department number and
		/// 0. Any other model returns false with nMsgNo left at 0.
		/// </summary>
		public override bool GetCommandRequestData( SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo )
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					nMsgNo = 2085;
					ar.WriteValue( "0," );
					break;

				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 85;
					ar.WriteValue( ":4113," );
					ar.WriteValue( ":4114," );
					ar.WriteValue( ":4115" );					
					// CR LF closes the field-id header line; the value line follows in the same
					// order as the header.
					ar.WriteByteValue( 0x0D );  
					ar.WriteByteValue( 0x0A );  
					ar.WriteValue( "0," ); 
					ar.WriteValue( GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + "," ); 
					// GetNextCommandRequestNet4 puts the caller's sDesc where this fixed 0 is
					// written.
					ar.WriteValue( "0" );
					ar.WriteByteValue( 0x0D );  
					ar.WriteByteValue( 0x0A );  
					break;

				default : 
					return false;
			}
			return true;
		}

		//Get command for Net4
		public override bool GetNextCommandRequestNet4( SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc )
		{
			// Identical to the Net4 branch of GetCommandRequestData, except that the last value on
			// the line comes from sDesc instead of the fixed 0.
			nMsgNo = 85;
			
			ar.WriteValue( ":4113," );
			ar.WriteValue( ":4114," );
			ar.WriteValue( ":4115" );					
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
			ar.WriteValue( "0," ); 
			ar.WriteValue( GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + "," ); 
			ar.WriteValue( sDesc );
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
			return true;
		}

		/// <summary>
		/// EMZ delete sends only the record number, under message 85. Every other model returns
		/// false.
		/// </summary>
		public override bool GetScaleDeleteData( SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo )
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					nMsgNo = 85;
					SerializeEmzValueDirect( ar,nSendRecNo );
					return true;
			}	
			return false;
		}

		/// <summary>
		/// UNI7 always sends under message 1085. IPEMZ does so only with EU comms or the Finland
		/// country version; otherwise the break returns false with nMsgNo 0. The result is true
		/// only when serialization returns OK.
		/// </summary>
		public override bool GetScaleSendData( SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo )
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
					if ( SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland )
					{
						nMsgNo = 1085;
						return ( SerializeScaleDataUni7( ar, row ) == SlpErrCode.OK );
					}
					break;

				case SlpScaleModel.UNI7:
					nMsgNo = 1085;
					return ( SerializeScaleDataUni7( ar, row ) == SlpErrCode.OK );

				default:
					return false;
			}
			
			return false;
		}

		/// <summary>
		/// Writes or reads AttributeId and then Name (32 characters), in the same order for both
		/// directions. Exceptions are logged and become ScaleReceiveDataInvalid when reading or
		/// InternalSoftError when writing.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7( SlpCommsSerialize ar, DataRow row )
		{
			SlpErrCode nRetCode = SlpErrCode.OK;
			try
			{
				SerializeEmzValue( ar, row, (int)LOOKUP_FIELDS.ATTRIBUTEID );
				SerializeEmzStringValue( ar, row, (int)LOOKUP_FIELDS.LOOKUPNAME, 32 );		
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException( e );	

				if ( ar.IsReading )
					nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}

		/// <summary>
		/// Before the two fields, it reads number/string pairs and throws them away, because each
		/// pass overwrites the locals. The loop steps by 2, so nRealCount 4 reads two pairs (i = 0,
		/// 2) and nRealCount 5 reads three (i = 0, 2, 4).
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7( SlpCommsSerialize ar, DataRow row, int nRealCount)
		{
			SlpErrCode nRetCode = SlpErrCode.OK;
			try
			{
				int addBacklightMethodsByScale = 0;
				string backlightMethods = ""; 

				for( int i = 0; i < nRealCount; i += 2 )
				{
					ar.ReadNumValue(ref addBacklightMethodsByScale);
					ar.ReadStringValue(ref backlightMethods);
				}
				SerializeEmzValue( ar, row, (int)LOOKUP_FIELDS.ATTRIBUTEID );
				SerializeEmzStringValue( ar, row, (int)LOOKUP_FIELDS.LOOKUPNAME, 32 );		
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException( e );	

				if ( ar.IsReading )
					nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}

		/// <summary>
		/// Uses the same model and country rules as GetScaleSendData; anything else gets
		/// OperationNotSupported.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecord( 	SlpCommsSerialize ar,
															DataRow row,
															long nRecNo,
															ref bool bUpdateChildren )
		{
			switch( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
					if ( SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland )
						return SerializeScaleDataUni7( ar, row );
					return SlpErrCode.OperationNotSupported;

				case SlpScaleModel.UNI7:
					return SerializeScaleDataUni7( ar, row );
			}
			return SlpErrCode.OperationNotSupported; 
		}

		/// <summary>
		/// EMZ models delegate to the base parser. For other models nRecNo stays 0, so the result
		/// depends on whether IsValidRecNo accepts 0.
		/// </summary>
		public override SlpErrCode ReadReceiveRecNo( SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo )
		{
			nRecNo = 0;
	
			switch ( scale.m_nModel )
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					return base.ReadReceiveRecNo( scale, table, aRcvData, out nRecNo );

				default:
					if ( IsValidRecNo( nRecNo ) )
						return SlpErrCode.OK;
					else
						return SlpErrCode.ScaleReceiveDataInvalid;
			}
		}
		#endregion
		
		#region Net4 Comms Functions
		/// <summary>
		/// Matches by exact string: "4115" maps to AttributeId and "4116" to Name. Any other id
		/// gives -1, which callers skip.
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nFieldId = -1;
			if (sFieldId == "4115")
				nFieldId = (int)LOOKUP_FIELDS.ATTRIBUTEID;
			else if (sFieldId == "4116")
				nFieldId = (int)LOOKUP_FIELDS.LOOKUPNAME;
            return nFieldId;
		}

		/// <summary>
		/// The first pass finds the AttributeId value and stops at the first match. If no such
		/// field arrives, nRecNo stays 0 and the lookup below searches for AttributeId = 0.
		/// </summary>
		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, 
																ArrayList aFieldIdList, ArrayList aValueList,
																out DataRow row, out long nRecNo, 
																ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			SlpErrCode errCode = SlpErrCode.OK;
			
			nRecNo = 0;
			row = null;

			try
			{

				for (int i=0; i<aFieldIdList.Count; i++)
				{
					int nFieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldId != -1)
					{
						if (nFieldId == (int)LOOKUP_FIELDS.ATTRIBUTEID)
						{
							nRecNo = Convert.ToInt64(aValueList[i].ToString());
							break;
						}  
					}
				}
				
				// With bCompare set, a fresh row gets defaults and then a copy of the stored data.
				// The incoming values then overwrite only that detached copy, leaving the stored
				// row unchanged for comparison.
				DataRow[] rows = dt.Select("AttributeId = " + nRecNo.ToString());
				if ( rows.Length != 0 ) 
				{
					if (bCompare)
					{
						DataRow compareRow = dt.NewRow();
						SetDefaults( compareRow , nRecNo);   
						SlpDbServerTable.CopyRowData(compareRow, rows[0]);
						row = compareRow;  
					}
					else
					{
						// Without compare, the stored row itself is edited in place by the second
						// pass.
						row = rows[0];
					}
				}
				else
				{
					// No match, so a new row with defaults is created; it joins the table only
					// further down, and only when not comparing.
					row = dt.NewRow();
					SetDefaults( row , nRecNo);  
					bIsNew = true; // set the new record flag  
				}
				
				// The second pass applies every recognised field, including AttributeId again, so
				// a new row ends up with the received key.
				for (int i=0; i<aFieldIdList.Count; i++)
				{
					int nFieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldId != -1)
					{
						if (!IsStringValue(nFieldId))
						{
							string sValue = aValueList[i].ToString();
							// The escaped form is removed before plain quotes. For example, \"12\"
							// becomes 12, whereas stripping plain quotes first would leave \12\.
							sValue = sValue.Replace("\\\"", "");
							sValue = sValue.Replace("\"", "");
							SetValue(row, nFieldId, sValue);
						}
						else
						{
							string sValue = aValueList[i].ToString();
							// Name values are decoded by SlpConvert.ReadNet4Description instead of
							// having quotes stripped.
							sValue = SlpConvert.ReadNet4Description(sValue);
							SetValue(row, nFieldId, sValue);
						}
					}
				}
				
				// Taken by position, not by field id, so it holds whatever value arrived third.
				m_sNet4RequestDesc=aValueList[2].ToString();
				if( bIsNew && !bCompare ) // add if new
					dt.Rows.Add( row );
				bUpdateChildren = false; // no children so don't update
			}
			catch (Exception e)
			{
				// Any failure, such as a non-numeric AttributeId in Convert.ToInt64, is logged and
				// reported as ScaleReceiveDataInvalid. The row may already be partly updated by
				// then.
				theApp.m_EventLog.LogException( e );				
				errCode = SlpErrCode.ScaleReceiveDataInvalid;
			}
			
			return errCode;
		}

		/// <summary>
		/// Only Name is treated as text.
		/// </summary>
		private bool IsStringValue(int nfieldId)
		{
			if (nfieldId == (int)LOOKUP_FIELDS.LOOKUPNAME)
                return true;
			return false;
		}
		
		
		/// <summary>
		/// Returns true whenever the model is a Net4 one; errors inside SerializeScaleDataNet4 are
		/// logged there and do not change this result.
		/// </summary>
		public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 85;
					SerializeScaleDataNet4( ar, row, nScaleId );
					break;

				default:
					nMsgNo = 0;
					return false;
			}			
			return true;
		}

		/// <summary>
		/// Writes one value line: command 1, the department number for nScaleId (not ar.m_Scale),
		/// AttributeId, Name at 32 characters, then CR LF.
		/// </summary>
		public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
		{
			SlpErrCode nRetCode = SlpErrCode.OK;
			try
			{
				int nCmd = 1;
				SerializeEmzValueDirect( ar, nCmd );
				int DeptNo = GetNet4DeptNo(nScaleId);
				SerializeEmzValueDirect( ar, DeptNo );

				SerializeEmzValue( ar, row, (int)LOOKUP_FIELDS.ATTRIBUTEID );
				SerializeEmzStringValue( ar, row, (int)LOOKUP_FIELDS.LOOKUPNAME, 32 );
				ar.WriteByteValue( 0x0D );  
				ar.WriteByteValue( 0x0A );  
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException( e );				

				if ( ar.IsReading )
					nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nRetCode = SlpErrCode.InternalSoftError;
			}

			return nRetCode;
		}

		/// <summary>
		/// Writes the header for sending; the last two ids carry true for bIncFlag and the first
		/// two false.
		/// </summary>
		public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
			SerializeFieldId(ar, "4113", false);
			SerializeFieldId(ar, "4114", false);
			SerializeFieldId(ar, "4115", true);					
			SerializeFieldId(ar, "4116", true);					
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
			return true;
		}

		private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
		{
			SerializeFieldsId(ar, sVal, bIncFlag, 0);
		}
		
		/// <summary>
		/// nMsgNo is assigned on both branches, so there is no up-front default here.
		/// </summary>
		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			switch ( ar.Model )
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 85;
					SerializeNetDeleteData(ar, nSendRecNo, bFirst);
					break;

				default:
					nMsgNo = 0;
					return false;
			}			
			return true;
		}

		/// <summary>
		/// The header is written only when bFirst is set, so a run of deletes shares one header.
		/// Each delete line is 9, the department number and the record number; for department 3 and
		/// record 12 that gives 9,3,12 followed by CR LF.
		/// </summary>
		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
			if (bFirst)
			{
				ar.WriteValue( ":4113,:4114,:4115" );					
				ar.WriteByteValue( 0x0D );  
				ar.WriteByteValue( 0x0A );  

			}

			ar.WriteValue( "9," );
			ar.WriteValue( GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + "," ); 
			ar.WriteValue( nSendRecNo.ToString() ); 
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
		}
		#endregion 
	} 

	
	/// <summary>
	/// Lookup data entries, where each row is identified by AttributeId together with LookupData;
	/// LookupText is declared with 66.
	/// </summary>
	[Serializable]
	public class LookupDataTable : SlpDbTable
	{
		public LookupDataTable()
		{}

		public override int FieldCnt
		{
			get{ return 3; } 
		}

		public override long MaxRecNo
		{
			get { return 9999; }
		} 
		#region Table Definition
		public override void AddTableFields()
		{
			AddField("AttributeId", dbType.dbInteger, 0 );
			AddField("LookupData", dbType.dbInteger, 1 );
			AddField("LookupText", dbType.dbText, 2 , 66);			
		}
		#endregion
		#region EMZ COMMS
		/// <summary>
		/// EMZ models get message 2086 with "0,". Net4 models get message 86 with four header field
		/// ids and a value line of 0, the department number, 0 and 0.
		/// </summary>
		public override bool GetCommandRequestData( SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo )
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					nMsgNo = 2086;
					ar.WriteValue( "0," );
					break;

				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 86;
					ar.WriteValue( ":4117," );
					ar.WriteValue( ":4118," );
					ar.WriteValue( ":4119," );					
					ar.WriteValue( ":4120" );					
					ar.WriteByteValue( 0x0D );  
					ar.WriteByteValue( 0x0A );  
					ar.WriteValue( "0," ); 
					ar.WriteValue( GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + "," ); 
					ar.WriteValue( "0," );
					ar.WriteValue( "0" );
					ar.WriteByteValue( 0x0D );  
					ar.WriteByteValue( 0x0A );  
					break;

				default : 
					return false;
			}
			return true;
		}

		//Get command for Net4
		public override bool GetNextCommandRequestNet4( SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc )
		{
			// Same as the Net4 initial request, with sDesc in place of the final "0,0" pair.
			nMsgNo = 86;
			
			ar.WriteValue( ":4117," );
			ar.WriteValue( ":4118," );
			ar.WriteValue( ":4119," );					
			ar.WriteValue( ":4120" );					
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
			ar.WriteValue( "0," ); 
			ar.WriteValue( GetNet4DeptNo( ar.m_Scale.m_nId ).ToString() + "," ); 
			ar.WriteValue( sDesc );
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
			return true;
		}

		/// <summary>
		/// EMZ delete sends only the record number, under message 86.
		/// </summary>
		public override bool GetScaleDeleteData( SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo )
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					nMsgNo = 86;
					SerializeEmzValueDirect( ar,nSendRecNo );
					return true;
			}	
			return false;
		}

		/// <summary>
		/// Same model and country rules as the attribute table, but with message 1086.
		/// </summary>
		public override bool GetScaleSendData( SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo )
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
					if ( SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland )
					{
						nMsgNo = 1086;
						return ( SerializeScaleDataUni7( ar, row ) == SlpErrCode.OK );
					}
					break;

				case SlpScaleModel.UNI7:
					nMsgNo = 1086;
					return ( SerializeScaleDataUni7( ar, row ) == SlpErrCode.OK );

				default:
					return false;
			}			
			return false;
		}

		/// <summary>
		/// Order is AttributeId, LookupData, then text. The text is 64 characters only when general
		/// setting 52 is on and the model is UNI7 with m_bWM_NANO set or m_bUNI_3 clear; otherwise
		/// it is 32. A UNI7 scale with m_bUNI_3 set and m_bWM_NANO clear therefore uses 32, and
		/// IPEMZ always uses 32.
		/// </summary>
		public SlpErrCode SerializeScaleDataUni7( SlpCommsSerialize ar, DataRow row )
		{
			SlpErrCode nRetCode = SlpErrCode.OK;
			try
			{
				SerializeEmzValue( ar, row, (int)LOOKUPDATA_FIELDS.ATTRIBUTEID );
				SerializeEmzValue( ar, row, (int)LOOKUPDATA_FIELDS.LOOKUPDATA );
				if( theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(52) )
				{
					if( (ar.Model == SlpScaleModel.UNI7 && ar.m_Scale.m_bWM_NANO) || (ar.Model == SlpScaleModel.UNI7 && !ar.m_Scale.m_bUNI_3) )
					{
						SerializeEmzStringValue( ar, row, (int)LOOKUPDATA_FIELDS.LOOKUPNAME, 64 );	
					}
					else
					{
						SerializeEmzStringValue( ar, row, (int)LOOKUPDATA_FIELDS.LOOKUPNAME, 32 );	
					}
				}
				else
				{
					SerializeEmzStringValue( ar, row, (int)LOOKUPDATA_FIELDS.LOOKUPNAME, 32 );		
				}
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException( e );	

				if ( ar.IsReading )
					nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nRetCode = SlpErrCode.InternalSoftError;
			}
			return nRetCode;
		}

		public override SlpErrCode ProcessReceivedRecord( 	SlpCommsSerialize ar,
															DataRow row,
															long nRecNo,
															ref bool bUpdateChildren )
		{
			switch( ar.Model )
			{
				case SlpScaleModel.IPEMZ:
					if ( SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland )
						return SerializeScaleDataUni7( ar, row );
					return SlpErrCode.OperationNotSupported;

				case SlpScaleModel.UNI7:
					return SerializeScaleDataUni7( ar, row );
			}
			return SlpErrCode.OperationNotSupported; 
		}

		public override SlpErrCode ReadReceiveRecNo( SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out ArrayList nRecNos )
		{
			// The list is seeded with 0 so the non-EMZ path has an element to validate; the EMZ
			// path replaces it through the base call.
			nRecNos = new ArrayList();
			nRecNos.Add( (long)0 );
	
			switch ( scale.m_nModel )
			{
				case SlpScaleModel.IPEMZ:
				case SlpScaleModel.UNI7:
					return base.ReadReceiveRecNo( scale, table, aRcvData, out nRecNos );
			}

			if ( IsValidRecNo( (long) nRecNos[ 0 ] ) )
				return SlpErrCode.OK;
			else
				return SlpErrCode.ScaleReceiveDataInvalid;
		}

		/// <summary>
		/// Each record holds its record number at index 0 and its tag at index 1. Only records
		/// whose number equals m_nStartRecNo, whose tag equals m_Tag and which pass the scale
		/// filter are counted.
		/// </summary>
		public override long GetSendRecCount( SlpScale scale,SlpScaleCmd scaleCmd, ArrayList aAllRecords )
		{
			long nCount = 0;
			int nLastTag = -1; 
			foreach ( ArrayList aRecord in aAllRecords )
			{
				int nRecNo = Convert.ToInt32( aRecord[ 0 ] );
				nLastTag = Convert.ToInt32( aRecord[ 1 ] );

				if ( nRecNo == scaleCmd.m_nStartRecNo && 
					 nLastTag == (int)scaleCmd.m_Tag )
				{
					if ( !scale.ExcludedByFilter( aRecord, scaleCmd.m_nTableId ) )
						nCount++;
				}
				// The end check runs after counting and only stops the loop. With start 5 and end
				// 7, records numbered 5, 5, 6 and 8 give a count of 2 and stop at 8.
				if ( nRecNo > scaleCmd.m_nEndRecNo ) 
					break;
			}
			return nCount;
		}
		#endregion 

		#region Net4 Comms Functions
		/// <summary>
		/// "4119" maps to AttributeId, "4120" to LookupData and "4121" to the text; anything else
		/// gives -1.
		/// </summary>
		private int GetFieldsIdNet4(string sFieldId)
		{
			int nFieldId = -1;
			if (sFieldId == "4119")
				nFieldId = (int)LOOKUPDATA_FIELDS.ATTRIBUTEID;
			else if (sFieldId == "4120")
				nFieldId = (int)LOOKUPDATA_FIELDS.LOOKUPDATA;
			else if (sFieldId == "4121")
				nFieldId = (int)LOOKUPDATA_FIELDS.LOOKUPNAME;

            return nFieldId;
		}

		public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, 
																ArrayList aFieldIdList, ArrayList aValueList,
																out DataRow row, out long nRecNo, 
																ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
		{
			SlpErrCode errCode = SlpErrCode.OK;
			
			nRecNo = 0;
			long nDataRecNo = 0;
			row = null;

			try
			{
				// No break here: both key parts are collected, and if an id repeats, the last
				// value wins.
				for (int i=0; i<aFieldIdList.Count; i++)
				{
					int nFieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldId != -1)
					{
						if (nFieldId == (int)LOOKUPDATA_FIELDS.ATTRIBUTEID)
						{
							nRecNo = Convert.ToInt64(aValueList[i].ToString());
						} 
						else if (nFieldId == (int)LOOKUPDATA_FIELDS.LOOKUPDATA)
						{	
							nDataRecNo = Convert.ToInt64(aValueList[i].ToString());
						}
					}
				}
				
				// The row is matched on both key columns together.
				DataRow[] rows = dt.Select("AttributeId = " + nRecNo.ToString() + "and LookupData = " + nDataRecNo.ToString());
				if ( rows.Length != 0 ) 
				{
					if (bCompare)
					{
						DataRow compareRow = dt.NewRow();
						SetDefaults( compareRow , nRecNo);   
						SlpDbServerTable.CopyRowData(compareRow, rows[0]);
						row = compareRow;  
					}
					else
					{
						row = rows[0];   
					}
				}
				else
				{
					row = dt.NewRow();
					SetDefaults( row , nRecNo);  
					bIsNew = true; // set the new record flag  
				}

				// Every recognised field, the text included, only has quotes stripped; no
				// description decoding is applied in this class.
				for (int i=0; i<aFieldIdList.Count; i++)
				{
					int nFieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
					if (nFieldId != -1)
					{
						string sValue = aValueList[i].ToString();
						sValue = sValue.Replace("\\\"", "");
						sValue = sValue.Replace("\"", "");
						SetValue(row, nFieldId, sValue);
					}
				}
				
				// Keeps the third and fourth received values, joined by a comma.
				m_sNet4RequestDesc = aValueList[2].ToString() + "," +
										aValueList[3].ToString();
				
				if( bIsNew && !bCompare ) // add if new
					dt.Rows.Add( row );
				bUpdateChildren = false; // no children so don't update
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException( e );				
				errCode = SlpErrCode.ScaleReceiveDataInvalid;
			}
			
			return errCode;
		}

		private bool IsStringValue(int nfieldId)
		{
			if (nfieldId == (int)LOOKUPDATA_FIELDS.LOOKUPNAME)
				return true;
			return false;
		}
		
		public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
		{
			nMsgNo = 0;
			switch ( ar.Model )
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					// Net4 send uses message 86 and returns true for every supported model.
					nMsgNo = 86;
					SerializeScaleDataNet4( ar, row, nScaleId );
					break;

				default:
					nMsgNo = 0;
					return false;
			}			
			return true;
		}

		/// <summary>
		/// Writes command 1, the department number, AttributeId, LookupData, then the text at a
		/// fixed 32 characters; setting 52 has no effect on this path.
		/// </summary>
		public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
		{
			SlpErrCode nRetCode = SlpErrCode.OK;
			try
			{
				int nCmd = 1;
				SerializeEmzValueDirect( ar, nCmd );
				int DeptNo = GetNet4DeptNo(nScaleId);
				SerializeEmzValueDirect( ar, DeptNo );

				SerializeEmzValue( ar, row, (int)LOOKUPDATA_FIELDS.ATTRIBUTEID );
				SerializeEmzValue( ar, row, (int)LOOKUPDATA_FIELDS.LOOKUPDATA );
				SerializeEmzStringValue( ar, row, (int)LOOKUPDATA_FIELDS.LOOKUPNAME, 32 );
				ar.WriteByteValue( 0x0D );  
				ar.WriteByteValue( 0x0A );  
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException( e );				

				if ( ar.IsReading )
					nRetCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					nRetCode = SlpErrCode.InternalSoftError;
			}

			return nRetCode;
		}

		/// <summary>
		/// Send header with five field ids; the last three pass true for bIncFlag.
		/// </summary>
		public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
		{
			SerializeFieldId(ar, "4117", false);
			SerializeFieldId(ar, "4118", false);
			SerializeFieldId(ar, "4119", true);					
			SerializeFieldId(ar, "4120", true);					
			SerializeFieldId(ar, "4121", true);					
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
			return true;
		}

		private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
		{
			SerializeFieldsId(ar, sVal, bIncFlag, 0);
		}
		
		public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
		{
			switch ( ar.Model )
			{
				case SlpScaleModel.WMAI:
				case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
				case SlpScaleModel.WMMICRO:
					nMsgNo = 86;
					SerializeNetDeleteData(ar, nSendRecNo, bFirst);
					break;

				default:
					nMsgNo = 0;
					return false;
			}			
			return true;
		}

		public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
		{
			// As with the attribute table, the four-id header is written only for the first delete
			// in a run.
			if (bFirst)
			{
				ar.WriteValue( ":4117,:4118,:4119,:4120" );					
				ar.WriteByteValue( 0x0D );  
				ar.WriteByteValue( 0x0A );  
			}

			// This delete line ends in a trailing comma, unlike the lookup table
			// version.
			ar.WriteValue( "9," );
			ar.WriteValue( GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + "," ); 
			ar.WriteValue( nSendRecNo.ToString() + "," ); 
			ar.WriteByteValue( 0x0D );  
			ar.WriteByteValue( 0x0A );  
		}
		#endregion
	}
} 
