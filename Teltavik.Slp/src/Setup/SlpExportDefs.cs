/*
 * Holds a list of export definitions and writes or reads it after checking a version marker of
 * 100.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpExportDefs : ISlpSetupItem
	{
		public SlpArrayList			m_aExportDefs = new SlpArrayList();

        public SlpExportDefs()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			int	nVersion = ar.CheckVersion( 100 );
	
			m_aExportDefs.SlpSerialize( ar );
		}
	}
}
