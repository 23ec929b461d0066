using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
  public class _PlotEncodingsOption:_Option, IPlotEncodingsOption
  {
    private List<IValueEncodingOption> _values;
    ///<summary>
    ///Gets or sets a list of value encoding configuration, each of which could be a function, a string of path or an index. 
    ///</summary>
    ///<remarks>
    ///Used in list selectors|bubble map|multi-threshold map|multi-level map.
    ///</remarks>
    [JsonConverter(typeof(_ValueEncodingOptionsConverter), false)]
    public List<IValueEncodingOption> values
    {
      get
      {
        return _values;
      }
      set
      {
        if(_values !=value)
        {
          _values = value;
        }
      }
    }
    private ICategoryEncodingOption _category;
    ///<summary>
    ///Gets or sets the category encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_CategoryEncodingOption")]
    public ICategoryEncodingOption category
    {
      get
      {
        return _category;
      }
      set
      {
        if(value==null)
        {
          value = new _CategoryEncodingOption();
        }
        if(_category != value)
        {
          _category = value;
        }
      }
    }
    private List<IDetailEncodingOption> _details;
    ///<summary>
    ///Gets or sets a list of detail data encoding configuration, each of which could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_ArrayOptionConverter), false, "_DetailEncodingOption")]
    public List<IDetailEncodingOption> details
    {
      get
      {
        return _details;
      }
      set
      {
        if(value == null)
        {
          _details = new List<IDetailEncodingOption> { };
        }
        else
        if(_details != value)
        {
          _details = value;
        }
      }
    }
    private IColorEncodingOption _color;
    ///<summary>
    ///Gets or sets the color encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_ColorEncodingOption")]
    public IColorEncodingOption color
    {
      get
      {
        return _color;
      }
      set
      {
        if(value==null)
        {
          value = new _ColorEncodingOption();
        }
        if(_color != value)
        {
          _color = value;
        }
      }
    }
    private ISizeEncodingOption _size;
    ///<summary>
    ///Gets or sets the size encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_SizeEncodingOption")]
    public ISizeEncodingOption size
    {
      get
      {
        return _size;
      }
      set
      {
        if(value==null)
        {
          value = new _SizeEncodingOption();
        }
        if(_size != value)
        {
          _size = value;
        }
      }
    }
    private IShapeEncodingOption _shape;
    ///<summary>
    ///Gets or sets the shape encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_ShapeEncodingOption")]
    public IShapeEncodingOption shape
    {
      get
      {
        return _shape;
      }
      set
      {
        if(value==null)
        {
          value = new _ShapeEncodingOption();
        }
        if(_shape != value)
        {
          _shape = value;
        }
      }
    }
    private IBackgroundColorEncodingOption _backgroundColor;
    ///<summary>
    ///Gets or sets the background color encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_BackgroundColorEncodingOption")]
    public IBackgroundColorEncodingOption backgroundColor
    {
      get
      {
        return _backgroundColor;
      }
      set
      {
        if(value==null)
        {
          value = new _BackgroundColorEncodingOption();
        }
        if(_backgroundColor != value)
        {
          _backgroundColor = value;
        }
      }
    }
    private ILightnessEncodingOption _lightness;
    ///<summary>
    ///Gets or sets the lightness encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_LightnessEncodingOption")]
    public ILightnessEncodingOption lightness
    {
      get
      {
        return _lightness;
      }
      set
      {
        if(value==null)
        {
          value = new _LightnessEncodingOption();
        }
        if(_lightness != value)
        {
          _lightness = value;
        }
      }
    }
    private List<IContentEncodingOption> _text;
    ///<summary>
    ///Gets or sets a list of text content encoding configuration, each of which could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_ArrayOptionConverter), false, "_ContentEncodingOption")]
    public List<IContentEncodingOption> text
    {
      get
      {
        return _text;
      }
      set
      {
        if(value == null)
        {
          _text = new List<IContentEncodingOption> { };
        }
        else
        if(_text != value)
        {
          _text = value;
        }
      }
    }
    private List<IContentEncodingOption> _tooltip;
    ///<summary>
    ///Gets or sets a list of tooltip content encoding configuration, each of which could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_ArrayOptionConverter), false, "_ContentEncodingOption")]
    public List<IContentEncodingOption> tooltip
    {
      get
      {
        return _tooltip;
      }
      set
      {
        if(value == null)
        {
          _tooltip = new List<IContentEncodingOption> { };
        }
        else
        if(_tooltip != value)
        {
          _tooltip = value;
        }
      }
    }
    private ILayoutEncodingOption _layout;
    ///<summary>
    ///Gets or sets the layout encoding configuration, could be a function, a path string or an index. 
    ///</summary>
    ///<remarks>
    ///Used in plot.
    ///</remarks>
    [JsonConverter(typeof(_OptionConverter), false, "_LayoutEncodingOption")]
    public ILayoutEncodingOption layout
    {
      get
      {
        return _layout;
      }
      set
      {
        if(_layout != value)
        {
          _layout = value;
        }
      }
    }
    public _PlotEncodingsOption(JsonElement? option = null, bool strictMode=false):base(null,strictMode)
    {
      _values = new List<IValueEncodingOption>();
      _category = new _CategoryEncodingOption();
      _details = new List<IDetailEncodingOption>();
      _color = new _ColorEncodingOption();
      _size = new _SizeEncodingOption();
      _shape = new _ShapeEncodingOption();
      _backgroundColor = new _BackgroundColorEncodingOption();
      _lightness = new _LightnessEncodingOption();
      _text = new List<IContentEncodingOption>();
      _tooltip = new List<IContentEncodingOption>();
      _layout = null ;
      if(option.HasValue)
      {
        OptionSerializer.deserialize(this, option);
      }
    }
  }
}
