/*
 * Builds a legend with one item for each distinct aggregate value of a single data field across
 * the plot's points, and groups the points that share a value under that item. _setUp runs first:
 * it gathers point views from the default data-points policy, skips empty ones, creates an item
 * the first time each key appears and records every point in the legend's key map. _apply then
 * orders the items, either by their merged data slices or by raw value, and assigns colors and
 * shapes according to the legend type. It ends by calling _sortItemsBySorter and _adopterApply.
 * The key map and the cached symbol iterator on the legend are the state these steps share.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueLegendInitializer : _ItemizedLegendInitializer<_ValueDataPointItemizedLegendDataModel, _SingleDataFieldLegendEncodingDefinition>
    {
        public _ValueLegendInitializer(IPlotAreaView plotAreaView, _ValueDataPointItemizedLegendDataModel legend, _SingleDataFieldLegendEncodingDefinition definition) : base(plotAreaView, legend, definition)
        {
        }
        /// <summary>
        /// The legend key of a point is the aggregate of the definition's data field, computed with
        /// the definition's aggregate setting and with the last argument left as null.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.DataValueType _buildLegendValue(IPointView pointView, _SingleDataFieldLegendEncodingDefinition definition)
        {
            return pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate(), default(Nullable<int>));
        }
        protected override void _setUp()
        {
            List<GrapeCity.DataVisualization.Options.IConfigPluginOption> plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
            PluginCollection pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
            // Chooses a data-points policy from the default builders, based on the legend and the
            // configured plugins, and asks it for the point views that the legend should list.
            List<IPointView> points = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, plugins, pluginCollection)._getPointViews(_plotAreaView, _legend);
            // The formatter may be null; labels then fall back to the key's toString.
            IStringFormatting stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _plotAreaView._getDefinition()._pluginCollection);
            List<_ItemizedValuePointLegendItem> items = new List<_ItemizedValuePointLegendItem>();
            foreach (IPointView dataPointView in points)
            {
                if (dataPointView._isEmptyModel())
                {
                    continue;
                }
                GrapeCity.DataVisualization.Options.DataValueType dataPointViewKey = this._buildLegendValue(dataPointView, this._definition);
                // A null lookup means this value has not been seen yet, so each distinct key
                // yields exactly one item, in first-seen order. For example, points valued 3, 5
                // and 3 give items 3 and 5, and key 3 maps to two points.
                List<IPointView> dataPointViews = this._legend._dataPointKeysMap._get(dataPointViewKey);
                if (dataPointViews == null)
                {
                    dataPointViews = new List<IPointView>();
                    this._legend._dataPointKeysMap._set(dataPointViewKey, dataPointViews);
                    string labels;
                    if (stringFormatting == null)
                    {
                        labels = dataPointViewKey.toString();
                    }
                    else
                    {
                        labels = stringFormatting.format(this._definition._fieldDefinition()._format, dataPointViewKey, null);
                    }
                    // The aggregate value serves as both the item's key and its value; the
                    // formatter is passed along with it.
                    _ItemizedValuePointLegendItem legendItem = new _ItemizedValuePointLegendItem(this._legend, labels, dataPointViewKey, dataPointViewKey, stringFormatting);
                    legendItem._setSymbol(this._getLegendSymbol());
                    items.push(legendItem);
                }
                // This runs for new and existing keys alike, so a freshly created list also
                // receives the point that created it.
                dataPointViews.push(dataPointView);
            }
            _ItemizedLegendItemDataModel[] legendItems = items.toArray();
            // Appends the newly built items to the legend's existing item list.
            this._legend.__items.push(legendItems);
        }
        protected override void _apply()
        {
            // Sorting happens before colors and shapes are assigned, so iterator colors and shapes
            // are handed out in sorted item order.
            this.SortItems();
            if (_LegendUtility._isType(this._legend, GrapeCity.DataVisualization.Options.LegendType.Color))
            {
                this.UpdateItemColors(this._plotAreaView);
            }
            if (_LegendUtility._isType(this._legend, GrapeCity.DataVisualization.Options.LegendType.BackgroundColor))
            {
                this.UpdateItemColors(this._plotAreaView);
            }
            if (_LegendUtility._isType(this._legend, GrapeCity.DataVisualization.Options.LegendType.Shape))
            {
                this.UpdateItemShapes();
            }
            this._sortItemsBySorter(this._plotAreaView);
            this._adopterApply(this._plotAreaView);
        }
        private void SortItems()
        {
            // With no sort definition, items keep the first-seen order from _setUp.
            ISortDefinition sortDefinition = this._definition._sortDefinition();
            if (sortDefinition == null)
            {
                return;
            }
            List<_ItemizedLegendItemDataModel> items = this._legend.__items;
            IFieldSortDefinition fieldSortDefinition = sortDefinition as IFieldSortDefinition;
            if (fieldSortDefinition != null)
            {
                items.sort((left, right) => this.CompareItemSlices(left, right, fieldSortDefinition));
            }
            else
            {
                items.sort(CompareItemValues);
            }
            // Descending order is produced by reversing the ascending result, which also reverses
            // the order of items that compare equal.
            if (!sortDefinition._isAscending)
            {
                items.reverse();
            }
        }
        /// <summary>
        /// Looks up each item's grouped points through the key map, with a missing key treated as
        /// an empty list. It merges the points' data slices and lets the default slices comparer
        /// decide the order under the field sort definition.
        /// </summary>
        private double CompareItemSlices(_ItemizedLegendItemDataModel a, _ItemizedLegendItemDataModel b, IFieldSortDefinition sortDefinition)
        {
            _ItemizedPointLegendItemDataModel left = (_ItemizedPointLegendItemDataModel)a;
            _ItemizedPointLegendItemDataModel right = (_ItemizedPointLegendItemDataModel)b;
            List<IPointView> leftPoints = this._legend._dataPointKeysMap._get(left._dataPointKey()) ?? new List<IPointView>();
            List<IPointView> rightPoints = this._legend._dataPointKeysMap._get(right._dataPointKey()) ?? new List<IPointView>();
            IDataSlices leftSlices = _DataSlicesUtility._merge(leftPoints.map<IDataSlices, IPointView>(point => point._dataSlices));
            IDataSlices rightSlices = _DataSlicesUtility._merge(rightPoints.map<IDataSlices, IPointView>(point => point._dataSlices));
            return _DataSlicesComparer._defaultComparer._compare(leftSlices, rightSlices, sortDefinition);
        }
        /// <summary>
        /// Equal values compare as 0, and a null value sorts after any non-null one. Two dates
        /// compare by the difference of their valueOf, two numbers by their difference, two strings
        /// by a lowercase locale comparison, and two booleans put true first. Mixed types compare
        /// as 0. Example: 2 against 7 returns -5, so 2 comes first.
        /// </summary>
        private static double CompareItemValues(_ItemizedLegendItemDataModel a, _ItemizedLegendItemDataModel b)
        {
            _ItemizedValuePointLegendItem left = (_ItemizedValuePointLegendItem)a;
            _ItemizedValuePointLegendItem right = (_ItemizedValuePointLegendItem)b;
            if (left.value == right.value)
            {
                return 0d;
            }
            if (left.value == (GrapeCity.DataVisualization.Options.DataValueType)null)
            {
                return 1d;
            }
            if (right.value == (GrapeCity.DataVisualization.Options.DataValueType)null)
            {
                return -1d;
            }
            if (left.value.Value is Date && right.value.Value is Date)
            {
                return left.value.valueOf() - right.value.valueOf();
            }
            if (Functions.TypeOf(left.value) == "number" && Functions.TypeOf(right.value) == "number")
            {
                return (double)(left.value - right.value);
            }
            if (Functions.TypeOf(left.value) == "string" && Functions.TypeOf(right.value) == "string")
            {
                return StringExtension.localeCompare(left.value.toLowerCase(), right.value.toLowerCase());
            }
            if (Functions.TypeOf(left.value) == "boolean" && Functions.TypeOf(right.value) == "boolean")
            {
                return _DataValueTypeExtension._toBool(left.value) ? -1d : 1d;
            }
            return 0d;
        }
        /// <summary>
        /// An item gets the color the color provider maps to its key; if the provider has none, it
        /// takes the next color from the plot area's color iterator, in item order.
        /// </summary>
        private void UpdateItemColors(IPlotAreaView plotAreaView)
        {
            foreach (_ItemizedLegendItemDataModel legendItem in this._legend.__items)
            {
                _ItemizedValuePointLegendItem itemizedValuePointLegendItem = (_ItemizedValuePointLegendItem)legendItem;
                IColor color = this._getColorProvider()._colorWithValue(itemizedValuePointLegendItem.key);
                if (color != null)
                {
                    itemizedValuePointLegendItem._updateColor(color);
                }
                else
                {
                    itemizedValuePointLegendItem._updateColor(this.NextColor(plotAreaView));
                }
            }
        }
        private IColor NextColor(IPlotAreaView plotAreaView)
        {
            return this._getColorIterator(plotAreaView).NextColor(true);
        }
        /// <summary>
        /// An item gets the symbol type the provider list maps to its key, or else the next shape
        /// from the shared iterator.
        /// </summary>
        private void UpdateItemShapes()
        {
            foreach (_ItemizedLegendItemDataModel legendItem in this._legend.__items)
            {
                _ItemizedValuePointLegendItem itemizedValuePointLegendItem = (_ItemizedValuePointLegendItem)legendItem;
                ISymbolDefinition symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithValue(this._definition._plotDefinition._getSymbolDefinitionProviderList(), itemizedValuePointLegendItem.key);
                if (symbolDefinition != null)
                {
                    itemizedValuePointLegendItem._shape = symbolDefinition.type;
                }
                else
                {
                    itemizedValuePointLegendItem._shape = this.NextShape();
                }
            }
            // Resets the iterator once all items are done, so a later pass hands out shapes from
            // the start again.
            this.ResetSymbolIterator();
        }
        private string NextShape()
        {
            // Yields null when no provider has any symbol definitions, leaving the item without a
            // shape.
            return this.GetSymbolDefinitionIterator()?.next(true).type;
        }
        private void ResetSymbolIterator()
        {
            this.GetSymbolDefinitionIterator()?.reset();
        }
        /// <summary>
        /// Creates the iterator lazily from the first provider that has at least one symbol
        /// definition and caches it on the legend. If no such provider exists, nothing is cached
        /// and the search repeats on every call.
        /// </summary>
        private ISymbolDefinitionIterator GetSymbolDefinitionIterator()
        {
            if (this._legend.__symbolDefinitionIterator == null)
            {
                foreach (ISymbolDefinitionProvider symbolDefinitionProvider in this._definition._plotDefinition._getSymbolDefinitionProviderList())
                {
                    if (symbolDefinitionProvider.symbolDefinitions.Count > 0)
                    {
                        this._legend.__symbolDefinitionIterator = new SymbolDefinitionIterator(symbolDefinitionProvider);
                        break;
                    }
                }
            }
            return this._legend.__symbolDefinitionIterator;
        }
    }
}
