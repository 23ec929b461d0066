using System;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	/// <summary>
	/// Defines extensions for a <see cref="ITargetDevice">ITargetDevice</see>.
	/// </summary>
	public static class ITargetDeviceExtensions
	{
		/// <summary>
		/// Resolution that target device supports.
		/// </summary>
		/// <param name="device">Target device. This parameter is this-pointer.</param>
		/// <returns>Device resoluton.</returns>
		public static System.Drawing.SizeF GetResolution(this ITargetDevice device)
		{
			// This throws rather than returning a default, so callers must know the device
			// supports resolution or catch NotSupportedException.
			if (!device[Features.FeatureResoluton].Supported)
			{
				throw new System.NotSupportedException("This device does not support 'Resolution'");
			}
			// The descriptor must be a boxed SizeF, otherwise the cast throws
			// InvalidCastException.
			return (System.Drawing.SizeF)device[Features.FeatureResoluton].Descriptor;
		}

		/// <summary>
		/// The target device kind that device object represents.
		/// </summary>
		/// <param name="device">Target device. This parameter is this-pointer.</param>
		/// <returns>Target device kind.</returns>
		public static TargetDeviceKind GetTargetDeviceKind(this ITargetDevice device)
		{
			// As with GetResolution, an unsupported feature throws NotSupportedException instead
			// of returning a default.
			if (!device[Features.TargetDevice].Supported)
			{
				throw new NotSupportedException("This device does not support 'TargetDeviceKind'");
			}
			// The descriptor must hold a boxed TargetDeviceKind, otherwise the cast throws.
			return (TargetDeviceKind)device[Features.TargetDevice].Descriptor;
		}
	}
}
