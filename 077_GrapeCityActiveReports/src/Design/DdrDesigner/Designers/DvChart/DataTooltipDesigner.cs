/*
 * Exposes a data series tooltip value to the property grid: the value expression, using a
 * fields-list converter, and its format, under Appearance with a format editor.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal class DataTooltipDesigner : ItemDesignerBase<DataValue> 
  {
    public DataTooltipDesigner(DataValue item) : base(item)
    {
      this.Component = item;
      ComponentProperty(b => b.Value, ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(FieldsListVariantExpressionInfoConverter)));
      ComponentProperty(b => b.Format, Categories.Appearance, ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<FormatExpressionInfoConverter>)), ItemDesignerBase.Attributes.Get<EditorAttribute>(typeof(FormatUITypeEditor)));
    }
  }
}
