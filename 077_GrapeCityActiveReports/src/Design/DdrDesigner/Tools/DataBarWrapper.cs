/*
 * Holds the six expressions of a data bar as editable properties: value, minimum, zero baseline,
 * maximum, bar color and negative color. The constructor sets their default expressions.
 * Attributes choose the property-grid converter and editor: the four numeric properties use an
 * integer expression converter and the expression editor, and the two color properties use a color
 * editor that allows transparent.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
  internal sealed class DataBarWrapper
  {
    private ExpressionInfo _value;
    private ExpressionInfo _minimum;
    private ExpressionInfo _zero;
    private ExpressionInfo _maximum;
    private ExpressionInfo _color;
    private ExpressionInfo _negativeColor;

    internal DataBarWrapper()
    {
      // The defaults place the bar value 50 inside the 0 to 100 range, with the baseline at the
      // minimum. The color defaults to Green, and the negative color gets an empty expression.
      this._value = ExpressionInfo.FromString("50");
      this._minimum = ExpressionInfo.FromString("0");
      this._zero = ExpressionInfo.FromString("0");
      this._maximum = ExpressionInfo.FromString("100");
      this._color = ExpressionInfo.FromString("Green");
      this._negativeColor = ExpressionInfo.FromString("");
    }

    /// <summary>
    /// This converter governs how the property grid parses and shows text for the expression.
    /// </summary>
    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Value
    {
      get
      {
        return this._value;
      }
      set
      {
        // The setters store whatever is passed, null included, with no range or type check.
        this._value = value;
      }
    }

    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Minimum
    {
      get
      {
        return this._minimum;
      }
      set
      {
        this._minimum = value;
      }
    }

    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Zero
    {
      get
      {
        return this._zero;
      }
      set
      {
        this._zero = value;
      }
    }

    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Maximum
    {
      get
      {
        return this._maximum;
      }
      set
      {
        this._maximum = value;
      }
    }

    /// <summary>
    /// These color properties use a converter and editor that also accept transparent.
    /// </summary>
    [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
    [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
    public ExpressionInfo Color
    {
      get
      {
        return this._color;
      }
      set
      {
        this._color = value;
      }
    }

    [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
    [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
    public ExpressionInfo NegativeColor
    {
      get
      {
        return this._negativeColor;
      }
      set
      {
        this._negativeColor = value;
      }
    }
  }
}
