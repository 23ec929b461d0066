using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// ExpressionInfo converter to show available fields for a report group.
	/// The most outstanding feature of this converter is a mechanism for 
	/// gathering available fields. Fields for a parent group which uses expressions
	/// are provided by a StandardValuesCollection. For instance, if section root
	/// then data set fields are available for this section. Otherwise this converter 
	/// identifies all fields for a report item and returns
	/// obtained result using IDesignerHost.
	/// To provide a custom views for the StandardValuesCollection you just need to override
	/// TypeConverter.ConvertToString method. 
	/// </summary>
	internal class ParentFieldsListStringExpressionInfoConverter : VariantExpressionInfoConverter
	{
		/// <summary>
		/// Overriden. Returns true always since GetStandardValues provides a custom externally 
		/// defined list which has to be in a drop down list.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <returns>A value of true if GetStandardValues needs to be called to find
		/// the standard values collection of the type that this converter is 
		/// convertings; otherwise, false. </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Overriden. Creates list of available fields for a parent group.
		/// In case if a report item is a section root then section root available fields listed in
		/// the drop down list. Other cases StandardValuesCollection initialized with available fields
		/// for a data set.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <returns>A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection"/> that holds
		/// a custom list of possible expressions, or an empty collection if context is an unexpected parameter.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Returns the shared empty collection, not a new instance.
			if (context == null)
				return ExpressionInfoConverterBase.EmptyValuesCollection;

			var host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
			if (host == null)
				return ExpressionInfoConverterBase.EmptyValuesCollection;

			IReportComponent component = ReportDesignHelpers.GetSelectedComponent(context);

			// Data regions, and items without a parent, skip the section-root case and fall
			// through to the parent components' data set.
			if (component != null && !(component is GrapeCity.ActiveReports.PageReportModel.DataRegion) && component.Parent != null)
			{
				// An item placed directly in the body or a page header/footer uses the
				// section-root fields.
				if (component.Parent is GrapeCity.ActiveReports.PageReportModel.Body || component.Parent is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter)
					return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSectionRootControl(host));
			}
			// Otherwise fields come from the data set of the parent components.
			return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForParentComponentsDataSet(host));
		}
	}
}
