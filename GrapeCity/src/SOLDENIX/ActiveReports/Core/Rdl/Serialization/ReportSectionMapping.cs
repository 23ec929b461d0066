/*
 * Builds the serializers for report sections. Create maps each section attribute and property to
 * the coder that reads and writes it, and Collection builds the serializer for the element that
 * holds sections.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    /// <summary>
    /// Declares how a report section maps to and from XML in the ActiveReports namespace.
    /// </summary>
    internal static class ReportSectionMapping
    {
        /// <summary>
        /// Each Attr or Prop call adds one mapping to the chain, End closes the declaration, and
        /// Invoke turns it into a serializer bound to this context.
        /// </summary>
        public static ObjectSerializer Create(RdlSerializationContext manager)
        {
            // DisplayName is still read as an expression, but SkipOnWrite keeps it out of output.
            // DataElementOutput takes its default from the context's Defaults rather than from a
            // constant.
            return MappingBuilders.Class<ReportSection>(manager.GetArNamespace())
                .Attr("Name", x => x.Name)
                .Prop("DisplayName", x => x.DisplayName, PropertyCoders.SkipOnWrite(PropertyCoders.Default<ExpressionInfo>(PropertyCoders.Expression, default)))
                .Prop("Label", x => x.Label, PropertyCoders.Default<ExpressionInfo>(PropertyCoders.Expression, default))
                .Prop("Body", x => x.Body, PropertyCoders.Surrogate<Body>(manager))
                .Prop("Page", x => x.Page, PropertyCoders.Surrogate<ReportSectionPage>(manager))
                .Prop("Width", x => x.Width, PropertyCoders.LengthDefZero)
                .Prop("Visibility", x => x.Visibility, PropertyCoders.Surrogate<Visibility>(manager))
                .Prop("DataElementName", x => x.DataElementName, PropertyCoders.StringDefEmpty)
                .Prop("DataElementOutput", x => x.DataElementOutput, PropertyCoders.Enum<DataElementOutput>(manager.Defaults.DataElementOutputDefault))
                .End()
                .Invoke(manager);
        }

        /// <summary>
        /// Builds the serializer for the "ReportSections" element, which holds ReportSection items.
        /// </summary>
        public static ObjectSerializer Collection(RdlSerializationContext manager)
        {
            // The container uses the same namespace from the context as the items mapped in
            // Create.
            return MappingBuilders.Collection<ReportSectionsCollection, ReportSection>(manager, "ReportSections", manager.GetArNamespace());
        }
    }
}
