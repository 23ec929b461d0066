/*
 * Offers the field names of one data set as drop-down values for a string expression property;
 * subclasses decide which data set from the context. GetStandardValues finds the report through
 * the designer host, looks up the data set by exact name, and leaves out fields that other data
 * sets use as their parent link. IsValid checks entered values against that list.
 */
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal abstract class DataSetFieldTypeConverterBase : StringExpressionInfoConverter
    {
        protected abstract string GetDataSetName(ITypeDescriptorContext context);

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var dataSetName = GetDataSetName(context);
            if (string.IsNullOrEmpty(dataSetName))
            {
                return new StandardValuesCollection(null);
            }

            var host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;

            var report = ReportDesignHelpers.GetReportFromServiceProvider(host);
            var dataset = report.DataSets.FirstOrDefault(e => e.Name == dataSetName);
            if (dataset == null)
            {
                return new StandardValuesCollection(null);
            }

            // Collects the parent field name of every data set that names this one as its parent,
            // ignoring case. For example, if data set B names A as parent through field Id, then
            // A's list omits Id.
            var hiddenFields = report.DataSets
                .Where(ds => dataSetName.Equals(ds.GetParentDataSetName(), System.StringComparison.InvariantCultureIgnoreCase))
                .Select(ds => ds.GetParentFieldName())
                .ToArray();

            return new StandardValuesCollection(
                dataset.Fields
                    .Select(e => e.Name)
                    .Where(fieldName => System.Array.IndexOf(hiddenFields, fieldName) < 0)
                    .ToArray());
        }

        /// <summary>
        /// GetStandardValues here always returns a collection, so the base check runs only if a
        /// subclass returns null. Otherwise the value's text must equal a listed name, compared
        /// case-sensitively.
        /// </summary>
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            var standardValues = GetStandardValues(context);
            return standardValues == null
                ? base.IsValid(context, value)
                : standardValues.OfType<string>().Contains(value?.ToString());
        }
    }
}
