using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the markdown PLU report list (columns of MARKDOWNPLUTOTAL_FIELD).
	/// </summary>
	public enum SlpMarkdownPluTotalFieldId : int
	{
		slpMarkdownPluTotalTotalCount = MARKDOWNPLUTOTAL_FIELD.PRICE,
		slpMarkdownPluTotalTransactionCount = MARKDOWNPLUTOTAL_FIELD.QUANTITY,
		slpMarkdownPluTotalTransactionWeight = MARKDOWNPLUTOTAL_FIELD.WEIGHT,
	}
}
