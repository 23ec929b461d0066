using System.Collections;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Utils
{
	/// <summary>
	/// Orders rows of the IZ transaction production table (IzTableTranProd) by its key: read
	/// date, read time, then indicator number.
	/// </summary>
	public class DataIzTranRowComparer : DataRowComparerEx2
	{
		public DataIzTranRowComparer()
			: base(new ArrayList(new int[] { (int)IZ_TRANPROD_FIELDS.DATE, (int)IZ_TRANPROD_FIELDS.TIME, (int)IZ_TRANPROD_FIELDS.INDICATORNO }))
		{
		}
	}
}
