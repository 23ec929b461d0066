/*
 * Picks a format string for a data field. An explicit format wins, number fields fall back to "n",
 * and any other field gets null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

using ElementType = GrapeCity.DataVisualization.Options.ElementType;


internal class DataFieldFormatter
{
  public static readonly DataFieldFormatter Instance = new DataFieldFormatter();
  public string GetFormat(IDataFieldDefinition _dataFieldDefinition)
  {
    if (_dataFieldDefinition._format != null)
    {
      return _dataFieldDefinition._format;
    }
    // Reached only when no explicit format is set.
    if ((_dataFieldDefinition._dataField as GrapeCity.DataVisualization.Chart.INumberDataField) != null)
    {
      return "n";
    }
    return null;
  }
}
