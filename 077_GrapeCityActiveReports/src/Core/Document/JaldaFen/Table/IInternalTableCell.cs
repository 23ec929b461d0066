namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.IO;
  using System.Xml;
  using GrapeCity.ActiveReports.Core.Document;

  /// <summary>
  /// Internal Interface for <see cref="ITableCell"/>.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IInternalTableCell : IComparable
  {
    /// <summary>
    /// Gets or sets the next cell site.
    /// </summary>
    ICellSite Site { get; set; }

    /// <summary>
    /// Gets or sets the position of the starting column.
    /// </summary>
    int StartingColumn { get; set; }

    /// <summary>
    /// Gets or sets the position of the starting row.
    /// </summary>
    int StartingRow { get; set; }

    /// <summary>
    /// Gets or sets the layout width.
    /// </summary>
    float ActualWidth { get; set; }

    /// <summary>
    /// Gets or sets the actual height.
    /// </summary>
    float ActualHeight { get; set; }

    /// <summary>
    /// Gets or sets the minimum width that <see cref="IInternalTableCell"/> can be sized.
    /// </summary>
    float MinWidth { get; set; }

    /// <summary>
    /// Gets or sets the maximum width that <see cref="IInternalTableCell"/> can be sized.
    /// </summary>
    float MaxWidth { get; set; }

    /// <summary>
    /// Gets the height.
    /// </summary>
    float Height { get; }

    /// <summary>
    /// Gets or sets the cell spacing.
    /// </summary>
    SizeF CellSpacing { get; set; }

    /// <summary>
    /// Gets or sets the bounds of the cell.
    /// </summary>
    RectangleF Bounds { get; set; }

    /// <summary>
    /// Resets the cell layout data.
    /// </summary>
    void ResetLayoutData();

    /// <summary>
    /// Calculates the minimum width that the cell can be sized.
    /// </summary>
    /// <param name="deviceInfo">Device information.</param>
    /// <param name="noWrap">set <b>true</b> will result in not breaking
    /// text in multiple lines after it reaches the cell boundary.</param>
    /// <returns>calculated minWidth.</returns>
    float CalculateMinWidth(DeviceInfo deviceInfo, bool noWrap);

    /// <summary>
    /// Calculates the maximum width that the cell can be sized.
    /// </summary>
    /// <param name="deviceInfo">Device information.</param>
    /// <param name="noWrap">set <b>true</b> will result in not breaking
    /// text in multiple lines after it reaches the cell boundary.</param>
    /// <returns>Calculated maxWidth.</returns>
    float CalculateMaxWidth(DeviceInfo deviceInfo, bool noWrap);

    /// <summary>
    /// Calculates the cell height given the cell width.
    /// </summary>
    /// <param name="deviceInfo">Device information.</param>
    /// <param name="width">cell width.</param>
    /// <returns>Calculated height.</returns>
    float CalculateHeight(DeviceInfo deviceInfo, float width);

    /// <summary>
    /// Saves the cell in a binary stream using a specific version of drawing document.
    /// </summary>
    /// <param name="writer"><see cref="BinaryWriter"/> object is used for writing.</param>
    /// <param name="fileVersion">Document binary format version.</param>
    void Save(BinaryWriter writer, short fileVersion);

    /// <summary>
    /// Loads the cell from a binary stream.
    /// </summary>
    /// <param name="reader"><see cref="BinaryReader"/> object is used for reading.</param>
    /// <param name="fileVersion">Document binary format version.</param>
    /// <param name="imageConverterService">Image converter service.</param>
    void Load(BinaryReader reader, short fileVersion, IImageConverterService imageConverterService);

    /// <summary>
    /// Loads the cell.
    /// </summary>
    /// <param name="controlNode">The xml contents of the cell.</param>
    /// <returns>True if loading is successful otherwise, false.</returns>
    bool ReadXml(XmlNode controlNode);

    /// <summary>
    /// Saves the cell in an xml node.
    /// </summary>
    /// <param name="controlNode">XmlElement the cell to be written to.</param>
    /// <returns>True if saving is successful otherwise, false.</returns>
    bool WriteXml(XmlElement controlNode);

    /// <summary>
    /// Copies the cell and returns a new cell object.
    /// </summary>
    /// <returns>IInternalTableCell.</returns>
    IInternalTableCell ShallowClone();
  }
}
