/*
 * A model whose content is a read-only list property of IShape items.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IShapeModel : IModel, IQueryInterface
    {
        List<IShape> shapes
        {
            get;
        }
    }
}
