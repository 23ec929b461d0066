namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represent OverlayItem-Specific identifier extractor.
    /// </summary>
    public class _OverlayItemIdentifierProxy : IIdentifierProxy
    {
        private readonly IOverlayItemModel _context;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="context">The overlay item model object.</param>
        public _OverlayItemIdentifierProxy(IOverlayItemModel context)
        {
            this._context = context;
        }

        /// <summary>
        /// Extract the specific identifier's value.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The identifier's value.</returns>
        public object getIdentifierValue(string identifier)
        {
            // Runs at most once: each branch returns or breaks, so this loop serves as an
            // early-exit block.
            while (true)
            {
                // A bare "current" returns the whole overlay item model, even when that model is
                // null.
                if (identifier == "current")
                    return this._context;
                else if (identifier.Length > 8 && identifier.Substring(0, 8) == "current." && this._context != null)
                {
                    // For "current.value", only "value" is passed to the binding and evaluated
                    // against the model.
                    var binding = new _ExcelExpressionBinding(identifier.Substring(8));
                    return binding._getValue(this._context);
                }
                else
                {
                    break;
                }
            }

            // Unknown identifiers, and "current.*" with no context, resolve to null and do not
            // throw.
            return null;
        }

        /// <summary>
        /// Query the specific interface.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IIdentifierProxy":
                    return this;
            }
            return null;
        }
    }
}
