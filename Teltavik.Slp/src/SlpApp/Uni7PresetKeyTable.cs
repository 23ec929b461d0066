/*
 * Defines the database table that holds the keys of Uni7 preset and LCD keyboards. It registers
 * the table's columns and fills DataRows with per-key default values. Row building takes two
 * routes. One copies saved per-key value arrays, the layout CopyRowToArray produces, onto rows
 * that SetDefaults has already filled. The other generates blank item-lookup keys for a range of
 * pages. Each builder stores its finished row in a caller-supplied ArrayList at the row's key
 * number, so that list must already hold enough slots. IsPresetKey, IsSendKey and
 * GetUni7HardKeyIndex share the 9 × 16 hard-key grid constants to decide which key number a grid
 * cell holds.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{
	[Serializable]
	public class Uni7PresetKeyTable : SlpDbTable
	{
		/// <summary>
		/// The LCD page grid holds 20 keys as 4 rows × 5 columns. The self-serve layout holds 12
		/// keys as 3 × 4.
		/// </summary>
		public const int	m_nLcdKeysNum = 20;
		public const int	m_nLcdKeysRows = 4;
		public const int	m_nLcdKeysCols = 5;
		public const int	m_nDefaultPage = 1;
		public const int	m_nLcdKeysPageMaxNum = 98;
		public const int	m_nLcdSelfServeKeysNum = 12;
		public const int	m_nLcdSelfServeKeysRows = 3;
		public const int	m_nLcdSelfServeKeysCols = 4;
		/// <summary>
		/// The hard keyboard is a 9 × 16 grid. GetUni7HardKeyIndex numbers its usable cells 0..83,
		/// and IsSendKey accepts only numbers below m_nHardKeysNum (61).
		/// </summary>
		public const int	m_nHardKeysNum = 61;
		public const int	m_nHardKeysRows = 9;
		public const int	m_nHardKeysCols = 16;
		public const int	m_nHardPresetKeysNum = 23;
		/// <summary>
		/// Part 1 is rows 6..8 from column 0: 3 × 16 = 48 keys, numbered 0..47. Part 2 is rows
		/// 0..5. Columns 11..15 give 6 × 5 = 30 keys (48..77), and column 10 gives 6 more (78..83),
		/// making 36. So 48 + 36 = 84, the per-page key count the preset table type uses in
		/// GetDefaultKeyDataRows.
		/// </summary>
		public const int	m_nValidKeyPart1Col = 0;
		public const int	m_nValidKeyPart1Row = 6;
		public const int	m_nValidKeyPart1Num = 48;
		public const int	m_nValidKeyPart2Col= 11;
		public const int	m_nValidKeyPart2Row = 0;
		public const int	m_nValidKeyPart2Num = 36;
		public const int	m_nUpperDownKeyRowNo = 3;
		public const int	m_nUpperDownKeyColNo = 15;


		/// <summary>
		/// Values of the KeyType column; the item lookup (PLU) key is 1.
		/// </summary>
		public enum KeyType
		{
			KeyTypeItemLookup = 1
		}

		/// <summary>
		/// Values of the UseDefault column.
		/// </summary>
		public enum UseDefault
		{
			UseDefaultFal = 0
		}

		/// <summary>
		/// Values of the DefaultKeySize column, the same numbers as KeySize.
		/// </summary>
		public enum DefaultKeySize
		{
			DefaultKeySizeMedium = KeySize.Medium,
			DefaultKeySizeSmall = KeySize.Small
		}

		/// <summary>
		/// Database versions at which this table changed.
		/// </summary>
		public enum SlpVer
		{
			SlpVerUni7OLESupport = SlpDbVersion.Version453
		}

		/// <summary>
		/// GetPageName appends the page number to this prefix with no separator. m_nMaxPageNameSize
		/// is also the width of the PageName column.
		/// </summary>
		public const string	m_sPageNamePrefix = "Preset Key Page";
		public const int	m_nMaxPageNameSize = 18;

		public Uni7PresetKeyTable()
		{
		}

		// public variables and access functions.
		public override int FieldCnt
		{
			// The numeric value of the END member of the field enum is returned as the column
			// count.
			get { return (int)UNI7_PRESETS_KEY_FIELDS.UNI7_PRESETS_KEY_FIELDS_END; }
		}
		public override long MaxRecNo
		{
			// Upper bound on record numbers. It fits in an int, so the narrowing cast in
			// SetDefaults(long) keeps such values unchanged.
			get { return 99999999; }
		}

		// public functions.
		public override void AddTableFields()
		{
			// Each column is registered with its id from UNI7_PRESETS_KEY_FIELDS. Text columns
			// also take a size: 120 for descriptions, 40 for face names, and m_nMaxPageNameSize
			// for the page name.
			AddField("KeyboardNo", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_NO);
			AddField("KeyboardType", dbType.dbShortInt, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_TYPE);
			AddField("PageNo", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NO);
			AddField("KeyNo", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEY_NO);
			AddField("KeyColor", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR);
			AddField("TextColor", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR);
			AddField("KeySize", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE);
			AddField("KeyType", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEY_TYPE);
			AddField("KeyData", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEY_DATA);
			AddField("Description", dbType.dbText, (int)UNI7_PRESETS_KEY_FIELDS.DESCRIPTION, 120);
			AddField("KeyImageNo", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.KEY_IMAGE_NO);
			AddField("Font", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.FONT);
			AddField("CharSet", dbType.dbByte, (int)UNI7_PRESETS_KEY_FIELDS.CHARSET);
			AddField("FaceName", dbType.dbText, (int)UNI7_PRESETS_KEY_FIELDS.FACENAME, 40);
			AddField("FontStyle", dbType.dbShortInt, (int)UNI7_PRESETS_KEY_FIELDS.FONTSTYLE);
			AddField("UseDefault", dbType.dbByte, (int)UNI7_PRESETS_KEY_FIELDS.USE_DEFAULT);
			AddField("DefaultKeySize", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_SIZE);
			AddField("DefaultFont", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT);
			AddField("DefaultKeyColor", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR);
			AddField("DefaultTextColor", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR);
			AddField("DefaultCharSet", dbType.dbByte, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARSET);
			AddField("DefaultFaceName", dbType.dbText, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FACENAME, 40);
			AddField("DefaultFontStyle", dbType.dbShortInt, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONTSTYLE);
			AddField("PageName", dbType.dbText, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NAME, m_nMaxPageNameSize);
			AddField("Justification", dbType.dbShortInt, (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION);
			AddField("DefaultKeyType", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_TYPE);
			AddField("DefaultKeyData", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_DATA);
			AddField("DefaultDescription", dbType.dbText, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_DESCRIPTION, 120);
			AddField("DefaultKeyImageNo", dbType.dbInteger, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_IMAGE_NO);
			AddField("DefaultJustification", dbType.dbShortInt, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_JUSTIFICATION);
		}

		/// <summary>
		/// Builds one row per non-null value array in the DefaultKbd. SetDefaults fills every
		/// column first, then array entries overwrite it by position. Null entries, and positions
		/// past the array's end, keep the default. Keyboard number and type always come from the
		/// arguments, not from the array. Each row is stored in aKeyRows at its KEY_NO. A later
		/// array with the same key number replaces an earlier one, and a key number not below
		/// aKeyRows.Count makes the ArrayList indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public void GetDefaultKeyDataRows(DataTable tableKbdKey, ArrayList aKeyRows, DefaultKbd kbd, int nKbdNo, int nKeyboardType)
		{
			int nFieldIdx, nKeyNo;
			DataRow rowNew;

			foreach (SlpArrayList aArray in kbd.m_aKbdKeys)
			{
				if (aArray != null)
				{
					rowNew = tableKbdKey.NewRow();
					// Key number 0 is only a default here. The array's KEY_NO entry, when present
					// and non-null, replaces it before it is read back below.
					SetDefaults(rowNew, nKbdNo, 0, nKeyboardType);
					nFieldIdx = 0;
					foreach (SlpDbField field in m_aFields)
					{
						// Position nFieldIdx in the array pairs with the nFieldIdx-th entry of
						// m_aFields, which is the same order CopyRowToArray writes.
						if ((nFieldIdx < aArray.Count) && (aArray[nFieldIdx] != null))
							rowNew[field.m_nColumnIdx] = aArray[nFieldIdx];
						nFieldIdx++;
					}

					// set the KbdNo and KeyboardType.
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_NO, nKbdNo);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_TYPE, nKeyboardType);
					// Preset-table keys are forced to item lookup, whatever type the saved array
					// held.
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_TYPE, (int)KeyType.KeyTypeItemLookup);
					nKeyNo = GetNumericValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_NO);
					aKeyRows[nKeyNo] = rowNew;
				}
			}
			
		}

		/// <summary>
		/// Generates blank keys for pages nStartPage..nEndPage: 84 keys per page for the preset
		/// table type, otherwise m_nLcdKeysNum (20). Two guards return silently and leave aKeyRows
		/// untouched. One is an inverted page range. The other is a list too short for the last
		/// page; for example, LCD pages 0..2 need Count ≥ (2 + 1) × 20 = 60.
		/// </summary>
		public void GetDefaultKeyDataRows(DataTable tableKey, ArrayList aKeyRows, long nKbdNo, int nStartPage, int nEndPage, int nKeyboardType)
		{
			int nKeyNoMaxNum = 0;
			int nKeyNo = 0;

			if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
				nKeyNoMaxNum = 84;
			else
				nKeyNoMaxNum = Uni7PresetKeyTable.m_nLcdKeysNum;

			if (nEndPage < nStartPage)
				return;

			if(aKeyRows.Count < (nEndPage+1)*nKeyNoMaxNum)
				return;

			// Both DESCRIPTION and DEFAULT_DESCRIPTION receive sStr, which stays empty only when
			// nKeyboardType is 1.
			String sStr = "";
			if (nKeyboardType != 1)
				sStr = @"\x145";

			DataRow rowNew;
			for (int nPageNo = nStartPage; nPageNo <= nEndPage; nPageNo++)
			{
				for (int i=0; i<nKeyNoMaxNum; i++)
				{
					nKeyNo = 0;
					rowNew = tableKey.NewRow();
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_NO, (decimal)nKbdNo);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_TYPE, nKeyboardType);
					// Preset-table keys all share page number 99, whatever nPageNo is. Other types
					// keep the loop's page number.
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NO, 99);
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NO, nPageNo);
					// The index is flattened across pages; for example, LCD page 2, key 3 gives 3
					// + 2 × 20 = 43. Uni7PresetsTable.SetKeyNo turns it into the stored key
					// number, which is also the slot used in aKeyRows.
					nKeyNo = Uni7PresetsTable.SetKeyNo(nKeyboardType, (i+(nPageNo*nKeyNoMaxNum)));
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_NO, nKeyNo);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_TYPE, (int)KeyType.KeyTypeItemLookup);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_DATA, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE, (int)KeySize.KeySizeSmall);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_IMAGE_NO, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.FONT, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.CHARSET, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.FACENAME, "");
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR, System.Drawing.Color.White.ToArgb());
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR, 47);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR, 47);
					// Preset-table text colours are System.Drawing ARGB values, while other
					// keyboard types store 11. The DEFAULT_ colour pairs below follow the same
					// split by keyboard type.
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR, System.Drawing.Color.Black.ToArgb());
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR, 11);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DESCRIPTION, sStr);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.USE_DEFAULT, (int)UseDefault.UseDefaultFal);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_SIZE, (int)DefaultKeySize.DefaultKeySizeSmall);
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT, 0);
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT, 14);
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR, System.Drawing.Color.White.ToArgb());
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR, 47);
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR, System.Drawing.Color.Black.ToArgb());
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR, 11);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARSET, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FACENAME, "");
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONTSTYLE, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NAME, "");
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION, (int)KeyTextJustification.Centered);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_TYPE, (int)KeyType.KeyTypeItemLookup);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_DATA, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_DESCRIPTION, sStr);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_IMAGE_NO, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_JUSTIFICATION, (int)KeyTextJustification.Centered);

					// Any row already held at this key number is replaced.
					aKeyRows[nKeyNo] = rowNew;
				}
			}
		}

		/// <summary>
		/// Runs the same page generation as the six-argument overload, with these differences:
		/// descriptions always get sStr, colours are 47 and 11 for every keyboard type, FONTSTYLE
		/// is also set to 0, and nLcdKeyboardType chooses the key sizes.
		/// </summary>
		public void GetDefaultKeyDataRows(DataTable tableKey, ArrayList aKeyRows, long nKbdNo, int nStartPage, int nEndPage, int nKeyboardType, int nLcdKeyboardType)
		{
			int nKeyNoMaxNum = 0;
			int nKeyNo = 0;

			if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
				nKeyNoMaxNum = 84;
			else
				nKeyNoMaxNum = Uni7PresetKeyTable.m_nLcdKeysNum;

			if (nEndPage < nStartPage)
				return;

			if(aKeyRows.Count < (nEndPage+1)*nKeyNoMaxNum)
				return;

			String sStr = @"\x145";

			DataRow rowNew;
			for (int nPageNo = nStartPage; nPageNo <= nEndPage; nPageNo++)
			{
				for (int i=0; i<nKeyNoMaxNum; i++)
				{
					nKeyNo = 0;
					rowNew = tableKey.NewRow();
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_NO, (decimal)nKbdNo);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_TYPE, nKeyboardType);
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NO, 99);
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NO, nPageNo);
					nKeyNo = Uni7PresetsTable.SetKeyNo(nKeyboardType, (i+(nPageNo*nKeyNoMaxNum)));
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_NO, nKeyNo);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_TYPE, (int)KeyType.KeyTypeItemLookup);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_DATA, 0);
					// KEY_SIZE is medium only when nLcdKeyboardType is 1. Both 0 and any other
					// value give small.
					if (nLcdKeyboardType == 0)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE, (int)KeySize.KeySizeSmall);
					else if (nLcdKeyboardType == 1)
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE, (int)KeySize.KeySizeMedium);
					else
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE, (int)KeySize.KeySizeSmall);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_IMAGE_NO, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.FONT, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.CHARSET, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.FACENAME, "");
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.FONTSTYLE, 0);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR, 47);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR, 11);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DESCRIPTION, sStr);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.USE_DEFAULT, (int)UseDefault.UseDefaultFal);
					// DEFAULT_KEY_SIZE uses a wider test: small only for 0, and medium for 1 or
					// any other value. So a value of 2 yields a small key with a medium default
					// size. DEFAULT_FONT is 14 on both branches.
					if (nLcdKeyboardType == 0)
					{
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_SIZE, (int)DefaultKeySize.DefaultKeySizeSmall);
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT, 14);
					}
					else
					{
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_SIZE, (int)DefaultKeySize.DefaultKeySizeMedium);
						SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT, 14);
					}
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR, 47);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR, 11);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARSET, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FACENAME, "");
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONTSTYLE, 0);
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.PAGE_NAME, "");
					SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION, (int)KeyTextJustification.Centered);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_TYPE, (int)KeyType.KeyTypeItemLookup);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_DATA, 0);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_DESCRIPTION, sStr);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_IMAGE_NO, 0);
                    SetValue(rowNew, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_JUSTIFICATION, (int)KeyTextJustification.Centered);

					aKeyRows[nKeyNo] = rowNew;
				}
			}
		}

		/// <summary>
		/// Page numbers are zero-based here. nPageNo 0 forms "Preset Key Page1" and 97 forms
		/// "Preset Key Page98". The formed text is passed to ResourceManage.GetString, and that
		/// call's result is returned.
		/// </summary>
		public static String GetPageName(int nPageNo)
		{
			//note: Preset pages are numbered 1-98.
			String sStr = String.Format("{0}{1}", m_sPageNamePrefix, (nPageNo+1));
			return ResourceManage.GetString(sStr);
		}

		/// <summary>
		/// A cell counts as a preset key only in rows 0..5 and at column 10 or beyond. Within that
		/// band, column 10 is refused for rows of the preset table type, and any cell that
		/// IsSendKey accepts is refused too. IsSendKey returns true for every non-null row of
		/// another keyboard type, so such rows never yield a preset key. Example: a preset-table
		/// row with KEY_NO 60 at row 5, column 11 has hard index 5 × 5 + 0 + 48 = 73 ≠ 60, so it is
		/// a preset key.
		/// </summary>
		public bool IsPresetKey(DataRow row, int nRow, int nCol)
		{
			if ((nRow >= 0) && (nRow < (m_nHardKeysRows - 3))	//This limit is 6
				&& (nCol >= 10)) // The types beginning at column 11 are reserved for hard key designation
			{
				if ((GetNumericValue(row, (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_TYPE) == (int)KeyboardType.Uni7PresetsTableType)
					&& (nCol == 10)
					&& (nRow >= 0) && (nRow <= 5))
					return false;

				//Additionally, if a key is a Hard Key (such as Tare),
				//then we must not designate it as a Preset Key.
				if (IsSendKey(row, nRow, nCol) == true)
				{
					return false;
				}
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Starts from true and narrows only for the preset table type. For that type, the cell's
		/// hard index must equal the row's KEY_NO and lie in 0..60, and column 10 of rows 0..5 is
		/// always false. A null row gives false, and a non-null row of any other keyboard type
		/// gives true. Example: row 6, column 3 maps to index 3, so a preset-table row with KEY_NO
		/// 3 is a send key at that cell.
		/// </summary>
		public bool IsSendKey(DataRow row, int nRow, int nCol)
		{
			bool bRet = true;
			if (row != null)
			{
				int nKeyboardType = GetNumericValue(row, (int) UNI7_PRESETS_KEY_FIELDS.KEYBOARD_TYPE);
				int nKeyNo = GetNumericValue(row, (int) UNI7_PRESETS_KEY_FIELDS.KEY_NO);
				if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
				{
					if ((Uni7PresetKeyTable.GetUni7HardKeyIndex(nRow, nCol) == nKeyNo)
						&& (nKeyNo >= 0)
						&& (nKeyNo < Uni7PresetKeyTable.m_nHardKeysNum))
						bRet = true;
					else
						bRet =  false;
					
					if ((nCol == 10)
						&& (nRow >= 0)
						&& (nRow <= 5))
						bRet = false;
				}
			}
			else
				bRet = false;
			return bRet;
		}

		/// <summary>
		/// Maps a hard-grid cell to a key number. Rows 6 and up count from 0 at 16 per row; for
		/// example, row 7, column 2 gives 1 × 16 + 2 = 18. Rows 0..5 from column 11 count from 48
		/// at 5 per row; for example, row 2, column 13 gives 2 × 5 + 2 + 48 = 60. Column 10 of rows
		/// 0..5 gives 78..83; for example, row 0 gives 84 − 6 = 78. Negative rows, and cells in
		/// rows 0..5 left of column 10, return 84, one past the last valid key. Results stay within
		/// 0..47 only for rows 6..8 with columns 0..15.
		/// </summary>
		public static int GetUni7HardKeyIndex(int nRow, int nCol)
		{
			if (nRow >= Uni7PresetKeyTable.m_nValidKeyPart1Row) 
				return ((nRow - Uni7PresetKeyTable.m_nValidKeyPart1Row) * Uni7PresetKeyTable.m_nHardKeysCols) + nCol;
			else if ((nRow >=0) && (nRow < Uni7PresetKeyTable.m_nValidKeyPart1Row)
				&& (nCol >= Uni7PresetKeyTable.m_nValidKeyPart2Col))
				return (nRow * (Uni7PresetKeyTable.m_nHardKeysCols - Uni7PresetKeyTable.m_nValidKeyPart2Col)) + (nCol - Uni7PresetKeyTable.m_nValidKeyPart2Col) + Uni7PresetKeyTable.m_nValidKeyPart1Num;
			else if ((nRow >=0) && (nRow < Uni7PresetKeyTable.m_nValidKeyPart1Row)
				&& (nCol == 10))
				return 84 - (Uni7PresetKeyTable.m_nValidKeyPart1Row - nRow);
			else
				return 84;
		}

		/// <summary>
		/// Right maps to Far and Centered to Center. Left, and any unrecognised stored value, fall
		/// back to Near.
		/// </summary>
		public StringAlignment GetStringAlignment(DataRow row)
		{
			switch ((KeyTextJustification)GetNumericValue(row, (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION))
			{
				case KeyTextJustification.Centered:
					return StringAlignment.Center;
				case KeyTextJustification.Right:
					return StringAlignment.Far;
				case KeyTextJustification.Left:
				default:
					return StringAlignment.Near;
			}
		}

		/// <summary>
		/// Flattens the row into aArray in m_aFields order, one entry per field. DBNull becomes
		/// null, so the copy path in GetDefaultKeyDataRows keeps defaults at those positions. The
		/// array is cleared first, so an exception part way through leaves it partly filled. In
		/// that case the exception is logged and InternalSoftError is returned instead of OK.
		/// </summary>
		public SlpErrCode CopyRowToArray(SlpArrayList aArray, DataRow dataRow)
		{
			try
			{
				aArray.Clear();
				foreach (SlpDbField field in m_aFields)
				{
					if (dataRow[field.m_nColumnIdx] is System.DBNull)
						aArray.Add(null);
					else if (dataRow[field.m_nColumnIdx] is String)
						aArray.Add((String)dataRow[field.m_nColumnIdx]);
					else
						aArray.Add(dataRow[field.m_nColumnIdx]);
				}
			}
			catch (Exception e)
			{
				theApp.m_EventLog.LogException(e);
				return SlpErrCode.InternalSoftError;
			}
			return SlpErrCode.OK;
		}

		/// <summary>
		/// Narrows the record number to an int and uses key number 0.
		/// </summary>
		public void SetDefaults(DataRow dataRow, long nRecNo, int nKeyboardType)
		{
			SetDefaults(dataRow, (int) nRecNo, 0, nKeyboardType);
		}

		/// <summary>
		/// Gives every field a starting value, tested in this order: keyboard and key numbers come
		/// from the arguments, text and long-binary fields get an empty string, and date fields get
		/// the current time. Per-field defaults come next, and 0 covers anything else. Because the
		/// type tests come first, every text column starts empty, including the descriptions and
		/// page name. KEYBOARD_TYPE falls through to 0, which is why the DefaultKbd overload of
		/// GetDefaultKeyDataRows writes the type afterwards.
		/// </summary>
		public void SetDefaults(DataRow dataRow, int nKeyboardNo, int nKeyNo, int nKeyboardType)
		{
			foreach (SlpDbField field in m_aFields)
			{
				if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.KEYBOARD_NO)
					SetValue(dataRow, field.m_nFieldId, nKeyboardNo);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.KEY_NO)
					SetValue(dataRow, field.m_nFieldId, nKeyNo);
				else if ((field.m_nType == dbType.dbLongBinary) ||
					(field.m_nType == dbType.dbText))
					SetValue(dataRow, field.m_nFieldId, "");
				else if (field.m_nType == dbType.dbDate)
					SetValue(dataRow, field.m_nFieldId, DateTime.Now);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE)
					SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.KEY_SIZE, (int)KeySize.KeySizeSmall);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR)
				{
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR, System.Drawing.Color.White.ToArgb());
					else
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.KEY_COLOR, 47);
				}
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR)
				{
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR, System.Drawing.Color.Black.ToArgb());
					else
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.CHARACTER_COLOR, 11);
				}
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.USE_DEFAULT)
					SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.USE_DEFAULT, (int)UseDefault.UseDefaultFal);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_SIZE)
					SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_SIZE, (int)DefaultKeySize.DefaultKeySizeSmall);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT)
				{
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT, 0);
					else
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_FONT, 3);
				}
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR)
				{
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR, System.Drawing.Color.White.ToArgb());
					else
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_COLOR, 47);
				}
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR)
				{
					if (nKeyboardType == (int)KeyboardType.Uni7PresetsTableType)
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR, System.Drawing.Color.Black.ToArgb());
					else
						SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_CHARACTER_COLOR, 11);
				}
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.KEY_TYPE)
					SetValue(dataRow, field.m_nFieldId, (int)KeyType.KeyTypeItemLookup);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_TYPE)
					SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_KEY_TYPE, (int)KeyType.KeyTypeItemLookup);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION)
					SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION, (int)KeyTextJustification.Centered);
				else if (field.m_nFieldId == (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_JUSTIFICATION)
					SetValue(dataRow, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_JUSTIFICATION, (int)KeyTextJustification.Centered);
				else
					SetValue(dataRow, field.m_nFieldId, 0);
			}
		}

		/// <summary>
		/// Reads only the old version number. Rows from before Version453 get both justification
		/// columns set to Centered in dest. Newer rows, and all other columns, are left unchanged
		/// here.
		/// </summary>
		public override void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
		{
			if (nOldVersion < (int)SlpVer.SlpVerUni7OLESupport)
			{
				SetValue(dest, (int)UNI7_PRESETS_KEY_FIELDS.JUSTIFICATION, (int)KeyTextJustification.Centered);
				SetValue(dest, (int)UNI7_PRESETS_KEY_FIELDS.DEFAULT_JUSTIFICATION, (int)KeyTextJustification.Centered);
			}
		}
	}
}
