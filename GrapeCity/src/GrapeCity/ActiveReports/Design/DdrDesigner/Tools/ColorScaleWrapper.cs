/*
 * Holds the expressions for a three-point color scale: the value being scaled, minimum, middle and
 * maximum thresholds, and a color for each threshold. Threshold properties carry an integer
 * expression converter and the expression editor. Color properties carry a color converter and
 * editor that allow Transparent, so a property grid can display and edit each one in a suitable
 * way.
 */
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
  internal sealed class ColorScaleWrapper
  {
    private ExpressionInfo _value;
    private ExpressionInfo _minimum;
    private ExpressionInfo _minimumColor;
    private ExpressionInfo _middle;
    private ExpressionInfo _middleColor;
    private ExpressionInfo _maximum;
    private ExpressionInfo _maximumColor;

    /// <summary>
    /// Only Value comes from the caller. The thresholds start as the literal expressions 0, 50 and
    /// 100, and the colors start as Silver, Gainsboro and WhiteSmoke, matched in that order.
    /// </summary>
    internal ColorScaleWrapper(ExpressionInfo value)
    {
      _value = value;
      _minimum = ExpressionInfo.FromString("0");
      _minimumColor = ExpressionInfo.FromString("Silver");
      _middle = ExpressionInfo.FromString("50");
      _middleColor = ExpressionInfo.FromString("Gainsboro");
      _maximum = ExpressionInfo.FromString("100");
      _maximumColor = ExpressionInfo.FromString("WhiteSmoke");
    }

    /// <summary>
    /// Every setter stores the expression it receives without checks, so nothing keeps Minimum,
    /// Middle and Maximum in ascending order.
    /// </summary>
    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Value
    {
      get { return _value; }
      set { _value = value; }
    }

    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Minimum
    {
      get { return _minimum; }
      set { _minimum = value; }
    }

    [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
    [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
    public ExpressionInfo MinimumColor
    {
      get { return _minimumColor; }
      set { _minimumColor = value; }
    }

    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Middle
    {
      get { return _middle; }
      set { _middle = value; }
    }

    [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
    [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
    public ExpressionInfo MiddleColor
    {
      get { return _middleColor; }
      set { _middleColor = value; }
    }

    [TypeConverter(typeof(IntegerExpressionInfoConverter))]
    [Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
    public ExpressionInfo Maximum
    {
      get { return _maximum; }
      set { _maximum = value; }
    }

    [TypeConverter(typeof(ColorTransparentExpressionInfoConverter))]
    [Editor(typeof(ColorTypeEditorWithTransparent), typeof(UITypeEditor))]
    public ExpressionInfo MaximumColor
    {
      get { return _maximumColor; }
      set { _maximumColor = value; }
    }

  }
}
