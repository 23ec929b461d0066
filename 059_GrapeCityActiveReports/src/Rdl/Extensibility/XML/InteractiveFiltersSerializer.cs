/*
 * Supplies the XML serializers for interactive filters. Create describes one InteractiveFilter
 * element, and CollectionCoder wraps that serializer as a coder for a collection of filters.
 * Collection returns a surrogate serializer for the "InteractiveFilters" element, in the namespace
 * the import manager reports.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
	public static class InteractiveFiltersSerializer
	{
		public static IXmlItemSerializer Create(string xmlNameSpace)
		{
			// Each property gets a coder with a default: an empty expression, an empty string for
			// DisplayName, and FilterControls.Auto for the enum.
			return SerializerBuilder.Type<InteractiveFilter>("InteractiveFilter", xmlNameSpace, null)
				.Prop<ExpressionInfo>("Expression", _ => _.Expression, ExpressionCoder.Expression.Default.EmptyString)
				.Prop<string>("DisplayName", _ => _.DisplayName, Coders.StringDefEmpty)
				.Prop<FilterControls>("FilterControls", _ => _.Controls, Coders.Default(Coders.Enum<FilterControls>(), FilterControls.Auto)).BuildXmlSerializer<InteractiveFilter>();
		}

		public static Coders.ObjectCoder<ICollection<InteractiveFilter>> CollectionCoder(string xmlNameSpace)
		{
			return SerializerBuilder.Collection<InteractiveFiltersCollection, InteractiveFilter>(
				Create(xmlNameSpace));
		}

		internal static GrapeCity.ActiveReports.Core.Rdl.Serializers.SerializerBase Collection(GrapeCity.ActiveReports.Core.Rdl.Serializers.ImportManager manager)
		{
			return GrapeCity.ActiveReports.Core.Rdl.Serializers.SurrogateHelpers.Collection<InteractiveFiltersCollection, InteractiveFilter>(manager, "InteractiveFilters", manager.GetArNamespace());
		}
	}
}
