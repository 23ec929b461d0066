/*
 * Holds an ordered list of plugins, each wrapped in a PluginModelAdapter, either in the shared
 * static defaultPluginCollection or in a separate instance. register checks the plugin and appends
 * it, and unregister removes the first match. Lookups filter by type: plugin returns raw plugins
 * that also match a name, while _pluginModelsFromType returns the wrapped models for every name.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

using PluginTypeWithOptions = System.String;
using StringWithOptions = System.String;

namespace GrapeCity.DataVisualization.Chart {
public class PluginCollection {
public const string defaultPluginName = "Default";

public static readonly PluginCollection defaultPluginCollection = new PluginCollection();

readonly List<IPluginModel> _pluginModels;

public PluginCollection() {
this._pluginModels = new List<IPluginModel>();
}

/// <summary>将插件注册到集合中。</summary>
/// <param name="plugin">插件。</param>
/// <param name="withoutOption">无需配置。</param>
public void register(IPlugin plugin, bool? withoutOption = null) {
if (plugin == null) {
throw new PluginError(ErrorCode.PluginNull);
}
if (plugin.PluginType == null) {
throw new PluginError(ErrorCode.PluginNullType);
}
if (plugin.PluginName == null) {
throw new PluginError(ErrorCode.PluginNullName);
}
// Matching is done against each model's wrapped plugin, so registering the same plugin again adds
// nothing.
if (this._pluginModels.map(d => d._plugin).indexOf(plugin) >= 0) {
return;
}
// An omitted withoutOption becomes true when the adapter is created.
this._pluginModels.push(new PluginModelAdapter(plugin, withoutOption ?? true));
}

/// <summary>从集合中移除插件。</summary>
/// <param name="plugin">插件。</param>
public void unregister(IPlugin plugin) {
if (plugin == null) {
throw new PluginError(ErrorCode.PluginNull);
}
var index = this._pluginModels.map(d => d._plugin).indexOf(plugin);
if (index >= 0) {
this._pluginModels.splice(index, 1);
}
}

/// <summary>根据类型和名称获取插件。</summary>
/// <param name="type">插件类型。</param>
/// <param name="name">插件名称。</param>
public List<IPlugin> plugin(string type, string name = null) {
// A null name falls back to "Default", so plugins registered under any other name are found only
// when that name is passed.
if (name == null) {
name = defaultPluginName;
}
var result = new List<IPlugin>();
foreach (var ad in this._pluginModels) {
if (ad._plugin.PluginType == type && ad._plugin.PluginName == name) {
result.push(ad._plugin);
}
}
return (result);
}

public List<IPluginModel> _pluginModelsFromType(string type) {
var result = new List<IPluginModel>();
foreach (var ad in this._pluginModels) {
if (ad._plugin.PluginType == type) {
result.push(ad);
}
}
return (result);
}
}
}
