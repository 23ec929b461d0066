/*
 * Describes a scheduled text export: target file, data selection, text and description formats,
 * price zone, field id list and keyboard choice. It archives these with version gating up to 102.
 * It copies them from another export and rejects any other schedule operation type.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupExport : ISlpSetupItem,Teltavik.Slp.SlpApp.ISlpScheduleOperation
	{
		public string 			m_sName 				= "";
		public string 			m_sFilePath				= "";
		public bool 			m_bShowFileDialog		= false;
		public int   			m_nExportData			= 1;
		public bool 			m_bColumnTitles			= true;
		public TextFormat		m_TextFormat			= TextFormat.comma;
		public DescTextFormat 	m_DescTextFormat 		= DescTextFormat.TeltavikXML;
		public bool				m_bPriceZone			= false;
		public int				m_nPriceZone			= 0;
		public SlpArrayList		m_aFieldIds;
		public bool				m_bIsSingleKeyboard		= false;
		public int				m_nKeyboardNo			= 0;

        public  Teltavik.Slp.SlpApp.ScheduleOpType OpType
        {
            get { return Teltavik.Slp.SlpApp.ScheduleOpType.TextExport; }
        }

		public SlpSetupExport(){}

		public void SlpSerialize( SlpArchive ar )
		{
			int	nVersion = ar.CheckVersion( 102 );
			
			ar.SerializeString(  ref m_sName );
			ar.SerializeString(  ref m_sFilePath );
			ar.SerializeBoolean( ref m_bShowFileDialog );
			ar.SerializeInt32(   ref m_nExportData );
			ar.SerializeBoolean( ref m_bColumnTitles );
			// SerializeInt32 takes a ref int, so each enum goes through an int copy and is cast
			// back after a read.
			int	  nToCast = (int)m_TextFormat;
			ar.SerializeInt32(   ref nToCast );
			m_TextFormat = (TextFormat)nToCast;
			nToCast = (int)m_DescTextFormat;
			ar.SerializeInt32(	 ref nToCast );
			m_DescTextFormat = (DescTextFormat)nToCast;
			ar.SerializeInt32(   ref m_nPriceZone );
			// The field id list is passed through an ISlpSetupItem variable because the ref
			// argument must match that type, then it is cast back to SlpArrayList.
			ISlpSetupItem tmp = m_aFieldIds;
			ar.SerializeSetupItem(ref tmp);
			m_aFieldIds = (SlpArrayList)tmp;
			if( nVersion >= 101 )
			{
				ar.SerializeBoolean( ref m_bIsSingleKeyboard );
				ar.SerializeInt32(   ref m_nKeyboardNo );
			}
			// m_bPriceZone is archived last, behind the keyboard values, and only from version
			// 102; older data leaves it as it was.
			if( nVersion >= 102 )
			{
				ar.SerializeBoolean( ref m_bPriceZone );
			}
		}

		public void Copy( Teltavik.Slp.SlpApp.ISlpScheduleOperation src )
		{
			if( src is SlpSetupExport ) {
				  Copy( (SlpSetupExport)src );
			}
			else
				throw new System.Exception("SlpSetupExport exception : Attempted to copy a ISlpScheduleOperation object that us not a SlpSetupExport");
		}

    	public void Copy( SlpSetupExport src )
		{
			m_sName							= src.m_sName;						
			m_sFilePath   					= src.m_sFilePath  ;				
			m_bShowFileDialog             	= src.m_bShowFileDialog    ;		
			m_nExportData                 	= src.m_nExportData ;				
			m_bColumnTitles               	= src.m_bColumnTitles ;				
			m_TextFormat 	              	= src.m_TextFormat;  					
			m_DescTextFormat 				= src.m_DescTextFormat  ;			
			m_nPriceZone					= src.m_nPriceZone;
			m_bIsSingleKeyboard				= src.m_bIsSingleKeyboard;
			m_nKeyboardNo					= src.m_nKeyboardNo;
			m_bPriceZone					= src.m_bPriceZone;
			
  			// A null source list sets this one to null. Otherwise an existing list is cleared and
  			// refilled in place, so anything else holding it sees the new ids. Each element is
  			// unboxed as int, so any other element type throws.
  			if( src.m_aFieldIds == null )
				m_aFieldIds = null;
			else
			{
				if( m_aFieldIds == null)
					m_aFieldIds = new SlpArrayList();
				else
					m_aFieldIds.Clear();
				foreach( int id in src.m_aFieldIds )
				   m_aFieldIds.Add( id );
			}
		}

		/// <summary>
		/// Is the data in line by line format
		/// </summary>
		public bool IsLineByLine
		{
			get
			{
				return ( m_DescTextFormat == DescTextFormat.LineByLine
					|| m_DescTextFormat == DescTextFormat.LineByLineWithFont
					|| m_DescTextFormat == DescTextFormat.LineByLineWithFontAndType );
			}
		}
	
	}
}
