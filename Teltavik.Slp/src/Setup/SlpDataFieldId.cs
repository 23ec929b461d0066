using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of table columns that the setup and the imports test as plain ints: the PLU
	/// field list (SlpSetup.m_aPluFields) holds the columns of PLU_FIELDS, the customer import
	/// the columns of CUSTOMER_FIELDS.
	/// </summary>
	public static class SlpDataFieldId
	{
		public const int slpPluUnitPrice = (int)PLU_FIELDS.UNITPRICE;
		/// <summary>Pack weight: the PLU's fixed weight.</summary>
		public const int slpPluPackWtPackWt = (int)PLU_FIELDS.FIXWGHT;
		/// <summary>Pack count of the PLU.</summary>
		public const int slpPluFourthPackWt = (int)PLU_FIELDS.PACKQUANT;
		/// <summary>Mean pack weight: the PLU's nominal weight.</summary>
		public const int slpPluPackWtMeanPackWts = (int)PLU_FIELDS.NOMINAL;
		public const int slpPluATaraWt = (int)PLU_FIELDS.TARE;
		/// <summary>Sale mode: whether the PLU sells by weight or by piece.</summary>
		public const int slpPluPieceWeightFlag = (int)PLU_FIELDS.SALEMODE;
		public const int RECNO_CUSTOMER = (int)CUSTOMER_FIELDS.CUSTOMER_NO;
	}
}
