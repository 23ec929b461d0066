/*
 * Stores one numbered, named preset key colour and moves its three values through an archive, or
 * copies them from another instance.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
    public class SlpPresetKeyColor : ISlpSetupItem
    {
		public int    m_nColorNo;
	    public string m_sColorName = "";
		public  int m_nColor;

        public SlpPresetKeyColor()
        {
        }

		public SlpPresetKeyColor( int nColorNo, string sColorName, int nColor )
		{
			this.m_nColorNo = nColorNo;
			this.m_sColorName = sColorName;
			this.m_nColor = nColor;
		}

		public SlpPresetKeyColor( SlpPresetKeyColor src )
		{
			Copy( src );
		}

        public void SlpSerialize( SlpArchive ar )
        {
			int   nReadVersion = ar.CheckVersion( 101 );

			// Fields are archived only when the returned version is above 100, so reading
			// version-100 data leaves all three values unchanged.
			if( nReadVersion > 100 ) {
				ar.SerializeInt32(  ref this.m_nColorNo );
				ar.SerializeString( ref this.m_sColorName );
				ar.SerializeInt32(  ref this.m_nColor );
			}
		}

		public void Copy( SlpPresetKeyColor src )
		{
			m_nColorNo	 = src.m_nColorNo;
			m_sColorName = src.m_sColorName;
			m_nColor	 = src.m_nColor;
		}

	}
}
