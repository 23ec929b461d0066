using System;
using System.ComponentModel;
using System.Collections;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// This type converter is used to provide a drop-down list of available RDL/RDLX reports that can be used as a sub-report
	/// in the Subreport.ReportName property. 
	/// </summary>
	/// <remarks>
	/// This type converter depends on the IReportResourceProvider service to obtain
	/// the list of resources available to the report. 
	/// </remarks>
	/// <exclude/>
	internal class ReportNameTypeConverter : StringExpressionInfoConverter
	{
		/// <summary>
		/// Required default constructor.
		/// </summary>
		public ReportNameTypeConverter() : base()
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
		/// Provides the list of report names from the available resource list
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// sanity check the passed-in parameter for null-ness
			if (context != null && context.Container != null)
			{
				// Without a container there is no service to query, so null is returned and no
				// drop-down appears.
				IReportResourceProvider provider = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) as IReportResourceProvider;

				if (provider == null)			// provider may be unavailable in the toolbox, etc.
					return null;

				// retrieve the report in context
				PageReport report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportDefinition(context.Instance as IComponent);

				// then retrieve the URI for the report in context and use this as a "seed" to find related
				// resources; it is null if there is no report available.
				Uri reportContext = (report != null) ? report.ResourceLocator.BaseUri : null;

				// retrieve compatible report resources from the provider. Compatible report resources
				// are RDL/RDLX resources.
				ICollection resources =
					provider.GetResources(reportContext, new string[] { ".rdl", ".rdlx" });

				// early out where possible, if there isn't information present - return null to indicate no items present
				if (resources == null)
					return null;

				// condense the resources into a format we can more easily parse
				string[] resourceNames = new string[resources.Count];
				// The array is sized from Count before the loop, so the collection must not change
				// while it is enumerated.
				int i = 0;

				foreach( IReportResource rr in resources )
				{
					// Only the names are kept; the grid stores the chosen report by name.
					resourceNames[i++] = rr.Name;
				}

				return new StandardValuesCollection(resourceNames);
			}

			return null;
		}
	}
}
