/*
 * Animation settings: mode, easing, duration, delays at start and end, and a staggering switch.
 */
namespace GrapeCity.DataVisualization.Options
{
    public interface IAnimationOption: IOption
    {
        AnimationMode mode { get; set; }
        double duration { get; set; }
        AnimationEasing easing { get; set; }
        double startDelay { get; set; }
        double endDelay { get; set; }
        bool staggering { get; set; }
    }
}
