/*
 * Builds the editing controls for the overlay that the owning list page has selected. The owner
 * list supplies that overlay through its SelectedOverlay property and SelectedOverlayChanged
 * event. Each rebuild produces a vertical stack of typed-value editors, with one editor for each
 * known property that the overlay actually exposes. An Axis editor comes first when present, then
 * the value editor, then the remaining properties in the order the dictionary yields them. The
 * stack is rebuilt whenever the selection or the page's visibility changes, and changing the axis
 * rebinds the value editor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyGrid;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// Represents a page of the smart panel which is responsible for configuring the properties
	/// of the selected overlay.
	/// </summary>
	internal partial class ChartPlotOverlayConfigPage : ChartPageBase
	{
		// Overlay property name                    Localized label of the property
		private readonly Dictionary<string, string> _propertyNameLabels = new Dictionary<string, string>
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
			{ "Intercept", DvChartSmartPanel.OverlayInterceptLabel },
		};

		/// <summary>
		/// Both value properties share one label, and an editor is made only for the ones the
		/// overlay has; if both were found, _overlayValueEditor would keep the later one.
		/// </summary>
		private readonly Dictionary<string, string> _valueNameLabels = new Dictionary<string, string>
		{
			{ "StringValue", DvChartSmartPanel.OverlayValueLabel },
			{ "DoubleValue", DvChartSmartPanel.OverlayValueLabel },
		};

		#region Constructor

		/// <summary>
		/// Subscribes before reading the current selection; with no overlay selected the page stays
		/// empty until a visibility or selection change builds it.
		/// </summary>
		public ChartPlotOverlayConfigPage(DvChartDesigner designer, ChartPlotOverlaysListPage ownerList) : base(designer, false,"OverlayLayout_Panel")
		{
			_ownerList = ownerList;
			_ownerList.SelectedOverlayChanged += OnSelectedOverlayChanged;
			_currentOverlay = ownerList.SelectedOverlay;
			VisibleChanged += OnVisibleChanged;
			if (_currentOverlay != null)
			{
				InitializeComponent();
				return;
			}
		}

		/// <summary>
		/// Rebuilds on every visibility change, both showing and hiding; with no current overlay no
		/// property is found, so an empty stack is added.
		/// </summary>
		private void OnVisibleChanged(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var stackElements = new List<Control>();
			if (_currentOverlay?.GetProperties().Find("Axis", true) != null)
			{
				_axisTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
					DvChartSmartPanel.OverlayAxisLabel,
					_currentOverlay,
					"Axis"
				);
				stackElements.Add(_axisTypeEditor);
				_axisTypeEditor.ValueChanged += AxisTypeChanged;
			}
			CollectionHelper.ForEach(
				_valueNameLabels.Select(a => new { propertyName = a.Key, label = a.Value }),
				  (a) =>
				  {
					  if (_currentOverlay?.GetProperties().Find(a.propertyName, true) != null)
					  {
						  _overlayValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
							  a.label,
							  _currentOverlay,
							  a.propertyName
							  );

						  stackElements.Add(_overlayValueEditor);
					  }
				  }
				  );
			CollectionHelper.ForEach(
				_propertyNameLabels.Select(a => new { propertyName = a.Key, label = a.Value }),
				(a) =>
				{
					if (_currentOverlay?.GetProperties().Find(a.propertyName, true) != null)
					{
						var typeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
							a.label, _currentOverlay, a.propertyName);
						stackElements.Add(typeEditor);
					}
				});

			using(new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(Stack(true, stackElements.ToArray()));
				AutoScroll = true;
			}
			_isInitialized = true;
		}

		/// <summary>
		/// Points the value editor at a fresh ComponentProperty for the current overlay, so it
		/// reflects the overlay's value property after the axis edit.
		/// </summary>
		private void AxisTypeChanged(object sender, System.EventArgs args)
		{
			CollectionHelper.ForEach(
				_valueNameLabels.Select(a => new { propertyName = a.Key, label = a.Value }),
				(a) =>
				{
					if (_currentOverlay?.GetProperties().Find(a.propertyName, true) != null)
					{
						_overlayValueEditor.ComponentProperty = ComponentProperty.Create(_currentOverlay, a.propertyName);
					}
				}
			);
		}


		/// <summary>
		/// Resetting _isInitialized makes the next non-null selection take the initialization
		/// branch.
		/// </summary>
		private void DiscardComponent()
		{
			using(new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
			}
			_isInitialized = false;
		}

		#endregion Constructor

		#region Events

		/// <summary>
		/// Both non-null branches rebuild the whole stack because the set of exposed properties can
		/// differ between overlays; a null selection empties an initialized page, and a null
		/// selection on an uninitialized page does nothing.
		/// </summary>
		private void OnSelectedOverlayChanged(object sender, System.EventArgs e)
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

		#endregion Events

		#region Properties / Public methods

		public override System.Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotOverlayLayoutContext;
			}
		}

		#endregion Properties / Public methods

	}
}
