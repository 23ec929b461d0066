/*
 * Holds the list of campaign flags and serializes them through SlpArchive. Each flag carries
 * per-model flag numbers, a value range and a decimal-digit count, and later fields are read only
 * for newer archive versions. SlpCampaignSettings assigns ids on add and finds flags either by id
 * or by position among the enabled flags. Compact renumbers the ids, and the enabled flags can be
 * turned into an SlpField for printing labels.
 */
using System;

namespace Teltavik.Slp.Setup
{
    [Serializable()]
    public class SlpCampaignFlag : ISlpSetupItem
    {
        public string m_sName;
        public int    m_nId;
        public int    m_nSeqNo;
        public bool   m_bIsEnabled = true;
        public int    m_nAc3000Flag = -1;
        public int    m_nAc4000Flag = -1;
        public int    m_nSr2000Flag = -1;
        public int    m_nWm4000Flag = -1;
        public int    m_nAc4000XtFlag = -1;
        public int    m_nBc4000Flag = -1;
        public int    m_nUni7Flag = -1;
        public int    m_nNET4Flag = -1;
        public long   m_nMinValue;
        /// <summary>
        /// The default range is 0 to 999999 with 2 decimal digits.
        /// </summary>
        public long   m_nMaxValue = 999999;
        public int    m_nDecPtDigits = 2;
        public bool   m_bWeight;
        public bool   m_bPrice;

        public SlpCampaignFlag()
        {
        }

        public SlpCampaignFlag(SlpCampaignFlag campaignFlag)
        {
            Copy(campaignFlag);
        }

        public void SlpSerialize(SlpArchive ar)
        {
            // The returned version gates the trailing fields: Uni7 exists above 100, weight and
            // price above 101, and NET4 above 102. New fields belong at the end, behind a higher
            // version check.
            int nVersion = ar.CheckVersion(103);

            ar.SerializeString(ref m_sName);
            ar.SerializeInt32(ref m_nId);
            ar.SerializeInt32(ref m_nSeqNo);
            ar.SerializeBoolean(ref m_bIsEnabled);
            ar.SerializeInt32(ref m_nAc3000Flag);
            ar.SerializeInt32(ref m_nAc4000Flag);
            ar.SerializeInt32(ref m_nSr2000Flag);
            ar.SerializeInt32(ref m_nWm4000Flag);
            ar.SerializeInt32(ref m_nAc4000XtFlag);
            ar.SerializeInt32(ref m_nBc4000Flag);
            ar.SerializeInt64(ref m_nMinValue);
            ar.SerializeInt64(ref m_nMaxValue);
            ar.SerializeInt32(ref m_nDecPtDigits);

            // Example: a version 102 archive supplies Uni7, weight and price but no NET4 value, so
            // m_nNET4Flag keeps what it held before, -1 for a new flag.
            if ( nVersion > 100)
            {
                ar.SerializeInt32(ref m_nUni7Flag);
                if ( nVersion > 101)
                {
                    ar.SerializeBoolean(ref m_bWeight);
                    ar.SerializeBoolean(ref m_bPrice);
                }
            }

            if (nVersion > 102)
            {
                ar.SerializeInt32(ref m_nNET4Flag);
            }
        }

        public void Copy(SlpCampaignFlag src)
        {
            m_sName = src.m_sName;
            m_nId = src.m_nId;
            m_nSeqNo = src.m_nSeqNo;
            m_bIsEnabled = src.m_bIsEnabled;
            m_nAc3000Flag = src.m_nAc3000Flag;
            m_nAc4000Flag = src.m_nAc4000Flag;
            m_nSr2000Flag = src.m_nSr2000Flag;
            m_nWm4000Flag = src.m_nWm4000Flag;
            m_nAc4000XtFlag = src.m_nAc4000XtFlag;
            m_nBc4000Flag = src.m_nBc4000Flag;
            m_nUni7Flag = src.m_nUni7Flag;
            m_nMinValue = src.m_nMinValue;
            m_nMaxValue = src.m_nMaxValue;
            m_nDecPtDigits = src.m_nDecPtDigits;
            m_bWeight = src.m_bWeight;
            m_bPrice = src.m_bPrice;
            m_nNET4Flag = src.m_nNET4Flag;
        }
    }

