using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    /// <summary>
    /// Implements <see cref="IBarOption"/> interface.
    /// </summary>
    public class BarOption : IBarOption
    {
        /// <summary>
        /// Every bar shape value passes straight through from the model. Null means the setting is
        /// unset there.
        /// </summary>
        private readonly PageReportModel.DV.BarOption _barOption;
    
        /// <summary>
        /// Initializes new instance of the <see cref="BarOption"/> class.
        /// </summary>
        /// <param name="barOption">Source <see cref="PageReportModel.DV.BarOption"/></param>
        public BarOption(PageReportModel.DV.BarOption barOption)
        {
            // The model is required. Nothing here is cached or evaluated.
            _barOption = barOption ?? throw new ArgumentNullException(nameof(barOption));
        }

        /// <inheritdoc />
        public double? BottomWidth => _barOption.BottomWidth;

        /// <inheritdoc />
        public double? NeckHeight => _barOption.NeckHeight;

        /// <inheritdoc />
        public double? Overlap => _barOption.Overlap;

        /// <inheritdoc />
        public double? TopWidth => _barOption.TopWidth;

        /// <inheritdoc />
        public double? Width => _barOption.Width;
    }
}
