using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
  /// <summary>
  /// Represents the padding within a rectangle.
  /// </summary>
  [TypeConverter(typeof(Padding.PaddingConverter))]
  [Serializable]
  public struct Padding : IEquatable<Padding>
  {
    /// <summary>
    /// This flag is true only when the four edges differ; while it is false every getter except Top
    /// reports _top, so _top holds the shared value.
    /// </summary>
    private bool _set;
    private int _top;
    private int _left;
    private int _right;
    private int _bottom;

    /// <summary>
    /// Represents a <see cref="Padding"/> structure with its members set to zero.
    /// </summary>
    public static readonly Padding Empty;

    public Padding(string xml)
      : this(xml, null)
    {
    }

    public Padding(string xml, GraphXmlSerializationContext context)
      : this(0)
    {
      var xmlDoc = new XmlDocument();
      xmlDoc.Load(new StringReader(xml));
      var xmlNode = xmlDoc.FirstChild;
      if (xmlNode != null)
      {
        // The separator is the first character of the invariant list separator (a comma), so
        // stored markup is read the same way whatever the culture; fewer than four parts throws
        // IndexOutOfRangeException.
        var strArray = xmlDoc.FirstChild.InnerText.Split(new char[] { CultureInfo.InvariantCulture.TextInfo.ListSeparator[0] });
        _left = int.Parse(strArray[0]);
        _top = int.Parse(strArray[1]);
        _right = int.Parse(strArray[2]);
        _bottom = int.Parse(strArray[3]);
        // The flag is worked out again from the parsed edges, so markup with four equal edges is
        // read back in the same state as Padding(all).
        _set = _top != _left || _top != _right || _top != _bottom;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Padding"/> structure and sets all four padding edges of the rectangle to a size.
    /// </summary>
    /// <param name="all">Specifies the value for the top, right, left, and bottom padding edge.</param>
    public Padding(int all)
    {
      _set = false;
      _top = _left = _right = _bottom = all;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Padding"/> structure.
    /// </summary>
    /// <param name="left">Specifies the left padding edge.</param>
    /// <param name="top">Specifies the top padding edge.</param>
    /// <param name="right">Specifies the right padding edge.</param>
    /// <param name="bottom">Specifies the bottom padding edge.</param>
    public Padding(int left, int top, int right, int bottom)
    {
      this._left = left;
      this._top = top;
      this._right = right;
      this._bottom = bottom;
      _set = _top != _left || _top != _right || _top != _bottom;
    }

    /// <summary>
    /// Gets or sets the padding for all edges.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public int All
    {
      get
      {
        if (!_set)
          return _top;
        // A value of -1 means the edges differ. A padding whose edges all equal -1 also returns -1
        // here, so the two cases can't be told apart by this getter alone.
        return -1;
      }

      set
      {
        // Setting -1 while the edges differ is ignored, because the getter already returns -1.
        if (All == value)
          return;
        _set = false;
        _left = _top = _right = _bottom = value;
      }
    }

    /// <summary>
    /// Gets or sets the padding specified for the bottom edge.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public int Bottom
    {
      get
      {
        if (!_set)
          return _top;

        return _bottom;
      }
      set
      {
        // The comparison is made against the getter and not against _bottom, because while the
        // flag is false the stored field can be out of date compared with _top.
        if (Bottom == value)
          return;
        _bottom = value;
        // The flag is worked out again after each edit. For example, setting Bottom of Padding(5)
        // to 8 gives 5,5,5,8 and sets the flag; setting it back to 5 clears the flag.
        _set = _top != _left || _top != _right || _top != _bottom;
      }
    }

    /// <summary>
    /// Gets or sets the padding specified for the left edge.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public int Left
    {
      get
      {
        if (!_set)
          return _top;
        return _left;
      }
      set
      {
        if (Left == value)
          return;
        _left = value;
        _set = _top != _left || _top != _right || _top != _bottom;
      }
    }

    /// <summary>
    /// Gets or sets the padding specified for the right edge.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public int Right
    {
      get
      {
        if (!_set)
          return _top;
        return _right;
      }
      set
      {
        if (Right == value)
          return;
        _right = value;
        _set = _top != _left || _top != _right || _top != _bottom;
      }
    }

    /// <summary>
    /// Gets or sets the padding specified for the top edge.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public int Top
    {
      get
      {
        // Top reads the field directly because _top is the shared value whenever the flag is
        // false.
        return _top;
      }
      set
      {
        if (_top == value)
          return;
        _top = value;
        _set = _top != _left || _top != _right || _top != _bottom;
      }
    }

    /// <summary>
    /// Gets the value of the <see cref="Left"/> plus <see cref="Right"/> padding.
    /// </summary>
    [Browsable(false)]
    public int Horizontal
    {
      get
      {
        return Left + Right;
      }
    }

    /// <summary>
    ///  Gets the value of the <see cref="Top"/> plus <see cref="Bottom"/> padding.
    /// </summary>
    [Browsable(false)]
    public int Vertical
    {
      get
      {
        return Top + Bottom;
      }
    }

    /// <summary>
    ///  Gets the <see cref="Size"/> made of the <see cref="Horizontal"/> and <see cref="Vertical"/> padding.
    /// </summary>
    [Browsable(false)]
    public Size Size
    {
      get
      {
        return new Size(Horizontal, Vertical);
      }
    }

    /// <summary>
    /// Tests whether padding objects are equal.
    /// </summary>
    /// <param name="p1">The <see cref="Padding"/> on the left side of the equality operator.</param>
    /// <param name="p2">The <see cref="Padding"/> on the right side of the equality operator.</param>
    /// <returns>true if the two padding values are equal; otherwise, false.</returns>
    public static bool operator ==(Padding p1, Padding p2)
    {
      // Equality goes through the getters rather than the fields, so two values that report the
      // same four edges are equal even when their fields differ.
      return p1.Left == p2.Left && p1.Top == p2.Top && p1.Right == p2.Right && p1.Bottom == p2.Bottom;
    }

    /// <summary>
    /// Tests whether padding objects are not equal.
    /// </summary>
    /// <param name="p1">The <see cref="Padding"/> on the left side of the equality operator.</param>
    /// <param name="p2">The <see cref="Padding"/> on the right side of the equality operator.</param>
    /// <returns>true if the two padding values are not equal; otherwise, false.</returns>
    public static bool operator !=(Padding p1, Padding p2)
    {
      return !(p1 == p2);
    }

    /// <summary>
    /// Determines whether the specified padding is equal to the current padding.
    /// </summary>
    /// <param name="padding">The padding to compare with the current object.</param>
    /// <returns>true if the two padding values are equal; otherwise, false.</returns>
    public bool Equals(Padding padding)
    {
      return padding == this;
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current padding.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> to compare to the current padding.</param>
    /// <returns>true if the two padding values are equal; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      return obj is Padding && (Padding)obj == this;
    }

    /// <summary>
    /// Returns the hash code for the current padding.
    /// </summary>
    /// <returns>A hash code as a 32-bit signed integer.</returns>
    public override int GetHashCode()
    {
      unchecked
      {
        // The hash uses the raw fields, not the getters, so it matches the equality test only
        // while the fields and the getters agree.
        int value = _top;
        value = 29 * value + _left;
        value = 29 * value + _right;
        value = 29 * value + _bottom;
        return value;
      }
    }

    static Padding()
    {
      Padding.Empty = new Padding(0);
    }

    [SuppressMessage("Microsoft.Design", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Initialized via TypeConverter")]
    internal sealed class PaddingConverter : TypeConverter
    {
      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
      }

      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
      }

      public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
      {
        if (value is string)
        {
          string text = ((string)value).Trim();
          // A blank string gives null and not Padding.Empty.
          if (text.Length == 0)
            return null;

          string[] components = text.Split(new char[] { culture.TextInfo.ListSeparator[0] });
          // The edges must be given as exactly four parts, in the order left, top, right, bottom,
          // split on the current culture's list separator. For example, with a comma separator,
          // "1, 2, 3, 4" gives left 1, top 2, right 3, bottom 4.
          if (components.Length != 4)
            throw new System.ArgumentException(ResourceStringTable.GetResourceString(23719), text);

          int[] values = new int[components.Length];

          TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(int));
          for (int i = 0; i < values.Length; i++)
          {
            values[i] = (int)intConverter.ConvertFromString(context, culture, components[i]);
          }

          return new Padding(values[0], values[1], values[2], values[3]);
        }

        return base.ConvertFrom(context, culture, value);
      }

      public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType == null)
        {
          throw new ArgumentNullException(ResourceStringTable.GetResourceString(23652));
        }

        if (value != null && destinationType == typeof(string))
        {
          var vValue = new PaddingPropertyAccessor(value);

          TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(int));

          string[] args = new string[]
          {
            intConverter.ConvertToString(context, culture, vValue.LeftValue),
            intConverter.ConvertToString(context, culture, vValue.TopValue),
            intConverter.ConvertToString(context, culture, vValue.RightValue),
            intConverter.ConvertToString(context, culture, vValue.BottomValue),
          };

          // The parts are joined with the list separator followed by a resource string, and the
          // same order is used as in ConvertFrom so the text can be read back.
          return string.Join(culture.TextInfo.ListSeparator + ResourceStringTable.GetResourceString(23668), args);
        }
        return base.ConvertTo(context, culture, value, destinationType);
      }

      public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
      {
        if (context == null)
          throw new ArgumentNullException(ResourceStringTable.GetResourceString(23562));
        if (propertyValues == null)
          throw new ArgumentNullException(ResourceStringTable.GetResourceString(23554));

        // The current value is read from the edited instance and is needed to tell whether All
        // changed.
        var pValue = new PaddingPropertyAccessor(context.PropertyDescriptor.GetValue(context.Instance));

        int allValue = (int)propertyValues[ResourceStringTable.GetResourceString(23574)];
        // When the grid's All entry differs from the current value, the user edited All, so all
        // four edges take that value and the individual edge entries are ignored.
        if (pValue.AllValue != allValue)
          return new Padding(allValue);

        return new Padding((int)propertyValues[ResourceStringTable.GetResourceString(23594)], (int)propertyValues[ResourceStringTable.GetResourceString(23599)], (int)propertyValues[ResourceStringTable.GetResourceString(23588)], (int)propertyValues[ResourceStringTable.GetResourceString(23614)]);
      }

      public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
      {
        return true;
      }

      public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
      {
        // The properties are sorted by a fixed list of names, which sets the order in which the
        // grid shows them.
        return TypeDescriptor.GetProperties(typeof(Padding), attributes).Sort(new string[] { ResourceStringTable.GetResourceString(23605), ResourceStringTable.GetResourceString(23497), ResourceStringTable.GetResourceString(23490), ResourceStringTable.GetResourceString(23494), ResourceStringTable.GetResourceString(23506) });
      }

      public override bool GetPropertiesSupported(ITypeDescriptorContext context)
      {
        return true;
      }

      internal class PaddingPropertyAccessor : PropertyExpressionHelper
      {
        private readonly object _target;

        public PaddingPropertyAccessor(object target)
        {
          _target = target;
        }

        public int AllValue
        {
          get
          {
            Padding paddingValue = default(Padding);
            return GetPropertyValue<Padding, int>(_target, p => paddingValue.All);
          }
        }

        public int LeftValue
        {
          get
          {
            Padding paddingValue = default(Padding);
            return GetPropertyValue<Padding, int>(_target, p => paddingValue.Left);
          }
        }

        public int RightValue
        {
          get
          {
            Padding paddingValue = default(Padding);
            return GetPropertyValue<Padding, int>(_target, p => paddingValue.Right);
          }
        }

        public int TopValue
        {
          get
          {
            Padding paddingValue = default(Padding);
            return GetPropertyValue<Padding, int>(_target, p => paddingValue.Top);
          }
        }

        public int BottomValue
        {
          get
          {
            Padding paddingValue = default(Padding);
            return GetPropertyValue<Padding, int>(_target, p => paddingValue.Bottom);
          }
        }
      }
    }
  }
}
