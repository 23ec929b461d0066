/*
 * Indexer that returns the device capabilities for each Features value.
 */
namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ITargetDevice
	{
		DeviceCapabilities this[Features feature] { get; }
	}
}
