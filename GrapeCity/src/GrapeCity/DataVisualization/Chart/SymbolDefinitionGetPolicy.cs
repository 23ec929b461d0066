/*
 * Picks the symbol definition a chart point should use by asking an ordered list of providers,
 * first by the point's data value and then by up to three shape names, and returns the first
 * non-null match. A single shared policy instance is created lazily on first request. Each lookup
 * stops at the first provider that answers, so the list order decides which of several matching
 * providers wins.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using module_Options = GrapeCity.DataVisualization.Options;

    public class SymbolDefinitionGetPolicy
    {
        /// <summary>
        /// Shared instance; stays null until defaultSymbolDefinitionGetPolicy is first called.
        /// </summary>
        private static SymbolDefinitionGetPolicy _defaultSymbolDefinitionGetPolicyInstance;

        /// <summary>
        /// The method-wide lock keeps two threads that call here at once from each creating an
        /// instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static SymbolDefinitionGetPolicy defaultSymbolDefinitionGetPolicy()
        {
            if (_defaultSymbolDefinitionGetPolicyInstance == null)
            {
                _defaultSymbolDefinitionGetPolicyInstance = new GrapeCity.DataVisualization.Chart.SymbolDefinitionGetPolicy();
            }

            return _defaultSymbolDefinitionGetPolicyInstance;
        }

        /// <summary>
        /// Fallback order: value, then symbolShape, then shape, then defaultShape. For example, if
        /// no provider knows the value and symbolShape gives null but shape matches, defaultShape
        /// is never looked up. The result is null only when all four lookups fail.
        /// </summary>
        public ISymbolDefinition getSymbolDefinition(List<ISymbolDefinitionProvider> symbolDefinitionProviders, module_Options.DataValueType value, string symbolShape, string shape, string defaultShape)
        {
            ISymbolDefinition def = this.getSymbolDefinitionWithValue(symbolDefinitionProviders, value);
            if (def != null)
            {
                return def;
            }

            def = this.getSymbolDefinitionWithName(symbolDefinitionProviders, symbolShape);
            if (def != null)
            {
                return def;
            }

            def = this.getSymbolDefinitionWithName(symbolDefinitionProviders, shape);
            if (def != null)
            {
                return def;
            }

            // No check follows this last lookup, so its result, including null, goes straight back
            // to the caller.
            return
                this.getSymbolDefinitionWithName(symbolDefinitionProviders, defaultShape);
        }

        /// <summary>
        /// Asks each provider in list order and breaks at the first non-null definition. An empty
        /// list leaves the initial null.
        /// </summary>
        public ISymbolDefinition getSymbolDefinitionWithValue(List<ISymbolDefinitionProvider> symbolDefinitionProviders, module_Options.DataValueType value)
        {
            ISymbolDefinition symbolDefinition = null;
            foreach (var i in symbolDefinitionProviders)
            {
                symbolDefinition = i.getSymbolDefinitionWithValue(value);
                if (symbolDefinition != null)
                {
                    break;
                }
            }

            return symbolDefinition;
        }

        /// <summary>
        /// Same first-match scan as the value lookup, but keyed by name. The name is passed as
        /// given, so null or unknown names are left to each provider to handle.
        /// </summary>
        public ISymbolDefinition getSymbolDefinitionWithName(List<ISymbolDefinitionProvider> symbolDefinitionProviders, string name)
        {
            ISymbolDefinition symbolDefinition = null;
            foreach (var i in symbolDefinitionProviders)
            {
                symbolDefinition = i.getSymbolDefinitionWithName(name);
                if (symbolDefinition != null)
                {
                    break;
                }
            }

            return symbolDefinition;
        }
    }
}
