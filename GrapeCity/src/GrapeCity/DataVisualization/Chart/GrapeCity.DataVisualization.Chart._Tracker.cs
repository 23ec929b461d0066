/*
 * Base for trackers that holds the option given at construction. By default it draws nothing and
 * contains no point until a subclass overrides draw and contains.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public abstract class _Tracker:ITracker
{
ITrackerOption _option;
public ITrackerOption option{get
{return _option;}
private set
{_option = value;}
}
public _Tracker(ITrackerOption option)
{this.option = option;}

public virtual void draw(IRender render){}

public virtual bool contains(IPoint pt){return false;}

}

}
