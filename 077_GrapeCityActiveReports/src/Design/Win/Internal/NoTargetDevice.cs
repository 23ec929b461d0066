/*
 * A shared, single-instance target device that answers every feature query with a new
 * DeviceCapabilities built from false and null.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class NoTargetDevice : ITargetDevice
    {
        public static readonly ITargetDevice Instance = new NoTargetDevice();

        private NoTargetDevice()
        {
        }

        public DeviceCapabilities this[Features feature]
        {
            get { return new DeviceCapabilities(false, null); }
        }
    }
}
