/*
 * Holds one font's settings (name and id, a code number per scale model, character cell sizes and
 * a per-table enable list) and stores them in a versioned SlpArchive. SlpSerialize checks the
 * archive against version 108 and then serializes fields in a fixed order, adding later fields
 * only when the returned version is high enough. When older data is loaded, it fills missing
 * fields from related fields or from application settings and remaps the table-enable indices.
 * Copy and the copy constructor duplicate every field, and IsEnabledForTable looks a table up in
 * the enable list.
 */
using System;

namespace Teltavik.Slp.Setup
{
    using ScaleDb;

	[Serializable]
    public class SlpScaleFont : ISlpSetupItem
	{
        public string m_sName;
        public int m_nId;
        public int m_nSeqNo;
        /// <summary>
        /// These initial values stay in place when loaded data predates a field; for example,
        /// m_nWinFontSize remains 20 below version 108.
        /// </summary>
        public bool m_bIsEnabled = true;
        public char m_cIdEnqCode = '0';
        public int m_nAstraXtCode;
        public int m_nAc4000Code;
        public int m_nSr2000Code;
        public int m_nUni7Code;
        public int m_nWpl5000Code;
        public int m_nNet4Code;
        public int m_nCharX = 7;
        public int m_nCharXBold = 9;
        public int m_nCharY = 14;
        public int m_nCharSpacing = 2;
        public int m_nCharDispX = 7;
        public int m_nCharDispY = 14;
        public bool m_bIsProportional;
        public bool m_bIsCentered = true;
        public bool m_bIsUpperOnly;
        public bool m_bIsAsian;
        public bool m_bIsAscii;
        /// <summary>
        /// Enable flags indexed by SlpDataTableId cast to int. The index layout changed after
        /// version 103; see the remapping in SlpSerialize.
        /// </summary>
        public SlpSettingItemList m_aDbTableEnable = new SlpSettingItemList(
                    "DataTable",
                    177,
                    true);
        public int m_nWinFontSize = 20;

		public SlpScaleFont()
		{
		}

        public SlpScaleFont(SlpScaleFont scaleFont)
        {
            Copy(scaleFont);
        }

 
        #region ISlpSetupItem Members

