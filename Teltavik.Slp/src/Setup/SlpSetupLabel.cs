/*
 * Describes label sizes and picks one for an item. Each SlpLabelSize keeps parallel start, end and
 * type lists; entries at the same index form one range rule on PLU or department number.
 * SlpLabelSizeSettings holds the sizes in order, along with a default width and spacing. It
 * answers lookups by label number or by PLU and department, falling back to the first size or a
 * freshly built default.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpLabelSize : ISlpSetupItem
	{
		public string		m_sName;
		public int			m_nLabelNo;
		public int			m_nDescWidth;
		public int			m_nDescLength;
		public int			m_nLineSpacing = 2;
		/// <summary>
		/// Entry ii of m_aStartNo, m_aEndNo and m_aType together describe one rule; lookups stop at
		/// the shortest of the three lists.
		/// </summary>
		public SlpArrayList m_aStartNo	   = new SlpArrayList();
		public SlpArrayList m_aEndNo	   = new SlpArrayList();
		public SlpArrayList m_aType		   = new SlpArrayList();

		public SlpLabelSize()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			const int		nVersion = 101;

			int			nReadVersion = ar.CheckVersion( nVersion );

			ar.SerializeString( ref m_sName );
			ar.SerializeInt32( ref m_nLabelNo );
			ar.SerializeInt32( ref m_nDescWidth );
			ar.SerializeInt32( ref m_nDescLength );
			ar.SerializeInt32( ref m_nLineSpacing );
			m_aStartNo.SlpSerialize( ar );
			m_aEndNo.SlpSerialize( ar );

			// The type list exists in the archive from version 101; older data leaves it as it
			// was.
			if( nReadVersion >= 101)
			{
				m_aType.SlpSerialize( ar );
			}
		} // SlpSerialize


		public void Copy( SlpLabelSize src ) 
		{
			m_sName		 = src.m_sName;
			m_nLabelNo	 = src.m_nLabelNo;
			m_nDescWidth = src.m_nDescWidth;
			m_nDescLength = src.m_nDescLength;
			m_nLineSpacing = src.m_nLineSpacing;
			
			m_aStartNo.Clear();
			// Start and end numbers are unboxed as long, matching the Int64 casts in the lookup;
			// other element types throw.
			foreach( long nStartNo in src.m_aStartNo )
				m_aStartNo.Add( nStartNo );

			m_aEndNo.Clear();
			foreach( long nEndNo in src.m_aEndNo )
				m_aEndNo.Add( nEndNo );
			
			m_aType.Clear();
			foreach( int nType in src.m_aType )
				m_aType.Add( nType );
		}
	}


	[Serializable]
	public class SlpLabelSizeSettings : ISlpSetupItem
	{
		public int			m_nDefaultDescWidth	  = 587;
		public int			m_nDefaultLineSpacing = 2;
		public int			m_nLabelSelectCriteria;
		public SlpArrayList m_aLabelSizes		  = new SlpArrayList();

		public SlpLabelSizeSettings()
		{}

		public void SlpSerialize( SlpArchive ar )
		{
			const int	nVersion = 100;

			int	nReadVersion = ar.CheckVersion( nVersion );
		
			ar.SerializeInt32( ref m_nDefaultDescWidth );
			ar.SerializeInt32( ref m_nDefaultLineSpacing );
			ar.SerializeInt32( ref m_nLabelSelectCriteria );
			m_aLabelSizes.SlpSerialize( ar );
		} // SlpSerialize


		public SlpLabelSize CreateDefault()
		{
			// The new size is not added to m_aLabelSizes, so each call returns a separate object
			// with label number 0 and no rules.
			SlpLabelSize	labelSize = new SlpLabelSize();

			labelSize.m_sName		= Teltavik.Slp.Resource.ResourceManage.GetString( "TitleDefault" );
			labelSize.m_nDescWidth  = m_nDefaultDescWidth;
			labelSize.m_nLineSpacing = m_nDefaultLineSpacing;


			return labelSize;
		}


		public int GetDefaultLabelWidth( Int64 nPluNo, int nDeptNo )
		{
			return GetDefaultLabelSize( nPluNo, nDeptNo ).m_nDescWidth;
		}


		public SlpLabelSize GetDefaultLabelSize( Int64 nPluNo, int nDeptNo )
		{
			// Sizes are tried in list order. An entry with no start numbers matches every item and
			// returns at once, so it hides any size after it. A rule type other than PluCode or
			// DepartmentCode never matches.
			foreach( SlpLabelSize labelSize in m_aLabelSizes )
			{
				// Zero size is the default record
				if( labelSize.m_aStartNo.Count == 0 )
					return labelSize;
				for( int ii= 0; ii < labelSize.m_aStartNo.Count && ii < labelSize.m_aEndNo.Count && ii < labelSize.m_aType.Count; ii ++ )
				{
					if( (SlpLabelSelectCriteria)labelSize.m_aType[ii] == SlpLabelSelectCriteria.PluCode )
					{
						if(	Teltavik.Slp.Utils.SlpUtils.LimitCheck( nPluNo, (Int64)labelSize.m_aStartNo[ii], (Int64)labelSize.m_aEndNo[ii] ) )
							return labelSize;
					}
					else if( (SlpLabelSelectCriteria)labelSize.m_aType[ii] == SlpLabelSelectCriteria.DepartmentCode )
					{
						if(	Teltavik.Slp.Utils.SlpUtils.LimitCheck( (Int64)nDeptNo, (Int64)labelSize.m_aStartNo[ii], (Int64)labelSize.m_aEndNo[ii] ) )
							return labelSize;
					}
				}
			}

			// Not found, created it...
			if( m_aLabelSizes.Count == 0 )
				return CreateDefault();
			else
				// Default label is the first one
				return (SlpLabelSize)m_aLabelSizes[0];
		} // GetDefaultLabelSize



		public SlpLabelSize	GetLabelSize( int nLabelNo )
		{
			foreach( SlpLabelSize labelSize in m_aLabelSizes )
			{
				if( labelSize.m_nLabelNo == nLabelNo )
				{
					return labelSize;
				}
			}

			return CreateDefault();
		}


		public bool LabelNoExists( int nLabelNo )
		{
			foreach( object labelSize in m_aLabelSizes )
			{
				if( ((SlpLabelSize)labelSize).m_nLabelNo == nLabelNo )
				{
					return true;
				}
			}
			return false;
		} // LabelNoExists
	}
}
