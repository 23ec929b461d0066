/*
 * Holds the definition of one setup field: its id and name, a list of selectable values, display
 * and print order, numeric range and edit width, an open-ended array of integer flags, database
 * column details, per-target send-skip switches and three parallel nine-slot lists of import
 * placement numbers. SlpSerialize reads or writes all of this through one versioned archive in a
 * fixed order, and after a load it recomputes the edit width from the maximum value. Every
 * constructor first fills the import lists, which both the pre-111 load path and Copy then index
 * into. FormatValue, GetFlag and the id tests read the stored state to answer display and grouping
 * questions.
 */
#region Using directives

using System;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

#endregion

namespace Teltavik.Slp.Setup {
	/// <summary>
	/// Stored field by field through SlpSerialize; the attribute also marks the class for the .NET
	/// runtime serializers.
	/// </summary>
	[Serializable]
	public class SlpField : ISlpSetupItem {
        public String m_sName = "";
		public int m_nId = 0;
		/// <summary>
		/// Each element must be an SlpFieldValue or a derived type, since GetValue, GetValueString
		/// and Copy iterate it as such; an empty list makes HasValueList false.
		/// </summary>
		public SlpArrayList m_aValues = new SlpArrayList();
		public int m_nSeqNo = 0;					//表示順序
		public int m_nPrintSeqNo = 0;				//印字順序
		public long m_nDefaultValue = 0;
		public long m_nMinValue = -999;
		/// <summary>
		/// Of the two range bounds, only m_nMaxValue feeds ResetEditWidth.
		/// </summary>
		public long m_nMaxValue = 255;
		/// <summary>
		/// ResetEditWidth replaces this after every load unless the type is text, long binary or
		/// decimal, so the stored or default width survives only for those types.
		/// </summary>
		public int m_nEditWidth = 4;				//Sub Department Workのみ数字4桁
		public int m_nDecPtDigits = 0;
		public int m_nSelectId = 0;					//有効な表示設定選択肢ID
		public bool m_bIsEnabled = true;
		public bool m_bIsDisplay = false;
		public bool m_bIsPrint = false;
		public bool m_bIsBcd = false;
		/// <summary>
		/// Null means no flags, and GetFlag then yields 0 for any slot; SetFlag grows the array on
		/// demand.
		/// </summary>
		public int[] m_aFlags = null;
        public String m_sDbName = "";
        /// <summary>
        /// Decides IsNumeric and whether ResetEditWidth applies; archived as an int from version
        /// 102.
        /// </summary>
        public dbType m_nType = dbType.dbNone;
        public bool m_bIsEdit = true;
        public int m_nSize = 0;
        public bool m_bIsButtonStyle = true;
        public bool m_bIsMasking = false;
        public bool m_bIncMinus = false;
        //↓2700Net4Ready インポート時の配置情報
        public SlpArrayList m_nImportSeqNoList = new SlpArrayList();
        public SlpArrayList m_nImportFromList = new SlpArrayList();
        public SlpArrayList m_nImportToList = new SlpArrayList();
        //↑2700Net4Ready インポート時の配置情報
        public bool m_bIsUseForUni3 = true;
        /// <summary>
        /// Keeps its default on archives older than 107, the version where m_nFieldUpdateFlag,
        /// m_bSkipSendNet4 and m_bIsUseForUni3 also begin.
        /// </summary>
        public String m_sFieldsIdNet4 = "0000";
        /// <summary>
        /// フィールド更新フラグ
        /// </summary>
        public int m_nFieldUpdateFlag = 0;
        /// <summary>
        /// Also seeds m_bSkipSendAI when an archive older than 113 is loaded.
        /// </summary>
        public bool m_bSkipSendNet4 = false;
        /// <summary>
        /// フィールドの構成フィールドID
        /// </summary>
        public int m_nConfigFieldId = 0;
        public int m_nNet4KeyShape = 0;
        /// <summary>
        /// These three skip flags are archived from version 113; older loads derive them from flag
        /// slot 1 and m_bSkipSendNet4.
        /// </summary>
        public bool m_bSkipSendUNI7 = false;
        public bool m_bSkipSendNANO = false;
        public bool m_bSkipSendAI = false;
        /// <summary>Flag slots (GetFlag) of a scale config field: slot 0 is its page (ConfigUiPage).</summary>
        public enum MEMBER
        {
            CONTROL_TYPE = 1,
        }
        /// <summary>
        /// The editor that flag slot CONTROL_TYPE names; 0 (a field with no such flag, as the cassette
        /// fields are made) is the numeric box, 1 the hex box of the ROM switch page.
        /// </summary>
        public enum CONTROL_TYPE
        {
            MASKEDIT_NUMERIC = 0,
        }
        /// <summary>
        /// Initial (-1) is the value of a new field and stays distinct from an explicit Disabled.
        /// </summary>
        public enum DisplayCharStringFlag
        {
            Initial = -1,
            Disabled = 0,
            Enabled = 1,
        }
        //2700Net4GraphicRender NoNAモデルで画像表示の対応
        public DisplayCharStringFlag m_nIsDisplayCharString = DisplayCharStringFlag.Initial;
        /// <summary>
        /// Leaves m_aFlags null and the import lists at nine zeros each.
        /// </summary>
        public SlpField() {
            InitCustomPluImportSettings();
        }		
		/// <summary>
		/// Allocates nFlagCnt zeroed slots; a count of 0 gives an empty array, which saves as count
		/// 0 and loads back as null.
		/// </summary>
		public SlpField(int nFlagCnt)	{
            InitCustomPluImportSettings();
            m_aFlags = new int[nFlagCnt];
		}

