using System.ComponentModel;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// ExpressionInfo converter to show available fields for a report item.
	/// </summary>
	internal class FieldsListDoubleExpressionInfoConverter : DoubleExpressionInfoConverter
	{
		/// <summary>
		/// Overriden. Returns true since available fields listed in a drop down list
		/// provided by StandartValuesCollection.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <returns>Returns true always. A value of true if GetStandardValues needs to be called to find
		/// the standard values collection of the type that this converter is 
		/// convertings; otherwise, false. </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Overriden. Creates list of available fields using StringCollection or returns 
		/// the result from intneral call of multiple GetFieldsForSelectedComponentsDataSet or
		/// GetFieldsForSectionRootControl methods as a StandardValuesCollection.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <returns>A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection"/> that holds
		/// a custom list of possible expressions, or an empty collection if context is an unexpected parameter.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StringCollection values = new StringCollection();
			// Unlike the string variant, this one also requires a container and an instance.
			if (context == null || context.Container == null || context.Instance == null)
				return ExpressionInfoConverterBase.EmptyValuesCollection;

			var host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
			if (host == null)
				return ExpressionInfoConverterBase.EmptyValuesCollection;

			IReportComponent selectedControl = ReportDesignHelpers.GetSelectedComponent(context);

			// A non-empty result from an override is returned as is; the lookups below are
			// skipped.
			values = GetFields(context, selectedControl, host);
			if (values.Count > 0)
			{
				return new StandardValuesCollection(values);
			}

			// Custom report items flagged as data regions count as data regions, so they skip the
			// section-root case.
			bool isDataRegion = (selectedControl is GrapeCity.ActiveReports.PageReportModel.DataRegion) ||
				(selectedControl is CustomReportItem && (selectedControl as CustomReportItem).IsDataRegion);
			if (selectedControl != null && !isDataRegion && selectedControl.Parent != null)
			{
				if (selectedControl.Parent is GrapeCity.ActiveReports.PageReportModel.Body || selectedControl.Parent is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter)
					return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSectionRootControl(host));
			}
			// Everything else gets the fields of the selected component's data set.
			return new StandardValuesCollection(ReportDesignHelpers.GetFieldsForSelectedComponentsDataSet(host));
		}

		/// <summary>
		/// Returns a collection that contains custom fields list.
		/// </summary>
		/// <param name="context">A <see cref="System.ComponentModel.ITypeDescriptorContext"/> that contains the context information.</param>
		/// <param name="component">Report component.</param>
		/// <param name="host">A <see cref="System.ComponentModel.Design.IDesignerHost"/> that allows utilizing of the service.  May be null.</param> 
		/// <returns>List of available fields.</returns>
		protected virtual StringCollection GetFields(ITypeDescriptorContext context, object component, System.ComponentModel.Design.IDesignerHost host)
		{
			return new StringCollection();
		}
	}
}
