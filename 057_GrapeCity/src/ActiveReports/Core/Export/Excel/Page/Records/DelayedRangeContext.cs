namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>Written from its caller (CellRange2.GetDelayedContext): the delayed context over a cell range.</summary>
	internal sealed class DelayedRangeContext : IDelayedContext
	{
		private readonly CellRange3 range;

		public DelayedRangeContext(CellRange3 range)
		{
			this.range = range;
		}
	}
}
