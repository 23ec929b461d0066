using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using System;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Wraps a zoomable view together with its zoom buttons; it is disposable, so whoever creates
    /// it must dispose it.
    /// </summary>
    public interface IZoomContainer : IDisposable {

        /// <summary>
        ///   @internal
        /// </summary>
        IZoomableView _zoomView { get; }

        /// <summary>
        ///   @internal
        /// </summary>
        IUIControl _zoomButtons { get; }

        /// <summary>
        ///   @internal
        /// </summary>
        bool _active();

        /// <summary>
        ///   @internal
        /// </summary>
        void _inactive();

    }


}
