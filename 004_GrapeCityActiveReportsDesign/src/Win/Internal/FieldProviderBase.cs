/*
 * Base for field providers that pick fields for a chart plot type. It also holds the shared
 * numeric and date type checks.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal abstract class FieldProviderBase
  {
    public abstract ISchemaField[] GetFields(DvChartTemplateType _plotType);
    /// <summary>
    /// A null field, or one whose DataType is null, is classified as string, so the helper never
    /// gets a null type.
    /// </summary>
    public bool IsNumericFieldType(ISchemaField field)
    {
      var fieldType = field?.DataType ?? typeof(string);

      return FieldTypeHelper.IsNumericFieldType(fieldType);
    }

    public bool IsDateFieldType(ISchemaField field)
    {
      var fieldType = field?.DataType ?? typeof(string);

      return FieldTypeHelper.IsDateFieldType(fieldType);
    }
  }
}
