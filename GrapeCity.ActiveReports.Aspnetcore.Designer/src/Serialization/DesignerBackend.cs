using System.Text.Json;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The JSON options the designer backend answers with (declared nowhere: written from ApiResult and
	/// JsonStreamExtensions, which serialize through them): the report list and resource descriptors in the designer's
	/// form, by the converters written for them.
	/// </summary>
	internal static class DesignerBackend
	{
		public static readonly JsonSerializerOptions JsonSerializerOptions = new JsonSerializerOptions
		{
			Converters =
			{
				new ReportInfoJsonConverter(),
				new ReportResourceDescriptorJsonConverter(),
				new ResourceDescriptorJsonConverter(),
			}
		};
	}
}
