/*
 * Two string converters that fill property-grid drop-downs with resource names.
 * ReportNameTypeConverter lists .rdl and .rdlx reports, and SharedReferenceTypeConverter lists
 * .rds shared data sources. Each gets an IReportResourceProvider from the context, takes the
 * resource base URI from the edited component's report definition, and copies the names of the
 * returned resources into an array. Without a context, container, provider service or resource
 * list, each returns null.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IComponent = System.ComponentModel.IComponent;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class ReportNameTypeConverter : StringExpressionInfoConverter
	{
		public ReportNameTypeConverter()
		{
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context != null && context.Container != null)
			{
				var service = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) as IReportResourceProvider;
				if (service == null)
				{
					return null;
				}
				// If the instance is not a component or has no report, baseUri stays null and is
				// passed to the provider as null.
				var report = DesignerHelpers.GetReportDefinition(context.Instance as IComponent);
				var baseUri = report?.ResourceLocator.BaseUri;

				var resources = service.GetResources(baseUri, ".rdl", ".rdlx");
				if (resources == null)
					return null;

				// The array is sized from Count, so the enumeration below must yield exactly Count
				// resources.
				var names = new string[resources.Count];
				var i = 0;
				foreach (IReportResource resource in resources)
					names[i++] = resource.Name;
				return new StandardValuesCollection(names);
			}
			return null;
		}
	}

	/// <summary>
	/// Follows the same lookup as ReportNameTypeConverter but derives from StringConverter and asks
	/// only for shared data source files.
	/// </summary>
	internal class SharedReferenceTypeConverter : StringConverter
	{
		public SharedReferenceTypeConverter()
		{
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context != null && context.Container != null)
			{
				var service = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) as IReportResourceProvider;
				if (service == null)
				{
					return null;
				}

				var report = DesignerHelpers.GetReportDefinition(context.Instance as IComponent);
				var baseUri = report?.ResourceLocator.BaseUri;

				// Only the .rds extension is requested here.
				var resources = service.GetResources(baseUri, ".rds");
				if (resources == null)
					return null;

				var names = new string[resources.Count];
				var i = 0;
				foreach (IReportResource resource in resources)
					names[i++] = resource.Name;
				return new StandardValuesCollection(names);
			}
			return null;
		}
	}
}
