using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    using z = System.Decimal;

    /// <summary>
    /// Defines the  WidgetLayer class.
    /// </summary>
    public class _WidgetLayer : ILayer
    {
        private List<ITracker> _trackers = new List<ITracker>();
        #region implements ILayer

        /// <summary>
        /// Trackers are drawn in list order, so a tracker appended later is drawn over earlier
        /// ones.
        /// </summary>
        public void render(IRender render)
        {
            foreach (var tracker in this._trackers)
            {
                tracker.draw(render);
            }
        }

        /// <summary>
        /// This layer never reports hits.
        /// </summary>
        public HitTestResult hitTest(IPoint point) { return null; }

        #endregion

        /// <summary>
        /// Appends tracker to the end of trackers list.
        /// </summary>
       public void _appendTracker(ITracker tracker)
        {
            this._trackers.push(tracker);
        }

        /// <summary>
        /// Removes specified tracker in the trackers list.
        /// </summary>
        public void _removeTracker(ITracker tracker)
        {
            this._trackers.splice(this._trackers.indexOf(tracker), 1);
        }

        /// <summary>
        /// Resets the trackers list.
        /// </summary>
       public void _reset()
        {
            // Replaces the list rather than clearing it.
            this._trackers = new List<ITracker>();
        }
    }
}
