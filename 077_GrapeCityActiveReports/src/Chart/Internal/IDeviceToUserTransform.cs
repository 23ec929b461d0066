namespace GrapeCity.ActiveReports.Chart.Internal
{
    using System.Drawing;

    /// <summary>
    /// Maps one point from device space to user space. The reverse mapping is not part of this
    /// contract.
    /// </summary>
    internal interface IDeviceToUserTransform
    {
        /// <summary>
        /// Transforms from the chart's device to user points.
        /// </summary>
        /// <param name="devicePoints">The device points.</param>
        PointF TransformDeviceToUser(PointF devicePoints);
    }
}
