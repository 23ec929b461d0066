using System.ComponentModel;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// ExpressionInfo converter to show available fields for a report item.
	/// </summary>
	public class FieldsListStringExpressionInfoConverter : StringExpressionInfoConverter
	{
		/// <summary>
		/// Overriden. Returns true since available fields are listed in a drop down list.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <returns>Returns true always.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Overriden. Returns the custom fields list, the section root fields or the fields
		/// of the selected component's data set.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <returns>A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection"/> that holds
		/// a custom list of possible expressions.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context == null)
				return ExpressionInfoConverterBase.EmptyValuesCollection;

			var host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
			if (host == null)
				return ExpressionInfoConverterBase.EmptyValuesCollection;

			IReportComponent selectedControl = ReportDesignHelpers.GetSelectedComponent(context);

			// Fields from a derived override take priority; the base list is empty, so the rules
			// below apply.
			StringCollection values = GetFields(context, selectedControl, host);
			if (values.Count > 0)
				return new StandardValuesCollection(values);

			// Custom report items that act as data regions are treated like data regions here.
			if (selectedControl != null && !(selectedControl is GrapeCity.ActiveReports.PageReportModel.DataRegion) && !IsCustomDataRegion(selectedControl) && selectedControl.Parent != null)
			{
				if (selectedControl.Parent is GrapeCity.ActiveReports.PageReportModel.Body || selectedControl.Parent is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter)
					return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSectionRootControl(host));
			}

			// An image placed directly on a Page also uses the section-root fields.
			if (selectedControl != null && selectedControl.Parent != null && selectedControl.Parent is GrapeCity.ActiveReports.PageReportModel.Page && selectedControl is GrapeCity.ActiveReports.PageReportModel.Image)
				return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSectionRootControl(host));

			return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(host));
		}

		/// <summary>
		/// True only for a custom report item flagged as a data region.
		/// </summary>
		bool IsCustomDataRegion(IReportComponent component)
		{
			var customReportItem = component as CustomReportItem;
			return customReportItem != null && customReportItem.IsDataRegion;
		}

		/// <summary>
		/// Returns a collection that contains custom fields list.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <param name="component">Report component.</param>
		/// <param name="host">A <see cref="System.ComponentModel.Design.IDesignerHost"/> that allows utilizing of the service.</param> 
		/// <returns>List of available fields.</returns>
		protected virtual StringCollection GetFields(ITypeDescriptorContext context, object component, System.ComponentModel.Design.IDesignerHost host)
		{
			return new StringCollection();
		}
	}
}
