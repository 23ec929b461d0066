/*
 * Base for map spatial elements, holding raw vector data text and a mutable, initially empty
 * collection of map fields.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public abstract class MapSpatialElement
    {
        private readonly ICollection<MapField> _mapFields = new List<MapField>();

        protected MapSpatialElement()
        {
        }

        public string VectorData { get; set; }

        public ICollection<MapField> MapFields => _mapFields;
    }
}
