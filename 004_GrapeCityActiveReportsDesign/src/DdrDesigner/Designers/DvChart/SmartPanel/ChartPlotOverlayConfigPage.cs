/*
 * Lays out a scrollable stack of value editors for the properties of the overlay selected in an
 * owning overlay list page, and rebuilds it when the selection or the page's visibility changes.
 * Each editor is added only if the overlay's designer exposes the named property, so one page
 * serves overlays with different settings. The Axis editor comes first when present, and its
 * ValueChanged handler rebinds the value editor for the newly chosen axis.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DvChartResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart;
using PM = GrapeCity.ActiveReports.PageReportModel;
using WF = System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotOverlayConfigPage : ChartPageBase
	{
		ChartPlotOverlaysListPage _ownerList;
		OverlayDesigner? _currentOverlay;
		TypedValueEditor? _axisTypeEditor;
		TypedValueEditor? _overlayValueEditor;
		bool _isInitialized;
		/// <summary>
		/// Maps designer property names to panel labels; only names found on the current overlay
		/// get an editor.
		/// </summary>
		Dictionary<string, string> _propertyNameLabels = new()
		{
			{ "DetailLevel", DvChartResources.OverlayDetailLevelLabel },
			{ "Field", DvChartResources.OverlayFieldNameLabel },
			{ "AggregateType", DvChartResources.OverlayAggregateTypeLabel },
			{ "LegendLabel", DvChartResources.OverlayLegendLabel },
			{ "Start", DvChartResources.OverlayStartLabel },
			{ "End", DvChartResources.OverlayEndLabel },
			{ "Order", DvChartResources.OverlayOrderLabel },
			{ "Period", DvChartResources.OverlayPeriodLabel },
			{ "ForwardForecastPeriod", DvChartResources.OverlayForwardForecastPeriodLabel },
			{ "BackwardForecastPeriod", DvChartResources.OverlayBackwardForecastPeriodLabel },
			{ "Intercept", DvChartResources.OverlayInterceptLabel },
		};
		/// <summary>
		/// Both value property names share one label; the last editor created from this map is kept
		/// in _overlayValueEditor, which AxisTypeChanged rebinds.
		/// </summary>
		Dictionary<string, string> _valueNameLabels = new()
		{
			{ "StringValue", DvChartResources.OverlayValueLabel },
			{ "DoubleValue", DvChartResources.OverlayValueLabel },
		};

		public ChartPlotOverlayConfigPage(DvChartDesigner chartDesigner, ChartPlotOverlaysListPage ownerList)
			: base(chartDesigner, false, "OverlayLayout_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			VisibleChanged += OnVisibleChanged;
			if (_currentOverlay != null)
			{
				InitializeComponent();
			}
		}

		/// <summary>
		/// Unlike the appearance page, this rebuilds on every visibility change, even with no
		/// overlay selected; in that case no property is found and no editors are added.
		/// </summary>
		private void OnVisibleChanged(object? sender, EventArgs e)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var childControls = new List<WF.Control>();

			// axis
			var designerBase = ((ItemDesignerBase?)_currentOverlay);
			if (designerBase != null && designerBase.GetProperties().Find("Axis", true) != null)
			{
				_axisTypeEditor = new TypedValueEditor(ServiceProvider,
					LayoutStyle.LabelAbove, DvChartResources.OverlayAxisLabel, _currentOverlay!, "Axis");
				childControls.Add(_axisTypeEditor);
				_axisTypeEditor.ValueChanged += AxisTypeChanged;
			}

			// typed overlay properties
			_valueNameLabels.Select(x => (propertyName: x.Key, label: x.Value)).ForEach(x =>
			{
				var designerBase = ((ItemDesignerBase?)_currentOverlay);
				if (designerBase != null && designerBase.GetProperties().Find(x.propertyName, true) != null)
				{
					_overlayValueEditor = new TypedValueEditor(ServiceProvider,
						LayoutStyle.LabelAbove, x.label, _currentOverlay!, x.propertyName);
					childControls.Add(_overlayValueEditor);
				}
			});

			// untyped overlay properties
			_propertyNameLabels.Select(x => (propertyName: x.Key, label: x.Value)).ForEach(x =>
			{
				var designerBase = ((ItemDesignerBase?)_currentOverlay);
				if (designerBase != null && designerBase.GetProperties().Find(x.propertyName, true) != null)
				{
					var overlayEditor = new TypedValueEditor(ServiceProvider,
						LayoutStyle.LabelAbove, x.label, _currentOverlay!, x.propertyName);
					childControls.Add(overlayEditor);
				}
			});

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(Stack(true, childControls.ToArray()));
				AutoScroll = true;
			}

			_isInitialized = true;
		}

		/// <summary>
		/// Rebinds the existing value editor to a fresh ComponentProperty for each value property
		/// the overlay exposes, instead of rebuilding the page.
		/// </summary>
		private void AxisTypeChanged(object? sender, EventArgs e)
		{
			// refresh the value editor for the new axis
			_valueNameLabels.Select(x => (propertyName: x.Key, label: x.Value)).ForEach(x =>
			{
				var designerBase = ((ItemDesignerBase?)_currentOverlay);
				if (designerBase != null && designerBase.GetProperties().Find(x.propertyName, true) != null)
				{
					_overlayValueEditor!.ComponentProperty = ComponentProperty.Create(_currentOverlay!, x.propertyName);
				}
			});
		}

		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
		}

		/// <summary>
		/// A non-null selection rebuilds the stack in both branches; a null selection clears the
		/// page only when it was built.
		/// </summary>
		private void OnSelectedOverlayChanged(object sender, EventArgs e)
		{
			_currentOverlay = _ownerList!.SelectedOverlay;
			if (_currentOverlay != null && !_isInitialized)
			{
				InitializeComponent();
			}
			else if (_currentOverlay != null && _isInitialized)
			{
				InitializeComponent();
			}
			else if (_currentOverlay == null && _isInitialized)
			{
				DiscardComponent();
			}
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotOverlayLayoutContext;
			}
		}
	}
}
