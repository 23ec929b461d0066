/*
 * A disposable scroll container with an owner and horizontal and vertical scrollbars. It has one
 * call that activates it and reports a bool, and another that deactivates it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface IScrollableContainer : IDisposable
    {
        IScrollableContainerOwner _owner
        {
            get;
        }

        IScrollbar _hScrollbar
        {
            get;
        }

        IScrollbar _vScrollbar
        {
            get;
        }

        bool _active();
        void _inactive();
    }
}
