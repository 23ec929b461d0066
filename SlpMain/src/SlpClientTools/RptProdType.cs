// Written for the build: the kinds of production report that SlpMain's menu opens
// (MainForm.DoHourlyTotal).
namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// What a production totals report counts by.
	/// </summary>
	public enum RptProdType
	{
		PRODUCTION,
		OPERATOR,
		SCALE,
		BATCH
	}
}
