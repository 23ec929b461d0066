using Teltavik.Slp.Setup;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Export data ids: a database table is exported under its SlpDataTableId, a production table
	/// under 1000 plus its SlpProdTableId, so every production table id lies below this limit.
	/// </summary>
	public static class SlpTableFactory
	{
		public const int nDataTableIdLimit = 1000 + (int)SlpProdTableId.SlpProdTable_End;
	}
}
