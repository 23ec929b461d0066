/*
 * Writes to a BinaryWriter and reads back from a BinaryReader; the read also takes a DeviceInfo.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	using System.IO;
	using GrapeCity.ActiveReports.Core.Document;

	internal interface IQuickSerializable
	{
		void QuickSave(BinaryWriter writer);
		void QuickLoad(DeviceInfo deviceInfo, BinaryReader reader);
	}
}
