/*
 * Wraps parts of a page-report chart (title, legend, plot area and axis lines) as designer
 * components whose properties the grid can edit. Each descriptor is set up by Initialize, which
 * takes the chart from the ChartDesigner and adds its action lists, and subclasses then point
 * _realPart at the model object being edited. Style editing goes through a StyleDesigner that is
 * built on first use and whose properties are registered with the descriptor. Edits are written to
 * the model and reported to the chart's IComponentChangeService. ChartPartDesigner is the
 * IDesigner created for each descriptor, and it reuses the owning chart designer's verbs.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using ChartParts = GrapeCity.ActiveReports.Design.Win.Internal.ChartAdornerController.ChartParts;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// This attribute makes the design surface attach a ChartPartDesigner to every descriptor, so a
	/// selected chart part shows the verbs of its chart.
	/// </summary>
	[Designer(typeof(ChartPartDesigner), typeof(IDesigner))]
	internal class ChartPartDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild
	{
		#region Fields

		/// <summary>
		/// Set by Initialize, so Chart and Designer are null until Initialize has run.
		/// </summary>
		private ChartDesigner _chartDesigner;
		private GrapeCity.ActiveReports.PageReportModel.Chart _chart;
		private ChartParts _partType;
		private IComponentChangeService _componentChangeService;
		/// <summary>
		/// Index passed to the three-argument Initialize; AxisLineDesciptor uses it to choose which
		/// value axis to edit.
		/// </summary>
		private int _numberGliph;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the wrapped chart.
		/// </summary>
		internal GrapeCity.ActiveReports.PageReportModel.Chart Chart => _chart;

		/// <summary>
		/// Gets the designer.
		/// </summary>
		internal ChartDesigner Designer => _chartDesigner;

		#endregion

		#region Public methods

		/// <summary>
		/// Runs the two-argument overload first, so the chart is cached and the action list added,
		/// and then stores the index. Subclasses override this overload and assign _realPart after
		/// calling base, so InitActionList always runs before _realPart is set.
		/// </summary>
		internal virtual void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			Initialize(chartDesigner, partType);
			_numberGliph = numberGliph;
		}

		internal virtual void Initialize(ChartDesigner chartDesigner, ChartParts partType)
		{
			_chartDesigner = chartDesigner;
			
			// Caches the chart model from the designer, and every later read of Chart returns this
			// field.
			_chart = _chartDesigner.ReportItem;

			// Hook for subclasses that is called during Initialize, so overrides must not depend
			// on _realPart.
			InitActionList();
		}

		protected virtual void InitActionList()
		{
		}

		#endregion

		#region Utilities
		/// <summary>
		/// Looks up the change service once from the chart's site and caches it. When the chart has
		/// no site yet it returns null and looks again on the next access.
		/// </summary>
		private IComponentChangeService ComponentChangeService
		{
			get
			{
				if (_componentChangeService == null)
				{
					ISite site = Chart.Site;
					if (site != null)
						_componentChangeService = site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				}
				return _componentChangeService;
			}
		}

		/// <summary>
		/// Reports a change on the chart itself, with no member and no old or new values, so
		/// listeners see the whole chart as changed rather than one part. Does nothing when no
		/// service can be found.
		/// </summary>
		protected void RaiseComponentChanged()
		{
			if (ComponentChangeService != null)
				ComponentChangeService.OnComponentChanged(Chart, null, null, null);
		}

		#endregion

		#region Implementation of IReportItemChild

		/// <summary>
		/// The chart is the parent, which ties every part to its report item.
		/// </summary>
		public PageReportModel.ReportItem Parent => Chart;

		#endregion
	}

	/// <summary>
	/// Minimal IDesigner with no default action and nothing to dispose, which exists only to expose
	/// the owning chart designer's verbs for a part.
	/// </summary>
	internal sealed class ChartPartDesigner : IDesigner
	{
		private ChartPartDescriptor _chartPart;

		public void Dispose()
		{
		}

		public void DoDefaultAction()
		{
		}

		public void Initialize(IComponent component)
		{
			// The 'as' cast leaves _chartPart null for any component that is not a
			// ChartPartDescriptor.
			_chartPart = component as ChartPartDescriptor;
		}

		public IComponent Component => _chartPart;

		/// <summary>
		/// Verbs come from the chart designer, so a selected part offers the same commands as its
		/// chart.
		/// </summary>
		public DesignerVerbCollection Verbs => _chartPart.Designer.Verbs;
	}

	/// <summary>
	/// Base for parts whose model object has a Style property. Subclasses assign _realPart in
	/// Initialize, and the Style property is then found on it by reflection, so any model object
	/// with a Style property of type PageReportModel.Style can be edited this way.
	/// </summary>
	internal class StyledPartDescriptor : ChartPartDescriptor
	{
		#region Fields

		/// <summary>
		/// The model object being edited, such as the title, legend, plot area or axis, which
		/// subclasses assign after the base Initialize returns.
		/// </summary>
		protected object _realPart;
		private System.Reflection.PropertyInfo _styleProperty;
		private StyleDesigner _styleDesigner;

		#endregion

		#region Utilities
		protected override void InitActionList()
		{
			ActionLists.Add(new ChartPartActionList(this));
		}

		/// <summary>
		/// Finds the property named "Style" on the runtime type of _realPart once and caches it, so
		/// _realPart must be set before the first read.
		/// </summary>
		protected System.Reflection.PropertyInfo StylePropertyInfo
		{
			get
			{
				if (_styleProperty == null)
					_styleProperty = _realPart.GetType().GetProperty("Style");
				return _styleProperty;
			}
		}

		public virtual GrapeCity.ActiveReports.PageReportModel.Style Style
		{
			get => (GrapeCity.ActiveReports.PageReportModel.Style)StylePropertyInfo.GetValue(_realPart, null);
			// Skips values equal to the current style. Otherwise it writes through reflection
			// inside a ComponentUpdate scope on the chart designer's component and raises a
			// change.
			set
			{
				if (Style == value)
					return;
				using (new ComponentUpdate(Designer.Component))
				{
					StylePropertyInfo.SetValue(_realPart, value, null);
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Both this accessor and StyleDesigner build the style designer before returning, so its
		/// style properties are registered before the grid asks for shadow properties.
		/// </summary>
		public override ShadowPropertyCollection ShadowProperties
		{
			get
			{
				EnsureStyleDesignerInitialized();
				return base.ShadowProperties;
			}
		}

		public override StyleDesigner StyleDesigner
		{
			get
			{
				EnsureStyleDesignerInitialized();
				return _styleDesigner;
			}
		}

		/// <summary>
		/// Builds the StyleDesigner once from the current Style and the subclass's StyleProperties,
		/// using an empty list when they are null, and then RegisterStyles attaches it to this
		/// descriptor. Reading Style here needs _realPart, so nothing may touch shadow properties
		/// or StyleDesigner before Initialize has finished.
		/// </summary>
		private void EnsureStyleDesignerInitialized()
		{
			if (_styleDesigner != null)
				return;
			_styleDesigner =
				new StyleDesigner(Style, Chart, StyleProperties ?? new Styles[0]);
			RegisterStyles(this);
		}

		#endregion
	}

	/// <summary>
	/// Title part, which edits the title caption plus font, color and text decoration through the
	/// style designer.
	/// </summary>
	internal sealed class ChartTitleDescriptor : StyledPartDescriptor
	{
		#region Utilities
		internal override void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			base.Initialize(chartDesigner, partType, numberGliph);
			// The title is the styled object, so the base Style property reads and writes
			// Chart.Title.Style.
			_realPart = Chart.Title;
		}

		[ShadowProperty("PropertyChartTitle", "PropertyChartTitleDescription")]
		[LocalizedCategory("Title")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.StringExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Caption
		{
			get => Chart.Title.Caption;
			// Writes Chart.Title.Caption directly rather than through _realPart. Equal values are
			// skipped, and a change is wrapped in a ComponentUpdate scope like the Style setter.
			set
			{
				if (Chart.Title.Caption == value)
					return;
				using (new ComponentUpdate(Designer.Component))
				{
					Chart.Title.Caption = value;
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Style entries offered for the title, held in one static array shared by every title
		/// descriptor.
		/// </summary>
		static Styles[] StylesArray = { Styles.Font, Styles.Color, Styles.TextDecoration };

		protected override Styles[] StyleProperties => StylesArray;
		#endregion
	}

	/// <summary>
	/// Legend part, which edits font, color and background fill through the style designer and also
	/// the border color, width and style.
	/// </summary>
	internal sealed class LegendAreaDescriptor : StyledPartDescriptor
	{
		#region Fields

		/// <summary>
		/// Text and background entries only; the border is edited through the explicit Border
		/// properties below.
		/// </summary>
		static Styles[] ChartLegendStyles = {
		Styles.Font, Styles.Color, Styles.TextDecoration, Styles.BackgroundColor, 
		Styles.BackgroundGradientEndColor, Styles.BackgroundGradientType, 
	};
		private Styles[] _stylesArray;

		#endregion

		#region Utilities

		protected override Styles[] StyleProperties => _stylesArray;

		protected override void InitActionList()
		{
			ActionLists.Add(new AreaActionList(this));
		}

		internal override void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			base.Initialize(chartDesigner, partType, numberGliph);
			// The style list must be assigned before the StyleDesigner is first built, because
			// EnsureStyleDesignerInitialized reads StyleProperties only once.
			_stylesArray = ChartLegendStyles;
			_realPart = Chart.Legend;
		}

		[ShadowProperty("PropertyBorderColor", "PropertyBorderColorDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BorderColor
		{
			get => StyleDesigner.ComputedStyle.BorderColor.Default;
			// Replaces the border color designer with one whose default is the new expression and
			// raises a change. Unlike the Style setter it opens no ComponentUpdate scope. A value
			// equal to the computed default is ignored.
			set
			{
				if (StyleDesigner.ComputedStyle.BorderColor.Default == value)
					return;
				StyleDesigner.BorderColor = new BorderColorDesigner(value);
				RaiseComponentChanged();
			}
		}

		[ShadowProperty("PropertyBorderWidth", "PropertyBorderWidthDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BorderWidth
		{
			get => StyleDesigner.ComputedStyle.BorderWidth.Default;
			// Same pattern as BorderColor: a new width designer is set only when the value differs
			// from the computed default width.
			set
			{
				if (StyleDesigner.ComputedStyle.BorderWidth.Default != value)
				{
					StyleDesigner.BorderWidth = new BorderWidthDesigner(value);
					RaiseComponentChanged();
				}
			}
		}

		[ShadowProperty("PropertyBorderStyle", "PropertyBorderStyleDescription")]
		[Category("Appearance")]
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle))]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.EnumExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BorderStyle
		{
			get => StyleDesigner.ComputedStyle.BorderStyle.Default;
			set
			{
				if (StyleDesigner.ComputedStyle.BorderStyle.Default != value)
				{
					StyleDesigner.BorderStyle = new BorderStyleDesigner(value);
					RaiseComponentChanged();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Plot area part, with background fill styles, its own border properties and a second
	/// StyleDesigner built from the plot area's SeriesLineStyle property for the lines that join
	/// stacked series.
	/// </summary>
	internal sealed class PlotAreaDescriptor : StyledPartDescriptor
	{
		#region Fields
		static Styles[] PlotAreaStyles = {
		Styles.BackgroundColor, 
		Styles.BackgroundGradientEndColor, Styles.BackgroundGradientType, 
	};
		private Styles[] _stylesArray;
		#endregion

		#region
		protected override Styles[] StyleProperties => _stylesArray;

		protected override void InitActionList()
		{
			ActionLists.Add(new AreaActionList(this));
		}

		internal override void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			base.Initialize(chartDesigner, partType, numberGliph);
			_stylesArray = PlotAreaStyles;
			_realPart = Chart.PlotArea;
		}

		public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
		{
			var baseProperties = base.GetProperties(attributes);
			// Series line properties are offered only for Bar or XYScatter charts whose subtype is
			// Stacked or PercentStacked. Every other type and subtype combination gets the base
			// properties with SeriesLineColor, SeriesLineWidth and SeriesLineStyle removed by
			// name, so renaming those properties also means updating the name list below.
			if (Chart.Type == PageReportModel.ChartType.Bar || Chart.Type == PageReportModel.ChartType.Scatter)
				if (Chart.Subtype == PageReportModel.ChartSubtype.Stacked || Chart.Subtype == PageReportModel.ChartSubtype.PercentStacked)
					return baseProperties;
			// For example, a Bar chart with any subtype other than Stacked or PercentStacked
			// reaches this line and loses the three series line properties, while a stacked Bar
			// chart keeps them.
			return
				GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ExcludeByName(baseProperties, new[]
				{
					"SeriesLineColor", "SeriesLineWidth", "SeriesLineStyle"
				});
		}

		[ShadowProperty("PropertySeriesLineColor", "PropertySeriesLineColorDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SeriesLineColor
		{
			get => SeriesLineStyleDesigner.ComputedStyle.BorderColor.Default;
			// Series line setters write to SeriesLineStyleDesigner, not StyleDesigner, so they
			// change the series line style and leave the plot area border untouched.
			set
			{
				if (SeriesLineStyleDesigner.ComputedStyle.BorderColor.Default == value)
					return;
				SeriesLineStyleDesigner.BorderColor = new BorderColorDesigner(value);
				RaiseComponentChanged();
			}
		}

		[ShadowProperty("PropertySeriesLineStyle", "PropertySeriesLineStyleDescription")]
		[Category("Appearance")]
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle))]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.EnumExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SeriesLineStyle
		{
			get => SeriesLineStyleDesigner.ComputedStyle.BorderStyle.Default;
			set
			{
				if (SeriesLineStyleDesigner.ComputedStyle.BorderStyle.Default != value)
				{
					SeriesLineStyleDesigner.BorderStyle = new BorderStyleDesigner(value);
					RaiseComponentChanged();
				}
			}
		}

		[ShadowProperty("PropertySeriesLineWidth", "PropertySeriesLineWidthDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SeriesLineWidth
		{
			get => SeriesLineStyleDesigner.ComputedStyle.BorderWidth.Default;
			set
			{
				if (SeriesLineStyleDesigner.ComputedStyle.BorderWidth.Default != value)
				{
					SeriesLineStyleDesigner.BorderWidth = new BorderWidthDesigner(value);
					RaiseComponentChanged();
				}
			}
		}

		/// <summary>
		/// Cached reflection data and style designer for the series line, built lazily just like
		/// the base class's Style pair.
		/// </summary>
		private System.Reflection.PropertyInfo _seriesLineStyleProperty;
		private StyleDesigner _seriesLineStyleDesigner;

		/// <summary>
		/// Finds "SeriesLineStyle" by name on the runtime type of _realPart once, so _realPart must
		/// already be the plot area.
		/// </summary>
		private System.Reflection.PropertyInfo SeriesLineStylePropertyInfo
		{
			get
			{
				if (_seriesLineStyleProperty == null)
					_seriesLineStyleProperty = _realPart.GetType().GetProperty("SeriesLineStyle");
				return _seriesLineStyleProperty;
			}
		}

		public GrapeCity.ActiveReports.PageReportModel.Style StyleForSeriesLine
		{
			get => (GrapeCity.ActiveReports.PageReportModel.Style)SeriesLineStylePropertyInfo.GetValue(_realPart, null);
			// Mirrors the base Style setter: equal values are skipped, and a change is wrapped in
			// a ComponentUpdate scope.
			set
			{
				if (StyleForSeriesLine == value)
					return;
				using (new ComponentUpdate(Designer.Component))
				{
					SeriesLineStylePropertyInfo.SetValue(_realPart, value, null);
					RaiseComponentChanged();
				}
			}
		}

		public StyleDesigner SeriesLineStyleDesigner
		{
			get
			{
				EnsureSeriesLineStyleDesignerInitialized();
				return _seriesLineStyleDesigner;
			}
		}

		/// <summary>
		/// Border entries only, because a series line has a color, style and width but no fill or
		/// text.
		/// </summary>
		static Styles[] SeriesLineStyles = {
		Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth
	};

		/// <summary>
		/// Builds the series line designer once from StyleForSeriesLine, and then registers it with
		/// this descriptor.
		/// </summary>
		private void EnsureSeriesLineStyleDesignerInitialized()
		{
			if (_seriesLineStyleDesigner != null)
				return;
			_seriesLineStyleDesigner = new StyleDesigner(StyleForSeriesLine, Chart, SeriesLineStyles ?? new Styles[0]);
			RegisterSeriesLineStyles(this);
		}

		/// <summary>
		/// Gives the series line designer a site owned by this descriptor and merges its property
		/// descriptors into this one. When called from EnsureSeriesLineStyleDesignerInitialized,
		/// the getter used here finds the field already set and returns it without building it
		/// again.
		/// </summary>
		protected void RegisterSeriesLineStyles(IComponent owner)
		{
			if (SeriesLineStyleDesigner == null)
				return;
			SeriesLineStyleDesigner.Site = new ItemSite(owner, SeriesLineStyleDesigner, string.Empty);
			if (SeriesLineStyles == null)
				return;
			GrabSeriesLineProperties(SeriesLineStyleDesigner);
		}
		/// <summary>
		/// Adds every property descriptor of the given designer to this descriptor as a foreign
		/// property.
		/// </summary>
		private void GrabSeriesLineProperties<T>(T classMember) where T : ItemDesignerBase
		{
			var collection = classMember.GetProperties().OfType<PropertyDescriptor>();
			AddForeignProperties(classMember, collection);
		}

		[ShadowProperty("PropertyBorderColor", "PropertyBorderColorDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BorderColor
		{
			get => StyleDesigner.ComputedStyle.BorderColor.Default;
			// The plot area border works like the legend's: the default expression is replaced and
			// a change is raised, with no ComponentUpdate scope.
			set
			{
				if (StyleDesigner.ComputedStyle.BorderColor.Default == value)
					return;
				StyleDesigner.BorderColor = new BorderColorDesigner(value);
				RaiseComponentChanged();
			}
		}

		[ShadowProperty("PropertyBorderWidth", "PropertyBorderWidthDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BorderWidth
		{
			get => StyleDesigner.ComputedStyle.BorderWidth.Default;
			set
			{
				if (StyleDesigner.ComputedStyle.BorderWidth.Default != value)
				{
					StyleDesigner.BorderWidth = new BorderWidthDesigner(value);
					RaiseComponentChanged();
				}
			}
		}

		[ShadowProperty("PropertyBorderStyle", "PropertyBorderStyleDescription")]
		[Category("Appearance")]
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle))]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.EnumExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BorderStyle
		{
			get => StyleDesigner.ComputedStyle.BorderStyle.Default;
			set
			{
				if (StyleDesigner.ComputedStyle.BorderStyle.Default != value)
				{
					StyleDesigner.BorderStyle = new BorderStyleDesigner(value);
					RaiseComponentChanged();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Axis line part, which edits the color, end cap and line style of one axis chosen from the
	/// part type and index passed to Initialize.
	/// </summary>
	internal sealed class AxisLineDesciptor : StyledPartDescriptor
	{
		#region Fields
		private PageReportModel.Axis _realAxis;
		#endregion

		#region Utilities

		protected override void InitActionList()
		{
			ActionLists.Add(new ChartPartActionList(this));
		}

		internal override void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			base.Initialize(chartDesigner, partType, numberGliph);
			// For AxisYLine, the index selects the value axis, so numberGliph 1 means the second
			// entry of ChartValueAxes; AxisXLine uses the category axis, and any other part type
			// leaves _realAxis null.
			if (partType == ChartParts.AxisYLine)
			{
				_realAxis = Chart.ChartValueAxes[numberGliph].Axis;
			}
			else if (partType == ChartParts.AxisXLine)
			{
				_realAxis = Chart.CategoryAxis.Axis;
			}
			// The axis is also the styled object, so Style edits go to the axis's own Style.
			_realPart = _realAxis;
		}

		[ShadowProperty("PropertyAxisColor", "PropertyAxisColorDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DefaultBorderColorConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public BorderColorDesigner AxisColor
		{
			// Exposes the whole BorderColorDesigner built from the computed border color. The
			// setter assigns it without comparing values, so every assignment raises a change.
			get => new BorderColorDesigner(StyleDesigner.ComputedStyle.BorderColor);
			set
			{
				StyleDesigner.BorderColor = value;
				RaiseComponentChanged();
			}
		}

		[ShadowProperty("PropertyAxisEndCap", "PropertyAxisEndCapDescription")]
		[Category("Appearance")]
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.AxisEndCap))]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.EnumExpressionInfoConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AxisEndCap
		{
			// The end cap is read and written directly on the axis model, not through the style
			// designer.
			get => _realAxis.EndCap;
			set
			{
				if (_realAxis.EndCap != value)
				{
					_realAxis.EndCap = value;
					RaiseComponentChanged();
				}
			}
		}

		[ShadowProperty("PropertyAxisStyle", "PropertyAxisStyleDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DefaultBorderStyleConverter))]
		[Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public BorderStyleDesigner BorderStyle
		{
			// Like AxisColor, it wraps the computed border style in a new designer, and every
			// assignment raises a change.
			get => new BorderStyleDesigner(StyleDesigner.ComputedStyle.BorderStyle);
			set
			{
				StyleDesigner.BorderStyle = value;
				RaiseComponentChanged();
			}
		}

		#endregion
	}
}
