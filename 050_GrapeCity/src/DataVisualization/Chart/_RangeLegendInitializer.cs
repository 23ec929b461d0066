/*
 * Builds a numeric range legend. It gathers the point views picked by the default data-points
 * policy and finds the minimum and maximum of each point's aggregated field value. It splits that
 * span into range items and files every point under the first range that holds its value. The
 * ranges come from the legend's range options if there are any, otherwise from the bin field's
 * steps, otherwise from generated ticks. _setUp fills the legend's items and its point-key map,
 * and _apply then resizes, sorts, colors and adapts those items.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using GrapeCity.Documents.Common;
using GrapeCity.DataVisualization.Chart.Design;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart{
	public class _RangeLegendInitializer:_ItemizedLegendInitializer<_RangeDataPointItemizedLegendDataModel,_NumbericBaseLegendEncodingDefinition>{
		public _RangeLegendInitializer(IPlotAreaView plotAreaView,_RangeDataPointItemizedLegendDataModel legend,_NumbericBaseLegendEncodingDefinition definition) : base(plotAreaView,legend,definition) {
		}
		/// <summary>
		/// Reads the point's aggregate of the definition's data field and casts it to a nullable
		/// double, so a missing value comes back as null.
		/// </summary>
		double? _getValue(IPointView pointView,_NumbericBaseLegendEncodingDefinition definition) {
			return (double?)pointView._getAggregateValue(definition._fieldDefinition()._dataField,definition._aggregate(),null);
		}
		protected override void _setUp() {
			var plugins=this._plotAreaView._getDefinition()._plotAreaOption.plugins;
			var pluginCollection=this._plotAreaView._getDefinition()._pluginCollection;
			List<IPointView> pointViews=_BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this._legend,plugins,pluginCollection)._getPointViews(this._plotAreaView,this._legend);
			// Both bounds stay null until some point yields a number, and _createRanges turns that
			// case into an empty list.
			double? min=null;
			double? max=null;
			foreach(IPointView pointView in pointViews){
				double? value=this._getValue(pointView,this._definition);
				// Null and NaN values count toward neither bound and are never placed in a range.
				if(!value.HasValue||Functions.isNaN(value)) {
					continue;
				}
				if(!max.HasValue||Functions.isNaN(max)||max<value) {
					max=value;
				}
				if(!min.HasValue||Functions.isNaN(min)||min>value) {
					min=value;
				}
			}
			List<_ItemizedRangePointLegendItem> ranges=this._createRanges(min,max);
			foreach(IPointView pointView in pointViews){
				double? value=this._getValue(pointView,this._definition);
				if(!value.HasValue||Functions.isNaN(value)) {
					continue;
				}
				// Ranges are tried in list order, and the break after a match puts each point in
				// at most one range.
				for(var index=0;index<ranges.Count;index++) {
					_ItemizedRangePointLegendItem item=ArrayExtension.get<_ItemizedRangePointLegendItem>(ranges,index);
					if(!(item.start<=value)) {
						continue;
					}
					// Each range is half-open except the last, which is closed. With ranges 0-10
					// and 10-20, a value of 10 goes to the second range, and 20 still lands in the
					// last one.
					bool inRange=index==ranges.Count-1 ? value<=item.end : value<item.end;
					if(!inRange) {
						continue;
					}
					var key=item._dataPointKey();
					var points=this._legend._dataPointKeysMap._get(key);
					if(points==null) {
						points=new List<IPointView>();
						this._legend._dataPointKeysMap._set(key,points);
					}
					ArrayExtension.push<IPointView>(points,pointView);
					break;
				}
			}
			// All range items are appended to the legend at once, after the point map is complete.
			ArrayExtension.push<_ItemizedLegendItemDataModel>(this._legend.__items,ArrayExtension.toArray<_ItemizedRangePointLegendItem>(ranges));
		}
		protected override void _apply() {
			if(_LegendUtility._isType(this._legend,LegendType.Size)) {
				this._resizeSizeItems();
			}
			this._sort();
			if(_LegendUtility._isType(this._legend,LegendType.Color)) {
				this._updateColor(this._plotAreaView);
			}
			this._sortItemsBySorter(this._plotAreaView);
			this._adopterApply(this._plotAreaView);
		}
		List<_ItemizedRangePointLegendItem> _createRanges(double? min,double? max) {
			if(!min.HasValue||!max.HasValue) {
				return new List<_ItemizedRangePointLegendItem>();
			}
			// Both values are known to be non-null here, so the 0 fallback is never used.
			double minValue=_NativeExtension._toNonNullNumber(min,0d);
			double maxValue=_NativeExtension._toNonNullNumber(max,0d);
			var option=this._legend._option;
			// Explicit range options take precedence over bin steps, and bin steps take precedence
			// over generated ticks.
			if(option!=null&&option.ranges!=null&&option.ranges.Count>0) {
				return this._getBinRanges(minValue,maxValue,option.ranges);
			}
			var bin=this._definition as _BinItemizedRangeLegendEncodingDefinition;
			if(bin!=null) {
				List<double> steps=bin._binFieldDefinition().binDataField().toSteps(minValue,maxValue);
				return this._getBinRanges(minValue,maxValue,steps);
			}
			return this._getBinRanges(minValue,maxValue);
		}
		/// <summary>
		/// Orders options by ascending to, and options without a to come after those that have one.
		/// </summary>
		static int _compareRangesByTo(ILegendRangeOption first,ILegendRangeOption second) {
			if(!first.to.HasValue) {
				return 1;
			}
			if(!second.to.HasValue) {
				return -1;
			}
			if(first.to>second.to) {
				return 1;
			}
			if(first.to<second.to) {
				return -1;
			}
			return 0;
		}
		List<_ItemizedRangePointLegendItem> _getBinRanges(double minValue,double maxValue,List<ILegendRangeOption> ranges) {
			var items=new List<_ItemizedRangePointLegendItem>();
			List<ILegendRangeOption> sortedRanges=ArrayExtension.sort<ILegendRangeOption>(ArrayExtension.concat<ILegendRangeOption>(new List<ILegendRangeOption>(),ranges),_compareRangesByTo);
			double start=minValue;
			// Example with min 5, max 50 and options to=10 "Low", to=30 "Mid", plus one with no to
			// called "High": this gives Low 5-10, Mid 10-30 and High 30-50. An option whose to is
			// at or below 5 is skipped.
			foreach(var rangeOption in sortedRanges){
				if(rangeOption.to.HasValue) {
					if(rangeOption.to<=minValue) {
						continue;
					}
					// Once start has passed the maximum, no further bounded options add items.
					if(start>maxValue) {
						continue;
					}
					ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(rangeOption.title,start,rangeOption.to.Value));
					start=rangeOption.to.Value;
				}
				else {
					// An open-ended option covers start up to the maximum. It is dropped only when
					// start has already reached the maximum and earlier items exist.
					if(!(start<maxValue)&&items.Count!=0) {
						break;
					}
					ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(rangeOption.title,start,maxValue));
					start=maxValue;
				}
			}
			// Any span left above the last bound gets an unlabeled range, so the ranges reach the
			// maximum.
			if(start<maxValue) {
				ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(null,start,maxValue));
			}
			return items;
		}
		List<_ItemizedRangePointLegendItem> _getBinRanges(double minValue,double maxValue,List<double> ticks) {
			var items=new List<_ItemizedRangePointLegendItem>();
			// Ticks at or below start are skipped. Example with min 3, max 17 and ticks 0, 5, 10,
			// 15: this yields 3-5, 5-10 and 10-15, and then 15-17 from the tail check.
			double start=Math.max(minValue,ArrayExtension.get<double>(ticks,0));
			foreach(var tick in ticks){
				if(tick>start) {
					ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(null,start,tick));
					start=tick;
				}
			}
			if(start<maxValue) {
				ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(null,start,maxValue));
			}
			return items;
		}
		List<_ItemizedRangePointLegendItem> _getBinRanges(double minValue,double maxValue) {
			var items=new List<_ItemizedRangePointLegendItem>();
			// Consecutive ticks become ranges. When there is exactly one tick, the result is a
			// single zero-width range.
			var ticks=new _NumberTicksGenerator(minValue,maxValue,4d)._ticks();
			if(ticks.Count<=0) {
				return items;
			}
			double start=ArrayExtension.get<double>(ticks,0);
			if(ticks.Count<=1) {
				ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(null,start,start));
				return items;
			}
			for(var index=1;index<ticks.Count;index++) {
				var end=ArrayExtension.get<double>(ticks,index);
				ArrayExtension.push<_ItemizedRangePointLegendItem>(items,this._createRangeItem(null,start,end));
				start=end;
			}
			return items;
		}
		_ItemizedRangePointLegendItem _createRangeItem(string startText,double start,double end) {
			IStringFormatting stringFormat=_BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,this._definition._plotDefinition._pluginCollection);
			// Without a title, the label is "start-end". It uses the field's format when a string
			// formatter is available and plain number text otherwise.
			if(startText==null) {
				if(stringFormat==null) {
					startText=NumberExtension.toString(start)+"-"+NumberExtension.toString(end);
				}
				else {
					startText=stringFormat.format(this._definition._fieldDefinition()._format,(DataValueType)start,null)+"-"+stringFormat.format(this._definition._fieldDefinition()._format,(DataValueType)end,null);
				}
			}
			var item=new _ItemizedRangePointLegendItem(this._legend,startText,start,end,stringFormat);
			item._setSymbol(this._getLegendSymbol());
			return item;
		}
		/// <summary>
		/// Sizes are 1, 2, 3 and so on by position. _apply runs this before sorting, so sizes
		/// follow the original range order.
		/// </summary>
		void _resizeSizeItems() {
			var items=this._legend.__items;
			for(var index=0;index<items.Count;index++) {
				ArrayExtension.get<_ItemizedLegendItemDataModel>(items,index)._size=index+1d;
			}
		}
		/// <summary>
		/// Only field sort definitions reorder the items, but a descending sort reverses the
		/// current order either way.
		/// </summary>
		void _sort() {
			var items=this._legend.__items;
			var sortDefinition=this._definition._sortDefinition();
			if(sortDefinition==null) {
				return;
			}
			var fieldDefinition=sortDefinition as IFieldSortDefinition;
			if(fieldDefinition!=null) {
				// Merges the data slices of the points mapped to each item and compares those. An
				// item with no mapped points is compared as an empty list.
				System.Func<_ItemizedLegendItemDataModel,_ItemizedLegendItemDataModel,double> compare=(a,b) => {
					var first=(_ItemizedPointLegendItemDataModel)a;
					var second=(_ItemizedPointLegendItemDataModel)b;
					List<IPointView> firstPoints=this._legend._dataPointKeysMap._get(first._dataPointKey())??new List<IPointView>();
					List<IPointView> secondPoints=this._legend._dataPointKeysMap._get(second._dataPointKey())??new List<IPointView>();
					return _DataSlicesComparer._defaultComparer._compare(_DataSlicesUtility._merge(ArrayExtension.map<IDataSlices,IPointView>(firstPoints,p => p._dataSlices)),_DataSlicesUtility._merge(ArrayExtension.map<IDataSlices,IPointView>(secondPoints,p => p._dataSlices)),fieldDefinition);
				};
				ArrayExtension.sort<_ItemizedLegendItemDataModel>(items,compare);
			}
			if(!sortDefinition._isAscending) {
				ArrayExtension.reverse<_ItemizedLegendItemDataModel>(items);
			}
		}
		/// <summary>
		/// Each item draws the next color from the iterator, so colors follow the order produced by
		/// _sort.
		/// </summary>
		void _updateColor(IPlotAreaView pa) {
			foreach(var item in this._legend.__items) {
				item._updateColor(this._getItemColor(pa));
			}
		}
		IColor _getItemColor(IPlotAreaView pa) {
			return this._getColorIterator(pa)._next(true);
		}
	}
}
