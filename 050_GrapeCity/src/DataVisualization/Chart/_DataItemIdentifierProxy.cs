/*
 * Resolves identifiers used while evaluating an expression against one data item. "current" yields
 * the item itself, and "current.<path>" reads that path from the item through a value binding. Any
 * other identifier, or a null item, yields null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _DataItemIdentifierProxy : IIdentifierProxy, IQueryInterface
    {
        private readonly object _dataItem;

        public _DataItemIdentifierProxy(object dataItem)
        {
            this._dataItem = dataItem;
        }

        public object getIdentifierValue(string identifier)
        {
            if(this._dataItem == null)
            {
                return null;
            }
            if (identifier == "current")
            {
                return this._dataItem;
            }
            // The length test requires at least one character after the "current." prefix, so
            // "current." alone returns null.
            if (identifier.Length > 8 && identifier.substring(0, 8) == "current.")
            {
                var binding = new _AnyValueBinding(identifier.substring(8));
                return binding._getValue(this._dataItem);
            }
            return null;
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == nameof(IIdentifierProxy))
            {
                return this;
            }
            return null;
        }
    }
}
