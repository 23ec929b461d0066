/*
 * Resolves tokens against a point view first and falls back to another ITokenProxy, so point-level
 * properties shadow the wrapped proxy's tokens.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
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
            // The point view lookup receives the token, the point view, the encoding definitions,
            // the string formatting and the path, but not the index. Only the fallback receives
            // the index.
            var pointViewTokenValue = _PointViewTokenProxyUtility._getTokenProperty(token, _pointView, _contentEncodingDefinitions, _stringFormatting, path);
            if (pointViewTokenValue != null)
            {
                return pointViewTokenValue;
            }

            // Reached only when the point view lookup returns null.
            return _tokenProxy.getTokenValue(token, path, index);
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only the exact name "ITokenProxy" returns this proxy; any other name returns null.
            if (name == "ITokenProxy")
            {
                return this;
            }

            return null;
        }
    }
}
