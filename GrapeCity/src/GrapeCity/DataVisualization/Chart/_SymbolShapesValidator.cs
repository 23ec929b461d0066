/*
 * Reports symbol items whose shapes share a name, counting only shapes with non-empty content.
 * Names are gathered in list order, and each one is then looked up among the names after it. As a
 * result, a name used three times is reported twice. The list is returned as given.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Validatate the names of symbol shapes.
    /// </summary>
    public class _SymbolShapesValidator : _BaseValidator<List<ISymbolItemOption>> {
        public _SymbolShapesValidator(bool strictMode = true): base(strictMode)
        {
        }

        public override List<ISymbolItemOption> validate(List<ISymbolItemOption> symbolItems, string propName, object instance)
        {
            var shapeNames = symbolItems.map(x =>
            {
                var content = x.shape.content;
                if (content == null || content == "")
                {
                    // Null marks an item with no content, and such items are skipped by the
                    // duplicate loop.
                    return null;
                }
                return x.shape.name;
            });
            for (var i = 0; i < shapeNames.Count; i++)
            {
                var curItemName = shapeNames.get(i);
                // Comparing only with later names reports each repeat once per earlier occurrence.
                // For example, [a, b, a] reports a once, at i = 0.
                var restItemNames = shapeNames.slice(i + 1);
                if (curItemName == null)
                {
                    continue;
                }

                if (restItemNames.indexOf(curItemName) > -1)
                {
					_processError(curItemName, ErrorCode.UnexpectedValue);
                }
            }

            return symbolItems;
        }
    }
}