    [Serializable()]
    public class SlpCampaignSettings : ISlpSetupItem
    {
        public SlpArrayList m_aCampaignFlags = new SlpArrayList();

        public SlpCampaignSettings()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            m_aCampaignFlags.SlpSerialize(ar);
        }

        /// <summary>
        /// Add a flag at the end.
        /// </summary>
        public void AddFlag(SlpCampaignFlag campaignFlag)
        {
            // Id and sequence number both take the count before adding, so a fourth flag gets 3.
            campaignFlag.m_nId = m_aCampaignFlags.Count;
            campaignFlag.m_nSeqNo = campaignFlag.m_nId;
            m_aCampaignFlags.Add(campaignFlag);
        }

        /// <summary>
        /// Retrieve the campaign flag by sequence number; for instance,
        /// we want to know what's in flag one, regardless of what the ID number might be.
        /// </summary>
        public SlpCampaignFlag GetFlag(int nIdx)
        {
            // The position counts enabled flags only and starts at 0. With A enabled, B disabled
            // and C enabled, nIdx 1 returns C; an index past the enabled flags returns null.
            SlpCampaignFlag flag;
            int nFlagNo = -1;
            for ( int i=0; i<m_aCampaignFlags.Count; i++)
            {
                flag = (SlpCampaignFlag)m_aCampaignFlags[i];
                if ( flag.m_bIsEnabled)
                {
                    nFlagNo ++;
                    if ( nIdx == nFlagNo) return flag;
                }
            }
            return null;
        }

        /// <summary>
        /// Same walk as GetFlag, but it returns the id, or 0 when no enabled flag sits at that
        /// position, which is the same value as a flag whose id is 0.
        /// </summary>
        public int GetFlagId(int nIdx)
        {
            SlpCampaignFlag flag;
            int nFlagNo = -1;
            for ( int i=0; i<m_aCampaignFlags.Count; i++)
            {
                flag = (SlpCampaignFlag)m_aCampaignFlags[i];
                if ( flag.m_bIsEnabled)
                {
                    nFlagNo ++;
                    if ( nIdx == nFlagNo) return flag.m_nId;
                }
            }
            return 0;
        }

        /// <summary>
        /// Retrieve the campaign flag by ID.
        /// </summary>
        public SlpCampaignFlag GetFlagById(int nId)
        {
            foreach( SlpCampaignFlag flag in m_aCampaignFlags)
            {
                if ( flag.m_nId == nId) return flag;
            }
            return null;
        }

        /// <summary>
        /// Renumber the campaign flags sequentially
        /// </summary>
        public void Compact()
        {
            // Sets each id to its list position; m_nSeqNo is left unchanged.
            for ( int i=0; i<m_aCampaignFlags.Count; i++)
            {
                ((SlpCampaignFlag)m_aCampaignFlags[i]).m_nId = i;
            }
        }

        /// <summary>
        /// Convert campaign flags into an SLP field (for printing labels)
        /// </summary>
        public SlpField ConvertToSlpField()
        {
            // Starts from a copy of PLU field 3 and replaces its values with one (id, name) pair
            // per enabled flag. Any exception is swallowed, and the field is returned as far as it
            // was built.
            SlpField field = new SlpField();
            SlpArrayList aVals = new SlpArrayList();

            try
            {
                field.Copy(SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(3));
                foreach( SlpCampaignFlag flag in m_aCampaignFlags)
                {
                    if ( flag.m_bIsEnabled)
                    {
                        SlpFieldValue fv = new SlpFieldValue(flag.m_nId, flag.m_sName);
                        aVals.Add(fv);
                    }
                }
                field.m_aValues = aVals;
            }
            catch {};

            return field;
        }
    }
}
