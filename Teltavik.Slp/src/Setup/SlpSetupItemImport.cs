// SlpSetupItemImport.cs

using System;
using System.Diagnostics;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Holds import layout settings: separator strings, fixed or variable positioning, the command
	/// field's positions and positions for up to m_nNoDescFields extra description fields.
	/// SlpSerialize loads and saves them as one archive block.
	/// </summary>
	[ Serializable ]
	public class SlpSetupItemImport : ISlpSetupItem
	{
		/// <summary>
		/// Version passed to CheckVersion. Each constant below is the lowest version that contains
		/// the fields it guards.
		/// </summary>
		const int m_nFileVersion = 107;

		const int m_nFileVersionFieldIdsRemoved = 105;
		const int m_nFileVersionAddedSkipFirstLine = 106;
		const int m_nFileVersionAddedBarcodeSetup = 107;

		// EventLog
		public EventLogLevel m_nEventLogLevel;

		// General settings
		public bool m_bIncludeTitle;
		public bool m_bUseQuotation;
		public bool m_bIncludeDecimal;

		// Use locations
		public string m_sPluSplit = "13,10";
		public string m_sDataSplit = ",";

		// Fix or Variable
		public bool m_bFixLocation =true;
        public bool m_bDescUpdateFields;

        // PLU Commands location
        public int m_nCmdSeqNo;
		public int m_nCmdImportFrom;
		public int m_nCmdImportTo;

		// PLU Description locations
		public int[] m_anDescSeqNo = new int[4];
		/// <summary>
		/// These four-slot arrays are replaced in the constructor by arrays of m_nNoDescFields
		/// entries.
		/// </summary>
		public int[] m_anDescFrom = new int[4];
		public int[] m_anDescTo = new int[4];

        // Sales mode setup
        public string m_sSalesModeValue="";

        // Numer of description fields
        public const int m_nNoDescFields = 19;

		public bool m_bSkipFirstLine;

		// Constructors
		public SlpSetupItemImport()
		{
			// Create arrays
			m_anDescSeqNo = new int[ m_nNoDescFields ];
			m_anDescFrom = new int[ m_nNoDescFields ];
			m_anDescTo = new int[ m_nNoDescFields ];

			// Zero means the position is unset, and GetDescField returns null for a slot whose
			// active-mode positions are zero.
			for( int i = 0; i < m_nNoDescFields; i++ )
			{
				m_anDescSeqNo[ i ] = 0;
				m_anDescFrom[ i ] = 0;
				m_anDescTo[ i ] = 0;
			}
		}

		public void SlpSerialize( SlpArchive ar )
		{
			// The same call sequence both reads and writes, so this order is the file format. New
			// fields must go after the last version block, under a new version constant.
			int nVersion = ar.CheckVersion( m_nFileVersion );

			// Serialize general setup
			ar.SerializeBoolean( ref m_bIncludeTitle );
			ar.SerializeBoolean( ref m_bUseQuotation );
			ar.SerializeBoolean( ref m_bIncludeDecimal );

			ar.SerializeString( ref m_sPluSplit );
			ar.SerializeString( ref m_sDataSplit );
			ar.SerializeBoolean( ref m_bFixLocation );

			if( nVersion >= m_nFileVersionFieldIdsRemoved )
			{
				// Serialize cmd locations
				ar.SerializeInt32( ref m_nCmdSeqNo );
				ar.SerializeInt32( ref m_nCmdImportFrom );
				ar.SerializeInt32( ref m_nCmdImportTo );

				// Serialize array 
				int nSize = m_nNoDescFields;

				ar.SerializeInt32( ref nSize );

				for( int j = 0; j < nSize; j++ )
				{
					if( j < m_nNoDescFields )
					{
						ar.SerializeInt32( ref m_anDescSeqNo[ j ] );
						ar.SerializeInt32( ref m_anDescFrom[ j ] );
						ar.SerializeInt32( ref m_anDescTo[ j ] );
					}
					else
					{
						int n = 0;

						ar.SerializeInt32( ref n );
						ar.SerializeInt32( ref n );
						ar.SerializeInt32( ref n );
					}
				}
			}
			else
			{
				// Fields have sequence numbers
				SlpArrayList plist = new SlpArrayList();

				plist.SlpSerialize( ar );

				foreach( SlpArrayList item in plist )
				{
					SlpField field = SlpApp.theApp.theSetup.m_aPluFields.GetSlpField( Convert.ToInt32( item[ 0 ] ) );
					if( field != null )
					{
						if( m_bFixLocation )
							field.m_nImportSeqNoList[ 0 ] = Convert.ToInt32( item[ 1 ] );
						else
						{
							field.m_nImportFromList[ 0 ] = Convert.ToInt32( item[ 2 ] );
							field.m_nImportToList[ 0 ] = Convert.ToInt32( item[ 3 ] );
						}
					}
				}
			}

			if ( nVersion >= m_nFileVersionAddedSkipFirstLine )
			{
				ar.SerializeBoolean( ref m_bSkipFirstLine );
			}

			if ( nVersion >= m_nFileVersionAddedBarcodeSetup )
			{
				ar.SerializeBoolean(ref m_bDescUpdateFields);
                ar.SerializeString(ref m_sSalesModeValue);
            }
		}

		public bool IsLogDetails
		{
			get
			{
				// The log levels nest: IsLogSummary accepts consise, detail and debug;
				// IsLogDetails accepts only detail and debug; IsLogDebug accepts only debug. All
				// three are false while the event log is disabled.
				return SlpApp.theApp.m_EventLog.m_bIsEnabled && ( ( m_nEventLogLevel == EventLogLevel.detail ) || ( m_nEventLogLevel == EventLogLevel.debug ) );
			}
		}

		public bool IsLogSummary
		{
			get 
			{
				return SlpApp.theApp.m_EventLog.m_bIsEnabled && ( ( m_nEventLogLevel == EventLogLevel.detail ) || ( m_nEventLogLevel == EventLogLevel.consise ) || ( m_nEventLogLevel == EventLogLevel.debug ) );
			}
		}

		public bool IsLogDebug
		{
			get 
			{
				return SlpApp.theApp.m_EventLog.m_bIsEnabled && m_nEventLogLevel == EventLogLevel.debug;
			}
		}

		public SlpField GetCmdField()
		{
			// Returns null when the positions for the active mode are unset. Otherwise it returns
			// a field with id -1 that carries both position sets, whichever mode is active.
			if( m_bFixLocation && m_nCmdSeqNo == 0 )
				return null;

			if( !m_bFixLocation )
				if( m_nCmdImportFrom == 0 || m_nCmdImportTo == 0 )
					return null;

			// The { [0] = ... } initializers assign slot 0 of lists the SlpField constructor must
			// already have created.
			return new SlpField { m_nId = -1, m_sName = SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdTag, m_nImportSeqNoList = { [0] = m_nCmdSeqNo }, m_nImportFromList = { [0] = m_nCmdImportFrom }, m_nImportToList = { [0] = m_nCmdImportTo } };
		}

		public SlpField GetDescField( int nIdx )
		{
			// Indexes at or above the slot count give null. The next checks give null for a slot
			// whose active-mode positions are zero.
			if( nIdx >= m_nNoDescFields )
				return null;

			if( m_bFixLocation && m_anDescSeqNo[ nIdx ] == 0 )
				return null;

			if( !m_bFixLocation )
				if( m_anDescFrom[ nIdx ] == 0 || m_anDescTo[ nIdx ] == 0 )
					return null;

			SlpField Description =  SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(30);

			SlpField field = new SlpField();

			field.m_nId = (-2 - nIdx); // Start at -2, -3, -4, -5, -6

			// The name is the name of PLU field 30 if it exists, otherwise "Description", followed
			// by nIdx + 2. For example, nIdx 3 gets id -5 and a name ending in 5.
			if( Description != null )
				field.m_sName = Description.m_sName + Convert.ToString( ( nIdx + 2 ) );
			else
				field.m_sName = "Description" + Convert.ToString( ( nIdx + 2 ) );

			field.m_nImportSeqNoList[ 0 ] = m_anDescSeqNo[ nIdx ];
			field.m_nImportFromList[ 0 ] = m_anDescFrom[ nIdx ];
			field.m_nImportToList[ 0 ] = m_anDescTo[ nIdx ];

			return field;
		}
	}
}
