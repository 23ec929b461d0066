/*
 * A show view model that also returns its list of trackers.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public interface IShowTrackerViewModel : IShowViewModel
    {
        List<ITracker> _tracker();
    }
}
