/*
 * Holds serializable setup data for a scale: service journal entries, a journal that prunes its
 * old entries when saved, comms field descriptors and the scale's configuration. Each type's
 * SlpSerialize passes its fields by ref to an SlpArchive after a version check, so one method
 * serves both storing and loading, as IsStoring shows. The order of the calls in each method is
 * the archive layout, so reordering them makes existing archives read back wrongly.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using Teltavik.Slp;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	[Serializable]
	public class SlpServiceJournalEntry : ISlpSetupItem
	{
        public DateTime m_dtDateTime;
		public string m_sServicePerson;
		public string m_sSummary;
        public string m_sDetails;
        public int m_nJournalId;
		public SlpServiceJournalEntry()
		{
		}

        public DateTime DTime
        {
            get
            {
                return m_dtDateTime;
            }
            set
            {
                m_dtDateTime = value;
            }
        }
        public string ServicePerson
        {
            get
            {
                return m_sServicePerson;
            }
            set
            {
                m_sServicePerson = value;
            }
        }
        public string Summary
        {
            get
            {
                return m_sSummary;
            }
            set
            {
                m_sSummary = value;
            }
        }
        public string Details
        {
            get
            {
                return m_sDetails;
            }
            set
            {
                m_sDetails = value;
            }
        }
        public int JournalId
        {
            get
            {
                return m_nJournalId;
            }
            set
            {
                m_nJournalId = value;
            }
        }
        public void SlpSerialize(SlpArchive ar)
		{
			// The five fields follow in this order; a reader with a different order would assign
			// the values to the wrong fields.
			ar.CheckVersion( 100 );
            ar.SerializeDate(ref m_dtDateTime);
            ar.SerializeString(ref m_sServicePerson);
            ar.SerializeString(ref m_sSummary);
            ar.SerializeString(ref m_sDetails);
            ar.SerializeInt32(ref m_nJournalId);
        }
    }

    [Serializable]
    public class SlpServiceJournal
    {
        public SlpArrayList m_aJournalEntries = new SlpArrayList();
        public SlpServiceJournal()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);
            // Pruning runs only while storing, so old entries loaded from an archive stay in
            // memory until the next save, and a save also removes them from the live list.
            if (ar.IsStoring())
            {
                DeleteOldEntries();
            }
            m_aJournalEntries.SlpSerialize(ar);
        }
        public void DeleteOldEntries()
        {
            // A keep-days value of zero or below turns pruning off and keeps every entry.
            if( SlpApp.theApp.theSetup.m_GeneralSettings.m_nServiceJournalKeepDays <= 0 )
            {
                return;
            }
            // The loop runs backwards so that removing an entry does not shift the indexes still
            // to be visited.
            for (int i = m_aJournalEntries.Count - 1; i >= 0; i--)
            {
                SlpServiceJournalEntry journalentry = (SlpServiceJournalEntry) m_aJournalEntries[i];
                TimeSpan t = DateTime.Now - journalentry.m_dtDateTime;
                // The comparison is strict and TotalDays is fractional: with 30 keep days, an
                // entry 30.5 days old is removed, while one exactly 30 days old is kept.
                if (t.TotalDays > SlpApp.theApp.theSetup.m_GeneralSettings.m_nServiceJournalKeepDays)
                {
                    m_aJournalEntries.Remove(journalentry);
                }
            }
        }
    }

#region Jun2012
    [Serializable]
    public class ScaleConfigCommsField : ISlpSetupItem
    {
        public ConfigFieldType m_nFieldType;
        public int m_nFieldId;
        public int m_nSize;

        public ScaleConfigCommsField()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
			// The enum goes through an int local because SerializeInt32 takes a ref int. On store
			// the value is unchanged, and on load the value read is cast back.
			int nFieldType = (int)m_nFieldType;
			ar.SerializeInt32( ref nFieldType );
			m_nFieldType = (ConfigFieldType)nFieldType;

			ar.SerializeInt32(ref m_nFieldId);
            ar.SerializeInt32(ref m_nSize);
        }
    }

    [Serializable]
    public class SlpSetupScaleConfig : ISlpSetupItem 
    {
        public SlpScaleModel m_nModel;
        /// <summary>
        /// These defaults apply to a newly built config; loading overwrites them with the archived
        /// values.
        /// </summary>
        public int m_nRomSwitchSize = 64;
        public int m_nPluFileSize = 50;
        public int m_nCassetteDataSize = 32;
        public int m_nNumCassettes = 15;
        public SlpArrayList m_aConfigCommsFields = new SlpArrayList();
        public SlpArrayList m_aCassetteCommsFields = new SlpArrayList();
        public SlpFieldList m_aGeneralFields = new SlpFieldList();
        public SlpFieldList m_aRomSwitchFields = new SlpFieldList();
        public SlpFieldList m_aCassetteFields = new SlpFieldList();
        public SlpArrayList m_aPluFileFields = new SlpArrayList();
        public SlpFieldColumnList m_aFieldColumns = new SlpFieldColumnList();

        public SlpSetupScaleConfig()
        { }

        public void SlpSerialize(SlpArchive ar)
        {
            // CheckVersion returns the archive's version, and the code branches on it below.
            int nVersion = ar.CheckVersion(101);
            int nScaleModel = (int)m_nModel;
            ar.SerializeInt32(ref nScaleModel);
            m_nModel = (SlpScaleModel)nScaleModel;

            ar.SerializeInt32(ref m_nRomSwitchSize);
            ar.SerializeInt32(ref m_nPluFileSize);
            ar.SerializeInt32(ref m_nCassetteDataSize);
            ar.SerializeInt32(ref m_nNumCassettes);
            m_aConfigCommsFields.SlpSerialize(ar);
            m_aCassetteCommsFields.SlpSerialize(ar);
            m_aGeneralFields.SlpSerialize(ar);
            m_aRomSwitchFields.SlpSerialize(ar);
            m_aCassetteFields.SlpSerialize(ar);
            m_aPluFileFields.SlpSerialize(ar);
            // Only version 101 archives contain the column list. Loading a version 100 archive
            // leaves m_aFieldColumns as the instance created by its initializer.
            if (nVersion >= 101)
            {
                m_aFieldColumns.SlpSerialize(ar);
            }
        }
    }
#endregion
}
