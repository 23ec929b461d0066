/*
 * Supplies the property grid with a drop-down of legend names for the map selected in the
 * designer. GetStandardValues finds the primary selection through ISelectionService and passes it
 * to GetMapLegendsNames, which reads each name from the map's MapLegends. The list is not
 * exclusive, so a user can still type a name that is not offered.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal sealed class LegendsNamesConverter : StringConverter
    {
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext a)
        {
            return false;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext a)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a)
        {
            // The component comes from the designer's primary selection, not from the context's
            // Instance. A missing service, or a selection that is not a report component, gives an
            // empty list.
            var component = GetComponent(a);
            var names = component == null 
                ? new StringCollection() 
                : GetMapLegendsNames(component);

            return new StandardValuesCollection(names);
        }

        private static IReportComponent GetComponent(ITypeDescriptorContext context)
        {
            var service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ISelectionService), context) as ISelectionService;
            return service == null ? null : service.PrimarySelection as IReportComponent;
        }

        public static StringCollection GetMapLegendsNames(object source)
        {
            var names = new StringCollection();
            // Any object other than a Map, including null, gives an empty collection rather than
            // an error.
            if (!(source is GrapeCity.ActiveReports.PageReportModel.Map map))
                return names;

            foreach (var item in map.MapLegends)
            {
                names.Add(item.Name);
            }

            return names;
        }
    }
}
