/*
 * Presents a chart's plot area in the designer, with its background styles handled by the
 * inherited style machinery and the line drawn between series held as a second, separate style.
 * The series-line style is read by reflection from the part's SeriesLineStyle property and wrapped
 * lazily in its own StyleDesigner. That designer's properties are merged into this descriptor's
 * list, and GetProperties then hides the three SeriesLine entries for chart kinds that don't use
 * them. Each setter compares with the current computed value first and raises a component change
 * only when the value really differs.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Win.Internal;
using static GrapeCity.ActiveReports.Design.Win.Internal.ChartInteractionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class PlotAreaDescriptor :
		StyledPartDescriptor
	{
		private Styles[] _stylesArray;
		private PropertyInfo _seriesLineStyleProperty;
		private StyleDesigner _seriesLineStyleDesigner;

		#region Actions

		/// <summary>
		/// Holds PlotAreaStyles once Initialize has run, and is null before that.
		/// </summary>
		protected override Styles[] StyleProperties => _stylesArray;

		protected override void InitActionList()
		{
			ActionLists.Add(new AreaActionList(this));
		}

		#endregion

		#region Methods

		#region Initialization

		private static readonly Styles[] PlotAreaStyles = {
			Styles.BackgroundColor,
			Styles.BackgroundGradientEndColor,
			Styles.BackgroundGradientType
		};

		/// <summary>
		/// Part type and glyph number are passed to the base only, and the described part is always
		/// the chart's PlotArea.
		/// </summary>
		internal override void Initialize(ChartDesigner chartDesigner, ChartParts partType, int numberGliph)
		{
			base.Initialize(chartDesigner, partType, numberGliph);
			_stylesArray = PlotAreaStyles;

			_realPart = Chart.PlotArea;
		}

		#endregion

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			var properties = base.GetProperties(attributes);
			// Series-line properties stay visible only for Line or Column charts of Normal or
			// Stacked subtype; a Bar chart, or a Line chart of any other subtype, loses all three.
			if (this.Chart.Type == ChartType.Line || this.Chart.Type == ChartType.Column)
			{
				if ((this.Chart.Subtype == ChartSubtype.Normal || this.Chart.Subtype == ChartSubtype.Stacked))
				{
					return properties;
				}
			}
			return ReportHelper.ExcludeByName(properties, "SeriesLineColor", "SeriesLineWidth",
				"SeriesLineStyle");
		}


		/// <summary>
		/// The border groups of the series-line StyleDesigner supply its color, style and width.
		/// </summary>
		private static readonly Styles[] SeriesLineStyles =
		{
			Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth
		};

		[ShadowProperty("PropertySeriesLineColor", "PropertySeriesLineColorDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorExpressionInfoConverter))]
		[Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo SeriesLineColor
		{
			get { return SeriesLineStyleDesigner.ComputedStyle.BorderColor.Default; }
			set
			{
				if (SeriesLineStyleDesigner.ComputedStyle.BorderColor.Default == value)
				{
					return;
				}
				// A new BorderColorDesigner replaces the old one rather than being edited in
				// place, and equal values return early so no change event fires.
				SeriesLineStyleDesigner.BorderColor = new BorderColorDesigner(value);
				RaiseComponentChanged();
			}
		}

		[ShadowProperty("PropertySeriesLineStyle", "PropertySeriesLineStyleDescription")]
		[Category("Appearance")]
		[ExpressionBaseType(typeof(BorderStyle))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo SeriesLineStyle
		{
			get { return SeriesLineStyleDesigner.ComputedStyle.BorderStyle.Default; }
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
		[TypeConverter(typeof(LengthExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo SeriesLineWidth
		{
			get { return SeriesLineStyleDesigner.ComputedStyle.BorderWidth.Default; }
			set
			{
				if (SeriesLineStyleDesigner.ComputedStyle.BorderWidth.Default != value)
				{
					SeriesLineStyleDesigner.BorderWidth = new BorderWidthDesigner(value);
					RaiseComponentChanged();
				}
			}
		}

		private PropertyInfo SeriesLineStylePropertyInfo
		{
			get
			{
				// Looks up the SeriesLineStyle property on the runtime type of _realPart once and
				// caches it, so Initialize must have set _realPart before first use.
				return
					_seriesLineStyleProperty ??
					(_seriesLineStyleProperty = _realPart.GetType().GetProperty("SeriesLineStyle"));
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Style StyleForSeriesLine
		{
			get { return ((Style)SeriesLineStylePropertyInfo.GetValue(_realPart, null)); }
			set
			{
				// The comparison is by reference, so assigning an equal but distinct Style object
				// still writes it and raises a change.
				if ((object)StyleForSeriesLine == value)
				{
					return;
				}
				// The reflective write and the change notification run inside one ComponentUpdate
				// scope on the designer's component.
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


		private void EnsureSeriesLineStyleDesignerInitialized()
		{
			if (_seriesLineStyleDesigner != null)
			{
				return;
			}
			// The field is assigned before registration because RegisterSeriesLineStyles reads
			// SeriesLineStyleDesigner, which calls back into this method; if the field were still
			// null, that would recurse without end. An empty array is used if SeriesLineStyles is
			// null.
			_seriesLineStyleDesigner = new StyleDesigner(StyleForSeriesLine, Chart, SeriesLineStyles ?? new Styles[0]);
			RegisterSeriesLineStyles(this);
		}

		private void RegisterSeriesLineStyles(IComponent owner)
		{
			if (SeriesLineStyleDesigner == null)
			{
				return;
			}
			// Gives the inner designer an ItemSite with this descriptor as owner and an empty
			// name, before its properties are collected.
			SeriesLineStyleDesigner.Site = new ItemSite(owner, SeriesLineStyleDesigner, string.Empty);
			if (SeriesLineStyles == null)
			{
				return;
			}
			GrabSeriesLineProperties(SeriesLineStyleDesigner);
		}

		private void GrabSeriesLineProperties<T>(T item) where T : ItemDesignerBase
		{
			// Every property descriptor of the inner designer is passed to AddForeignProperties
			// together with the designer that owns them.
			var typedProperties = item.GetProperties().OfType<PropertyDescriptor>();
			AddForeignProperties(item, typedProperties);
		}

		#endregion

		#region PropertiesPanel

		[ShadowProperty("PropertyBorderColor", "PropertyBorderColorDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(ColorExpressionInfoConverter))]
		[Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
		private ExpressionInfo BorderColor
		{
			// Unlike the SeriesLine properties, these border properties go through the inherited
			// StyleDesigner rather than the series-line one.
			get { return StyleDesigner.ComputedStyle.BorderColor.Default; }
			set
			{
				if (StyleDesigner.ComputedStyle.BorderColor.Default == value)
				{
					return;
				}
				StyleDesigner.BorderColor = new BorderColorDesigner(value);
				RaiseComponentChanged();
			}
		}

		[ShadowProperty("PropertyBorderWidth", "PropertyBorderWidthDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(LengthExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo BorderWidth
		{
			get { return StyleDesigner.ComputedStyle.BorderWidth.Default; }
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
		[ExpressionBaseType(typeof(BorderStyle))]
		[TypeConverter(typeof(EnumExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ExpressionInfo BorderStyle
		{
			get { return StyleDesigner.ComputedStyle.BorderStyle.Default; }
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
}
