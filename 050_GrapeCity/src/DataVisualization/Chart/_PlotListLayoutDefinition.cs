/*
 * Builds the coordinate systems, plot definitions and axis definitions of a plot list layout from
 * its plot and axis options, on the first read of _coordinateSystemDefinitions. Plot options are
 * first paired with the axis options that name them. Each pair then yields a plot definition,
 * which goes into a coordinate system matched on type and alignment. Axis definitions are found or
 * built inside that system, and a plot still lacking an X or Y axis gets the fallback held in
 * _xAxisOption or _yAxisOption. When no coordinate system results, one plot of type "Empty" with
 * fallback axes is built instead.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PlotListLayoutDefinition : _BaseLayoutDefinition, IPlotListLayoutDefinition
	{
		/// <summary>
		/// Builds a _PlotListLayoutView only when the definition passed in implements
		/// IPlotListLayoutDefinition, and returns null for any other definition.
		/// </summary>
		static readonly ILayoutViewBuilderCallback _layoutViewBuilderCallback = (a, b) =>
		{
			if (b is IPlotListLayoutDefinition)
			{
				var x = b as IPlotListLayoutDefinition;
				return new _PlotListLayoutView<ILayoutListView, IPlotListLayoutDefinition>(a, x);
			}

			return null;
		};

		/// <summary>
		/// Fallback X axis, given to any plot whose own axis options contain no X axis, and to the
		/// "Empty" plot.
		/// </summary>
		private readonly IAxisOption _xAxisOption;

		/// <summary>
		/// Fallback Y axis, used the same way as _xAxisOption for the Y direction.
		/// </summary>
		private readonly IAxisOption _yAxisOption;

		/// <summary>
		/// With axis options present, only plots named in some axis option's plots list are
		/// returned, in order of first mention, and plots named by no axis are dropped. For
		/// example, axis A naming ["p1","p2"] and axis B naming ["p1"] give p1 with [A,B] and p2
		/// with [A]. With no axis options, every plot is returned with an empty axis list.
		/// </summary>
		protected List<IPlotOptionWithAxisOptions> _createPlotOptionWithAxisOptionsList(List<IPlotOption> plotOptions, List<IAxisOption> axisOptions)
		{
			var plotOptionWithAxisOptionsList = new List<IPlotOptionWithAxisOptions>();

			if (axisOptions.Count > 0)
			{
				var plotOptionWithAxisOptionsMap = new Dictionary<string, IPlotOptionWithAxisOptions>();

				foreach (var axisOption in axisOptions)
				{
					if (axisOption.plots != null)
					{
						foreach (string x in axisOption.plots)
						{
							// The map holds one entry per plot name, so a plot named by several
							// axes is created once and then only has axes added to it.
							if (!_Util.hasKey<string>(plotOptionWithAxisOptionsMap, x))
							{
								var plotOption = _Util.find(plotOptions, a => a.name == x);

								if (plotOption != null)
								{
									var axisOptions1 = new List<IAxisOption>();

									plotOptionWithAxisOptionsMap[x] = new _PlotOptionWithAxisOptions(plotOption, axisOptions1);

									ArrayExtension.push(plotOptionWithAxisOptionsList, plotOptionWithAxisOptionsMap[x]);
								}
							}

							// Checked again because the name may match no plot option, in which
							// case no entry was made and this axis is skipped for that name.
							if (_Util.hasKey<string>(plotOptionWithAxisOptionsMap, x))
							{
								var axisOptions2 = plotOptionWithAxisOptionsMap[x]._axisOptions;

								// The same axis option is added to a plot only once, even if its
								// plots list repeats the name.
								if (ArrayExtension.indexOf(axisOptions2, axisOption) == -1)
								{
									ArrayExtension.push(axisOptions2, axisOption);
								}
							}
						}
					}
				}
			}
			else
			{
				foreach (var plotOption in plotOptions)
				{
					var axisOptions1 = new List<IAxisOption>();

					ArrayExtension.push(plotOptionWithAxisOptionsList, new _PlotOptionWithAxisOptions(plotOption, axisOptions1));
				}
			}

			return plotOptionWithAxisOptionsList;
		}

		private List<ICoordinateSystemDefinition> _createCoordinateSystemDefinitions(List<IPlotOption> plotOptions, List<IAxisOption> axisOptions)
		{
			var coordinateSystemDefinitions = new List<ICoordinateSystemDefinition>();

			var plotOptionWithAxisOptionsList = _createPlotOptionWithAxisOptionsList(plotOptions, axisOptions);

			var xAxisOption = _xAxisOption;
			var yAxisOption = _yAxisOption;

			foreach (var plotOptionWithAxisOptions in plotOptionWithAxisOptionsList)
			{
				// Reuses a plot definition already placed in a coordinate system for this same
				// plot option instance, instead of building a second one.
				var plotDefinition = _findPlotDefinition(plotOptionWithAxisOptions._plotOption, coordinateSystemDefinitions);

				if (plotDefinition == null)
				{
					plotDefinition = _plotDefinition(plotOptionWithAxisOptions._plotOption, coordinateSystemDefinitions);
				}

				// A plot the builder cannot define, such as one with a null type, gets no
				// coordinate system and no axes.
				if (plotDefinition == null)
				{
					continue;
				}

				// Plots whose coordinate system type, hAlign and vAlign all match share one
				// coordinate system, and only a plot with a new combination creates and appends
				// another.
				var coordinateSystemDefinition = _coordinateSystemDefinition(plotDefinition, coordinateSystemDefinitions);

				if (coordinateSystemDefinition == null)
				{
					coordinateSystemDefinition = _coordinateSystemDefinition(plotDefinition._getCoordinateSystemType(), plotDefinition._plotConfigOption.hAlign, plotDefinition._plotConfigOption.vAlign);

					if (coordinateSystemDefinition != null)
					{
						ArrayExtension.push(coordinateSystemDefinitions, coordinateSystemDefinition);
					}
				}

				if (coordinateSystemDefinition == null)
				{
					continue;
				}

				ArrayExtension.push(coordinateSystemDefinition._plotDefinitions, plotDefinition);

				// The link runs both ways: the system lists the plot, and the plot points back to
				// its system.
				plotDefinition.coordinateSystemDefinition = coordinateSystemDefinition;

				foreach (var axisOption in plotOptionWithAxisOptions._axisOptions)
				{
					// An axis definition is reused when one for the same option object and
					// orientation already exists in this system, so two plots bound to one axis
					// share its definition.
					var axisDefinition = _findAxisDefinition(coordinateSystemDefinition, plotDefinition, axisOption);

					if (axisDefinition == null)
					{
						axisDefinition = _axisDefinition(coordinateSystemDefinition, plotDefinition, axisOption);
					}

					if (axisDefinition != null)
					{
						// A reused definition is already in the list, and this check keeps it from
						// being added twice.
						if (ArrayExtension.indexOf(coordinateSystemDefinition._axisDefinitions, axisDefinition) == -1)
						{
							ArrayExtension.push(coordinateSystemDefinition._axisDefinitions, axisDefinition);
						}

						// The plot records every axis option it got a definition for, and the X
						// and Y checks below rely on this list.
						ArrayExtension.push(plotDefinition._axisOptions, axisOption);
					}
				}

				if (!ArrayExtension.some(plotDefinition._axisOptions, a => a.type == AxisType.X))
				{
					var xAxisDefinition = _findAxisDefinition(coordinateSystemDefinition, plotDefinition, xAxisOption);

					if (xAxisDefinition == null)
					{
						xAxisDefinition = _axisDefinition(coordinateSystemDefinition, plotDefinition, xAxisOption);
					}

					if (xAxisDefinition != null)
					{
						ArrayExtension.push(coordinateSystemDefinition._axisDefinitions, xAxisDefinition);

						ArrayExtension.push(plotDefinition._axisOptions, xAxisOption);
					}
				}

				if (!ArrayExtension.some(plotDefinition._axisOptions, a => a.type == AxisType.Y))
				{
					var yAxisDefinition = _findAxisDefinition(coordinateSystemDefinition, plotDefinition, yAxisOption);

					if (yAxisDefinition == null)
					{
						yAxisDefinition = _axisDefinition(coordinateSystemDefinition, plotDefinition, yAxisOption);
					}

					if (yAxisDefinition != null)
					{
						ArrayExtension.push(coordinateSystemDefinition._axisDefinitions, yAxisDefinition);

						ArrayExtension.push(plotDefinition._axisOptions, yAxisOption);
					}
				}
			}

			// Runs when every plot was skipped or there were no plots, so that a coordinate system
			// is still built whenever the builder returns one.
			if (coordinateSystemDefinitions.Count <= 0)
			{
				var emptyPlotOption = new _PlotOption(default(JsonElement?), false);
				emptyPlotOption.type = "Empty";

				var emptyPlotDefinition = _plotDefinition(emptyPlotOption, new List<ICoordinateSystemDefinition>());

				// Falls back to the "Xy" coordinate system type when even the "Empty" plot
				// definition could not be built.
				var coordinateSystemType = emptyPlotDefinition != null ? emptyPlotDefinition._getCoordinateSystemType() : "Xy";

				var coordinateSystemDefinition = _coordinateSystemDefinition(coordinateSystemType, emptyPlotDefinition?._plotConfigOption.hAlign, emptyPlotDefinition?._plotConfigOption.vAlign);

				if (coordinateSystemDefinition != null)
				{
					ArrayExtension.push(coordinateSystemDefinitions, coordinateSystemDefinition);

					if (emptyPlotDefinition != null)
					{
						ArrayExtension.push(coordinateSystemDefinition._plotDefinitions, emptyPlotDefinition);

						emptyPlotDefinition.coordinateSystemDefinition = coordinateSystemDefinition;

						// The system was just created, so there is nothing to look up and the
						// fallback axes are built directly.
						var xAxisDefinition = _axisDefinition(coordinateSystemDefinition, emptyPlotDefinition, xAxisOption);

						if (xAxisDefinition != null)
						{
							ArrayExtension.push(coordinateSystemDefinition._axisDefinitions, xAxisDefinition);

							ArrayExtension.push(emptyPlotDefinition._axisOptions, xAxisOption);
						}

						var yAxisDefinition = _axisDefinition(coordinateSystemDefinition, emptyPlotDefinition, yAxisOption);

						if (yAxisDefinition != null)
						{
							ArrayExtension.push(coordinateSystemDefinition._axisDefinitions, yAxisDefinition);

							ArrayExtension.push(emptyPlotDefinition._axisOptions, yAxisOption);
						}
					}
				}
			}

			return coordinateSystemDefinitions;
		}

		/// <summary>
		/// Asks the built-in axis builders for a new definition, passing an empty plugin option
		/// list on each call.
		/// </summary>
		private IAxisDefinition _axisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
		{
			var dic = new List<IConfigPluginOption>();

			var axisDefinitionBuilder = _BuildInAxisDefinitionBuilderCollection._defaultBuildInAxisDefinitionBuilders();

			var axisDefinition = axisDefinitionBuilder._axisDefinition(coordinateSystemDefinition, plotDefinition, axisOption, dic);

			return axisDefinition;
		}

		/// <summary>
		/// The axis orientation depends on swapAxes: without it X is horizontal and Y vertical, and
		/// with it X is vertical and Y horizontal. A definition matches only if it holds this same
		/// option object and has that orientation.
		/// </summary>
		private IAxisDefinition _findAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
		{
			Orientation orientation;

			if (plotDefinition._plotConfigOption.swapAxes)
			{
				orientation = axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal;
			}
			else
			{
				orientation = axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
			}

			foreach (var axisDefinition in coordinateSystemDefinition._axisDefinitions)
			{
				if (axisDefinition._option == axisOption && axisDefinition._orientation == orientation)
				{
					return axisDefinition;
				}
			}

			return null;
		}

		private IPlotDefinition _plotDefinition(IPlotOption plotOption, List<ICoordinateSystemDefinition> coordinateSystemDefinitions)
		{
			// The plot builder gets this layout, the existing coordinate systems and the plugin
			// options and collection. A null plot type skips the builder and returns null.
			var plotDefinitionBuilder = _BuildInPlotDefinitionBuilderCollection._buildInPlotDefinitionBuilders();

			if (plotOption.type != null)
			{
				var plotDefinition = plotDefinitionBuilder._plotDefinition(this, plotOption, coordinateSystemDefinitions, _dvConfigOption.plugins, _pluginCollection);

				return plotDefinition;
			}

			return null;
		}

		/// <summary>
		/// Matches plot options by reference, not by name, across all plots of all systems.
		/// </summary>
		private IPlotDefinition _findPlotDefinition(IPlotOption plotOption, List<ICoordinateSystemDefinition> coordinateSystemDefinitions)
		{
			foreach (var coordinateSystemDefinition in coordinateSystemDefinitions)
			{
				foreach (var plotDefinition in coordinateSystemDefinition._plotDefinitions)
				{
					if (plotDefinition._plotOption == plotOption)
					{
						return plotDefinition;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Picks the first X axis option whose plots list is empty, meaning one not bound to named
		/// plots. If there is none, an empty X axis from _AxisUtility is returned.
		/// </summary>
		private IAxisOption _xAxisModel(List<IAxisOption> axisOptions)
		{
			var xaxisOptions = axisOptions.Where(a => a.plots.Count <= 0 && a.type == AxisType.X);

			if (xaxisOptions.Count() > 0)
			{
				return ArrayExtension.get(xaxisOptions.ToList(), 0);
			}
			else
			{
				return _AxisUtility._buildEmptyAxis(AxisType.X);
			}
		}

		/// <summary>
		/// Same rule as _xAxisModel, applied to Y axis options.
		/// </summary>
		private IAxisOption _yAxisModel(List<IAxisOption> axisOptions)
		{
			var yaxisOptions = axisOptions.Where(a => a.plots.Count <= 0 && a.type == AxisType.Y);

			if (yaxisOptions.Count() > 0)
			{
				return ArrayExtension.get(yaxisOptions.ToList(), 0);
			}
			else
			{
				return _AxisUtility._buildEmptyAxis(AxisType.Y);
			}
		}

		private ICoordinateSystemDefinition _coordinateSystemDefinition(string coordinateSystemType, HAlign? hAlign, VAlign? vAlign)
		{
			var coordinateSystemDefinitionBuilder = _BuildInCoordinateSystemDefinitionBuilderCollection._defaultBuildInCoordinateSystemBuilders();

			// Coordinate system plugins come from the plot area option, while plot plugins come
			// from the main config option.
			var coordinateSystemDefinition = coordinateSystemDefinitionBuilder._coordinateSystemDefinition(this, coordinateSystemType, hAlign, vAlign, _plotAreaOption.plugins, _pluginCollection);

			return coordinateSystemDefinition;
		}

		/// <summary>
		/// Finds an existing system whose type equals the plot's coordinate system type and whose
		/// hAlign and vAlign equal the plot's. Returns null when none matches.
		/// </summary>
		private ICoordinateSystemDefinition _coordinateSystemDefinition(IPlotDefinition plotDefinition, List<ICoordinateSystemDefinition> coordinateSystemDefinitions)
		{
			ICoordinateSystemDefinition r = null;

			foreach (var coordinateSystemDefinition in coordinateSystemDefinitions)
			{
				if (
					coordinateSystemDefinition._type == plotDefinition._getCoordinateSystemType() &&
					coordinateSystemDefinition._hAlign == plotDefinition._plotConfigOption.hAlign &&
					coordinateSystemDefinition._vAlign == plotDefinition._plotConfigOption.vAlign
				)
				{
					return coordinateSystemDefinition;
				}
			}

			return r;
		}

		private List<IAxisOption> _axisOptionsValue;
		public List<IAxisOption> _axisOptions
		{
			get
			{
				return this._axisOptionsValue;
			}
			private set
			{
				this._axisOptionsValue = value;
			}
		}

		List<ICoordinateSystemDefinition> _coordinateSystemDefinitionsValue;
		/// <summary>
		/// Computed once on first read from _plotOptions and _axisOptions and then cached. Nothing
		/// shown here clears the cache, so later changes to those lists are not reflected.
		/// </summary>
		public List<ICoordinateSystemDefinition> _coordinateSystemDefinitions
		{
			get
			{
				if (this._coordinateSystemDefinitionsValue == null)
				{
					this._coordinateSystemDefinitionsValue = this._createCoordinateSystemDefinitions(this._plotOptions, this._axisOptions);
				}

				return this._coordinateSystemDefinitionsValue;
			}
		}
	}
}
