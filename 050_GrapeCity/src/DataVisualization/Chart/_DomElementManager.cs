/*
 * Implements IDomElementManager with members that create nothing: every factory method returns
 * null, and the unsubscribe and dispose methods have empty bodies. Code that uses this manager
 * gets no zoom buttons, scrollbars or event listeners and must handle null results from each
 * creation call.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart.Gauges;
using GrapeCity.DataVisualization.Chart.Maps;
using GrapeCity.Enterprise.Data.Evaluators.Components;

namespace GrapeCity.DataVisualization.Chart {
    public class _DomElementManager : IDomElementManager, IDisposable {
        /// <summary>
        /// Set once by the constructor; no method in the class reads it.
        /// </summary>
        private _FlexDvView _dvView = null;

        public _DomElementManager(_FlexDvView dvView) {
            _dvView = dvView;
        }

        public IUIControl _createZoomButtons(IZoomContainer zoomContainer, GrapeCity.DataVisualization.Options.IZoomButtonOption buttonsOption) {
            return null;
        }

        public IUIButton _createZoomInButton(IZoomableView zoomView, GrapeCity.DataVisualization.Options.IStyleOption btnStyle) {
            return null;
        }

        public IUIButton _createZoomOutButton(IZoomableView zoomView, GrapeCity.DataVisualization.Options.IStyleOption btnStyle) {
            return null;
        }

        public IUIButton _createZoomResetButton(IZoomableView zoomView, GrapeCity.DataVisualization.Options.IStyleOption btnStyle) {
            return null;
        }

        public IScrollbar _createScrollbar(Orientation orientation, double value, double visibleAmount, double minimum, double maximum) {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty dictionary, so callers must check for null before
        /// enumerating the listeners. Handing that null back to _unsubscribeEvents does nothing,
        /// since that method's body is empty.
        /// </summary>
        public Dictionary<string, IEventListener> _subscribeEvents(List<string> events, IMotionEventCallback callback) {
            return null;
        }

        public void _unsubscribeEvents(Dictionary<string, IEventListener> listeners) {
        }

        /// <summary>
        /// Nothing is released here; the stored _dvView reference is left as it is.
        /// </summary>
        public void dispose() {
        }
    }
}
