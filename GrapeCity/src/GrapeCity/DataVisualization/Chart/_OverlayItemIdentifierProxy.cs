/*
 * Resolves identifiers against one overlay item during expression evaluation. "current" yields the
 * item itself, "current.<path>" evaluates the path through an _ExcelExpressionBinding on the item,
 * and anything else gives null.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemIdentifierProxy : IIdentifierProxy
    {
        private readonly IOverlayItemModel _OverlayItemContextField;

        public _OverlayItemIdentifierProxy(IOverlayItemModel context)
        {
            _OverlayItemContextField = context;
        }

        public object getIdentifierValue(string identifier)
        {
            StringComparison comparisonType = StringComparison.Ordinal;
            // Ordinal matching is case-sensitive, so "Current" resolves to null.
            if (string.Equals(identifier, "current", comparisonType))
            {
                return _OverlayItemContextField;
            }
            // Length > 8 rejects the bare "current." prefix; for example, "current.value" passes
            // "value" to the binding. A null context also falls through to null.
            if (identifier.Length > 8 && identifier.StartsWith("current.", comparisonType) && _OverlayItemContextField != null)
            {

                return new _ExcelExpressionBinding(identifier.Substring(8))._getValue(_OverlayItemContextField);
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IIdentifierProxy")
            {
                return this;
            }
            return null;
        }
    }
}
