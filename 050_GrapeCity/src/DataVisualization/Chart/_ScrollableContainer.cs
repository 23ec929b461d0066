/*
 * Manages a pair of scrollbars for an owner. The owner creates them, and their scroll callbacks
 * turn a change on one axis into a two-axis _scrollTo call on the owner. Pointer and touch events
 * from the owner's view are subscribed through its event handler proxy. Each event marks the
 * scrollbars active while the point hits the owner and inactive otherwise. The constructor
 * subscribes to events before it creates the scrollbars, so every handler checks each scrollbar
 * for null. dispose releases both scrollbars and then unsubscribes the listeners.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ScrollableContainer : IScrollableContainer, IDisposable
    {
        private IScrollbar _horizontalScrollbar;
        private IScrollbar _verticalScrollbar;
        private Dictionary<string, IEventListener> _eventListeners_;
        /// <summary>
        /// Thickness of the scrollbar strip. _ScrollUtility reads it to place the vertical bar on
        /// the right edge and the horizontal bar on the bottom edge.
        /// </summary>
        public const double VSCROLLBAR_WIDTH_OR_HSCROLLBAR_HEIGHT = 11;
        private IScrollableContainerOwner _owner_;
        public IScrollableContainerOwner _owner
        {
            get
            {
                return _owner_;
            }
            private set
            {
                _owner_ = value;
            }
        }
        public _ScrollableContainer(IScrollableContainerOwner owner)
        {
            _owner = owner;
            _initEventListeners();
            _initScrollbars();
        }
        private void _initEventListeners()
        {
            // With no view or no proxy, no events are subscribed and _eventListeners_ stays null,
            // so dispose has nothing to unsubscribe.
            var dv = _ViewUtility._dvView(_owner);
            if (dv == null)
            {
                return;
            }
            var eventHandlerProxy = _DvViewUtility._elementEventHandlerProxy(dv);
            if (eventHandlerProxy == null)
            {
                return;
            }
            var moveEvents = new List<string>() { "mouseenter", "mousemove", "mouseleave", "touchstart", "touchend" };
            var listener = eventHandlerProxy._subscribeEvents(moveEvents, (a) =>
            {
                _onMotionEvent(a);
            });
            _eventListeners_ = listener;
        }
        private void _initScrollbars()
        {
            _horizontalScrollbar = _owner._createScrollbar(Orientation.Horizontal);
            if (_horizontalScrollbar != null)
            {
                _horizontalScrollbar._scrollCallback = _onHScroll;
            }
            _verticalScrollbar = _owner._createScrollbar(Orientation.Vertical);
            if (_verticalScrollbar != null)
            {
                _verticalScrollbar._scrollCallback = _onVScroll;
            }

        }
        /// <summary>
        /// s is the new vertical position. The horizontal position comes from the other scrollbar's
        /// current value, or 0 when there is none, so the owner always gets both coordinates.
        /// </summary>
        private void _onVScroll(double s, double o)
        {
            var offset = _hScrollbar != null ? _hScrollbar._value : 0;
            _owner._scrollTo(offset, s);
        }
        private void _onHScroll(double s, double o)
        {
            var offset = _vScrollbar != null ? _vScrollbar._value : 0;
            _owner._scrollTo(s, offset);
        }
        private void _onMotionEvent(MotionEvent a)
        {
            // An up action deactivates the scrollbars at once and skips the hit test.
            if (a.action == MotionEvent.ACTION_UP)
            {
                _inactive();
                return;
            }

            var isHitTested = _owner._isHitTested(a.x, a.y);
            if (isHitTested)
            {
                _active();
            }
            else
            {
                _inactive();
            }
        }
        public IScrollbar _hScrollbar
        {
            get
            {
                return _horizontalScrollbar;
            }
        }
        public IScrollbar _vScrollbar
        {
            get
            {
                return _verticalScrollbar;
            }
        }
        /// <summary>
        /// Only scrollbars whose state flips are refreshed, so repeated move events over the owner
        /// cause no extra redraws. Returns true if at least one scrollbar changed.
        /// </summary>
        public bool _active()
        {
            var changed = false;

            if (_horizontalScrollbar != null && !_horizontalScrollbar._isActive)
            {
                _horizontalScrollbar._isActive = true;
                _horizontalScrollbar._refresh();
                changed = true;
            }

            if (_verticalScrollbar != null && !_verticalScrollbar._isActive)
            {
                _verticalScrollbar._isActive = true;
                _verticalScrollbar._refresh();
                changed = true;
            }

            return changed;
        }
        /// <summary>
        /// Mirror of _active: it refreshes only the scrollbars that were active and reports
        /// nothing.
        /// </summary>
        public void _inactive()
        {
            if (_horizontalScrollbar != null && _horizontalScrollbar._isActive)
            {
                _horizontalScrollbar._isActive = false;
                _horizontalScrollbar._refresh();
            }

            if (_verticalScrollbar != null && _verticalScrollbar._isActive)
            {
                _verticalScrollbar._isActive = false;
                _verticalScrollbar._refresh();
            }
        }

        public void dispose()
        {
            if (_horizontalScrollbar != null)
            {
                _horizontalScrollbar.dispose();
                _horizontalScrollbar = null;
            }
            if (_verticalScrollbar != null)
            {
                _verticalScrollbar.dispose();
                _verticalScrollbar = null;
            }
            // The proxy is looked up again through the owner; if it can no longer be found, the
            // listeners are dropped without being unsubscribed. Clearing the fields makes a second
            // dispose call do nothing.
            if (_eventListeners_ != null)
            {
                var eventHandlerProxy = _DvViewUtility._elementEventHandlerProxy(_ViewUtility._dvView(_owner));
                if (eventHandlerProxy != null)
                {
                    eventHandlerProxy._unsubscribeEvents(_eventListeners_);
                }
                _eventListeners_ = null;
            }
        }
    }
}
