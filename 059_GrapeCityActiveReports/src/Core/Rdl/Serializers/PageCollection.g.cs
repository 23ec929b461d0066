using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal sealed class PagesSerializer : CollectionSerializer<PageCollection, Page>
    {
        public PagesSerializer(SerializationContext manager) 
            : base(manager)
        {
        }

        public override string ElementName => "Pages";
    }
}
