/*
 * Keeps an ordered registry of plugins, each stored as an IPluginModel wrapper together with a
 * flag given at registration. register adds a plugin only once and unregister removes it. The two
 * lookups filter by type: plugin returns the plugins themselves for a single name, and
 * _pluginModelsFromType returns the wrappers for every name. A shared static instance acts as the
 * default registry.
 */
using System.Collections.Generic;
using System.Text.Json;
using JsonClass = System.Text.Json.JsonElement;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// プラグインの一覧を表すコレクションです。
  /// </summary>
  public class PluginCollection
  {
    /// <summary>
    /// コレクションに含まれる規定のプラグインの名前を表します。
    /// </summary>
    public const string defaultPluginName = ("Default");

    /// <summary>
    /// 規定のプラグインの一覧を表すコレクションを表します。
    /// </summary>
    public static readonly PluginCollection defaultPluginCollection = new PluginCollection();

    /// <summary>
    /// Holds the wrappers in registration order, and both lookups return their matches in that
    /// order.
    /// </summary>
    private readonly List<IPluginModel> _plugins;

    /// <summary>
    /// プラグインの一覧を表す<see cref="PluginCollection"/>クラスの新しいインスタンスを作成します。
    /// </summary>
    public PluginCollection() {
      this._plugins = new List<IPluginModel>();
    }

    /// <summary>
    /// ビューのオプションに含まれるプラグインを、ビューに適用できるプラグインとして登録します。
    /// </summary>
    /// <param name="plugin">登録するプラグイン。</param>
    /// <param name="withoutOption">プラグインの想定されている使い方が、オプションからではないならば、true。</param>
    public void register(IPlugin plugin, bool? withoutOption = null) {
      // A plugin without a type or name is rejected with a PluginError, because lookups compare
      // both of these values.
      if (plugin == null) throw new PluginError(ErrorCode.PluginNull);
      if (plugin.type == null) throw new PluginError(ErrorCode.PluginNullType);
      if (plugin.name == null) throw new PluginError(ErrorCode.PluginNullName);

      // Registering the same plugin again does nothing, so the flag from the first registration is
      // kept.
      if (this._plugins.map(_plugin => _plugin._plugin).indexOf(plugin) >= 0) return;
      // When withoutOption is omitted, true is passed to _toNonNullBoolean as the fallback.
      this._plugins.push(new ap(plugin, _NativeExtension._toNonNullBoolean(withoutOption, true)));
    }

    /// <summary>
    /// ビューに適用できるプラグインの一覧から、指定したプラグインを除きます。
    /// </summary>
    /// <param name="plugin">一覧から除くプラグイン。</param>
    public void unregister(IPlugin plugin) {
      if (plugin == null) throw new PluginError(ErrorCode.PluginNull);

      var index = this._plugins.map(_plugin => _plugin._plugin).indexOf(plugin);
      // Removing a plugin that was never registered is silently ignored. Because register skips
      // duplicates, at most one entry can match.
      if (index < 0) return;
      this._plugins.splice(index, 1);
    }

    /// <summary>
    /// プラグインの種類から、プラグインの一覧を取得します。
    /// </summary>
    /// <param name="type">取得するプラグインの種類。</param>
    /// <param name="name">取得するプラグインの名前。</param>
    /// <returns>プラグインの一覧。</returns>
    public List<IPlugin> plugin(string type, string name = null) {
      // Omitting the name selects plugins registered under "Default", not all plugins of that
      // type. For example, plugin("x") skips a type-x plugin named "custom".
      if (name == null) name = defaultPluginName;
      var result = new List<IPlugin>();
      foreach (var _plugin in this._plugins) {
        if (_plugin._plugin.type != type) continue;
        if (name != null && _plugin._plugin.name != name) continue;
        result.push(_plugin._plugin);
      }
      return result;
    }

    /// <summary>
    /// Unlike plugin, this ignores names and returns the IPluginModel wrappers rather than the
    /// plugins.
    /// </summary>
    public List<IPluginModel> _pluginModelsFromType(string type) {
      var result = new List<IPluginModel>();
      foreach (var _plugin in this._plugins) {
        if (_plugin._plugin.type != type) continue;
        result.push(_plugin);
      }
      return result;
    }
  }
}
