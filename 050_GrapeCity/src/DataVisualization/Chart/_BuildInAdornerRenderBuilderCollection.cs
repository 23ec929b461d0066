/*
 * Picks the adorner renderer for a given type from plugin builders, falling back to the built-in
 * dot renderer. A process-wide default collection starts with no built-in builders, so without
 * matching plugins the fallback is what callers get. The base collection supplies the candidate
 * builders from the passed options and plugin collection, and _convert decides which plugins count
 * as adorner render builders.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInAdornerRenderBuilderCollection : _BuildInObjectCollection<IAdornerRenderBuilder>
  {
    private static _BuildInAdornerRenderBuilderCollection _defaultBuildInAdornerRenderBuilders_;
    public const string _pluginType = "AdornerRender";
    /// <summary>
    /// Synchronized lazy creation, so every caller shares one default collection even under
    /// concurrent first access.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static _BuildInAdornerRenderBuilderCollection _defaultBuildInAdornerRenderBuilders()
    {
      if (_defaultBuildInAdornerRenderBuilders_ == null)
      {
        _defaultBuildInAdornerRenderBuilders_ = new _BuildInAdornerRenderBuilderCollection(new List<IAdornerRenderBuilder>(), _pluginType);
      }
      return _defaultBuildInAdornerRenderBuilders_;
    }
    public _BuildInAdornerRenderBuilderCollection(List<IAdornerRenderBuilder> objects, string type): base(objects, type)
    {
    }
    /// <summary>
    /// Plugins that are not adorner render builders map to null instead of throwing.
    /// </summary>
    protected override IAdornerRenderBuilder _convert(IPlugin plugin)
    {
      if (plugin is IAdornerRenderBuilder)
      {
        return plugin as IAdornerRenderBuilder;
      }
      return null;
    }
    /// <summary>
    /// Builders are asked in the order the base collection yields them and the first non-null
    /// renderer wins; if none answers, the built-in renderer is returned, so the result is never
    /// null.
    /// </summary>
    public IAdornerRender _adornerRender(string type, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
    {
      IAdornerRender _render = null;
      IAdornerRender _trueRender = null;
      foreach (var h in this._objects(options, pluginCollection))
      {
        _render = h.item.buildAdornerRender(type);
        if (_render != null)
        {
          _trueRender = _render;
          break;
        }
      }
      if (_trueRender == null)
      {
        _trueRender = _BuildInAdornerRender._buildInAdornerRender;
      }
      return _trueRender;
    }
  }
}
