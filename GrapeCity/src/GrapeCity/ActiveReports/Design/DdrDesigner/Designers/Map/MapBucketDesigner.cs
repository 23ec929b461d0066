/*
 * Exposes one map bucket's StartValue and EndValue as designer properties. The bucket is kept in
 * Component, which Browsable(false) hides from the property grid. ToString returns a fixed label
 * rather than anything taken from the bucket's values.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal class MapBucketDesigner : ItemDesignerBase, IItemDesigner<MapBucket>
    {
        public PropertyDescriptor StartValueProperty { get; private set; }

        public PropertyDescriptor EndValueProperty { get; private set; }

        public MapBucketDesigner(MapBucket component)
        {
            Component = component;

            StartValueProperty = AddProperty(component, x => x.StartValue);
            EndValueProperty = AddProperty(component, x => x.EndValue);
        }

        public override string ToString()
        {
            return "MapBucket";
        }

        [Browsable(false)]
        public MapBucket Component { get; private set; }
    }
}
