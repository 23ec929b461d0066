/*
 * Resolves token values for a single point view. A token is first looked up on the point through
 * _PointViewTokenProxyUtility, using the content encoding definitions and string formatting given
 * at construction. Tokens it cannot resolve are passed to the wrapped proxy.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using global::GrapeCity.DataVisualization.TypeScript;

    public class _PointViewTokenProxy : ITokenProxy, IQueryInterface
    {
        private readonly IPointView _pointView;

        private readonly IStringFormatting _stringFormatting;

        private readonly List<IContentEncodingDefinition> _contentEncodingDefinitions;

        private readonly ITokenProxy _tokenProxy;

        public _PointViewTokenProxy(IPointView pointView, List<IContentEncodingDefinition> contentEncodingDefinitions, IStringFormatting stringFormatting, ITokenProxy tokenProxy)
        {
            this._pointView = pointView;
            this._stringFormatting = stringFormatting;
            this._contentEncodingDefinitions = contentEncodingDefinitions;

            this._tokenProxy = tokenProxy;
        }

        public IValue getTokenValue(string token, string path, double? index)
        {
            // The index is not used by the point lookup.
            IValue value = _PointViewTokenProxyUtility._getTokenProperty(token, this._pointView, this._contentEncodingDefinitions, this._stringFormatting, path);

            if (value != null) return value;

            // The index is passed on only here, to the wrapped proxy.
            return this._tokenProxy.getTokenValue(token, path, index);
        }

        public IQueryInterface queryInterface(string name)
        {
            // Returns itself only when asked for "ITokenProxy", and null otherwise.
            return name == "ITokenProxy" ? this : 
             default;
        }
    }
}
