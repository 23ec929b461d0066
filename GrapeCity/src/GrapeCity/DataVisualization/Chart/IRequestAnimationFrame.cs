/*
 * Schedules a frame callback, optionally for a given control, or schedules a callback to run after
 * a delay.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRequestAnimationFrame
    {
        void requestAnimationFrame(IIFrameCallBack callBack, IControl control = null);
        void setTimeOut(double delay, ICallback callBack);
    }
}
