/*
 * Supplies only the dataset fields whose type counts as a date, for chart field pickers.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal sealed class DateFieldProvider : FieldProviderBase
  {
    private ISchemaField[] _allFields;

    public DateFieldProvider(ISchemaField[] allFields)
    {
      _allFields = allFields;
    }

    /// <summary>
    /// Filters with the base class check, so a null field or one with no data type is judged as a
    /// string. Each call returns a new array. A null field array makes Where throw.
    /// </summary>
    public override ISchemaField[] GetFields(DvChartTemplateType plotType)
    {
      return _allFields.Where(IsDateFieldType).ToArray();
    }
  }
}
