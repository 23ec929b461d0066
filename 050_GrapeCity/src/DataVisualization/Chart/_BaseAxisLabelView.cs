/*
 * Represents one axis label, holding its text and data value, and draws it through a cached
 * _TextView that it builds on first use and that handles measuring, layout, hover and rendering.
 * Styles come in layers: settings from the configuration and the plot area, then the label's own
 * text style (a copy of the axis text style with the axis label style merged in). The hover style
 * copies the normal style and adds the axis hover style. Setting an auto overflow marks the text
 * view stale, so the next _measure builds a new one. Drawing rotates the text around a stored
 * location when an angle is set, and the rotated rectangle set by the layout code serves for hit
 * testing, shapes, and the context's list of axis labels.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System;
  using System.Collections.Generic;
  using GrapeCity.Common;
  using GrapeCity.DataVisualization.Options;
  using GrapeCity.DataVisualization.TypeScript;

  public class _BaseAxisLabelView : _BaseView<IAxisView>, IAxisLabelView
  {
    /// <summary>
    /// The text style is built last because _setAndInitializeTextStyle reads the axis definition
    /// through the owner axis view, which the base constructor receives.
    /// </summary>
    public _BaseAxisLabelView(IAxisView axisView, string label, DataValueType value, List<string> wordSeparators = null) : base(axisView)
    {
      this._value = value;
      this._label = label;
      this._wordSeparators = wordSeparators;
      this._setAndInitializeTextStyle();
    }

    //#hover

    public bool hover
    {
      get
      {
        return this._isHover();
      }
      set
      {
        //updateHover
        this._updateHover(value);
      }
    }

    private bool _isHover0;

    public bool _isHover() //isHover
    {
      return this._isHover0;
    }

    public void _updateHover(bool value) //updateHover
    {
      // When the value is unchanged the method returns early, so the text view is not told about a
      // hover change that did not happen.
      if (this._isHover0 == value)
      {
        return;
      }

      this._isHover0 = value;
      this._onHoverChanged();
    }

    protected virtual string _createIdentityContent() //createIdentityContent
    {
      // The identity hashes the text "axis-label" joined with the value and the label text; _id
      // puts the axis id in front of it, so labels on different axes get different ids.
      return _Util.HashCode(@"axis-label" + value.toString() + label);
    }

    protected void _onHoverChanged() //onHoverChanged
    {
      {
        // _textView() builds the text view if none exists yet, so a hover change before the first
        // measure still creates it.
        this._textView()._updateHover(this._isHover());
      }
    }

    //#hover

    public DataValueType _value { get; private set; }

    protected string _label;

    protected List<string> _wordSeparators;

    public virtual string label => this._label;

    private double? _textAngle;

    public double? _getTextAngle() //getTextAngle
    {
      return this._textAngle;
    }

    public void _setTextAngle(double? value) //setTextAngle
    {
      this._textAngle = value;
    }

    private IPoint _textLocation;

    public IPoint _getTextLocation() //getTextLocation
    {
      return this._textLocation;
    }

    public void _setTextLocation(IPoint value) //setTextLocation
    {
      this._textLocation = value;
    }

    /// <summary>
    /// Starts as an all-zero rectangle so hit testing and _shape have a shape before layout sets a
    /// real one.
    /// </summary>
    private _RectangleShape _rotatedRectangle2 = new _RectangleShape(0, 0, 0, 0, 0);

    public _RectangleShape _getRotatedRectangle() //getRotatedRectangle
    {
      return this._rotatedRectangle2;
    }

    public void _setRotatedRectangle(_RectangleShape value) //setRotatedRectangle
    {
      // An equal rectangle (by equalsWith) keeps the existing instance, and a different one
      // replaces it.
      if (!this._rotatedRectangle2.equalsWith(value))
      {
        this._rotatedRectangle2 = value;
      }
    }

    private IStyle _normalStyle;

    private IStyle _getNormalStyle() //getNormalStyle
    {
      // The style is built once and cached, so option changes made after the first call do not
      // reach it. Text styles are applied from configuration, then plot area, then this label.
      // Fills and line styles are applied from configuration, then plot area, then axis.
      if (this._normalStyle == null)
      {
        var style = _StyleUtility._buildStyle();

        _OptionUtility._applyTextStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle);
        _OptionUtility._applyTextStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle);

        _OptionUtility._applyTextStyleOption(style, this._textStyleOption);

        _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.backgroundColor);
        _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.style.backgroundColor);
        _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.backgroundColor);
        _OptionUtility._applyFillOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.style.backgroundColor);
        _OptionUtility._applyFillOption(style, this._getAxisView()._getDefinition()._option.style.backgroundColor);

        _OptionUtility._applyLineStyleFromStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.style);
        _OptionUtility._applyLineStyleFromStyleOption(style, this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.style);
        _OptionUtility._applyLineStyleFromStyleOption(style, this._getAxisView()._getDefinition()._option.style);

        this._normalStyle = style;
      }

      return this._normalStyle;
    }

    private IStyle _hoverStyle;

    private IStyle _getHoverStyle() //getHoverStyle
    {
      if (this._hoverStyle == null)
      {
        // The normal style is copied first so that the axis hover options are applied to the copy
        // and the cached normal style stays unchanged.
        var style = _StyleCloneMaker._styleCloneMaker._cloneOf(this._getNormalStyle());
        _OptionUtility._applyTextStyleOption(style, this._getAxisView()._getDefinition()._option.hoverStyle);
        this._hoverStyle = style;
      }

      return this._hoverStyle;
    }

    private TextOverflow? _autoOverflow;

    public TextOverflow _textOverflow()
    {
      // Order of precedence: the label's own overflow, then the auto overflow, then the plot area,
      // then the configuration, and Clip when all are null. For example, with no label overflow
      // but an auto overflow set, the auto overflow wins over any plot-area setting.
      if (this._textStyleOption.overflow != null)
      {
        return (TextOverflow)this._textStyleOption.overflow;
      }
      else if (this._autoOverflow != null)
      {
        return (TextOverflow)this._autoOverflow;
      }
      else if (this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.overflow != null)
      {
        return (TextOverflow)this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.overflow;
      }
      else if (this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.overflow != null)
      {
        return (TextOverflow)this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.overflow;
      }
      else
      {
        return TextOverflow.Clip;
      }
    }

    private HAlign? _getAlignment()
    {
      // Follows the same precedence as _textOverflow but has no auto step, and returns null when
      // no level sets an alignment.
      if (this._textStyleOption.alignment != null)
      {
        return (HAlign)this._textStyleOption.alignment;
      }
      else if (this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.alignment != null)
      {
        return (HAlign)this._getAxisView()._getCoordinateSystemView()._getDefinition()._plotAreaOption.textStyle.alignment;
      }
      else if (this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.alignment != null)
      {
        return (HAlign)this._getAxisView()._getCoordinateSystemView()._getDefinition()._dvConfigOption.textStyle.alignment;
      }
      else
      {
        return null;
      }
    }

    private ITextView _textView0;

    public ITextView _textView() //textView
    {
      if (this._textView0 == null)
      {
        // The overflow, styles and alignment are read once at creation, so a later auto overflow
        // change only takes effect after _measure throws this instance away.
        this._textView0 = new _TextView(
          this,
          this.label, //content
          this._textOverflow(), //overflow
          null, // maxWidth
          HAlign.Left,
          VAlign.Middle,
          this._getNormalStyle(),
          this._getHoverStyle(),
          this._getAlignment(),
          this._wordSeparators
        );
      }

      return this._textView0;
    }

    private bool _autoTextChanged;

    public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
    {
      if (this._autoTextChanged)
      {
        // Dropping the cached view makes the _textView() call below build a new one that uses the
        // overflow now returned by _textOverflow.
        this._textView0 = null;

        this._autoTextChanged = false;
      }

      return this._textView()._measure(render, suggestedSize);
    }

    public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
    {
      this._textView()._layout(render, rectangle, context);
    }

    protected override void _drawView(IRender render, IRenderContext context)
    {
      var angle2 = this._getTextAngle();
      var location2 = this._getTextLocation();

      // Rotation needs a nonzero angle and a known location; otherwise the transform is cleared so
      // a rotation from an earlier draw does not remain.
      if (angle2 != null && angle2 != 0 && location2 != null)
      {
        var matrix = _MatrixUtility._buildRotateMatrix(
          _Util.degree2Rad((double)angle2),
          location2
        );

        this._textView()._transform = matrix;
      }
      else
      {
        this._textView()._transform = null;
      }

      this._textView()._render(render, context);

      // The rotated rectangle is pushed after every render, rotated or not, so the context gets
      // whatever rectangle was last given to _setRotatedRectangle.
      context._axisLabels.push(this._getRotatedRectangle());
    }

    public override IQueryInterface queryInterface(string name)
    {
      // Both interface names return this object, and any other name goes to the base lookup.
      switch (name)
      {
        case "IAxisLabelModel":
          return this;
        case "IShapeModel":
          return this;
      }

      return base.queryInterface(name);
    }

    private ITextStyleOption _textStyleOption;

    private void _setAndInitializeTextStyle() //initializeTextStyle
    {
      // labelStyle is merged into the object returned by _cloneOf, not into the axis definition's
      // textStyle itself.
      var textStyleOption = (_TextStyleOption)_TextStyleOptionCloneMarker._textStyleOptionCloneMarker._cloneOf(this._getAxisView()._getDefinition()._option.textStyle);

      _TextStyleOptionExtension._mergeToInternalTextStyleOption(textStyleOption, this._getAxisView()._getDefinition()._option.labelStyle);

      this._textStyleOption = textStyleOption;
    }

    public bool _canLabelWrap(IAxisLabelLayoutPolicy axisLabelLayoutPolicy, IRender render, ISize suggestedSize) //canLabelWrap
    {
      // The decision rests with the layout policy, which checks the label text against the
      // suggested width.
      if (axisLabelLayoutPolicy._canWordWrap(this.label, suggestedSize.width, render))
      {
        return true;
      }

      return false;
    }

    public TextOverflow? _getAutoOverflow() //getAutoOverflow
    {
      return this._autoOverflow;
    }

    public void _setAutoOverflow(TextOverflow? value) //setAutoOverflow
    {
      // Setting the same value again does not flag a rebuild, so _measure keeps the current text
      // view.
      if (this._autoOverflow == value)
      {
        return;
      }

      this._autoOverflow = value;

      this._autoTextChanged = true;
    }

    public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)//hitTest
    {
      // A label at another z level returns null at once, without asking the base hit test.
      if (this._zLevel != currentZLevel)
      {
        return null;
      }

      if (this._visible)
      {
        var shape = this._getRotatedRectangle();

        if (shape != null)
        {
          // The test uses the rotated rectangle, not the text view's rectangle. If the prediction
          // rejects a hit, null is returned without asking the base; a point outside the rectangle
          // goes on to the base hit test.
          if (_ShapeUtil._shapeContainsPoint(shape, point))
          {
            var hitTestResult = new HitTestResult(point, this, this, ElementType.AxisLabel);

            if (prediction == null)
            {
              return hitTestResult;
            }

            if (prediction.predicate(hitTestResult))
            {
              return hitTestResult;
            }
            else
            {
              return null;
            }
          }
        }
      }

      return base._hitTest(point, currentZLevel, prediction);
    }

    public IAxisView _getAxisView() //getAxisView
    {
      return this._ownerView;
    }

    private string _id1;

    public string _id() //id
    {
      // The id is computed on first call and cached, so it keeps the axis id it had at that
      // moment.
      if (this._id1 == null)
      {
        this._id1 = this._getAxisView()._id() + this._createIdentityContent();
      }

      return this._id1;
    }

    public void _applyConditionFormattingRule(IConditionalFormattingRule rule) //applyConditionFormattingRule
    {
      rule._evaluate(this);
    }

    public void _afterApplyConditionFormattingRules() //afterApplyConditionFormattingRules
    {
    }

    public void _translate(double dx, double dy) //translate
    {
      // Changes the text view's rectangle in place; the stored rotated rectangle and text location
      // are not moved.
      var rect = this._textView()._getRectangle();

      rect.left += dx;
      rect.top += dy;
    }

    public DataValueType value => this._value;

    public ITextStyleOption textStyle
    {
      get
      {
        return this._textStyleOption;
      }
      set
      {
        this._textStyleOption = value;
      }
    }

    public virtual List<IViewModel> relatedModels()
    {
      var relatedModels = new List<IViewModel>();

      // The index is this label's 1-based position among the axis label views; for example, the
      // third label gives 3, and a label not in the list gives 0.
      var index = this._getAxisView()._labelViews().indexOf(this as IAxisLabelView) + 1;
      var value = this._value;

      var views = this._getAxisView()._getCoordinateSystemView()._getPlotViews();
      for (var i = 0; i < views.Length; i++)
      {
        var plotView = views[i];

        if (plotView is ICartesianPlotView)
        {
          var cartesianGroupViews = (plotView as ICartesianPlotView)._getCartesianGroupViews();

          foreach (var cartesianGroupView in cartesianGroupViews)
          {
            var cartesianSeriesViews = cartesianGroupView._getCartesianSeriesViews();
            foreach (var cartesianSeriesView in cartesianSeriesViews)
            {
              var cartesianPointViews = cartesianSeriesView._getCartesianPointViews();
              foreach (var cartesianPointView in cartesianPointViews)
              {
                // A point qualifies only when its x value matches this label's value and its x
                // value index equals the label index; points with no x value index are skipped.
                if ((!_Util.sameValue(cartesianPointView._getXValue(), value)))
                {
                  continue;
                }

                var cartesianXValueIndex = cartesianPointView._getXValueIndex();
                var axisLabelIndex = index;
                if ((cartesianXValueIndex != null))
                {
                  if ((cartesianXValueIndex == axisLabelIndex))
                  {
                    relatedModels.push(cartesianPointView);
                  }
                }
                else
                {
                  continue;
                }
              }
            }
          }
        }
      }

      return relatedModels;
    }

    public IShape _shape()
    {
      // Returns a clone, so callers cannot change the stored rectangle that hit testing uses.
      return this._getRotatedRectangle().clone();
    }

    public List<IShape> shapes => new List<IShape> { this._shape() };

    public ElementType type => ElementType.AxisLabel;

    public IViewModel parent => this._getAxisView();
  }
}
