/*
 * Property grid that hides some properties of the selected object. Each tab the grid creates is
 * wrapped so it forwards every member to the real tab but filters the property lists it returns.
 * Properties with CplOnly are hidden for FPL reports and those with FplOnly for CPL reports, with
 * no attribute filtering for other report types. Any property whose name is in FilteredProperties
 * is also hidden. The name list is read through a delegate at each filtering, so assigning a new
 * list takes effect on the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;
namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal class FilteredPropertyGrid : PropertyGrid
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IList<string> FilteredProperties { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExportForm.ReportType ReportType { get; set; }

        protected override System.Windows.Forms.Design.PropertyTab CreatePropertyTab(Type tabType)
        {
            // A null FilteredProperties is treated as an empty list, so nothing is hidden by name.
            return new FilteredPropertyTab((System.Windows.Forms.Design.PropertyTab)Activator.CreateInstance(tabType), this, () => FilteredProperties ?? new string[] { });
        }

        /// <summary>
        /// Only the GetProperties overloads change behaviour; all three funnel through Filter, and
        /// the other members delegate unchanged.
        /// </summary>
        private class FilteredPropertyTab : System.Windows.Forms.Design.PropertyTab
        {
            private readonly System.Windows.Forms.Design.PropertyTab _baseTab;
            private readonly FilteredPropertyGrid _propertyGrid;
            private readonly Func<IList<string>> _filter;

            public FilteredPropertyTab(System.Windows.Forms.Design.PropertyTab baseTab, FilteredPropertyGrid propertyGrid, Func<IList<string>> filter)
            {
                this._baseTab = baseTab;
                this._propertyGrid = propertyGrid;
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
                var result = _baseTab.GetProperties(component);
                return Filter(result);
            }

            public override PropertyDescriptorCollection GetProperties(object component, Attribute[] attributes)
            {
                var result = _baseTab.GetProperties(component, attributes);
                return Filter(result);
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
            {
                var result = _baseTab.GetProperties(context, component, attributes);
                return Filter(result);
            }

            public override string TabName
            {
                get { return _baseTab.TabName; }
            }

            public override string HelpKeyword
            {
                get { return _baseTab.HelpKeyword; }
            }

            public override Bitmap Bitmap
            {
                get { return _baseTab.Bitmap; }
            }

            public override object[] Components
            {
                get { return _baseTab.Components; }
                set { _baseTab.Components = value; }
            }

            private PropertyDescriptorCollection Filter(PropertyDescriptorCollection properties)
            {
                // The collection is copied into a list so the Where steps can replace it with
                // filtered lists.
                var result = new List<PropertyDescriptor>(properties.Count);
                result.AddRange(properties.Cast<PropertyDescriptor>());

                // Section and Dashboard match no case, so their properties skip attribute
                // filtering.
                switch (_propertyGrid.ReportType)
                {
                    case ExportForm.ReportType.PageFpl:
                        result = result.Where(p => !p.Attributes.Cast<Attribute>().Any(x => x is GrapeCity.ActiveReports.Internal.CplOnlyAttribute))
                            .ToList();
                        break;
                    case ExportForm.ReportType.PageCpl:
                        result = result.Where(p => !p.Attributes.Cast<Attribute>().Any(x => x is GrapeCity.ActiveReports.Internal.FplOnlyAttribute))
                            .ToList();
                        break;
                }
                // Names must match exactly to be hidden, and the delegate is called once per
                // property. The false argument leaves the returned collection writable.
                return new PropertyDescriptorCollection(result.Where(p => !_filter().Contains(p.Name)).ToArray(), false);
            }
        }
    }
}
