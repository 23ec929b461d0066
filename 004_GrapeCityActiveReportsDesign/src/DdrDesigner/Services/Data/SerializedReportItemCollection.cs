namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Serializable so that copied items can be placed on the clipboard.
  /// </summary>
  [System.Serializable]
  internal sealed class SerializedReportItemCollection : List<SerializedReportItem>
  {
    /// <summary>
    /// Holds the item that was the primary selection when the items were copied.
    /// </summary>
    public SerializedReportItem PrimarySelection { get; set; }

    /// <summary>
    /// The collection in binary form, for the clipboard's byte format.
    /// </summary>
    public byte[] ToBytes()
    {
      using (var stream = new System.IO.MemoryStream())
      {
        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, this);
        return stream.ToArray();
      }
    }
  }
}
