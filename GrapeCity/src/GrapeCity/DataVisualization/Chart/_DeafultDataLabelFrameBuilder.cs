using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Class _DeafultDataLabelFrameBuilder.
    /// </summary>
    public class _DeafultDataLabelFrameBuilder
    {
        /// <summary>
        /// Gets the builder.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="option">The option.</param>
        /// <returns>IDataLabelFrameBuilder.</returns>
        public static IDataLabelFrameBuilder _getBuilder(IPointView point, IMultiFunctionalDataLabelOption option)
        {
            // Every point and option pair gets the multi-functional frame builder; no other
            // builder is chosen here.
            return new _MultiFunctionalDataLabelFrameBuilder(point, option);
        }
    }
}
