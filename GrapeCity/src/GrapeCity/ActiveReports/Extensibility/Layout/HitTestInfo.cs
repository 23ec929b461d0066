using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Describes the result of a hit test on a laid out page.
    /// </summary>
    public struct HitTestInfo
    {
        private readonly HitTestResult result;
        private readonly IReportItem reportItem;
        private readonly string interactiveAreaId;
        private readonly string data;

        /// <summary>
        /// Initializes a new instance of the <see cref="HitTestInfo"/> structure.
        /// </summary>
        /// <param name="result">The hit test result.</param>
        /// <param name="underlyingArea">The layout area under the hit point.</param>
        /// <param name="interactiveAreaID">The identifier of the interactive area.</param>
        /// <param name="data">The data associated with the hit.</param>
        public HitTestInfo(HitTestResult result, ILayoutArea underlyingArea, string interactiveAreaID, string data)
        {
            this.result = result;
            // When there is no area or the area has no content range, the item, the area id and
            // the data are all cleared. The given id and data are then discarded even if they are
            // not null.
            if (underlyingArea != null && underlyingArea.ContentRange != null)
            {
                reportItem = underlyingArea.ContentRange.Owner;
                interactiveAreaId = interactiveAreaID;
                this.data = data;
            }
            else
            {
                reportItem = null;
                interactiveAreaId = null;
                this.data = null;
            }
        }

        /// <summary>
        /// Gets the hit test result.
        /// </summary>
        public HitTestResult HitTestResult
        {
            get { return result; }
        }

        /// <summary>
        /// Gets a value indicating whether the hit point is in an area that accepts events.
        /// </summary>
        public bool AcceptsEvents
        {
            // Only the two interactive-area results accept events. Other non-default results are
            // in an area but do not accept events.
            get { return result == HitTestResult.InteractiveArea || result == HitTestResult.TooltipInteractiveArea; }
        }

        /// <summary>
        /// Gets a value indicating whether the hit point is in any area.
        /// </summary>
        public bool IsInArea
        {
            // The default value of the enum counts as "no area"; every other value counts as a
            // hit.
            get { return result != default(HitTestResult); }
        }

        /// <summary>
        /// Gets the report item under the hit point.
        /// </summary>
        public IReportItem ReportItem
        {
            get { return reportItem; }
        }

        /// <summary>
        /// Gets the identifier of the interactive area under the hit point.
        /// </summary>
        public string InteractiveAreaId
        {
            get { return interactiveAreaId; }
        }

        /// <summary>
        /// Gets the data associated with the hit.
        /// </summary>
        public string Data
        {
            get { return data; }
        }
    }
}
