/*
 * Picks the symbol definition for a data point by asking an ordered list of providers.
 * getSymbolDefinition first tries a lookup by data value. It then falls back to lookups by name:
 * symbolShape, then shape, then defaultShape. It returns the first non-null answer. Each lookup
 * walks the providers in list order and stops at the first provider that answers. One shared
 * instance comes from the synchronized factory.
 */
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class SymbolDefinitionGetPolicy
    {
        /// <summary>
        /// Lazily created shared instance, assigned only inside defaultSymbolDefinitionGetPolicy.
        /// </summary>
        static SymbolDefinitionGetPolicy _instance;

        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent first calls cannot
        /// create two instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static SymbolDefinitionGetPolicy defaultSymbolDefinitionGetPolicy()
        {
            if (SymbolDefinitionGetPolicy._instance == null)
            {
                _instance = new SymbolDefinitionGetPolicy();
            }

            return SymbolDefinitionGetPolicy._instance;
        }

        /// <summary>
        /// Example: no provider matches the value, symbolShape is unknown, and shape is known. Then
        /// shape's definition is returned, even if defaultShape would also match. Null is returned
        /// when all four lookups miss.
        /// </summary>
        public ISymbolDefinition getSymbolDefinition(List<ISymbolDefinitionProvider> symbolDefinitionProviders, DataValueType value, string symbolShape, string shape, string defaultShape)
        {
            ISymbolDefinition result = getSymbolDefinitionWithValue(symbolDefinitionProviders, value);
            if (result != null)
            {
                return result;
            }

            result = getSymbolDefinitionWithName(symbolDefinitionProviders, symbolShape);
            if (result != null)
            {
                return result;
            }

            result = getSymbolDefinitionWithName(symbolDefinitionProviders, shape);
            if (result != null)
            {
                return result;
            }

            result = getSymbolDefinitionWithName(symbolDefinitionProviders, defaultShape);
            return result;
        }

        public ISymbolDefinition getSymbolDefinitionWithValue(List<ISymbolDefinitionProvider> symbolDefinitionProviders, DataValueType value)
        {
            var result = default(ISymbolDefinition);
            // The earliest provider in the list that returns non-null wins. An empty list yields
            // null.
            foreach (var provider in symbolDefinitionProviders)
            {
                result = provider.getSymbolDefinitionWithValue(value);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        public ISymbolDefinition getSymbolDefinitionWithName(List<ISymbolDefinitionProvider> symbolDefinitionProviders, string name)
        {
            var result = default(ISymbolDefinition);
            // Same first-match walk as the value lookup; a name no provider knows yields null.
            foreach (var provider in symbolDefinitionProviders)
            {
                result = provider.getSymbolDefinitionWithName(name);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }
    }
}
