/*
 * Builds the itemized legend for hierarchical plots. It finds where the legend's color fields sit
 * among the plot's detail fields, fits the plot's point views into a tree of scale nodes down to
 * the deepest of those levels, and creates one legend item per node at the shallowest level.
 * _setUp must run before _apply, because coloring walks the tree and reads the _min, _max and
 * _values fields that setup fills. Coloring takes palette colors near the top, passes them down
 * the tree and shades siblings at the chosen deeper levels, updating points and legend items as it
 * goes.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendInitializer : _ItemizedLegendInitializer<_HierarchicalDataPointItemizedLegendDataModel, _HierarchicalLegendEncodingDefinition>
    {
        /// <summary>
        /// Tree shared by setup and coloring: setup fills it with nodes, points and labels, and
        /// _applyColor then writes a color on every node.
        /// </summary>
        private HierachicalLegendScaleTreeNode _rootNode;
        /// <summary>
        /// Detail-field indices of the legend fields in ascending order; _min is the first entry
        /// and _max the last.
        /// </summary>
        private List<double> _values;
        private double _min;
        private double _max;

        public _HierarchicalLegendInitializer(IPlotAreaView plotAreaView, _HierarchicalDataPointItemizedLegendDataModel legend, _HierarchicalLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {
            _rootNode = new HierachicalLegendScaleTreeNode(null);
        }

        private List<string> _generateItemKey(IHierarchicalPointView point)
        {
            return point._path();
        }

        protected override void _setUp()
        {
            IHierarchicalPlotDefinition hierarchicalPlotDefinition = null;
            ILegendDefinition legendDefinition = null;
            IPlotDefinition plotDefinition = _definition._plotDefinition;

            if (plotDefinition is IHierarchicalPlotDefinition)
            {

                hierarchicalPlotDefinition = plotDefinition as IHierarchicalPlotDefinition;
                if (hierarchicalPlotDefinition._valueDefinition() != null && hierarchicalPlotDefinition._detailDefinition() != null)
                {
                    // Example: detail fields [Region, Country, City] with legend fields [Region,
                    // City] give values [0, 2], so _min is 0 and _max is 2.
                    List<double> values = _getValueLengthForEachLayer(hierarchicalPlotDefinition);
                    _min = ArrayExtension.@get(values, 0);
                    _max = ArrayExtension.@get(values, values.Count - 1);
                    _values = values;

                    List<IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
                    PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
                    List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, plugins, pluginCollection)._getPointViews(_plotAreaView, _legend);
                    foreach (IPointView pointView in pointViews)
                    {
                        if (pointView is IHierarchicalPointView)
                        {
                            // Fitting runs before inserting so that the nodes exist when
                            // _insertToNodeTree looks them up by path; _max bounds how deep the
                            // tree is fitted.
                            _fitChildNode(pointView as IHierarchicalPointView, _max); 
                            _insertToNodeTree(pointView as IHierarchicalPointView);
                        }
                    }

                    // One list serves as a stack of path segments: _buildRootNode pushes a key
                    // before visiting a child and pops it afterwards.
                    List<string> path = new List<string>();
                    _buildRootNode(_rootNode, path);
                }

                legendDefinition = hierarchicalPlotDefinition._encodingsDefinition._getColorEncodingDefinition();
                // When the color encoding names no data fields, the levels were taken from the
                // first detail field alone, and the legend is marked unavailable.
                if (legendDefinition is _HierarchicalLegendEncodingDefinition && (legendDefinition as _HierarchicalLegendEncodingDefinition)._dataFieldDefinitions == null)
                {
                    _legend._setAvailable(false);
                }
            }
        }

        /// <summary>
        /// Fits the full path of every leaf under the point into the tree, so nested points create
        /// the branches their ancestors need.
        /// </summary>
        private void _fitChildNode(IHierarchicalPointView point, double value)
        {
            List<List<string>> pathNameList = new List<List<string>>();
            _buildNestedPath(point, pathNameList);
            foreach (var path in pathNameList)
            {
                HierachicalLegendScaleTreeNode
                .fit(_rootNode, path, value);
            }
        }

        private void _buildNestedPath(IHierarchicalPointView point, List<List<string>> pathNames)
        {
            var children = point._children;
            // Only leaves add a path, because a leaf's path already covers every ancestor segment.
            if (children.Count == 0)
            {
                ArrayExtension.push(pathNames, point._path());
                return;
            }
            foreach (var child in children)
            {
                _buildNestedPath(child, pathNames);
            }
        }

        private void _insertToNodeTree(IHierarchicalPointView point)
        {
            // Points whose path has no node are not attached, but their children are still
            // visited.
            var node = _rootNode.findChildByPath(point._path());
            if (node != null)
            {
                if (node.label == null)
                {
                    // The first point reaching a node names it; later points with the same path
                    // keep that label.
                    node.label = point._getName();
                }
                ArrayExtension.push(node.points, point);
            }
            foreach (var child in point._children)
            {
                _insertToNodeTree(child);
            }
        }

        /// <summary>
        /// Depth-first walk that stops at nodes whose level equals _min: each of these becomes a
        /// legend item keyed by its path, and its points are recorded in the legend's key map.
        /// </summary>
        private void _buildRootNode(HierachicalLegendScaleTreeNode node, List<string> path)
        {
            List<_ItemizedLegendItemDataModel> items = _legend.__items;

            IStringFormatting string_format = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _definition._plotDefinition._pluginCollection);
            foreach (HierachicalLegendScaleTreeNode child in node.children)
            {
                ArrayExtension.push(path, child.key);
                if (child.level == _min)
                {
                    DataValueType key = _ItemizedHierarchicalPointLegendItemDataModel._generateKey(path);
                    List<IPointView> points = _legend._dataPointKeysMap._get(key);
                    // Equal paths give equal keys, so only the first node creates an item and its
                    // symbol, and later matches only add points to the existing list.
                    if (points == null)
                    {
                        points = new List<IPointView>();
                        _legend._dataPointKeysMap._set(key, points);
                        _ItemizedHierarchicalPointLegendItemDataModel itemizedHierarchicalPointLegendItemDataModel =
                            new _ItemizedHierarchicalPointLegendItemDataModel(_legend, child.key, child.label, path, string_format);
                        itemizedHierarchicalPointLegendItemDataModel._setSymbol(_getLegendSymbol());

                        ArrayExtension.push<_ItemizedLegendItemDataModel>(items, itemizedHierarchicalPointLegendItemDataModel);
                    }

                    ArrayExtension.push<IPointView>(points, ArrayExtension.toArray(child.points));
                }
                else
                {
                    _buildRootNode(child, path);
                }
                // Removes this child's key so the next sibling starts from the parent's path.
                ArrayExtension.pop(path);
            }
        }

        protected override void _apply()
        {
            if (_LegendUtility._isType(_legend, LegendType.Color))
            {
                _applyColor();
            }
            _sortItemsBySorter(_plotAreaView);
        }

        protected void _applyColor()
        {
            // The root's color is what deeper nodes inherit or shade from when no palette color is
            // assigned to them.
            _rootNode.color = _nextColor(_plotAreaView, false);
            _updateColor(_rootNode, _min, _max);
        }

        private _ItemizedLegendItemDataModel _findCurrentModel(_HierarchicalDataPointItemizedLegendDataModel collection, IHierarchicalPointView point)
        {
            List<string> findValueNames = new List<string>();

            if (point == null)
            {
                return null;
            }
            var path = _generateItemKey(point);

            if (path.Count <= 0)
            {
                return null;
            }

            List<_ItemizedLegendItemDataModel> items = collection._items();
            if (items.Count == 0)
            {
                return null;
            }

            // Keeps only the segments that are strings; these form the names compared with item
            // paths.
            foreach (var value in path)
            {
                if (TypeScript.Functions.TypeOf((DataValueType)value) == "string")
                {
                    ArrayExtension.push(findValueNames, value);
                }
            }

            foreach (var item in items)
            {
                var hierarchicalItem1 = item as _ItemizedHierarchicalPointLegendItemDataModel;
                // Items are compared on the first _min + 1 names, which is the path length at the
                // level where _buildRootNode created them.
                if (hierarchicalItem1 != null && _StringEqualityComparer._stringArrayEqualityComparer._equalsWith(ArrayExtension.slice(findValueNames, 0, (int)_min + 1), hierarchicalItem1._path))
                {
                    var hierarchicalItem = item as _ItemizedHierarchicalPointLegendItemDataModel;
                    return hierarchicalItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Colors the subtree below node and pushes each child's color to its points before
        /// recursing, so a color set here flows down through deeper levels.
        /// </summary>
        private void _updateColor(HierachicalLegendScaleTreeNode node, double min, double max)
        {
            // Level of the children being colored.
            double level = node.level + 1;
            var children = node.children;
            for (int i = 0; i < children.Count; i++)
            {
                HierachicalLegendScaleTreeNode child = ArrayExtension.@get(children, i);
                IColor color = null;
                // Children of nodes shallower than _min take a color from the color provider for
                // their key, or else the next color from the iterator.
                if (node.level < min)
                {
                    if (child.key != null)
                    {
                        color = _getColorProvider()._colorWithValue((DataValueType)child.key);
                    }
                    if (color == null)
                    {
                        color = _nextColor(_plotAreaView, true);
                    }

                    // Only the child's first point is used to find its legend item, and an item
                    // that already has a color keeps it.
                    _ItemizedLegendItemDataModel currentModel = _findCurrentModel(_legend, ArrayExtension.@get(child.points, 0));
                    if (currentModel != null && currentModel._color() == null)
                    {
                        currentModel._updateColor(color);
                    }
                }
                else if (ArrayExtension.indexOf(_values, level) < 0)
                {
                    color = node.color;
                }
                else
                {
                    // Legend levels shade the parent color by position: with 3 children the tint
                    // ratios are 1/4, 2/4 and 3/4, so no child gets a ratio of 0 or 1.
                    color = _colorWithShade(node.color, (double)(i + 1), (double)(children.Count + 1));
                }

                child.color = color;
                foreach (var point in child.points)
                {
                    point._updateLegendColor(color);
                }
                _updateColor(child, min, max);
            }
         }

        /// <summary>
        /// Maps the legend's field names to their indices among the detail fields, which are the
        /// tree levels the legend uses.
        /// </summary>
        private List<double> _getValueLengthForEachLayer(IHierarchicalPlotDefinition definition)
        {
            double currentIndex = 0;
            List<double> newArrayValue = new List<double>();
            var encoding = _definition as _HierarchicalLegendEncodingDefinition;

            List<string> path = ArrayExtension.map(definition._detailDefinition()._dataFieldDefinitions, (IDataFieldDefinition dataFieldDefinition) => dataFieldDefinition._dataField._name);
            List<string> keys;
            // Without legend fields, the first detail field is the only key, giving level 0.
            if (encoding._dataFieldDefinitions == null)
            {
                keys = new List<string>() { ArrayExtension.@get(path, 0) };
            }
            else
            {
                keys = ArrayExtension.map(encoding._dataFieldDefinitions, (IDataFieldDefinition dataFieldDefinition) => dataFieldDefinition._dataField._name);
            }

            if (keys.Count <= 0)
            {
                return new List<double>();
            }

            // A single key gives its detail index, or 0 when the field is not among the details.
            if (keys.Count == 1)
            {
                double index = ArrayExtension.indexOf(path, ArrayExtension.@get(keys, 0));
                if (index < 0)
                {
                    index = 0;
                }
                return new List<double>() { index };
            }

            // Keys are matched in order: with path [A, B, C] and keys [A, C] the result is [0, 2],
            // but with keys [C, A] only C matches, giving [2].
            for (int i = 0; i < path.Count; i++)
            {
                if (ArrayExtension.@get(path, i) == ArrayExtension.@get(keys, currentIndex))
                {
                    ArrayExtension.push(newArrayValue, i);
                    currentIndex++;
                    if (currentIndex == keys.Count)
                    {
                        break;
                    }
                }
            }

            // When no legend field matches, fall back to level 0 as for a single field.
            if (newArrayValue.Count == 0)
            {
                ArrayExtension.push(newArrayValue, 0);
            }

            return newArrayValue;

        }

        private IColor _nextColor(IPlotAreaView plotAreaView, bool nextIfExist)
        {
            return _getColorIterator(plotAreaView).NextColor(nextIfExist);
        }

        /// <summary>
        /// CSS and gradient colors are tinted by shade / totalShadeCount; any other color comes
        /// back unchanged.
        /// </summary>
        private IColor _colorWithShade(IColor color, double shade, double totalShadeCount)
        {
            if (color is ICssColor)
            {
                return _ColorUtility._buildColorByTint(color, shade / totalShadeCount);
            }
            else if (color is IRadialGradientColor || color is ILinearGradientColor)
            {
                return _ColorUtility._buildColorByTint(color, shade / totalShadeCount);
            }
            else
            {
                return color;
            }
        }
    }
}
