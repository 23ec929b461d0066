/*
 * Holds the saved settings for importing PLU data from CSV, and the price rounding policies.
 * SlpSetupPluImport stores delimiter and format flags plus the column positions of the Cmd, Zone,
 * ZoneFlag, PriceMaster and description columns. SlpSerialize reads and writes these in blocks
 * gated by version, and the GetXxxField methods turn each position into a temporary SlpField whose
 * import lists are indexed by m_nNo - 1. A position value of zero means unset, which makes the
 * matching getter return null. SlpPricePolicy holds an ordered list of SlpPricePolicyRule and
 * rewrites a price's trailing digits using the first rule that matches, limited by its scope and
 * the sales mode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.Setup
{
    // ==================================================
    //  CLASS : SlpSetupPluImport
    //  Import CSV に対する設定
    //          オブジェクトは List　で管理
    //          更に 各項目配列に順不同で対応付け
    //          設定を永続化する
    // 注意：　ローカル環境 / Server全体（＋複数ラインの場合は共有ネットワークパス）用に
    //        ２種類の設定が存在する
    //         前者のクラスはこのインスタンスをそのまま利用出来る
    //         後者はさらに　CsvDefImportSetting から GetSlpField　経由で値をセットする
    // ==================================================
    [Serializable()]
    public class SlpSetupPluImport : ISlpSetupItem
    {
        /// <summary>
        /// Not serialized, and only read by the IsLog properties below, so it has to be set in code
        /// after loading.
        /// </summary>
        public EventLogLevel    m_nEventLogLevel    = 0;
        public string           m_sPluSplit         = ""; // Split string for PLU
        public string           m_sDataSplit        = ","; // デフォルト値はカンマ
        public bool             m_bIncludeTitle      = false; // default value
        public bool             m_bUseQuotation      = false; // default value
        public bool             m_bIncludeDecimal    = false; // default value
        public bool             m_bSkipFirstLine     = false; // default value no skip first line
        /// <summary>
        /// Selects which position fields count. When true, the getters check only the SeqNo value;
        /// when false, they need both From and To to be non-zero. The pre-105 archive load also
        /// uses it to decide which columns to write.
        /// </summary>
        public bool             m_bFixLocation       = true; // default value

        //価格診断
        public int m_nCmdSeqNo = 0;        // Index CSV No
        /// <summary>
        /// Each SeqNo/From/To triple here (Cmd, Zone, ZoneFlag, PriceMaster) locates one column,
        /// and zero in the field the current mode checks makes its getter return null.
        /// </summary>
        public int m_nCmdImportFrom = 0;   // Index CSV の From
        public int m_nCmdImportTo = 0;     // Index CSV の To
        public int m_nZoneSeqNo = 0;        // Index CSV No
        public int m_nZoneImportFrom = 0;   // Index CSV の From
        public int m_nZoneImportTo = 0;     // Index CSV の To
        public int m_nZoneFlagSeqNo = 0;        // Index CSV No
        public int m_nZoneFlagImportFrom = 0;   // Index CSV の From
        public int m_nZoneFlagImportTo = 0;     // Index CSV の To
        public int m_nPriceMasterSeqNo = 0;        // Index CSV No
        public int m_nPriceMasterImportFrom = 0;   // Index CSV の From
        public int m_nPriceMasterImportTo = 0;     // Index CSV の To

        // 説明文フィールドの番号、From,To 配列
        public const int  m_nNoDescFields        = 19;
        /// <summary>
        /// The constructor replaces these size-4 arrays with arrays of m_nNoDescFields (19)
        /// entries, which is the bound that SlpSerialize and GetDescField index against.
        /// </summary>
        public int[]        m_anDescSeqNo       = new int[4];
        public int[]        m_anDescFrom        = new int[4];
        public int[]        m_anDescTo          = new int[4];

        public bool         m_bDescUpdateFields  = false; // default value

        //文言取込み機能新規
        public string       m_sSalesModeValue     = "";   // 業務名：「不定貫データ」で取込むための文字列
        public string       m_sSaleModeDelFlag    = "";   // 業務名：削除フラグ」で取込むための文字列
        /// <summary>
        /// 1-based import number. Every write into an SlpField import list uses m_nNo - 1, so it
        /// must be at least 1 and inside those lists. CreatePluImportDef assigns values from 1 to
        /// 9.
        /// </summary>
        public int          m_nNo                 = 1;    // Plu Import CSV No
        public string       m_sName               = "";   // Plu Import CSV 名
        //分離陳列機能
        public string       m_sOpenPriceValue     = "";   // 業務名：「オープン値札」で取込むための文字列
        #region "Constructor"
        public SlpSetupPluImport()
        {
            // Sizes all three description arrays to 19 and zeros them, so every description slot
            // starts unset.
            m_anDescSeqNo = new int[m_nNoDescFields];
            m_anDescFrom = new int[m_nNoDescFields];
            m_anDescTo = new int[m_nNoDescFields];
            for (int i = 0; i < m_nNoDescFields; i++) { 
                m_anDescSeqNo[i]    = 0;
                m_anDescFrom[i]     = 0;
                m_anDescTo [i]      = 0;
            }
        }
        #endregion

        #region  "Serialization"
        // SlpSetupPluImport Version 100
        // SlpSetupPluImport Version 105
        // SlpSetupPluImport Version 106
        // SlpSetupPluImport Version 107
        // SlpSetupPluImport Version 108
        // SlpSetupPluImport Version 109
        // SlpSetupPluImport Version 110
        // SlpSetupPluImport Version 111
        public void SlpSerialize( SlpArchive ar )
        {
            // The version that CheckVersion returns gates each later block. An archive older than
            // a block's version skips it, and those fields keep their current values, for example
            // the field defaults.
            int nVersion = ar.CheckVersion( 112 );

            // These six values are present in every version, so they must stay first and in this
            // order.
            ar.SerializeBoolean( ref m_bIncludeTitle );
            ar.SerializeBoolean( ref m_bUseQuotation );
            ar.SerializeBoolean( ref m_bIncludeDecimal );
            ar.SerializeString( ref m_sPluSplit );
            ar.SerializeString( ref m_sDataSplit );
            ar.SerializeBoolean( ref m_bFixLocation );

            if (nVersion >= 105) {
                ar.SerializeInt32(ref m_nCmdSeqNo);
                ar.SerializeInt32(ref m_nCmdImportFrom);
                ar.SerializeInt32(ref m_nCmdImportTo);

                // The count is written as 19 and then replaced by the stored count when loading.
                // With 21 stored triples, slots 0-18 are filled and the last 2 are read into a
                // dummy and dropped. With 10 stored triples, slots 10-18 keep their current
                // values.
                int i, nCount = m_nNoDescFields;
                ar.SerializeInt32(ref nCount);
                for (i = 0; (i < nCount) && (i < m_nNoDescFields); i++) {
                    ar.SerializeInt32(ref m_anDescSeqNo[i]);
                    ar.SerializeInt32(ref m_anDescFrom[i]);
                    ar.SerializeInt32(ref m_anDescTo[i]);
                }
                // Consumes surplus triples from an archive with more than 19 entries, so the reads
                // that follow stay aligned.
                for (; i < nCount; i++) {
                    int nDmy = 0;
                    ar.SerializeInt32(ref nDmy);
                    ar.SerializeInt32(ref nDmy);
                    ar.SerializeInt32(ref nDmy);
                }
            }
            else {
                // 設定変更から 489.0.26 までは以下で取込み
                SlpArrayList aSetupPluMappings = new SlpArrayList();
                // Archives before version 105 hold a list of mappings, read here as [0] = field
                // ID, [1] = sequence number, [2] = From, [3] = To. The values go straight into the
                // global PLU field with that ID at slot m_nNo - 1. Because m_nNo is only stored
                // from version 111, it still has its current value (1 by default) at this point.
                aSetupPluMappings.SlpSerialize(ar);
                foreach (SlpArrayList anMap in aSetupPluMappings) {
                    // オブジェクト等を直接検索
                    SlpField slp = SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(
                                                                 Convert.ToInt32(anMap[0]));
                    // IDs that GetSlpField returns null for are skipped silently.
                    if (slp != null) {
                        if (m_bFixLocation) {
                            slp.m_nImportSeqNoList[m_nNo - 1] = Convert.ToInt32(anMap[1]);
                        } else {
                            slp.m_nImportFromList[m_nNo - 1] = Convert.ToInt32(anMap[2]);
                            slp.m_nImportToList[m_nNo - 1] = Convert.ToInt32(anMap[3]);
                        }
                    }
                }
            }

            // 先頭行をスキップ
            if (nVersion >= 106) {
                // Archives older than 106 leave m_bSkipFirstLine at its current value (false by
                // default).
                ar.SerializeBoolean(ref m_bSkipFirstLine);
            }
            if (nVersion >= 107) {
                ar.SerializeBoolean(ref m_bDescUpdateFields); 
                // Sales Mode 文字列追加
                ar.SerializeString(ref m_sSalesModeValue);
            }
            // 削除フラグ文字列追加
            if (nVersion >= 108) 
            {
                ar.SerializeString(ref m_sSaleModeDelFlag);
            }

            //価格診断 追加
            if (nVersion >= 109) {
                ar.SerializeInt32(ref m_nZoneSeqNo);
                ar.SerializeInt32(ref m_nZoneImportFrom);
                ar.SerializeInt32(ref m_nZoneImportTo);
            }
            //価格診断(ZoneFlag)
            if (nVersion >= 110) {
                ar.SerializeInt32(ref m_nZoneFlagSeqNo);
                ar.SerializeInt32(ref m_nZoneFlagImportFrom);
                ar.SerializeInt32(ref m_nZoneFlagImportTo);
            }
            // 文言取込機能　追加
            if (nVersion >= 111) {
                // Older archives keep m_nNo at its current value and so map to slot 0.
                ar.SerializeInt32(ref m_nNo);
                ar.SerializeString(ref m_sName);
                ar.SerializeString(ref m_sOpenPriceValue);
            }
            //価格診断(PriceMaster)
            if (nVersion >= 112){
                ar.SerializeInt32(ref m_nPriceMasterSeqNo);
                ar.SerializeInt32(ref m_nPriceMasterImportFrom);
                ar.SerializeInt32(ref m_nPriceMasterImportTo);
            }
        }
        #endregion

        #region Properties
        //-----------------------------------------------------
        //	IsLogDetails
        //		ログかる種別が詳細ログのみか
        //-----------------------------------------------------
        //	Return values:
        //		bool : 詳細ログの場合は true
        //-----------------------------------------------------
        public bool IsLogDetails 
        {
            get {
                // True only when the event log is enabled and the level is detail or debug.
                return ( SlpApp.theApp.m_EventLog.m_bIsEnabled && 
                        ( m_nEventLogLevel == EventLogLevel.detail || 
                          m_nEventLogLevel == EventLogLevel.debug )) ? true : false;
            }
        }

        //-----------------------------------------------------
        //	IsLogSummary
        //		ログかる種別が簡易ログ以上か
        //-----------------------------------------------------
        //	Return values:
        //		bool : false(詳細ログ) / true (簡易ログ以上)
        //-----------------------------------------------------
        public bool IsLogSummary
        {
            get {
                // Like IsLogDetails, but consise also counts.
                return ( SlpApp.theApp.m_EventLog.m_bIsEnabled && 
                        ( m_nEventLogLevel == EventLogLevel.detail || 
                          m_nEventLogLevel == EventLogLevel.consise || 
                          m_nEventLogLevel == EventLogLevel.debug )) ? true : false;
            }
        }

        //-----------------------------------------------------
        //	IsLogDebug
        //		ログかる種別がDugか
        //-----------------------------------------------------
        //	Return values:
        //		bool : Debug の場合は true
        //-----------------------------------------------------
        public bool IsLogDebug
        {
            get {
                return ( SlpApp.theApp.m_EventLog.m_bIsEnabled && 
                         m_nEventLogLevel == EventLogLevel.debug ) ? true : false;
            }
        }
        #endregion

        #region "GetField"
        //-----------------------------------------------------
        //	GetCmdField
        //		Cmd用 の SlpField オブジェクトを作る
        //-----------------------------------------------------
        //	Return values:
        //		SlpField                : 作られたインスタンス 
        //-----------------------------------------------------
        public SlpField GetCmdField()
        {
            // Returns null when the column is unset in the current mode, so callers must check.
            // Example: with m_bFixLocation false, From 3 and To 0 gives null. The { [m_nNo - 1] =
            // ... } initializers assign through the indexers of the lists the new SlpField already
            // holds, so only this import's slot is set.
            if (m_bFixLocation && m_nCmdSeqNo == 0) { return null; }
            if (!m_bFixLocation && (m_nCmdImportFrom == 0 || m_nCmdImportTo == 0)) { return null; }

            // ここはただ使い回しているだけなので ID -1 にする
            SlpField aNewField = new SlpField()
            {
                m_nId = -1,
                m_sName = SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag,
                m_nImportSeqNoList = { [m_nNo - 1] = m_nCmdSeqNo },
                m_nImportFromList = { [m_nNo - 1] = m_nCmdImportFrom },
                m_nImportToList = { [m_nNo - 1] = m_nCmdImportTo }
            };
            return aNewField;
        }

        //-----------------------------------------------------
        //	GetPriceZoneField
        //		Zone用 の SlpField オブジェクトを作る
        //-----------------------------------------------------
        //	Return values:
        //		SlpField                : 作られたインスタンス 
        //-----------------------------------------------------
        public SlpField GetPriceZoneField()
        {
            // Same pattern as GetCmdField, using the Zone triple, ID -2 and the general settings'
            // zone tag as the name.
            if (m_bFixLocation && m_nZoneSeqNo == 0) { return null; }
            if (!m_bFixLocation && (m_nZoneImportFrom == 0 || m_nZoneImportTo == 0)) { return null; }

            // ここはただ使い回しているだけなので ID -2 にする
            SlpField aNewField = new SlpField()
            {
                m_nId = -2,
                m_sName = SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportZoneTag,
                m_nImportSeqNoList = { [m_nNo - 1] = m_nZoneSeqNo },
                m_nImportFromList = { [m_nNo - 1] = m_nZoneImportFrom },
                m_nImportToList = { [m_nNo - 1] = m_nZoneImportTo }
            };
            return aNewField;
        }

        //-----------------------------------------------------
        //	GetPriceZoneFlagField
        //		ZoneFlag用 の SlpField オブジェクトを作る
        //-----------------------------------------------------
        //	Return values:
        //		SlpField                : 作られたインスタンス 
        //-----------------------------------------------------
        public SlpField GetPriceZoneFlagField()
        {
            // Same pattern, using the ZoneFlag triple and ID -3.
            if (m_bFixLocation && m_nZoneFlagSeqNo == 0) { return null; }
            if (!m_bFixLocation && (m_nZoneFlagImportFrom == 0 || m_nZoneFlagImportTo == 0)) { return null; }

            // ここはただ使い回しているだけなので ID -3 にする
            SlpField aNewField = new SlpField()
            {
                m_nId = -3,
                m_sName = SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportZoneFlagTag,
                m_nImportSeqNoList = { [m_nNo - 1] = m_nZoneFlagSeqNo },
                m_nImportFromList = { [m_nNo - 1] = m_nZoneFlagImportFrom },
                m_nImportToList = { [m_nNo - 1] = m_nZoneFlagImportTo }
            };
            return aNewField;
        }

        //-----------------------------------------------------
        //	GetPriceMasterField
        //		PriceMaster用 の SlpField オブジェクトを作る
        //-----------------------------------------------------
        //	Return values:
        //		SlpField                : 作られたインスタンス 
        //-----------------------------------------------------
        public SlpField GetPriceMasterField()
        {
            // Same pattern with ID -4. The name is a fixed literal rather than a tag taken from
            // the general settings.
            if(m_bFixLocation && m_nPriceMasterSeqNo == 0) {return null;}
            if(!m_bFixLocation && (m_nPriceMasterImportFrom == 0 || m_nPriceMasterImportTo == 0)) { return null; }

            // ここはただ使い回しているだけなので ID -4 にする
            SlpField aNewField = new SlpField()
            {
                m_nId = -4,
                m_sName = "PriceMaster",
                m_nImportSeqNoList = { [m_nNo - 1] = m_nPriceMasterSeqNo },
                m_nImportFromList = { [m_nNo - 1] = m_nPriceMasterImportFrom },
                m_nImportToList = { [m_nNo - 1] = m_nPriceMasterImportTo }
            };
            return aNewField;
        }

        //-----------------------------------------------------
        //	GetDescField
        //		指定された説明文フィールドの設定を
        //      新しく作るフィールドに設定する
        // 戻り値　descSlp.m_nFileIdxSeqNo とかで利用
        //-----------------------------------------------------
        //	parameters:
        //      nIdx         : 取り出す説明文フィールドの番号 (aDescSeqNo[] の配列添え字)
        //	Return values:
        //		SlpField : 作られたインスタンス
        //-----------------------------------------------------
        public SlpField GetDescField(int nIdx)
        {
            // Indexes at or above 19 return null. After that, the usual zero-means-unset test is
            // applied to slot nIdx.
            if (nIdx >= m_nNoDescFields) return null;
            if (m_bFixLocation && m_anDescSeqNo[nIdx] == 0) { return null;}
            if (!m_bFixLocation && (m_anDescFrom[nIdx] == 0 || m_anDescTo[nIdx] == 0)) { return null; }

            // Field 94 only supplies the base name. The result is its name followed by nIdx + 2,
            // or "Description" plus that number if it is absent. Example: nIdx 0 gives ID -5 and
            // suffix 2, and nIdx 18 gives ID -23 and suffix 20, so no ID overlaps -1 to -4.
            SlpField templateSlpField = SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(94);    // 94 = PLU Param 1
            SlpField aNewField = new SlpField();
            aNewField.m_nId = ( -5 ) - nIdx;            // アップ後は -5 ( -Desc(Idx=0) ) , -6 ( -5 - Idx=1 ) と続く
            if (templateSlpField != null) {
                aNewField.m_sName = templateSlpField.m_sName + Convert.ToString((nIdx+2));
            }
            else {
                aNewField.m_sName = "Description" + Convert.ToString((nIdx + 2));
            }

            // Written by index into the lists of the new field, so only this import's slot carries
            // the description position.
            aNewField.m_nImportSeqNoList[m_nNo-1] = m_anDescSeqNo[nIdx];
            aNewField.m_nImportFromList [m_nNo-1] = m_anDescFrom [nIdx];
            aNewField.m_nImportToList   [m_nNo-1] = m_anDescTo   [nIdx];
            return aNewField;
        }
        #endregion GetField
    }

    // ==================================================
    //  CLASS : SlpPricePolicyRule
    //  値切り下げ規則のひとつ
    // ==================================================
    [Serializable()]
    public class SlpPricePolicyRule : ISlpSetupItem
    {
        /// <summary>
        /// A rule looks at the last m_nNumDigits decimal digits of a price. If they fall in
        /// Start..End (a range that wraps when End &lt; Start), they are replaced with
        /// m_nNewDigits.
        /// </summary>
        public int  m_nNumDigits   = 1;
        public int  m_nStartDigits = 0;
        public int  m_nEndDigits   = 0;
        public int  m_nNewDigits   = 0;

        // Default Constructor
        public SlpPricePolicyRule()
        {
        }

        /// <summary>
        /// Copy constructor used by SlpPricePolicy.Copy to duplicate each rule.
        /// </summary>
        public SlpPricePolicyRule(SlpPricePolicyRule src)
        {
            Copy(src);
        }

        public void SlpSerialize( SlpArchive ar )
        {
            // The returned version is not used, so all four values are always read and written in
            // this fixed order.
            ar.CheckVersion( 100 );
            ar.SerializeInt32(ref m_nNumDigits);
            ar.SerializeInt32(ref m_nStartDigits);
            ar.SerializeInt32(ref m_nEndDigits);
            ar.SerializeInt32(ref m_nNewDigits);
        }

        public void Copy(SlpPricePolicyRule src)
        {
            m_nNumDigits    = src.m_nNumDigits;
            m_nStartDigits  = src.m_nStartDigits;
            m_nEndDigits    = src.m_nEndDigits;
            m_nNewDigits    = src.m_nNewDigits;
        }

        public String RuleText
        {
            get
            {
                return String.Format(Teltavik.Slp.Resource.ResourceManage.GetString("TitlePricePolicyRule"), m_nNewDigits, m_nNumDigits, m_nStartDigits, m_nEndDigits); 
                    // "新価格の少数桁数：{0}; 有効桁数: {1}; {2} から {3} まで"; 
            }
        }

    }

    // ==================================================
    //  CLASS : SlpPricePolicy
    //  値切り下げ規則セットのひとつ
    // ==================================================
    [Serializable()]
    public class SlpPricePolicy : ISlpSetupItem
    {
        public String                   m_sPolicyName   = "";
        public SlpPricePolicyScope      m_nRoundingScope = SlpPricePolicyScope.All ;
        public SlpArrayList             m_aPolicyRules  = new SlpArrayList();  // SlpPricePolicyRule を入れる ArrayList

        // Default Constructor
        public SlpPricePolicy()
        {
        }

        public void SlpSerialize( SlpArchive ar )
        {
            ar.CheckVersion( 100 );
            ar.SerializeString(ref m_sPolicyName);
            // The archive handles Int32, so the scope passes through an int. On load, the value
            // read is cast back to the enum.
            int mode = (int)m_nRoundingScope;
            ar.SerializeInt32(ref mode);
            m_nRoundingScope = (SlpPricePolicyScope)mode;
            m_aPolicyRules.SlpSerialize(ar);
        }

        public void Copy(SlpPricePolicy src)
        {
            m_sPolicyName = src.m_sPolicyName; 
            m_nRoundingScope = src.m_nRoundingScope;
            // Deep copy: each rule is rebuilt with the copy constructor, so editing this policy's
            // rules leaves src unchanged.
            m_aPolicyRules.Clear();
            foreach (SlpPricePolicyRule rule in src.m_aPolicyRules)
            {
                m_aPolicyRules.Add( new SlpPricePolicyRule( rule ));
            }
        }

        //-----------------------------------------------------
        // 単価データ（オーバーロード）内の単価が、条件に適合するか判定し、適合する場合は 
        // 適応する規則に従って単価値を書き変えて 戻り値に返す
        // parameters :
        //          int nOldPrice   
        //          int nSalesMode
        //-----------------------------------------------------
        public int RoundPrice(int nOldPrice, int nSalesMode)
        {
            // チェック対象のみに限定判定
            switch (m_nRoundingScope) {
                // None never rounds and All always does. FixedOnly rounds only when nSalesMode is
                // non-zero, and WeighedOnly only when it is zero. Any other scope value falls to
                // default and rounds.
                case SlpPricePolicyScope.None:
                    return nOldPrice;
                case SlpPricePolicyScope.All:
                    return RoundPrice(nOldPrice);
                case SlpPricePolicyScope.FixedOnly:
                    if (nSalesMode == 0) {
                        return (nOldPrice);
                    } else {
                        return (RoundPrice(nOldPrice));
                    }
                case SlpPricePolicyScope.WeighedOnly:
                    if (nSalesMode != 0) {
                        return nOldPrice;
                    } else {
                        return (RoundPrice(nOldPrice));
                    }
                default:
                    return RoundPrice(nOldPrice);
            }
        }

        // ↑ Round Helper メソッド 
        public int RoundPrice(int nOldPrice) {
            // Rules are tried in list order, and the first whose digit range matches decides the
            // result.
            int nIdx, nBase, nPrcWork;
            int nNewPrice;
            bool bNewPriceAvailable = false;

            // 条件判定は、設定された順序で行い、一致したらその Rule を適用する
            foreach (SlpPricePolicyRule rule in m_aPolicyRules) {
                // 倍率
                nBase = 1;
                // nBase = 10^m_nNumDigits, for example 2 digits gives 100. A digit count of 0 or
                // less leaves nBase at 1, which makes the remainder 0.
                for (nIdx = 0; nIdx < rule.m_nNumDigits; nIdx++) {
                    nBase *= 10;
                }

                // 何桁切りかを基数で割ったあまりに引く
                nPrcWork = nOldPrice % nBase;
                // End < Start means a wrapped range. Example: Start 95 and End 4 match trailing
                // digits 95-99 and 0-4.
                if (rule.m_nEndDigits < rule.m_nStartDigits) {
                    bNewPriceAvailable = (nPrcWork <= rule.m_nEndDigits || nPrcWork >= rule.m_nStartDigits);
                } else {
                    bNewPriceAvailable = (rule.m_nStartDigits <= nPrcWork && nPrcWork <= rule.m_nEndDigits);
                }
                if (bNewPriceAvailable) {
                    // Replaces the trailing digits. Example: 1 digit, range 1-4, new 0, price 123
                    // gives 120. In a wrapped range, crossing the wrap moves one nBase: with 2
                    // digits, Start 95, End 4 and New 98, price 1203 becomes 1298 - 100 = 1198;
                    // with New 0, price 1297 becomes 1200 + 100 = 1300.
                    nNewPrice = nOldPrice - nPrcWork + rule.m_nNewDigits;
                    if (rule.m_nEndDigits < rule.m_nStartDigits) {
                        if (nPrcWork <= rule.m_nEndDigits && rule.m_nNewDigits >= rule.m_nStartDigits) {
                            nNewPrice -= nBase;
                        } else if (nPrcWork >= rule.m_nStartDigits && rule.m_nNewDigits <= rule.m_nEndDigits) {
                            nNewPrice += nBase;
                        }
                    }
                    return (nNewPrice);
                }
            }

            // No rule matched, so the price is returned unchanged.
            return (nOldPrice);
        }

    }

}
