/*
 * PropertyGrid that hides some properties of the selected object. Each property tab it creates is
 * wrapped in a tab that forwards calls to the real tab but filters the property lists it returns.
 * For FPL page reports, the filter drops properties marked CplOnly; for CPL page reports, it drops
 * those marked FplOnly. It then drops any property whose name is in FilteredProperties. The form
 * sets ReportType in Show and sets FilteredProperties when the format changes, and both are read
 * whenever the grid asks for properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal class FilteredPropertyGrid : PropertyGrid
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IList<string> FilteredProperties { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExportForm.ReportType ReportType { get; set; }

        /// <summary>
        /// Wrapper around a base PropertyTab. The name, help keyword, bitmap, components and
        /// default property pass through unchanged, and Dispose disposes the base tab.
        /// </summary>
        private class FilteredPropertyTab : PropertyTab
        {
            private readonly PropertyTab _baseTab;
            private readonly FilteredPropertyGrid _propertyGrid;
            /// <summary>
            /// Returns the current list of hidden names on each call, so changes to
            /// FilteredProperties take effect without recreating the tab.
            /// </summary>
            private readonly Func<IList<string>> _filter;

            public FilteredPropertyTab(PropertyTab baseTab, FilteredPropertyGrid propertyGrid, Func<IList<string>> filter)
            {
                _baseTab = baseTab;
                _propertyGrid = propertyGrid;
                _filter = filter;
            }

            public override void Dispose()
            {
                _baseTab.Dispose();
            }

            public override PropertyDescriptor GetDefaultProperty(object component)
            {
                return _baseTab.GetDefaultProperty(component);
            }

            public override bool CanExtend(object extendee)
            {
                return _baseTab.CanExtend(extendee);
            }

            public override PropertyDescriptorCollection GetProperties(object component)
            {
                var properties = _baseTab.GetProperties(component);
                return Filter(properties);
            }

            public override PropertyDescriptorCollection GetProperties(object component, Attribute[] attributes)
            {
                var properties = _baseTab.GetProperties(component, attributes);
                return Filter(properties);
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
            {
                var properties = _baseTab.GetProperties(context, component, attributes);
                return Filter(properties);
            }

            public override string TabName => _baseTab.TabName;
            public override string HelpKeyword => _baseTab.HelpKeyword;
            public override Bitmap Bitmap => _baseTab.Bitmap;

            public override object[] Components
            {
                get { return _baseTab.Components; }
                set { _baseTab.Components = value; }
            }

            /// <summary>
            /// Copies the descriptors into a list, removes those carrying the other layout's
            /// only-attribute, and then removes those whose Name the filter lists. Section and
            /// dashboard reports skip the attribute step. For example, with ReportType PageCpl and
            /// hidden names ["A"], both a property marked FplOnly and a property named A disappear.
            /// </summary>
            private PropertyDescriptorCollection Filter(PropertyDescriptorCollection collection)
            {
                List<PropertyDescriptor> filteredCollection = new List<PropertyDescriptor>(collection.Count);
                filteredCollection.AddRange(collection.Cast<PropertyDescriptor>());

                switch (_propertyGrid.ReportType)
                {
                    case ExportForm.ReportType.PageFpl:
                        filteredCollection = filteredCollection.Where(e => !(e.Attributes.Cast<Attribute>().Any(b => b is CplOnlyAttribute))).ToList();
                        break;
                    case ExportForm.ReportType.PageCpl:
                        filteredCollection = filteredCollection.Where(f => !(f.Attributes.Cast<Attribute>().Any(b => b is FplOnlyAttribute))).ToList();
                        break;
                }
                // The filter delegate is called once for each remaining property here.
                return new PropertyDescriptorCollection(filteredCollection.Where(g => !(_filter().Contains(g.Name))).ToArray());
            }
        }

        /// <summary>
        /// Wraps every tab type the grid creates. A null FilteredProperties becomes an empty list,
        /// so no property is hidden by name.
        /// </summary>
        protected override PropertyTab CreatePropertyTab(Type tabType)
        {
            return new FilteredPropertyTab((PropertyTab) Activator.CreateInstance(tabType), this,
                () =>
                {
                    var toReturn = FilteredProperties;
                    return toReturn ?? new List<string>();
                });
        }
    }
}
