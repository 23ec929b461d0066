using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Element view of a map that binds a shapefile's shapes to report data through field pairs and
    /// a layer name.
    /// </summary>
    public sealed class MapElementView : MapView
    {
        /// <summary>
        /// Read-only field, so callers edit this collection in place and can never replace it or
        /// set it to null.
        /// </summary>
        private readonly IList<MapBindingFieldPair> _mapBindingFieldPairs = new System.Collections.ObjectModel.Collection<MapBindingFieldPair>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MapElementView"/> class.
        /// </summary>
        public MapElementView()
        {
        }

        /// <summary>
        /// Gets or sets the name of the shapefile to display.
        /// </summary>
        [ExpressionBaseType(typeof(string))]
        public ExpressionInfo LayerName { get; set; }

        /// <summary>
        /// Gets a <see cref="IList{T}"/> of fields and references to their location
        /// in the shapefile's attribute table on top of which the fields are to be shown.
        /// </summary>
        public IList<MapBindingFieldPair> MapBindingFieldPairs => _mapBindingFieldPairs;

        /// <summary>
        /// Gets expressions in this item.
        /// </summary>
        /// <returns>
        /// A sequence of <see cref="ExpressionInfo"/> objects representing expressions in this item.
        /// </returns>
        internal override IEnumerable<ExpressionInfo> GetExpressions()
        {
            // The base view's expressions come first, then each binding pair's, then the layer
            // name, so a check that walks this sequence sees them in that order.
            foreach (var expression in base.GetExpressions())
            {
                yield return expression;
            }

            foreach (var pair in MapBindingFieldPairs)
            {
                foreach (var expression in pair.GetExpressions())
                {
                    yield return expression;
                }
            }

            // Yielded even when no layer name was set, so a consumer of this sequence may receive
            // a null item.
            yield return LayerName;
        }
    }
}
