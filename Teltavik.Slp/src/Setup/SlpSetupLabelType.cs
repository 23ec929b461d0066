/*
 * Pairs a label type name with an id and archives both after a version check of 100.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupLabelType : ISlpSetupItem
	{
		public string m_sName;
		public int 	 m_nId;
		
		public SlpSetupLabelType()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			const int	nVersion = 100;
			
			ar.CheckVersion( nVersion );

			ar.SerializeString( ref m_sName );
			ar.SerializeInt32(	ref m_nId );
		}

	}
}
