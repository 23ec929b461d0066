/*
 * Immutable result of a hit test, pairing the kind of hit with the report item, interactive area
 * id and data found at the point.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public struct HitTestInfo
	{
		private readonly HitTestResult result;
		private readonly IReportItem reportItem;
		private readonly string interactiveAreaId;
		private readonly string data;

		public HitTestInfo(HitTestResult result, ILayoutArea underlyingArea, string interactiveAreaID, string data)
		{
			this.result = result;
			// Item, area id and data are kept only when the area has a content range; otherwise
			// all three are null even if non-null arguments were passed. The result kind is kept
			// in both cases.
			if (underlyingArea != null && underlyingArea.ContentRange != null)
			{
				this.reportItem = underlyingArea.ContentRange.Owner;
				this.interactiveAreaId = interactiveAreaID;
				this.data = data;
			}
			else
			{
				this.reportItem = null;
				this.interactiveAreaId = null;
				this.data = null;
			}
		}

		public HitTestResult HitTestResult => this.result;

		public bool AcceptsEvents => this.result == HitTestResult.InteractiveArea || this.result == HitTestResult.TooltipInteractiveArea;

		/// <summary>
		/// Any result other than Nowhere counts as being inside an area.
		/// </summary>
		public bool IsInArea => this.result != HitTestResult.Nowhere;

		public IReportItem ReportItem => this.reportItem;

		public string InteractiveAreaId => this.interactiveAreaId;

		public string Data => this.data;
	}
}
