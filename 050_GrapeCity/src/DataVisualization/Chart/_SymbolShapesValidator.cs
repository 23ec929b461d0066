using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This will validate array of symbol items
    /// </summary>
    public class _SymbolShapesValidator : _BaseValidator<List<ISymbolItemOption>>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strictMode">If true and validation fails, throw exception</param>
        public _SymbolShapesValidator(Boolean strictMode = true)
            : base(strictMode)
        {
        }

        /// <summary>
        /// Validate the value
        /// </summary>
        /// <param name="symbolItems">value to validate</param>
        /// <param name="propName">the property name to validate, just for warning information. Can be null</param>
        /// <param name="instance">validation target, just for warning information. Can be null</param>
        /// <returns></returns>
        public override List<ISymbolItemOption> validate(List<ISymbolItemOption> symbolItems, String propName, object instance)
        {
            // Items with null or empty shape content map to null so they are never counted as
            // duplicates. A null list, item or shape throws here.
            var shapes = symbolItems.map(a => a.shape.content != null && a.shape.content != "" ? a.shape.name : null);
            for (int i = 0; i < shapes.Count; i++)
            {
                var first = shapes.get(i);
                // Each name is compared only with the names after it, so a name that appears three
                // times is reported twice, from its first and second places.
                var others = shapes.slice(i + 1);
                if (first != null && others.indexOf(first) > -1)
                {
                    this._processError(first, ErrorCode.UnexpectedValue);
                }
            }

            // The list is returned unchanged. Duplicates are reported but never removed.
            return symbolItems;
        }
    }
}
