/*
 * Growable list of ShapeArea2 records, preallocated for 1024 entries. Shapes exposes the live list
 * itself, so changes made through it affect the collection, and Clear keeps the list's capacity.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ShapeCollection
    {
        public ShapeCollection()
        {
        }
        public void Clear()
        {
            shapes.Clear();
        }
        public void AddArea(ShapeArea2 area)
        {
            shapes.Add(area);
        }
        public IList<ShapeArea2> Shapes
        {
            get { return shapes; }
        }
        private const int INITIAL_SHAPEBUFFER_SIZE = 1024;
        private readonly List<ShapeArea2> shapes = new List<ShapeArea2>(INITIAL_SHAPEBUFFER_SIZE);
    }
}
