/*
 * Keeps label types in a list archived after a version check of 100; AddFlag appends without
 * checking for duplicates.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupLabelTypeList : ISlpSetupItem
	{
		public SlpArrayList m_aLabelTypes = new SlpArrayList();

		public SlpSetupLabelTypeList()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			const int	nVersion = 100;
			
			ar.CheckVersion( nVersion );
		
			m_aLabelTypes.SlpSerialize( ar );
		}

		public void AddFlag( SlpSetupLabelType labelType )
		{
			m_aLabelTypes.Add( labelType );
		}

	}
}
