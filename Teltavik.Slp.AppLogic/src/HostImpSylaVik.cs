/*
 * Imports a delimited host text file, comma or tab separated, into one SLP database table and can
 * then push the changes to scales. DoImport drives the whole run: it sorts the enabled scales into
 * two groups, maps the header titles to field ids with GetFields, and turns each data line into a
 * record and an operation with ProcDataLines. ProcDataLines relies on ParseLine, IsEndOfField and
 * IsDelim to find field boundaries, and on SetValue to convert each value. DoImport then submits
 * the records through the client and, for table 1, also deletes the linked Nutrition and
 * Ingredients rows. The changed items go out either through the client's nutrition/ingredient path
 * or through SendToScales, which builds one command per record for one scale group and bulk
 * commands that carry record lists for the Net4-type group. m_aBadPlus is cleared at the start of
 * each DoImport, filled by ProcDataLines and logged after a successful submit.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Collections;
using Microsoft.VisualBasic.FileIO;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
/// <summary>
/// Class used by Host Receive Function
/// </summary>
public class HostImpSylaVik
{
	// Private enum only used in this function, so we use a large Field Id to avoid conflicts with the real Field Ids.
	private enum SylaVikFieldId
	{
		/// <summary>
		/// GetFields treats any id of 10000 or more as a file-only column, which goes into the text
		/// field list but never into the record field list, so these values must stay at or above
		/// 10000.
		/// </summary>
		Cmd				= 10000,
		DescText1		= 10001,
		DescText2		= 10002,
		DescText3		= 10003,
		HostPrice		= 10004,
		HostFlag		= 10005,
		HostCtrlFlag	= 10006,
		ActiveFlag		= 10007,
		/// <summary>
		/// Given to any header that starts with "Desc" but matches no predefined name;
		/// ProcDataLines appends each such column to the description as the next line, in column
		/// order.
		/// </summary>
		MsgDesc			= 10008,
	}
	// The FieldIds for each field
	private static string[]
		m_asFoodStuffsFieldNames = {	"Cmd",				    "HostPrice",		
										"Nutrition",		    "HostFlag",			
										"HostCtrlFlag",		    "ActiveFlag",		
										"DescLarge",		    "DescSmall1",		
										"DescSmall2",		    "AdditionalName_1",  "AdditionalName_2",
										"FatTotal",		        "FatTotal100",		 "FatTotalUnits",		 "FatTotal100Units",
										"FatSat",		        "FatSat100",		 "FatSatUnits",		     "FatSat100Units",
										"Cholest",				"Cholest100",		 "CholestUnits",		 "Cholest100Units",
										"Sodium",				"Sodium100",		 "SodiumUnits",	    	 "Sodium100Units",
										"CarboTotal",	        "CarboTotal100",	 "CarboTotalUnits",		 "CarboTotal100Units",
										"FiberTotal",			"FiberTotal100",	 "FiberTotalUnits",		 "FiberTotal100Units",
										"Protein",				"Protein100",		 "ProteinUnits",		 "Protein100Units",
										"Sugars",		        "Sugars100",		 "SugarsUnits",		     "Sugars100Units",
										"Energy",				"Energy100",		 "EnergyUnits",		     "Energy100Units",
										"Additional_1",			"Additional100_1",	 "Additional_1Units",	 "Additional100_1Units",
										"Additional_2",			"Additional100_2",	 "Additional_2Units",	 "Additional100_2Units"  };
	/// <summary>
	/// Parallel to the names array: GetFields finds a title's index there and reads the id at the
	/// same index, so both arrays must keep the same length and order. For example "HostPrice" sits
	/// at index 1 and gives id 90, and "FatTotal" at index 11 gives id 9.
	/// </summary>
	public static int[]
		m_asFoodStuffsFieldIds = {	(int)SylaVikFieldId.Cmd,			90,	
										41,								(int)SylaVikFieldId.HostFlag,
										(int)SylaVikFieldId.HostCtrlFlag,	(int)SylaVikFieldId.ActiveFlag,
										(int)SylaVikFieldId.DescText1,		(int)SylaVikFieldId.DescText2,
										(int)SylaVikFieldId.DescText3,		7,		8,
										9,		29,		49,		69,
										10,		30,		50,		70,
										11,		31,		51,		71,
										12,		32,		52,		72,
										13,		33,		53,		73,
										14,		34,		54,		74,
										15,		35,		55,		75,
										16,		36,		56,		76,
										21,		41,		61,		81,
										22,		42,		62,		82,
										23,		43,		63,		83  };

		/// <summary>
		/// m_nImportData in the settings is used as the target table id throughout, and the value 1
		/// switches on the extra Nutrition and Ingredients handling.
		/// </summary>
		public HostImpSylaVik( SlpClient slpClient, SlpSetupImport importSettings )
		{
			m_ImportSettings = importSettings;
			m_SlpClient = slpClient;
		}
		public SlpClient		m_SlpClient;
		public SlpSetupImport	m_ImportSettings;
		public string			m_sErrorMsg = "";			// Error message to show in our error dialog
		/// <summary>
		/// Values that ProcDataLines takes from the lines it rejected, logged by DoImport after a
		/// successful submit.
		/// </summary>
		public ArrayList		m_aBadPlus = new ArrayList();

		#region Local functions to send data and tasks to the scales

		/// <summary>
		/// Ids of enabled Net4, Net4NZ, Net4B, Net4AU and Avery scales, filled by GetScaleList;
		/// SendToScales gives this group the bulk commands whose m_Tag carries the record list.
		/// </summary>
		ArrayList				m_aNet4ScaleList = new ArrayList();
		/// <summary>
		/// Ids of all other enabled scales, which receive one command per record.
		/// </summary>
		ArrayList				m_aOtherScaleList = new ArrayList();

		/// <summary>
		/// Builds two command sets. scales holds one command per record, with the deletes first and
		/// then the sends, and each section is kept in ascending record order by insertion. For
		/// table 1, matching Nutrition and then Ingredients commands are appended after them. cmds
		/// holds one bulk command per operation and table, with the records in m_Tag. If there is
		/// nothing to send, the method returns OK and nReqId stays -1.
		/// </summary>
		protected SlpErrCode SendToScales( ArrayList aModifiedRecords, ArrayList aDeletedRecords, out int nReqId, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist )
		{
		SlpErrCode		eRetCode = SlpErrCode.OK;
		nReqId = -1;		// We are returning this reqid as an important info, so give it an invalid value (in case of error)
		ArrayList scales = new ArrayList();
		ArrayList cmds = new ArrayList();
		ArrayList cdsFoodCmds = new ArrayList();
		ArrayList cdsIngredCmds = new ArrayList();
		SlpScaleCmd newcmd;
		SlpScaleCmd cdscmdFood = null;
		SlpScaleCmd cdscmdIngred = null;

		SlpScaleCmd scalecmd;
		bool InserteRecord = false;
		scalelist = new ArrayList();
		cmdlist = new ArrayList();
		int i;
		//make sure we are not in 'batchmode'	
		if (m_SlpClient.IsBatchMode) // Client is in the middle of sending us a sequence of operations
		{
            return eRetCode;           // Exit quietly, without sending to scales
		}
		// Insertion sort by record number. For example, deleted records [5,2] give [2,5]: 5 is
		// appended to the empty list, then 2 is smaller than 5 and is inserted at index 0.
		foreach ( long nRecord in aDeletedRecords )
		{
			newcmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, m_ImportSettings.m_nImportData, nRecord, nRecord);
			if (m_ImportSettings.m_nImportData == 1) //for import_food data
			{
				 cdscmdFood = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int) SlpDataTableId.Nutrition, nRecord, nRecord);
				 cdscmdIngred = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int) SlpDataTableId.Ingredients, nRecord, nRecord);
			}
			InserteRecord = false;
			// The new command goes before the first command with a larger start record, so equal
			// record numbers land after the existing ones and duplicates are kept.
			for ( i=0; !InserteRecord && i < scales.Count; i++ )
			{
				scalecmd = (SlpScaleCmd)scales[i];
				if ( nRecord < scalecmd.m_nStartRecNo )
				{
					scales.Insert( i, newcmd );
					if (m_ImportSettings.m_nImportData == 1) //for import_food data
					{
						cdsFoodCmds.Insert(i, cdscmdFood);
						cdsIngredCmds.Insert(i, cdscmdIngred);
					}
					InserteRecord = true;
				}
			}
			// Reached when the list is empty or the record is larger than every command already in
			// it.
			if ( ! InserteRecord )
			{
				scales.Add( newcmd );
				if (m_ImportSettings.m_nImportData == 1) //for import_food data
				{
					cdsFoodCmds.Add(cdscmdFood);
					cdsIngredCmds.Add(cdscmdIngred);
				}
			}
		}
		if (aDeletedRecords.Count > 0)
		{
			// The records themselves travel in m_Tag rather than in the start and end record
			// range.
			SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, m_ImportSettings.m_nImportData, 1, 1);
			cmd.m_bIsSerial = false;
			aModifiedRecords.Sort();
			// m_Tag keeps a reference to the caller's list, not a copy.
			cmd.m_Tag = aDeletedRecords;
			cmds.Add(cmd);
		}

		// Marks where the delete section ends. Sends are only ordered among themselves from this
		// index on, so every delete stays ahead of every send; with two deletes, for example, the
		// scan for sends starts at index 2.
		int nTestRemoved = scales.Count;

		// Process each record
		ArrayList aModifiedSerials = new ArrayList();

		foreach ( long nRecord in aModifiedRecords )
		{
			newcmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, m_ImportSettings.m_nImportData, nRecord, nRecord);
			if (m_ImportSettings.m_nImportData == 1) //for import_food data
			{
				cdscmdFood = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.Nutrition, nRecord, nRecord);
				cdscmdIngred = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.Ingredients, nRecord, nRecord);
				aModifiedSerials.Add(nRecord);
			}
			InserteRecord = false;

			for (i = nTestRemoved ; !InserteRecord && i < scales.Count ; i++ )
			{
				scalecmd = (SlpScaleCmd)scales[i];

				if ( nRecord < scalecmd.m_nStartRecNo )
				{
					scales.Insert( i, newcmd );
					if (m_ImportSettings.m_nImportData == 1) //for import_food data
					{
						cdsFoodCmds.Insert(i, cdscmdFood);
						cdsIngredCmds.Insert(i, cdscmdIngred);
					}
					InserteRecord = true;
				}
			}
			if ( ! InserteRecord )
			{
				scales.Add( newcmd );
				if (m_ImportSettings.m_nImportData == 1) //for import_food data
				{
					cdsFoodCmds.Insert(i, cdscmdFood);
					cdsIngredCmds.Insert(i, cdscmdIngred);
				}
			}

		}
		
		if ( aModifiedRecords.Count > 0 )
		{
			SlpScaleCmd cmd = new SlpScaleCmd( SlpScaleOp.slpScaleOpSend, m_ImportSettings.m_nImportData, 1, 1 );
			cmd.m_bIsSerial = false;
			// Sort reorders the caller's list in place, and m_Tag refers to that same list.
			aModifiedRecords.Sort();
			cmd.m_Tag = aModifiedRecords;
			cmds.Add( cmd );
		}

		// Both linked-table bulk commands share the one aModifiedSerials list object.
		if (aModifiedSerials.Count > 0)
		{
			SlpScaleCmd cmdFood = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.Nutrition, 1, 1);
			cmdFood.m_bIsSerial = false;
			aModifiedSerials.Sort();
			cmdFood.m_Tag = aModifiedSerials;
			cmds.Add(cmdFood);
			SlpScaleCmd cmdIngred = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.Ingredients, 1, 1);
			cmdIngred.m_bIsSerial = false;
			aModifiedSerials.Sort();
			cmdIngred.m_Tag = aModifiedSerials;
			cmds.Add(cmdIngred);
		}

		// The linked per-record commands go after all main table commands, Nutrition before
		// Ingredients.
		foreach(SlpScaleCmd cmdSer in cdsFoodCmds)
			scales.Add(cmdSer);
		foreach(SlpScaleCmd cmdSer in cdsIngredCmds)
			scales.Add(cmdSer);

		// Send the command to the scale, but only if we actually have a command to send
		if ( scales.Count > 0 )
		{
			// If any other-model scales exist, they get the per-record commands and the request
			// id; otherwise the Net4 group gets the bulk commands.
			if (m_aOtherScaleList.Count > 0)
				eRetCode = m_SlpClient.RequestScaleOp(m_aOtherScaleList, scales, out nReqId);
			else if (m_aNet4ScaleList.Count > 0)
				eRetCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, cmds, out nReqId);

			// Without a split, when both groups exist the Net4 group is also sent the bulk
			// commands here, and that second request overwrites eRetCode and nReqId. With a split
			// and other-model scales present, no Net4 request is made; copies of the Net4 list and
			// of the bulk commands are returned for the caller to send.
			if (!bSplitCmd)
			{
				if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
					eRetCode = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, cmds, out nReqId);
			}
			else
			{
				if (m_aOtherScaleList.Count > 0)
				{
					scalelist = (ArrayList)m_aNet4ScaleList.Clone();
					cmdlist = (ArrayList)cmds.Clone();
				}
			}
		}
		return eRetCode;
		}
		#endregion // Local functions to send data and tasks to the scales

		#region Methods used to analyze the file data into message format
		/// <summary>
		/// An index past the end counts as a delimiter, so a last field with no terminator still
		/// ends; CR and LF end a field too.
		/// </summary>
		public bool IsDelim( char[] aChars, int nIdx, char cDelim )
		{
			if ( nIdx >= aChars.Length )
				return true;
			if ( aChars[nIdx] == cDelim || aChars[nIdx] == '\r' || aChars[nIdx] == '\n' )
				return true;

			return false;
		}

		/// <summary>
		/// An unquoted field ends at a delimiter or at the line end. In comma format a quoted field
		/// ends only at a quote that is followed by a delimiter, a line end or the end of the data.
		/// </summary>
		public bool IsEndOfField( char[] aChars, int nIdx, char cDelim, bool bIsQuoteField )
		{
			if ( ! bIsQuoteField && IsDelim( aChars, nIdx, cDelim ) )
				return true;
			if ( bIsQuoteField && m_ImportSettings.m_TextFormat != TextFormat.comma )
				return false;
			if ( bIsQuoteField && aChars[nIdx] == '"' && IsDelim( aChars, nIdx+1, cDelim ) )
				return true;

			return false;
		}

		/// <summary>
		/// Parses one line starting at nStartIdx. It outputs each field's start index and length
		/// with the surrounding quotes excluded, and returns the index after the run of CR/LF, so
		/// blank lines are skipped too. Example: for "ab",7 followed by CRLF at index 0, the fields
		/// are (1,2) and (5,1) and the return value is 8.
		/// </summary>
		public int ParseLine( char[] aChars, int nStartIdx, char cDelim, out ArrayList aFieldIdxs, out ArrayList aFieldLens )
		{
			aFieldIdxs = new ArrayList();
			aFieldLens = new ArrayList();
			if ( aChars.Length <= nStartIdx )
				return nStartIdx;

			int nIdx = 0;
			bool bIsQuoteField = false;
			// The opening quote is skipped so that the recorded start points inside the quotes.
			if ( m_ImportSettings.m_TextFormat == TextFormat.comma && aChars[nStartIdx] == '"' )
			{
				bIsQuoteField = true;
				nStartIdx++;
			}
			aFieldIdxs.Add( (int)nStartIdx );		// Position of the first field
			for ( nIdx=nStartIdx; nIdx < aChars.Length && aChars[nIdx] != '\r' && aChars[nIdx] !='\n'; nIdx++ )
			{
				if ( IsEndOfField( aChars, nIdx, cDelim, bIsQuoteField ) ) 
				{
					// Push the length of the recently parsed field
					aFieldLens.Add( (int)(nIdx-nStartIdx) );

					if ( bIsQuoteField )
						nIdx++;		// Point nIdx at the field seperator rather than the quote char
					// Note, for end of file, we may have only a closing quote
					if ( nIdx+1 < aChars.Length && aChars[nIdx+1] == '"' )
					{
						bIsQuoteField  = true;
						nIdx++;
					}
					else
						bIsQuoteField = false;

					// See if we have another field on this line
					if ( nIdx+1 < aChars.Length && aChars[nIdx+1] != '\r' && aChars[nIdx+1] != '\n' ) 
					{
						aFieldIdxs.Add( (int)(nIdx+1) );
						nStartIdx = nIdx+1;
					}
				}
			}

			// Closes the last field when the line ends without a delimiter, measured from the last
			// field start.
			if ( nStartIdx < nIdx )
			{
				aFieldLens.Add( (int)(nIdx-nStartIdx) );
			}
			// Skip past the line terminater for us.
			while ( nIdx < aChars.Length && (aChars[nIdx] == '\r' || aChars[nIdx] == '\n') )
				nIdx++;
			return nIdx;
		}
		/// <summary>
		/// Splits the header line on the delimiter, with no quote handling. aTextFieldIds gets one
		/// id per column in column order, with -1 for unknown titles. aRecordFieldIds gets only
		/// real database field ids, plus fixed trailing ids, in the order in which ProcDataLines
		/// appends values, so both methods must stay in step.
		/// </summary>
		public SlpErrCode GetFields( char[] aColumnTitles, char cDelim, SlpDbTable slpTable, out ArrayList aTextFieldIds, out ArrayList aRecordFieldIds )
		{
			SlpErrCode	eRetCode = SlpErrCode.OK;
			int nStartPos, i;
			int nStartAt = 0;
			aTextFieldIds = new ArrayList();
			aRecordFieldIds = new ArrayList();
			SlpDbField	slpField = null;

			try {
				for ( nStartPos=0; nStartPos < aColumnTitles.Length; nStartPos++ )
				{
					if ( aColumnTitles[nStartPos] == cDelim || nStartPos+1 == aColumnTitles.Length )
					{		// Found a delimiter (or end of line), so process that field
						if ( nStartPos+1 == aColumnTitles.Length ) nStartPos++;	// Ensure we detect 'abc' as 3 chars, not two.
						string sTitle = new string( aColumnTitles, nStartAt, (int)(nStartPos - nStartAt));
						// See if field is among our predefined host fields
						for ( i=0; i < m_asFoodStuffsFieldNames.Length && sTitle != m_asFoodStuffsFieldNames[i]; i++ );
						if ( i < m_asFoodStuffsFieldNames.Length )
						{
							aTextFieldIds.Add( m_asFoodStuffsFieldIds[i] );
							if ( m_asFoodStuffsFieldIds[i] < 10000 )
								aRecordFieldIds.Add( m_asFoodStuffsFieldIds[i] );
						}
						// For files with headers like this: "Desc (L)","Desc (S1)",......
						else if ( sTitle.StartsWith( "Desc", StringComparison.Ordinal ) )
						{
							aTextFieldIds.Add( (int)SylaVikFieldId.MsgDesc );
						}
						else
						{	// See if its one of our slp database fields
							bool	bFoundIdx = false;
							// The first table field that IsMatchingField accepts wins.
							for ( i=0; !bFoundIdx && i < slpTable.m_aFields.Count; i++ )
							{
								slpField = (SlpDbField)slpTable.m_aFields[i];
								if ( Teltavik.Slp.Utils.SlpUtils.IsMatchingField( slpField, sTitle, (SlpDataTableId)m_ImportSettings.m_nImportData ) )
									bFoundIdx = true;
							}
							// Unknown columns still get an entry, -1, so that column positions
							// stay aligned; ProcDataLines skips negative ids.
							if ( bFoundIdx && slpField != null )
							{
								aTextFieldIds.Add( slpField.m_nFieldId );
								aRecordFieldIds.Add( slpField.m_nFieldId );
							}
							else
								aTextFieldIds.Add( -1 );
						}
						nStartAt = nStartPos + 1;			// nStartAt will point at the next char after the delimiter
					}
				}
				// These two ids line up by position with the nFlag and sDesc values that
				// ProcDataLines appends at the end of each non-delete record for table 1.
				if ( m_ImportSettings.m_nImportData == 1 )
				{
					aRecordFieldIds.Add( 68 );
					aRecordFieldIds.Add( 94 );
				}

				// Add the SLP item number always, as all other processes rely on this.
				if ( m_ImportSettings.m_nImportData >= (int)SlpDataTableId.LABEL && m_ImportSettings.m_nImportData < (int)SlpDataTableId.TARE )
					aRecordFieldIds.Add( 4 );
			}
			catch ( Exception ex )
			{
				// Any exception turns into TextFormatError and is logged, while the partly filled
				// lists are still returned.
				eRetCode = SlpErrCode.TextFormatError;
				SlpApp.theApp.m_EventLog.LogException(ex);
			}

			return eRetCode;
		}


		/// <summary>
		/// On success it appends exactly one value: null for a missing field or empty text, the
		/// string for text fields, and an Int32 otherwise. A failed conversion such as "12.5",
		/// "abc" or an out-of-range number appends nothing, logs the exception and returns false.
		/// </summary>
		public bool SetValue( SlpDbField field, string sValue, ArrayList aRecord )
		{
			bool		bRet = true;
			try
			{
				if ( field == null || sValue == "" )
					aRecord.Add( null );
				else if ( field.m_nType == dbType.dbText)
					aRecord.Add( sValue );
				else
				{
					int nVal = Convert.ToInt32( sValue );
					aRecord.Add( nVal );
				}
			}
			catch ( Exception ex )
			{
				bRet = false;
				SlpApp.theApp.m_EventLog.LogException(ex);
			}
			return bRet;
		}
			
		/// <summary>
		/// Walks the buffer one line at a time and maps columns by position to aTextFieldIds.
		/// File-only columns set the operation, the description lines or the flag bits, and
		/// database columns go through SetValue into the current record. Accepted lines fill
		/// aRecords and aOps as parallel lists; for table 1, inactive item numbers go to aInactive.
		/// </summary>
		public SlpErrCode ProcDataLines( char[] aData, char cDelim, ArrayList aTextFieldIds, SlpDbTable slpTable, out ArrayList aRecords, out ArrayList aOps, out ArrayList aInactive )
		{
			SlpErrCode		eRetCode = SlpErrCode.OK;
			int nStartPos, nColNum;
			int nDescLine = 0;
			int nBadPlu = 0;
			// Data for each record processed
			bool		bIsActive = false;
			ArrayList	aRecord = new ArrayList();		// Put all the good fields from each line in this arraylist
			ArrayList	aFldIdxs = null;
			ArrayList	aFldLens = null;
			string		sDesc = "", sDesc1 = "", sDesc2 = "", sDesc3 = "";
			int			nFlag = 0;

			DataOpType	nOp = DataOpType.Update;
			SlpDbField	slpField = null;
			bool		bValuesOk = true;

			aRecords = new ArrayList();
			aOps = new ArrayList();
			aInactive = new ArrayList();
			try {
				nStartPos = nColNum = 0;			// Start at the top of the buffer
				// ParseLine always returns a later index, so the loop ends.
				while ( nStartPos < aData.Length )
				{
					nStartPos = ParseLine( aData, nStartPos, cDelim, out aFldIdxs, out aFldLens );
					bValuesOk = true;
					// Stops at the first bad value; columns beyond the header, or without a
					// recorded length, are ignored.
					for ( nColNum=0; bValuesOk && nColNum < aFldIdxs.Count; nColNum++ )
					{
						if ( nColNum < aTextFieldIds.Count && nColNum < aFldLens.Count )
						{
							string sValue = new string( aData, (int)(aFldIdxs[nColNum]), (int)(aFldLens[nColNum]) );
							if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.Cmd )
							{
								// Only the exact text "D" deletes; anything else, including "d" or
								// an empty value, updates.
								if ( sValue == "D" )
									nOp = DataOpType.Delete;
								else
									nOp = DataOpType.Update;
							}
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.DescText1 )
								sDesc1 = sValue;
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.DescText2 )
								sDesc2 = sValue;
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.DescText3 )
								sDesc3 = sValue;
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.MsgDesc ) 
							{		// For files with headers like this: "Desc (L)","Desc (S1)",......
								int nValue = SlpDescTextUtils.GetDefaultFont( (SlpDataTableId)m_ImportSettings.m_nImportData, nDescLine, -1 );
								sDesc = SlpDescTextUtils.AppendDescLine(sDesc, sValue, nValue, null, 600);
								nDescLine++;
							}
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.HostFlag )
							{
								// Only the exact text "1" passes true.
								bool increment = sValue == "1";
								nFlag = SlpApp.PluTable.ChangeControlFlag(nFlag, SlpApp.PluCtrlFlagIdx.IsHostSupported, increment);
							}
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.HostCtrlFlag )
							{
								bool increment = sValue == "1";
							    nFlag = SlpApp.PluTable.ChangeControlFlag(nFlag, SlpApp.PluCtrlFlagIdx.Host, increment);
							}
							else if ( (int)(aTextFieldIds[nColNum] ) == (int)SylaVikFieldId.ActiveFlag )
							{	// Note that Active Flag in the import file, sets the Inactive flag in the SLP database.
								// bIsActive is true when the file holds "0"; that value sets the
								// Inactive bit and later puts the item into aInactive.
								bIsActive = sValue == "0";
								nFlag = SlpApp.PluTable.ChangeControlFlag(nFlag, SlpApp.PluCtrlFlagIdx.Inactive, bIsActive);
							}
							// For all other known fields, use field Id to see what type of field it is, and add to record
							else if ( (int)(aTextFieldIds[nColNum]) >= 0 )
							{
								slpField = slpTable.GetField( (int)(aTextFieldIds[nColNum]) );
								bValuesOk = SetValue( slpField, sValue, aRecord );
								// The field 0 column is parsed into nBadPlu with a default of 0,
								// which is used for aInactive.
								if ( slpField.m_nFieldId == 0 )
								{	
									bool bInvalid;
									nBadPlu = SlpConvert.String2Int( sValue, 0, out bInvalid );
								}
								// For the Ingredients table, a field 49 or above that fails to
								// convert does not reject the line. An integer is appended in its
								// place, 0 for fields 52 and 72 and 1 otherwise, so the record
								// keeps one value per field; Ingredients field 52 holding "abc",
								// for example, yields 0.
								if ( ! bValuesOk && slpTable.m_nTableIdx == (int)SlpDataTableId.Ingredients && slpField.m_nFieldId >= 49 )
								{
									bValuesOk = true;
									int	nLineIdx = 1;
									if ( slpField.m_nFieldId == 52 || slpField.m_nFieldId == 72 )
										nLineIdx = 0;
									aRecord.Add( nLineIdx );
								}
							}
						}
					}
					// Rejected lines are left out of both lists, so aRecords and aOps stay
					// parallel.
					if ( bValuesOk )
					{
						if ( nOp != DataOpType.Delete && m_ImportSettings.m_nImportData == 1 )
						{
							int nDefaultFont = SlpDescTextUtils.GetDefaultFont( (SlpDataTableId)m_ImportSettings.m_nImportData, 0, -1);
							sDesc = SlpDescTextUtils.AppendDescLine(sDesc, sDesc1, nDefaultFont, null, 600);
							if (sDesc2 != "" || sDesc3 != "")
							{ 
								nDefaultFont = SlpDescTextUtils.GetDefaultFont( (SlpDataTableId)m_ImportSettings.m_nImportData, 1, -1);
								sDesc = SlpDescTextUtils.AppendDescLine(sDesc, sDesc2, nDefaultFont, null, 600);
							}
							if (sDesc3 != "")
							{ 
								nDefaultFont = SlpDescTextUtils.GetDefaultFont( (SlpDataTableId)m_ImportSettings.m_nImportData, 2, -1);
								sDesc = SlpDescTextUtils.AppendDescLine(sDesc, sDesc3, nDefaultFont, null, 600);
							}
							aRecord.Add( nFlag );
							aRecord.Add( sDesc );
							// Only an inactive item with a positive item number is passed on.
							if ( bIsActive && nBadPlu > 0 )
								aInactive.Add( (long)nBadPlu );
						}
						if ( nOp != DataOpType.Delete && m_ImportSettings.m_nImportData >= (int)SlpDataTableId.LABEL && m_ImportSettings.m_nImportData < (int)SlpDataTableId.TARE )
							aRecord.Add( sDesc );
						aOps.Add( (int)nOp );
						aRecords.Add( aRecord );
					}
					else if (aRecord.Count > 0)
					{
						if (aRecord[0] is int || aRecord[0] is long)
							m_aBadPlus.Add((int)aRecord[0]);
					}

					aRecord = new ArrayList();	// Create a new array, as the previous one is now queued up
					// Per-line state is reset so that nothing carries over to the next line.
					nOp = DataOpType.Update;
					sDesc = sDesc1 = sDesc2 = sDesc3 = "";
					nFlag = nBadPlu = 0;
					bIsActive = false;
				}
			}
			catch ( Exception ex )
			{
				eRetCode = SlpErrCode.TextFormatError;
				SlpApp.theApp.m_EventLog.LogException(ex);
			}

			return eRetCode;
		}

		/// <summary>
		/// Picks out the records whose operation is Delete and submits them as deletes to both
		/// Nutrition and Ingredients, with a field list that holds only field 0. The code returned
		/// is the one from the Ingredients submit.
		/// </summary>
		public SlpErrCode DeleteLinkedData( ArrayList aRecords, ArrayList aOps )
		{
		SlpErrCode			eRetCode = SlpErrCode.OK;
		int					i;
		ArrayList			aPluErrors = null;
		ArrayList			aInvalidFields = null;
		ArrayList			aDelRecords = new ArrayList();
		ArrayList 			aDelOps = new ArrayList();
		ArrayList			aField = new ArrayList();
		for ( i=0; i < aOps.Count; i++ )
		{
			if (  ((DataOpType) aOps[i]) == DataOpType.Delete)
			{
				aDelRecords.Add(aRecords[i]);
				aDelOps.Add((int)DataOpType.Delete);
			}
		}

		if (aDelOps.Count > 0)
		{
			aField.Add(0);		// item no column
			eRetCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.Nutrition, aField, aDelRecords, null, aDelOps, null, out aPluErrors, out aInvalidFields);
			eRetCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.Ingredients, aField, aDelRecords, null, aDelOps, null, out aPluErrors, out aInvalidFields);
		}
		return eRetCode;
		}

		/// <summary>
		/// Disabled scales are ignored; enabled ones are split by model into the two lists that
		/// SendToScales reads.
		/// </summary>
		void GetScaleList()
		{
		  for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count ; i++ )
		  {
			SlpScaleDef scaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
			if (scaleDef.m_bIsEnabled)
			{
				if (scaleDef.m_nModel == SlpScaleModel.Net4 || scaleDef.m_nModel == SlpScaleModel.Net4NZ || scaleDef.m_nModel == SlpScaleModel.Net4B || scaleDef.m_nModel == SlpScaleModel.Net4AU ||
					scaleDef.m_nModel == SlpScaleModel.Avery)
					m_aNet4ScaleList.Add( scaleDef.m_nId );
				else
					m_aOtherScaleList.Add( scaleDef.m_nId );
			}
		  }
		}

		/// <summary>
		/// Runs header mapping, line processing, the submit, linked deletes, sending and logging in
		/// that order, and each step runs only while eRetCode is OK. It returns early with
		/// OperationNotSupported when the client lacks host import, or with TextFormatError when
		/// the table cannot be found. nReqId stays -1 unless a send request is made.
		/// </summary>
		public SlpErrCode DoImport( string sColumnTitles, string sData, out int nReqId, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist )
		{
			// Process the first line of the file (The column titles)
			SlpErrCode		eRetCode = SlpErrCode.OK;
			char[] aColumnTitles = sColumnTitles.ToCharArray();
			char[] aData = sData.ToCharArray();
			char	cDelim = ',';
			ArrayList	aFields, aTextFieldIds;
			ArrayList aRecords = null, aOps = null, aInactive = null;
			scalelist = new ArrayList();
			cmdlist = new ArrayList();
			nReqId = -1;
			ArrayList aPlus = new ArrayList();
			GetScaleList();
			m_aBadPlus.Clear();
			if ( ! m_SlpClient.IsOperationSupported( SlpOperationId.HostImport ) )
				return SlpErrCode.OperationNotSupported;

			// Only tab format changes the delimiter; every other format uses a comma.
			if ( m_ImportSettings.m_TextFormat == TextFormat.tab )
				cDelim = '\t';

			SlpDbTable slpTable = m_SlpClient.GetTable( (SlpDataTableId)m_ImportSettings.m_nImportData );
			if ( slpTable == null )
				return SlpErrCode.TextFormatError;
	
			// aFields receives the record field ids, in the same order as the values in each
			// record.
			eRetCode = GetFields( aColumnTitles, cDelim, slpTable, out aTextFieldIds, out aFields );
			if ( eRetCode == SlpErrCode.OK )
				eRetCode = ProcDataLines( aData , cDelim, aTextFieldIds, slpTable, out aRecords, out aOps, out aInactive );
			// Send the records to the scales.
			if ( eRetCode == SlpErrCode.OK )
			{
				ArrayList aPluErrors = null;
				ArrayList aInvalidFields = null;
			    // The two out lists from the submit then serve as the modified and deleted record
			    // lists for sending.
			    eRetCode = m_SlpClient.SubmitRecordUpdates( (SlpDataTableId)m_ImportSettings.m_nImportData, aFields, aRecords, null, aOps, null, out aPluErrors, out aInvalidFields );
			    if ( eRetCode == SlpErrCode.OK && m_ImportSettings.m_nImportData == 1 )
			    {
				    // Its return code is not checked.
				    DeleteLinkedData(aRecords, aOps);
				    // inactive items are sent to the scales as deletions
				    aInvalidFields.AddRange(aInactive);
					// Removing an inactive item from the modified list keeps it from being both
					// sent and deleted.
					foreach (long record in aInactive)
					aPluErrors.Remove(record);
			    }
			    if ( eRetCode == SlpErrCode.OK && m_ImportSettings.m_bSendToScales )
			    {
				    // Ingredients always, and Nutrition in NZ/Aust mode, go through the client's
				    // nutrition/ingredient path, while every other table uses SendToScales.
				    // Neither result is assigned to eRetCode, so logging still runs.
				    if ( (int)m_ImportSettings.m_nImportData == (int)SlpDataTableId.Ingredients || SlpUtils.IsNzAust && (int)m_ImportSettings.m_nImportData == (int)SlpDataTableId.Nutrition)
                        m_SlpClient.SendNutrIngredToScales(aPluErrors, aInvalidFields, (SlpDataTableId)m_ImportSettings.m_nImportData, out nReqId, bSplitCmd, out scalelist, out cmdlist);
                    else
					    SendToScales( aPluErrors, aInvalidFields, out nReqId, bSplitCmd, out scalelist, out cmdlist );
			    }
			    if ( eRetCode == SlpErrCode.OK )
			    {
				    // The resource format string is filled with the user name, a fixed source
				    // label and the table name, then written to the local event log and the server
				    // log.
				    string sDateTime = ResourceManage.GetString("LogTextImport");
				    sDateTime = string.Format( sDateTime, m_SlpClient.m_sUserName, "Harbourline Grocers host import", SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ImportSettings.m_nImportData) );
				    SlpClient.m_EventLog.LogMessage( sDateTime );
				    m_SlpClient.WriteServerLog(sDateTime);
					if (m_aBadPlus.Count > 0)
					{
						// print error list
						sDateTime = ResourceManage.GetString("LogImportErrors");
						// Item numbers are appended comma-separated with a trailing comma; 12 and
						// 40, for example, add "12,40,".
						foreach (int err in m_aBadPlus)
							sDateTime += err + ",";
							
						SlpClient.m_EventLog.LogMessage( sDateTime );
					    m_SlpClient.WriteServerLog(sDateTime);
					}
			    }
			}
			return eRetCode;
		}
		#endregion // Methods used to analyze the file data into message format

	}
}
