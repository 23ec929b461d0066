using ILabelData = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ILabelData;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// Represents the settings to display a Label in a Slider.
  /// </summary>
  internal class LabelDataItem : ILabelData
  {
    private string dataSetName;
    private string key;
    private string label;

    /// <summary>Constructor for LabelData.</summary>
    public LabelDataItem(GrapeCity.ActiveReports.PageReportModel.LabelData labelData)
    {
      this.DataSetName = labelData.DataSetName;
      this.Key = labelData.Key;
      this.Label = labelData.Label;
    }

    /// <summary>
    /// Builds label data from plain strings with no model object involved.
    /// </summary>
    public LabelDataItem(string dataSetName, string key, string label)
    {
      this.DataSetName = dataSetName;
      this.Key = key;
      this.Label = label;
    }

    /// <summary>
    /// Gets the name of the data set that contains the label values.
    /// </summary>
    public string DataSetName
    {
      get => this.dataSetName;
      private set => this.dataSetName = value;
    }

    /// <summary>
    /// Gets the field that defines the key for a data set.
    /// </summary>
    public string Key
    {
      get => this.key;
      private set => this.key = value;
    }

    /// <summary>Gets the value that identifies a specific label.</summary>
    public string Label
    {
      get => this.label;
      private set => this.label = value;
    }
  }
}
