/*
 * Encodes a Custom as its InnerXML, with null staying null. Decodes any string, null included,
 * into a new Custom.
 */
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal static class CustomSerializers
	{
		internal static readonly Coders.Coder<Custom> Custom = new Coders.Coder<Custom>((Custom a) => a?.InnerXML, (string a) => new Custom
		{
			InnerXML = a
		});
	}
}
