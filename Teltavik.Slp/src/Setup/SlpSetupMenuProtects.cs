/*
 * Keeps menu protection entries in a list archived after a version check of 100 and finds them by
 * id.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupMenuProtects : ISlpSetupItem
	{
		public SlpArrayList m_aMenuProtects = new SlpArrayList();

		public SlpSetupMenuProtects()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			const int	nVersion = 100;
			
			ar.CheckVersion( nVersion );
		
			m_aMenuProtects.SlpSerialize( ar );
		}

		public void AddFlag( SlpSetupMenuProtect menuProtect )
		{
			m_aMenuProtects.Add( menuProtect );
		}

		public SlpSetupMenuProtect GetMenuProtect(int nId)
		{
			// The first entry with the id wins; null is returned when none matches.
			foreach(SlpSetupMenuProtect mp in m_aMenuProtects)
				if(nId == mp.m_nId)
					return mp;
			return null;
		}

	}
}
