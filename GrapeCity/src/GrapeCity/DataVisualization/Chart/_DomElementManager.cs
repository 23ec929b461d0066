/*
 * Implements IDomElementManager so that no zoom buttons, scrollbars or event listeners are
 * produced. It stores the view given to its constructor, each create method and _subscribeEvents
 * return null whatever their arguments, and _unsubscribeEvents and dispose do nothing.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
  public class _DomElementManager : IDomElementManager, IDisposable {
    private _FlexDvView _dvView;

    public _DomElementManager(_FlexDvView dvView) { this._dvView = dvView; }

    public IUIControl _createZoomButtons(
      IZoomContainer zoomContainer,
      IZoomButtonOption buttonsOption
    ) {
      return null;
    }

    public IUIButton _createZoomInButton(
      IZoomableView zoomView,
      IStyleOption btnStyle
    ) {
      return null;
    }

    public IUIButton _createZoomOutButton(
      IZoomableView zoomView,
      IStyleOption btnStyle
    ) {
      return null;
    }

    public IUIButton _createZoomResetButton(
      IZoomableView zoomView,
      IStyleOption btnStyle
    ) {
      return null;
    }

    public IScrollbar _createScrollbar(
      Orientation orientation,
      double value,
      double visibleAmount,
      double minimum,
      double maximum
    ) {
      return null;
    }

    public Dictionary<string, IEventListener> _subscribeEvents(
      List<string> events,
      IMotionEventCallback callback
    ) {
      // Callers get null rather than an empty dictionary. Passing this result straight back to
      // _unsubscribeEvents is accepted, because that method ignores its argument.
      return null;
    }

    public void _unsubscribeEvents(Dictionary<string, IEventListener> listeners
    ) {}

    public void dispose() {}
  }
}
