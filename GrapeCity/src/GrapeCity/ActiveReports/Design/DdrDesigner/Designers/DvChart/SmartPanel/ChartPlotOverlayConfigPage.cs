/*
 * Builds a stack of property editors for the overlay currently selected in the owning list page,
 * with one editor for each property that overlay actually exposes. The constructor subscribes to
 * the list's selection event and to this page's own visibility changes. Either event rebuilds the
 * whole editor stack from scratch, and a null selection clears the page. The Axis editor, when
 * present, comes first, followed by the value editor and then the other properties in the order
 * the label tables yield them. Changing the axis rebinds the value editor to the overlay's value
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotOverlayConfigPage : ChartPageBase
	{
		private ChartPlotOverlaysListPage _ownerList;
		private OverlayDesigner _currentOverlay;

		private TypedValueEditor _axisTypeEditor;
		private TypedValueEditor _overlayValueEditor;

		private bool _isInitialized;

		/// <summary>
		/// Maps overlay property names to their display labels; a property gets an editor only when
		/// the overlay's property descriptors contain that name, so one table serves every overlay
		/// type.
		/// </summary>
		private Dictionary<string, string> _propertyNameLabels = new Dictionary<string, string>
		{
			{ "DetailLevel", DvChartSmartPanel.OverlayDetailLevelLabel },
			{ "Field", DvChartSmartPanel.OverlayFieldNameLabel },
			{ "AggregateType", DvChartSmartPanel.OverlayAggregateTypeLabel },
			{ "LegendLabel", DvChartSmartPanel.OverlayLegendLabel },
			{ "Start", DvChartSmartPanel.OverlayStartLabel },
			{ "End", DvChartSmartPanel.OverlayEndLabel },
			{ "Order", DvChartSmartPanel.OverlayOrderLabel },
			{ "Period", DvChartSmartPanel.OverlayPeriodLabel },
			{ "ForwardForecastPeriod", DvChartSmartPanel.OverlayForwardForecastPeriodLabel },
			{ "BackwardForecastPeriod", DvChartSmartPanel.OverlayBackwardForecastPeriodLabel },
			{ "Intercept", DvChartSmartPanel.OverlayInterceptLabel }
		};

		/// <summary>
		/// Both value property names share one label; _overlayValueEditor keeps the last editor
		/// created from this table so AxisTypeChanged can rebind it.
		/// </summary>
		private Dictionary<string, string> _valueNameLabels = new Dictionary<string, string>
		{
			{"StringValue", DvChartSmartPanel.OverlayValueLabel },
			{"DoubleValue", DvChartSmartPanel.OverlayValueLabel }
		};

		public override Guid UserContext => SmartPanelContexts.DvChartPlotOverlayLayoutContext;

		public ChartPlotOverlayConfigPage(DvChartDesigner designer, ChartPlotOverlaysListPage ownerList) :
			base(designer, false, "OverlayLayout_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			// Fires when the page is shown and when it is hidden, and each time the editors are
			// rebuilt.
			this.VisibleChanged += OnVisibleChanged;
			if (_currentOverlay != null)
			{
				InitializeComponent();
			}
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Creates fresh editors on every call and replaces all child controls. With no selected
		/// overlay every null-conditional check fails, so the page ends up with an empty stack but
		/// is still marked initialized.
		/// </summary>
		private void InitializeComponent()
		{
			var childControls = new List<Control>();

			if (_currentOverlay?.GetProperties().Find("Axis", true) != null)
			{
				_axisTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlayAxisLabel, _currentOverlay, "Axis");
				childControls.Add(_axisTypeEditor);
				_axisTypeEditor.ValueChanged += AxisTypeChanged;
			}

			_valueNameLabels.Select(d => new { propertyName = d.Key, label = d.Value }).ToList().ForEach(d =>
			{
				if (_currentOverlay?.GetProperties().Find(d.propertyName, true) != null)
				{
					_overlayValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, d.label, _currentOverlay, d.propertyName);
					childControls.Add(_overlayValueEditor);
				}
			});

			_propertyNameLabels.Select(d => new { propertyName = d.Key, label = d.Value }).ToList().ForEach(d =>
			{
				if (_currentOverlay?.GetProperties().Find(d.propertyName, true) != null)
				{
					var valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, d.label, _currentOverlay, d.propertyName);
					childControls.Add(valueEditor);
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
		/// Gives the stored value editor a newly created ComponentProperty for the value property
		/// the current overlay exposes, leaving the other editors untouched.
		/// </summary>
		void AxisTypeChanged(object sender, EventArgs e)
		{
			_valueNameLabels.Select(d => new { propertyName = d.Key, label = d.Value }).ToList().ForEach(cb =>
			{
				if (_currentOverlay?.GetProperties().Find(cb.propertyName, true) != null)
				{
					_overlayValueEditor.ComponentProperty = ComponentProperty.Create(_currentOverlay, cb.propertyName);
				}
			});
		}

		/// <summary>
		/// Empties the page and resets the flag so the next non-null selection builds editors
		/// again.
		/// </summary>
		private void DiscardComponent()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
		}

		/// <summary>
		/// Both non-null branches rebuild the whole page. A null selection clears it only when
		/// editors exist, so a null selection on an uninitialized page does nothing.
		/// </summary>
		private void OnSelectedOverlayChanged(object sendoer, EventArgs e)
		{
			_currentOverlay = _ownerList.SelectedOverlay;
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
	}
}
