/*
 * Abstract base for line trackers; it only narrows the constructor's option to ITrackLineOption.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public abstract class _TrackLine:_Tracker
{
public _TrackLine(ITrackLineOption option):base(option){}
}

}
