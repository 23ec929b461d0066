/*
 * Applies a rule action's property changes to an overlay item through a model proxy supplied at
 * construction, not through the target view, writing each name and value with the proxy's set.
 * Colour properties first go through _parseColorValue. For "textStyle.color", only an ICssColor
 * result is written, as its color member. The fill, stroke, symbol fill, symbol stroke and
 * background colour entries write the parsed result as it is. Every other name passes its value
 * through unchanged.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayItemTargetElementAction : _TargetElementAction<IOverlayItemView>
    {
        /// <summary>
        /// May be null, in which case every assignment is dropped without effect.
        /// </summary>
        readonly IModelProxy _targetViewModelProxy;

        void _assignInternal(string name, object value)
        {
            if (_targetViewModelProxy != null)
            {
                _targetViewModelProxy.set(name, value);
            }
        }

        public _OverlayItemTargetElementAction(IRuleActionOption option, IModelProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollction) : base(option, pluginOptions, pluginCollction)
        {
            _targetViewModelProxy = proxy;
        }

        protected override void _assign(IOverlayItemView target, string name, object value)
        {
            // The target argument is not read; all changes go through the proxy.
            switch (name)
            {
                case "textStyle.color":
                    {
                        var color = this._parseColorValue(value);
                        // If parsing yields anything other than an ICssColor, the text colour is
                        // left untouched.
                        if (color is ICssColor)
                        {
                            this._assignInternal(name, (color as ICssColor).color);
                        }
                    }
                    break;
                case "style.fill":
                    {
                        var color = this._parseColorValue(value);
                        // Unlike the text colour, the parsed value is written whatever its type,
                        // including null.
                        this._assignInternal(name, color);
                    }
                    break;
                case "style.stroke":
                    {
                        var color = this._parseColorValue(value);
                        this._assignInternal(name, color);
                    }
                    break;
                case "style.symbolFill":
                    {
                        var color = this._parseColorValue(value);
                        this._assignInternal(name, color);
                    }
                    break;
                case "style.symbolStroke":
                    {
                        var color = this._parseColorValue(value);
                        this._assignInternal(name, color);
                    }
                    break;
                case "style.backgroundColor":
                    {
                        var color = this._parseColorValue(value);
                        this._assignInternal(name, color);
                        break;
                    }
                default:
                    // Non-colour names, such as a hypothetical "style.opacity", reach the proxy
                    // with the raw value.
                    this._assignInternal(name, value);
                    break;
            }
        }
    }
}
