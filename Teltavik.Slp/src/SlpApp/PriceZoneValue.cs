// Written for the build: one price-zone value of a PLU field, which the PLU table and the text
// export hand around in lists but the first commit does not hold.
using System;

namespace Teltavik.Slp.SlpApp
{
	[Serializable]
	public class PriceZoneValue
	{
		public long	nPluNo;
		public int	nZone;
		public int	nFieldId;
		public int	nValue;
	}
}
