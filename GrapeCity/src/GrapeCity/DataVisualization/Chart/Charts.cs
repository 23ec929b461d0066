/*
 * Builds a lightness legend that maps a numeric aggregate field onto a lightness range. The
 * builder makes a _LightnessLegendDataModel for numeric encoding definitions. The initializer then
 * scans the legend's data points, rounds their value span to a step-aligned [minimum, maximum] and
 * stores it on the model. After that, _getLightnessByPoint interpolates each point's value into
 * the configured lightness range. _LightnessLegendInitializerBuilder exposes the initializer as a
 * plugin that can be found by interface name.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using System.Linq;
	
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;
	using Math = GrapeCity.DataVisualization.TypeScript.Math;
	
	 /// <summary>
	 /// Legend model whose value range is filled in later by _LightnessLegendInitializer, while its
	 /// lightness bounds are fixed at construction.
	 /// </summary>
	 public class _LightnessLegendDataModel : GrapeCity.DataVisualization.Chart._SingleLegendDataModel, GrapeCity.DataVisualization.Chart.ILinearLightnessLegendDataModel
	{
		/// <summary>
		/// Upper bound of the rounded value range; stays null until the initializer's _setUp runs,
		/// and while null no point gets a lightness.
		/// </summary>
		private System.Nullable<double> maximum;
		public System.Nullable<double> _maximum
		{
			get { return this.maximum; }
			set { this.maximum = value; }
		}
		
		/// <summary>
		/// Lower bound of the rounded value range, set together with _maximum by the initializer.
		/// </summary>
		private System.Nullable<double> minimum;
		public System.Nullable<double> _minimum
		{
			get { return this.minimum; }
			set { this.minimum = value; }
		}
		
		private double minLightness;
		public double _minLightness
		{
			get { return this.minLightness; }
			private set { this.minLightness = value; }
		}
		
		private double maxLightness;
		public double _maxLightness
		{
			get { return this.maxLightness; }
			private set { this.maxLightness = value; }
		}
		/// <summary>
		/// Registers the encoding's label with the base label builder and copies both lightness
		/// bounds from the option; their private setters keep them fixed afterwards.
		/// </summary>
		public  _LightnessLegendDataModel( GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition encodingDefinition, GrapeCity.DataVisualization.Options.ILegendOption legendOption, GrapeCity.DataVisualization.Options.ILightnessLegendArgumentsOption lightnessLegendOption, GrapeCity.DataVisualization.Chart.ILegendAdopter adopter = default(GrapeCity.DataVisualization.Chart.ILegendAdopter) )
			: base((GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition)encodingDefinition, (GrapeCity.DataVisualization.Options.ILegendOption)legendOption, (GrapeCity.DataVisualization.Chart.ILegendAdopter)adopter)
		{
			_labelBuilder._addLabel(encodingDefinition._label);
			_minLightness = lightnessLegendOption.minLightness;
			_maxLightness = lightnessLegendOption.maxLightness;
		}
		/// <summary>
		/// Returns null when the definition is not numeric, when the point's aggregate is null or
		/// NaN, or when the range has not been set yet; otherwise it maps the value linearly and
		/// does not clamp it to the lightness bounds.
		/// </summary>
		public double? _getLightnessByPoint( GrapeCity.DataVisualization.Chart.IPointView pointView )
		{
			if (!(this._definition is GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition))
			{
				return null;
			}
			var definition = this._definition as GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition;
			double? value = (double?)pointView._getAggregateValue(definition._fieldDefinition()._dataField, definition._aggregate());
			if (!value.HasValue)
			{
				return null;
			}
			if (Functions.isNaN(value))
			{
				return null;
			}
			if (!_minimum.HasValue)
			{
				return null;
			}
			if (!_maximum.HasValue)
			{
				return null;
			}
			double value1 = (double)value;
			double min2 = (double)((double?)_minimum);
			double max1 = (double)((double?)_maximum);
			double minLightness = _minLightness;
			double maxLightness = _maxLightness;
			// For example, with range [0, 50], lightness bounds 0.2 to 0.8 and value 25: (25 - 0)
			// / 50 * 0.6 + 0.2 = 0.5.
			return ((value1-min2)/(max1-min2))*(maxLightness-minLightness)+minLightness;
		}
	}
	 public class _LightnessLegendDataModelBuilder : GrapeCity.DataVisualization.Chart._LegendDataModelBuilder
	{
		private readonly GrapeCity.DataVisualization.Options.ILightnessLegendArgumentsOption lightnessLegendOption;
		public  _LightnessLegendDataModelBuilder( GrapeCity.DataVisualization.Chart.ILegendAdopter adopter, GrapeCity.DataVisualization.Options.ILightnessLegendArgumentsOption lightnessLegendOption )
			: base((GrapeCity.DataVisualization.Chart.ILegendAdopter)adopter)
		{
			this.lightnessLegendOption = lightnessLegendOption;
		}
		/// <summary>
		/// Yields a model only for a non-null _NumbericLegendEncodingDefinition and returns null
		/// for any other definition.
		/// </summary>
		public override GrapeCity.DataVisualization.Chart.ILegendDataModel _buildLegendDataModel( GrapeCity.DataVisualization.Chart.ILegendDefinition legendEncodingDefinition, GrapeCity.DataVisualization.Chart.ILegendOptionPickPolicy legendOptionPickPolicy )
		{
			if (legendEncodingDefinition == null)
			{
				return null;
			}
			if (!(legendEncodingDefinition is _NumbericLegendEncodingDefinition))
			{
				return null;
			}
			var definition = legendEncodingDefinition as _NumbericLegendEncodingDefinition;
			// The legend option is chosen by the plot's name together with the Lightness legend
			// type.
			var option = legendOptionPickPolicy._getOption(definition._plotDefinition._plotOption.name, GrapeCity.DataVisualization.Options.LegendType.Lightness);
			return new GrapeCity.DataVisualization.Chart._LightnessLegendDataModel(definition, option, this.lightnessLegendOption, _adopter);
		}
	}
	 public class _LightnessLegendInitializer : GrapeCity.DataVisualization.Chart._LegendInitializer<GrapeCity.DataVisualization.Chart._LightnessLegendDataModel,GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition>
	{
		public  _LightnessLegendInitializer( GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, GrapeCity.DataVisualization.Chart._LightnessLegendDataModel legend, GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition definition )
			: base((GrapeCity.DataVisualization.Chart.IPlotAreaView)plotAreaView, (GrapeCity.DataVisualization.Chart._LightnessLegendDataModel)legend, (GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition)definition)
		{
		}
		/// <summary>
		/// Collects point views through the default data-points policy, finds the smallest and
		/// largest non-null, non-NaN aggregate, then widens them to a rounded range for the legend.
		/// </summary>
		protected override void _setUp()
		{
			var plugins = _plotAreaView._getDefinition()._plotAreaOption.plugins;
			var pluginCollection = _plotAreaView._getDefinition()._pluginCollection;
			List<GrapeCity.DataVisualization.Chart.IPointView> points = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(_legend, plugins, pluginCollection)._getPointViews(_plotAreaView, _legend);
			double? pv = default(double?);
			// Seeded with the opposite extremes so that the first valid value replaces both.
			double max = double.MinValue;
			double min = double.MaxValue;
			foreach (var point in points)
			{
				pv = (double?)point._getAggregateValue(_definition._fieldDefinition()._dataField, _definition._aggregate());
				if (pv==null)
				{
					continue;
				}
				if (Functions.isNaN(pv))
				{
					continue;
				}
				if (max<(double)pv)
				{
					max = (double)pv.Value;
				}
				if (min>(double)pv)
				{
					min = (double)pv.Value;
				}
			}
			{
				// points.Count includes points skipped for null or NaN values, so those points
				// also shrink the step.
				var axis = this._calculateRange(min, max, points.Count);
				_legend._minimum = ArrayExtension.@get<double>(axis, 0);
				_legend._maximum = ArrayExtension.@get<double>(axis, 1);
			}
		}
		/// <summary>
		/// Snaps minValue down and maxValue up to multiples of the step. If both land on the same
		/// multiple, the range is pushed out by one step on each side so its width is never zero.
		/// </summary>
		private System.Collections.Generic.List<double> _calculateRange( double minValue, double maxValue, double count )
		{
			double head = this._calculateStep(minValue, maxValue, count);
			var min = Math.floor(((double?)(minValue/head)))*head;
			var max = Math.ceil(((double?)(maxValue/head)))*head;
			// For example, with a single value 20 and count 1, the step is 20, both ends snap to
			// 20 and the result becomes [0, 40].
			if (min==max)
			{
				return new List<double>
				{
					min-head,
					max+head
				};
			}
			return new List<double>
			{
				min,
				max
			};
		}
		/// <summary>
		/// Picks a round step from the raw span divided by count: the power of ten at or below it,
		/// multiplied by 2, 5 or 10 depending on the leading digits.
		/// </summary>
		private double _calculateStep( double minValue, double maxValue, double count )
		{
			double head = default(double);
			double tail = default(double);
			var step = (maxValue-minValue)/count;
			// All values are equal here, so the step falls back to the size of the value itself,
			// or to 1 when that value is zero.
			if (step==0)
			{
				step = maxValue<0 ? -maxValue : maxValue;
				if (step==0)
				{
					step = 1;
				}
			}
			// tail is 10 raised to floor(log10(step)), for example 1 for a step of 4.4.
			tail = Math.pow(((double?)10), ((double?)Math.floor(((double?)(Math.log(((double?)(step)))/Math.LN10)))));
			head = step/tail;
			// head is the step scaled into [1, 10), and the square-root thresholds, about 7.07 and
			// 3.16, pick the multiplier. For min 3, max 47 and count 10: step 4.4, head 4.4, step
			// 5, and the range becomes [0, 50].
			if (head>=Math.sqrt(50))
			{
				tail = tail*10;
			}
			else if(head>=Math.sqrt(10))
			{
				tail = tail*5;
			}
			else if(head>=Math.sqrt(1))
			{
				tail = tail*2;
			}
			return tail;
		}
		/// <summary>
		/// Passes the plot area to the base class's adopter application once the range is known.
		/// </summary>
		protected override void _apply()
		{
			this._adopterApply(this._plotAreaView);
		}
	}
	 /// <summary>
	 /// Plugin with priority 0 that creates lightness legend initializers for matching legend
	 /// models.
	 /// </summary>
	 public class _LightnessLegendInitializerBuilder : GrapeCity.DataVisualization.Chart.ILegendInitializerBuilder, IPlugin
	{
		/// <summary>
		/// Shared instance that can be registered as the default plugin.
		/// </summary>
		public static readonly _LightnessLegendInitializerBuilder _defaultPlugin = new _LightnessLegendInitializerBuilder();
		private string pluginName;
		public string PluginName
		{
			get { return this.pluginName; }
			private set
			{
				this.pluginName = value;
			}
		}
		private string pluginType;
		public string PluginType
		{
			get { return this.pluginType; }
			private set
			{
				this.pluginType = value;
			}
		}
		private double priorityValue;
		public double priority
		{
			get { return this.priorityValue; }
			private set
			{
				this.priorityValue = value;
			}
		}
		public  _LightnessLegendInitializerBuilder()
		{
			this.PluginName = "LightnessLegendInitializer";
			this.PluginType = "LegendInitializerBuilder";
			this.priority = 0;
		}
		/// <summary>
		/// Returns this object for the names "ILegendInitializerBuilder" and "IPlugin", and null
		/// for any other name, including null.
		/// </summary>
		public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface( string name )
		{
			switch (true ? name : null)
			{
				case "ILegendInitializerBuilder" when true:
				case "IPlugin" when true:
					return this;
			
			}
			return null;
		}
		/// <summary>
		/// Returns an initializer only when the legend is a _LightnessLegendDataModel and its
		/// definition is numeric; otherwise it returns null so that other builders can handle the
		/// legend.
		/// </summary>
		public GrapeCity.DataVisualization.Chart.ILegendInitializer _buildLegendInitializer( GrapeCity.DataVisualization.Chart.IPlotAreaView plotAreaView, GrapeCity.DataVisualization.Chart.ILegendDataModel legend )
		{
			var definition = legend._getDefinition();
			if (!(legend is _LightnessLegendDataModel))
			{
				return null;
			}
			if (!(definition is _NumbericLegendEncodingDefinition))
			{
				return null;
			}
			return new GrapeCity.DataVisualization.Chart._LightnessLegendInitializer(plotAreaView, legend as GrapeCity.DataVisualization.Chart._LightnessLegendDataModel, definition as GrapeCity.DataVisualization.Chart._NumbericLegendEncodingDefinition);
		}
	}
}