		/// <summary>
		/// The import lists are filled before Copy, whose import loop copies only as many entries
		/// as both lists hold.
		/// </summary>
		public SlpField(SlpField field)	{
            InitCustomPluImportSettings();
            Copy(field);
		}

        /// <summary>
        /// nFlag picks the concrete value type to clone, as described at Copy(SlpField, int).
        /// </summary>
        public SlpField(SlpField field, int nFlag) {
            InitCustomPluImportSettings();
            Copy(field, nFlag);
        }

		/// <summary>
		/// One routine both writes and reads: the archive's IsLoading decides the direction and
		/// each ref call fills or emits the same member, so this sequence of calls is the stored
		/// layout and must stay identical in both directions. New data has to be appended behind a
		/// new version test so older archives still load; members absent from an older archive keep
		/// their constructor or previous values.
		/// </summary>
		public void SlpSerialize(SlpArchive ar) {
			// 113 is the newest layout; the returned version is compared with each block's
			// threshold below.
			int nVersion = ar.CheckVersion(113);
			// Holders for the single import triple of versions 105 to 110; they stay 0 when the
			// archive is older than 105.
			int nImportSeqNo = 0;
			int nImportFrom = 0;
			int nImportTo = 0;
			ar.SerializeString(ref m_sName);
			ar.SerializeInt32(ref m_nId);
			m_aValues.SlpSerialize(ar);
			ar.SerializeInt32(ref m_nSeqNo);
			// The print order exists only after version 100.
			if(nVersion > 100)
				ar.SerializeInt32(ref m_nPrintSeqNo);
			ar.SerializeInt64(ref m_nDefaultValue);
			ar.SerializeInt64(ref m_nMinValue);
			ar.SerializeInt64(ref m_nMaxValue);
			ar.SerializeInt32(ref m_nEditWidth);
			ar.SerializeInt32(ref m_nDecPtDigits);
			ar.SerializeInt32(ref m_nSelectId);

			int i;
			int nFlagCnt = 0;
			// On load the count comes first and sizes a fresh array, with 0 giving null; on save a
			// null array is written as count 0.
			if(ar.IsLoading()) {
				ar.SerializeInt32(ref nFlagCnt);
				if(nFlagCnt == 0) 
					m_aFlags = null;
				else {
					m_aFlags = new int[nFlagCnt];
				}
			}
			else {
				if(m_aFlags == null) 
					nFlagCnt = 0;
				else
					nFlagCnt = m_aFlags.Length;
				ar.SerializeInt32(ref nFlagCnt);
			}
			// Shared loop: reads into or writes from each slot of the array just sized or
			// measured, and runs zero times when the count is 0.
			for(i = 0;i < nFlagCnt;i++)
				ar.SerializeInt32(ref m_aFlags[i]);

			ar.SerializeBoolean(ref m_bIsEnabled);
			ar.SerializeBoolean(ref m_bIsDisplay);
			ar.SerializeBoolean(ref m_bIsPrint);
			ar.SerializeBoolean(ref m_bIsBcd);
            if(nVersion >= 102)  {
                ar.SerializeString(ref m_sDbName);
                ar.SerializeInt32(ref m_nSize);
                // The enum travels through an int temporary; the cast back happens only on load.
                int nv = (int)m_nType;
                ar.SerializeInt32(ref nv);
                if (ar.IsLoading()) m_nType = (dbType)nv;
            }
            if(nVersion >= 103) ar.SerializeBoolean(ref m_bIsEdit);
            if(nVersion >= 104) ar.SerializeBoolean(ref m_bIsButtonStyle);
			// On load the old single triple lands in the locals and is moved into slot 0 further
			// down; on save these locals are written as 0, the real lists following from version
			// 111.
			if(nVersion >= 105) {
                ar.SerializeInt32(ref nImportSeqNo);
                ar.SerializeInt32(ref nImportFrom);
                ar.SerializeInt32(ref nImportTo);
			}
            if (nVersion >= 106) ar.SerializeBoolean(ref m_bIncMinus);
            if (nVersion >= 107)
            {
                //マスターフラグは後からつけたせないので、以下より前に出来ないです。
                ar.SerializeString(ref m_sFieldsIdNet4);
                ar.SerializeInt32(ref m_nFieldUpdateFlag);
                ar.SerializeBoolean(ref m_bSkipSendNet4);
                ar.SerializeBoolean(ref m_bIsUseForUni3);
            }
            if (nVersion >= 108) ar.SerializeInt32(ref m_nConfigFieldId);
            //2700Net4GraphicRender NoNAモデルで画像表示の対応
            if (nVersion >= 109) ar.SerializeInt32(ref m_nNet4KeyShape);
            // Assigned in both directions; on save it only reassigns the same value.
            if (nVersion >= 110) {
                int nv = (int)m_nIsDisplayCharString;
                ar.SerializeInt32(ref nv);
                m_nIsDisplayCharString = (DisplayCharStringFlag)nv;
            }
            //2700Net4Ready インポート時の配置情報
            if (nVersion >= 111)
            {
                // From 111 each list serializes itself in full.
                m_nImportSeqNoList.SlpSerialize(ar);
                m_nImportFromList.SlpSerialize(ar);
                m_nImportToList.SlpSerialize(ar);
            }
            else
            {
                //2015/10/21、2700Net4とX2の配置が違うので
                //現行配置のImportFormと配置名クリアして
                //当該フィールド配置を2700Net4現行フィールド配置に固定する
                m_nImportSeqNoList[0] = nImportSeqNo;
                m_nImportFromList[0] = nImportFrom;
                m_nImportToList[0] = nImportTo;
            }
            //↑2700Net4Ready インポート時の配置情報
            if (nVersion >= 112) ar.SerializeBoolean(ref m_bIsMasking);
            if (nVersion >= 113)
            {
                ar.SerializeBoolean(ref m_bSkipSendUNI7);
                ar.SerializeBoolean(ref m_bSkipSendNANO);
                ar.SerializeBoolean(ref m_bSkipSendAI);
            }
            else if (ar.IsLoading())
            {
                //新 AA、AI、UNIは設備連動しない場合
                m_bSkipSendUNI7 = GetFlag(1) != 0;
                m_bSkipSendNANO = GetFlag(1) != 0;
                //AAは基本的にAIと一緒の挙動の為、AI設備連動オプションと同じ
                m_bSkipSendAI = m_bSkipSendNet4;
            }

            // Runs only after every member is in place, since it reads m_nType, m_nMaxValue and
            // m_nDecPtDigits.
            if (ar.IsLoading()) ResetEditWidth();

        }
        /// <summary>
        /// Deep copy: each value is rebuilt as an instance of its own runtime type, which therefore
        /// needs a public parameterless constructor, and filled by that value's Copy; the flag
        /// array is cloned rather than shared.
        /// </summary>
        public void Copy(SlpField field) {
            m_sName = field.m_sName;
            m_nId = field.m_nId;
            m_aValues.Clear();
            foreach (SlpFieldValue v in field.m_aValues) {
                SlpFieldValue nv = (SlpFieldValue)Activator.CreateInstance(v.GetType());
                nv.Copy(v);
                m_aValues.Add(nv);
            }
            m_nSeqNo = field.m_nSeqNo;
            m_nPrintSeqNo = field.m_nPrintSeqNo;
            m_nDefaultValue = field.m_nDefaultValue;
            m_nMinValue = field.m_nMinValue;
            m_nMaxValue = field.m_nMaxValue;
            m_nEditWidth = field.m_nEditWidth;
            m_nDecPtDigits = field.m_nDecPtDigits;
            m_nSelectId = field.m_nSelectId;
            if (field.m_aFlags != null)
            {
                m_aFlags = new int[field.m_aFlags.Length];
                for (int i = 0; i < field.m_aFlags.Length; i++)
                {
                    m_aFlags[i] = field.m_aFlags[i];
                }
            }
            else
            {
                m_aFlags = null;
            }
            m_bIsEnabled = field.m_bIsEnabled;
            m_bIsDisplay = field.m_bIsDisplay;
            m_bIsPrint = field.m_bIsPrint;
            m_bIsBcd = field.m_bIsBcd;
            m_bIsEdit = field.m_bIsEdit;
            m_bIsMasking = field.m_bIsMasking;
            m_sDbName = field.m_sDbName;
            m_nType = field.m_nType;
            m_nSize = field.m_nSize;
            m_bIsButtonStyle = field.m_bIsButtonStyle;
            //2700Net4 Ready インポート時の配置情報
            for (int i = 0; i < m_nImportSeqNoList.Count && i < field.m_nImportSeqNoList.Count; i++)
            {
                m_nImportSeqNoList[i] = field.m_nImportSeqNoList[i];
                m_nImportFromList[i] = field.m_nImportFromList[i];
                m_nImportToList[i] = field.m_nImportToList[i];
            }
            //2700Net4 Ready子部門・設定「部門設定入力表示」設定表示文字追加
            m_bIncMinus = field.m_bIncMinus;
            m_sFieldsIdNet4 = field.m_sFieldsIdNet4;
            m_nFieldUpdateFlag = field.m_nFieldUpdateFlag;
            m_bSkipSendNet4 = field.m_bSkipSendNet4;
            m_bIsUseForUni3 = field.m_bIsUseForUni3;
            m_nConfigFieldId = field.m_nConfigFieldId;
            m_nNet4KeyShape = field.m_nNet4KeyShape;
            m_nIsDisplayCharString = field.m_nIsDisplayCharString;
            m_bSkipSendUNI7 = field.m_bSkipSendUNI7;
            m_bSkipSendNANO = field.m_bSkipSendNANO;
            m_bSkipSendAI = field.m_bSkipSendAI;
        }
        /// <summary>
        /// Same as Copy(SlpField) except that nFlag selects the class cloned through its copy
        /// constructor: 1 SlpFieldValue, 2 SlpFontTypeValue, 3 SlpFontValue, 4 SlpOrientValue, 5
        /// SlpFieldTitle. Any other nFlag leaves m_aValues untouched, and the import lists are not
        /// copied here, keeping their current contents.
        /// </summary>
        public void Copy(SlpField field,int nFlag) {
            m_sName = field.m_sName;
            m_nId = field.m_nId;
            if (nFlag == 1) {
                m_aValues.Clear();
                // The loop variable's type casts each element: a derived entry is rebuilt as a
                // plain SlpFieldValue, and an entry of an unrelated type throws
                // InvalidCastException after the list was cleared; the same casting holds in the
                // branches below.
                foreach (SlpFieldValue v in field.m_aValues)
                {
                    SlpFieldValue nv = new SlpFieldValue(v);
                    m_aValues.Add(nv);
                }
            }
            else if (nFlag == 2) {
                m_aValues.Clear();
                foreach (SlpFontTypeValue v in field.m_aValues)
                {
                    SlpFontTypeValue nv = new SlpFontTypeValue(v);
                    m_aValues.Add(nv);
                }
            }
            else if (nFlag == 3)
            {
                m_aValues.Clear();
                foreach (SlpFontValue v in field.m_aValues)
                {
                    SlpFontValue nv = new SlpFontValue(v);
                    m_aValues.Add(nv);
                }
            }
            else if (nFlag == 4)
            {
                m_aValues.Clear();
                foreach (SlpOrientValue v in field.m_aValues)
                {
                    SlpOrientValue nv = new SlpOrientValue(v);
                    m_aValues.Add(nv);
                }
            }
            else if (nFlag == 5)
            {
                m_aValues.Clear();
                foreach (SlpFieldTitle v in field.m_aValues)
                {
                    SlpFieldTitle nv = new SlpFieldTitle(v);
                    m_aValues.Add(nv);
                }
            }
            m_nSeqNo = field.m_nSeqNo;
            m_nPrintSeqNo = field.m_nPrintSeqNo;
            m_nDefaultValue = field.m_nDefaultValue;
            m_nMinValue = field.m_nMinValue;
            m_nMaxValue = field.m_nMaxValue;
            m_nEditWidth = field.m_nEditWidth;
            m_nDecPtDigits = field.m_nDecPtDigits;
            m_nSelectId = field.m_nSelectId;
            if (field.m_aFlags != null) {
                m_aFlags = new int[field.m_aFlags.Length];
                for (int i = 0; i < field.m_aFlags.Length; i++) {
                    m_aFlags[i] = field.m_aFlags[i];
                }
            }
            else {
                m_aFlags = null;
            }
            m_bIsEnabled = field.m_bIsEnabled;
            m_bIsDisplay = field.m_bIsDisplay;
            m_bIsPrint = field.m_bIsPrint;
            m_bIsBcd = field.m_bIsBcd;
            m_bIsEdit = field.m_bIsEdit;
            m_bIsMasking = field.m_bIsMasking;
            m_sDbName = field.m_sDbName;
            m_nType = field.m_nType;
            m_nSize = field.m_nSize;
            m_bIncMinus = field.m_bIncMinus;

            m_bIsButtonStyle = field.m_bIsButtonStyle;
            //NET4インポートのため追加
            m_sFieldsIdNet4 = field.m_sFieldsIdNet4; 
            m_nFieldUpdateFlag = field.m_nFieldUpdateFlag;
            m_bSkipSendNet4 = field.m_bSkipSendNet4;
            m_bIsUseForUni3 = field.m_bIsUseForUni3;
            m_nConfigFieldId = field.m_nConfigFieldId;
            m_nNet4KeyShape = field.m_nNet4KeyShape;
            m_nIsDisplayCharString = field.m_nIsDisplayCharString;
            m_bSkipSendUNI7 = field.m_bSkipSendUNI7;
            m_bSkipSendNANO = field.m_bSkipSendNANO;
            m_bSkipSendAI = field.m_bSkipSendAI;
        }
        /// <summary>
        /// True only for byte, integer, long and single; every other dbType, decimal included,
        /// counts as non-numeric.
        /// </summary>
        public bool IsNumeric   {
            get   {
                switch(m_nType) {
                case dbType.dbByte:
                case dbType.dbInteger:
                case dbType.dbLong:
                case dbType.dbSingle:
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Field id 89 reports no value list when the country version is Taiwan and an SR2000 or
        /// IPEMZ model is present, even with stored values, so FormatValue then formats it as a
        /// number.
        /// </summary>
        public bool HasValueList {
            get {
                if (m_nId == 89)
                {
                    if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                    {
                        if (SlpApp.theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SR2000) ||
                            SlpApp.theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.IPEMZ))
                        {
                            return false;
                        }
                    }
                }
                return m_aValues != null && m_aValues.Count > 0;
            }
        }
        /// <summary>
        /// Returns the name of the first value whose m_nValue matches; with no match, say 7, it
        /// returns "7".
        /// </summary>
        public String GetValueString(int nValue) {
            foreach(SlpFieldValue val in m_aValues) {
                if(val.m_nValue == nValue)
                    return val.m_sName;
            }
            return nValue.ToString();
        }
        /// <summary>
        /// Same first-match search as GetValueString, returning the entry itself, or null when
        /// nothing matches.
        /// </summary>
        public SlpFieldValue GetValue(int nValue) {
            foreach(SlpFieldValue val in m_aValues) {
                if(val.m_nValue == nValue)
                    return val;
            }
            return null;
        }
        /// <summary>
        /// A null array and an index at or beyond the length both return 0, so a missing slot reads
        /// the same as a stored zero.
        /// </summary>
        public int GetFlag(int nFlagIdx) {
            if(m_aFlags == null || nFlagIdx >= m_aFlags.Length)
                return 0;
            return m_aFlags[nFlagIdx];
        }
        /// <summary>
        /// Grows the array to nFlagIdx + 1 when needed, keeping existing slots and zero-filling the
        /// gap; it never shrinks. Example: SetFlag(3, 7) on a null array first makes int[3], then
        /// since 3 &gt;= 3 replaces it with int[4] holding 0, 0, 0, 7.
        /// </summary>
        public void SetFlag(int nFlagIdx,int nValue) {
            if(m_aFlags == null) 
                m_aFlags = new int[nFlagIdx];
            if (nFlagIdx >= m_aFlags.Length)
            {
                int i;
                int[] newBuf = new int[nFlagIdx + 1];

                for (i = 0; i < nFlagIdx; i++)
                {
                    if (i < m_aFlags.Length)
                    {
                        newBuf[i] = m_aFlags[i];
                    }
                    else
                    {
                        newBuf[i] = 0;
                    }
                }
                m_aFlags = newBuf;
            }
			m_aFlags[nFlagIdx] = nValue;
		}
		/// <summary>
		/// A value list, when HasValueList allows it, takes precedence; otherwise the number is
		/// converted using m_nDecPtDigits.
		/// </summary>
		public String FormatValue(int nValue) {
			if(HasValueList)
				return GetValueString(nValue);
			return SlpConvert.Int2String(nValue,m_nDecPtDigits);
		}
		/// <summary>
		/// Sets the width to the digit count of m_nMaxValue, plus one when m_nDecPtDigits is
		/// positive. Example: 255 passes the thresholds 10 and 100 but not 1000, giving 3, or 4
		/// with decimals. Values below 10, negatives included, give 1, and m_nMinValue is not
		/// measured.
		/// </summary>
		public void ResetEditWidth() {
            switch(m_nType) {
            case dbType.dbText:
            case dbType.dbLongBinary:
            case dbType.dbDecimal:
                break;
            default:
                int nWid;
                long digit_exponent = 10;
                long value = m_nMaxValue;
                nWid = 1;
                while (value >= digit_exponent)
                {
                    digit_exponent *= 10;
                    nWid += 1;
                }
                if (m_nDecPtDigits > 0) nWid += 1;
                m_nEditWidth = nWid;
                break;
            }
        }
        #region WPL関連
        /// <summary>
        /// Looks only at m_nId: true for 4, 5, 8, 44, 45, 46 and 56.
        /// </summary>
        public bool IsWPLDeliveryFields()
        {
            switch (m_nId)
            {
                case 4:
                case 5:
                case 8:
                case 44:
                case 45:
                case 46:
                case 56:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Holds every id of IsWPLGroupPriceMasterFields plus 4, 8, 18, 44, 45, 56, 84, 85, 86, 145
        /// and 146.
        /// </summary>
        public bool IsWPLPriceMasterFields()
        {
            switch (m_nId)
            {
                case 2:
                case 3:
                case 4:
                case 6:
                case 8:
                case 16:
                case 17:
                case 18:
                case 32:
                case 42:
                case 44:
                case 45:
                case 47:
                case 53:
                case 54:
                case 56:
                case 62:
                case 64:
                case 66:
                case 69:
                case 70:
                case 83:
                case 84:
                case 85:
                case 86:
                case 89:
                case 92:
                case 140:
                case 141:
                case 142:
                case 143:
                case 144:
                case 145:
                case 146:
                case 183:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A subset of IsWPLPriceMasterFields, again decided by m_nId alone.
        /// </summary>
        public bool IsWPLGroupPriceMasterFields()
        {
            switch (m_nId)
            {
                case 2:
                case 3:
                case 6:
                case 16:
                case 17:
                case 32:
                case 42:
                case 47:
                case 53:
                case 54:
                case 62:
                case 64:
                case 66:
                case 69:
                case 70:
                case 83:
                case 89:
                case 92:
                case 140:
                case 141:
                case 142:
                case 143:
                case 144:
                case 183:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The id sets overlap: 0, 36, 38, 43, 55 and 79 also appear in IsInPriceMaster, and 84, 85
        /// and 86 in IsWPLPriceMasterFields.
        /// </summary>
        public bool IsWPL5000GeneralFields()
        {
            switch (m_nId)
            {
                case 0:
                case 20:
                case 21:
                case 36:
                case 38:
                case 43:
                case 55:
                case 59:
                case 60:
                case 67:
                case 73:
                case 78:
                case 79:
                case 80:
                case 81:
                case 82:
                case 84:
                case 85:
                case 86:
                case 87:
                case 88:
                case 106:
                case 107:
                case 108:
                case 109:
                case 110:
                case 111:
                case 112:
                case 113:
                case 114:
                case 115:
                case 116:
                case 130:
                case 131:
                case 132:
                case 133:
                case 134:
                case 135:
                case 136:
                case 138:
                case 139:
                case 147:
                case 148:
                case 149:
                case 150:
                case 151:
                case 152:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Separate from the WPL lists; it includes ids absent from IsWPLPriceMasterFields, such as
        /// 1 and 11.
        /// </summary>
        public bool IsInPriceMaster()
        {
            switch (m_nId)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 6:
                case 11:
                case 14:
                case 16:
                case 17:
                case 26:
                case 29:
                case 30:
                case 31:
                case 32:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 42:
                case 43:
                case 47:
                case 53:
                case 54:
                case 55:
                case 61:
                case 62:
                case 63:
                case 64:
                case 66:
                case 69:
                case 70:
                case 74:
                case 75:
                case 76:
                case 77:
                case 79:
                case 83:
                case 89:
                case 91:
                case 92:
                case 93:
                case 98:
                case 176:
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Resets all three lists to exactly nine zero entries, keeping them parallel and
        /// discarding any loaded placement data; constructors call it first so the slot-0 writes in
        /// SlpSerialize and Copy's per-index loop find entries.
        /// </summary>
        public void InitCustomPluImportSettings()
        {
            m_nImportSeqNoList.Clear();
            m_nImportFromList.Clear();
            m_nImportToList.Clear();
            for (int i = 0; i < 9; i++)
            {
                //0初期化
                m_nImportSeqNoList.Add(0);
                m_nImportFromList.Add(0);
                m_nImportToList.Add(0);
            }
        }

        #endregion
    }
}
