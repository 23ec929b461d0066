/*
 * A base metadata entry that holds an id, a name and an optional visual shape, and derives its
 * bounding rectangle from that shape. Contents default to null and the type to None.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  abstract class MetadataEntry : IMetadataEntry
  {
    internal MetadataEntry(string id, string name, IVisualShape bounds)
    {
      ID = id;
      Name = name;
      VisualShape = bounds;
    }

    public RectangleF VisualRectangle
    {
      // A null shape yields RectangleF.Empty instead of throwing.
      get { return this.VisualShape?.GetBounds() ?? RectangleF.Empty; }
    }

    public IVisualShape VisualShape { get; private set; }

    public string Name { get; private set; }

    public string ID { get; private set; }

    public virtual object Contents
    {
      get { return null; }
    }

    public virtual MetadataType ContentType { get { return MetadataType.None; } }
  }
}
