/*
 * Lets one legend series of a chart plot be edited in the property grid by registering its
 * properties on this designer, some only for certain plot types, modes or legend subclasses. The
 * constructor runs Initialize, which decides the set of rows once: Field appears only for
 * non-polar plots in Fields mode, IconColor for size and shape legends, and Ranges for size
 * legends. After that, the Mode property keeps the Field row in step: setting Mode adds or removes
 * it, and even reading Mode can reset the series to None. Title goes through the report's
 * localization helpers first and falls back to the plot's series of the matching legend type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.Enterprise.Data.Expressions;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using Color = System.Drawing.Color;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[TypeConverter(typeof(PlotVisibilityConverter))]
	internal class LegendSeriesDesigner : DvChartPartDesigner<LegendSeries>, IPlotItem
	{
		/// <summary>
		/// Chart designer whose component site supplies the PropertyGrid service; RemoveField and
		/// AddCustomField use it, and a null designer or missing grid just skips the refresh.
		/// </summary>
		private DvChartDesigner designer;

		public Plot ParentPlot { get; private set; }

		/// <summary>
		/// Modal editor for the Action row: rather than editing the value in place, it runs the
		/// explorer's Edit command on the parent chart for this legend's type.
		/// </summary>
		private class LegendActionUITypeEditor : UITypeEditor
		{
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				// Without a context, or when the instance is not a component, the base editor
				// handles the value.
				if (context == null)
				{
					return base.EditValue(context, provider, value);
				}
				if (context.Instance == null || !(context.Instance is IComponent))
				{
					return base.EditValue(context, provider, value);
				}
				PropertyItemProvider propertyItemProvider = PropertyItemProvider.Create((IComponent)context.Instance);
				ICollection result = null;
				LegendSeriesDesigner legendDes = propertyItemProvider.CurrentComponent as LegendSeriesDesigner;
				if (legendDes == null)
				{
					throw new Exception("Invalid current component.");
				}
				// Passes only this legend's type, so the edit is scoped to one legend of the
				// parent chart.
				propertyItemProvider.ExecuteCommand(ExplorerCommands.Edit, (IComponent)legendDes.Parent, new LegendType[1] { legendDes.LegendType }, out result);
				// When the instance is a ReportItem its Action is returned so the grid shows what
				// the edit produced; otherwise the incoming value goes back as passed.
				ReportItem reportItem = context.Instance as ReportItem;
				if (reportItem == null)
				{
					return value;
				}
				return reportItem.Action;
			}
		}

		public LegendSeriesDesigner(LegendSeries component, GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart parent, Plot plot, DvChartDesigner chartDes)
		{
			// Initialize does not use the designer field, so it is assigned only afterwards.
			Initialize(component, parent, plot, chartDes.Verbs);
			designer=chartDes;
		}

		public void Initialize(LegendSeries component, GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart parent, Plot plot, System.ComponentModel.Design.DesignerVerbCollection verbs)
		{
			base.Initialize(component, parent, verbs);
			ParentPlot = plot;
			ComponentProperty((LegendSeries x) => x.Action, Categories.Common, new EditorAttribute(typeof(LegendActionUITypeEditor), typeof(UITypeEditor)), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Action_Description), new TypeConverterAttribute(typeof(ActionRootConverter)));
			// Field is shown only for non-polar plots in Fields mode. A polar plot in Fields mode
			// gets no row here, and the first read of Mode then resets it to None.
			if (plot.Type != PlotType.Polar && Component.Mode == LegendMode.Fields)
			{
				AddProperty((LegendSeriesDesigner x) => x.Field, Categories.Common, new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)), new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Field_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Field_Description));
			}
			AddProperty((LegendSeriesDesigner x) => x.Mode, Categories.Common, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Mode_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Mode_Description), new TypeConverterAttribute(typeof(LegendModeConverter)));
			AddProperty((LegendSeriesDesigner x) => x.Title, Categories.Appearance);
			ComponentProperty((LegendSeries x) => x.Orientation, Categories.Appearance, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Orientation_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Orientation_Description));
			ComponentProperty((LegendSeries x) => x.Position, Categories.Appearance, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Position_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Position_Description));
			ComponentProperty((LegendSeries b) => b.Hidden, Categories.Appearance, new DisplayNameAttribute(Ddr.PropertyHidden), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Hidden_Description));
			ComponentProperty((LegendSeries m) => m.MaxHeight, Categories.Appearance, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_MaxHeight_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_MaxHeight_Description), new TypeConverterAttribute(typeof(DefaultMaxSizeConverter)));
			ComponentProperty((LegendSeries m) => m.MaxWidth, Categories.Appearance, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_MaxWidth_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_MaxWidth_Description), new TypeConverterAttribute(typeof(DefaultMaxSizeConverter)));
			// IconColor is declared on each legend subclass separately, so each type needs its own
			// cast. It is edited as a Color expression that defaults to the empty expression.
			if (component is SizeLegendSeries)
			{
				ComponentProperty((LegendSeries x) => ((SizeLegendSeries)x).IconColor, Categories.Appearance, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_IconColor_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_IconColor_Description), Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)), Attributes.Get<object, DefaultValueAttribute>(ExpressionInfo.EmptyString), Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<ColorExpressionConverter>)), Attributes.Get<EditorAttribute>(typeof(ColorExpressionEditor)));
			}
			if (component is ShapeLegendSeries)
			{
				ComponentProperty((LegendSeries x) => ((ShapeLegendSeries)x).IconColor, Categories.Appearance, new DisplayNameAttribute(Ddr.LegendSeriesDesigner_IconColor_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_IconColor_Description), Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)), Attributes.Get<object, DefaultValueAttribute>(ExpressionInfo.EmptyString), Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<ColorExpressionConverter>)), Attributes.Get<EditorAttribute>(typeof(ColorExpressionEditor)));
			}
			// Text and title styles expose only color, font and text decoration.
			TextStyle = new StyleDesignerEx(component.TextStyle, new Styles[3]
			{
				Styles.Color,
				Styles.Font,
				Styles.TextDecoration
			});
			AddProperty((LegendSeriesDesigner x) => x.TextStyle, Categories.Appearance);
			TitleStyle = new StyleDesignerEx(component.TitleStyle, new Styles[3]
			{
				Styles.Color,
				Styles.Font,
				Styles.TextDecoration
			});
			AddProperty((LegendSeriesDesigner x) => x.TitleStyle, Categories.Appearance);
			// Border and BackgroundColor both wrap the same component Style. BackgroundColor is
			// pulled in with GrabProperties instead of being added as its own property.
			Border = new LineStyleDesigner(component.Style, false, false, false);
			AddProperty((LegendSeriesDesigner x) => x.Border, Categories.Appearance);
			BackgroundColor = new StyleDesigner(Component.Style, new Styles[1] { Styles.BackgroundColor }, false);
			GrabProperties(BackgroundColor);
			Padding = new PaddingDesigner(component.Style);
			AddProperty((LegendSeriesDesigner x) => x.Padding, Categories.Appearance, new DefaultValueAttribute(PaddingDesigner.DefaultPadding), new TypeConverterAttribute(typeof(PaddingItemDesignerConverter)));
			// Range options exist only for size legends; for other legends Ranges stays null and
			// has no row.
			SizeLegendSeries sizeLegendSeries = component as SizeLegendSeries;
			if (sizeLegendSeries != null)
			{
				Ranges = new RangeOptionCollection(sizeLegendSeries);
				AddProperty((LegendSeriesDesigner x) => x.Ranges, Categories.Appearance, new EditorAttribute(typeof(RangeOptionCollectionEditor), typeof(UITypeEditor)), new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Ranges_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Ranges_Description));
			}
		}

		/// <summary>
		/// Localized under the chart's name with the key "&lt;plot name&gt;.&lt;legend
		/// type&gt;.Title"; for example, a plot named Plot1 with a Color legend uses
		/// "Plot1.Color.Title".
		/// </summary>
		public ExpressionInfo Title
		{
			get
			{
				// Report is null when there is no site, no designer host or no PageReport root;
				// that null is passed to the localization helpers as is.
				PageReport pageReport = ((((IComponent)Parent).Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport);
				// Color picks ColorSeries, Size picks SizeSeries, and any other type falls through
				// to ShapeSeries.
				LegendSeries legendSeries = ((LegendType == LegendType.Color) ? ParentPlot.ColorSeries : ((LegendType != LegendType.Size) ? ParentPlot.ShapeSeries : ParentPlot.SizeSeries));
				Report report = pageReport?.Report;
				string name = Parent.Name;
				string name2 = ParentPlot.Name;
				return DesignerUtilities.GetLocalizedValue(report, name, name2 + "." + LegendType.ToString() + ".Title", legendSeries.Title, ExpressionInfo.FromString);
			}
			set
			{
				PageReport pageReport = ((((IComponent)Parent).Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport);
				Report report = pageReport?.Report;
				string name = Parent.Name;
				string name2 = ParentPlot.Name;
				// When the localization helper accepts the value, it is stored there and the
				// series title is left untouched; only otherwise is it written to the matching
				// series.
				if (DesignerUtilities.SetLocalizedValue(report, name, name2 + "." + LegendType.ToString() + ".Title", value))
				{
					return;
				}
				switch (LegendType)
				{
				case LegendType.Color:
					ParentPlot.ColorSeries.Title = value;
					break;
				case LegendType.Size:
					ParentPlot.SizeSeries.Title = value;
					break;
				case LegendType.Shape:
					ParentPlot.ShapeSeries.Title = value;
					break;
				}
			}
		}

		public StyleDesigner BackgroundColor { get; set; }

		public LineStyleDesigner Border { get; private set; }

		public PaddingDesigner Padding { get; set; }

		public StyleDesignerEx TextStyle { get; set; }

		public StyleDesignerEx TitleStyle { get; private set; }
		
		public RangeOptionCollection Ranges { get; private set; }

		public ExpressionInfo Field
		{
			get
			{
				return Component.Field;
			}
			set
			{
				Component.Field = value;
			}
		}

		public LegendMode Mode
		{
			get
			{
				// Bar, linear and scatter plots support Fields and AutomaticRanges only when they
				// have series groupings.
				bool flag = (ParentPlot.Type == PlotType.Bar || ParentPlot.Type == PlotType.Linear || ParentPlot.Type == PlotType.Scatter);
				// Reading Mode can change the model. A polar plot in Fields or AutomaticRanges
				// mode, or a bar, linear or scatter plot with zero series groupings in either
				// mode, is reset to None and loses its Field row. For example, a Bar plot with no
				// groupings in AutomaticRanges mode returns None.
				if (ParentPlot.Type == PlotType.Polar && (Component.Mode == LegendMode.Fields || Component.Mode == LegendMode.AutomaticRanges))
				{
					SetNoneAndRemove();
				}
				else if (flag && ParentPlot.SeriesGroupings.Count == 0 && (Component.Mode == LegendMode.Fields || Component.Mode == LegendMode.AutomaticRanges))
				{
					SetNoneAndRemove();
				}
				return Component.Mode;
			}
			set
			{
				Component.Mode = value;
				// The condition holds for every mode except Fields. Any other mode clears the
				// field expression and removes its row, while Fields adds the row back.
				if (Component.Mode != LegendMode.Fields || Component.Mode == LegendMode.None)
				{
					Component.Field = ExpressionInfo.EmptyString;
					RemoveField();
				}
				else
				{
					AddCustomField();
				}
			}
		}

		private void SetNoneAndRemove()
		{
			// Raises a component-changed notification with no member or values, so listeners know
			// the mode and field were reset without knowing which property changed.
			Component.Mode = LegendMode.None;
			Component.Field = ExpressionInfo.EmptyString;
			(Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService)?.OnComponentChanged(this, null, null, null);
			RemoveField();
		}

		private void RemoveField()
		{
			// Removes the row by its name "Field", then refreshes the grid so the removal is shown
			// at once.
			RemoveProperty("Field");
			if (designer?.Component?.Site?.GetService(typeof(PropertyGrid)) is PropertyGrid propertyGrid)
			{
				propertyGrid.Refresh();
			}
		}

		private void AddCustomField()
		{
			// Registers Field with the same attributes Initialize uses, so a row added later looks
			// the same as one added at creation.
			AddProperty((LegendSeriesDesigner x) => x.Field, Categories.Common, new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)), new DisplayNameAttribute(Ddr.LegendSeriesDesigner_Field_DisplayName), new DescriptionAttribute(Ddr.LegendSeriesDesigner_Field_Description));
			if (designer?.Component?.Site?.GetService(typeof(PropertyGrid)) is PropertyGrid propertyGrid)
			{
				propertyGrid.Refresh();
			}
		}

		public LegendType LegendType
		{
			get
			{
				return Component.LegendType;
			}
		}

		public void Clear()
		{
			// Starts from an empty Action and empty Field. Mode is then set through the property
			// rather than on the component, so the Field row is removed and the grid refreshed
			// before the change notification.
			Component.Action = new PageReportModel.Action();
			Component.Field = ExpressionInfo.EmptyString;
			Mode = LegendMode.None;
			(Site?.GetService(typeof(IComponentChangeService)) as IComponentChangeService)?.OnComponentChanged(this, null, null, null);
		}

		internal override string GetDisplayName()
		{
			// For example, a size legend shows the generic legend caption, " - ", and the size
			// legend name; an unknown legend type leaves the part after the dash empty.
			return CommonResources.DvChartLegend + " - " + GetLegendName();
		}

		private string GetLegendName()
		{
			return LegendType switch
			{
				LegendType.Color => Ddr.ColorLegendName, 
				LegendType.Shape => Ddr.ShapeLegendName, 
				LegendType.Size => Ddr.SizeLegendName, 
				_ => string.Empty, 
			};
		}
	}
}
