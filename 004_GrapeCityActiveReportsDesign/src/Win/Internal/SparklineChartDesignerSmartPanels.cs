/*
 * Defines two smart panels for a sparkline designer. The appearance panel builds editors bound to
 * the designer's report item and stacks them into one container. It shows or hides them by
 * sparkline type and enables or disables the dependent ones from two boolean editors, re-running
 * those rules from the editors' ValueChanged handlers. The data-output panel hosts a nested panel
 * of radio buttons that reads and writes the item's DataElementOutput through a single property
 * binding.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;

/// <summary>
/// Represents a smart panel for Sparkline Appearance category with specific settings.
/// </summary>
internal class SparklineAppearancePanel : SparklinePanelBase
{
	private BoundPropertyEditor _sparklineTypeEditor;
	private BoundPropertyEditor _markerColorEditor;
	private BoundPropertyEditor _lastPointEditor;
	private LineStyleEditor2 _lineStyleEditor;
	private BoundPropertyEditor _baseFillColorEditor;
	private BoundPropertyEditor _maxColumnWidthEditor;
	private BoundPropertyEditor _wallRangeVisible;
	private SparklineRangeLimitsPanel _rangeLimits;
	private RangeBackdropEditor _rangeBackdrop;

	/// <summary>
	/// The container returned by Stack. UpdateStyleEditorVisibility resizes it after toggling
	/// editors.
	/// </summary>
	private Control _layout;

	/// <summary>
	/// Initializes a new instance of the <see cref="SparklineAppearancePanel"/> class with the specified designer.
	/// </summary>
	/// <param name="designer">A designer.</param>
	public SparklineAppearancePanel(SparklineChartDesigner designer)
		: base(designer, "Appearance_Panel")
	{
		// This must run first, because the three update methods dereference the editor fields it
		// assigns.
		InitializeControls();
		// These calls apply the stored property values to the new editors; without them every
		// editor starts visible and enabled whatever the sparkline type is.
		UpdateStyleEditorVisibility();
		UpdateLastPointVisibility();
		UpdateWallRangeVisibility();
	}

	private void InitializeControls()
	{
		_sparklineTypeEditor = new BoundPropertyEditor(ServiceProvider, Resources.SparklineSmartPanelSparklineTypeLabel, Designer.ReportItem, "SparklineType");
		_sparklineTypeEditor.ValueChanged += (_, _) => UpdateStyleEditorVisibility();
		_sparklineTypeEditor.Margin = Padding.Empty;

		_lastPointEditor = new BoundPropertyEditor(ServiceProvider, Resources.SparklineSmartPanelLastPointLabel, Designer.ReportItem, "MarkerVisibility");
		_lastPointEditor.ValueChanged += (_, _) => UpdateLastPointVisibility();
		_lastPointEditor.Margin = Padding.Empty;

		_markerColorEditor = new BoundPropertyEditor(ServiceProvider, Resources.SparklineSmartPanelMarkerColorLabel, Designer.ReportItem, "MarkerColor");
		// Marker colour is indented one step, so its left margin is 1 × Indention, placing it
		// under the last-point editor it depends on.
		_markerColorEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _markerColorEditor.ControlInfo, 1);

		var lineStyleProperty = Designer.DesignerCustomProperties["LineStyle"];
		_lineStyleEditor = new LineStyleEditor2(ServiceProvider, Designer.ReportItem, lineStyleProperty);
		_lineStyleEditor.Margin = Padding.Empty;

		var fillProperty = Designer.DesignerCustomProperties["FillStyle"];
		var fillPropertyValue = fillProperty.GetValue(Designer.ReportItem);
		// The colour sub-property is taken from the FillStyle value's converter, so this editor
		// changes only that colour inside the fill style.
		var colorFillProperty = fillProperty.Converter.GetProperties(fillPropertyValue)[DesignFillStyle.FillColorPropertyName];
		_baseFillColorEditor = new BoundPropertyEditor(ServiceProvider, Resources.FillStyleColor1Label, PropertyBinding2.Create(colorFillProperty, Designer.ReportItem));
		_baseFillColorEditor.Margin = Padding.Empty;
		// This is only the starting state; the constructor's call to UpdateStyleEditorVisibility
		// then sets it to the opposite of "type is Line".
		_baseFillColorEditor.Visible = false;

		_maxColumnWidthEditor = new BoundPropertyEditor(ServiceProvider, Resources.SparklineSmartPanelMaxColumnWidthLabel, Designer.ReportItem, "MaximumColumnWidth");
		_maxColumnWidthEditor.Margin = Padding.Empty;

		_wallRangeVisible = new BoundPropertyEditor(ServiceProvider, Resources.SparklineSmartPanelRangeVisibilityLabel, Designer.ReportItem, "RangeVisibility");
		_wallRangeVisible.ValueChanged += (_, _) => UpdateWallRangeVisibility();
		_wallRangeVisible.Margin = Padding.Empty;

		var rangeProperty = Designer.DesignerCustomProperties["Range"];
		var rangeValue = rangeProperty.GetValue(Designer.ReportItem);
		var rangeSubProperties = rangeProperty.Converter.GetProperties(rangeValue);
		// The range limits and backdrop editors are indented one step, and their margins come from
		// the IServiceProvider overload rather than from a ControlInfo.
		_rangeLimits = new SparklineRangeLimitsPanel(ServiceProvider, Designer.ReportItem, rangeProperty)
		{
			Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, ServiceProvider, 1),
		};

		var backdropProperty = rangeSubProperties[SparklineRange.BackdropPropertyName];
		_rangeBackdrop = new RangeBackdropEditor(ServiceProvider, Designer.ReportItem, backdropProperty)
		{
			Label = Resources.SparklineSmartPanelWallRangeBackdropEditorLabel,
			Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, ServiceProvider, 1),
		};

		_layout = Stack(
			_sparklineTypeEditor,
			_lastPointEditor,
			_markerColorEditor,
			_lineStyleEditor,
			_baseFillColorEditor,
			_maxColumnWidthEditor,
			_wallRangeVisible,
			_rangeLimits,
			_rangeBackdrop);

		// Layout is resumed with performLayout true, so the panel lays out once the stack has been
		// added.
		using (new SuspendLayoutTransaction(this, performLayout: true))
		{
			Controls.Add(_layout);
		}
	}

	private void UpdateStyleEditorVisibility()
	{
		// The type is read from the designer as ISparklineChart rather than from the editor's
		// value.
		var sparklineType = ((ISparklineChart)Designer).SparklineType;

		// Line shows last point, marker colour and line style and hides the fill colour.
		// StackedBar hides all three range controls. Columns and Whiskers are the only types that
		// show maximum column width.
		var isLine = sparklineType == GrapeCity.ActiveReports.Rendering.Components.Sparkline.SparklineType.Line;
		var isStacked = sparklineType == GrapeCity.ActiveReports.Rendering.Components.Sparkline.SparklineType.StackedBar;
		var isColumns = sparklineType == GrapeCity.ActiveReports.Rendering.Components.Sparkline.SparklineType.Columns
			|| sparklineType == GrapeCity.ActiveReports.Rendering.Components.Sparkline.SparklineType.Whiskers;

		_lastPointEditor.Visible = isLine;
		_markerColorEditor.Visible = isLine;
		_lineStyleEditor.Visible = isLine;
		_baseFillColorEditor.Visible = !isLine;

		_maxColumnWidthEditor.Visible = isColumns;

		_wallRangeVisible.Visible = !isStacked;
		_rangeLimits.Visible = !isStacked;
		_rangeBackdrop.Visible = !isStacked;

		// The stack's preferred size is recomputed so that hidden editors leave no gap.
		// BoundsSpecified.Size changes only the size and keeps the location.
		var layoutSize = _layout.GetPreferredSize(_layout.Size);
		_layout.SetBounds(0, 0, layoutSize.Width, layoutSize.Height, BoundsSpecified.Size);
	}

	private void UpdateLastPointVisibility()
	{
		// The MarkerVisibility value is unboxed to bool. The marker colour editor is disabled
		// rather than hidden, so it stays in place when the last point is off.
		_markerColorEditor.Enabled = (bool)_lastPointEditor.Value;
	}

	private void UpdateWallRangeVisibility()
	{
		// RangeVisibility, unboxed to bool, enables or disables both the limits and the backdrop
		// together.
		var newValue = (bool)_wallRangeVisible.Value;
		_rangeLimits.Enabled = newValue;
		_rangeBackdrop.Enabled = newValue;
	}

	/// <summary>
	/// Holds two editors bound to the MinValue and MaxValue sub-properties of the report item's
	/// Range value.
	/// </summary>
	private class SparklineRangeLimitsPanel : FillPanel
	{
		private readonly IServiceProvider _serviceProvider;
		private readonly ReportItem _reportItem;
		private readonly PropertyDescriptor _rangeProperty;

		/// <summary>
		/// Initializes a new instance of the <see cref="SparklineRangeLimitsPanel"/> class with the specified data context.
		/// </summary>
		public SparklineRangeLimitsPanel(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor rangeProperty)
		{
			// Each argument is required; a null throws ArgumentNullException before any child is
			// built.
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
			_reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
			_rangeProperty = rangeProperty ?? throw new ArgumentNullException(nameof(rangeProperty));

			InitializeComponent();
		}

		/// <summary>
		/// The sub-properties are read once, from the Range value current at construction. The
		/// lower editor has a right margin of 3 and the upper a left margin of 3, so they sit 6
		/// pixels apart.
		/// </summary>
		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				Dock = DockStyle.Top;
				var rangeSubProperties = _rangeProperty.Converter.GetProperties(_rangeProperty.GetValue(_reportItem));

				var lowerProperty = rangeSubProperties[SparklineRange.MinValuePropertyName];
				var editorLower = new BoundPropertyEditor(_serviceProvider, 
					Resources.SparklineSmartPanelLowerBoundLabel, 
					PropertyBinding2.Create(lowerProperty, _reportItem))
				{
					Margin = new Padding(0, 0, 3, 0),
				};
				Controls.Add(editorLower);

				var upperProperty = rangeSubProperties[SparklineRange.MaxValuePropertyName];
				var editorUpper = new BoundPropertyEditor(_serviceProvider, 
					Resources.SparklineSmartPanelUpperBoundLabel, 
					PropertyBinding2.Create(upperProperty, _reportItem))
				{
					Margin = new Padding(3, 0, 0, 0),
				};
				Controls.Add(editorUpper);
			}
		}
	}
}

/// <summary>
/// Represents a smart panel for Sparkline Data Output category with specific settings.
/// </summary>
internal sealed class DataOutputPanel : SparklinePanelBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="DataOutputPanel"/> class.
	/// </summary>
	public DataOutputPanel(SparklineChartDesigner designer)
		: base(designer, "DataOutput_Panel")
	{
		InitializeControls();
	}

	/// <summary>
	/// Initializes all controls in this panel.
	/// </summary>
	private void InitializeControls()
	{
		using (new SuspendLayoutTransaction(this))
		{
			// Passing true twice includes both the Auto and the ContentsOnly options.
			var editor = new DataOutputOptionsPanel(ServiceProvider, Designer, true, true);
			using (new SuspendLayoutTransaction(this, performLayout: true))
				Controls.Add(Stack(editor));
		}
	}

	/// <summary>
	/// Represents a common output editor panel with ability to bind Output property.
	/// </summary>
	private sealed class DataOutputOptionsPanel : VerticalStackPanel
	{
		/// <summary>
		/// The binding to DataElementOutput is created before InitializeComponent, because
		/// InitializeComponent reads Output to preselect a button.
		/// </summary>
		public DataOutputOptionsPanel(
			IServiceProvider serviceProvider, 
			SparklineChartDesigner designer, 
			bool hasAutoOption, 
			bool hasContentsOnlyOption)
		{
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
			_designer = designer ?? throw new ArgumentNullException(nameof(designer));

			hasAuto = hasAutoOption;
			_hasContentsOnly = hasContentsOnlyOption;
			elementOutput = PropertyBinding2.Create(_designer.ReportItem, "DataElementOutput");

			InitializeComponent();
		}

		#region Controls

		/// <summary>
		/// The auto and contents-only buttons stay null when their flags are false, which is why
		/// the handler tests them for null.
		/// </summary>
		private RadioButtonEx autoOutputButton;
		private RadioButtonEx yesOutputButton;
		private RadioButtonEx noOutputButton;
		private RadioButtonEx _contentsOnlyButton;
		private BoundPropertyEditor nameEditor;

		#endregion

		private readonly IServiceProvider _serviceProvider;
		private readonly SparklineChartDesigner _designer;
		private readonly PropertyBinding2 elementOutput;
		private readonly bool hasAuto;
		private readonly bool _hasContentsOnly;

		/// <summary>
		/// Reads and writes go straight through the binding, so the report item holds the only copy
		/// of the value.
		/// </summary>
		private DataElementOutput Output
		{
			get => (DataElementOutput)elementOutput.GetValue();
			set => elementOutput.SetValue(value);
		}

		/// <summary>
		/// Each button starts checked only if its value equals the current Output. When
		/// _hasContentsOnly is false, the early return skips that last button.
		/// </summary>
		private void InitializeComponent()
		{
			using (new SuspendLayoutTransaction(this))
			{
				// Name
				nameEditor = new BoundPropertyEditor(_serviceProvider, Resources.ElementNameCaption,
					_designer.ReportItem, "DataElementName");
				nameEditor.Dock = DockStyle.Top;
				Controls.Add(nameEditor);

				var outputLabel = new LabelEx(_serviceProvider, null);
				outputLabel.Text = Resources.OutputCaption;
				outputLabel.Dock = DockStyle.Top;
				Controls.Add(outputLabel);

				if (hasAuto)
				{
					autoOutputButton = new RadioButtonEx(_serviceProvider);
					autoOutputButton.Text = Resources.AutoLabel;
					autoOutputButton.Checked = Output == DataElementOutput.Auto;
					autoOutputButton.CheckedChanged += OutputChangedHandler;
					autoOutputButton.Margin = Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty,
						autoOutputButton.ControlInfo, 1);
					autoOutputButton.Dock = DockStyle.Top;
					Controls.Add(autoOutputButton);
				}

				yesOutputButton = new RadioButtonEx(_serviceProvider);
				yesOutputButton.Text = Resources.YesLabel;
				yesOutputButton.Checked = Output == DataElementOutput.Output;
				yesOutputButton.CheckedChanged += OutputChangedHandler;
				yesOutputButton.Margin = Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty,
					yesOutputButton.ControlInfo, 1);
				yesOutputButton.Dock = DockStyle.Top;
				Controls.Add(yesOutputButton);

				noOutputButton = new RadioButtonEx(_serviceProvider);
				noOutputButton.Text = Resources.NoLabel;
				noOutputButton.Checked = Output == DataElementOutput.NoOutput;
				noOutputButton.CheckedChanged += OutputChangedHandler;
				noOutputButton.Margin = Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty,
					noOutputButton.ControlInfo, 1);
				noOutputButton.Dock = DockStyle.Top;
				Controls.Add(noOutputButton);

				if (!_hasContentsOnly)
					return;

				_contentsOnlyButton = new RadioButtonEx(_serviceProvider);
				_contentsOnlyButton.Text = Resources.ContentOnlyButton;
				_contentsOnlyButton.Checked = Output == DataElementOutput.ContentsOnly;
				_contentsOnlyButton.CheckedChanged += OutputChangedHandler;
				_contentsOnlyButton.Margin = Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty,
					_contentsOnlyButton.ControlInfo, 1);
				_contentsOnlyButton.Indentions = 1;
				_contentsOnlyButton.Dock = DockStyle.Top;
				Controls.Add(_contentsOnlyButton);
			}
		}

		/// <summary>
		/// The same handler is attached to every button and rebuilds the value from whichever
		/// button is checked, testing in the order Yes, No, Auto, ContentsOnly. If none is checked,
		/// Output is left unchanged.
		/// </summary>
		private void OutputChangedHandler(object sender, EventArgs e)
		{
			if (yesOutputButton.Checked)
			{
				Output = DataElementOutput.Output;
			}
			else if (noOutputButton.Checked)
			{
				Output = DataElementOutput.NoOutput;
			}
			else if (autoOutputButton != null && autoOutputButton.Checked)
			{
				Output = DataElementOutput.Auto;
			}
			else if (_contentsOnlyButton != null && _contentsOnlyButton.Checked)
			{
				Output = DataElementOutput.ContentsOnly;
			}
		}
	}
}
