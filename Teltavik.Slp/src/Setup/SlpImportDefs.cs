/*
 * Holds a list of import definitions and writes or reads it after checking a version marker of
 * 100.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpImportDefs : ISlpSetupItem
	{
		public SlpArrayList			m_aImportDefs = new SlpArrayList();

        public SlpImportDefs()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			int	nVersion = ar.CheckVersion( 100 );
	
			m_aImportDefs.SlpSerialize( ar );
		}
	}
}
