/*
 * Wraps a map appearance rule's MapBuckets list in a design collection that gives each bucket a
 * MapBucketDesigner; instances come only from New, since the constructor is private.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal sealed class MapBucketCollection : DesignCollection<PageReportModel.MapBucket, MapBucketDesigner>
    {
        private MapBucketCollection()
        {
        }

        public static MapBucketCollection New(PageReportModel.MapAppearanceRule rule)
        {
            MapBucketCollection collection = new MapBucketCollection();
            collection.Initialize(rule.MapBuckets);
            return collection;
        }

        public override MapBucketDesigner CreateDesigner(PageReportModel.MapBucket item)
        {
            return new MapBucketDesigner(item);
        }
    }
}
