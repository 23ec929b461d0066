/*
 * Offers the fields of one data set as a drop-down list in the property grid and accepts only
 * those values. Derived classes choose the data set through GetDataSetName. Fields that link a
 * child data set to this one are left out of the list.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal abstract class DataSetFieldTypeConverterBase : StringExpressionInfoConverter
	{
		protected abstract string GetDataSetName(System.ComponentModel.ITypeDescriptorContext context);

		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
		{
			var dataSetName = GetDataSetName(context);
			// With no data set name the list has no entries, so IsValid then rejects every value.
			if (string.IsNullOrEmpty(dataSetName)) 
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			// The designer host is reached through the grid's context so that the report being
			// edited can be loaded.
			var serviceProvider = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
			var report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportFromServiceProvider(serviceProvider);
			var dataSet = report.DataSets.FirstOrDefault(x => x.Name == dataSetName);
			if (dataSet == null)
			{
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);
			}
			// This match ignores case, but the lookup above uses exact equality. Example: a child
			// data set whose parent is "orders", with parent field "OrderID", hides "OrderID" from
			// the "Orders" list.
			var hiddenFields = report.DataSets.Where(x => dataSetName.Equals(x.GetParentDataSetName(), System.StringComparison.InvariantCultureIgnoreCase)).Select(x => x.GetParentFieldName()).ToArray();
			// Fields keep their data set order, and the hidden-name test is an exact,
			// case-sensitive match.
			return new System.ComponentModel.TypeConverter.StandardValuesCollection(dataSet.Fields.Select(f => f.Name).Where(x => Array.IndexOf(hiddenFields, x) < 0).ToArray());
		}

		public override bool IsValid(System.ComponentModel.ITypeDescriptorContext context, object value)
		{
			// GetStandardValues always returns a collection, never null, so the base check below
			// is never reached. A value is accepted only if it equals one of the listed entries
			// converted to an ExpressionInfo.
			var values = GetStandardValues(context);
			if (values == null)
				return base.IsValid(context, value);
			// Each name is converted with a null culture and compared by ExpressionInfo equality.
			// The value must be an ExpressionInfo or null, or the cast fails.
			return values.OfType<string>().Select(s => ConvertFrom(context, null, s)).OfType<ExpressionInfo>().Contains((ExpressionInfo)value);
		}
	}
}
