using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// Pages element based serializer.
    /// </summary>
    internal sealed class PagesSerializer : CollectionSerializer<PageCollection, Page>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="manager">The manager object.</param>
        public PagesSerializer(RdlSerializationContext manager)
            : base(manager)
        {
        }

        /// <summary>
        /// Pages element.
        /// </summary>
        public override string ElementName
        {
            // Items are read and written by the CollectionSerializer base under this element name.
            get { return "Pages"; }
        }
    }
}
