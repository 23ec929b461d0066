/*
 * Hides the DataSource and DataMember properties of SectionReport from property listings when the
 * designer settings turn the data source icon off. The provider wraps the default SectionReport
 * provider and hands out one cached SectionReportDescriptor, which filters both GetProperties
 * overloads. When the settings are null or ShowDataSourceIcon is true, the properties pass through
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal class SectionReportDescriptionProvider : TypeDescriptionProvider
    {
        private readonly DesignerSettings _designerSettings;
        private ICustomTypeDescriptor _sectionReportDescriptor;

        public SectionReportDescriptionProvider(DesignerSettings designerSettings) : base(TypeDescriptor.GetProvider(typeof(SectionReport)))
        {
            _designerSettings = designerSettings;
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // The descriptor is built once from the first call's type and instance and returned
            // for every later call, whatever objectType or instance is passed.
            if (_sectionReportDescriptor == null)
            {
                ICustomTypeDescriptor parent = base.GetTypeDescriptor(objectType, instance);
                _sectionReportDescriptor = new SectionReportDescriptor(parent, _designerSettings);
            }
            return _sectionReportDescriptor;
        }
    }

    internal class SectionReportDescriptor : CustomTypeDescriptor
    {
        private readonly DesignerSettings _designerSettings;

        public SectionReportDescriptor(ICustomTypeDescriptor parent, DesignerSettings designerSettings) : base(parent)
        {
            _designerSettings = designerSettings;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return FilterIfNeeded(base.GetProperties());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return FilterIfNeeded(base.GetProperties(attributes));
        }

        private PropertyDescriptorCollection FilterIfNeeded(PropertyDescriptorCollection properties)
        {
            if (_designerSettings == null || _designerSettings.ShowDataSourceIcon)
            {
                return properties;
            }

            // Filtering matches on property name and builds a new collection, so the parent's
            // collection is left untouched.
            return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().
                Where((PropertyDescriptor desc) => desc.Name != "DataSource" && desc.Name != "DataMember").ToArray());
        }
    }
}
