/*
 * Provides design-time support for a bullet chart report item. It registers the chart's editable
 * settings as custom property descriptors stored under "bullet:" keys on the report item, and
 * implements IBulletChart by turning those expressions into preview values, so the chart glyph can
 * be rendered. Constant expressions are evaluated; non-constant ones are replaced by fixed
 * fallbacks. The nested BulletChartUI adds two adorner strips, one above the chart for Value and
 * one below it for TargetValue, and handles clicks on them and data-field drops onto them. The
 * nested action list handles the orientation, range-editing, delete and cut/paste commands. Up to
 * two range boundaries live in a lazily created range collection, and Validate gathers an error
 * for an empty Value plus checks of the other expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    using FontProperties = GrapeCity.ActiveReports.Design.Win.Internal.FontProperties;
    using ColorTypeEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor;
    using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
    using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
    using Resources = GrapeCity.ActiveReports.Design.Resources;
	using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	using Range = GrapeCity.ActiveReports.Rendering.Components.Bullet.Range;
	/// <summary>
	/// The designer is also the chart's data source for rendering: the explicit IBulletChart
	/// members below supply the values, while the runtime IReportItem, IRenderComponent,
	/// IDocumentMapItem and IServiceProvider members throw, except Name.
	/// </summary>
	[
		Guid("CB98665A-1FA1-41f6-B4BC-6805826C4291"),
		ToolboxBitmap(typeof(Resources.Dashboard.Resources),"Resources.BulletToolboxIcon.bmp"),
		ControlName("Bullet"),
	]
	internal sealed class BulletChartDesigner : 
		ReportItemDesignerBase, 
		IBulletChart,
		IReportItem,
		IRenderComponent,
		IServiceProvider,
		IDocumentMapItem,
		IWizardProvider,
		GrapeCity.ActiveReports.PageReportModel.IValidateable
	{
		/// <summary>
		/// A static constructor runs once, before the type is first used, so the preferred size and
		/// the embedded resources are registered once for all chart instances.
		/// </summary>
		static BulletChartDesigner()
		{
			// The global service lookup can return null. In that case no preferred size is
			// registered and the surface falls back to whatever size it uses by default.
			var service = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			// Sets the default drop size in metric or imperial units, depending on the designer
			// culture.
			if(service != null)
				service.AddPreferableComponentSize(
				typeof(BulletChartDesigner),
				service.IsMetric
				? new DesignSize("5cm", "1.5cm")
				: new DesignSize("2in", "0.5in"));
			// This runs even when the culture service was not found.
			Tools.EmbeddedResourceManager.InjectTo(typeof(Resources.Dashboard.Resources));
		}

		public BulletChartDesigner()
		{
		}

		/// <summary>
		/// base.Initialize must run first, because the action list and the UI built here read
		/// Component and ReportItem from the base designer.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			SupportsComposition = true;
			ActionLists.Add(new BulletChartActionList(this));

			// _chartUI only exists after this line, so OnComponentChanged, ControlGlyph and the
			// action-list commands, which all dereference it, require Initialize to have run. Its
			// constructor builds the drag behavior and both adorner glyphs.
			_chartUI = new BulletChartUI(this);
		}

		public override CompositionCapabilities CanAccept(object o)
		{
			// Accepts dropped data fields directly on the chart. Other objects are decided by the
			// base designer.
			if (o is IDataFieldValueResolver resolver)
			{
				// A resolver that is not a data field is not rejected here. It falls through to
				// the base designer's decision below.
				if (resolver.IsDataField())
				{
					return new CompositionCapabilities(true);
				}
			}

			return base.CanAccept(o);
		}

		/// <summary>
		/// An auto-property initializer sets this once. Whether the chart can actually become a
		/// report part is decided separately by CanBeReportPart.
		/// </summary>
		protected internal override bool IsAllowedInsideReportPart { get; } = true;

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs cce)
		{
			// The base handling finishes before the adorner preview is invalidated.
			base.OnComponentChanged(sender, cce);

			// Repaints the adorner preview only while it is shown.
			if (_chartUI.AreAdornersVisible)
				_chartUI.InvalidateChart();
		}

		protected internal override bool CanBeReportPart()
		{
			// Only a chart placed directly in the body, in a report that can act as a library, can
			// be a report part.
			return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
		}

		public override ReportItem Add(Type type, DesignPoint point, DesignSize size)
		{
			// The chart holds no child report items, so adding one always returns null.
			return null;
		}

		/// <summary>
		/// Each descriptor maps a designer-side property name (the constants at the end of the
		/// class) to a "bullet:" key on the report item, together with a category, a localized
		/// description, an editor and a converter. The names shown in the grid differ from the
		/// keys: Min appears as WorstValue, Max as BestValue, the target as TargetValue over
		/// bullet:MarkerValue, and orientation as Orientation over bullet:Type.
		/// </summary>
		protected override void AddCustomProperties()
		{
			// Value is the only expression property here that declares no default value. Validate
			// reports an error when it is empty.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(ValuePropertyName,
				"bullet:Value", typeof(ExpressionInfo),
				new Attribute[] {Categories.Data,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartValuePropertyDescription),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))}));

			// The default is an empty expression, and the MarkerValue getter treats empty as "no
			// marker".
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(TargetValuePropertyName,
				"bullet:MarkerValue", typeof(ExpressionInfo),
				new Attribute[] {Categories.Data,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartTargetValuePropertyDescription),
				new DefaultValueAttribute((ExpressionInfo)""),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))}));

			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(MinPropertyName,
				"bullet:Min", typeof(ExpressionInfo),
				new Attribute[] {Categories.Data,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartMinPropertyDescription),
				new DefaultValueAttribute((ExpressionInfo)""),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))}));

			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(MaxPropertyName,
				"bullet:Max", typeof(ExpressionInfo),
				new Attribute[] {Categories.Data,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartMaxPropertyDescription),
				new DefaultValueAttribute((ExpressionInfo)""),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(DoubleExpressionInfoConverter))}));

			// Interval uses the positive-number converter, while Value, TargetValue, Min and Max
			// use the plain double converter.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(IntervalPropertyName,
				"bullet:Interval", typeof(ExpressionInfo),
				new Attribute[] {Categories.Data,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartIntervalPropertyDescription),
				new DefaultValueAttribute((ExpressionInfo)""),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(PositiveDoubleExpressionInfoConverter))}));

			// The enum type is attached through ExpressionBaseTypeAttribute, so the enum converter
			// can offer the BulletType values. The "Horizontal" default matches the fallback used
			// by the BulletType getter.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(BulletTypePropertyName,
				"bullet:Type", typeof(ExpressionInfo),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartBulletTypePropertyDescription),
				new DefaultValueAttribute("Horizontal"),
				new ExpressionBaseTypeAttribute(typeof(BulletType)),
				new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))}));

			// The "Line" default matches the MarkerShape getter's fallback for non-constant
			// expressions.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(TargetShapePropertyName,
				"bullet:MarkerShape", typeof(ExpressionInfo),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartTargetShapePropertyDescription),
				new DefaultValueAttribute("Line"),
				new ExpressionBaseTypeAttribute(typeof(MarkerShape)),
				new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))}));

			// The "LightGray" default is the same color the BackgroundColor getter passes to
			// ToColor as its fallback.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(BackgroundColorPropertyName,
				"bullet:BackgroundColor", typeof(ExpressionInfo),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(
					Resources.Dashboard.Resources.BulletChartBackGroundColorPropertyDescription),
				new DefaultValueAttribute("LightGray"),
				new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))}));

			// The value bar color is stored under the bullet:Value.LineColor key, and its "Black"
			// default matches the ValueColor getter's fallback.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(ValueColorPropertyName,
				"bullet:Value.LineColor", typeof(ExpressionInfo),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartValueStylePropertyDescription),
				new DefaultValueAttribute("Black"),
				new EditorAttribute(typeof(ColorTypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(ColorExpressionInfoConverter))}));

			// A composite descriptor: LineProperties reads a color and a width under the
			// bullet:MarkerValue prefix, defaulting to "Black, 3pt". Validate checks these two
			// parts as TargetStyle.LineColor and TargetStyle.LineWidth.
			DesignerCustomProperties.Add(FieldPropertyDescriptor.Create(TargetValueStylePropertyName,
				new LineProperties(ReportItem, "bullet:MarkerValue", "Black, 3pt"),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartTargetValueStylePropertyDescription)}));

			// The "Outside" default matches the TickMark getter's fallback.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(TickMarksPropertyName,
				"bullet:TickMark", typeof(ExpressionInfo),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartTickMarksPropertyDescription),
				new DefaultValueAttribute("Outside"),
				new ExpressionBaseTypeAttribute(typeof(TickMark)),
				new TypeConverterAttribute(typeof(EnumExpressionInfoConverter))}));

			// Tick lines default to "LightGray, 1pt" and are read as a LineStyle by TickLineStyle.
			DesignerCustomProperties.Add(FieldPropertyDescriptor.Create(TicksStylePropertyName,
				new LineProperties(ReportItem, "bullet:Ticks", "LightGray, 1pt"),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartTicksStylePropertyDescription)}));

			// This is typed bool rather than ExpressionInfo, so the ShowLabels getter unboxes it
			// directly with no expression evaluation. The default is given as the string "True".
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(ShowLabelsPropertyName,
				"bullet:ShowLabels", typeof(bool),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartShowLabelsPropertyDescription),
				new DefaultValueAttribute("True")}));

			// An empty format is kept as the default, and the LabelFormat getter substitutes "F0"
			// for it.
			DesignerCustomProperties.Add(CustomPropertyDescriptor.Create(LabelFormatPropertyName,
				"bullet:LabelFormat", typeof(ExpressionInfo),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartLabelFormatPropertyDescription),
				new DefaultValueAttribute((ExpressionInfo)""),
				new TypeConverterAttribute(typeof(StringExpressionInfoConverter))}));

			// FontProperties exposes the font color, family, size and style under bullet:Labels.
			// Validate checks each of the four parts separately.
			DesignerCustomProperties.Add(FieldPropertyDescriptor.Create(LabelStylePropertyName,
				new FontProperties(ReportItem, "bullet:Labels", "Arial, 10pt, Regular, Black"),
				new Attribute[] {Categories.Appearance,
				new DescriptionAttribute(Resources.Dashboard.Resources.BulletChartLabelStylePropertyDescription)}));
		}

		#region Ranges
		private DesignRangeCollection _ranges;
		/// <summary>
		/// Ranges is stored under bullet:Ranges, with "None, White" passed as the item default.
		/// Index 0 backs Range1Boundary and index 1 backs Range2Boundary.
		/// </summary>
		internal DesignRangeCollection Ranges
		{
			get
			{
				// Created lazily because ReportItem is only available after Initialize.
				return _ranges ?? (_ranges = new DesignRangeCollection(
					ReportItem, "bullet:Ranges", "None, White"));
			}
		}

		/// <summary>
		/// Range1Boundary is shown in the grid under Data. Reading it never fails, but writing it
		/// may add or remove a range through SetRangeValue.
		/// </summary>
		[
			Category("Data"),
			ShadowProperty("Range1Boundary",
				"Gets or sets the bad/satisfactory boundary."),
			Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(DoubleExpressionInfoConverter)),
			LocalizedDescription(
			  "BulletChartRange1ValuePropertyDescription"),
		]
		internal ExpressionInfo Range1Boundary
		{
			get { return GetRangeValue(0); }
			set { SetRangeValue(0, value); }
		}

		[
			Category("Data"),
			ShadowProperty("Range2Boundary",
				"Gets or sets the satisfactory/good boundary."),
			Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(DoubleExpressionInfoConverter)),
			LocalizedDescription(
			  "BulletChartRange2ValuePropertyDescription"),
		]
		internal ExpressionInfo Range2Boundary
		{
			get { return GetRangeValue(1); }
			set { SetRangeValue(1, value); }
		}

		/// <summary>
		/// A missing range reads as an empty expression rather than null, so the grid and Validate
		/// see an empty value. For example, with one range defined, Range2Boundary (index 1)
		/// returns an empty expression.
		/// </summary>
		private ExpressionInfo GetRangeValue(int index)
		{
			if (Ranges.Count > index)
				return Ranges[index].BoundValue;
			return ExpressionInfo.FromString(string.Empty);
		}

		private void SetRangeValue(int index, ExpressionInfo value)
		{
			// Both null and an empty expression are treated as a request to delete the range at
			// this index.
			if (value == null || IsEmptyExpression(value))
			{
				// Clearing a range that does not exist is a no-op.
				if (index >= Ranges.Count)
					return;

				// Only the last range may be cleared. Clearing an earlier one throws, so the
				// remaining range boundaries never shift to a different index.
				if (index == Ranges.Count - 1)
					Ranges.RemoveAt(index);
				else
					throw new InvalidOperationException(
						Resources.Dashboard.Resources.InvalidOrderForRangeDeletionMessage);
			}
			else
			{
				// Only the boundary of an existing range changes. Its backdrop is left as it was.
				if (index < Ranges.Count)
					Ranges[index].BoundValue = value;
				else
				{
					// Both branches give Ranges.Count, so a value set past the end is appended at
					// the next free index rather than at the requested index. For example, setting
					// Range2Boundary while no ranges exist creates the item at index 0.
					int newItemIndex = (index == Ranges.Count) ? index : Ranges.Count;
					// The item gets its boundary before Add, so it enters the collection fully
					// set. For example, with no ranges, setting Range1Boundary to 30 and then
					// Range2Boundary to 70 yields ranges at indexes 0 and 1. Clearing
					// Range1Boundary after that throws, while clearing Range2Boundary removes
					// index 1.
					DesignRangeItem item = Ranges.CreateItem(newItemIndex);
					item.BoundValue = value;
					Ranges.Add(item);
				}
			}

			// Raised after every change, including removal, so the designer refreshes and the
			// change is recorded.
			if (ComponentChangeService != null)
				ComponentChangeService.OnComponentChanged(ReportItem, null, null, null);
		}
		#endregion

		#region IBulletChart Members
		/// <summary>
		/// Returns this object typed as the interface, so the explicitly implemented IBulletChart
		/// members can be read from inside the class, as EvaluateDesignRange does with Min and Max.
		/// </summary>
		private IBulletChart Chart
		{
			get { return this; }
		}

		BulletType IBulletChart.BulletType
		{
			get
			{
				// The expression is read from the Orientation descriptor. Horizontal is passed to
				// EvaluateEnumExpression as its default.
				var bulletType = (ExpressionInfo)DesignerCustomProperties[BulletTypePropertyName].GetValue(Component);
				// Non-constant expressions cannot be evaluated at design time, so the preview
				// falls back to Horizontal.
				if (bulletType.IsConstant)
					return (BulletType)EvaluateEnumExpression(bulletType, BulletType.Horizontal);
				else
					return BulletType.Horizontal;
			}
		}

		double IBulletChart.Value
		{
			get
			{
				// For example, a constant 80 previews as 80, while an expression that reads a
				// field previews as 65.
				var valueExpression = (ExpressionInfo)DesignerCustomProperties[ValuePropertyName].GetValue(Component);
				if (valueExpression != null)
				{
					if (valueExpression.IsConstant)
						return EvaluateDoubleExpression(valueExpression);
				}

				// Preview value used when Value is null or not a constant.
				return 65d;
			}
		}

		bool IBulletChart.HasValue
		{
			// The design preview always draws a value bar, even when Value is empty.
			get { return true; }
		}

		double? IBulletChart.MarkerValue
		{
			get
			{
				var markerValueExpression = (ExpressionInfo)DesignerCustomProperties[TargetValuePropertyName].GetValue(Component);
				// An empty target means no marker is drawn. A non-constant target previews at 50.
				if (markerValueExpression == null || IsEmptyExpression(markerValueExpression))
					return null;

				// For example, a constant 90 places the marker at 90, while a field expression
				// places it at 50.
				if (markerValueExpression.IsConstant)
					return EvaluateDoubleExpression(markerValueExpression);

				return 50d;
			}
		}

		MarkerShape IBulletChart.MarkerShape
		{
			get
			{
				var markerShape = (ExpressionInfo)DesignerCustomProperties[TargetShapePropertyName].GetValue(Component);
				if (markerShape.IsConstant)
					return (MarkerShape)EvaluateEnumExpression(markerShape, MarkerShape.Line);
				else
					return MarkerShape.Line;
			}
		}

		/// <summary>
		/// Colors are evaluated through the designer's Evaluator without an IsConstant check. The
		/// resulting string goes to ToColor with LightGray passed as the fallback.
		/// </summary>
		Color IBulletChart.BackgroundColor
		{
			get
			{
				var defaultColor = System.Drawing.Color.LightGray;
				var colorExp = (ExpressionInfo)DesignerCustomProperties[BackgroundColorPropertyName].GetValue(Component);
				return ReportDesignHelpers.Evaluate<string>(Evaluator, colorExp).ToColor(defaultColor);
			}
		}

		/// <summary>
		/// Evaluated the same way as BackgroundColor, with Black as the fallback.
		/// </summary>
		Color IBulletChart.ValueColor
		{
			get
			{
				var defaultColor = System.Drawing.Color.Black;
				var colorExp = (ExpressionInfo)DesignerCustomProperties[ValueColorPropertyName].GetValue(Component);
				return ReportDesignHelpers.Evaluate<string>(Evaluator, colorExp).ToColor(defaultColor);
			}
		}

		/// <summary>
		/// Reads the TargetStyle composite (line color and width) and evaluates it into the
		/// renderer's LineStyle.
		/// </summary>
		LineStyle IBulletChart.MarkerStyle
		{
			get
			{
				var lineDescriptor = (LineProperties)DesignerCustomProperties[TargetValueStylePropertyName].GetValue(Component);
				return EvaluateDesignLineStyle(lineDescriptor);
			}
		}

		/// <summary>
		/// A new RangeCollection is built on every read, holding one Range per design range in
		/// index order, so the preview always reflects the current boundaries and backdrops.
		/// </summary>
		RangeCollection IBulletChart.Ranges
		{
			get
			{
				var ranges = new RangeCollection();
				for (int i = 0; i < Ranges.Count; i++)
				{
					ranges.Add(EvaluateDesignRange(i, Ranges));
				}
				return ranges;
			}
		}

		double? IBulletChart.Min
		{
			get
			{
				var minExpression = (ExpressionInfo)DesignerCustomProperties[MinPropertyName].GetValue(Component);
				// An empty Min returns null. A non-constant Min previews as 0. Max and Interval
				// below follow the same pattern, with 100 and null as their fallbacks.
				if (minExpression == null || IsEmptyExpression(minExpression))
					return null;

				if (minExpression.IsConstant)
					return EvaluateDoubleExpression(minExpression);

				return 0d;
			}
		}

		double? IBulletChart.Max
		{
			get
			{
				var maxExpression = (ExpressionInfo)DesignerCustomProperties[MaxPropertyName].GetValue(Component);
				if (maxExpression == null || IsEmptyExpression(maxExpression))
					return null;

				if (maxExpression.IsConstant)
					return EvaluateDoubleExpression(maxExpression);

				return 100d;
			}
		}

		double? IBulletChart.Interval
		{
			get
			{
				var intervalExpression = (ExpressionInfo)DesignerCustomProperties[IntervalPropertyName].GetValue(Component);
				if (intervalExpression == null || IsEmptyExpression(intervalExpression))
					return null;

				if (intervalExpression.IsConstant)
					return EvaluateDoubleExpression(intervalExpression);

				return null;
			}
		}

		/// <summary>
		/// Reads the TicksStyle composite and evaluates it the same way as MarkerStyle.
		/// </summary>
		LineStyle IBulletChart.TickLineStyle
		{
			get
			{
				var lineDescriptor = (LineProperties)DesignerCustomProperties[TicksStylePropertyName].GetValue(Component);
				return EvaluateDesignLineStyle(lineDescriptor);
			}
		}

		/// <summary>
		/// A non-constant tick-mark expression previews as Outside, the same as the descriptor
		/// default.
		/// </summary>
		TickMark IBulletChart.TickMark
		{
			get
			{
				var tickMarkExpression = (ExpressionInfo)DesignerCustomProperties[TickMarksPropertyName].GetValue(Component);
				if (tickMarkExpression.IsConstant)
					return (TickMark)EvaluateEnumExpression(tickMarkExpression, TickMark.Outside);
				else
					return TickMark.Outside;
			}
		}

		/// <summary>
		/// No expression is evaluated here. A stored value that is not a bool makes the unboxing
		/// cast throw InvalidCastException, and a null value makes it throw NullReferenceException.
		/// </summary>
		bool IBulletChart.ShowLabels
		{
			get
			{
				var displayTicksExpression = (bool)DesignerCustomProperties[ShowLabelsPropertyName].GetValue(Component);
				return displayTicksExpression;
			}
		}

		/// <summary>
		/// "F0" is the standard .NET fixed-point format with no decimals, so a label value of 65.4
		/// shows as 65. It is used both when the format is empty and when it is not a constant.
		/// </summary>
		string IBulletChart.LabelFormat
		{
			get
			{
				var formatExpression = (ExpressionInfo)DesignerCustomProperties[LabelFormatPropertyName].GetValue(Component);
				if (formatExpression == null || IsEmptyExpression(formatExpression))
					return "F0";

				if (formatExpression.IsConstant)
					return EvaluateStringExpression(formatExpression);

				return "F0";
			}
		}

		/// <summary>
		/// Reads the LabelStyle font composite and evaluates it into a TextStyle for the tick
		/// labels.
		/// </summary>
		TextStyle IBulletChart.LabelStyle
		{
			get
			{
				var textDescriptor = (FontProperties)DesignerCustomProperties[LabelStylePropertyName].GetValue(Component);
				return EvaluateDesignTextStyle(textDescriptor);
			}
		}
		#endregion

		#region IWizardProvider Members

		/// <inheritdoc />
		IWizardNavigator IWizardProvider.CreateWizard()
		{
			// SmartPanelTarget is EditRange only while OnEditRange is showing the UI. On every
			// other call, the home-page wizard is built.
			if (SmartPanelTarget == SmartPanelPage.EditRange)
				return BulletChartWizards.CreateEditRangeWizard(this);
			else
				return BulletChartWizards.CreateHomePageWizard(this);
		}
		#endregion

		/// <summary>
		/// Paints the chart preview by rendering this designer, acting as the IBulletChart source,
		/// through the graphics renderer. The caller's graphics state is saved first and restored
		/// at the end.
		/// </summary>
		protected override void DrawGlyph(Graphics g, Rectangle rect)
		{
			GraphicsState state = g.Save();
			try
			{
				var bounds = (RectangleF)rect;
				// The graphics and the bounds are scaled to twips together, so the bounds passed
				// to the render item are in the same units as the drawing.
				ScaleToTwipsGraphicsAndBound(g, ref bounds);

				var matrix = g.Transform;
				// Converts the device-pixel offset of the current transform into twips (1440 per
				// inch), matching the twips scaling applied to the graphics. For example, a
				// 96-pixel offset at 96 DPI becomes 1440.
				var newOffsetX = (matrix.OffsetX / g.DpiX) * 1440;
				var newOffsetY = (matrix.OffsetY / g.DpiY) * 1440;
				// Appending the difference moves the existing offset to its twips equivalent
				// without touching the scale already set.
				matrix.Translate(newOffsetX - matrix.OffsetX, newOffsetY - matrix.OffsetY, MatrixOrder.Append);
				// Graphics.Transform returns a copy of the matrix, so the translated matrix must
				// be assigned back for the offset change to take effect.
				g.Transform = matrix;

				// The render context uses a null target device, the designer's fonts and metrics,
				// and the configured line-breaking setting for text on the canvas.
				IConfigurationManager configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
				var renderersFactory = new DocRenderersFactory(FontsFactory);
				var graphicsRenderContext = new GraphicsRenderContext(NullTargetDevice.Instance,
					GraphicsCanvasFactory.Create(g, FontsFactory, new GraphicsCanvasFactory.CanvasSettings()
					{
						LineBreaking = configurationManager.GetLineBreaking()
					}), MetricsProvider, renderersFactory, null);
				// The renderer is taken from the same factory that the render context was built
				// with.
				var renderer = renderersFactory.GetRenderer<IGraphicsRenderer>(this);
				renderer.Render(graphicsRenderContext, new DesignGlyphRenderItem(this, bounds));
			}
			finally
			{
				// Restores the caller's transform and clip even if rendering throws.
				g.Restore(state);
			}
		}

		/// <summary>
		/// Delegates to the UI object, which creates and registers the glyph on first access.
		/// </summary>
		public override GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph ControlGlyph => _chartUI.ControlGlyph;

		/// <summary>
		/// Turns one design range into a renderer Range. A constant boundary is evaluated. Any
		/// other boundary is spread evenly between Min and Max. For example, with Min 0, Max 100
		/// and two ranges, index 0 gets 0 + 1*100/3 ≈ 33.3 and index 1 gets 0 + 2*100/3 ≈ 66.7. If
		/// Min or Max is empty, the value stays 0.
		/// </summary>
		internal Range EvaluateDesignRange(int index, DesignRangeCollection ranges)
		{
			var range = ranges[index];

			double value = 0;
			if (range.BoundValue != null && range.BoundValue.IsConstant)
			{
				value = EvaluateDoubleExpression(range.BoundValue);
			}
			else
			{
				// Lifted nullable arithmetic gives null when either bound is empty, so the
				// fallback below only runs when both are set.
				double? diff = Chart.Max - Chart.Min;
				if (diff != null)
					value = Chart.Min.Value + (index + 1) * diff.Value / (ranges.Count + 1);
			}
			// The range backdrop is evaluated into a fill style independently of the boundary.
			return new Range(value, EvaluateDesignFillStyle(range.Backdrop));
		}

		#region Property Access
		/// <summary>
		/// Returns the evaluated orientation, so a non-constant expression reads as Horizontal
		/// here.
		/// </summary>
		private BulletType GetBulletType()
		{
			return Chart.BulletType;
		}

		/// <summary>
		/// The enum value itself is passed to the descriptor, not an ExpressionInfo.
		/// </summary>
		private void SetBulletType(BulletType value)
		{
			DesignerCustomProperties[BulletTypePropertyName].SetValue(Component, value);
		}

		/// <summary>
		/// Supplies the raw expression text for the value adorner. gridSelected is true when the
		/// Value descriptor is the current adorner selection, compared by reference. The method
		/// returns null only when the expression is null; an empty expression yields its text,
		/// which ValueGlyph skips when its length is 0.
		/// </summary>
		internal string GetValueLabel(out bool gridSelected)
		{
			var valueDescriptor = DesignerCustomProperties[ValuePropertyName];
			gridSelected = (valueDescriptor == _chartUI.SelectedItem);
			var valueExpression = (ExpressionInfo)valueDescriptor.GetValue(Component);
			if (valueExpression != null)
			{
				return valueExpression.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns an array so MarkerGlyph can lay out its labels in a loop. Unlike GetValueLabel,
		/// an empty target returns null as well.
		/// </summary>
		internal string[] GetMarkerValueLabel(out int selectedIndex)
		{
			var markerValueDescriptor = DesignerCustomProperties[TargetValuePropertyName];
			// Only one marker label exists, so its index is 0 when the marker property is selected
			// and -1 otherwise.
			selectedIndex = (markerValueDescriptor == _chartUI.SelectedItem) ? 0 : -1;
			var markerValueExpression = (ExpressionInfo)markerValueDescriptor.GetValue(Component);
			if (markerValueExpression != null && !IsEmptyExpression(markerValueExpression))
			{
				return new string[] { markerValueExpression.ToString() };
			}
			return null;
		}

		/// <summary>
		/// Goes through the descriptor, so the value is stored under bullet:Value like an edit made
		/// in the grid.
		/// </summary>
		internal void SetValue(ExpressionInfo info)
		{
			DesignerCustomProperties[ValuePropertyName].SetValue(Component, info);
		}

		internal void SetMarkerValue(ExpressionInfo info)
		{
			DesignerCustomProperties[TargetValuePropertyName].SetValue(Component, info);
		}

		/// <summary>
		/// The descriptor objects returned here become SelectedItem, and are later compared by
		/// reference to decide which adorner item is highlighted.
		/// </summary>
		internal CustomPropertyDescriptor GetValueProperty()
		{
			return DesignerCustomProperties[ValuePropertyName];
		}

		internal CustomPropertyDescriptor GetMarkerValueProperty()
		{
			return DesignerCustomProperties[TargetValuePropertyName];
		}
		#endregion

		#region Glyphs

		/// <summary>
		/// Created in Initialize and shared by the designer, the action list and the glyphs.
		/// </summary>
		private BulletChartUI _chartUI;
		/// <summary>
		/// Selects which wizard CreateWizard builds.
		/// </summary>
		enum SmartPanelPage
		{
			HomePage,
			EditRange,
		}
			/// <summary>
			/// HomePage except during OnEditRange, which sets EditRange around ShowUI.
			/// </summary>
			SmartPanelPage SmartPanelTarget = SmartPanelPage.HomePage;

		/// <summary>
		/// Designer action list for bullet charts.
		/// </summary>
		/// <remarks>
		/// This class is nested within the BulletChartDesigner class due to the number of private methods.
		/// </remarks>
		private sealed class BulletChartActionList : DesignerActionList
		{
			/// <summary>
			/// The base list is bound to the designer's component, and the designer is kept for its
			/// private helpers and its UI object.
			/// </summary>
			public BulletChartActionList(BulletChartDesigner designer)
				: base(designer.Component)
			{
				_designer = designer;
			}

			// Methods
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// The designer's general actions come first. InferCommandItems then works on the
				// same collection, after them.
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
					items.Add(item);

				InferCommandItems(this, items);
				return items;
			}

			/// <summary>
			/// Two command ids of one command group are routed here, and both take their state from
			/// UpdateFormattingCommandStatus. The handler changes nothing and reports success with
			/// no affected objects.
			/// </summary>
			[
				UICommand(
					"5efc7975-14bc-11cf-9b2b-00aa00573819",
					16, "UpdateFormattingCommandStatus" ),
				UICommand( 
					"5efc7975-14bc-11cf-9b2b-00aa00573819",
					26, "UpdateFormattingCommandStatus" ),
			]
			private CommandStatus OnCutOrPaste(ICollection selection, out ICollection affected)
			{
				affected = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The delete command id of the same group. Its enabled state comes from the same
			/// status method as cut and paste.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateFormattingCommandStatus")]
			private CommandStatus OnDelete(ICollection selection, out ICollection affected)
			{
				affected = null;

				// Delete resets the selected property only while the adorners are shown. Otherwise
				// the command is left to other handlers.
				if (!_designer._chartUI.AreAdornersVisible)
					return CommandStatus.UnsupportedCommand;

				// When the component itself is selected, nothing is reset here.
				var prop = _designer._chartUI.SelectedItem as CustomPropertyDescriptor;
				if (prop != null)
					prop.ResetValue(_designer.ReportItem);

				return CommandStatus.NoError;
			}

			private CommandState UpdateFormattingCommandStatus(int id)
			{
				// Cut and delete are enabled only while the adorners are shown and one of the
				// properties is selected, not the component itself.
				var itemProperty = _designer._chartUI.SelectedItem is CustomPropertyDescriptor;
				var cut = _designer._chartUI.AreAdornersVisible && itemProperty;
				var delete = _designer._chartUI.AreAdornersVisible && itemProperty;

				// The two flags are computed identically, so cut and delete are always enabled or
				// disabled together. The third argument is always false.
				return new CommandState(cut, delete, false);
			}

			[
				UICommand(
					"15A1F97F-378D-43FA-BF6C-171F3B473B29", 353, null, "Edit Range...",
					true, false, "")
			]
			private CommandStatus OnEditRange(ICollection selection, out ICollection affected)
			{
				affected = null;
				DesignerActionUIService uiService = null;
				// The action UI service is reached through Component and then its Site. If either
				// is missing, nothing is shown, and the command still reports success.
				if (Component != null)
				{
					if (Component.Site != null)
					{
						uiService = Component.Site.GetService(typeof(DesignerActionUIService))
						  as DesignerActionUIService;
					}
				}

				if (uiService != null)
				{
                    try
                    {
						// The wizard target is read by CreateWizard while ShowUI runs, then it is
						// always reset so that later smart-panel openings show the home page.
						_designer.SmartPanelTarget = SmartPanelPage.EditRange;
                        uiService.ShowUI(Component);
                    }
                    finally
                    {
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Reports success without changing anything.
			/// </summary>
			private CommandStatus OnCommandOrientation(ICollection selection, out ICollection affected)
			{
				affected = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Command 354 of the chart's group shows as Horizontal, with its checked state from
			/// UpdateHorizontalCommand.
			/// </summary>
			[
				UICommand(
					"15A1F97F-378D-43FA-BF6C-171F3B473B29", 354, null, "Horizontal",
					true, false, "UpdateHorizontalCommand")
			]
			private CommandStatus OnCommandHorizontal(ICollection selection, out ICollection affected)
			{
				affected = null;
				var designer = _designer;
				// GetBulletType evaluates the stored expression, so when the orientation is a
				// non-constant expression it reads as Horizontal and this command leaves the
				// expression untouched.
				if (designer.GetBulletType() != BulletType.Horizontal)
				{
					designer.SetBulletType(BulletType.Horizontal);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Command 355 shows as Vertical and, unlike Horizontal, always replaces a non-constant
			/// orientation expression, because that expression reads as Horizontal.
			/// </summary>
			[
				UICommand(
					"15A1F97F-378D-43FA-BF6C-171F3B473B29", 355, null, "Vertical",
					true, false, "UpdateVerticalCommand")
			]
			private CommandStatus OnCommandVertical(ICollection selection, out ICollection affected)
			{
				affected = null;
				var designer = _designer;
				if (designer.GetBulletType() != BulletType.Vertical)
				{
					designer.SetBulletType(BulletType.Vertical);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Checked whenever the evaluated orientation is Horizontal, which includes a
			/// non-constant orientation expression.
			/// </summary>
			private CommandState UpdateHorizontalCommand(int id)
			{
				return new CommandState(_designer.GetBulletType() == BulletType.Horizontal);
			}

			private CommandState UpdateVerticalCommand(int id)
			{
				return new CommandState(_designer.GetBulletType() == BulletType.Vertical);
			}

			private BulletChartDesigner _designer;
		}

		/// <summary>
		/// UI Adorners for the bullet chart control.
		/// </summary>
		/// <remarks>
		/// This class is nested within the BulletChartDesigner class due to the number of private methods
		/// that the classes need access to.
		/// </remarks>
		private sealed class BulletChartUI : ReportItemBaseUI
		{
			/// <summary>
			/// The behavior must exist before the glyphs are created, because each AdornerGlyph
			/// passes chartUI.Behavior to its base constructor. ValueGlyph is added before
			/// MarkerGlyph, and DropChartData visits them in that order.
			/// </summary>
			public BulletChartUI(BulletChartDesigner designer)
				: base(designer)
			{
				_behavior = new BulletChartBehavior(this);
				this.Adorner.Glyphs.Add(new ValueGlyph(this));
				this.Adorner.Glyphs.Add(new MarkerGlyph(this));
			}

			public override Glyph ControlGlyph
			{
				get
				{
					// On the first call the glyph is created and registered with the default
					// adorner; every call returns the cached glyph.
					if (_controlGlyph == null)
					{
						_controlGlyph = new ChartControlGlyph(this);
						this.Designer.BehaviorService.AddToDefaultAdorner(_controlGlyph);
					}
					return _controlGlyph;
				}
			}

			/// <summary>
			/// Clearing the selection also invalidates the chart, through the SelectedItem setter.
			/// </summary>
			protected override void OnRemoveDataAdorner()
			{
				this.SelectedItem = null;
			}

			/// <summary>
			/// Casts the base designer back to this designer type so its private helpers are
			/// reachable.
			/// </summary>
			private BulletChartDesigner Designer => (BulletChartDesigner)base.Designer;

			private BulletChartBehavior Behavior => _behavior;

			// Behaviors
			private sealed class BulletChartBehavior : NonSurfaceDropBehavior
			{
				/// <summary>
				/// The behavior is shared by the control glyph and both adorner glyphs, and uses
				/// chartUI to show, hide and fill the adorners.
				/// </summary>
				public BulletChartBehavior(BulletChartUI chartUI)
				{
					if (chartUI == null)
					{
						throw new ArgumentNullException("chartUI");
					}
					this.chartUI = chartUI;
				}

				/// <summary>
				/// True for the five cursors the surface uses for moving and resizing. A null
				/// cursor from GetHitTest counts as not moveable.
				/// </summary>
				private static bool IsMoveable(Cursor cursor)
				{
					if ((((cursor != Cursors.SizeAll) && (cursor != Cursors.SizeNS)) && ((cursor != Cursors.SizeWE) && (cursor != Cursors.SizeNESW))) && (cursor != Cursors.SizeNWSE))
					{
						return false;
					}
					return true;
				}

				/// <summary>
				/// Only the chart body glyph can be moved, and only while the data adorner is not
				/// among the behavior service's adorners.
				/// </summary>
				public override bool CanMoveGlyph(Glyph g)
				{
					return base.CanMoveGlyph(g)
						&& (g == this.chartUI.ControlGlyph)
						&& !this.chartUI.Designer.BehaviorService.Adorners.Contains(this.chartUI.Adorner);
				}

				public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
				{
					if (!(g.ComponentDesigner is BulletChartDesigner))
					{
						return base.OnMouseDown(g, button, mouseLoc);
					}

					// The object under the point is selected before the focus and adorner
					// decisions below, so a click on a value or marker item selects that property.
					var selector = g as ReportItemBaseUI.IObjectSelector;
					if (selector != null)
						selector.SelectObjectAtPoint(mouseLoc);

					// The first click only focuses the chart. Once it is focused, a click on a
					// move or resize cursor hides the data adorners, and any other click shows
					// them.
					if (!g.ComponentDesigner.Focused)
					{
						g.ComponentDesigner.Focus();
					}
					else if (IsMoveable(g.GetHitTest(mouseLoc)))
					{
						if (this.chartUI.AreAdornersVisible)
						{
							this.chartUI.RemoveDataAdorner();
						}
					}
					else if (!this.chartUI.AreAdornersVisible)
					{
						this.chartUI.AddDataAdorner();
					}


					return base.OnMouseDown(g, button, mouseLoc);
				}

				public override void OnDragOver(Glyph g, DragEventArgs e)
				{
					if (e == null)
					{
						return;
					}

					// Drops onto the chart body glyph itself are refused. Only the value and
					// marker adorners accept fields.
					if (!base.TrackingInfo.TrackMove || (g is ChartControlGlyph) || (e.Data == null))
					{
						e.Effect = DragDropEffects.None;
						return;
					}

					var dragDropInfo = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
					// Only data fields are accepted. Any other dragged data shows no drop effect.
					if ((dragDropInfo.DataFieldValueResolver == null) || !dragDropInfo.DataFieldValueResolver.IsDataField())
					{
						e.Effect = DragDropEffects.None;
						return;
					}

					// Kept so that OnDragDrop can check that a drag is in progress.
					this.DragDrop = dragDropInfo;
					e.Effect = this.DragDrop.Effects;
				}

				public override void OnDragDrop(Glyph g, DragEventArgs e)
				{
					DefaultControlBehavior.DragDropInfo dragDrop = this.DragDrop;

					// Anything that is not an active copy or move drag of tracked data falls
					// through to the base handling.
					if (!dragDrop.Dragging
						|| !TrackingInfo.TrackMove
						|| (e == null)
						|| ((e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == DragDropEffects.None))
					{
						base.OnDragDrop(g, e);
						return;
					}

					if (g == null || (g is ChartControlGlyph) || (e.Data == null))
					{
						base.OnDragDrop(g, e);
						return;
					}

					// The drag info is rebuilt from this event so the drop location is the current
					// point. Tracking and the drag state are cleared after the drop.
					this.DragDrop = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
					// Each adorner whose bounds contain the drop point receives the resolved
					// field.
					this.DropChartData();
					base.TrackingInfo = new DefaultControlBehavior.MouseTrackingInfo();
					// The drag info is reset to its default so a later drop without a new
					// drag-over falls through to the base handling.
					dragDrop = default(DefaultControlBehavior.DragDropInfo);
					this.DragDrop = dragDrop;

					base.OnDragDrop(g, e);
				}

				/// <summary>
				/// Returns without changes unless a data field is being dropped. The value strip
				/// spans from the client top minus the adorner height up to the client top, and the
				/// marker strip starts at the client bottom, so for a non-negative adorner height
				/// one drop point is inside at most one of them.
				/// </summary>
				private void DropChartData()
				{
					if ((this.DragDrop.DataFieldValueResolver == null) || !this.DragDrop.DataFieldValueResolver.IsDataField())
						return;

					foreach (AdornerGlyph glyph in this.chartUI.Adorner.Glyphs)
					{
						Rectangle glyphBounds = glyph.Bounds;
						// Every adorner whose bounds contain the drop point receives the field.
						if (glyphBounds.Contains(this.DragDrop.Location))
						{
							glyph.AddDataField(this.DragDrop.DataFieldValueResolver);
						}
					}
				}

				private BulletChartUI chartUI;
			}

			/// <summary>
			/// The chart body glyph. It paints the item, and a click anywhere on it selects the
			/// component itself.
			/// </summary>
			private sealed class ChartControlGlyph : ControlBodyGlyph, ReportItemBaseUI.IObjectSelector
			{
				private readonly BulletChartUI _chartUI;

				/// <summary>
				/// Built on the designer's behavior service and the designer, with null for the
				/// last base argument.
				/// </summary>
				public ChartControlGlyph(BulletChartUI chartUI)
					: base(chartUI.Designer.BehaviorService, chartUI.Designer, null)
				{
					_chartUI = chartUI;
				}

				/// <summary>
				/// Returns the shared chart behavior, so clicks and drags on the body go through
				/// BulletChartBehavior.
				/// </summary>
				public override Behavior Behavior
				{
					get
					{
						return _chartUI != null ? _chartUI.Behavior : null;
					}
				}

				/// <summary>
				/// Returns the same fixed context Guid as AdornerGlyph, so the body and the strips
				/// share one UI context.
				/// </summary>
				public override Guid UIContext
				{
					get
					{
						return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34aa");
					}
				}

				public override void Paint(PaintEventArgs e)
				{
					// Unless the call paints only the selection, the designer paints the item
					// itself first.
					if (!PaintSelectionOnly(e))
						_chartUI.Designer.OnItemPaint(e);
					// While the data adorners are shown, the base selection frame is not painted.
					if (!this._chartUI.AreAdornersVisible)
						base.Paint(e);
				}

				/// <summary>
				/// The point is ignored, so any click on the body selects the component.
				/// </summary>
				public void SelectObjectAtPoint(Point p)
				{
					this._chartUI.SelectedItem = this._chartUI.Designer.Component;
				}
			}

			/// <summary>
			/// Base class for the two data strips. It shares the chart behavior, reports the chart
			/// designer and its component as its owner, and requires each strip to accept a dropped
			/// field and to select an item at a point.
			/// </summary>
			private abstract class AdornerGlyph : Glyph, ReportItemBaseUI.IObjectSelector
			{
				private readonly BulletChartUI _chartUI;

				public AdornerGlyph(BulletChartUI chartUI)
					: base(chartUI.Behavior)
				{
					_chartUI = chartUI;
				}

				protected BulletChartUI ChartUI
				{
					get
					{
						return _chartUI;
					}
				}

				public override Guid UIContext
				{
					get
					{
						return new Guid("ea2237e6-fad2-4c38-9786-96f743cf34aa");
					}
				}

				public override Control ComponentDesigner
				{
					get
					{
						return this._chartUI.Designer;
					}
				}

				public override IComponent Component
				{
					get
					{
						return this._chartUI.Designer.Component;
					}
				}

				/// <summary>
				/// Inside the bounds, the behavior's cursor is returned. Outside them, null is
				/// returned, which IsMoveable treats as not moveable.
				/// </summary>
				public override Cursor GetHitTest(Point p)
				{
					if (Bounds.Contains(p))
					{
						return Behavior.Cursor;
					}
					return null;
				}

				public abstract void AddDataField(IDataFieldValueResolver resolver);

				public abstract void SelectObjectAtPoint(Point p);
			}

			private sealed class ValueGlyph : AdornerGlyph
			{
				/// <summary>
				/// The hit rectangle of the value item from the last paint, used by
				/// SelectObjectAtPoint.
				/// </summary>
				private Rectangle itemRect;

				public ValueGlyph(BulletChartUI chartUI)
					: base(chartUI)
				{
				}

				/// <summary>
				/// Layout example: with bounds (10,80,200,20), the border is drawn, the inner area
				/// is (12,82,196,16), and the value item starts at (14,84) with height 12 and the
				/// width returned by GetItemWidths. The caption then starts 1 pixel after the item.
				/// </summary>
				public override void Paint(PaintEventArgs e)
				{
					Rectangle dataBounds = this.Bounds;

					e.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, dataBounds);
					dataBounds.Inflate(-2, -2);
					e.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, dataBounds);

					// Reset on each paint so a stale rectangle cannot be hit-tested once the value
					// has been cleared.
					this.itemRect = Rectangle.Empty;

					bool isSelected;
					string valueLabel = ChartUI.Designer.GetValueLabel(out isSelected);
					Rectangle labelRect = dataBounds;

					if (valueLabel != null && valueLabel.Length > 0)
					{
						int[] widths = ChartUI.GetItemWidths(dataBounds.Width, new string[] { valueLabel });

						int itemX = dataBounds.Left + 2;
						int itemY = dataBounds.Top + 2;
						int itemWidth = widths[0];
						int itemHeight = dataBounds.Height - 4;
						this.itemRect = new Rectangle(itemX, itemY, itemWidth, itemHeight);

						// A local copy is inflated for text padding, so the stored hit rectangle
						// keeps the full item size.
						Rectangle itemRect = this.itemRect;
						ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);
						if (isSelected)
							e.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);
						itemRect.Inflate(-ReportItemBaseUI.ItemTextPadding.Width, -ReportItemBaseUI.ItemTextPadding.Height);
						e.Graphics.DrawString(valueLabel, ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush,
							itemRect, ChartUI.HorizontalTextFormat);

						itemX += widths[0] + 1;
						labelRect.X = itemX;
						labelRect.Width = dataBounds.Width - (labelRect.Left - dataBounds.Left);
					}

					// The caption is inset 2 pixels at the top and the bottom, and 2 pixels from
					// the right edge.
					labelRect.Width -= 2;
					labelRect.Y += 2;
					labelRect.Height -= 4;
					e.Graphics.DrawString(Resources.Dashboard.Resources.ValueGlyphValue,
						ChartUI.AdornerFont, ChartUI.AdornerTextBrush, labelRect, ChartUI.TextFormat);
				}

				public override void AddDataField(IDataFieldValueResolver resolver)
				{
					string nameRef;
					// The field is resolved against the chart's report item.
					ExpressionInfo info = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, true, true, out nameRef);
					if (info != null)
					{
						// A field that resolves to null leaves the current value unchanged.
						ChartUI.Designer.SetValue(info);
					}
				}

				public override void SelectObjectAtPoint(Point p)
				{
					// itemRect comes from the last paint, so selection depends on what was drawn
					// most recently.
					if (this.itemRect.Contains(p))
						this.ChartUI.SelectedItem = this.ChartUI.Designer.GetValueProperty();
					else
						this.ChartUI.SelectedItem = this.ChartUI.Designer.Component;
				}

				/// <summary>
				/// Empty when there is no designer. Otherwise the strip is as wide as the chart's
				/// client rectangle and DataAdornerHeight tall.
				/// </summary>
				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;
						Rectangle newBounds = DesignerHelpers.GetClientRectangle(ChartUI.Designer);
						Rectangle adornerBounds = new Rectangle(
							newBounds.Left, newBounds.Top, newBounds.Width, ChartUI.DataAdornerHeight);
						// Shifts the adorner up by its own height, so it sits directly above the
						// chart's client area instead of overlapping it. For example, a client top
						// of 100 with an adorner height of 20 places the strip from 80 to 100.
						adornerBounds.Y -= adornerBounds.Height;
						return adornerBounds;
					}
				}
			}

			private sealed class MarkerGlyph : AdornerGlyph
			{
				/// <summary>
				/// Starts empty, so clicks select the component until a paint with labels has
				/// filled the widths.
				/// </summary>
				private int[] labelWidths;

				public MarkerGlyph(BulletChartUI chartUI)
					: base(chartUI)
				{
					this.labelWidths = new int[0];
				}

				public override void Paint(PaintEventArgs e)
				{
					Rectangle dataBounds = this.Bounds;

					e.Graphics.DrawRectangle(ChartUI.AdornerBorderPen, dataBounds);
					dataBounds.Inflate(-2, -2);
					e.Graphics.FillRectangle(ChartUI.AdornerBackgroundBrush, dataBounds);

					int selectedIndex;
					string[] labels = ChartUI.Designer.GetMarkerValueLabel(out selectedIndex);
					Rectangle labelRect = dataBounds;

					if (labels != null && labels.Length > 0)
					{
						// The widths are cached here so that SelectObjectAtPoint can hit-test the
						// same item rectangles. Until the first paint with labels, the array is
						// empty and every click selects the component.
						this.labelWidths = ChartUI.GetItemWidths(dataBounds.Width, labels);

						int itemX = dataBounds.Left + 2;
						int itemY = dataBounds.Top + 2;
						int itemHeight = dataBounds.Height - 4;
						for (int i = 0; i < labelWidths.Length; i++)
						{
							Rectangle itemRect = new Rectangle(itemX, itemY, labelWidths[i], itemHeight);
							ControlPaint.DrawButton(e.Graphics, itemRect, ButtonState.Flat);
							if (selectedIndex == i)
								e.Graphics.DrawRectangle(ChartUI.SelectedAdornerPen, itemRect);
							itemRect.Inflate(-ReportItemBaseUI.ItemTextPadding.Width, -ReportItemBaseUI.ItemTextPadding.Height);
							e.Graphics.DrawString(labels[i], ChartUI.AdornerFont, ChartUI.AdornerItemTextBrush,
								itemRect, ChartUI.HorizontalTextFormat);
							itemX += labelWidths[i] + 1;
						}

						labelRect.X = itemX;
						labelRect.Width = dataBounds.Width - (labelRect.Left - dataBounds.Left);
					}

					// The caption is inset 2 pixels on the left and the right, and 2 pixels from
					// the bottom.
					labelRect.Height -= 2;
					labelRect.X += 2;
					labelRect.Width -= 4;
					e.Graphics.DrawString(Resources.Dashboard.Resources.TargetValueGlyphValue,
						ChartUI.AdornerFont, ChartUI.AdornerTextBrush, labelRect, ChartUI.TextFormat);
				}

				public override void AddDataField(IDataFieldValueResolver resolver)
				{
					string nameRef;
					ExpressionInfo info = resolver.ResolveDataFieldValue(ChartUI.Designer.ReportItem, true, true, out nameRef);
					// Unlike ValueGlyph, a null result is passed through, which sets TargetValue
					// to null.
					ChartUI.Designer.SetMarkerValue(info);
				}

				/// <summary>
				/// Layout example: with bounds at x 10 and a first label width of 40, the first
				/// item spans x 14 to 54 and the next item would start at 55.
				/// </summary>
				public override void SelectObjectAtPoint(Point p)
				{
					Rectangle bounds = this.Bounds;
					bounds.Inflate(-2, -2);
					int foundIndex = -1;
					int itemX = bounds.Left + 2;
					int itemY = bounds.Top + 2;
					int itemHeight = bounds.Height - 4;

					// Rebuilds the same layout as Paint, with a 2-pixel inset, a 2-pixel item
					// margin and a 1-pixel gap between items, so the hit areas match what was
					// drawn.
					for (int i = 0; i < labelWidths.Length; i++)
					{
						Rectangle itemRect = new Rectangle(itemX, itemY, labelWidths[i], itemHeight);
						if (itemRect.Contains(p))
						{
							foundIndex = i;
							break;
						}
						itemX += labelWidths[i] + 1;
					}

					// A hit on any label selects the TargetValue descriptor, since all labels
					// belong to that one property.
					if (foundIndex >= 0)
					{
						this.ChartUI.SelectedItem = this.ChartUI.Designer.GetMarkerValueProperty();
					}
					else
						this.ChartUI.SelectedItem = this.ChartUI.Designer.Component;
				}

				/// <summary>
				/// For example, a client top of 100, a client height of 50 and an adorner height of
				/// 20 place the strip from 150 to 170.
				/// </summary>
				public override Rectangle Bounds
				{
					get
					{
						if (ChartUI.Designer == null)
							return Rectangle.Empty;
						Rectangle newBounds = DesignerHelpers.GetClientRectangle(ChartUI.Designer);
						// The marker adorner sits directly below the chart's client area, one
						// adorner height tall. This mirrors ValueGlyph, which sits directly above
						// it.
						Rectangle adornerBounds = new Rectangle(newBounds.Left, newBounds.Top, newBounds.Width, ChartUI.DataAdornerHeight);
						adornerBounds.Y += newBounds.Height;
						return adornerBounds;
					}
				}
			}

			private BulletChartBehavior _behavior;
			private ChartControlGlyph _controlGlyph;
			/// <summary>
			/// Holds the component itself, a property descriptor, or null after the data adorner is
			/// removed.
			/// </summary>
			private object selectedItem;

			public object SelectedItem
			{
				get
				{
					return selectedItem;
				}
				set
				{
					// Repaints only when the selection actually changes.
					if (this.selectedItem != value)
					{
						this.selectedItem = value;
						this.InvalidateChart();
					}
				}
			}
		}
		#endregion

		/// <inheritdoc />
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// Every check appends to one list, and the entries are returned in the order the
			// checks run.
			var entries = new List<ValidationEntry>();


			var valueExpression = (ExpressionInfo)DesignerCustomProperties[ValuePropertyName].GetValue(Component);
			// The empty-Value check needs the report item's name for its message, so it is skipped
			// when the component is not a ReportItem.
			var reportItem = Component as ReportItem;
            // An empty Value is always an error, separate from the expression checks below.
            if (reportItem != null && DesignerHelpers.IsEmptyExpression(valueExpression))
            {
                var message = string.Format(Resources.Dashboard.Resources.BulletChartValueIsNullOrEmpty, reportItem.Name);
                entries.Add(
                    new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), this));
            }

            var labelStyle = (FontProperties)DesignerCustomProperties[LabelStylePropertyName].GetValue(Component);
			// The four label-font parts are checked separately, each under a dotted label such as
			// LabelStyle.FontColor.
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(labelStyle.FontColor, entries, context, "LabelStyle.FontColor", this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(labelStyle.FontFamily, entries, context, "LabelStyle.FontFamily", this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(labelStyle.FontSize, entries, context, "LabelStyle.FontSize", this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(labelStyle.FontStyle, entries, context, "LabelStyle.FontStyle", this.ReportItem);

			var targetStyle = (LineProperties)DesignerCustomProperties[TargetValueStylePropertyName].GetValue(Component);
			// The target and tick line styles are each checked for color and width.
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(targetStyle.LineColor, entries, context, "TargetStyle.LineColor", this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(targetStyle.LineWidth, entries, context, "TargetStyle.LineWidth", this.ReportItem);

			var tickStyle = (LineProperties)DesignerCustomProperties[TicksStylePropertyName].GetValue(Component);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(tickStyle.LineColor, entries, context, "TicksStyle.LineColor", this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(tickStyle.LineWidth, entries, context, "TicksStyle.LineWidth", this.ReportItem);

			var currentValueColor = (ExpressionInfo)DesignerCustomProperties[ValueColorPropertyName].GetValue(Component);

			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(currentValueColor, entries, context, ValueColorPropertyName, this.ReportItem);
			// Max and Interval are checked here, while Min is checked last, after Value.
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[MaxPropertyName].GetValue(Component), entries, context, MaxPropertyName, this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[IntervalPropertyName].GetValue(Component), entries, context, IntervalPropertyName, this.ReportItem);

			// The boundaries are read through the properties, so a range that does not exist is
			// checked as the empty expression returned by GetRangeValue.
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(Range1Boundary, entries, context, Range1ValuePropertyName, this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(Range2Boundary, entries, context, Range2ValuePropertyName, this.ReportItem);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[TargetValuePropertyName].GetValue(Component), entries, context, TargetValuePropertyName, this.ReportItem);

			// Value is read again here and checked like the other expressions.
			valueExpression = (ExpressionInfo)DesignerCustomProperties[ValuePropertyName].GetValue(Component);
			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad(valueExpression, entries, context, ValuePropertyName, this.ReportItem);

			GrapeCity.ActiveReports.Design.Win.Internal.DesignHelpers.CheckIfExpressionIsBad((ExpressionInfo)DesignerCustomProperties[MinPropertyName].GetValue(Component), entries, context, MinPropertyName, this.ReportItem);


			return entries.ToArray();
		}
		/// <summary>
		/// These are the designer-side names. They are used as keys into DesignerCustomProperties
		/// and as labels in Validate, and several differ from the stored "bullet:" keys.
		/// </summary>
		internal const string BulletTypePropertyName = "Orientation";

		internal const string ValuePropertyName = "Value";

		internal const string BackgroundColorPropertyName = "BackgroundColor";

		internal const string ValueColorPropertyName = "ValueColor";

		internal const string TargetValuePropertyName = "TargetValue";

		internal const string TargetShapePropertyName = "TargetShape";

		internal const string ValueStylePropertyName = "ValueStyle";

		internal const string TargetValueStylePropertyName = "TargetStyle";

		/// <summary>
		/// Min is exposed as WorstValue, and Max (below) as BestValue.
		/// </summary>
		internal const string MinPropertyName = "WorstValue";

		internal const string MaxPropertyName = "BestValue";

		internal const string IntervalPropertyName = "Interval";

		internal const string TicksStylePropertyName = "TicksStyle";

		internal const string TickMarksPropertyName = "TickMarks";

		internal const string ShowLabelsPropertyName = "ShowLabels";

		internal const string LabelFormatPropertyName = "LabelFormat";

		internal const string LabelStylePropertyName = "LabelStyle";

		internal const string RangesPropertyName = "Ranges";

		/// <summary>
		/// This name is also the ShadowProperty name on Range1Boundary, and it is used as its label
		/// in Validate.
		/// </summary>
		internal const string Range1ValuePropertyName = "Range1Boundary";

		internal const string Range2ValuePropertyName = "Range2Boundary";

		object IServiceProvider.GetService(Type serviceType)
		{
			// Members of the runtime interfaces that this design-time object does not support
			// throw NotSupportedException.
			throw new NotSupportedException();
		}

		/// <summary>
		/// The same rule applies to every runtime member below, except Name.
		/// </summary>
		IEnumerable<IRenderComponent> IRenderComponent.RenderComponents => throw new NotSupportedException();

		string IDocumentMapItem.Label => throw new NotSupportedException();

		void IReportItem.Initialize(IDataScope dataScope, IPropertyBag propertyBag)
		{
			throw new NotSupportedException();
		}

		Extensibility.Rendering.Components.ChangeResult IReportItem.OnClick(IReportItem clickedItem, int x, int y, string tocData, Extensibility.Rendering.Components.MouseButton button)
		{
			throw new NotSupportedException();
		}

		string IReportItem.DataElementName => throw new NotSupportedException();

		Extensibility.Rendering.Components.DataElementOutput IReportItem.DataElementOutput => throw new NotSupportedException();

		/// <summary>
		/// Name is the only runtime report item member that is supported.
		/// </summary>
		string IReportItem.Name { get { return Name; } }

		Length IReportItem.Top => throw new NotSupportedException();

		Length IReportItem.Left => throw new NotSupportedException();

		Length IReportItem.Width => throw new NotSupportedException();

		Length IReportItem.Height => throw new NotSupportedException();

		string IReportItem.Bookmark => throw new NotSupportedException();

		string IReportItem.ToolTip => throw new NotSupportedException();

		int IReportItem.ZIndex => throw new NotSupportedException();

		Extensibility.Rendering.Components.IStyle IReportItem.Style => throw new NotSupportedException();

		bool IReportItem.Hidden => throw new NotSupportedException();

		Extensibility.Rendering.Components.IAction IReportItem.Action => throw new NotSupportedException();

		string IReportItem.ToggleItem => throw new NotSupportedException();

		bool IReportItem.IsDynamicallyHidden => throw new NotSupportedException();

		string IReportItem.StyleName => throw new NotSupportedException();

		TargetDeviceKind IReportItem.TargetDevice => throw new NotSupportedException();

		bool IReportItem.KeepTogether => throw new NotSupportedException();
	}
}
