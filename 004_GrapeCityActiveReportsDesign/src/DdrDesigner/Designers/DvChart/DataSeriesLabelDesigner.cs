/*
 * Presents a series data label in the property grid. Value, text position and offset are shown as
 * plain component properties. The connecting line and the border are nested child designers.
 * Background color, color, font, text decoration and format come from a style designer over the
 * label style. The owning report item is kept as Parent for the IReportItemChild contract.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart {
  // ReSharper disable once InheritdocConsiderUsage
  /// <inheritdoc />
  // ReSharper disable once RedundantExtendsListEntry
  internal class DataSeriesLabelDesigner : ItemDesignerBase<DataLabel>, IReportItemChild {

    /// <summary>
    /// The report item this label belongs to, set once in the constructor.
    /// </summary>
    public ReportItem Parent { get; private set; }

    public DataSeriesLabelDesigner(DataLabel component, ReportItem parent)
      : base(component) {
      Component = component;

      Parent = parent;

      // Value
      ComponentProperty(x => x.Value, Categories.Data, new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Value_Description),
        Attributes.Get<TypeConverterAttribute>(typeof(FieldsListVariantExpressionInfoConverter)));

      // TextPosition
      ComponentProperty(x => x.TextPosition, Categories.Appearance,
        new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_TextPosition_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesLabelDesigner_TextPosition_Description));

      // Offset
      ComponentProperty(x => x.Offset, Categories.Appearance,
        new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_Offset_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Offset_Description));

      // Line
      Line = new ChartLineDesigner(component.ConnectingLineStyle, false, false, false);
      // LinePosition is a member of the label component itself. It is attached to the Line
      // designer so that it appears nested under Line together with the connecting-line style.
      Line.AddProperty(component, x => x.LinePosition,
        new DisplayNameAttribute(Resources.LineStyleDesigner_LinePosition_DisplayName),
        new DescriptionAttribute(Resources.LineStyleDesigner_LinePosition_Description));
      AddProperty(this, x => x.Line, Categories.Appearance,
        new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_Line_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Line_Description));

      // Border
      Border = new LineStyleDesigner(component.Style, false, false, false);
      // Border and the Style designer below both wrap the same component.Style object, so edits in
      // either one change one shared style.
      AddProperty(this, x => x.Border, Categories.Appearance,
        new DisplayNameAttribute(Resources.DataSeriesLabelDesigner_Border_DisplayName),
        new DescriptionAttribute(Resources.DataSeriesLabelDesigner_Border_Description));

      // Style
      Style = new StyleDesignerEx(component.Style,
        Styles.BackgroundColor,
        Styles.Color,
        Styles.Font,
        Styles.TextDecoration,
        Styles.Format);
      // Style's selected properties are pulled onto this designer after all the others. The Style
      // property is declared last for the same ordering reason.
      GrabProperties(Style);
    }

    public LineStyleDesigner Border { get; private set; }

    public ChartLineDesigner Line { get; private set; }

    // intentionally last
    public StyleDesignerEx Style { get; private set; }
  }
}
