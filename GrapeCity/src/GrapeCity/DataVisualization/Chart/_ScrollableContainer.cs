/*
 * Attaches a horizontal and a vertical scrollbar to an owner and shows or hides them as the
 * pointer moves over the owner. The constructor first subscribes to pointer and touch events on
 * the owner's view, then asks the owner for both bars. It wires each bar's scroll callback to the
 * owner's _scrollTo, pairing the moved bar's value with the other bar's current value. Event
 * handling toggles the bars through _active and _inactive, and dispose releases both bars and
 * unsubscribes the listeners.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ScrollableContainer : IScrollableContainer, IDisposable
    {
        public IScrollableContainerOwner _owner { get; private set; }
        private IScrollbar _hScrollbarField;
        private IScrollbar _vScrollbarField;
        private Dictionary<string, IEventListener> _scrollableContainerEventListeners;

        /// <summary>
        /// Bar thickness used by _ScrollUtility for both the vertical bar's width and the
        /// horizontal bar's height.
        /// </summary>
        public const double VSCROLLBAR_WIDTH_OR_HSCROLLBAR_HEIGHT = 11;

        public _ScrollableContainer(IScrollableContainerOwner owner)
        {
            _owner = owner;
            // Events are registered before the bars exist, so an early event finds null fields,
            // which _active and _inactive skip.
            _RegisterScrollableContainerEvents();
            _CreateScrollbar();
        }

        private void _RegisterScrollableContainerEvents()
        {
            IDvView dvView = _ViewUtility._dvView(_owner);
            // Without a view or proxy no listeners are stored, so dispose has nothing to
            // unsubscribe.
            if (dvView == null)
            {
                return;
            }

            IElementEventHandlerProxy elementEventHandlerProxy = _DvViewUtility._elementEventHandlerProxy(dvView);
            if (elementEventHandlerProxy == null)
            {
                return;
            }

            List<string> callbackEventList = new List<string>
            {
                "mouseenter", "mousemove", "mouseleave",
                "touchstart", "touchend"
            };

            _scrollableContainerEventListeners = elementEventHandlerProxy._subscribeEvents(callbackEventList, (MotionEvent motionEvent) =>
            {
                // An up action always deactivates, even over the owner; otherwise the owner's hit
                // test at the event position decides.
                bool isHitTested = motionEvent.action != MotionEvent.ACTION_UP && _owner._isHitTested(motionEvent.x, motionEvent.y);
                if (isHitTested)
                {
                    _active();
                }
                else
                {
                    _inactive();
                }
            });
        }

        private void _CreateScrollbar()
        {
            _hScrollbarField = _owner._createScrollbar(Orientation.Horizontal);
            if (_hScrollbarField != null)
            {
                // The callback's first argument becomes x, and the vertical bar's current value is
                // kept as y, or 0 if there is no vertical bar.
                _hScrollbarField._scrollCallback = (x, y) => _owner._scrollTo(x, _vScrollbarField == null ? 0 : _vScrollbarField._value);
            }

            _vScrollbarField = _owner._createScrollbar(Orientation.Vertical);
            if (_vScrollbarField != null)
            {
                // The callback's first argument becomes y, and x comes from the horizontal bar, or
                // 0 if there is no horizontal bar.
                _vScrollbarField._scrollCallback = (x, y) => _owner._scrollTo(_hScrollbarField == null ? 0 : _hScrollbarField._value, x);
            }
        }

        public IScrollbar _hScrollbar => _hScrollbarField;
        public IScrollbar _vScrollbar => _vScrollbarField;

        /// <summary>
        /// Returns true only if at least one bar changed from inactive to active; a bar refreshes
        /// only when its state flips, so repeated mousemove events cause no extra refreshes.
        /// </summary>
        public bool _active()
        {
            bool resultOfActive = false;
            if (_hScrollbarField != null && !_hScrollbarField._isActive)
            {
                _hScrollbarField._isActive = true;
                _hScrollbarField._refresh();
                resultOfActive = true;
            }

            if (_vScrollbarField != null && !_vScrollbarField._isActive)
            {
                _vScrollbarField._isActive = true;
                _vScrollbarField._refresh();
                resultOfActive = true;
            }

            return resultOfActive;
        }

        /// <summary>
        /// Mirrors _active: only bars that are currently active are switched off and refreshed.
        /// </summary>
        public void _inactive()
        {
            if (_hScrollbarField != null && _hScrollbarField._isActive)
            {
                _hScrollbarField._isActive = false;
                _hScrollbarField._refresh();
            }

            if (_vScrollbarField != null && _vScrollbarField._isActive)
            {
                _vScrollbarField._isActive = false;
                _vScrollbarField._refresh();
            }
        }

        public void dispose()
        {
            // Nulling the fields makes a second dispose skip the bars.
            if (_hScrollbarField != null)
            {
                _hScrollbarField.dispose();
                _hScrollbarField = null;
            }

            if (_vScrollbarField != null)
            {
                _vScrollbarField.dispose();
                _vScrollbarField = null;
            }

            if (_scrollableContainerEventListeners != null)
            {
                // The proxy is looked up again from the owner's view; the listener field is
                // cleared even if no proxy is found.
                IElementEventHandlerProxy elementEventHandlerProxy = _DvViewUtility._elementEventHandlerProxy(_ViewUtility._dvView(_owner));
                if (elementEventHandlerProxy != null)
                {
                    elementEventHandlerProxy._unsubscribeEvents(_scrollableContainerEventListeners);
                }
                _scrollableContainerEventListeners = null;
            }
        }
    }
}
