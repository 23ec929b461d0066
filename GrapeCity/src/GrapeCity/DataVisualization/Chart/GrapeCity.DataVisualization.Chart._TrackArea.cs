/*
 * Abstract base for area trackers; it only narrows the constructor's option to ITrackAreaOption.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public abstract class _TrackArea:_Tracker
{
public _TrackArea(ITrackAreaOption option):base(option){}
}

}
