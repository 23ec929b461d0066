/*
 * Holds one import column's database field, SlpField and table, plus five flags marking special
 * columns; IsDataField is true only when none of the flags is set.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.AppLogic
{
	public class ImportField
	{
		public bool		m_bIsPriceZone;
		public bool		m_bIsPriceZoneFlag;
		public bool		m_bIsCommand;
		public bool		m_bIsPriceMaster;
		public bool		m_bIsEmzPriceField;
		public SlpDbField  m_DbField;
		public SlpField m_SlpField;
		public SlpDbTable   m_Table;

		public ImportField()
		{
		}

		/// <summary>
		/// Leaves every flag false, so IsDataField starts out true.
		/// </summary>
		public ImportField(SlpDbField dbField, SlpDbTable table )
		{
			m_DbField = dbField;
			m_Table = table;

		}

		public bool	IsDataField
		{
			get{ return ( !m_bIsPriceZone && !m_bIsPriceZoneFlag && !m_bIsCommand && 
								!m_bIsPriceMaster && !m_bIsEmzPriceField); }
		}
	}
}
