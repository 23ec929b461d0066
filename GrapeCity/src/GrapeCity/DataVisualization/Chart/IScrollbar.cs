/*
 * A disposable scrollbar with a fixed orientation and a settable value. It has a read-only
 * minimum, maximum and visible amount, plus a settable active flag, bounds and scroll callback,
 * and a refresh call.
 */
using GrapeCity.DataVisualization.Chart.Components;

namespace GrapeCity.DataVisualization.Chart
{
    public interface IScrollbar : IDisposable
    {
        Orientation _orientation { get; }

        double _value { get; set; }

        double _visibleAmount { get; }

        double _minimum { get; }

        double _maximum { get; }

        bool _isActive { get; set; }

        IRectangle _bounds { get; set; }

        ScrollCallback _scrollCallback { get; set; }

        void _refresh();
    }
}
