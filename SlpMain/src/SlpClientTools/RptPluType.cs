// Written for the build: the kinds of PLU list that SlpMain's menu opens (MainForm.DoPluForm).
namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Kind of PLU list report.
	/// </summary>
	public enum RptPluType
	{
		PLU_LIST_REPORT,
		PLU_LIST_BY_PRICEZONE_REPORT,
		PLU_LIST_PROFIT_REPORT,
		PLU_LIST_WITHEANCODE_REPORT
	}
}
