/*
 * Builds, on first use, the coordinate-system definitions for a plot-list layout and caches them.
 * Plots are first paired with the axis options that name them, then each plot gets a plot
 * definition and joins a coordinate system whose type and horizontal and vertical alignment match
 * its own, creating one when none does. Axis definitions already in that system are reused when
 * option and orientation match, and otherwise built by the built-in axis builders; a plot still
 * lacking an X or Y axis receives the shared default option of that type. When no coordinate
 * system results, a fallback system holding an "Empty" plot with default axes is attempted. The
 * static callback supplies a plot-list view when the caller passes none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
public class _PlotListLayoutDefinition : _BaseLayoutDefinition , IPlotListLayoutDefinition
{
	/// <summary>
	/// Returns null for any definition that is not an IPlotListLayoutDefinition, so other
	/// definition kinds get no view from this callback.
	/// </summary>
	private static readonly ILayoutViewBuilderCallback layoutViewBuilderCallback = (layoutListView, layoutDefinition) =>
	{
		if (layoutDefinition is IPlotListLayoutDefinition)
		{
			return new _PlotListLayoutView<ILayoutListView, IPlotListLayoutDefinition>(layoutListView, layoutDefinition as IPlotListLayoutDefinition);
		}
		return null;
	};

	/// <summary>
	/// One instance per layout, pushed for every plot lacking that axis type; because
	/// _createAxisDefinition matches by reference, two plots in one system that name no X axis
	/// share one X axis definition when their orientation agrees.
	/// </summary>
	private readonly IAxisOption xAxisOption;
	private readonly IAxisOption yAxisOption;
	/// <summary>
	/// Null until _coordinateSystemDefinitions is first read.
	/// </summary>
	private List<ICoordinateSystemDefinition> coordinateSystemDefinitions;

	public List<IAxisOption> _axisOptions { get; private set; }

	/// <summary>
	/// Lays out the given plots with the given axes. Without a callback of its own the definition
	/// builds a plot-list view. Plots that name no X or Y axis get a default axis of that type.
	/// </summary>
	public _PlotListLayoutDefinition(IDefinition definition, List<IPlotOption> plotOptions, List<IAxisOption> axisOptions, ILayoutViewBuilderCallback callback)
		: base(definition, plotOptions, callback ?? layoutViewBuilderCallback)
	{
		this._axisOptions = axisOptions;
		this.xAxisOption = new _AxisOption { type = AxisType.X };
		this.yAxisOption = new _AxisOption { type = AxisType.Y };
	}

	public List<ICoordinateSystemDefinition> _coordinateSystemDefinitions
	{
		get
		{
			// Built once; later changes to the plot or axis option lists are not picked up because
			// the cache is never cleared.
			if (this.coordinateSystemDefinitions == null)
			{
				this.coordinateSystemDefinitions = this._createCoordinateSystemDefinitions(this._plotOptions, this._axisOptions);
			}
			return this.coordinateSystemDefinitions;
		}
	}

	/// <summary>
	/// With any axis options present, only plots named in some option's plots list are returned, in
	/// order of first mention; unnamed plots are left out. Example: axes A(p1, p2) and B(p2) give
	/// [p1 with {A}, p2 with {A, B}]. With no axis options, each plot is returned with an empty
	/// axis list.
	/// </summary>
	protected List<IPlotOptionWithAxisOptions> _createPlotOptionWithAxisOptionsList(List<IPlotOption> plotOptions, List<IAxisOption> axisOptions)
	{
		var plotOptionWithAxisOptionsList = new List<IPlotOptionWithAxisOptions>();
		if (axisOptions.Count > 0)
		{
			var map = new Dictionary<string, IPlotOptionWithAxisOptions>();
			foreach (var axisOption in axisOptions)
			{
				if (axisOption.plots != null)
				{
					foreach (var plotName in axisOption.plots)
					{
						// The plot is looked up and registered only on the first mention of its
						// name, so later axis options append to the same entry.
						if (!_Util.hasKey<string>(map, plotName))
						{
							var plotOption = _Util.find<IPlotOption>(plotOptions, a => a.name == plotName);
							if (plotOption != null)
							{
								var axisOptionList = new List<IAxisOption>();
								DictionaryExtension.set<string, IPlotOptionWithAxisOptions>(map, plotName, new _PlotOptionWithAxisOptions(plotOption, axisOptionList));
								ArrayExtension.push<IPlotOptionWithAxisOptions>(plotOptionWithAxisOptionsList, DictionaryExtension.get<string, IPlotOptionWithAxisOptions>(map, plotName));
							}
						}
						// Checked again because no plot may carry the name; the axis option is
						// then dropped for that name.
						if (_Util.hasKey<string>(map, plotName))
						{
							var axisOptionList = DictionaryExtension.get<string, IPlotOptionWithAxisOptions>(map, plotName)._axisOptions;
							// Keeps one axis option from being listed twice when its plots list
							// repeats a name.
							if (ArrayExtension.indexOf<IAxisOption>(axisOptionList, axisOption) == -1)
							{
								ArrayExtension.push<IAxisOption>(axisOptionList, axisOption);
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
				var axisOptionList = new List<IAxisOption>();
				ArrayExtension.push<IPlotOptionWithAxisOptions>(plotOptionWithAxisOptionsList, new _PlotOptionWithAxisOptions(plotOption, axisOptionList));
			}
		}
		return plotOptionWithAxisOptionsList;
	}

	private List<ICoordinateSystemDefinition> _createCoordinateSystemDefinitions(List<IPlotOption> plotOptions, List<IAxisOption> axisOptions)
	{
		var coordinateSystemDefinitions = new List<ICoordinateSystemDefinition>();
		var plotOptionWithAxisOptionsList = this._createPlotOptionWithAxisOptionsList(plotOptions, axisOptions);
		var xAxisOption = this.xAxisOption;
		var yAxisOption = this.yAxisOption;
		foreach (var plotOptionWithAxisOptions in plotOptionWithAxisOptionsList)
		{
			// Matches by reference against plots already placed in this call's systems.
			var plotDefinition = this._findPlotDefinition(plotOptionWithAxisOptions._plotOption, coordinateSystemDefinitions);
			if (plotDefinition == null)
			{
				// Yields null for an option without a type, and such a plot is skipped entirely.
				plotDefinition = this._createPlotDefinition(plotOptionWithAxisOptions._plotOption, coordinateSystemDefinitions);
			}
			if (plotDefinition != null)
			{
				// A plot joins an existing system only if type, hAlign and vAlign all match; two
				// plots of one system type with null alignments share a system, while a different
				// hAlign starts a second.
				var coordinateSystemDefinition = this._findCoordinateSystemDefinition(plotDefinition, coordinateSystemDefinitions);
				if (coordinateSystemDefinition == null)
				{
					coordinateSystemDefinition = this._createCoordinateSystemDefinition(plotDefinition._getCoordinateSystemType(), plotDefinition._plotConfigOption.hAlign, plotDefinition._plotConfigOption.vAlign);
					if (coordinateSystemDefinition != null)
					{
						ArrayExtension.push<ICoordinateSystemDefinition>(coordinateSystemDefinitions, coordinateSystemDefinition);
					}
				}
				if (coordinateSystemDefinition != null)
				{
					ArrayExtension.push<IPlotDefinition>(coordinateSystemDefinition._plotDefinitions, plotDefinition);
					// Back-link from the plot to the system it was placed in.
					plotDefinition.coordinateSystemDefinition = coordinateSystemDefinition;
					foreach (var axisOption in plotOptionWithAxisOptions._axisOptions)
					{
						// Reuse is tried first so plots sharing an axis option and orientation
						// share one axis definition.
						var axisDefinition = this._createAxisDefinition(coordinateSystemDefinition, plotDefinition, axisOption);
						if (axisDefinition == null)
						{
							axisDefinition = this._createAxisDefinitionByCoordinateSystemDefinition(coordinateSystemDefinition, plotDefinition, axisOption);
						}
						if (axisDefinition != null)
						{
							if (ArrayExtension.indexOf<IAxisDefinition>(coordinateSystemDefinition._axisDefinitions, axisDefinition) == -1)
							{
								ArrayExtension.push<IAxisDefinition>(coordinateSystemDefinition._axisDefinitions, axisDefinition);
							}
							// The option is recorded on the plot even when its definition was
							// reused; the X and Y checks below read this list.
							ArrayExtension.push<IAxisOption>(plotDefinition._axisOptions, axisOption);
						}
					}
					// An explicit X option whose definition could not be built is not recorded, so
					// the default X axis still applies.
					if (!ArrayExtension.some<IAxisOption>(plotDefinition._axisOptions, option => option.type == AxisType.X))
					{
						var xAxisDefinition = this._createAxisDefinition(coordinateSystemDefinition, plotDefinition, xAxisOption);
						if (xAxisDefinition == null)
						{
							xAxisDefinition = this._createAxisDefinitionByCoordinateSystemDefinition(coordinateSystemDefinition, plotDefinition, xAxisOption);
						}
						if (xAxisDefinition != null)
						{
							// As in the explicit-axis loop above, a reused definition is added
							// only once.
							if (ArrayExtension.indexOf<IAxisDefinition>(coordinateSystemDefinition._axisDefinitions, xAxisDefinition) == -1)
							{
								ArrayExtension.push<IAxisDefinition>(coordinateSystemDefinition._axisDefinitions, xAxisDefinition);
							}
							ArrayExtension.push<IAxisOption>(plotDefinition._axisOptions, xAxisOption);
						}
					}
					// Same fallback for Y, using the shared default Y option.
					if (!ArrayExtension.some<IAxisOption>(plotDefinition._axisOptions, option => option.type == AxisType.Y))
					{
						var yAxisDefinition = this._createAxisDefinition(coordinateSystemDefinition, plotDefinition, yAxisOption);
						if (yAxisDefinition == null)
						{
							yAxisDefinition = this._createAxisDefinitionByCoordinateSystemDefinition(coordinateSystemDefinition, plotDefinition, yAxisOption);
						}
						if (yAxisDefinition != null)
						{
							if (ArrayExtension.indexOf<IAxisDefinition>(coordinateSystemDefinition._axisDefinitions, yAxisDefinition) == -1)
							{
								ArrayExtension.push<IAxisDefinition>(coordinateSystemDefinition._axisDefinitions, yAxisDefinition);
							}
							ArrayExtension.push<IAxisOption>(plotDefinition._axisOptions, yAxisOption);
						}
					}
				}
			}
		}
		// Reached when there were no plots, every plot lacked a type, or no system could be built.
		if (coordinateSystemDefinitions.Count <= 0)
		{
			// An option with no JSON source, given the type "Empty" so _createPlotDefinition does
			// not return null for a missing type.
			var emptyPlotOption = new _PlotOption((JsonElement?)null, false);
			emptyPlotOption.type = "Empty";
			// Given a fresh empty list rather than the results list.
			var emptyPlotDefinition = this._createPlotDefinition(emptyPlotOption, new List<ICoordinateSystemDefinition>());
			// If the empty plot cannot be built, an "Xy" system with no alignment is requested
			// instead.
			var emptyCoordinateSystemDefinition = this._createCoordinateSystemDefinition(
				emptyPlotDefinition != null ? emptyPlotDefinition._getCoordinateSystemType() : "Xy",
				emptyPlotDefinition != null ? emptyPlotDefinition._plotConfigOption.hAlign : (HAlign?)null,
				emptyPlotDefinition != null ? emptyPlotDefinition._plotConfigOption.vAlign : (VAlign?)null);
			if (emptyCoordinateSystemDefinition != null)
			{
				ArrayExtension.push<ICoordinateSystemDefinition>(coordinateSystemDefinitions, emptyCoordinateSystemDefinition);
				if (emptyPlotDefinition != null)
				{
					ArrayExtension.push<IPlotDefinition>(emptyCoordinateSystemDefinition._plotDefinitions, emptyPlotDefinition);
					emptyPlotDefinition.coordinateSystemDefinition = emptyCoordinateSystemDefinition;
					// Built directly without the reuse lookup, since the new system holds no axes
					// yet.
					var xAxisDefinition = this._createAxisDefinitionByCoordinateSystemDefinition(emptyCoordinateSystemDefinition, emptyPlotDefinition, xAxisOption);
					if (xAxisDefinition != null)
					{
						ArrayExtension.push<IAxisDefinition>(emptyCoordinateSystemDefinition._axisDefinitions, xAxisDefinition);
						ArrayExtension.push<IAxisOption>(emptyPlotDefinition._axisOptions, xAxisOption);
					}
					var yAxisDefinition = this._createAxisDefinitionByCoordinateSystemDefinition(emptyCoordinateSystemDefinition, emptyPlotDefinition, yAxisOption);
					if (yAxisDefinition != null)
					{
						ArrayExtension.push<IAxisDefinition>(emptyCoordinateSystemDefinition._axisDefinitions, yAxisDefinition);
						ArrayExtension.push<IAxisOption>(emptyPlotDefinition._axisOptions, yAxisOption);
					}
				}
			}
		}
		return coordinateSystemDefinitions;
	}

	/// <summary>
	/// Uses the default built-in axis builders with an empty plugin list.
	/// </summary>
	private IAxisDefinition _createAxisDefinitionByCoordinateSystemDefinition(ICoordinateSystemDefinition coordinateSysytemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
	{
		var plugins = new List<IConfigPluginOption>();
		return _BuildInAxisDefinitionBuilderCollection._defaultBuildInAxisDefinitionBuilders()._axisDefinition(coordinateSysytemDefinition, plotDefinition, axisOption, plugins);
	}

	/// <summary>
	/// Returns null when the option has no type; callers treat that as "skip this plot".
	/// </summary>
	private IPlotDefinition _createPlotDefinition(IPlotOption plotOption, List<ICoordinateSystemDefinition> coordinateSystemDefinitions)
	{
		if (plotOption.type != null)
		{
			return _BuildInPlotDefinitionBuilderCollection._buildInPlotDefinitionBuilders()._plotDefinition(this, plotOption, coordinateSystemDefinitions, this._dvConfigOption.plugins, this._pluginCollection);
		}
		return null;
	}

	/// <summary>
	/// Picks the first X axis option that lists no plots, or an empty X axis from _AxisUtility when
	/// there is none.
	/// </summary>
	private IAxisOption _getXAxisOption(List<IAxisOption> axisOptions)
	{
		var xAxisOptions = ArrayExtension.filter<IAxisOption>(axisOptions, a => a.plots.Count <= 0 && a.type == AxisType.X);
		if (xAxisOptions.Count > 0)
		{
			return ArrayExtension.get<IAxisOption>(xAxisOptions, 0);
		}
		return _AxisUtility._buildEmptyAxis(AxisType.X);
	}

	/// <summary>
	/// Same as _getXAxisOption, for the Y axis type.
	/// </summary>
	private IAxisOption _getYAxisOption(List<IAxisOption> axisOptions)
	{
		var yAxisOptions = ArrayExtension.filter<IAxisOption>(axisOptions, a => a.plots.Count <= 0 && a.type == AxisType.Y);
		if (yAxisOptions.Count > 0)
		{
			return ArrayExtension.get<IAxisOption>(yAxisOptions, 0);
		}
		return _AxisUtility._buildEmptyAxis(AxisType.Y);
	}

	/// <summary>
	/// Passes this layout plus the plot-area plugins and plugin collection to the default
	/// coordinate-system builders.
	/// </summary>
	private ICoordinateSystemDefinition _createCoordinateSystemDefinition(string type, HAlign? hAlign, VAlign? vAlign)
	{
		return _BuildInCoordinateSystemDefinitionBuilderCollection._defaultBuildInCoordinateSystemBuilders()._coordinateSystemDefinition(this, type, hAlign, vAlign, this._plotAreaOption.plugins, this._pluginCollection);
	}

	/// <summary>
	/// Compares plot options by reference, not by name.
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
	/// Returns the first system whose type, hAlign and vAlign equal the plot's; null alignments
	/// match only null.
	/// </summary>
	private ICoordinateSystemDefinition _findCoordinateSystemDefinition(IPlotDefinition plotDefinition, List<ICoordinateSystemDefinition> coordinateSystemDefinitions)
	{
		foreach (var coordinateSystemDefinition in coordinateSystemDefinitions)
		{
			if (coordinateSystemDefinition._type == plotDefinition._getCoordinateSystemType() && coordinateSystemDefinition._hAlign == plotDefinition._plotConfigOption.hAlign && coordinateSystemDefinition._vAlign == plotDefinition._plotConfigOption.vAlign)
			{
				return coordinateSystemDefinition;
			}
		}
		return null;
	}

	private IAxisDefinition _createAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption)
	{
		// With swapAxes an X option is vertical and any other type horizontal; without it, X is
		// horizontal and any other type vertical.
		var orientation = plotDefinition._plotConfigOption.swapAxes ? axisOption.type == AxisType.X ? Orientation.Vertical : Orientation.Horizontal : axisOption.type == AxisType.X ? Orientation.Horizontal : Orientation.Vertical;
		foreach (var axisDefinition in coordinateSystemDefinition._axisDefinitions)
		{
			// Both the option reference and the orientation must match, so one option used by a
			// swapped and an unswapped plot yields two definitions.
			if (axisDefinition._option == axisOption && axisDefinition._orientation == orientation)
			{
				return axisDefinition;
			}
		}
		return null;
	}
}
}
