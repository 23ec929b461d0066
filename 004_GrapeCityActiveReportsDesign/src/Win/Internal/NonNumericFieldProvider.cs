/*
 * Supplies the dataset fields that the base check does not treat as numeric, for chart field
 * pickers.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal sealed class NonNumericFieldProvider : FieldProviderBase
  {
    private ISchemaField[] _allFields;

    public NonNumericFieldProvider(ISchemaField[] allFields)
    {
      _allFields = allFields;
    }

    public override ISchemaField[] GetFields(DvChartTemplateType plotType)
    {
      // The complement of the numeric check, so date fields and fields with no data type (judged
      // as string) are included.
      return _allFields.Where(x => !IsNumericFieldType(x)).ToArray();
    }
  }
}
