/*
 * Defines the bench preset key table: its 23-field layout, default values for new key rows, and
 * conversions between key rows and positional value arrays. CopyRowToArray flattens a row in field
 * order. The DefaultKbd overloads of GetDefaultKeyDataRows read such arrays back in the same order
 * over SetDefaults values, placing each row in aKeyRows at its KeyNo. A third overload builds a
 * fixed set of default rows without a DefaultKbd.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Text;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;


namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Bench keyboard constants: 84 keys per page, up to 98 pages, and page names up to 18
	/// characters.
	/// </summary>
	[Serializable]
	public class Uni3PresetKeyTable : SlpDbTable
	{
		public const int m_nBenchKeysNum = 84;
		public const int m_nBenchKeysRows = 14;
		public const int m_nBenchKeysCols = 8;
		public const int m_nDefaultPage = 1;

		public const int m_nBenchKeysPageMaxNum = 98;

		public const int m_nMaxPageNameSize = 18;

		public const string m_sPageNamePrefix = "Preset Key Page";

		public Uni3PresetKeyTable()
		{

		}

		public override int FieldCnt
		{ 
			get
			{ 
				return 23; 
			} 
		}
		
		public override long MaxRecNo
		{
			get
			{
				return 99999999;
			}
		}
		

		/// <summary>
		/// Column order differs from the self-service key table: 4 KeySize, 5 KeyType, 6 KeyData, 7
		/// UseDefault, 14 Justification, 20 BkgColor, 21 CharColor, 22 PageName.
		/// </summary>
		public override void AddTableFields()
		{
			int index = 0;
			AddField("KeyboardNo", dbType.dbInteger, index++);
			AddField("KeyboardType", dbType.dbShortInt, index++);
			AddField("PageNo", dbType.dbInteger, index++);
			AddField("KeyNo", dbType.dbInteger, index++);
			AddField("KeySize", dbType.dbInteger, index++);
			AddField("KeyType", dbType.dbInteger, index++);
			AddField("KeyData", dbType.dbInteger, index++);
			AddField("UseDefault", dbType.dbByte, index++);
			AddField("SplitKey", dbType.dbByte, index++);
			AddField("DrawSplit", dbType.dbByte, index++);
			AddField("IsStrikeOut", dbType.dbByte, index++);
			AddField("IsUnderline", dbType.dbByte, index++);
			AddField("IsItalic", dbType.dbByte, index++);
			AddField("CharSet", dbType.dbByte, index++);
			AddField("Justification", dbType.dbShortInt, index++);
			AddField("FontSize", dbType.dbShortInt, index++);
			AddField("FontWeight", dbType.dbShortInt, index++);
			AddField("FaceName", dbType.dbText, index++, 40);
			AddField("LinkKey", dbType.dbByte, index++);
			AddField("KeyText", dbType.dbText, index++, 40);
			AddField("BkgColor", dbType.dbInteger, index++);
			AddField("CharColor", dbType.dbInteger, index++);
			AddField("PageName", dbType.dbText, index++, m_nMaxPageNameSize);

		}

		public StringAlignment GetStringAlignment(DataRow row)
		{
			// The column index is m_nBenchKeysRows, whose value 14 is the Justification column;
			// Centered maps to Center, Right to Far, and every other value to Near.
			KeyTextJustification eJustify = (KeyTextJustification) GetNumericValue(row, m_nBenchKeysRows);
			switch (eJustify)
			{
				case KeyTextJustification.Centered:
					return StringAlignment.Center;

				case KeyTextJustification.Right:
					return StringAlignment.Far;

				default:
					return StringAlignment.Near;
			}
		}

		public SlpErrCode CopyRowToArray(SlpArrayList aArray, DataRow dataRow)
		{
			try
			{
				// The array gets one entry per field in m_aFields order, with DBNull turned into
				// null; this is the order GetDefaultKeyDataRows expects when reading arrays back.
				aArray.Clear();
				foreach (SlpDbField field in m_aFields)
				{
					if (dataRow[field.m_nColumnIdx] is System.DBNull)
						aArray.Add(null);
					else if (dataRow[field.m_nColumnIdx] is String)
						aArray.Add((String) dataRow[field.m_nColumnIdx]);
					else
						aArray.Add(dataRow[field.m_nColumnIdx]);

				}
			}
			catch (Exception ex)
			{
				// On an exception the array may be partly filled; the error is logged and
				// InternalSoftError returned.
				theApp.m_EventLog.LogException(ex);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}

		public static string GetPageName(int nPageNo)
		{
			// The prefix and the 1-based number are joined without a space, so page 0 looks up
			// "Preset Key Page1" as a resource key.
			return ResourceManage.GetString(string.Format("{0}{1}", m_sPageNamePrefix, nPageNo + 1));
		}

		public void GetDefaultKeyDataRows(DataTable tableKbdKey, ArrayList aKeyRows, DefaultKbd kbd, int nKbdNo, int nKeyboardType)
		{
			// Each non-null key array overwrites SetDefaults values field by field in m_aFields
			// order. Null entries and fields past the array's end keep their defaults. KeyboardNo
			// and KeyboardType are then forced, and the row goes to aKeyRows at its KeyNo, so
			// aKeyRows must already have that slot.
			foreach (SlpArrayList aArray in kbd.m_aKbdKeys)
			{
				if (aArray == null)
					continue;
				DataRow dataRow = tableKbdKey.NewRow();
				SetDefaults(dataRow, (int) nKbdNo, 0, nKeyboardType);
				int index = 0;
				foreach (SlpDbField field in m_aFields)
				{
					if (index >= aArray.Count)
						break;
					if (aArray[index] != null)
						dataRow[field.m_nColumnIdx] = aArray[index];
					index++;
				}
				SetValue(dataRow, 0, nKbdNo);
				SetValue(dataRow, 1, nKeyboardType);
				int nKeyNo = GetNumericValue(dataRow, 3);
				aKeyRows[nKeyNo] = dataRow;
			}
		}

		public void GetDefaultKeyDataRows(DataTable tableKey, ArrayList aKeyRows, long nKbdNo, int nStartPage, int nEndPage, int nKeyboardType, int nLcdKeyboardType)
		{
			int nSize = 0;
			int nKeyNo = 0;

			// Builds 241 rows on page 0x63 with the same values, each stored at the slot
			// Uni3PresetsTable.SetKeyNo returns for its index; aKeyRows needs a slot for each.
			nSize = 241;

			for (int nIdx = 0; nIdx < nSize; nIdx++)
			{
				nKeyNo = 0;
				DataRow dataRow = tableKey.NewRow();
				SetValue(dataRow, 0, nKbdNo);
				SetValue(dataRow, 1, nLcdKeyboardType);
				SetValue(dataRow, 2, 0x63);
	
				nKeyNo = Uni3PresetsTable.SetKeyNo(nLcdKeyboardType, nIdx);
				SetValue(dataRow, 3, nKeyNo);
				SetValue(dataRow, 5, 0);
				SetValue(dataRow, 6, 0);

				SetValue(dataRow, 4, 3);
				SetValue(dataRow, 7, 1);
				SetValue(dataRow, 8, 0);
				SetValue(dataRow, 9, 0);
				SetValue(dataRow, 10, 0);
				SetValue(dataRow, 11, 0);
				SetValue(dataRow, 12, 0);
				SetValue(dataRow, 13, 0);
				SetValue(dataRow, m_nBenchKeysRows, 1);
				SetValue(dataRow, 15, 0);
				SetValue(dataRow, 16, 0);
				SetValue(dataRow, 17, "");
				SetValue(dataRow, 18, 0);
				SetValue(dataRow, 19, "");
				SetValue(dataRow, 20, -1);
				SetValue(dataRow, 21, -16777216);
				SetValue(dataRow, 22, "");

				aKeyRows[nKeyNo] = dataRow;
			}
		}
		
		public void GetDefaultKeyDataRows(DataTable tableKbdKey, ArrayList aKeyRows, DefaultKbd kbd, int nKbdNo)
		{
			// Same as the DefaultKbd overload above, but KeyboardType keeps the value from the
			// array or the default 0.
			foreach (SlpArrayList aArray in kbd.m_aKbdKeys)
			{
				if (aArray == null)
					continue;
				DataRow dataRow = tableKbdKey.NewRow();
				SetDefaults(dataRow, (long)nKbdNo, 0);
				int index = 0;
				foreach (SlpDbField field in m_aFields)
				{
					if (index >= aArray.Count)
						break;
					if (aArray[index] != null)
						dataRow[field.m_nColumnIdx] = aArray[index];
					index++;
				}
				SetValue(dataRow, 0, nKbdNo);
				int nKeyNo = GetNumericValue(dataRow, 3);
				aKeyRows[nKeyNo] = dataRow;
			}
		}

		public bool IsPresetKey(DataRow row, int nRow, int nCol)
		{
			bool bIsKey = false;

			return bIsKey;
		}

		//to send the normal values from the scale
		public bool IsSendKey(DataRow row, int nRow, int nCol)
		{
			bool bIsKey = true;
			if (row != null)
			{
				int nKeyboardType = GetNumericValue(row, 1);
				int nKeyNo = GetNumericValue(row, 3);

				if (nKeyboardType == (int)KeyboardType.Tft7
					&& nCol == 10 && nRow >= 0 && nRow <= 5)
				{
					bIsKey = false;
				}
			}
			else
			{
				bIsKey = false;
			}
			return bIsKey;
		}

		/// <summary>
		/// Returns the key number unchanged for every keyboard type.
		/// </summary>
		public static int SetKeyNo(int nKeyboardType, int nKeyNo)
		{
			return nKeyNo;
		}

		public void SetDefaults(DataRow dataRow, long nRecNo, int nKeyboardType)
		{
			SetDefaults(dataRow, (int) nRecNo, 0, nKeyboardType);
		}

		/// <summary>
		/// KeyboardNo and KeyNo come from the arguments, text fields get an empty string, KeySize
		/// (field 4) gets 3, and every other field gets 0, the same for each keyboard type.
		/// </summary>
		public void SetDefaults(DataRow dataRow, int nKeyboardNo, int nKeyNo, int nKeyboardType)
		{
			foreach (SlpDbField field in m_aFields)
			{
				if (field.m_nFieldId == 0)
				{
					SetValue(dataRow, field.m_nFieldId, nKeyboardNo);
				}
				else if (field.m_nFieldId == 3)
				{
					SetValue(dataRow, field.m_nFieldId, nKeyNo);
				}
				else if (field.m_nType == dbType.dbLongBinary
					|| field.m_nType == dbType.dbText)
				{
					SetValue(dataRow, field.m_nFieldId, "");
				}
				else if (field.m_nType == dbType.dbDate)
				{
					SetValue(dataRow, field.m_nFieldId, DateTime.Now);
				}
				else if (field.m_nFieldId == 4)
				{
					SetValue(dataRow, 4, 3);
				}
				else
				{
					SetValue(dataRow, field.m_nFieldId, 0);
				}
			}
		}

	}
}
