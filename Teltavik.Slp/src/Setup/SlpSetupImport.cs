/*
 * Describes a scheduled text import: source file handling, data selection, update mode, text and
 * description formats, price zone, field ids, keyboard choice and custom definition options.
 * Archiving checks version 107 and reads each later group only when the returned version reaches
 * it. Older data therefore leaves those fields at their current values. Copy takes every archived
 * value from another import.
 */
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpSetupImport : ISlpSetupItem,Teltavik.Slp.SlpApp.ISlpScheduleOperation
	{
		public string 			m_sName 				= "";
		public string 			m_sFilePath				= "";
		public bool 			m_bIsMoveFile			= false;
		public bool 			m_bIsBackupFile			= false;
		public bool 			m_bShowFileDialog		= false;
		public int   			m_nImportData			= 1;
		public DataOpType 	 	m_TextImportOpType		= DataOpType.Update;
		public bool 			m_bColumnTitles			= true;
		public TextFormat		m_TextFormat			= TextFormat.comma;
		public DescTextFormat 	m_DescTextFormat 		= DescTextFormat.TeltavikXML;
		public bool 			m_bSendToScales			= true;
		public int				m_nPriceZone			= 0;
		public SlpArrayList		m_aFieldIds;
		public bool				m_bCustomPluImport			= false;
		public bool 			m_bCustomItemImport			= false;
		public int				m_nCustomPluImportDefinition= -1;
		public bool				m_bIncludePriceZone			= false;
		public bool				m_bIncludePriceMaster		= false;
		public bool				m_bIsDelImportFile			= false;
		public bool				m_bIsSingleKeyboard			= false;
		public bool				m_bIsHoPlusImportFile		= false;
		public int				m_nKeyboardType				= 17;
		public int				m_nKeyboardNo				= 0;
		public bool				m_bDelScaleBefSend			= false;

        public  Teltavik.Slp.SlpApp.ScheduleOpType OpType
        {
            get { return Teltavik.Slp.SlpApp.ScheduleOpType.TextImport; }
        }

		public SlpSetupImport(){}

		public void SlpSerialize( SlpArchive ar )
		{
			int	nVersion = ar.CheckVersion( 107 );

			// m_bCustomPluImport comes first in the archive, before the name, whatever its place
			// among the fields; the call order here must stay as it is for existing data to read
			// back correctly.
			ar.SerializeBoolean( ref m_bCustomPluImport );
			ar.SerializeString(  ref m_sName );
			ar.SerializeString(  ref m_sFilePath );
			ar.SerializeBoolean( ref m_bShowFileDialog );
			ar.SerializeInt32(   ref m_nImportData );
			ar.SerializeBoolean( ref m_bColumnTitles );
			// Each enum travels as an int because SerializeInt32 takes a ref int; the cast back
			// turns the values read into enum values.
			int	  nToCast = (int)m_TextImportOpType;
			ar.SerializeInt32(   ref nToCast );
			m_TextImportOpType = (DataOpType)nToCast;
			nToCast = (int)m_TextFormat;
			ar.SerializeInt32(   ref nToCast );
			m_TextFormat = (TextFormat)nToCast;
			nToCast = (int)m_DescTextFormat;
			ar.SerializeInt32(   ref nToCast );
			m_DescTextFormat = (DescTextFormat)nToCast;
			ar.SerializeBoolean( ref m_bSendToScales );
			ar.SerializeInt32(   ref m_nPriceZone );
			// The ref argument must be an ISlpSetupItem, hence the temporary and the cast back to
			// SlpArrayList.
			ISlpSetupItem tmp = m_aFieldIds;
			ar.SerializeSetupItem(ref tmp);
			m_aFieldIds = (SlpArrayList)tmp;
			// Each block below adds one version's fields in a fixed order. Example: data at
			// version 104 fills everything through m_bDelScaleBefSend. m_bCustomItemImport,
			// m_nCustomPluImportDefinition and both include flags keep their values, which on a
			// new object are false, -1 and false.
			if( nVersion >= 101 )
			{
				ar.SerializeBoolean( ref m_bIsDelImportFile );
			}
			// The keyboard number is archived before the type, the reverse of the field order.
			// Before 102, a new object keeps number 0 and type 17.
			if( nVersion >= 102 )
			{
				ar.SerializeBoolean( ref m_bIsSingleKeyboard );
				ar.SerializeInt32(   ref m_nKeyboardNo );
				ar.SerializeInt32(   ref m_nKeyboardType );
			}
			if( nVersion >= 103 )
			{
				ar.SerializeBoolean( ref m_bIsMoveFile );
				ar.SerializeBoolean( ref m_bIsBackupFile );
			}
			if( nVersion >= 104 )
			{
				ar.SerializeBoolean( ref m_bDelScaleBefSend );
			}
			if( nVersion >= 105 )
			{
				ar.SerializeBoolean( ref m_bCustomItemImport );
			}
			if( nVersion >= 106 )
			{
				ar.SerializeInt32(   ref m_nCustomPluImportDefinition );
			}
			if( nVersion >= 107 )
			{
				ar.SerializeBoolean( ref m_bIncludePriceZone );
				ar.SerializeBoolean( ref m_bIncludePriceMaster );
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

		/// <summary>
		/// Is the data in TeltavikIdEnq format
		/// </summary>
		public bool IsTeltavikIdEnq
		{
			get
			{
				return ( m_DescTextFormat == DescTextFormat.TeltavikIdEnq );
			}
		}

		/// <summary>
		/// Dispatches to the typed Copy when the operation is a SlpSetupImport and throws a plain
		/// Exception for any other type.
		/// </summary>
		public void Copy( Teltavik.Slp.SlpApp.ISlpScheduleOperation src )
		{
			if( src is SlpSetupImport ) {
				  Copy( (SlpSetupImport)src );
			}
			else
				throw new System.Exception("SlpSetupExport exception : Attempted to copy a ISlpScheduleOperation object that us not a SlpSetupImport");
		}

    	public void Copy( SlpSetupImport src )
		{
			m_sName							= src.m_sName;						
			m_sFilePath   					= src.m_sFilePath  ;				
			m_bShowFileDialog             	= src.m_bShowFileDialog    ;		
			m_nImportData                 	= src.m_nImportData ;				
			m_TextImportOpType 				= src.m_TextImportOpType;					 		
			m_bColumnTitles               	= src.m_bColumnTitles ;				
			m_TextFormat 	              	= src.m_TextFormat;  					
			m_DescTextFormat 				= src.m_DescTextFormat  ;			
			m_bSendToScales  				= src.m_bSendToScales;				
			m_nPriceZone					= src.m_nPriceZone;
			m_bCustomPluImport				= src.m_bCustomPluImport;
			m_nCustomPluImportDefinition	= src.m_nCustomPluImportDefinition;
			m_bCustomItemImport				= src.m_bCustomItemImport;
			m_bDelScaleBefSend				= src.m_bDelScaleBefSend;
			m_bIsDelImportFile				= src.m_bIsDelImportFile;
			m_bIsSingleKeyboard				= src.m_bIsSingleKeyboard;
			m_nKeyboardType					= src.m_nKeyboardType;
			m_nKeyboardNo					= src.m_nKeyboardNo;
			m_bIsMoveFile					= src.m_bIsMoveFile;
			m_bIsBackupFile					= src.m_bIsBackupFile;
			
  			// A null source list makes this one null. Otherwise the existing list is cleared and
  			// refilled in place, unboxing each element as int.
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
			m_bIncludePriceZone				= src.m_bIncludePriceZone;
			m_bIncludePriceMaster			= src.m_bIncludePriceMaster;
		}
	}
}
