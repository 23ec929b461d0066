/*
 * Reports whether a device supports a feature and, if so, holds an untyped descriptor that callers
 * cast to the feature's value type.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout {
	public struct DeviceCapabilities {
		readonly bool supported;
		readonly object supportedFeatureMap;

		public DeviceCapabilities(bool supported, object supportedFeatureMap) {
			this.supported = supported;
			this.supportedFeatureMap = supportedFeatureMap;
		}

		public bool Supported => supported;

		public object Descriptor => supportedFeatureMap;
	}
}
