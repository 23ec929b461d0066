/*
 * Holds a numbered, named group of price zones, archived after a version check of 101 and copied
 * from another group.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
    public class SlpZoneGroup : ISlpSetupItem
    {
		public int	m_nZoneGroupID;
		public string m_sZoneGroupName		= String.Empty;
		public SlpArrayList	m_aPriceZones	= new SlpArrayList();

        public SlpZoneGroup()
        {
        }

		public SlpZoneGroup( int nZoneGroupID, string sZoneGroupName, SlpArrayList aPriceZones )
		{
			this.m_nZoneGroupID		= nZoneGroupID;
			this.m_sZoneGroupName	= sZoneGroupName;
			// The passed list is stored, not copied, so the caller and this group share it; Copy
			// does the same with the source's list.
			this.m_aPriceZones		= aPriceZones;
		}

		public SlpZoneGroup( SlpZoneGroup src )
		{
			Copy( src );
		}

        public void SlpSerialize( SlpArchive ar )
        {
			int   nReadVersion = ar.CheckVersion( 101 );

			// Nothing is archived unless the returned version is above 100.
			if( nReadVersion > 100 ) {
				ar.SerializeInt32(  ref this.m_nZoneGroupID );
				ar.SerializeString( ref this.m_sZoneGroupName );
				this.m_aPriceZones.SlpSerialize( ar );
			}
		}

		public void Copy( SlpZoneGroup src )
		{
			 m_nZoneGroupID	 = src.m_nZoneGroupID;
			 m_sZoneGroupName = src.m_sZoneGroupName;
			 m_aPriceZones	 = src.m_aPriceZones;
		}

    }
}
