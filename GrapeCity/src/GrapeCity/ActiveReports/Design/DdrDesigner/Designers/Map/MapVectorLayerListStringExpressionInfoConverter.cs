/*
 * Offers the names of the selected map's vector layers as drop-down values for a string expression
 * property. GetStandardValues takes the designer's primary selection from ISelectionService and
 * passes it to the nested resolver, which collects the Name of each MapVectorLayer in the map's
 * layer order. With no service, no selected report component, or a selection that is not a Map,
 * the list is empty.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal class MapVectorLayerListStringExpressionInfoConverter : StringExpressionInfoConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a)
        {
            var cmp = GetComponent(a);
            // The selection is read again on each call, so the list follows whichever map is
            // selected at that moment.
            return cmp == null ? new StandardValuesCollection(new StringCollection()) : new StandardValuesCollection(MapVectorLayersResolver.GetMapLayerNames(cmp));
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext a)
        {
            return true;
        }

        private static IReportComponent GetComponent(ITypeDescriptorContext a)
        {
            var service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), a) as ISelectionService;
            return service == null ? null : service.PrimarySelection as IReportComponent;
        }

        private static class MapVectorLayersResolver
        {
            public static StringCollection GetMapLayerNames(object a)
            {
                var collection = new StringCollection();

                var map = a as GrapeCity.ActiveReports.PageReportModel.Map;
                if (map == null)
                {
                    return collection;
                }

                // OfType keeps only MapVectorLayer instances, so layers of any other kind are left
                // out of the list.
                foreach (var item in map.MapLayers.OfType<MapVectorLayer>())
                {
                    collection.Add(item.Name);
                }

                return collection;
            }
        }
    }
}
