/*
 * Defines a 37-column traceability table: lot number, GTIN and scheme number, a unit number,
 * flags, titles, and up to ten numeric and ten long-binary attribute values per row. The schema is
 * built in column order, record numbers are capped at 99999, and new rows get empty strings in the
 * ten text columns. When rows come from an older table version, ConvertRowVersion rewrites LotNo,
 * GTIN and SchemeNo. For GTIN and SchemeNo it reads m_ParentRowsForConvert, which a caller must
 * fill before conversion so values can be copied from the parent row with the same LotNo.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;



namespace Teltavik.Slp.SlpApp
{
	[Serializable()]
	public class TraceabilityDataTable : SlpDbTable
	{
		#region Constructor
		public TraceabilityDataTable()
		{
		}
		#endregion

		#region Overrides
		public override int FieldCnt
		{
			get
			{
				// Matches the 37 columns, indexes 0 to 36, that AddTableFields registers.
				return 37;
			}
		}

		/// <summary>
		/// The max number of records allowable in this table
		/// </summary>
		public override long MaxRecNo
		{
			get
			{
				// Uses the nMaxUnitNo constant, so the record limit is 99999.
				return nMaxUnitNo;
			}
		}

		/// <summary>
		/// Add table fields definition
		/// </summary>
		public override void AddTableFields()
		{
			AddField("LotNo", dbType.dbText, 0, 32);
			AddField("Gtin", dbType.dbText, 1, 16);
			AddField("SchemeNo", dbType.dbInteger, 2);
			AddField("UnitNo", dbType.dbInteger, 3);
			AddField("EnableFlag", dbType.dbByte, 4);
			AddField("DataForType", dbType.dbInteger, 5);
			AddField("TitleText", dbType.dbText, 6, 34);
			AddField("AttributeId", dbType.dbInteger, 7);
			AddField("AttrCode", dbType.dbInteger, 8);
			AddField("AttrData1", dbType.dbInteger, 9);
			AddField("AttrData2", dbType.dbInteger, 10);
			AddField("AttrData3", dbType.dbInteger, 11);
			AddField("AttrData4", dbType.dbInteger, 12);
			AddField("AttrData5", dbType.dbInteger, 13);
			AddField("AttrData6", dbType.dbInteger, 14);
			AddField("AttrData7", dbType.dbInteger, 15);
			AddField("AttrData8", dbType.dbInteger, 16);
			AddField("AttrData9", dbType.dbInteger, 17);
			AddField("AttrData10", dbType.dbInteger, 18);
			AddField("AttrDataCount", dbType.dbInteger, 19);
			// Columns 20 to 29 hold the ten attribute texts as long binary with size 256;
			// SetDefaults gives each of them an empty string.
			AddField("AttrDataText1", dbType.dbLongBinary, 20, 256);
			AddField("AttrDataText2", dbType.dbLongBinary, 21, 256);
			AddField("AttrDataText3", dbType.dbLongBinary, 22, 256);
			AddField("AttrDataText4", dbType.dbLongBinary, 23, 256);
			AddField("AttrDataText5", dbType.dbLongBinary, 24, 256);
			AddField("AttrDataText6", dbType.dbLongBinary, 25, 256);
			AddField("AttrDataText7", dbType.dbLongBinary, 26, 256);
			AddField("AttrDataText8", dbType.dbLongBinary, 27, 256);
			AddField("AttrDataText9", dbType.dbLongBinary, 28, 256);
			AddField("AttrDataText10", dbType.dbLongBinary, 29, 256);
			AddField("ForDataText", dbType.dbText, 30, 34);
			AddField("ForData", dbType.dbText, 31, 34);
			AddField("MandatoryFlag", dbType.dbByte, 32);
			AddField("ConditionalFlag", dbType.dbByte, 33);
			AddField("CRFlag", dbType.dbByte, 34);
			AddField("CharaCount", dbType.dbInteger, 35);
			AddField("RecodeIndex", dbType.dbInteger, 36);
		}


		/// <summary>
		/// Convert row content according to the version of table structure
		/// </summary>
		public override void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
		{
			string sMsg = string.Empty;
			// Rows older than version 457 lose all quoting in LotNo: escaped backslash-quote pairs
			// go first, then bare quotes, so \"A12\" and "A12" both become A12.
			if (nOldVersion < 457)
			{
				string sOriginal = src[0].ToString();// lotno field
				dest[0] = sOriginal.Replace("\\\"", "").Replace("\"", "");

				sMsg = string.Format("Special convert: [Table]= TraceabilityData, [Column]=LotNo, [Value]= {0} -> {1}",
					src[0].ToString(), dest[0].ToString());
				theApp.m_EventLog.LogMessage(sMsg);
			}
			// A row older than 457 passes through both blocks, so the parent lookup compares the
			// already unquoted LotNo in dest[0].
			if (nOldVersion < 459)
			{
				// find the parent table 
				if (m_ParentRowsForConvert != null)
				{
					foreach (DataRow row in m_ParentRowsForConvert)
					{
						// Only the first parent row whose LotNo matches is copied. If the list is
						// set but no row matches, GTIN and SchemeNo keep whatever dest already
						// holds, and the log lines below report those values.
						if (row[0].ToString() == dest[0].ToString())
						{
							dest[1] = row[1];// GTIN
							dest[2] = row[2];// SchemeNo
							break;
						}
					}
				}
				else
				{
					// With no parent rows, the row gets a GTIN of fourteen zeros and scheme 0.
					dest[1] = "00000000000000";// GTIN
					dest[2] = 0;  // SchemeNo
				}
				sMsg = string.Format("Special convert: [Table]= TraceabilityData, LotNo=\"{0}\", [Column]=Gtin, [Value]= null -> \"{1}\"",
					dest[0].ToString(), dest[1].ToString());
				theApp.m_EventLog.LogMessage(sMsg);
				sMsg = string.Format("Special convert: [Table]= TraceabilityData, LotNo=\"{0}\", [Column]=SchemeNo, [Value]= null -> {1}",
					dest[0].ToString(), dest[2].ToString());
				theApp.m_EventLog.LogMessage(sMsg);
			}
		}

		/// <summary>
		/// Set default field values
		/// </summary>
		public override void SetDefaults(DataRow dataRow, string sKeyValue)
		{
			// The base defaults are applied first, so the empty strings below replace whatever the
			// base set for columns 20 to 29.
			base.SetDefaults(dataRow, sKeyValue);
			dataRow[20] = "";
			dataRow[21] = "";
			dataRow[22] = "";
			dataRow[23] = "";
			dataRow[24] = "";
			dataRow[25] = "";
			dataRow[26] = "";
			dataRow[27] = "";
			dataRow[28] = "";
			dataRow[29] = "";
		}

		#endregion

		#region Constants
		/// <summary>
		/// Define the max of record
		/// </summary>
		public const int nMaxUnitNo = 99999;
		#endregion

		#region Data Members

		/// <summary>
		/// The piece parent table data
		/// </summary>
		public ArrayList m_ParentRowsForConvert;

		#endregion
	}
}
