// Written for the build: the kinds of date report that SlpMain's menu opens (MainForm.DoDailyTotal).
namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Span of a totals report by date.
	/// </summary>
	public enum RptDateType
	{
		DAY,
		WEEK,
		BATCHDAY,
		BATCHWEEK
	}
}
