/*
 * Hides the DataSource and DataMember properties of SectionReport from property lists when the
 * designer options turn the data source icon off. The provider chains to the provider already
 * registered for SectionReport. It hands out one SectionReportDescriptor, whose two GetProperties
 * overloads both go through FilterIfNeeded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
  internal class SectionReportDescriptionProvider : TypeDescriptionProvider
	{
    readonly IDesignSurfaceOptions _designerSettings;
		ICustomTypeDescriptor _sectionReportDescriptor;

    /// <summary>
    /// Taking the existing provider as parent leaves every other part of the type description
    /// unchanged.
    /// </summary>
    public SectionReportDescriptionProvider(IDesignSurfaceOptions designerSettings) : base(TypeDescriptor.GetProvider(typeof (SectionReport))) {
      _designerSettings = designerSettings;
    }

    public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) {
      // Built on the first call and returned for every later call, whatever type or instance those
      // calls pass.
      if (_sectionReportDescriptor == null) {
        ICustomTypeDescriptor baseTypeDescriptor = base.GetTypeDescriptor(objectType, instance);
        _sectionReportDescriptor = new SectionReportDescriptor(baseTypeDescriptor, _designerSettings);
      }
      return _sectionReportDescriptor;
    }
	}

	internal class SectionReportDescriptor : CustomTypeDescriptor {
    readonly IDesignSurfaceOptions _designerSettings;

    public SectionReportDescriptor(ICustomTypeDescriptor descriptor, IDesignSurfaceOptions designerSettings) : base(descriptor) {
			_designerSettings = designerSettings;
		}

    public override PropertyDescriptorCollection GetProperties() {
			return FilterIfNeeded(base.GetProperties());
		}

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
			return FilterIfNeeded(base.GetProperties(attributes));
		}

    private PropertyDescriptorCollection FilterIfNeeded(PropertyDescriptorCollection properties) {
      // Null settings or ShowDataSourceIcon true return the collection unfiltered. Otherwise a new
      // filtered collection is built on each call.
      if (_designerSettings == null || _designerSettings.ShowDataSourceIcon)
        return properties;

      return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Where(property => property.Name != "DataSource" && property.Name != "DataMember").ToArray());
    }
	}
}
