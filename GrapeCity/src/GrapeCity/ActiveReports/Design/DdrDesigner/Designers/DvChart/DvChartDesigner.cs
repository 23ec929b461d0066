/*
 * Supplies the report designer's design-time behavior for a data-visualization chart item. A
 * DvChartItemDesigner created in Initialize wraps the chart's parts (header, footer, global
 * legend, plot area with its axes and legends, and the plots) as named components of the designer
 * host. The methods here add or remove plots, axes, legends and the selected plot's encodings,
 * each change made inside a ComponentUpdate scope. Designer selection decides SelectedItem, which
 * sets the selected plot and shows or hides the data and area adorners drawn over the chart;
 * SetModel turns a rendered chart model's bounds into the Areas those adorners use. ReleaseParts
 * undoes Initialize on reinitialization and on disposal, and the smart panel and chart wizard are
 * built from SelectedItem and SmartPanelTarget.
 */
using DvChartResources = GrapeCity.ActiveReports.Advanced.Win.Resources.DvChartResources;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using FieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;
	using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
	using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
	using Behavior;
	using Component;
	using Core;
	using Extensibility;
	using Extensibility.Rendering.Components.DV;
	using PageReportModel;
	using PageReportModel.DV;
	using Rendering.Components.DV;
	using Services;
	using Services.Data;
	using Services.Infrastructure;
	using Services.UI;
	using Services.UI.DesignerActionUI;
	using System;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using Tools;
	using Tools.ComponentUpdate;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data;
	using System.Drawing;
	using System.Linq;
	using System.Text.RegularExpressions;
	using UI;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	using LegendType = GrapeCity.DataVisualization.Options.LegendType;
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
	using Plot = GrapeCity.ActiveReports.PageReportModel.DV.Plot;
	using Axis = GrapeCity.ActiveReports.PageReportModel.DV.Axis;
	using BarOption = GrapeCity.ActiveReports.PageReportModel.DV.BarOption;

	[Guid("1891AF09-E7AA-4D69-8225-77CA14F9A635"), ToolboxItem(false), DisplayName("Chart")]
	public sealed class DvChartDesigner : ReportItemDesigner, IWizardProvider, IWizardProviderEx
	{
		/// <summary>
		/// Item designer that owns the part designers; nearly every member here reads through it,
		/// so it must exist before any of them run.
		/// </summary>
		DvChartItemDesigner _designer;
		/// <summary>
		/// Glyph drawn over the chart body while the type selector is hidden; created lazily by
		/// ControlGlyph or by the ShowChartTypeSelector setter.
		/// </summary>
		ChartBodyGlyph _controlGlyph;
		/// <summary>
		/// Glyph offering the starter chart types; created lazily by ControlGlyph the first time
		/// the selector is shown.
		/// </summary>
		TypeSelectorGlyph _chartTypeSelectorGlyph;
		/// <summary>
		/// Backing field for SelectedItem: the chart part (plot, axis, legend, encoding and so on)
		/// currently chosen inside the chart.
		/// </summary>
		private IComponent _selectedItem;

		/// <summary>
		/// Holds the single smart-panel verb added in Initialize and returned by Verbs; it is
		/// cleared on reinitialization so the verb is not added twice.
		/// </summary>
		private readonly DesignerVerbCollection _chartVerbs = new DesignerVerbCollection();
		/// <summary>
		/// Adorner whose visibility SetVisibility tunes to the selected plot's chart type; it is
		/// added to and removed from BehaviorService by AddDataAdorner and RemoveDataAdorner.
		/// </summary>
		internal DataAdorner DataAdorner;
		/// <summary>
		/// Adorner built by SetModel from Areas and replaced whenever the computed areas change.
		/// </summary>
		internal AreaAdorner AreaAdorner;
		/// <summary>
		/// Backing delegate for PlotTemplateChanged, raised at the end of SetTemplate.
		/// </summary>
		private EventHandler _plotTemplateChanged;
		/// <summary>
		/// Chooses which smart panel CreateWizard builds before it falls back to the SelectedItem
		/// type.
		/// </summary>
		private SmartPanelTargetPage _smartPanelTarget;
		/// <summary>
		/// Areas computed by the last SetModel call, plot areas first; kept so an identical model
		/// does not rebuild the adorner.
		/// </summary>
		internal List<Area> Areas;
		/// <summary>
		/// Created on first use by the Behavior property.
		/// </summary>
		private ChartBehavior _behavior;

		/// <summary>
		/// Maps each legend type to the plot chart types able to show it; GetSupportLegends reads
		/// it to decide which legends a chart needs. Line, for example, appears under Color, Shape
		/// and Size, so a chart with a line plot gets all three legend types.
		/// </summary>
		private readonly Dictionary<LegendType, List<PlotChartType>> _supportPlotTypes =
			new Dictionary<LegendType, List<PlotChartType>>()
			{
				{
					LegendType.Color,
					new List<PlotChartType>
					{
						PlotChartType.Bar,
						PlotChartType.Column,
						PlotChartType.Area,
						PlotChartType.Bubble,
						PlotChartType.Funnel,
						PlotChartType.Gantt,
						PlotChartType.Pie,
						PlotChartType.Pyramid,
						PlotChartType.Line,
						PlotChartType.Scatter,
						PlotChartType.PolarBar,
						PlotChartType.PolarColumn,
						PlotChartType.RadarLine,
						PlotChartType.RadarScatter,
						PlotChartType.RadarBubble,
						PlotChartType.RadarArea,
						PlotChartType.RangeArea,
						PlotChartType.RangeBar,
						PlotChartType.RangeColumn,
					}
				},
				{
					LegendType.Shape,
					new List<PlotChartType>
					{
						PlotChartType.Line,
						PlotChartType.Scatter,
						PlotChartType.RadarLine,
						PlotChartType.RadarScatter
					}
				},
				{
					LegendType.Size,
					new List<PlotChartType>
					{
						PlotChartType.Line,
						PlotChartType.Bubble,
						PlotChartType.RadarLine,
						PlotChartType.RadarBubble
					}
				}
			};

		/// <summary>
		/// Accessors use the lock-free pattern: read the current delegate, build the combined or
		/// reduced delegate, and swap it in with CompareExchange only if the field still holds what
		/// was read, retrying otherwise. A concurrent add or remove therefore cannot overwrite
		/// another one.
		/// </summary>
		internal event EventHandler PlotTemplateChanged
		{
			add
			{
				EventHandler handler2;
				EventHandler handler = _plotTemplateChanged;
				do
				{
					handler2 = handler;
					EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
					handler = Interlocked.CompareExchange(ref _plotTemplateChanged, handler3, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				EventHandler handler2;
				EventHandler handler = _plotTemplateChanged;
				do
				{
					handler2 = handler;
					EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
					handler = Interlocked.CompareExchange(ref _plotTemplateChanged, handler3, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Set before opening the smart panel; CreateWizard checks it ahead of SelectedItem.
		/// </summary>
		internal SmartPanelTargetPage SmartPanelTarget { get => _smartPanelTarget; set => _smartPanelTarget = value; }
		/// <summary>
		/// Legend type handed to the encoding action panel when SmartPanelTarget is
		/// EncodingActionPage.
		/// </summary>
		internal LegendType EncodingType { get; set; }
		/// <summary>
		/// When true, SelectionChangedCallback returns at once, so selection changes neither hide
		/// nor show the adorners.
		/// </summary>
		public bool LockRemoveDataAdorner { get; set; } = false;

		/// <summary>
		/// Axes bound to no plot by name. The result is null, not empty, when the plot area or its
		/// axes are null.
		/// </summary>
		internal IEnumerable<AxisDesigner> AxesWithoutPlots()
		{
			return _designer.PlotArea?.Axes?.Where(a => a.Component.Plots.Count == 0);
		}

		#region Chart Components

		/// <summary>
		/// Pass-through accessors to the part designers owned by the item designer.
		/// </summary>
		internal GlobalLegendDesigner GlobalLegend => _designer.GlobalLegend;

		internal HeaderFooterDesigner Header => _designer.Header;

		internal HeaderFooterDesigner Footer => _designer.Footer;

		internal PlotAreaDesigner PlotArea => _designer.PlotArea;

		internal PlotCollection Plots => _designer.Plots;

		#endregion

		#region Chart Model

		/// <summary>
		/// Finds the plot-area legend with both this title and this type; with no match, or no plot
		/// area, the global legend designer stands in, so the result is never null while the item
		/// designer has one.
		/// </summary>
		internal IComponent Legend(string legendTitle, LegendType type)
		{
			return _designer.PlotArea?.Legends?
				.FirstOrDefault(by => by.Component.Title == legendTitle && by.Component.Type == type) ?? (IComponent)_designer.GlobalLegend;
		}

		/// <summary>
		/// Same fallback as the title overload, but the first legend of the type wins regardless of
		/// title.
		/// </summary>
		internal IComponent Legend(LegendType type)
		{
			return _designer.PlotArea?.Legends?.FirstOrDefault(by => by.Component.Type == type) ?? (IComponent)_designer.GlobalLegend;
		}

		/// <summary>
		/// Returns the plot designer whose model name equals plotName, or null when none matches or
		/// the item designer is missing.
		/// </summary>
		internal IComponent Plot(string plotName)
		{
			return _designer?.Plots?.FirstOrDefault(by => by.Component.Name == plotName);
		}

		/// <summary>
		/// The requested axis type is first swapped for plots that swap axes, so asking for the Y
		/// axis of a swapped plot returns the X axis bound to that plot; null when no axis of that
		/// type lists the plot.
		/// </summary>
		internal IComponent Axis(string plotName, AxisType axisType) 
		{
			axisType = GetAxisType(plotName, axisType);
			return _designer.PlotArea?.Axes?.FirstOrDefault(by =>
				by.Component.Type == axisType && by.Component.Plots.Contains(plotName));
		}

		/// <summary>
		/// Maps a logical axis type to the physical one: with SwapAxes set on the plot's config, X
		/// becomes Y and Y becomes X; any other case, including an unknown plot, returns the type
		/// unchanged.
		/// </summary>
		private AxisType GetAxisType(string plotName, AxisType axisType) 
		{
			if (Plot(plotName) is PlotDesigner plotDesigner && plotDesigner.Config?.Component?.SwapAxes == true)
				axisType = axisType == AxisType.X ? AxisType.Y : AxisType.X;

			return axisType;
		}

		/// <summary>
		/// Rebuilds the area adorner from a rendered chart model. OrderByDescending is stable, so
		/// plot designers move to the front while the rest keep the order CreateAreas gave them.
		/// </summary>
		internal void SetModel(ChartModel chartModel)
		{
			List<Area> areas = CreateAreas(chartModel)
				.OrderByDescending(cb => cb.Component is PlotDesigner)
				.ToList();
			// An unchanged area sequence leaves the current adorner alone, avoiding a remove,
			// re-add and repaint on every model update.
			if (Areas != null && Areas.SequenceEqual(areas))
				return;
			// The old adorner must come off BehaviorService before the field is replaced, or it
			// would stay in the adorner list with nothing left referring to it.
			if (AreaAdorner != null)
				RemoveAreaAdorner();
			Areas = areas;
			 AreaAdorner = new AreaAdorner(this, Areas, SelectedItem);
			 AddAreaAdorner();
		}

		/// <summary>
		/// Inserts at index 0 so the area adorner goes ahead of adorners already present; the
		/// Contains check keeps it from being added twice.
		/// </summary>
		public void AddAreaAdorner()
		{
			if (AreaAdorner != null && !BehaviorService.Adorners.Contains(AreaAdorner.Adorner))
			{
				BehaviorService.Adorners.Insert(0, AreaAdorner.Adorner);
				// The selection notification is sent only while the designer has focus, so an
				// unfocused chart does not steal the smart panel.
				if (ContainsFocus)
				{
					NotificationService.OnDesignerActionSelectionChanged(this, ReportItem);
				}
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Safe to call when the adorner is absent: a null adorner is simply not found in the list.
		/// </summary>
		internal void RemoveAreaAdorner()
		{
			if (BehaviorService.Adorners.Contains(AreaAdorner?.Adorner))
			{
				BehaviorService.Adorners.Remove(AreaAdorner?.Adorner);
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Builds the areas from model bounds in unzoomed coordinates. Header and footer come
		/// first; for each plot area its legends are appended, axis and plot rectangles are
		/// inserted at index 0, axes without plots are appended, and the plot area itself is
		/// appended last.
		/// </summary>
		private List<Area> CreateAreas(ChartModel model)
		{
			float zoomScale = ConversionService.ScalingFactor;
			// Width and Height are in zoomed pixels; dividing by the scaling factor gives the
			// chart size in model units. At zoom 2, a 400 by 300 chart gives a 200 by 150 bound,
			// which clips the legend rectangles.
			RectangleF designBounds = new RectangleF(0, 0, Width / zoomScale, Height / zoomScale);
			List<Area> list = new List<Area>();
			if (model.HeaderBounds != null)
				list.Add(new Area((RectangleF)model.HeaderBounds, _designer.Header));
			if (model.FooterBounds != null)
				list.Add(new Area((RectangleF)model.FooterBounds, _designer.Footer));
			foreach (var plotArea in model.PlotAreas)
			{
				foreach (var legend in plotArea.Legends)
				{
					// Legend bounds are clipped to the chart, so a legend drawn partly outside
					// gets only its visible part.
					Area area = new Area(RectangleF.Intersect(legend.Bounds, designBounds), Legend(legend.Title, legend.Type));
					list.Add(area);
				}
				foreach (var plot in plotArea.Plots)
				{
					var plotDesigner = Plot(plot.Name) as PlotDesigner;
					var isRadialAxis = plotDesigner?.Component.Config.AxisMode == AxisMode.Radial;
					var isSwappedAxis = plotDesigner?.Component.Config.SwapAxes == true;

					// The Y-axis area is added whenever bounds exist, even for radial plots, while
					// the X axis is skipped for radial plots.
					var axis = Axis(plot.Name, AxisType.Y);
					if (plot.AxisYBounds != null && axis != null)
						list.Insert(0, new Area((RectangleF)plot.AxisYBounds, axis));
					if (plot.AxisXBounds != null && !isRadialAxis)
					{
						axis = Axis(plot.Name, AxisType.X);
						if (axis != null)
							list.Insert(0, new Area((RectangleF)plot.AxisXBounds, axis));
					}
					// Plots with no rendered points get no area of their own.
					if (plotDesigner != null && plot.PointsCount > 0)
					{
						// Union of every point rectangle, i.e. the box covering all drawn marks.
						var plotAreaRect = plot.Points.Aggregate(RectangleF.Union);
						// Box spanned by both axes: X and width from the X-axis bounds, Y and
						// height from the Y-axis bounds; a missing bound contributes the matching
						// value of RectangleF.Empty, which is zero.
						RectangleF axisXRect = new RectangleF(plot.AxisXBounds?.X ?? RectangleF.Empty.X,
							plot.AxisYBounds?.Y ?? RectangleF.Empty.Y, plot.AxisXBounds?.Width ?? RectangleF.Empty.Width,
							plot.AxisYBounds?.Height ?? RectangleF.Empty.Height);
						// Radial plots use the point box clipped to the chart, since they have no
						// rectangular axis box.
						if (isRadialAxis)
							list.Insert(0, new Area(RectangleF.Intersect(new RectangleF(0, 0, designBounds.Width, designBounds.Height), plotAreaRect), plotDesigner));
						else
						{
							// Non-area plots use the point box clipped to the axis box.
							if (plotDesigner.Component.Type != ChartType.Area)
								list.Insert(0, new Area(RectangleF.Intersect(axisXRect, plotAreaRect), plotDesigner));
							else
							{
								// Uses the axis last assigned above: the X axis when X bounds
								// exist, otherwise the Y axis; no axis means not reversed.
								var isReversed = axis != null && ((AxisDesigner)axis).Component.Reversed;
								// Area charts are filled from the marks to the axis, so the
								// rectangle is stretched from the point box to the matching edge
								// of the axis box. With axis box (10,0,100,80) and point box
								// (20,30,50,20): plain gives (10,30,100,50); reversed gives
								// (10,0,100,50); swapped gives (10,0,60,80); swapped and reversed
								// gives (20,0,90,80).
								list.Insert(0,
									new Area(RectangleF.Intersect(axisXRect,
										new RectangleF(
											(isSwappedAxis && isReversed) ? plotAreaRect.X : axisXRect.X,
											(isSwappedAxis || isReversed) ? axisXRect.Y : plotAreaRect.Y,
											isSwappedAxis ? ((isReversed) ? (axisXRect.Width - plotAreaRect.X + axisXRect.X) : (plotAreaRect.X - axisXRect.X + plotAreaRect.Width)) : axisXRect.Width,
											(!isSwappedAxis && isReversed) ? (plotAreaRect.Y - axisXRect.Y + plotAreaRect.Height) : axisXRect.Height
								)), plotDesigner));
							}
						}
					}
				}
				// Axes bound to no plot borrow the first plot's axis bounds, so they still get an
				// area.
				var firstPlot = plotArea.Plots.FirstOrDefault();
				if (firstPlot != null)
				{
					// True when the first plot swaps axes, because its logical X maps to the
					// physical Y axis.
					var isSwapped = GetAxisType(firstPlot.Name, AxisType.X) != AxisType.X;
					AxesWithoutPlots().ForEach(by =>
					{
						// XOR with the swap flag: an unswapped X axis, or a Y axis of a swapped
						// plot, takes the X-axis bounds; every other case takes the Y-axis bounds;
						// missing bounds become an empty rectangle.
						var rect = by.Component.Type == AxisType.X ^ isSwapped
							? firstPlot.AxisXBounds
							: firstPlot.AxisYBounds;
						list.Add(new Area(rect ?? RectangleF.Empty, by));
					});
				}
				// Appended after everything else in the plot area, so the axes, plots and legends
				// come before it in the list.
				list.Add(new Area(plotArea.Bounds, _designer.PlotArea));
			}
			return list;
		}
		#endregion

		#region Properties

		#region DvChart Properties

		/// <summary>
		/// Switching the selector on removes the chart-body glyph; the selector glyph itself is
		/// created by ControlGlyph on its next read. Switching it off removes the selector glyph
		/// and adds a chart-body glyph if there is none.
		/// </summary>
		public bool ShowChartTypeSelector
		{
			get { return ReportItem.DisplayTypeSelector; }
			set
			{
				ReportItem.DisplayTypeSelector = value;
				bool showSelector = value;
				if (showSelector)
				{
					if (_controlGlyph != null)
					{
						BehaviorService.RemoveFromDefaultAdorner(_controlGlyph);
						_controlGlyph = null;
					}
				}
				else
				{
					BehaviorService.RemoveGlyph(_chartTypeSelectorGlyph);
					if (_controlGlyph == null)
					{
						_controlGlyph = new ChartBodyGlyph(this);
						BehaviorService.AddToDefaultAdorner(_controlGlyph);
					}
				}
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Returns whichever glyph matches ShowChartTypeSelector, creating it and registering it
		/// with the default adorner only the first time.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get
			{
				if (ShowChartTypeSelector)
				{
					if (_chartTypeSelectorGlyph == null)
					{
						_chartTypeSelectorGlyph = CreateTypeSelectorGlyph();
						BehaviorService.AddToDefaultAdorner(_chartTypeSelectorGlyph);
					}
					return _chartTypeSelectorGlyph;
				}
				else
				{
					if (_controlGlyph == null)
					{
						_controlGlyph = new ChartBodyGlyph(this);
						BehaviorService.AddToDefaultAdorner(_controlGlyph);
					}
					return _controlGlyph;
				}
			}
		}

		/// <summary>
		/// Offers six starter types, each with a transparent copy of its icon; only Pie carries a
		/// subtype, Stacked, and the others pass null.
		/// </summary>
		private TypeSelectorGlyph CreateTypeSelectorGlyph()
		{
			List<TypeInfo> chartTypeInfos = new List<TypeInfo>
			{
				new TypeInfo(CommonResources.Column, DvChartResources.DvChartColumn.MakeTransparentCopy(), DvChartTemplateType.Column, null),
				new TypeInfo(CommonResources.Bar, DvChartResources.DvChartBar.MakeTransparentCopy(), DvChartTemplateType.Bar, null),
				new TypeInfo(CommonResources.Line, DvChartResources.DvChartLine.MakeTransparentCopy(), DvChartTemplateType.Line, null),
				new TypeInfo(CommonResources.Area, DvChartResources.DvChartArea.MakeTransparentCopy(), DvChartTemplateType.Area, null),
				new TypeInfo(CommonResources.Pie, DvChartResources.DvChartPie.MakeTransparentCopy(), DvChartTemplateType.Pie, PlotChartSubtype.Stacked),
				new TypeInfo(CommonResources.Scatter, DvChartResources.DvChartScatter.MakeTransparentCopy(), DvChartTemplateType.Scatter, null)
			};
			return new TypeSelectorGlyph(this, Behavior, chartTypeInfos);
		}

		/// <summary>
		/// Null when the base report item is not a Chart.
		/// </summary>
		public Chart ReportItem => base.ReportItem as Chart;

		internal ChartBehavior Behavior
		{
			get { return _behavior ?? (_behavior = new ChartBehavior(this)); }
		}

		/// <summary>
		/// A new design-time chart wrapper is built on every read.
		/// </summary>
		internal IChart DesignTimeChart => new DesignTimeDvChart(ReportItem, _designer.Site);

		#endregion

		#endregion

		#region Public Methods
		/// <summary>
		/// The item designer must exist before DataAdorner and the selection logic run, because
		/// SelectedPlot and the chart parts read through it. Initialized again (the wizard's
		/// reinitialization of the item it built, the AI selector's preview), it first releases the
		/// parts it made before, as Dispose does: they are named components of the host, and making
		/// them again under the same names threw.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			if (_designer != null)
			{
				ReleaseParts();
				_chartVerbs.Clear();
			}
			base.Initialize(component);
			// Uses the site name, so the component must already be sited when Initialize runs.
			AccessibleName = component.Site.Name;
			// The item designer must exist before DataAdorner is built and before SelectedPlot is
			// read just below.
			_designer = new DvChartItemDesigner(ReportItem, this); GrabProperties(_designer);
			DataAdorner = new DataAdorner(this);
			// Initial selection
			if ((SelectedPlot != null))
				DataAdorner.SetVisibility(SelectedPlot.Component.PlotChartType);
			// Handlers for the plot collection editor; ReleaseParts removes these same handlers,
			// so each Initialize adds them once.
			ActionLists.Add(new ChartActionList(this));
			PlotCollectionEditor.AddedPlot += OnAddedPlot;
			PlotCollectionEditor.RemovedPlot += OnRemovedPlot;
			PlotCollectionEditor.SelectedPlotChanged += OnSelectedPlotChanged;
			AttachEvents();

			// The verb opens the smart panel through OpenSmartPanel.
			DesignerVerb smartPanelVerb = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, delegate (object a, EventArgs b) { OpenSmartPanel(); });
			_chartVerbs.AddRange(new DesignerVerb[] { smartPanelVerb });
		}

		/// <summary>
		/// Location as shown in the property grid; the setter writes straight to the report item's
		/// Left and Top.
		/// </summary>
		[Category("Layout"), ShadowProperty("PropertyLocation", "PropertyLocationDescription"), DisplayName("Location")]
		protected override DesignPoint ComponentLocation
		{
			get
			{
				return new DesignPoint(ReportItem.Left, ReportItem.Top);
			}
			set
			{
				// Unless suppression is on, the new location is limited to MaximalLocation before
				// it is stored.
				if (!SuppressComponentLocationValidation)
				{
					value = value.RestrictAtMaxLocation(MaximalLocation);
				}

				ReportItem.Left = value.Left;
				ReportItem.Top = value.Top;
			}
		}

		/// <summary>
		/// Ignores notifications for other chart items by comparing item names. Within one update
		/// it unbinds the removed plot from every axis: an axis bound only to that plot is
		/// destroyed, while a shared axis just drops the name. Legends are then recomputed from the
		/// plot types that remain.
		/// </summary>
		private void OnRemovedPlot(string plotName, string itemName)
		{
			if (ReportItem.Name == itemName)
			{
				using (new ComponentUpdate(Component))
				{
					// ToList takes a snapshot, because RemoveAxis changes the axes collection
					// during the loop.
					foreach (Axis axis in ReportItem.PlotArea?.Axes?.Where(by => by.Plots.Contains(plotName))?.ToList())
					{
						if (axis.Plots.Count == 1)
							RemoveAxis(axis);
						else
							axis.Plots.Remove(plotName);
					}
					var plotChartTypes = ReportItem.Plots.Select(cb => cb.PlotChartType).Distinct().ToList();
					UpdateLegends(plotChartTypes);
				}
			}
		}

		/// <summary>
		/// For a plot added through the editor, a Column template is applied to a default plot with
		/// no existing axes, giving a fresh X and Y axis that get their designers here.
		/// </summary>
		private void OnAddedPlot(string plotName, string itemName)
		{
			if (ReportItem.Name == itemName)
			{
				using (new ComponentUpdate(Component))
				{
					TemplateManager.ChartTemplateContext context = TemplateManager.ApplyTemplate(ReportItem, new Plot { Name = plotName }.SetDefault(), null, null, DvChartTemplateType.Column, null);
					AddAxis(context.AxisX);
					AddAxis(context.AxisY);
					var plotChartTypes = ReportItem.Plots.Select(by => by.PlotChartType).Distinct().ToList();
					// The template plot's type is added explicitly so its legends are counted; a
					// duplicate type is harmless because GetSupportLegends skips legend types it
					// already has.
					plotChartTypes.Add(context.Plot.PlotChartType);
					UpdateLegends(plotChartTypes);
				}
			}
		}

		/// <summary>
		/// Null is ignored, so clearing the editor's selection keeps the current chart selection.
		/// </summary>
		private void OnSelectedPlotChanged(PlotDesigner plot)
		{
			if (plot != null)
			{
				SelectedItem = plot;
			}
		}

		/// <summary>
		/// True while the data adorner is attached to BehaviorService.
		/// </summary>
		public bool DataAdornersVisible => BehaviorService.Adorners.Contains(DataAdorner.Adorner);

		/// <summary>
		/// Setting an equal value does nothing. A PlotDesigner also becomes the selected plot and
		/// retunes the data adorner; selecting any other part, or null, keeps the last selected
		/// plot, so encoding lists keep showing it.
		/// </summary>
		public IComponent SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (!Equals(_selectedItem, value))
				{
					_selectedItem = value;
					if (_selectedItem is PlotDesigner plotDesigner)
					{
						_selectedPlot = plotDesigner;
						DataAdorner.SetVisibility(_selectedPlot.Component.PlotChartType);
					}

					NotificationService.OnDesignerActionSelectionChanged(this, _selectedItem);
					BehaviorService.Invalidate();
				}
			}
		}

		protected IDesignerHost GetDesignerHost()
		{
			return GetService(typeof(IDesignerHost)) as IDesignerHost;
		}

		public IDesignerHost DesignerHost => GetDesignerHost();

		/// <summary>
		/// Last plot chosen through SelectedItem; cleared by RemovePlot when that plot goes.
		/// </summary>
		private PlotDesigner _selectedPlot;

		/// <summary>
		/// Falls back to the first plot when none was chosen; null when the chart has no plots.
		/// </summary>
		internal PlotDesigner SelectedPlot => _selectedPlot ?? _designer.Plots.FirstOrDefault();

		/// <summary>
		/// Indexed accessors into the selected plot's lists; SelectedPlot must not be null and the
		/// index must be within the list, or the call throws.
		/// </summary>
		internal ValueAggregateEncodingDesigner GetPlotValue(int index)
		{
			return SelectedPlot.Encodings.Values[index];
		}

		internal ExpressionDesigner GetPlotCategoryValue(int index)
		{
			return SelectedPlot.Encodings.Category.Values[index];
		}

		internal PointerDesigner GetPlotPointerValue(int index)
		{
			return SelectedPlot.Config.Pointers[index];
		}

		internal CustomLabelDesigner GetPlotCustomLabelValue(int index)
		{
			return SelectedPlot.Config.CustomLabels[index];
		}

		internal DetailEncodingDesigner GetPlotDetails(int index)
		{
			return SelectedPlot.Encodings.Details[index];
		}

		internal ExpressionDesigner GetPlotColorValue(int index)
		{
			return SelectedPlot.Encodings.Color.Values[index];
		}

		internal ExpressionDesigner GetPlotShapeValue(int index)
		{
			return SelectedPlot.Encodings.Shape.Values[index];
		}

		internal ExpressionDesigner GetPlotSizeValue(int index)
		{
			return SelectedPlot.Encodings.Size.Values[index];
		}

		internal TextAggregateEncodingDesigner GetPlotLabels(int index)
		{
			return SelectedPlot.Encodings.Texts[index];
		}

		/// <summary>
		/// Returns the display text of each value encoding of the selected plot and, through
		/// selectedIndex, the position of SelectedItem among them, or -1 when it is not one of
		/// them. With no plot the list is empty and the index is -1.
		/// </summary>
		internal List<string> GetPlotValuesLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Values.Count; i++)
			{
				if (Equals(SelectedPlot.Encodings.Values[i], SelectedItem))
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Values[i].ToString());
			}
			return result;
		}

		/// <summary>
		/// Same shape as GetPlotValuesLabel for category values; the later label builders do the
		/// same for their own lists, matching SelectedItem by reference.
		/// </summary>
		internal List<string> GetPlotCategoryValueLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Category.Values.Count; i++)
			{
				if (SelectedPlot.Encodings.Category.Values[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Category.Values[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotPointerLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Config.Pointers.Count; i++)
			{
				if (SelectedPlot.Config.Pointers[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Config.Pointers[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotCustomLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Config.CustomLabels.Count; i++)
			{
				if (SelectedPlot.Config.CustomLabels[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Config.CustomLabels[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotTextLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Texts.Count; i++)
			{
				if (SelectedPlot.Encodings.Texts[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Texts[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotDetailsLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Details.Count; i++)
			{
				if (SelectedPlot.Encodings.Details[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Details[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotColorValueLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Color.Values.Count; i++)
			{
				if (SelectedPlot.Encodings.Color.Values[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Color.Values[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotShapeValueLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Shape.Values.Count; i++)
			{
				if (SelectedPlot.Encodings.Shape.Values[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Shape.Values[i].ToString());
			}
			return result;
		}

		internal List<string> GetPlotSizeValueLabel(out int selectedIndex)
		{
			selectedIndex = -1;
			var result = new List<string>();
			if (SelectedPlot == null)
			{
				return result;
			}
			for (int i = 0; i < SelectedPlot.Encodings.Size.Values.Count; i++)
			{
				if (SelectedPlot.Encodings.Size.Values[i] == SelectedItem)
				{
					selectedIndex = i;
				}
				result.Add(SelectedPlot.Encodings.Size.Values[i].ToString());
			}
			return result;
		}

		/// <summary>
		/// Each AddDataToPlot method resolves the dropped field into an expression, binds the chart
		/// to that field's dataset if it has none yet, and hands the expression to the matching
		/// AddXToPlot method, all within one update scope.
		/// </summary>
		internal void AddDataToPlotValues(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddValueToPlot(fieldValue, AggregateType.None);
			}
		}

		internal void AddDataToPlotCategory(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddCategoryValueToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotDetails(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddDetailsToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotColor(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddColorValueToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotShape(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddShapeValueToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotSize(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddSizeValueToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotText(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddTextToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotPointer(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddPointerToPlot(fieldValue);
			}
		}

		internal void AddDataToPlotCustomLabel(DataObjectNavigator dataNavigator)
		{
			using (new ComponentUpdate(Component))
			{
				var fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, false, true, out var text, out var dataSetName, out _);
				SetDataSetName(dataSetName);
				AddCustomLabelToPlot(fieldValue);
			}
		}

		/// <summary>
		/// The encoding field is built from the plot type and the current value count, which is the
		/// index the new value takes. It is added to the plot's list before being put into the host
		/// container.
		/// </summary>
		internal void AddValueToPlot(ExpressionInfo value, AggregateType aggregate)
		{
			using (new ComponentUpdate(Component))
			{
				var valueAggregatedEncodingDesigner = new ValueAggregateEncodingDesigner(
					new ValueAggregateEncoding
					{
						Aggregate = aggregate,
						Field = EncodingFieldExtensions.CreateEncodingField(SelectedPlot.Component.PlotChartType, value, SelectedPlot.Encodings.Values.Count)
					},
					ReportItem, SelectedPlot.Component.PlotChartType);
				SelectedPlot.Encodings.Values.AddWithNotify(valueAggregatedEncodingDesigner);
				DesignerHost.Container.Add(valueAggregatedEncodingDesigner);
			}
		}

		/// <summary>
		/// Names the plot from the site name and the current plot count, e.g. Chart1_Plots0 for the
		/// first plot of Chart1, then creates it through the host, initializes it with this
		/// designer's verbs and adds it with notification.
		/// </summary>
		internal void AddPlot(Plot plot)
		{
			using (new ComponentUpdate(Component))
			{
				var plotName = Component.Site.Name +
							   "_Plots" + _designer.Plots.Count;
				PlotDesigner plotDesigner = DesignerHost.CreateComponent(typeof(PlotDesigner), plotName) as PlotDesigner;
				plotDesigner.Initialize(plot, ReportItem, Verbs);
				_designer.Plots.AddWithNotify(plotDesigner);
			}
		}

		/// <summary>
		/// Axis designers are named the same way from the axis count, e.g. Chart1_PlotArea_Axes2
		/// when two axes exist already.
		/// </summary>
		internal void AddAxis(Axis axis)
		{
			using (new ComponentUpdate(Component))
			{
				var axisName = Component.Site.Name +
							   "_PlotArea_Axes" + _designer.PlotArea.Axes.Count;
				AxisDesigner axisDesigner = DesignerHost.CreateComponent(typeof(AxisDesigner), axisName) as AxisDesigner;
				axisDesigner.Initialize(axis, ReportItem, Verbs);
				_designer.PlotArea.Axes.AddWithNotify(axisDesigner);
			}
		}

		/// <summary>
		/// Copies five bar settings from the template's option onto ReportItem.Bar through the Bar
		/// designer's property descriptors rather than by direct assignment.
		/// </summary>
		internal void SetBar(BarOption bar)
		{
			using (new ComponentUpdate(Component))
			{
				_designer.Bar.GetProperties()["Width"].SetValue(ReportItem.Bar, bar.Width);
				_designer.Bar.GetProperties()["BottomWidth"].SetValue(ReportItem.Bar, bar.BottomWidth);
				_designer.Bar.GetProperties()["NeckHeight"].SetValue(ReportItem.Bar, bar.NeckHeight);
				_designer.Bar.GetProperties()["TopWidth"].SetValue(ReportItem.Bar, bar.TopWidth);
				_designer.Bar.GetProperties()["Overlap"].SetValue(ReportItem.Bar, bar.Overlap);
			}
		}

		/// <summary>
		/// Finds the designer by reference to the axis model; an axis without a designer is left
		/// alone.
		/// </summary>
		internal void RemoveAxis(Axis axis)
		{
			AxisDesigner axisDesigner = _designer.PlotArea.Axes.FirstOrDefault(by => by.Component == axis);
			if (axisDesigner != null)
			{
				_designer.PlotArea.Axes.Remove(axisDesigner);
				DesignerHost.DestroyComponent(axisDesigner);
			}
		}

		/// <summary>
		/// Clears the stored selected plot first, so SelectedPlot falls back to the first remaining
		/// plot instead of a destroyed one.
		/// </summary>
		internal void RemovePlot(Plot plot)
		{
			PlotDesigner plotDesigner = _designer.Plots.FirstOrDefault(by => by.Component == plot);
			if (_selectedPlot == plotDesigner)
				_selectedPlot = null;
			if (plotDesigner != null)
			{
				_designer.Plots.Remove(plotDesigner);
				DesignerHost.DestroyComponent(plotDesigner);
			}
		}

		/// <summary>
		/// Returns the legend models, not their designers, so they outlive RemoveAllLegends and can
		/// be added again by UpdateLegends.
		/// </summary>
		internal List<LegendOption> GetLegends()
		{
			return _designer.PlotArea.Legends.Select(a => a.Component).ToList();
		}

		/// <summary>
		/// Destroys every axis designer in the host before clearing the list, so none stays
		/// registered under its name.
		/// </summary>
		internal void RemoveAllAxis()
		{
			_designer.PlotArea.Axes.ForEach(a => DesignerHost.DestroyComponent(a));
			_designer.PlotArea.Axes.Clear();
		}


		internal void RemoveAllLegends()
		{
			_designer.PlotArea.Legends.ForEach(a => DesignerHost.DestroyComponent(a));
			_designer.PlotArea.Legends.Clear();
		}

		/// <summary>
		/// Names legend designers from the legend count, e.g. Chart1_Legend0, then creates and
		/// registers them like axes.
		/// </summary>
		internal void AddLegend(LegendOption legend)
		{
			using (new ComponentUpdate(Component))
			{
				var legendName = Component.Site.Name +
								 "_Legend" + _designer.PlotArea.Legends.Count;
				LegendDesigner legendDesigner = DesignerHost.CreateComponent(typeof(LegendDesigner), legendName) as LegendDesigner;
				legendDesigner.Initialize(legend, ReportItem, Verbs);
				_designer.PlotArea.Legends.AddWithNotify(legendDesigner);
			}
		}

		internal void AddLegends(List<LegendOption> legend)
		{
			foreach (var l in legend)
			{
				AddLegend(l);
			}
		}

		/// <summary>
		/// Category, color, shape and size values are added as field items through their
		/// collection's AddItem with the designer host.
		/// </summary>
		internal void AddCategoryValueToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Category.Values.AddItem(new FieldItem(value), DesignerHost);
			}
		}

		/// <summary>
		/// Only a Stacked subtype maps to the Stack group; every other subtype gives no grouping.
		/// </summary>
		private ValueAggregateEncoding.DetailEncoding.GroupType GetGroupType(PlotChartSubtype subType)
		{
			switch (subType)
			{
				case PlotChartSubtype.Stacked:
					return ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
			}
			return ValueAggregateEncoding.DetailEncoding.GroupType.None;
		}

		/// <summary>
		/// A detail built from an expression takes its grouping from the selected plot's subtype,
		/// so stacked plots stack their details.
		/// </summary>
		internal void AddDetailsToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				var detailDesigner = new DetailEncodingDesigner(new ValueAggregateEncoding.DetailEncoding
				{
					Group = GetGroupType(SelectedPlot.Component.PlotChartSubtype),
					Field = new SimpleField { Items = new Collection<FieldItem> { new FieldItem(value) } }
				}, ReportItem);
				SelectedPlot.Encodings.Details.AddWithNotify(detailDesigner);
				DesignerHost.Container.Add(detailDesigner);
			}
		}

		internal void AddDetailsToPlot(ValueAggregateEncoding.DetailEncoding detail)
		{
			using (new ComponentUpdate(Component))
			{
				var detailDesigner = new DetailEncodingDesigner(detail, ReportItem);
				SelectedPlot.Encodings.Details.AddWithNotify(detailDesigner);
				DesignerHost.Container.Add(detailDesigner);
			}
		}

		internal void AddColorValueToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Color.Values.AddItem(new FieldItem(value), DesignerHost);
			}
		}

		internal void AddShapeValueToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Shape.Values.AddItem(new FieldItem(value), DesignerHost);
			}
		}

		internal void AddSizeValueToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Size.Values.AddItem(new FieldItem(value), DesignerHost);
			}
		}

		/// <summary>
		/// Gives the new text encoding the key Text plus one more than the highest number among
		/// keys that match Text followed by a digit; other keys count as 0. Keys Text0 and Text2
		/// give Text3, a lone Label gives Text1, and no keys give Text0.
		/// </summary>
		internal void AddTextToPlot(ExpressionInfo value)
		{
			var prefix = "Text";
			var numsOfKay = SelectedPlot.Encodings.Texts.Select(by => by.Key)
				.Select(ce => (Regex.IsMatch(ce, prefix + @"\d") ? int.Parse(ce.Substring(prefix.Length)) : 0)).ToList();
			var next = numsOfKay.Any() ? numsOfKay.Max() + 1 : 0;
			var nextKey = prefix + next;
			using (new ComponentUpdate(Component))
			{
				var encodingDesigner = new TextAggregateEncodingDesigner(new ValueAggregateEncoding.TextAggregateEncoding
				{
					Field =
						new SimpleField { Items = new Collection<FieldItem> { new FieldItem(value, nextKey) } }
				}, ReportItem);
				SelectedPlot.Encodings.Texts.AddWithNotify(encodingDesigner);
				DesignerHost.Container.Add(encodingDesigner);
			}
		}

		/// <summary>
		/// Adds a pointer whose end is the dropped value; a non-constant value is wrapped in a Sum
		/// aggregate, while a constant is used as given. The pointer's background is set to Black.
		/// </summary>
		internal void AddPointerToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				Pointer pointer = new Pointer();
				pointer.End = value;
				if (!value.IsConstant)
					pointer.End = ExpressionInfo.Parse("=Sum(" + value.Expression + ")");
				pointer.Style.BackgroundColor = ExpressionInfo.Parse("Black");
				PointerDesigner pointerDesigner = new PointerDesigner(pointer, SelectedPlot.Parent, SelectedPlot.Component);
				SelectedPlot.Config.Pointers.AddWithNotify(pointerDesigner);
				DesignerHost.Container.Add(pointerDesigner);
			}
		}

		/// <summary>
		/// Adds a custom label offset 0.5in vertically; as with pointers, a non-constant text is
		/// wrapped in Sum.
		/// </summary>
		internal void AddCustomLabelToPlot(ExpressionInfo value)
		{
			using (new ComponentUpdate(Component))
			{
				CustomLabel customLabel = new CustomLabel() { Text = value, OffsetY = new Length("0.5in") };
				if (!value.IsConstant)
					customLabel.Text = ExpressionInfo.Parse("=Sum(" + value.Expression + ")");
				CustomLabelDesigner customLabelDesigner = new CustomLabelDesigner(customLabel, SelectedPlot.Parent, SelectedPlot.Component);
				SelectedPlot.Config.CustomLabels.AddWithNotify(customLabelDesigner);
				DesignerHost.Container.Add(customLabelDesigner);
			}
		}

		/// <summary>
		/// Each RemoveXFromPlot method removes the designer from its list and destroys it in the
		/// host, then selects the chart itself, so the selection no longer refers to a destroyed
		/// component.
		/// </summary>
		internal void RemoveValueFromPlot(ValueAggregateEncodingDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Values.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveCategoryValueFromPlot(ExpressionDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Category.Values.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveDetailFromPlot(DetailEncodingDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Details.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveColorValueFromPlot(ExpressionDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Color.Values.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveShapeValueFromPlot(ExpressionDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Shape.Values.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveSizeValueFromPlot(ExpressionDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Size.Values.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveTextValueFromPlot(TextAggregateEncodingDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Texts.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemovePointerValueFromPlot(PointerDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Config.Pointers.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		internal void RemoveCustomLabelValueFromPlot(CustomLabelDesigner designer)
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Config.CustomLabels.Remove(designer);
				DesignerHost.DestroyComponent(designer);
			}
			ResetSelection();
		}

		/// <summary>
		/// The RemoveAll methods destroy every designer and then clear the list; unlike the single
		/// removals they leave the selection unchanged.
		/// </summary>
		internal void RemoveAllValuesFromPlot()
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Values.ForEach(u => DesignerHost.DestroyComponent(u));
				SelectedPlot.Encodings.Values.Clear();
			}
		}

		internal void RemoveAllCategoryValuesFromPlot()
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Category.Values.ForEach(u => DesignerHost.DestroyComponent(u));
				SelectedPlot.Encodings.Category.Values.Clear();
			}
		}

		internal void RemoveAllDetailsFromPlot()
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Details.ForEach(u => DesignerHost.DestroyComponent(u));
				SelectedPlot.Encodings.Details.Clear();
			}
		}

		internal void RemoveAllColorValueFromPlot()
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Color.Values.ForEach(u => DesignerHost.DestroyComponent(u));
				SelectedPlot.Encodings.Color.Values.Clear();
			}
		}

		internal void RemoveAllShapeValuesFromPlot()
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Shape.Values.ForEach(u => DesignerHost.DestroyComponent(u));
				SelectedPlot.Encodings.Shape.Values.Clear();
			}
		}

		internal void RemoveAllSizeValuesFromPlot()
		{
			using (new ComponentUpdate(Component))
			{
				SelectedPlot.Encodings.Size.Values.ForEach(u => DesignerHost.DestroyComponent(u));
				SelectedPlot.Encodings.Size.Values.Clear();
			}
		}

		/// <summary>
		/// Binds the chart only when it has no dataset name yet and the given name is non-empty, so
		/// the first dropped field decides the dataset and later drops from other datasets do not
		/// change it.
		/// </summary>
		private void SetDataSetName(string dataSetName)
		{
			using (new ComponentUpdate(Component))
			{
				if (dataSetName != null && ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
				{
					ReportItem.DataSetName = dataSetName;
				}
			}
		}

		/// <summary>
		/// True when the chart has no dataset or shares the dataset's name, ignoring case.
		/// Otherwise the parent chain of the dataset is walked: if the chart is bound to Orders and
		/// the dropped dataset's parent is Orders, the result is true. A null dataset gives false.
		/// </summary>
		internal bool IsDataSetCompatible(IDataSet dataSet)
		{
			if (dataSet != null && (ReportItem.DataSetName.Length <= 0 || string.Compare(ReportItem.DataSetName, dataSet.Name, true, System.Globalization.CultureInfo.CurrentCulture) == 0))
			{
				return true;
			}
			DataSetCollection dataSets = RomUtils.GetReportFrodalteVik(ReportItem)?.DataSets;
			if (dataSets != null)
			{
				IDataSet dataSet2 = dataSet;
				while (dataSet2 != null)
				{
					IDataSet dataSet3 = DataSetUtils.FindParentDataSet(dataSet2, dataSets);
					if (dataSet3 != null && string.Compare(ReportItem.DataSetName, dataSet3.Name, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
					{
						return true;
					}
					dataSet2 = dataSet3;
				}
			}
			return false;
		}

		/// <summary>
		/// The data adorner is not shown while the type selector is displayed; when added it goes
		/// to index 0 and the selection notification is sent.
		/// </summary>
		public void AddDataAdorner()
		{
			if (!BehaviorService.Adorners.Contains(DataAdorner.Adorner))
			{
				if (!ShowChartTypeSelector)
				{
					BehaviorService.Adorners.Insert(0, DataAdorner.Adorner);
					NotificationService.OnDesignerActionSelectionChanged(this, ReportItem);
					BehaviorService.Invalidate();
				}
			}
		}

		internal void RemoveDataAdorner()
		{
			if (BehaviorService.Adorners.Contains(DataAdorner.Adorner))
			{
				BehaviorService.Adorners.Remove(DataAdorner.Adorner);
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// DetachEvents and AttachEvents pair up around the designer's lifetime; both do nothing
		/// while the notification service is absent.
		/// </summary>
		private void DetachEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.SelectionChanged -= SelectionChangedCallback;
			}
		}

		private void AttachEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.SelectionChanged += SelectionChangedCallback;
			}
		}

		/// <summary>
		/// Identity test against every part designer and against the item designer's component.
		/// Encodings, pointers and custom labels count only for the selected plot, so those of
		/// other plots are not recognized.
		/// </summary>
		private bool IsAnyChartDesignerItem(IComponent item)
		{
			return (item != null) && (_designer.Plots.Any(by => ReferenceEquals(by, item)) ||
									  _designer.PlotArea.Axes.Any(cb => ReferenceEquals(cb, item)) ||
									  _designer.PlotArea.Legends.Any(cc => ReferenceEquals(cc, item)) ||
									  ReferenceEquals(_designer.PlotArea, item) ||
									  ReferenceEquals(_designer.Header, item) ||
									  ReferenceEquals(_designer.Footer, item) ||
									  ReferenceEquals(_designer.GlobalLegend, item) ||
									  ReferenceEquals(_designer.Component, item) ||
									  ((SelectedPlot != null) && (SelectedPlot.Encodings.Values.Any(cd => ReferenceEquals(cd, item)) ||
																  SelectedPlot.Encodings.Category.Values.Any(ce => ReferenceEquals(ce, item)) ||
																  SelectedPlot.Encodings.Color.Values.Any(cg => ReferenceEquals(cg, item)) ||
																  SelectedPlot.Encodings.Details.Any(ch => ReferenceEquals(ch, item)) ||
																  SelectedPlot.Encodings.Shape.Values.Any(ci => ReferenceEquals(ci, item)) ||
																  SelectedPlot.Encodings.Size.Values.Any(cp => ReferenceEquals(cp, item)) ||
																  SelectedPlot.Encodings.Texts.Any(cr => ReferenceEquals(cr, item)) ||
																  SelectedPlot.Config.CustomLabels.Any(cs => ReferenceEquals(cs, item)) ||
																  SelectedPlot.Config.Pointers.Any(cx => ReferenceEquals(cx, item)))));
		}

		private void SelectionChangedCallback(object sender, EventArgs e)
		{
			// No need to do anything if we are in Top Level Chart mode.
			if (ShowChartTypeSelector || LockRemoveDataAdorner)
				return;

			// True when the chart component is the logical selection.
			bool isLogicalSelection;
			// When neither the chart nor its selected part is selected and the primary selection
			// is not a chart part, the chart has lost focus and both adorners go.
			if (!GetSelectionStatus(out isLogicalSelection) && !IsAnyChartDesignerItem(SelectionService.PrimarySelection as IComponent))
			{
				RemoveDataAdorner();
				RemoveAreaAdorner();
			}
			else if (isLogicalSelection && !DataAdornersVisible)
			{
				AddDataAdorner();
			}
			// Nothing selected at all clears the chosen part.
			if (SelectionService.PrimarySelection == null)
				SelectedItem = null;
			if (SelectionService.SelectionCount == 1)
			{
				// A selection outside the chart, or the chart itself picked while a different part
				// was chosen, clears the chosen part and the area highlight.
				if (!IsAnyChartDesignerItem(SelectionService.PrimarySelection as IComponent) ||
					SelectedItem != SelectionService.PrimarySelection &&
					SelectionService.PrimarySelection == Component)
				{
					SelectedItem = null;
					ResetAreaSelection();
					return;
				}
				// Re-adds the adorners in case an earlier selection change removed them.
				if (!DataAdornersVisible)
				{
					AddDataAdorner();
					AddAreaAdorner();
				}
				var item = SelectionService.PrimarySelection as IComponent;
				SelectedItem = item;
				ResetAreaSelection();
				if (IsAnyChartDesignerItem(SelectionService.PrimarySelection as IComponent) && AreaAdorner != null)
				{
					// Highlights the area glyph belonging to the chosen part; only the first
					// matching glyph is marked.
					foreach (AreaGlyph glyph in AreaAdorner.Adorner.Glyphs)
					{
						if (glyph.AreaComponent.Equals(item))
						{
							glyph.IsSelected = true;
							break;
						}
					}
				}
				BehaviorService.Invalidate();
			}
			else
			{
				// Multi-selection drops every chart part and puts back one item: the chart's own
				// component when it was selected with no part chosen, otherwise the chosen part.
				// SetSelectedComponents then replaces the selection with that list.
				var componentList = new List<IComponent>();
				bool containsDesigner = false;
				foreach (var component in SelectionService.GetSelectedComponents())
				{
					IComponent designItem = component as IComponent;
					if (!IsAnyChartDesignerItem(designItem))
					{
						componentList.Add(designItem);
					}
					containsDesigner = containsDesigner || _designer.Component == component && SelectedItem == null;
				}
				componentList.Add(!containsDesigner ? SelectedItem : _designer.Component);
				SelectionService.SetSelectedComponents(componentList, SelectionTypes.Replace);
			}
		}

		/// <summary>
		/// Clears only the first highlighted glyph, since selection marks at most one.
		/// </summary>
		internal void ResetAreaSelection()
		{
			if (AreaAdorner?.Adorner?.Glyphs != null)
			{
				foreach (var glyph in AreaAdorner.Adorner.Glyphs.OfType<AreaGlyph>())
				{
					if (glyph.IsSelected)
					{
						glyph.IsSelected = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns whether the chart or its chosen part is selected; with no selection service both
		/// results are false.
		/// </summary>
		internal bool GetSelectionStatus(out bool isLogicalSelection)
		{
			isLogicalSelection = false;
			if (SelectionService == null)
				return false;
			isLogicalSelection = ReferenceEquals(SelectionService.LogicalSelection, Component);
			return SelectionService.GetComponentSelected(Component) || SelectionService.GetComponentSelected(SelectedItem);
		}

		/// <summary>
		/// Selects the chart component and makes it the chosen item.
		/// </summary>
		private void ResetSelection()
		{
			SelectionService.SetSelectedComponents(new IComponent[] { Component });
			SelectedItem = Component;
			BehaviorService.Invalidate();
		}

		#endregion

		#region Handlers
		/// <summary>
		/// Registers this designer's default size with the culture service, when that service is
		/// available, once per type.
		/// </summary>
		static DvChartDesigner()
		{
			DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			designerCultureService?.AddPreferableComponentSize(typeof(DvChartDesigner), new DesignSize(designerCultureService.DvChartDefaultWidth, designerCultureService.DvChartDefaultHeight));
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Invalidate when properties are modified by the Property grid
			BehaviorService.Invalidate();
			base.OnComponentChanged(sender, e);
			// A style change removes the cached rendering objects so the next paint rebuilds them.
			var prop = e.Member as PropertyDescriptor;
			if (prop != null && prop.ComponentType == typeof(StyleDesigner))
			{
				DeleteRenderingObjects();
			}
			var axisDesigner = e.Component as AxisDesigner;
            if (axisDesigner != null)
            {
                // An axis's plot list edited as a List<string> is copied into a new collection; a
                // single empty entry means no plots, e.g. [""] gives an empty collection while
                // ["Plot1"] binds Plot1. A Collection<string> is assigned as it is.
                var plots = e.NewValue as List<string>;
                if (plots != null)
                {
                    if (plots.Count == 1 && string.IsNullOrEmpty(plots[0]))
                        axisDesigner.Component.Plots = new Collection<string>();
                    else
                        axisDesigner.Component.Plots = new Collection<string>(plots);
                }
                else
				{
					var collection = e.NewValue as Collection<string>;
					if (collection != null)
					{
						axisDesigner.Component.Plots = collection;
					}
				}
            }
		}

		/// <summary>
		/// After the defaults, the chart wizard is offered; when it does not open or is not
		/// confirmed, the chart falls back to the inline type selector.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			SetDefault();
			bool wizardOpened = OpenChartWizard();
			if (!wizardOpened)
			{
				ShowChartTypeSelector = true;
			}
		}

		internal void SetDefault()
		{
			using (new ComponentUpdate(Component))
				ReportItem.SetDefault();
		}

		/// <summary>
		/// Range, financial and Gantt templates switch every value encoding of the selected plot to
		/// Complex fields; every other template switches them to Simple. With no selected plot or
		/// no values nothing changes.
		/// </summary>
		private void UpdateEncodingValues(DvChartTemplateType type)
		{
			var plot = SelectedPlot?.Encodings?.Values;
			if (plot == null)
				return;
			switch (type)
			{
				case DvChartTemplateType.RangeArea:
				case DvChartTemplateType.RangeBar:
				case DvChartTemplateType.RangeColumn:
				case DvChartTemplateType.Candlestick:
				case DvChartTemplateType.HighLowClose:
				case DvChartTemplateType.HighLowOpenClose:
				case DvChartTemplateType.Gantt:
					{
						foreach (var designer in plot)
						{
							designer.Type = EncodingField.FieldType.Complex;
						}
						break;
					}
				default:
					{
						foreach (var designer in plot)
						{
							designer.Type = EncodingField.FieldType.Simple;
						}
						break;
					}
			}
		}

		/// <summary>
		/// Captures the legend models before destroying their designers, keeps those whose type the
		/// given plot types still support, and creates one default legend for each supported type
		/// left uncovered. With legends Color and Shape and only a Bar plot, Color is kept and
		/// Shape dropped.
		/// </summary>
		private void UpdateLegends(List<PlotChartType> types)
		{
			var legends = GetLegends();
			RemoveAllLegends();
			var legendTypes = GetSupportLegends(types);
			var legendOptions = legends.Where(by => legendTypes.Contains(by.Type)).ToList();
			var legend = legendTypes.Except(legendOptions.Select(cb => cb.Type).Distinct());
			legendOptions.AddRange(legend.Select(cg =>
			{
				var legendOption = ReportItem.CreateLegend();
				legendOption.Type = cg;
				legendOption.SetDefault();
				return legendOption;
			}));
			AddLegends(legendOptions);
		}

		/// <summary>
		/// Collects each legend type that any given plot type supports, once each; an empty type
		/// list gives no legends.
		/// </summary>
		private List<LegendType> GetSupportLegends(List<PlotChartType> types)
		{
			var supportedLegendTypes = new List<LegendType>();
			foreach (var type in types)
			{
				foreach (var supportPlotType in _supportPlotTypes)
				{
					if (supportPlotType.Value.Contains(type) && !supportedLegendTypes.Contains(supportPlotType.Key))
						supportedLegendTypes.Add(supportPlotType.Key);
				}
			}
			return supportedLegendTypes;
		}

		/// <summary>
		/// Missing pieces are recorded before ApplyTemplate runs, because the template fills the
		/// context with new axes and a plot; only those missing ones get designers added here.
		/// Legends are then recomputed from all plot types, and the plot template event is raised
		/// after the adorner update and repaint.
		/// </summary>
		public void SetTemplate(DvChartTemplateType type)
		{
			Plot plot;
			Axis axisX, axisY;
			bool addAxisX, addAxisY, addPlot;
			TemplateManager.ChartTemplateContext context;
			List<PlotChartType> plotChartTypes;
			using (new ComponentUpdate(Component))
			{
				plot = SelectedPlot?.Component;
				axisX = ReportItem.PlotArea?.Axes?.FirstOrDefault(a => a.Type == AxisType.X && a.Plots.Contains(plot?.Name));
				axisY = ReportItem.PlotArea?.Axes?.FirstOrDefault(a => a.Type == AxisType.Y && a.Plots.Contains(plot?.Name));
				addAxisX = axisX == null;
				addAxisY = axisY == null;
				addPlot = plot == null;
				context = TemplateManager.ApplyTemplate(ReportItem, plot, axisX, axisY, type, this);
				if (addAxisX)
					AddAxis(context.AxisX);
				if (addAxisY)
					AddAxis(context.AxisY);
				if (addPlot)
					AddPlot(context.Plot);
				SetBar(context.BarOption);
				UpdateEncodingValues(type);

				plotChartTypes = ReportItem.Plots.Select(a => a.PlotChartType).ToList();

				UpdateLegends(plotChartTypes);
			}

			// Set visibility
			if (SelectedPlot != null)
				DataAdorner.SetVisibility(SelectedPlot.Component.PlotChartType);

			BehaviorService.Invalidate();

			// Inform subscribers that plot template has changed
			if (_plotTemplateChanged != null)
				_plotTemplateChanged(this, EventArgs.Empty);
		}

		#region Wizard
		/// <summary>
		/// Create smart panel
		/// </summary>
		/// <returns></returns>
		public IWizardNavigator CreateWizard()
		{
			// An explicit target page wins over the selected part; the checks run in this order.
			if (SmartPanelTarget == SmartPanelTargetPage.EncodingActionPage)
				return DvChartSmartPanelBuilder.BuildEncodingActionPanel(this, EncodingType);
			if (SmartPanelTarget == SmartPanelTargetPage.ActionPage)
				return DvChartSmartPanelBuilder.BuildPlotActionPanel(this);
			if (SmartPanelTarget == SmartPanelTargetPage.FiltersPage)
				return DvChartSmartPanelBuilder.BuildFiltersPanel(this);
			switch (SelectedItem)
			{
				case AxisDesigner _:
					return DvChartSmartPanelBuilder.BuildAxisPanel(this);
				case LegendDesigner _:
					return DvChartSmartPanelBuilder.BuildLegendPanel(this);
				case GlobalLegendDesigner _:
					return DvChartSmartPanelBuilder.BuildGlobalLegendPanel(this);
				case PlotDesigner _:
					return DvChartSmartPanelBuilder.BuildPlotPanel(this);
				case HeaderFooterDesigner hfc when hfc.IsHeader:
					return DvChartSmartPanelBuilder.BuildHeaderPanel(this);
				case HeaderFooterDesigner hf when !hf.IsHeader:
					return DvChartSmartPanelBuilder.BuildFooterPanel(this);
				default:
					return DvChartSmartPanelBuilder.BuildAppearancePanel(this);
			}
		}

		/// <summary>
		/// Mode passed as the first CreateWizard parameter.
		/// </summary>
		internal enum ChartWizardMode
		{
			SmartPanel,
			Wizard
		}

		/// <summary>
		/// Create smart panel
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public IWizardNavigator CreateWizard(object[] parameters)
		{
			// The first parameter must be a boxed ChartWizardMode; any other type makes the cast
			// throw. A null or empty array gives the smart panel.
			if (parameters != null && parameters.Length >= 1 && (ChartWizardMode)parameters[0] == ChartWizardMode.Wizard)
				return CreateAdvancedWizard();
			return CreateWizard();
		}

		/// <summary>
		/// Create smart panel
		/// </summary>
		/// <returns></returns>
		private IWizardNavigator CreateAdvancedWizard()
		{
			switch (SelectedItem)
			{
				case AxisDesigner _:
					return DvChartSmartPanelBuilder.BuildAxisPanel(this);
				case LegendDesigner _:
					return DvChartSmartPanelBuilder.BuildLegendPanel(this);
				case GlobalLegendDesigner _:
					return DvChartSmartPanelBuilder.BuildGlobalLegendPanel(this);
				case PlotDesigner _:
					return DvChartSmartPanelBuilder.BuildChartWizardPlotPanel(this);
				case HeaderFooterDesigner hfc when hfc.IsHeader:
					return DvChartSmartPanelBuilder.BuildHeaderPanel(this);
				case HeaderFooterDesigner hf when !hf.IsHeader:
					return DvChartSmartPanelBuilder.BuildFooterPanel(this);
				default:
					return DvChartSmartPanelBuilder.BuildChartWizardAppearancePanel(this);
			}
		}
		#endregion Wizard

		public override DesignerVerbCollection Verbs => _chartVerbs;

		/// <summary>
		/// Shows the designer action UI for this component and takes focus; nothing happens without
		/// that service.
		/// </summary>
		protected override void OpenSmartPanel()
		{
			var service = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			if (service != null)
			{
				service.ShowUI(Component);
				Focus();
			}
		}

		/// <summary>
		/// Returns true only when the wizard dialog closes with OK. It returns false with no host,
		/// a root that is not a PageReport, no UI service, or a report without datasets.
		/// </summary>
		public bool OpenChartWizard()
		{
			var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return false;
			var pageReport = host.RootComponent as PageReport;
			if (pageReport == null)
				return false;
			// The designer's own UI service is preferred, with the standard IUIService as the
			// fallback.
			var uiSrv = (GetService(typeof(CoreUIService)) as CoreUIService) ?? (GetService(typeof(IUIService)) as IUIService);
			if (uiSrv == null)
				return false;

			if (pageReport.Report == null || pageReport.Report.DataSets == null || !pageReport.Report.DataSets.Any())
				return false;
			using (var chartWizard = new ChartWizard(this.ControlGlyph.Component.Site, this))
			{
				chartWizard.StartPosition = FormStartPosition.CenterScreen;
				if (uiSrv.ShowDialog(chartWizard) != DialogResult.OK)
					return false;
			}
			return true;
		}

		public void OpenSelectedComponentSmartPanel()
		{
			OpenSmartPanel();
		}

		protected override void Dispose(bool disposing)
		{
			ReleaseParts();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Disposes the item designer, destroys every part component in the host so their names are
		/// free again, then detaches the selection handler, removes both adorners and unhooks the
		/// plot editor handlers. Runs from Dispose and from Initialize when the designer is
		/// initialized again.
		/// </summary>
		private void ReleaseParts()
		{
			IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			_designer.Dispose();
			if (host != null)
			{
				this.PlotArea.Axes.ForEach(a => host.DestroyComponent(a));
				this.Plots.ForEach(a => host.DestroyComponent(a));
				this.PlotArea.Legends.ForEach(a => host.DestroyComponent(a));

				host.DestroyComponent(this.Header);
				host.DestroyComponent(this.Footer);
				host.DestroyComponent(this.GlobalLegend);
			}
			DetachEvents();
			if (DataAdorner?.Adorner != null)
			{
				RemoveDataAdorner();
			}
			if (AreaAdorner?.Adorner != null)
			{
				RemoveAreaAdorner();
			}
			PlotCollectionEditor.AddedPlot -= OnAddedPlot;
			PlotCollectionEditor.RemovedPlot -= OnRemovedPlot;
			PlotCollectionEditor.SelectedPlotChanged -= OnSelectedPlotChanged;
		}

		/// <summary>
		/// Part sites are named with the chart name as a prefix, so each one is renamed with the
		/// chart; dots in a site name are replaced by underscores before the lookup.
		/// </summary>
		protected internal override void OnRename(string oldName, string newName)
		{
			DesignerHost2 designerHost = DesignerHost as DesignerHost2;
			RenameItem(designerHost, GlobalLegend.Site.Name.Replace(".", "_"), oldName, newName);
			RenameItem(designerHost, Header.Site.Name.Replace(".", "_"), oldName, newName);
			RenameItem(designerHost, Footer.Site.Name.Replace(".", "_"), oldName, newName);
			foreach (LegendDesigner legendDesigner in this.PlotArea.Legends)
				RenameItem(designerHost, legendDesigner.Site.Name.Replace(".", "_"), oldName, newName);
			foreach (AxisDesigner legendDesigner in this.PlotArea.Axes)
				RenameItem(designerHost, legendDesigner.Site.Name.Replace(".", "_"), oldName, newName);
			foreach (PlotDesigner legendDesigner in this.Plots)
				RenameItem(designerHost, legendDesigner.Site.Name.Replace(".", "_"), oldName, newName);
			base.OnRename(oldName, newName);
		}

		/// <summary>
		/// Replaces the oldName prefix with newName: Chart1_Plots0 renamed from Chart1 to Sales
		/// becomes Sales_Plots0. The name must start with oldName. The site is moved to the new key
		/// in the host's table and then given the new name.
		/// </summary>
		private static void RenameItem(DesignerHost2 designerHost, string name, string oldName, string newName)
		{
			string newItemName = newName + name.Substring(oldName.Length);
			object oldItem = designerHost.Sites[name];
			designerHost.Sites.Remove(name);
			designerHost.Sites[newItemName] = oldItem;
			(oldItem as ISite).Name = newItemName;
		}

		/// <summary>
		/// Only when no part or the whole report item is chosen, so a chosen inner part cannot be
		/// saved as a report part.
		/// </summary>
		protected internal override bool CanBeReportPart()
		{
			if (!base.CanBeReportPart())
				return false;

			return SelectedItem == null || ReferenceEquals(SelectedItem, ReportItem);
		}

		/// <summary>
		/// Outside a parent grid, Location and Size are always shown; other properties follow the
		/// base rule.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			if (!IsParentGrid)
			{
				switch (propertyName)
				{
					case nameof(ComponentLocation):
					case nameof(ComponentSize):
						return true;
				}
			}
			return base.IsApplicable(propertyName);
		}

		#endregion Handlers
	}
}
