/*
 * Provides the report designer's bullet chart item. It registers the chart's editable properties,
 * turns them into IBulletChart values for the preview drawn on the design surface, validates them,
 * and handles editing on that surface. Property values live in DesignerCustomProperties under the
 * name constants. The IBulletChart getters read them back, evaluating constant expressions and
 * returning fixed values for the rest. BulletChartUI holds the selected item and two data
 * adorners, one above the item for Value and one below for the target, which take dragged data
 * fields and let a label be selected. BulletChartActionList maps menu commands to orientation
 * changes, resetting the selected property and opening the range editor, whose wizard page is
 * chosen through SmartPanelTarget.
 */
namespace GrapeCity.ActiveReports.Dashboard.Design
{
    using Range = GrapeCity.ActiveReports.Rendering.Components.Bullet.Range;
    using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Runtime.InteropServices;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Rdl;
	using GrapeCity.ActiveReports.Rendering.Components.Bullet;
	using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
	using GrapeCity.ActiveReports.Design;
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;
	using GrapeCity.ActiveReports.Design.Tools;
	using GrapeCity.ActiveReports.Rendering;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Drawing.Gdi;
	using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using CommandStatus = GrapeCity.ActiveReports.Design.DdrDesigner.CommandStatus;
	using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;


	/// <summary>
	/// Serves as its own IBulletChart source for the preview rendered in DrawGlyph. Of the extra
	/// runtime interfaces it implements, most members throw NotSupportedException.
	/// </summary>
	[ToolboxBitmap(typeof(Resources),"Resources.BulletToolboxIcon.bmp")]
	[System.Runtime.InteropServices.Guid("CB98665A-1FA1-41f6-B4BC-6805826C4291")]
	[GrapeCity.ActiveReports.Design.Win.Internal.DesignerCategory("Bullet")]
	sealed class BulletChartDesigner : ReportItemDesignerBase, IBulletChart, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IWizardProvider, IValidateable
	{

		/// <summary>
		/// Runs once per type. It registers a preferred initial size that depends on the culture
		/// service's metric setting: 5cm by 1.5cm when metric, otherwise 2in by 0.5in. It then
		/// makes the embedded Resources available.
		/// </summary>
		static BulletChartDesigner()
		{
			// The culture service can be absent from GlobalServices; in that case no preferred
			// size is registered.
			DesignerCultureService cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
				cultureService.AddPreferableComponentSize(typeof(BulletChartDesigner), cultureService.IsMetric ? new DesignSize("5cm", "1.5cm") : new DesignSize("2in", "0.5in"));
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}
	
		/// <summary>
		/// The base initialization must come first, because the action list reads
		/// designer.Component and BulletChartUI's constructor builds adorners and a behavior around
		/// this designer. ControlGlyph and OnComponentChanged both dereference _chartUI, so neither
		/// may be used before this method has run.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			SupportsComposition = true;
			ActionLists.Add(new BulletChartActionList(this));
			_chartUI = new BulletChartUI(this);
		}

		/// <summary>
		/// A dragged object that resolves to a data field is accepted for composition. Every other
		/// object is left to the base designer's rules.
		/// </summary>
		public override CompositionCapabilities CanAccept(object data)
		{
			IDataFieldValueResolver dataFieldValueResolver = data as IDataFieldValueResolver;
			if (dataFieldValueResolver != null)
				if (dataFieldValueResolver.IsDataField())
					return new CompositionCapabilities(true);
			return base.CanAccept(data);
		}

		/// <summary>
		/// While the data adorners are shown, any component change redraws the chart so the Value
		/// and target labels reflect the new expressions.
		/// </summary>
		protected override void OnComponentChanged(object target, ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(target, e);
			if (_chartUI.AreAdornersVisible)
				_chartUI.InvalidateChart();
		}

		/// <summary>
		/// The item can become a report part only when it sits directly in the report body and the
		/// report itself can be a library.
		/// </summary>
		protected internal override bool CanBeReportPart()
		{
			return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
		}
		protected internal override bool IsAllowedInsideReportPart { get; } = true;

		/// <summary>
		/// Returns null for every type, so the bullet chart never hosts child report items.
		/// </summary>
		public override ReportItem Add(Type itemType, DesignPoint parent, DesignSize designSize)
		{
			return null;
		}

