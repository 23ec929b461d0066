using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A service that gives the serializer for a type of report component.
	/// </summary>
	public interface IComponentSerializationProvider
	{
		/// <summary>
		/// Gets the serializer (an <see cref="IComponentSerializationService"/>) for the type.
		/// </summary>
		object GetSerializer(Type objectType);
	}
}
