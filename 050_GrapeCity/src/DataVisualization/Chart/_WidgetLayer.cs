/*
 * Keeps an ordered list of trackers that the layer draws when rendered. Callers add and remove
 * trackers one at a time or drop them all with _reset. Hit testing on this layer returns no
 * result.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Data;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// StandardName: _WidgetLayer
    /// </summary>
    public class _WidgetLayer : ILayer
    {
        private List<ITracker> _trackers;

        public _WidgetLayer()
        {
            _trackers = new List<ITracker>();
        }
        /// <summary>
        /// StandardName: render
        /// </summary>
        public void render(IRender render)
        {
            // Trackers are drawn in the order they were appended, so later ones paint over earlier
            // ones.
            foreach (var s in _trackers)
                s.draw(render);
        }

        /// <summary>
        /// StandardName: hitTest
        /// </summary>
        public HitTestResult hitTest(IPoint point)
        {

            return null;
        }

        /// <summary>
        /// StandardName: _appendTracker
        /// </summary>
        public void _appendTracker(ITracker tracker)
        {
            _trackers.push(tracker);
        }

        /// <summary>
        /// StandardName: _removeTracker
        /// </summary>
        public void _removeTracker(ITracker tracker)
        {
            // Removes the first entry equal to the given tracker, located by indexOf.
            _trackers.splice(_trackers.indexOf(tracker), 1);
        }

        /// <summary>
        /// StandardName: _reset
        /// </summary>
        public void _reset()
        {
            // Assigns a fresh list rather than clearing the old one.
            _trackers = new List<ITracker>();
        }
    }
}