        public void SlpSerialize(SlpArchive ar)
        {
            // Fields up to m_bIsUpperOnly are serialized at every version. Each later field
            // depends on nVer exceeding a threshold, so the order of these calls must be kept.
            int nVer = ar.CheckVersion(108);

            ar.SerializeString(ref m_sName);
            ar.SerializeInt32(ref m_nId);
            ar.SerializeInt32(ref m_nSeqNo);
            ar.SerializeBoolean(ref m_bIsEnabled);
            ar.SerializeChar(ref m_cIdEnqCode);
            ar.SerializeInt32(ref m_nAstraXtCode);
            ar.SerializeInt32(ref m_nAc4000Code);
            ar.SerializeInt32(ref m_nCharX);
            ar.SerializeInt32(ref m_nCharXBold);
            ar.SerializeInt32(ref m_nCharY);
            ar.SerializeInt32(ref m_nCharSpacing);
            ar.SerializeInt32(ref m_nCharDispX);
            ar.SerializeInt32(ref m_nCharDispY);
            ar.SerializeBoolean(ref m_bIsProportional);
            ar.SerializeBoolean(ref m_bIsCentered);
            ar.SerializeBoolean(ref m_bIsUpperOnly);

            if (nVer > 100)
            {
                m_aDbTableEnable.SlpSerialize(ar);								
            }
            
            // BugException保留対応
            if (ar.IsLoading() && nVer <= 103)
            {
                // Old indices move up. Slots 30 to 50 go to 101 to 121 (ii 50 gives 121), and
                // slots 12 to 19 go to 22 to 29 (ii 12 gives 22); each source slot is cleared
                // after copying. The last loop then sets 30 to 100 to true, including the slots
                // just cleared.
                int nTemp = 0;
                for (int ii = 50; ii >= 30; ii--)
                {
                    nTemp = 101 + (ii - 30);
                    m_aDbTableEnable.SetSetting(nTemp,
                        m_aDbTableEnable.GetSetting(ii));
                    m_aDbTableEnable.SetSetting(ii, false);
                }

                for (int ii = 19; ii >= 12; ii--)
                {
                    nTemp = 22 + (ii - 12);
                    m_aDbTableEnable.SetSetting(nTemp,
                        m_aDbTableEnable.GetSetting(ii));
                    m_aDbTableEnable.SetSetting(ii, false);
                }

                for (int ii = 30; ii < 101; ii++)
                {
                    m_aDbTableEnable.SetSetting(ii, true);
                }
            }

            if (Teltavik.Slp.SlpApp.theApp.m_nSetupVersion == 106)
            {
                // Under this setup version, nVer is replaced by the result of a second
                // CheckVersion(102), and every test below uses that value.
                nVer = ar.CheckVersion(102);
            }

            if (nVer > 101)
            {
                ar.SerializeInt32(ref m_nSr2000Code);
            }
            else
            {
                // The fallbacks chain: data older than 102 copies m_nAc4000Code into
                // m_nSr2000Code, and below 105 that value then also fills m_nUni7Code.
                m_nSr2000Code = m_nAc4000Code;
            }

            if (nVer > 104)
            {
                ar.SerializeInt32(ref m_nUni7Code);
            }
            else
            {
                m_nUni7Code = m_nSr2000Code;
            }

            if (nVer > 102)
            {
                ar.SerializeBoolean(ref m_bIsAsian);
                ar.SerializeBoolean(ref m_bIsAscii);
            }
            else if (Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.IsAsianCountry)
            {
                // Data older than 103 takes both flags from the general settings, always with
                // m_bIsAsian and m_bIsAscii set opposite to each other.
                m_bIsAsian = true;
                m_bIsAscii = false;
            }
            else
            {
                m_bIsAsian = false;
                m_bIsAscii = true;
            }

            if (nVer > 105)
            {
                ar.SerializeInt32(ref m_nWpl5000Code);
            }

            if (nVer > 106)
            {
                ar.SerializeInt32(ref m_nNet4Code);
            }

            if (nVer > 107)
            {
                ar.SerializeInt32(ref m_nWinFontSize);
            }
        }

        #endregion


        public void Copy(SlpScaleFont src)
        {
            m_sName = src.m_sName;
            m_nId = src.m_nId;
            m_nSeqNo = src.m_nSeqNo;
            m_bIsEnabled = src.m_bIsEnabled;
            m_cIdEnqCode = src.m_cIdEnqCode;
            m_nAstraXtCode = src.m_nAstraXtCode;
            m_nAc4000Code = src.m_nAc4000Code;
            m_nSr2000Code = src.m_nSr2000Code;
            m_nUni7Code = src.m_nUni7Code;
            m_nWpl5000Code = src.m_nWpl5000Code;
            m_nNet4Code = src.m_nNet4Code;
            m_nCharX = src.m_nCharX;
            m_nCharXBold = src.m_nCharXBold;
            m_nCharY = src.m_nCharY;
            m_nCharSpacing = src.m_nCharSpacing;
            m_nCharDispX = src.m_nCharDispX;
            m_nCharDispY = src.m_nCharDispY;
            m_bIsProportional = src.m_bIsProportional;
            m_bIsCentered = src.m_bIsCentered;
            m_bIsUpperOnly = src.m_bIsUpperOnly;
            m_bIsAsian = src.m_bIsAsian;
            m_bIsAscii = src.m_bIsAscii;
            // Copies the source's flags into this object's own list by calling Copy on it, so the
            // two fonts never share one list object.
            m_aDbTableEnable.Copy(src.m_aDbTableEnable);
            m_nWinFontSize = src.m_nWinFontSize;
        }

        public bool IsEnabledForTable(SlpDataTableId nTableId)
        {
            // Casts the table id to int and uses it as the index into m_aDbTableEnable.
            return m_aDbTableEnable.GetSetting((int)nTableId);
        }
    }
}
