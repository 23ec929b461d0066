using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// @~english
    /// @brief The collection for all view layout builders.
    /// 
    /// @~chinese
    /// @brief 全部视图布局生成器的集合。
    /// 
    public class _BuildInViewLayoutBuilderCollection : _BuildInObjectCollection<IViewLayoutBuilder>
    {
        /// @~english
        /// @private 
        public const string _pluginType = "ViewLayout";

        /// @~english
        /// @brief The constructor of the _BuildInViewLayoutBuilderCollection class.
        /// @param objects You can use the object to initialize this collection
        /// @param type The type of the collection
        /// 
        /// @~chinese
        /// @brief _BuildInViewLayoutBuilderCollection 类的构造方法。
        /// @param objects 可以用某个对象对该集合进行初始化
        /// @param type 集合的类型
        /// 
        public _BuildInViewLayoutBuilderCollection(List<IViewLayoutBuilder> objects, string type) : base(objects, type)
        {
        }

        /// @~english
        /// @brief Convert a plugin to ViewLayoutBuilderCollection class.
        /// @param plugin An object which contains the plugin to be converted
        /// @return The result of conversion
        /// 
        /// @~chinese
        /// @brief 把插件转化为ViewLayoutBuilderCollection类。
        /// @param plugin 一个包含需要转换类型插件的对象
        /// @return 转换的结果
        /// 
        protected override IViewLayoutBuilder _convert(IPlugin plugin) => plugin as IViewLayoutBuilder;

        /// @~english
        /// @brief Get a layout builder according to the result of function isVisible.
        /// @param owner The view model.
        /// @param options config options.
        /// @param pluginCollection A plugin collection.
        /// @return The layout builder.
        /// 
        /// @~chinese
        /// @brief 根据isVisible函数的结果来获取布局生成器。
        /// @param owner 视图模型。
        /// @param options 配置选项。
        /// @param pluginCollection 插件集合。
        /// @return 布局生成器。
        /// 
        public IQueryInterface _viewLayout(IViewModel owner, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            // Builders are tried in the order _objects yields them, and the first one that returns
            // a non-null layout wins. Reordering the options or plugins can change which layout is
            // used.
            foreach (var item in _objects(options, pluginCollection))
            {
                var builder = item.item.buildViewLayout(owner);
                // A null result means this builder does not apply to the owner, so the search goes
                // on to the next one.
                if (builder != null)
                {
                    return builder;
                }
            }
            // Null is returned when the collection is empty or no builder accepts the owner.
            // Callers must handle a chart with no custom layout.
            return null;
        }
    }
}
