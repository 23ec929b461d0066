/*
 * Holds an optional lower and upper Y value as a mutable pair. Either bound may be null, and
 * neither the constructor nor the setters check that lowerY does not exceed upperY.
 */
using GrapeCity.DataVisualization.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _YValueRange
    {
        /// <summary>
        /// Goes through the property setters, so passing null leaves that bound unset.
        /// </summary>
        public _YValueRange(double? lowerY, double? upperY)
        {
            this.lowerY = lowerY;
            this.upperY = upperY;
        }

        #region Fields

        /// <summary>
        /// A null value here means no lower bound was given; it is not zero.
        /// </summary>
        private double? _lowerY;

        private double? _upperY;

        #endregion

        #region Properties

        public double? lowerY
        {
            get
            {
                return _lowerY;
            }
            set
            {
                _lowerY = value;
            }
        }


        public double? upperY
        {
            get
            {
                return _upperY;
            }
            set
            {
                _upperY = value;
            }
        }


        #endregion
    }
}
