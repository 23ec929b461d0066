/*
 * Base for metadata entries that carry an id, a name and an optional visual shape, whose bounds
 * give the visual rectangle. Subclasses may override Contents and ContentType, which default to
 * null and None.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    internal abstract class MetadataEntry : IMetadataEntry
    {
        internal MetadataEntry(string id, string name, IVisualShape visualShape)
        {
            ID = id;
            Name = name;
            VisualShape = visualShape;
        }

        public RectangleF VisualRectangle
        {
            get
            {
                // Without a shape the rectangle is RectangleF.Empty, not an exception.
                if (VisualShape != null)
                {
                    return VisualShape.GetBounds();
                }

                return RectangleF.Empty;
            }
        }

        public IVisualShape VisualShape { get; private set; }

        public string Name { get; private set; }

        public string ID { get; private set; }

        public virtual object Contents => null;

        public virtual MetadataType ContentType => MetadataType.None;
    }
}
