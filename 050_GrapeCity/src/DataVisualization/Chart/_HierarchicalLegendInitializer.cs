/*
 * Builds the itemized legend for a hierarchical chart. _setUp maps the plot's detail fields to
 * tree levels with _getScale, fits each point's leaf paths into a scale tree, attaches the points
 * to their nodes, and then walks the tree with _buildItems to make one legend item per node at the
 * shallowest legend level. _apply later colors the tree from the root down: levels above the first
 * legend level draw fresh colors, scale levels tint their parent's color, and other levels inherit
 * it. The tree, the scale and the min and max levels are shared state that _setUp must fill before
 * _apply reads them.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Collections.Generic;
	using GrapeCity.DataVisualization.TypeScript;

	public class _HierarchicalLegendInitializer : _ItemizedLegendInitializer<_HierarchicalDataPointItemizedLegendDataModel, _HierarchicalLegendEncodingDefinition>
	{
		/// <summary>
		/// Root of the scale tree; child keys are path segments, and each node collects the points
		/// whose path resolves to it.
		/// </summary>
		private HierachicalLegendScaleTreeNode _root;

		/// <summary>
		/// Indices of the detail fields shown in the legend, ascending; _applyNodeColor tints only
		/// children whose level appears here.
		/// </summary>
		private System.Collections.Generic.List<double> _scale;

		/// <summary>
		/// Level at which _buildItems emits items; it also sets how long a path prefix
		/// _findLegendItem compares.
		/// </summary>
		private double _minLevel;

		private double _maxLevel;

		public _HierarchicalLegendInitializer(IPlotAreaView plotAreaView, _HierarchicalDataPointItemizedLegendDataModel legend, _HierarchicalLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
		{
			// Created here so _apply can still color the root when _setUp returns early and the
			// tree stays empty.
			_root = new HierachicalLegendScaleTreeNode(null);
		}

		private System.Collections.Generic.List<string> _getPath(IHierarchicalPointView view)
		{
			return view._path();
		}

		protected override void _setUp()
		{
			IPlotDefinition plotDefinition = _definition._plotDefinition;
			if (!((object)plotDefinition is IHierarchicalPlotDefinition))
			{
				return;
			}
			IHierarchicalPlotDefinition hierarchicalPlotDefinition = (IHierarchicalPlotDefinition)plotDefinition;
			// Without both value and detail definitions no tree or items are built, but the
			// availability check below still runs.
			if (hierarchicalPlotDefinition._valueDefinition() != null && hierarchicalPlotDefinition._detailDefinition() != null)
			{
				System.Collections.Generic.List<double> scale = _getScale(hierarchicalPlotDefinition);
				// The scale is ascending, so its first and last entries are the shallowest and
				// deepest legend levels; e.g. [0, 2] gives min 0 and max 2.
				_minLevel = ArrayExtension.get<double>(scale, 0);
				_maxLevel = ArrayExtension.get<double>(scale, scale.Count - 1);
				_scale = scale;
				System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
				PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
				System.Collections.Generic.List<IPointView> pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, plugins, pluginCollection)._getPointViews(_plotAreaView, _legend);
				foreach (IPointView current in pointViews)
				{
					if (current is IHierarchicalPointView)
					{
						IHierarchicalPointView point = (IHierarchicalPointView)current;
						// The tree is fitted from this point's leaf paths before _attachPoint
						// looks up nodes; a point whose node is not found is not stored.
						_fitScaleTree(point, _maxLevel);
						_attachPoint(point);
					}
				}
				// Shared stack that _buildItems pushes and pops while it walks down from the root.
				System.Collections.Generic.List<string> path = new System.Collections.Generic.List<string>();
				_buildItems(_root, path);
			}
			ILegendDefinition definition = hierarchicalPlotDefinition._encodingsDefinition._getColorEncodingDefinition();
			// A color legend definition with no fields of its own turns the legend off, even when
			// items were built from the first detail field.
			if (((object)definition is _HierarchicalLegendEncodingDefinition) && ((_HierarchicalLegendEncodingDefinition)definition)._dataFieldDefinitions == null)
			{
				_legend._setAvailable(false);
			}
		}

		private void _fitScaleTree(IHierarchicalPointView view, double max)
		{
			System.Collections.Generic.List<System.Collections.Generic.List<string>> paths = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
			_collectLeafPaths(view, paths);
			foreach (System.Collections.Generic.List<string> path in paths)
			{
				HierachicalLegendScaleTreeNode.fit(_root, path, max);
			}
		}

		private void _collectLeafPaths(IHierarchicalPointView view, System.Collections.Generic.List<System.Collections.Generic.List<string>> paths)
		{
			// A point with no children counts as a leaf and records its full path; any other point
			// recurses until it reaches leaves.
			if (((view._children.Count == 0)))
			{
				ArrayExtension.push(paths, new System.Collections.Generic.List<string>[]{view._path()});
			}
			else
			{
				foreach (IHierarchicalPointView child in view._children)
				{
					_collectLeafPaths(child, paths);
				}
			}
		}

		private void _attachPoint(IHierarchicalPointView view)
		{
			HierachicalLegendScaleTreeNode node = _root.findChildByPath(view._path());
			if (node != null)
			{
				// The first point attached to a node names it; later points on the same node keep
				// that label.
				if (node.label == null)
				{
					node.label = view._getName();
				}
				ArrayExtension.push(node.points, new IHierarchicalPointView[]{view});
			}
			// Children are visited even when this point's node was not found, so deeper points can
			// still attach.
			foreach (IHierarchicalPointView child in view._children)
			{
				_attachPoint(child);
			}
		}

		private void _buildItems(HierachicalLegendScaleTreeNode node, System.Collections.Generic.List<string> path)
		{
			System.Collections.Generic.List<_ItemizedLegendItemDataModel> items = _legend.__items;
			IStringFormatting builder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _definition._plotDefinition._pluginCollection);
			foreach (HierachicalLegendScaleTreeNode child in node.children)
			{
				// path holds the keys from the root to the current child; the pop at the end of
				// the loop restores it for the next sibling.
				ArrayExtension.push(path, new string[]{child.key});
				// Descent stops at the first legend level, so items exist only there, and deeper
				// nodes are never visited here.
				if (child.level == _minLevel)
				{
					GrapeCity.DataVisualization.Options.DataValueType key = _ItemizedHierarchicalPointLegendItemDataModel._generateKey(path);
					System.Collections.Generic.List<IPointView> pointViews = _legend._dataPointKeysMap._get(key);
					// Nodes whose paths give the same key share one item and one point list; only
					// the first of them creates the item.
					if (pointViews == null)
					{
						pointViews = new System.Collections.Generic.List<IPointView>();
						_legend._dataPointKeysMap._set(key, pointViews);
						_ItemizedLegendItemDataModel item = new _ItemizedHierarchicalPointLegendItemDataModel(_legend, child.key, child.label, path, builder);
						item._setSymbol(_getLegendSymbol());
						ArrayExtension.push(items, new _ItemizedLegendItemDataModel[]{item});
					}
					ArrayExtension.push<IPointView>(pointViews, ArrayExtension.toArray(child.points));
				}
				else
				{
					_buildItems(child, path);
				}
				ArrayExtension.pop(path);
			}
		}

		protected override void _apply()
		{
			// Only color legends are colored, but items are sorted for every legend type.
			if (_LegendUtility._isType(_legend, new System.Nullable<GrapeCity.DataVisualization.Options.LegendType>(GrapeCity.DataVisualization.Options.LegendType.Color)))
			{
				_applyColor();
			}
			_sortItemsBySorter(_plotAreaView);
		}

		protected void _applyColor()
		{
			// The root takes an untinted iterator color; if the root is already at or past
			// minLevel, its children inherit or tint this color instead of drawing new ones.
			_root.color = _nextColor(_plotAreaView, false);
			_applyNodeColor(_root, _minLevel, _maxLevel);
		}

		private _ItemizedLegendItemDataModel _findLegendItem(_HierarchicalDataPointItemizedLegendDataModel legend, IHierarchicalPointView view)
		{
			if (view == null)
			{
				return null;
			}
			System.Collections.Generic.List<string> cates = _getPath(view);
			if (cates.Count <= 0)
			{
				return null;
			}
			System.Collections.Generic.List<_ItemizedLegendItemDataModel> items = legend._items();
			if (items.Count == 0)
			{
				return null;
			}
			System.Collections.Generic.List<string> catesShort = new System.Collections.Generic.List<string>();
			foreach (string current in cates)
			{
				// Only entries whose runtime type is string are kept, and this happens before the
				// prefix is taken.
				if ((GrapeCity.DataVisualization.TypeScript.Functions.TypeOf((GrapeCity.DataVisualization.Options.DataValueType)current) == "string"))
				{
					ArrayExtension.push(catesShort, new string[]{current});
				}
			}
			foreach (_ItemizedLegendItemDataModel item in items)
			{
				if ((item is _ItemizedHierarchicalPointLegendItemDataModel))
				{
					// Compares the first minLevel + 1 string segments with the item's path; e.g.
					// minLevel 1 and path [A, B, C] compare [A, B].
					if (_StringEqualityComparer._stringArrayEqualityComparer._equalsWith(ArrayExtension.slice(catesShort, 0, (int)_minLevel + 1), ((_ItemizedHierarchicalPointLegendItemDataModel)item)._path))
					{
						return (_ItemizedHierarchicalPointLegendItemDataModel)item;
					}
				}
			}
			return null;
		}

		private void _applyNodeColor(HierachicalLegendScaleTreeNode node, double level, double max)
		{
			double childLevel = node.level + 1d;
			System.Collections.Generic.List<HierachicalLegendScaleTreeNode> children = node.children;
			int i = 0;
			while (i < children.Count)
			{
				HierachicalLegendScaleTreeNode child = ArrayExtension.get(children, i);
				IColor color = null;
				// Children of nodes above the first legend level get their own color: the
				// provider's color for the key if it has one, otherwise the next tinted iterator
				// color.
				if (node.level < level)
				{
					if (child.key != null)
					{
						color = _getColorProvider()._colorWithValue((GrapeCity.DataVisualization.Options.DataValueType)child.key);
					}
					if (color == null)
					{
						color = _nextColor(_plotAreaView, true);
					}
					// The item is looked up through the child's first point, and a color already
					// set on the item is kept.
					_ItemizedLegendItemDataModel item = _findLegendItem(_legend, ArrayExtension.get(child.points, 0));
					if (item != null && item._color() == null)
					{
						item._updateColor(color);
					}
				}
				else if (ArrayExtension.indexOf(_scale, childLevel) < 0)
				{
					// Levels that are not on the scale reuse the parent's color unchanged.
					color = node.color;
				}
				else
				{
					// Siblings get evenly spaced tints of the parent; three children get ratios
					// 1/4, 2/4 and 3/4.
					color = _tintColor(node.color, (double)(i + 1), (double)(children.Count + 1));
				}
				child.color = color;
				foreach (IHierarchicalPointView point in child.points)
				{
					point._updateLegendColor(color);
				}
				// The recursion runs after child.color is set, because the child's own children
				// read it as node.color.
				_applyNodeColor(child, level, max);
				i++;
			}
		}

		private System.Collections.Generic.List<double> _getScale(IHierarchicalPlotDefinition plotDefinition)
		{
			System.Collections.Generic.List<string> paths = ArrayExtension.map<string, IDataFieldDefinition>(plotDefinition._detailDefinition()._dataFieldDefinitions, field => field._dataField._name);
			_HierarchicalLegendEncodingDefinition definition = _definition;
			System.Collections.Generic.List<string> legendPaths;
			if (definition._dataFieldDefinitions == null)
			{
				// With no legend fields, only the first detail field is used, which resolves to
				// level 0 below.
				legendPaths = new System.Collections.Generic.List<string>(){ArrayExtension.get(paths, 0)};
			}
			else
			{
				legendPaths = ArrayExtension.map<string, IDataFieldDefinition>(definition._dataFieldDefinitions, field => field._dataField._name);
			}
			if (legendPaths.Count <= 0)
			{
				return new System.Collections.Generic.List<double>();
			}
			if (legendPaths.Count == 1)
			{
				// A single legend field that is not found among the detail fields falls back to
				// level 0.
				double index = ArrayExtension.indexOf(paths, ArrayExtension.get(legendPaths, 0));
				if (index < 0d)
				{
					index = 0d;
				}
				return new System.Collections.Generic.List<double>(){index};
			}
			double matched = 0d;
			System.Collections.Generic.List<double> result = new System.Collections.Generic.List<double>();
			int i = 0;
			while (i < paths.Count)
			{
				// Legend fields are matched in order as a subsequence of the detail fields; detail
				// [Region, Country, City] with legend [Region, City] gives [0, 2], while legend
				// [City, Region] matches only City and gives [2].
				if (ArrayExtension.get(paths, i) == ArrayExtension.get(legendPaths, matched))
				{
					ArrayExtension.push(result, new double[]{i});
					matched++;
					if (matched == legendPaths.Count)
					{
						return result;
					}
				}
				i++;
			}
			if (result.Count == 0)
			{
				// When no legend field matches, fall back to level 0 as for a single field.
				ArrayExtension.push(result, new double[]{0d});
			}
			return result;
		}

		private IColor _nextColor(IPlotAreaView plotAreaView, bool needTint)
		{
			return _getColorIterator(plotAreaView)._next(needTint);
		}

		private IColor _tintColor(IColor color, double a, double b)
		{
			// Only CSS and gradient colors are tinted, by the ratio a / b; any other color is
			// returned as is.
			if ((color is ICssColor) || (color is ILinearGradientColor) || (color is IRadialGradientColor))
			{
				return _ColorUtility._buildColorByTint(color, a / b);
			}
			else
			{
				return color;
			}
		}
	}
}
