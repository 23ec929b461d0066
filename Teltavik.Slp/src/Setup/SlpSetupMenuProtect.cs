/*
 * Holds one menu protection entry, made of a name, an id and an enabled flag, archived in that
 * order after a version check of 100.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupMenuProtect : ISlpSetupItem
	{
		public string m_sName;
		public int 	 m_nId;
		public bool	m_bIsEnabled;
		
		public SlpSetupMenuProtect()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			const int	nVersion = 100;
			
			ar.CheckVersion( nVersion );

			ar.SerializeString( ref m_sName );
			ar.SerializeInt32(	ref m_nId );
			ar.SerializeBoolean( ref m_bIsEnabled );
		}

	}
}
