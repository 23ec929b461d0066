using System;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// This type converter is used to provide a drop-down list of available RDS resources that are used in 
	/// shared datasource settings.
	/// </summary>
	/// <remarks>
	/// This type converter depends on the IReportResourceProvider service to obtain
	/// the list of resources available to the report. 
	/// </remarks>
	/// <exclude/>
	internal class SharedReferenceTypeConverter : StringConverter
	{
		/// <summary>
		/// Required default constructor.
		/// </summary>
		public SharedReferenceTypeConverter(): base()
		{
		}

		/// <summary>
		/// Specifies that the converter supports the drop-down list option
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Provides the list of possible shared reference names from the available resource list
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// sanity check the passed-in parameter for null-ness
			if (context != null && context.Container != null)
			{
				// The provider comes from the designer's services; when it is missing, null is
				// returned so the property falls back to a plain text box.
				IReportResourceProvider provider = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) as IReportResourceProvider;

				if (provider == null)			// provider may be unavailable in the toolbox, etc.
					return null;

				// retrieve the report in context
				PageReport report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportDefinition(context.Instance as IComponent);

				// then retrieve the URI for the report in context and use this as a "seed" to find related
				// resources; it is null if there is no report available.
				Uri reportContext = (report != null) ? report.ResourceLocator.BaseUri : null;

				// retrieve shared data source resources from the provider. Compatible resources
				// are RDS resources.
				ICollection resources =
					provider.GetResources(reportContext, new string[] { ".rds" });

				// early out where possible, if there isn't information present - return null to indicate no items present
				if (resources == null)
					return null;

				// condense the resources into a format we can more easily parse
				string[] resourceNames = new string[resources.Count];
				// Names are written in enumeration order into an array sized from Count; a
				// collection that changes while being read would overrun or leave null slots.
				int i = 0;

				foreach( IReportResource rr in resources )
				{
					// Only the resource name is kept; that name is what the property stores.
					resourceNames[i++] = rr.Name;
				}

				return new StandardValuesCollection(resourceNames);
			}

			return null;
		}
	}


}
