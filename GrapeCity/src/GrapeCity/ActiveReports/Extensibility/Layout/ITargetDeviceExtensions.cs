using System;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Provides extension methods for target device.
    /// </summary>
    public static class ITargetDeviceExtensions
    {   
        /// <summary>
        /// Get resolution from target device
        /// </summary>
        /// <exception cref="NotSupportedException">If device does not support resolution feature defined.</exception>
        /// <param name="device">The target device.</param>
        /// <returns>The <see cref="SizeF"/>.</returns>
        public static SizeF GetResolution(this ITargetDevice device)
        {
            // Both checks read the same feature entry. Checking Supported first turns an
            // unsupported feature into a NotSupportedException instead of a bad cast on the
            // descriptor.
            if (!device[Features.FeatureResoluton].Supported)
            {
                throw new NotSupportedException("This device does not support 'Resolution'");
            }

            // The descriptor is unboxed straight to SizeF. A device that reports support with
            // another descriptor type throws InvalidCastException here.
            return (SizeF)device[Features.FeatureResoluton].Descriptor;
        }

        /// <summary>
        /// Get target device kind from target device
        /// </summary>
        /// <exception cref="NotSupportedException">If device does not support target device kind feature defined.</exception>
        /// <param name="device">The target device.</param>
        /// <returns>The <see cref="TargetDeviceKind"/>.</returns>
        public static TargetDeviceKind GetTargetDeviceKind(this ITargetDevice device)
        {
            if (!device[Features.TargetDevice].Supported)
            {
                throw new NotSupportedException("This device does not support 'TargetDeviceKind'");
            }

            // Unboxing only succeeds if the descriptor is boxed as this exact enum type.
            return (TargetDeviceKind)device[Features.TargetDevice].Descriptor;
        }
    }
}
