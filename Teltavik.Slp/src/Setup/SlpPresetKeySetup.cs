/*
 * Holds key type lists and preset key colour lists for each scale family and archives them in one
 * fixed order. The application's setup version decides whether a version marker is checked at all.
 * The version returned then decides which later lists are read. Families missing from older data
 * are filled from the Uni9 or WMAI lists instead.
 */
using System;

namespace Teltavik.Slp.Setup
{
    [Serializable]
    public class SlpPresetKeySetup : ISlpSetupItem
    {
        public  SlpFieldList m_aKeyTypesAc3000 = new SlpFieldList();
        public  SlpFieldList m_aKeyTypesAstra = new SlpFieldList();
		public  SlpFieldList m_aKeyTypesAc4000 = new SlpFieldList();
		public  SlpFieldList m_aKeyTypesSr2000 = new SlpFieldList();
		public  SlpArrayList m_aSrPresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesUni7 = new SlpFieldList();
		public  SlpFieldList   m_aKeyTypesUni3 = new SlpFieldList();
		public  SlpArrayList m_aUni7PresetKeyColors = new SlpArrayList();
		public  SlpArrayList m_aUni3PresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesWMAI = new SlpFieldList();
		public  SlpArrayList m_aWMAIPresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesUni9 = new SlpFieldList();
		public  SlpArrayList m_aUni9PresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesUni8 = new SlpFieldList();
		public  SlpArrayList m_aUni8PresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesUni10 = new SlpFieldList();
		public  SlpArrayList m_aUni10PresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesWmMicro = new SlpFieldList();
		public  SlpArrayList m_aWmMicroPresetKeyColors = new SlpArrayList();
		public  SlpFieldList   m_aKeyTypesBc4000 = new SlpFieldList();

		public SlpPresetKeySetup()
        {
        }

        public void SlpSerialize( SlpArchive ar )
        {
			const int   nVersion = 100;

			int   nReadVersion = nVersion;

			// Below setup version 104 no marker is checked and the version stays 100, so only the
			// first three lists are archived. From 118 on, both calls run in order and the second
			// result is used.
			if( Teltavik.Slp.SlpApp.theApp.m_nSetupVersion >= 104 )
				nReadVersion = ar.CheckVersion( 103 );
			if( Teltavik.Slp.SlpApp.theApp.m_nSetupVersion >= 118 )
				nReadVersion = ar.CheckVersion(108);

			m_aKeyTypesAc3000.SlpSerialize( ar );
			m_aKeyTypesAstra.SlpSerialize( ar );
			m_aKeyTypesAc4000.SlpSerialize( ar );

			if( nReadVersion > 100 ) {
				m_aKeyTypesSr2000.SlpSerialize( ar );
				m_aSrPresetKeyColors.SlpSerialize( ar );
			}
	
			// Bc4000 sits here in the archive, after Sr2000, although its field is declared last;
			// reads must follow this exact sequence.
			if( nReadVersion > 101 ) {
				m_aKeyTypesBc4000.SlpSerialize( ar);
			}
	
			if( nReadVersion > 102 ) {
				m_aKeyTypesUni7.SlpSerialize( ar );
				m_aUni7PresetKeyColors.SlpSerialize( ar );
			}

			if( nReadVersion > 103 ) {
				m_aKeyTypesWMAI.SlpSerialize( ar );
				m_aWMAIPresetKeyColors.SlpSerialize( ar );
				m_aKeyTypesUni9.SlpSerialize( ar );
				m_aUni9PresetKeyColors.SlpSerialize( ar );
				m_aKeyTypesUni3.SlpSerialize( ar );
				m_aUni3PresetKeyColors.SlpSerialize( ar );
			}
	
			// The Uni9 lists are archived in the block above, so that block must run first. Below
			// 106, Uni8 gets new lists built from whatever Uni9 now holds. Example: version 103
			// skips that block, so both Uni8 and Uni10 are built from Uni9's existing contents,
			// which are empty on a new object.
			if( nReadVersion > 105 ) {
				m_aKeyTypesUni8.SlpSerialize( ar );
				m_aUni8PresetKeyColors.SlpSerialize( ar );
			}else{
				m_aKeyTypesUni8 = new SlpFieldList( m_aKeyTypesUni9.m_aFields );
				m_aUni8PresetKeyColors = new SlpArrayList( m_aUni9PresetKeyColors );
			}
	
			if( nReadVersion > 106 ) {
				m_aKeyTypesUni10.SlpSerialize( ar );
				m_aUni10PresetKeyColors.SlpSerialize( ar );
			}else{
				m_aKeyTypesUni10 = new SlpFieldList( m_aKeyTypesUni9.m_aFields );
				m_aUni10PresetKeyColors = new SlpArrayList( m_aUni9PresetKeyColors );
			}
	
			if( nReadVersion > 107 ) {
				m_aKeyTypesWmMicro.SlpSerialize( ar );
				m_aWmMicroPresetKeyColors.SlpSerialize( ar );
			}else{
				m_aKeyTypesWmMicro = new SlpFieldList( m_aKeyTypesWMAI.m_aFields);
				m_aWmMicroPresetKeyColors = new SlpArrayList( m_aWMAIPresetKeyColors );
			}
		}
    }
}
