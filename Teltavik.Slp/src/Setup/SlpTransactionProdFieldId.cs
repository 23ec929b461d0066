using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the production transaction list (columns of TRANPROD_FIELDS, as
	/// SlpSetupTransactionProd.Initialization numbers them). The transaction has one pack
	/// quantity column, which both the total packs and the piece count name.
	/// </summary>
	public enum SlpTransactionProdFieldId : int
	{
		slpTransactionDisplayingDataStorePack = TRANPROD_FIELDS.PRICE,
		slpTransactionDisplayingDataTransactTotalPpacks = TRANPROD_FIELDS.PACKQUANT,
		slpTransactionDisplayingDataPieceCount = TRANPROD_FIELDS.PACKQUANT,
		slpTransactionDisplayingDataTransactWeight = TRANPROD_FIELDS.WEIGHT,
	}
}
