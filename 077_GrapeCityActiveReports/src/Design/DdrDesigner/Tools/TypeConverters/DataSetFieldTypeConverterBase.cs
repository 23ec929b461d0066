/*
 * Offers the field names of one dataset as drop-down values for an expression property, and treats
 * only those names as valid. A subclass chooses the dataset through GetDataSetName. The report is
 * found through the designer host. Fields that another dataset names as its parent field are left
 * out of the list.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal abstract class DataSetFieldTypeConverterBase : StringExpressionInfoConverter
	{
		protected abstract string GetDataSetName(ITypeDescriptorContext context);

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var dataSetName = GetDataSetName(context);
			// Without a dataset name, or when the report has no dataset with that name, a
			// collection built on null is returned.
			if (string.IsNullOrEmpty(dataSetName))
				return new StandardValuesCollection(null);

			var serviceProvider = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			var rep = DesignerHelpers.GetReportFromServiceProvider(serviceProvider);
			var ds = rep.DataSets.FirstOrDefault(dataSet => dataSet.Name == dataSetName);
			if (ds == null)
				return new StandardValuesCollection(null);
			// Example: if dataset Details names "orders" as its parent dataset (compared ignoring
			// case) and OrderID as its parent field, OrderID is dropped from the Orders list. The
			// field-name match itself is case-sensitive.
			var hiddenFields = rep.DataSets.Where(dataSet => dataSetName.Equals(dataSet.GetParentDataSetName(), StringComparison.InvariantCultureIgnoreCase)).Select(fset => fset.GetParentFieldName()).ToArray();
			return new StandardValuesCollection(ds.Fields.Select(field => field.Name).Where(name => Array.IndexOf(hiddenFields, name) < 0).ToArray());
		}

		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			// Validity is decided by the same lookup as the drop-down, so a name is valid only if
			// it appears in that list.
			var list = GetStandardValues(context);
			if (list == null)
				return base.IsValid(context, value);

			// The value's text is compared with the listed field names.
			return list.OfType<string>().Contains(value?.ToString());
		}
	}
}