		/// <summary>
		/// Each entry binds a property-grid name to a "bullet:" key on the report item. It also
		/// supplies a category, a localized description, an optional default, and the editor and
		/// type converter used in the grid. Interval uses the positive-double converter, while the
		/// other numeric values accept any double.
		/// </summary>
		protected override void AddCustomProperties()
		{

			#region Data

			DesignerCustomProperties.Add(OwnercomponentCol.Create(ValuePropertyName, "bullet:Value", typeof(ExpressionInfo),
				Categories.Data,
				new DescriptionAttribute(Resources.BulletChartValuePropertyDescription),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(TargetValuePropertyName, "bullet:MarkerValue", typeof(ExpressionInfo),
				Categories.Data,
				new DescriptionAttribute(Resources.BulletChartTargetValuePropertyDescription),
				new DefaultValueAttribute(ExpressionInfo.FromString("")),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(MinPropertyName, "bullet:Min", typeof(ExpressionInfo),
				Categories.Data,
				new DescriptionAttribute(Resources.BulletChartMinPropertyDescription),
				new DefaultValueAttribute(ExpressionInfo.FromString("")),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(MaxPropertyName, "bullet:Max", typeof(ExpressionInfo),
				Categories.Data,
				new DescriptionAttribute(Resources.BulletChartMaxPropertyDescription),
				new DefaultValueAttribute(ExpressionInfo.FromString("")),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(IntervalPropertyName, "bullet:Interval", typeof(ExpressionInfo),
				Categories.Data,
				new DescriptionAttribute(Resources.BulletChartIntervalPropertyDescription),
				new DefaultValueAttribute(ExpressionInfo.FromString("")),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(PositiveDoubleExpressionInfoConverter))));

			#endregion

			#region Appearance

			// Enum-valued appearance properties carry ExpressionBaseTypeAttribute, so the enum
			// converter knows which enum (BulletType, MarkerShape, TickMark) the expression stands
			// for.
			DesignerCustomProperties.Add(OwnercomponentCol.Create(BulletTypePropertyName, "bullet:Type", typeof(ExpressionInfo),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartBulletTypePropertyDescription),
				new DefaultValueAttribute("Horizontal"),
				new ExpressionBaseTypeAttribute(typeof(BulletType)),
				new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(TargetShapePropertyName, "bullet:MarkerShape", typeof(ExpressionInfo),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartTargetShapePropertyDescription),
				new DefaultValueAttribute("Line"),
				new ExpressionBaseTypeAttribute(typeof(MarkerShape)),
				new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))));

			DesignerCustomProperties.Add(OwnercomponentCol.Create(BackgroundColorPropertyName, "bullet:BackgroundColor", typeof(ExpressionInfo),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartBackGroundColorPropertyDescription),
				new DefaultValueAttribute("LightGray"),
				new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(ValueColorPropertyName, "bullet:Value.LineColor", typeof(ExpressionInfo),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartValueStylePropertyDescription),
				new DefaultValueAttribute("Black"),
				new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))));
			
			// Style entries wrap a LineProperties or FontProperties object built from a default
			// string, such as "Black, 3pt" for the target marker. They are read back through
			// EvaluateDesignLineStyle and EvaluateDesignTextStyle.
			DesignerCustomProperties.Add(OwnercomponentStyl.Create(TargetValueStylePropertyName, new LineProperties(this.ReportItem, "bullet:MarkerValue", "Black, 3pt"),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartTargetValueStylePropertyDescription)));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(TickMarksPropertyName, "bullet:TickMark", typeof(ExpressionInfo),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartTickMarksPropertyDescription),
				new DefaultValueAttribute("Outside"),
				new ExpressionBaseTypeAttribute(typeof(TickMark)),
				new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))));

			DesignerCustomProperties.Add(OwnercomponentStyl.Create(TicksStylePropertyName, new LineProperties(this.ReportItem, "bullet:Ticks", "LightGray, 1pt"),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartTicksStylePropertyDescription)));

			// Registered as bool, unlike the other entries, because IBulletChart.ShowLabels casts
			// the stored value straight to bool.
			DesignerCustomProperties.Add(OwnercomponentCol.Create(ShowLabelsPropertyName, "bullet:ShowLabels", typeof(bool),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartShowLabelsPropertyDescription),
				new DefaultValueAttribute("True")));
			
			DesignerCustomProperties.Add(OwnercomponentCol.Create(LabelFormatPropertyName, "bullet:LabelFormat", typeof(ExpressionInfo),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartLabelFormatPropertyDescription),
				new DefaultValueAttribute(ExpressionInfo.FromString("")),
				new TypeConverterAttribute(typeof(StringExpressionInfoConverter))));

			DesignerCustomProperties.Add(OwnercomponentStyl.Create(LabelStylePropertyName, new FontProperties(this.ReportItem, "bullet:Labels", "Arial, 10pt, Regular, Black"),
				Categories.Appearance,
				new DescriptionAttribute(Resources.BulletChartLabelStylePropertyDescription)));
			
			#endregion
		}

		/// <summary>
		/// Created lazily on first access and then reused. It is bound to the "bullet:Ranges" list,
		/// with "None, White" as the default for new items. Range1Boundary, Range2Boundary and
		/// IBulletChart.Ranges all read and write through this one list.
		/// </summary>
		internal LstProporty Ranges
		{
			get { return _ranges ?? (_ranges = new LstProporty(this.ReportItem, "bullet:Ranges", "None, White")); }
		}

		/// <summary>
		/// Grid view of the first range's bound value. Reading it when no range exists yields an
		/// empty expression, and writing an empty value removes the range (see SetRangeValue).
		/// </summary>
		[Category("Data")]
		[ShadowProperty(Range1ValuePropertyName, "Gets or sets the bad/satisfactory boundary.")]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(DoubleExpressionInfoConverter))]
		[LocalizedDescription("BulletChartRange1ValuePropertyDescription")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo Range1Boundary
		{
			get { return GetRangeValue(0); }
			set { SetRangeValue(0, value); }
		}

		/// <summary>
		/// Grid view of the second range's bound value, with the same empty-value rules as
		/// Range1Boundary applied to index 1.
		/// </summary>
		[Category("Data")]
		[ShadowProperty(Range2ValuePropertyName, "Gets or sets the satisfactory/good boundary.")]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(DoubleExpressionInfoConverter))]
		[LocalizedDescription("BulletChartRange2ValuePropertyDescription")]
		internal ExpressionInfo Range2Boundary
		{
			get { return GetRangeValue(1); }
			set { SetRangeValue(1, value); }
		}

		/// <summary>
		/// An index past the end of the list yields an empty expression rather than throwing, so
		/// the grid can show both boundaries even when fewer ranges exist.
		/// </summary>
		ExpressionInfo GetRangeValue(int i)
		{
			if (Ranges.Count > i)
				return Ranges[i].BoundValue;
			return ExpressionInfo.FromString(String.Empty);
		}

		/// <summary>
		/// Empty or null value: an index past the end does nothing, the last range is removed, and
		/// any earlier range throws, because removing it would shift later ranges down. Non-empty
		/// value: an existing range is updated in place; otherwise one new range is appended. For
		/// example, with no ranges, setting index 1 creates the first range at position 0, not at
		/// index 1.
		/// </summary>
		void SetRangeValue(int i, ExpressionInfo value)
		{
			if (value == null || ReportItemDesignerBase.IsEmptyExpression(value))
			{
				if (i >= Ranges.Count)
					return;
				if (i == Ranges.Count - 1)
					Ranges.RemoveAt(i);
				else
					throw new InvalidOperationException(Resources.InvalidOrderForRangeDeletionMessage);
			}
			else
				if (i < Ranges.Count)
					Ranges[i].BoundValue = value;
				else
				{
					// Both branches give Ranges.Count, so the new item is always created at the
					// end of the list.
					int pos = i == Ranges.Count ? i : Ranges.Count;
					var range = Ranges.CreateItem(pos);
					range.BoundValue = value;
					Ranges.Add(range);
				}
			// Announces the change with null member and values so listeners refresh. The early
			// return above, taken when clearing a range that doesn't exist, skips this
			// notification.
			if (ComponentChangeService != null)
				ComponentChangeService.OnComponentChanged(this.ReportItem, null, null, null);
		}
		/// <summary>
		/// HomePage is the default. EditRange is set only for the duration of OnEditRange's ShowUI
		/// call, so that CreateWizard opens the range editor.
		/// </summary>
		enum SmartPanelPage { HomePage, EditRange }
		SmartPanelPage SmartPanelTarget;

		/// <summary>
		/// Gives access to the explicit IBulletChart members from within the class, for example
		/// Chart.Min inside EvaluateDesignRange.
		/// </summary>
		private IBulletChart Chart { get { return this; } }
		/// <summary>
		/// Only a constant expression is evaluated, with Horizontal as the fallback inside
		/// EvaluateEnumExpression. Data-bound expressions always draw horizontally at design time.
		/// </summary>
		BulletType IBulletChart.BulletType
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[BulletTypePropertyName].GetValue(Component);
				if (value.IsConstant)
					return (BulletType)EvaluateEnumExpression(value, BulletType.Horizontal);
				return BulletType.Horizontal;
			}
		}
		/// <summary>
		/// A data-bound or missing value has no design-time result, so the preview draws the bar at
		/// 65.
		/// </summary>
		double IBulletChart.Value
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[ValuePropertyName].GetValue(Component);
				if (value != null && value.IsConstant)
					return EvaluateDoubleExpression(value);
				return 65;
			}
		}
		/// <summary>
		/// Always true, so the preview always draws a value bar (65 when the expression isn't
		/// constant).
		/// </summary>
		bool IBulletChart.HasValue
		{
			get { return true; }
		}
		/// <summary>
		/// Unlike Value, an empty target yields null, which means no marker. A non-constant target
		/// is drawn at 50.
		/// </summary>
		double? IBulletChart.MarkerValue
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[TargetValuePropertyName].GetValue(Component);
				if (value == null || IsEmptyExpression(value))
					return null;
				if (value.IsConstant)
					return EvaluateDoubleExpression(value);
				return 50.0d;
			}
		}
		MarkerShape IBulletChart.MarkerShape
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[TargetShapePropertyName].GetValue(Component);
				if (value.IsConstant)
					return (MarkerShape)EvaluateEnumExpression(value, MarkerShape.Line);
				return MarkerShape.Line;
			}
		}
		/// <summary>
		/// The expression is evaluated as a string and converted to a color, with LightGray passed
		/// as the default.
		/// </summary>
		Color IBulletChart.BackgroundColor
		{
			get
			{
				Color defaultColor = Color.LightGray;
				ExpressionInfo temp = (ExpressionInfo)DesignerCustomProperties[BackgroundColorPropertyName].GetValue(Component);
				return DesignerHelpers.Evaluate<string>(Evaluator, temp).ToColor(defaultColor);
			}
		}
		/// <summary>
		/// Same evaluation as BackgroundColor, with Black passed as the default.
		/// </summary>
		Color IBulletChart.ValueColor
		{
			get
			{
				Color defaultColor = Color.Black;
				ExpressionInfo temp = (ExpressionInfo)DesignerCustomProperties[ValueColorPropertyName].GetValue(Component);
				return DesignerHelpers.Evaluate<string>(Evaluator, temp).ToColor(defaultColor);
			}
		}
		LineStyle IBulletChart.MarkerStyle
		{
			get
			{
				LineProperties lineProperties = (LineProperties)DesignerCustomProperties[TargetValueStylePropertyName].GetValue(Component);
				return EvaluateDesignLineStyle(lineProperties);
			}
		}
		/// <summary>
		/// Builds a new collection on every read. Each item is produced by EvaluateDesignRange, so
		/// ranges without a constant bound are spaced evenly between Min and Max.
		/// </summary>
		RangeCollection IBulletChart.Ranges
		{
			get
			{
				RangeCollection result = new RangeCollection();
				for (int i = 0; i < Ranges.Count; i++)
					result.Add(EvaluateDesignRange(i, Ranges));
				return result;
			}
		}
		/// <summary>
		/// Empty means null; a non-constant expression is drawn as 0. Together with Max's 100, this
		/// gives EvaluateDesignRange a span when the bounds are data-bound.
		/// </summary>
		double? IBulletChart.Min
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[MinPropertyName].GetValue(Component);
				if (value == null || IsEmptyExpression(value))
					return null;
				if (value.IsConstant)
					return EvaluateDoubleExpression(value);
				return 0;
			}
		}
		/// <summary>
		/// Empty means null, and a non-constant expression is drawn as 100.
		/// </summary>
		double? IBulletChart.Max
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[MaxPropertyName].GetValue(Component);
				if (value == null || IsEmptyExpression(value))
					return null;
				if (value.IsConstant)
					return EvaluateDoubleExpression(value);
				return 100;
			}
		}
		/// <summary>
		/// Unlike Min and Max, a non-constant interval also gives null, so a data-bound interval
		/// draws the same as an unset one.
		/// </summary>
		double? IBulletChart.Interval
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[IntervalPropertyName].GetValue(Component);
				if (value == null || IsEmptyExpression(value))
					return null;
				if (value.IsConstant)
					return EvaluateDoubleExpression(value);
				return null;
			}
		}
		LineStyle IBulletChart.TickLineStyle
		{
			get
			{
				LineProperties lineProperties = (LineProperties)DesignerCustomProperties[TicksStylePropertyName].GetValue(Component);
				return EvaluateDesignLineStyle(lineProperties);
			}
		}
		TickMark IBulletChart.TickMark
		{
			get
			{
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[TickMarksPropertyName].GetValue(Component);
				if (value.IsConstant)
					return (TickMark)EvaluateEnumExpression(value, TickMark.Outside);
				return TickMark.Outside;
			}
		}
		/// <summary>
		/// Relies on the bool registration in AddCustomProperties; the stored value is cast
		/// directly.
		/// </summary>
		bool IBulletChart.ShowLabels
		{
			get
			{
				return (bool)DesignerCustomProperties[ShowLabelsPropertyName].GetValue(Component);
			}
		}
		/// <summary>
		/// "F0" is the .NET fixed-point format with no decimals. For example, 65.4 is labelled
		/// "65". It is used when the format is empty or data-bound.
		/// </summary>
		string IBulletChart.LabelFormat
		{
			get
			{
				const string defaultFormat = "F0";
				ExpressionInfo value = (ExpressionInfo)DesignerCustomProperties[LabelFormatPropertyName].GetValue(Component);
				if (value == null || IsEmptyExpression(value))
					return defaultFormat;
				if (value.IsConstant)
					return EvaluateStringExpression(value);
				return defaultFormat;
			}
		}
		TextStyle IBulletChart.LabelStyle
		{
			get
			{
				FontProperties fontProperties = (FontProperties)DesignerCustomProperties[LabelStylePropertyName].GetValue(Component);
				return EvaluateDesignTextStyle(fontProperties);
			}
		}

		/// <summary>
		/// Renders the same chart view as the runtime renderer, but into the designer's Graphics.
		/// The Graphics state is saved first and restored in finally, so the scaling and transform
		/// changes never leak to later painting, even if rendering throws.
		/// </summary>
		protected override void DrawGlyph(Graphics graphics, Rectangle cliprect)
		{
			var state = graphics.Save();
			try
			{
				RectangleF clipRect = cliprect;
				// Switches the Graphics to twips and scales clipRect to match, so the view
				// receives bounds in the units the renderer draws in.
				ScaleToTwipsGraphicsAndBound(graphics, ref clipRect);

				// ugly hack for preventing Graphics.RenderingOrigin
				var m = graphics.Transform;
				// Rescales the transform's pixel offset into twips and appends a translation that
				// moves the offset to exactly that value. For example, an OffsetX of 96 at 96 DPI
				// gives dx = 1440; translating by 1440 - 96 = 1344 leaves OffsetX at 1440.
				var dx = m.OffsetX / graphics.DpiX * 1440f;
				var dy = m.OffsetY / graphics.DpiY * 1440f;
				m.Translate(dx - m.OffsetX, dy - m.OffsetY, MatrixOrder.Append);
				graphics.Transform = m;

				// Line breaking and TrueType hinting come from the global configuration, so the
				// preview breaks lines and hints text the way the configuration specifies.
				var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
				var renderersFactory = new DocRenderersFactory(FontsFactory);
				var context = new GraphicsRenderContext(NoTargetDevice.Instance,
					GraphicsCanvasFactory.Create(graphics, FontsFactory, new GraphicsCanvasFactory.CanvasSettings
					{
						LineBreaking = configurationManager.GetLineBreaking(),
						FontHinting = configurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.None
					}), MetricsProvider, renderersFactory, null, null, true, true, true);
				// The renderer is looked up for this designer, and the view is built from it and
				// the twip-scaled clip bounds.
				var renderer = renderersFactory.GetRenderer<IGraphicsRenderer>(this);
				renderer.Render(context, new BulletChartView(this, clipRect));
			}
			finally
			{
				graphics.Restore(state);
			}
		}

		/// <summary>
		/// Delegates to BulletChartUI, which creates the glyph once and keeps it, so every caller
		/// sees the same instance.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get { return _chartUI.ControlGlyph; }
		}

		/// <summary>
		/// A constant bound is used as it stands. Otherwise the range is placed at an even share of
		/// the Min to Max span. For example, Min 0, Max 100 and two ranges give positions 100/3 ≈
		/// 33.3 for i = 0 and 200/3 ≈ 66.7 for i = 1. If Min or Max is null, the span is null and
		/// the position stays 0.
		/// </summary>
		internal Range EvaluateDesignRange(int i, LstProporty ranges)
		{
			RgObject rObject = ranges[i];
			double pos = 0;
			if (rObject.BoundValue != null && rObject.BoundValue.IsConstant)
				pos = EvaluateDoubleExpression(rObject.BoundValue);
			else
			{
				// Subtracting nullable doubles gives null when either side is null, so
				// Chart.Min.Value below is only reached when Min has a value.
				double? rangeLength = this.Chart.Max - this.Chart.Min;
				if (rangeLength.HasValue)
					pos = Chart.Min.Value + ((i + 1) * rangeLength.Value / (ranges.Count + 1));
			}
			return new Range(pos, EvaluateDesignFillStyle(rObject.Backdrop));
		}

		private BulletType GetBulletType()
		{
			return Chart.BulletType;
		}
		/// <summary>
		/// Stores the enum value directly in the custom property. The next read of BulletType
		/// evaluates it again through EvaluateEnumExpression.
		/// </summary>
		private void SetBulletType(BulletType type)
		{
			DesignerCustomProperties[BulletTypePropertyName].SetValue(Component, type);
		}
		/// <summary>
		/// Returns the Value expression's text for the upper adorner. isSelected tells the adorner
		/// whether that property is the current selection, so it can draw the highlight.
		/// </summary>
		private string GetValueLabel(out bool isSelected)
		{
			var prop = DesignerCustomProperties[ValuePropertyName];
			isSelected = prop == _chartUI.SelectedItem;
			var exp = (ExpressionInfo)prop.GetValue(Component);
			return exp != null ? exp.ToString() : null;
		}
		/// <summary>
		/// Returns a one-element array holding the target expression text, or null when the target
		/// is empty so no label is drawn. selectedIndex is 0 when the target property is selected,
		/// otherwise -1.
		/// </summary>
		private string[] GetMarkerValueLabel(out int selectedIndex)
		{
			var prop = DesignerCustomProperties[TargetValuePropertyName];
			selectedIndex = prop == _chartUI.SelectedItem ? 0 : -1;
			var exp = (ExpressionInfo)prop.GetValue(Component);
			return exp != null && !IsEmptyExpression(exp) ? new[] { exp.ToString() } : null;
		}
		private void SetValue(ExpressionInfo value)
		{
			DesignerCustomProperties[ValuePropertyName].SetValue(Component, value);
		}
		private void SetMarkerValue(ExpressionInfo value)
		{
			DesignerCustomProperties[TargetValuePropertyName].SetValue(Component, value);
		}

		/// <summary>
		/// These return the same property objects that OnDelete and the glyphs compare against
		/// SelectedItem, so selecting one of them makes that property the target of Delete.
		/// </summary>
		private OwnercomponentCol GetValueProperty()
		{
			return DesignerCustomProperties[ValuePropertyName];
		}
		private OwnercomponentCol GetMarkerValueProperty()
		{
			return DesignerCustomProperties[TargetValuePropertyName];
		}

		/// <summary>
		/// Property names shown in the grid and used as keys into DesignerCustomProperties.
		/// MinPropertyName and MaxPropertyName map to the "bullet:Min" and "bullet:Max" keys.
		/// </summary>
		internal const string BulletTypePropertyName = "Orientation";
		internal const string ValuePropertyName = "Value";
		internal const string BackgroundColorPropertyName = "BackgroundColor";
		internal const string ValueColorPropertyName = "ValueColor";
		internal const string TargetValuePropertyName = "TargetValue";
		internal const string TargetShapePropertyName = "TargetShape";
		internal const string ValueStylePropertyName = "ValueStyle";
		internal const string TargetValueStylePropertyName = "TargetStyle";
		internal const string MinPropertyName = "WorstValue";
		internal const string MaxPropertyName = "BestValue";
		internal const string IntervalPropertyName = "Interval";
		internal const string TicksStylePropertyName = "TicksStyle";
		internal const string TickMarksPropertyName = "TickMarks";
		internal const string ShowLabelsPropertyName = "ShowLabels";
		internal const string LabelFormatPropertyName = "LabelFormat";
		internal const string LabelStylePropertyName = "LabelStyle";
		internal const string RangesPropertyName = "Ranges";
		internal const string Range1ValuePropertyName = "Range1Boundary";
		internal const string Range2ValuePropertyName = "Range2Boundary";

		/// <summary>
		/// Created in Initialize. _ranges stays null until Ranges is first read.
		/// </summary>
		BulletChartUI _chartUI;
		LstProporty _ranges;

		#region IValidateable Members

		/// <summary>
		/// Collects every problem instead of stopping at the first one. An empty Value is reported
		/// as an error naming the item. Each listed expression is then passed to
		/// CheckIfExpressionIsBad, which receives the result list along with a path such as
		/// "LabelStyle.FontColor" that identifies the expression.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			var result = new List<ValidationEntry>();
			ExpressionInfo expressionInfo = (ExpressionInfo)DesignerCustomProperties[ValuePropertyName].GetValue(Component);
			ReportItem value = Component as ReportItem;
			// This error is only raised when the component is a ReportItem, because the message is
			// built from the item's Name.
			if (value != null && DesignerConstants.IsEmptyExpression(expressionInfo))
			{
				string message = string.Format(Resources.BulletChartValueIsNullOrEmpty, value.Name);
				result.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
			}

			// Style objects are checked one part at a time, each under its own dotted name, so a
			// bad font size and a bad font color appear as separate entries.
			FontProperties labelStyle = (FontProperties)DesignerCustomProperties[LabelStylePropertyName].GetValue(Component);
			DesignerConstants.CheckIfExpressionIsBad(labelStyle.FontColor, result, context, "LabelStyle.FontColor", this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad(labelStyle.FontFamily, result, context, "LabelStyle.FontFamily", this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad(labelStyle.FontSize, result, context, "LabelStyle.FontSize", this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad(labelStyle.FontStyle, result, context, "LabelStyle.FontStyle", this.ReportItem);

			LineProperties style = (LineProperties)DesignerCustomProperties[TargetValueStylePropertyName].GetValue(Component);
			DesignerConstants.CheckIfExpressionIsBad(style.LineColor, result, context, "TargetStyle.LineColor", this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad(style.LineWidth, result, context, "TargetStyle.LineWidth", this.ReportItem);

			LineProperties style1 = (LineProperties)DesignerCustomProperties[TicksStylePropertyName].GetValue(Component);
			DesignerConstants.CheckIfExpressionIsBad(style1.LineColor, result, context, "TicksStyle.LineColor", this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad(style1.LineWidth, result, context, "TicksStyle.LineWidth", this.ReportItem);

			DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[ValueColorPropertyName].GetValue(Component), result, context, ValueColorPropertyName, this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[MaxPropertyName].GetValue(Component), result, context, MaxPropertyName, this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[IntervalPropertyName].GetValue(Component), result, context, IntervalPropertyName, this.ReportItem);
			// The range boundaries go through the Range1Boundary and Range2Boundary getters, so a
			// range that doesn't exist is checked as an empty expression.
			DesignerConstants.CheckIfExpressionIsBad(Range1Boundary, result, context, Range1ValuePropertyName, this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad(Range2Boundary, result, context, Range2ValuePropertyName, this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[TargetValuePropertyName].GetValue(Component), result, context, TargetValuePropertyName, this.ReportItem);

			expressionInfo = (ExpressionInfo)DesignerCustomProperties[ValuePropertyName].GetValue(Component);
			DesignerConstants.CheckIfExpressionIsBad(expressionInfo, result, context, ValuePropertyName, this.ReportItem);
			DesignerConstants.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[MinPropertyName].GetValue(Component), result, context, MinPropertyName, this.ReportItem);

			return result.ToArray();
		}

		#endregion

		#region IServiceProvider Members

		/// <summary>
		/// This designer supplies no services through this interface; every request throws
		/// NotSupportedException.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IRenderComponent Members

		IEnumerable<IRenderComponent> IRenderComponent.RenderComponents
		{
			get { throw new NotSupportedException(); }
		}

		#endregion

		#region IDocumentMapItem Members

		string IDocumentMapItem.Label
		{
			get { throw new NotSupportedException(); }
		}

		#endregion

		#region IReportItem Members

		/// <summary>
		/// Of the IReportItem members, only Name returns a value; every other member throws
		/// NotSupportedException.
		/// </summary>
		void IReportItem.Initialize(IDataScope scope, IPropertyBag propbag)
		{
			throw new NotSupportedException();
		}

		ChangeResult IReportItem.OnClick(IReportItem target, int ptX, int ptY, string reportUrl, MouseButton button)
		{
			throw new NotSupportedException();
		}

		string IReportItem.DataElementName
		{
			get { throw new NotSupportedException(); }
		}

		DataElementOutput IReportItem.DataElementOutput
		{
			get { throw new NotSupportedException(); }
		}

		Length IReportItem.Top
		{
			get { throw new NotSupportedException(); }
		}

		Length IReportItem.Left
		{
			get { throw new NotSupportedException(); }
		}

		Length IReportItem.Width
		{
			get { throw new NotSupportedException(); }
		}

		Length IReportItem.Height
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Returns the designer's own Name.
		/// </summary>
		string IReportItem.Name
		{
			get { return Name; }
		}

		string IReportItem.Bookmark
		{
			get { throw new NotSupportedException(); }
		}

		string IReportItem.ToolTip
		{
			get { throw new NotSupportedException(); }
		}

		int IReportItem.ZIndex
		{
			get { throw new NotSupportedException(); }
		}

		IStyle IReportItem.Style
		{
			get { throw new NotSupportedException(); }
		}

		bool IReportItem.Hidden
		{
			get { throw new NotSupportedException(); }
		}

		IAction IReportItem.Action
		{
			get { throw new NotSupportedException(); }
		}

		string IReportItem.ToggleItem
		{
			get { throw new NotSupportedException(); }
		}

		bool IReportItem.IsDynamicallyHidden
		{
			get { throw new NotSupportedException(); }
		}

		string IReportItem.StyleName
		{
			get { throw new NotSupportedException(); }
		}

		TargetDeviceKind IReportItem.TargetDevice
		{
			get { throw new NotSupportedException(); }
		}

		bool IReportItem.KeepTogether
		{
			get { throw new NotSupportedException(); }
		}

		#endregion

		/// <summary>
		/// Smart-panel and command handlers for the chart. Methods marked with UICommand are bound
		/// to commands by that attribute, and the string argument names the method that reports the
		/// command's state.
		/// </summary>
		private sealed class BulletChartActionList : DesignerActionList
		{
			private readonly BulletChartDesigner _designer;

			public BulletChartActionList(BulletChartDesigner designer)
				: base(designer.Component)
			{
				_designer = designer;
			}

			/// <summary>
			/// General designer actions come first, then the items that InferCommandItems adds for
			/// this list.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// ReSharper disable once UseObjectOrCollectionInitializer
				var collection = new DesignerActionItemCollection();
				foreach (var item in _designer.GetGeneralActionList(this))
					collection.Add(item);

				InferCommandItems(this, collection);

				return collection;
			}

			/// <summary>
			/// Cut and paste are handled here without doing anything and without changing the
			/// selection. Their state comes from UpdateFormattingCommandStatus, like Delete's.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateFormattingCommandStatus")]
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdateFormattingCommandStatus")]
			private CommandStatus OnCutOrPaste(ICollection selection, out ICollection resultSelection)
			{
				resultSelection = null;
				return CommandStatus.NoError;
			}


			/// <summary>
			/// Delete is unsupported while the data adorners are hidden. When they are shown, the
			/// selected property, if any, is reset to its default. When the whole component is
			/// selected instead, nothing is reset and the command still reports NoError.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateFormattingCommandStatus")]
			private CommandStatus OnDelete(ICollection selection, out ICollection resultSelection)
			{
				resultSelection = null;
				if (!_designer._chartUI.AreAdornersVisible)
					return CommandStatus.UnsupportedCommand;
				OwnercomponentCol prop = _designer._chartUI.SelectedItem as OwnercomponentCol;
				if (prop != null)
					prop.ResetValue(_designer.ReportItem);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Both visible and enabled require shown adorners and a selected property, so these
			/// commands appear only while a Value or target label is selected.
			/// </summary>
			private CommandState UpdateFormattingCommandStatus(int cmdid)
			{
				bool propSelected = _designer._chartUI.SelectedItem is OwnercomponentCol;
				bool visibility = _designer._chartUI.AreAdornersVisible && propSelected;
				bool enable = _designer._chartUI.AreAdornersVisible && propSelected;
				return new CommandState(enable, visibility, false);
			}

			/// <summary>
			/// Opens the smart panel on the range editor page. The page is set before ShowUI
			/// because CreateWizard reads it during that call. The finally block puts it back to
			/// HomePage, so later opens, including after an exception, show the home page.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 353,
				null, "Edit Range...", true, false, "")]
			private CommandStatus OnEditRange(ICollection selection, out ICollection resultSelection)
			{
				resultSelection = null;
				DesignerActionUIService ui = null;
				// Without a component, a site or the action UI service, the command silently does
				// nothing and still reports NoError.
				if (Component != null)
				{
					if (Component.Site != null)
						ui = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				if (ui != null)
				{
					try
					{
						_designer.SmartPanelTarget = SmartPanelPage.EditRange;
						ui.ShowUI(Component);
					}
					finally
					{
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}


			/// <summary>
			/// Carries no UICommand attribute; it only returns NoError and changes nothing.
			/// </summary>
			private CommandStatus OnCommandOrientation(ICollection selection, out ICollection resultSelection)
			{
				resultSelection = null;
				return CommandStatus.NoError;
			}


			/// <summary>
			/// The orientation is written only when it differs, so choosing the current orientation
			/// stores nothing.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 354,
				null, "Horizontal", true, false, "UpdateHorizontalCommand")]
			private CommandStatus OnCommandHorizontal(ICollection selection, out ICollection resultSelection)
			{
				resultSelection = null;
				if (_designer.GetBulletType() != BulletType.Horizontal)
					_designer.SetBulletType(BulletType.Horizontal);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 355, null,
				"Vertical", true, false, "UpdateVerticalCommand")]
			private CommandStatus OnCommandVertical(ICollection selection, out ICollection resultSelection)
			{
				resultSelection = null;
				if (_designer.GetBulletType() != BulletType.Vertical)
					_designer.SetBulletType(BulletType.Vertical);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Built from whether the current orientation is horizontal; UpdateVerticalCommand does
			/// the same for vertical.
			/// </summary>
			private CommandState UpdateHorizontalCommand(int cmdid)
			{
				return new CommandState(_designer.GetBulletType() == BulletType.Horizontal);
			}

			private CommandState UpdateVerticalCommand(int cmdid)
			{
				return new CommandState(_designer.GetBulletType() == BulletType.Vertical);
			}
		}
		/// <summary>
		/// Picks the wizard from SmartPanelTarget, which is EditRange only while OnEditRange is
		/// showing the UI.
		/// </summary>
		IWizardNavigator IWizardProvider.CreateWizard()
		{
			if (SmartPanelTarget == SmartPanelPage.EditRange)
				return BulletChartUIWizardFactory.CreateEditRangeWizard(this);
			return BulletChartUIWizardFactory.CreateHomePageWizard(this);
		}

		/// <summary>
		/// Design-surface UI for one chart. It holds the selected item (the component, or the Value
		/// or target property object) and the shared behavior. It also owns two adorner glyphs:
		/// Value, drawn just above the item, and the target, drawn just below it.
		/// </summary>
		private sealed class BulletChartUI : ReportItemBaseUI
		{
			readonly BulletChartBehavior _behavior;
			ChartControlGlyph _controlGlyph;
			object _selectedItem;

			public BulletChartUI(BulletChartDesigner designer)
				: base(designer)
			{
				_behavior = new BulletChartBehavior(this);

				// Both adorner glyphs are created against the behavior built on the line above,
				// because AdornerGlyph passes chartUI.Behavior to its base constructor.
				Adorner.Glyphs.Add(new ValueGlyph(this));
				Adorner.Glyphs.Add(new MarkerGlyph(this));
			}

			private BulletChartDesigner Designer { get { return (BulletChartDesigner)base.Designer; } }

			private BulletChartBehavior Behavior { get { return _behavior; } }

			/// <summary>
			/// The first call creates the glyph and adds it to the default adorner. Every call
			/// returns that same glyph.
			/// </summary>
			public override Glyph ControlGlyph
			{
				// CanMoveGlyph and OnMouseDown compare glyphs with this property, so the instance
				// must stay the same for the lifetime of the UI.
				get
				{
					if (_controlGlyph == null)
					{
						_controlGlyph = new ChartControlGlyph(this);
						Designer.BehaviorService.AddToDefaultAdorner(_controlGlyph);
					}
					else
						return _controlGlyph;
					return _controlGlyph;
				}
			}

			/// <summary>
			/// Hiding the data adorners clears the selection, so Delete and the formatting commands
			/// cannot act on a label that is no longer visible.
			/// </summary>
			protected override void OnRemoveDataAdorner()
			{
				SelectedItem = null;
			}

			/// <summary>
			/// The chart is redrawn only when the value actually changes, so setting the same item
			/// again costs nothing.
			/// </summary>
			public object SelectedItem
			{
				get 
				{ 
					return _selectedItem; 
				}
				set
				{
					if (_selectedItem != value)
					{
						_selectedItem = value;
						InvalidateChart();
					}
				}
			}

			/// <summary>
			/// Handles mouse and drag input for the chart's glyphs. Data fields can be dropped only
			/// on the Value or target adorner, never on the chart body.
			/// </summary>
			private sealed class BulletChartBehavior : NonSurfaceDropBehavior
			{
				private readonly BulletChartUI chartUI;

				public BulletChartBehavior(BulletChartUI chartUI)
				{
					if (chartUI == null)
						throw new ArgumentNullException("chartUI");
					this.chartUI = chartUI;
				}

				/// <summary>
				/// True for the move cursor and the four resize cursors, which mark a hit on the
				/// item's frame rather than its interior.
				/// </summary>
				private static bool IsMoveable(Cursor cursor)
				{
					return cursor == Cursors.SizeAll || cursor == Cursors.SizeNS || cursor == Cursors.SizeWE || cursor == Cursors.SizeNESW || cursor == Cursors.SizeNWSE;
				}

				/// <summary>
				/// Only the chart's body glyph can be moved, and only while the data adorner isn't
				/// among the behavior service's adorners.
				/// </summary>
				public override bool CanMoveGlyph(Glyph g)
				{
					return base.CanMoveGlyph(g) && g == chartUI.ControlGlyph && !chartUI.Designer.BehaviorService.Adorners.Contains(chartUI.Adorner);
				}

				/// <summary>
				/// Mouse presses on other designers go straight to the base behavior. For this
				/// chart, the glyph under the pointer first updates the selection.
				/// </summary>
				public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
				{
					if (!(g.ComponentDesigner is BulletChartDesigner))
						return base.OnMouseDown(g, button, mouseLoc);
					BulletChartUI.IObjectSelector objectSelector = g as BulletChartUI.IObjectSelector;
					if (objectSelector != null)
						objectSelector.SelectObjectAtPoint(mouseLoc);
					// The first click only focuses the item. On later clicks, a press on the
					// resize or move frame hides the data adorners so the item can be dragged, and
					// a press anywhere else shows them.
					if (!g.ComponentDesigner.Focused)
					{
						g.ComponentDesigner.Focus();
					}
					else
					{
						if (IsMoveable(g.GetHitTest(mouseLoc)))
						{
							if (chartUI.AreAdornersVisible)
								chartUI.RemoveDataAdorner();
						}
						else
						{
							if (!chartUI.AreAdornersVisible)
								chartUI.AddDataAdorner();
						}
					}
					return base.OnMouseDown(g, button, mouseLoc);
				}

				/// <summary>
				/// A drop is allowed only while move tracking is active, over an adorner glyph, and
				/// with data that resolves to a data field. In every other case the effect is None.
				/// An accepted drag is stored in DragDrop, which OnDragDrop reads.
				/// </summary>
				public override void OnDragOver(Glyph glyph, DragEventArgs e)
				{
					if (e == null)
						return;
					if (!TrackingInfo.TrackMove || glyph is BulletChartUI.ChartControlGlyph || e.Data == null)
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					DefaultControlBehavior.DragDropInfo dd = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
					if (dd.DataFieldValueResolver == null || !dd.DataFieldValueResolver.IsDataField())
					{
						e.Effect = DragDropEffects.None;
						return;
					}
					DragDrop = dd;
					e.Effect = DragDrop.Effects;
				}
				/// <summary>
				/// A drop that passes these checks and lands on an adorner glyph writes the field.
				/// All other drops go to the base behavior unchanged.
				/// </summary>
				public override void OnDragDrop(Glyph glyph, DragEventArgs e)
				{
					DefaultControlBehavior.DragDropInfo dd = DragDrop;
					if (dd.Dragging && TrackingInfo.TrackMove && !(e == null || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0))
					{
						if (glyph == null || glyph is BulletChartUI.ChartControlGlyph || e.Data == null)
						{
							base.OnDragDrop(glyph, e);
						}
						else
						{
							// The drag info is rebuilt from this event, so DropChartData tests the
							// drop location. Tracking and drag state are then reset before the
							// base handler runs, so no drag state is left behind for the next
							// gesture.
							DragDrop = new DefaultControlBehavior.DragDropInfo(this, glyph, e, false);
							DropChartData();
							TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
							dd = new DefaultControlBehavior.DragDropInfo();
							DragDrop = dd;
							base.OnDragDrop(glyph, e);
						}
					}
					else
						base.OnDragDrop(glyph, e);
				}

				/// <summary>
				/// Every adorner glyph whose bounds contain the drop point receives the field. A
				/// point outside both adorners changes nothing.
				/// </summary>
				private void DropChartData()
				{
					if (DragDrop.DataFieldValueResolver == null || !DragDrop.DataFieldValueResolver.IsDataField())
						return;

					foreach (BulletChartUI.AdornerGlyph g in chartUI.Adorner.Glyphs)
					{
						Rectangle gBounds = g.Bounds;
						if (gBounds.Contains(DragDrop.Location))
							g.AddDataField(DragDrop.DataFieldValueResolver);
					}
				}

			}

			/// <summary>
			/// The chart body's glyph. It uses the shared behavior and selects the whole component
			/// when clicked.
			/// </summary>
			private sealed class ChartControlGlyph : ControlBodyGlyph, IObjectSelector
			{
				readonly BulletChartUI _chartUI;

				public ChartControlGlyph(BulletChartUI chartUI)
					: base(chartUI.Designer.BehaviorService, chartUI.Designer, null)
				{
					_chartUI = chartUI;
				}

				public override Behavior Behavior
				{
					get
					{
						return _chartUI == null ? null : _chartUI.Behavior;
					}
				}

				public override Guid UIContext
				{
					get { return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34aa"); }
				}

				/// <summary>
				/// The chart is painted unless only the selection is being repainted. The base
				/// frame is drawn only while the data adorners are hidden.
				/// </summary>
				public override void Paint(PaintEventArgs pe)
				{
					if (!PaintSelectionOnly(pe))
						_chartUI.Designer.OnItemPaint(pe);

					if (!_chartUI.AreAdornersVisible)
						base.Paint(pe);
				}

				/// <summary>
				/// Any point on the body selects the component itself rather than a property.
				/// </summary>
				public void SelectObjectAtPoint(Point pt)
				{
					_chartUI.SelectedItem = _chartUI.Designer.Component;
				}
			}

			/// <summary>
			/// Base for the Value and target adorners. Each adorner paints its own label strip,
			/// resolves dropped data fields into its property, and maps clicks to a selection.
			/// </summary>
			private abstract class AdornerGlyph : Glyph, IObjectSelector
			{
				readonly BulletChartUI _chartUI;

				public abstract void AddDataField(IDataFieldValueResolver dataField);

				public abstract void SelectObjectAtPoint(Point pt);

				protected AdornerGlyph(BulletChartUI chartUI)
					: base(chartUI.Behavior)
				{
					_chartUI = chartUI;
				}

				protected BulletChartUI ChartUI { get { return _chartUI; } }

				public override Guid UIContext
				{
					get { return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34aa"); }
				}

				public override Control ComponentDesigner { get { return _chartUI.Designer; } }

				public override IComponent Component { get { return _chartUI.Designer.Component; } }

				/// <summary>
				/// Inside the bounds the behavior's cursor is returned, and outside them null.
				/// </summary>
				public override Cursor GetHitTest(Point p)
				{
					return Bounds.Contains(p) ? Behavior.Cursor : null;
				}
			}

			/// <summary>
			/// Adorner for the Value expression, placed directly above the item.
			/// </summary>
			private sealed class ValueGlyph : AdornerGlyph
			{
				private Rectangle itemRect;

				public ValueGlyph(BulletChartUI chartUI)
					: base(chartUI)
				{
				}

				/// <summary>
				/// Draws the frame, then fills the area 2px inside it. If a Value expression
				/// exists, it is drawn as a flat button 2px further in, with the height reduced by
				/// 4, and the caption text fills the rest of the strip.
				/// </summary>
				public override void Paint(PaintEventArgs pe)
				{
					Rectangle bounds = Bounds;

					pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, bounds);
					bounds.Inflate(-2, -2);
					pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, bounds);

					// itemRect is reset on every paint and keeps the label's rectangle for
					// SelectObjectAtPoint. When no label is drawn it stays Empty, so clicks select
					// the component.
					itemRect = Rectangle.Empty;
					bool isSelected;
					string value = ChartUI.Designer.GetValueLabel(out isSelected);
					Rectangle rcAdorner = bounds;
					if (value != null && value.Length > 0)
					{
						// The label width comes from GetItemWidths for the inner width. The
						// caption then starts 1px after the button.
						int[] w = ChartUI.GetItemWidths(bounds.Width, new[] { value });
						int x1 = bounds.Left + 2;
						int y = bounds.Top + 2;
						const int w0 = 4;
						int w1 = w[0];
						int h = bounds.Height - w0;
						var itemRectTemp = itemRect = new Rectangle(x1, y, w1, h);
						ControlPaint.DrawButton(pe.Graphics, itemRectTemp, ButtonState.Flat);
						if (isSelected)
							pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRectTemp);
						itemRectTemp.Inflate(-ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Width, -ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Height);
						pe.Graphics.DrawString(value, ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemRectTemp, ChartUI.HorizontalTextFormat);
						x1 = x1 + w[0] + 1;
						rcAdorner.X = x1;
					}
					// The caption takes the width left after the label, minus 2, and is inset 2px
					// at the top and bottom.
					rcAdorner.Width = bounds.Width - (rcAdorner.Left - bounds.Left);
					rcAdorner.Width -= 2;
					rcAdorner.Y += 2;
					rcAdorner.Height -= 2 + 2;

					pe.Graphics.DrawString(Resources.ValueGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, rcAdorner, ChartUI.TextFormat);
				}

				/// <summary>
				/// A field that resolves to null leaves the current Value unchanged.
				/// </summary>
				public override void AddDataField(IDataFieldValueResolver dataField)
				{
					string relatedDataSet;
					var dataExpression = dataField.ResolveDataFieldValue(ChartUI.Designer.ReportItem, true, true, out relatedDataSet);
					if (dataExpression != null)
						ChartUI.Designer.SetValue(dataExpression);
				}

				/// <summary>
				/// Uses the rectangle from the last paint, so hit testing matches what was last
				/// drawn.
				/// </summary>
				public override void SelectObjectAtPoint(Point pt)
				{
					if (itemRect.Contains(pt))
						ChartUI.SelectedItem = ChartUI.Designer.GetValueProperty();
					else
						ChartUI.SelectedItem = ChartUI.Designer.Component;
				}

				/// <summary>
				/// The adorner strip spans the item's client width and is DataAdornerHeight tall.
				/// The shift below moves it up by its own height, so its bottom edge touches the
				/// item's top.
				/// </summary>
				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;

						Rectangle rectDesignerBounds = DesignerConstants.GetClientRectangle(ChartUI.Designer);
						var rectResult = new Rectangle(rectDesignerBounds.Left,
							rectDesignerBounds.Top, rectDesignerBounds.Width,
							ChartUI.DataAdornerHeight);
						rectResult.Y -= rectResult.Height;
						return rectResult;
					}
				}
			}

			/// <summary>
			/// Adorner for the target value, placed directly below the item. Its labels are laid
			/// out from an array so more than one item could be hit-tested.
			/// </summary>
			private sealed class MarkerGlyph : AdornerGlyph
			{
				/// <summary>
				/// Widths from the last paint, shared with SelectObjectAtPoint. It starts empty, so
				/// no label can be hit before the first paint.
				/// </summary>
				int[] labelWidths;

				public MarkerGlyph(BulletChartUI chartUI)
					: base(chartUI)
				{
					labelWidths = new int[0];
				}

				/// <summary>
				/// Draws the same frame and inner fill as ValueGlyph. Each target label is drawn as
				/// a button 1px apart from the next, and the caption is drawn in the remaining
				/// space.
				/// </summary>
				public override void Paint(PaintEventArgs pe)
				{
					Rectangle bounds = Bounds;
					pe.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, bounds);
					bounds.Inflate(-2, -2);
					pe.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, bounds);

					int itemIndex;
					string[] items = ChartUI.Designer.GetMarkerValueLabel(out itemIndex);
					Rectangle rcAdorner = bounds;
					if (items != null && items.Length != 0)
					{
						labelWidths = ChartUI.GetItemWidths(bounds.Width, items);
						int x1 = bounds.Left + 2;
						int y = bounds.Top + 2;
						const int w0 = 4;
						int h = bounds.Height - w0;
						for (int i = 0; i < labelWidths.Length; i++)
						{
							int w1 = labelWidths[i];

							var itemRect = new Rectangle(x1, y, w1, h);
							ControlPaint.DrawButton(pe.Graphics, itemRect, ButtonState.Flat);
							if (itemIndex == i)
								pe.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);
							itemRect.Inflate(-ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Width, -ReportItemDesignerBase.ReportItemBaseUI.ItemTextPadding.Height);
							pe.Graphics.DrawString(items[i], ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush, itemRect, ChartUI.HorizontalTextFormat);
							x1 = x1 + labelWidths[i] + 1;
						}
						rcAdorner.X = x1;
					}
					// The caption starts after the last label, is inset 2px horizontally on each
					// side, and is shortened by 2px in height.
					rcAdorner.Width = bounds.Width - (rcAdorner.Left - bounds.Left);
					rcAdorner.Height -= 2;
					rcAdorner.X += 2;
					rcAdorner.Width -= 4;
					pe.Graphics.DrawString(Resources.TargetValueGlyphValue, ChartUI.AdornerFont, ChartUI.AdornerTextBrush, rcAdorner, ChartUI.TextFormat);
				}

				/// <summary>
				/// The resolved expression is stored as it is, without a null check, unlike
				/// ValueGlyph.
				/// </summary>
				public override void AddDataField(IDataFieldValueResolver dataField)
				{
					string relatedDataSet;
					ExpressionInfo dataExpression = dataField.ResolveDataFieldValue(ChartUI.Designer.ReportItem, true, true, out relatedDataSet);
					ChartUI.Designer.SetMarkerValue(dataExpression);
				}

				/// <summary>
				/// Repeats the layout that Paint uses (2px inset, then a further 2px, with buttons
				/// 1px apart) so the hit rectangles match the drawn labels. A miss selects the
				/// component.
				/// </summary>
				public override void SelectObjectAtPoint(Point pt)
				{
					Rectangle bounds = Bounds;
					bounds.Inflate(-2, -2);

					int selIndex = -1;
					int x1 = bounds.Left + 2;
					int y = bounds.Top + 2;
					const int w0 = 4;
					int h = bounds.Height - w0;
					for (int i = 0; i < labelWidths.Length; ++i)
					{
						int w1 = labelWidths[i];
						var itemRect = new Rectangle(x1, y, w1, h);
						if (itemRect.Contains(pt))
						{
							selIndex = i;
							break;
						}
						x1 = x1 + labelWidths[i] + 1;
					}

					if (selIndex >= 0)
						ChartUI.SelectedItem = ChartUI.Designer.GetMarkerValueProperty();
					else
						ChartUI.SelectedItem = ChartUI.Designer.Component;
				}

				/// <summary>
				/// Same size as ValueGlyph's strip, but moved down by the item's height so its top
				/// edge touches the item's bottom.
				/// </summary>
				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;

						Rectangle rectDesignerBounds = DesignerConstants.GetClientRectangle(ChartUI.Designer);
						var rectResult = new Rectangle(rectDesignerBounds.Left,
							rectDesignerBounds.Top, rectDesignerBounds.Width,
							ChartUI.DataAdornerHeight);
						rectResult.Y += rectDesignerBounds.Height;
						return rectResult;
					}
				}
			}
		}

	}
}
