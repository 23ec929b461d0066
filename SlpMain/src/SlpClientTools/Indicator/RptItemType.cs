// Written for the build: the kind of indicator item report that SlpMain's menu opens
// (MainForm.DoIndicatorItemList).
namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Kind of indicator item report.
	/// </summary>
	public enum RptItemType
	{
		IZ_ITEMLIST_REPORT
	}
}
