/*
 * Applies rule action properties for overlay items by writing them to a model proxy supplied at
 * construction, not to the target view passed to _assign. Color properties are first parsed by
 * _parseColorValue. All other property names pass their raw value through unchanged.
 */
using DC = GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <see cref="IOverlayItemView"/>目标元素动作。
    /// </summary>
	public class _OverlayItemTargetElementAction : _TargetElementAction<IOverlayItemView>
	{
		/// <summary>
		/// May be null, in which case set drops every write.
		/// </summary>
		IModelProxy theProxy;

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="option">规则配置项。</param>
		/// <param name="proxy">模型代理。</param>
		/// <param name="pluginOptions">插件配置项集合。</param>
		/// <param name="pluginCollction">插件集合。</param>
		public _OverlayItemTargetElementAction(DC.IRuleActionOption option, 
		                                IModelProxy proxy, 
		                                System.Collections.Generic.List<DC.IConfigPluginOption> pluginOptions, 
		                                PluginCollection pluginCollction) : base(option, pluginOptions, pluginCollction)
		{
			theProxy = proxy;
		}

		void set(string name, object value)
		{
			if (theProxy != null)
				theProxy.SetValue(name, value);
		}

		/// <summary>
		/// 赋值到目标元素上。
		/// </summary>
		/// <param name="target">目标元素。</param>
		/// <param name="name">属性名。</param>
		/// <param name="value">属性值。</param>
		protected override void _assign(IOverlayItemView target, string name, object value)
		{
			switch (name)
			{
				case "style.backgroundColor":
					{
						IColor dc = _parseColorValue(value);
						set(name, dc);
						break;
					}
				case "textStyle.color":
					{
						IColor c = _parseColorValue(value);
						// Only a CSS color is written, and then as its color value rather than the
						// color object; any other parse result, including null, leaves the
						// property unset.
						if (c is ICssColor)
							set(name, (c as ICssColor).color);
						break;
					}
				case "style.fill":
					{
						IColor c = _parseColorValue(value);
						set(name, c);
						break;
					}
				case "style.stroke":
					{
						IColor c = _parseColorValue(value);
						set(name, c);
						break;
					}
				case "style.symbolFill":
					{
						IColor c = _parseColorValue(value);
						set(name, c);
						break;
					}
				case "style.symbolStroke":
					{
						IColor c = _parseColorValue(value);
						set(name, c);
						break;
					}
				// Unrecognised names, matched exactly and case-sensitively, are forwarded with the
				// value unchanged.
				default:
					set(name, value);
					break;
			}
		}
	}
}
