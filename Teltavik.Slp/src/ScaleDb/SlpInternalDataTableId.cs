using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Server tables the database server opens by itself, under the ids of SlpDataTableId.
	/// </summary>
	public enum SlpInternalDataTableId
	{
		PLU = SlpDataTableId.PLU,
		ITEM = SlpDataTableId.IzItem,
		PRICE_CHANGE = SlpDataTableId.PriceChanges,
		CONFIG_DATASET = SlpDataTableId.ConfigDataSet,
	}
}
