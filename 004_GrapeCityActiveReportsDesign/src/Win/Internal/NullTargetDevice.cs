/*
 * A single shared layout target device that answers every feature query with unsupported, empty
 * capabilities.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class NullTargetDevice : ITargetDevice
	{
		/// <summary>
		/// The private constructor keeps Instance as the only object.
		/// </summary>
		private NullTargetDevice() { }

		public static readonly ITargetDevice Instance = new NullTargetDevice();

		public DeviceCapabilities this[Features feature]
		{
			get { return new DeviceCapabilities(false, null); }
		}
	}
}
