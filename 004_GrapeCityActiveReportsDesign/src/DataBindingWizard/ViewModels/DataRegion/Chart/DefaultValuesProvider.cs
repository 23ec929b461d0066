/*
 * Supplies the default candidate fields for chart values from a dataset's field list.
 * CommonDefaultValuesProvider narrows to numeric fields for Bubble, Scatter, RadarBubble and
 * RadarScatter, and returns the full list for every other plot type. NumericValuesProvider,
 * DateValuesProvider and NonNumericValuesProvider apply one type filter each and ignore the plot
 * type. All of them share the base helpers, which classify a field through
 * SchemaFieldTypeResolver.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
    internal sealed class CommonDefaultValuesProvider : DefaultValuesProvider
    {
        /// <summary>
        /// Held as given; GetFields returns this same array instance rather than a copy.
        /// </summary>
        private ISchemaField[] _allFields;
        public CommonDefaultValuesProvider(ISchemaField[] allFields)
        {
            _allFields = allFields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType plotType)
        {
            if (plotType == DvChartTemplateType.Bubble
                || plotType == DvChartTemplateType.Scatter
                || plotType == DvChartTemplateType.RadarBubble
                || plotType == DvChartTemplateType.RadarScatter)
            {
                // For fields [Name:string, Price:decimal], a Scatter plot gets [Price]; with no
                // numeric field at all, the whole list is returned instead of an empty one.
                var numericValues = new NumericValuesProvider(_allFields).GetFields(plotType);
                if (numericValues.Count() <= 0)
                {
                    return _allFields;
                }

                return numericValues;
            }

            return _allFields;
        }
    }

    internal sealed class NumericValuesProvider : DefaultValuesProvider
    {
        private ISchemaField[] _allFields;
        public NumericValuesProvider(ISchemaField[] allFields)
        {
            _allFields = allFields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType plotType)
        {
            // Keeps the original field order; a null entry counts as a string and is dropped.
            return _allFields.Where(IsNumericFieldType).ToArray();
        }
    }

    internal sealed class DateValuesProvider : DefaultValuesProvider
    {
        private ISchemaField[] _allFields;
        public DateValuesProvider(ISchemaField[] allFields)
        {
            _allFields = allFields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType plotType)
        {
            // Same filter pattern as the numeric provider, but it keeps date-typed fields.
            return _allFields.Where(IsDateFieldType).ToArray();
        }
    }

    internal sealed class NonNumericValuesProvider : DefaultValuesProvider
    {
        private ISchemaField[] _allFields;
        public NonNumericValuesProvider(ISchemaField[] allFields)
        {
            _allFields = allFields;
        }
        public override ISchemaField[] GetFields(DvChartTemplateType plotType)
        {
            // The complement of the numeric filter, so null entries and fields without a DataType
            // end up here.
            return _allFields.Where(x => !IsNumericFieldType(x)).ToArray();
        }
    }


    /// <summary>
    /// Provider for gets default available values fields.
    /// </summary>
    internal abstract class DefaultValuesProvider
    {
        /// <summary>
        /// Gets default available fields for value.
        /// </summary>
        /// <param name="_plotType">Plot type fro which be created default fields.</param>
        /// <returns>Default fields.</returns>
        public abstract ISchemaField[] GetFields(DvChartTemplateType _plotType);


        /// <summary>
        /// Checks of numeric field type.
        /// </summary>
        /// <param name="field">Schema field.</param>
        /// <returns>True if field type in list of numeric types.</returns>
        public bool IsNumericFieldType(ISchemaField field)
        {
            // A null field or a null DataType is treated as string, so such fields never count as
            // numeric.
            var fieldType = field?.DataType ?? typeof(string);
            return SchemaFieldTypeResolver.IsNumericFieldType(fieldType);
        }

        /// <summary>
        /// Checks of date field type.
        /// </summary>
        /// <param name="field">Field for check.</param>
        /// <returns>True of field type in list of date types.</returns>
        public bool IsDateFieldType(ISchemaField field)
        {
            // Uses the same string fallback, so a field with no type is never classed as a date.
            var fieldType = field?.DataType ?? typeof(string);
            return SchemaFieldTypeResolver.IsDateFieldType(fieldType);
        }
    }
}
