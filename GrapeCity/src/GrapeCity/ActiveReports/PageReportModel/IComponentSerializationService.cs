using System.IO;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Writes a report component to a stream and reads it back.
	/// </summary>
	public interface IComponentSerializationService
	{
		/// <summary>
		/// Writes the object to the stream.
		/// </summary>
		void Serialize(object sourceObject, Stream toStream);

		/// <summary>
		/// Reads an object from the stream.
		/// </summary>
		object Deserialize(Stream fromStream);
	}
}
