/*
 * Presents a series marker in the property grid. Before building any designers, the constructor
 * writes concrete defaults into the marker style wherever the border width or border style is
 * still inherited. It then adds a border designer and only the background color from the style.
 * Visibility, size, shape, opacity and border opacity follow as direct marker properties, with
 * both opacities shown as percentages.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.RIDesigners.ComponentDesigners;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart {
  // ReSharper disable once InheritdocConsiderUsage
  /// <inheritdoc />
  internal class DataSeriesMarkerDesigner : ItemDesignerBase<Marker> {
    /// <summary>
    /// Gets the Plot property for internal use only.
    /// </summary>
    public Plot Plot { get; private set; }

    public DataSeriesMarkerDesigner(Marker component, Plot plot) : base(component) {
      Plot = plot;
      // Creating the designer changes the model: an inherited border width becomes an explicit
      // "1pt" default.
      if (component.Style.BorderWidth.Default.IsInheritedValue()) {
        component.Style.BorderWidth.Default = ExpressionInfo.FromString("1pt");
      }
      if (component.Style.BorderStyle.Default.IsInheritedValue()) {
        // nameof yields the literal "None", so an inherited border style is stored as the
        // expression "None".
        component.Style.BorderStyle.Default = ExpressionInfo.FromString(nameof(LineStyle.None));
      }
      Border = new LineStyleDesigner(component.Style, false, false, false);
      AddProperty(this, x => x.Border, Categories.Appearance,
        new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Border_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Border_Description));

      // Only BackgroundColor is taken from the style here, because border settings are already
      // covered by the Border designer.
      GrabProperties(new StyleDesigner(component.Style, new[] { Styles.BackgroundColor }, false));

      AddProperty(Component, x => x.Visible, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Visible_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Visible_Description));
      
      AddProperty(component, x => x.Size, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Size_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Size_Description));
      
      AddProperty(component, x => x.Shape, new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_Shape_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_Shape_Description));
      
      AddProperty(component, x => x.Opacity,
        new TypeConverterAttribute(typeof(PercentageValueConverter))
      );
      // BorderOpacity uses the same percentage converter as Opacity and also gets its own display
      // name and description.
      AddProperty(component, x => x.BorderOpacity,
        new TypeConverterAttribute(typeof(PercentageValueConverter)),
        new DisplayNameAttribute(Resources.DataSeriesMarkerDesigner_BorderOpacity_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesMarkerDesigner_BorderOpacity_Description));
    }

    public LineStyleDesigner Border { get; private set; }
  }
}
