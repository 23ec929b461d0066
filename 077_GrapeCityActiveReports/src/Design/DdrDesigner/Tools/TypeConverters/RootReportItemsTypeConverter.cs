/*
 * Supplies an exclusive drop-down for a report part's item name. It lists the names of items in
 * the report section bodies, minus names already claimed by report parts or by the part's sibling
 * collection. Typed names still go through the identifier check inherited from
 * ClsNameTypeConverter.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal sealed class RootReportItemsTypeConverter : ClsNameTypeConverter
	{
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(GetReportItemsNames(context));
		}

		private string[] GetReportItemsNames(ITypeDescriptorContext context)
		{
			var serviceProvider = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			// Only a DesignReportPart instance gets names; the designer cast below assumes the
			// report's designer is a ReportDesigner.
			if (context.Instance is DesignReportPart reportPart)
			{

				var parent = reportPart.ParentCollection;
				var rep = DesignerHelpers.GetReportFromServiceProvider(serviceProvider);
				var designer = serviceProvider.GetDesigner(rep) as ReportDesigner;
				// Names already used by the report's registered report parts are excluded.
				var inaccessibleItems = designer.DesignerProperties.ReportParts.Where(rpart => rpart.Component.ReportItemName != null).Select(rpart => rpart.Component.ReportItemName).ToList();
				// Names from the part's own parent collection are added too, skipping any already
				// in the list.
				inaccessibleItems.AddRange(
				parent.Where(other => !inaccessibleItems.Any(s => s == other.Component.ReportItemName)).Select(other => other.Component.ReportItemName)
				);

				// Only items in each section body's own ReportItems collection are listed.
				// Example: with Table1 and TextBox1 in a body and Table1 claimed by a part, only
				// TextBox1 remains.
				return rep.ReportSections.SelectMany(rs => rs.Body.ReportItems).Select(ri => ri.Name).Except(inaccessibleItems).ToArray();
			}
			else
			{
				// Any other instance gets an empty list, so the exclusive drop-down has nothing to
				// pick.
				return new string[0];
			}
		}
	}
}
