using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
#if NOT_PBI
using System.Drawing.Design;
#endif
using System.Linq;
using System.Reflection;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
  /// <summary>
  /// Represents point/vector in 3d plane.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(Converter))]
  public sealed class Point3d : Item
  {
    private const float MAX_COORDINATE_VALUE = 1e+20f;

    private static readonly PropertyInfo[] AllProperties =
      typeof(Point3d)
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null)
        .ToArray();

    internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
    {
      return AllProperties;
    }

    #region properties

    /// <summary>
    /// Represents the x coordinate.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0f)]
    public float X
    {
      get { return x; }
      set
      {
        if (Math.Abs(value) > MAX_COORDINATE_VALUE)
          throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is not a valid value for '{1}'. Absolute value for '{1}' must be less than {2}", value, nameof(X), MAX_COORDINATE_VALUE), nameof(X));
        if (x != value)
        {
          x = value;
          ((IGraphItem)this).IsDirty = true;
        }
      }
    }

    /// <summary>
    /// Represents the y coordinate.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(0f)]
    public float Y
    {
      get { return y; }
      set
      {
        if (Math.Abs(value) > MAX_COORDINATE_VALUE)
          throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is not a valid value for '{1}'. Absolute value for '{1}' must be less than {2}", value, nameof(Y), MAX_COORDINATE_VALUE), nameof(Y));
        if (y != value)
        {
          y = value;
          ((IGraphItem)this).IsDirty = true;
        }
      }
    }

    /// <summary>
    /// Represents the z coordinate.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(500f)]
    public float Z
    {
      get { return z; }
      set
      {
        if (Math.Abs(value) > MAX_COORDINATE_VALUE)
          throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "'{0}' is not a valid value for '{1}'. Absolute value for '{1}' must be less than {2}", value, nameof(Z), MAX_COORDINATE_VALUE), nameof(Z));
        if (z != value)
        {
          z = value;
          ((IGraphItem)this).IsDirty = true;
        }
      }
    }

    /// <summary>
    /// Determines whether the item is dirty.
    /// </summary>
    protected override bool IsDirty => false;
    #endregion

    #region methods

    /// <summary>
    /// дополняет метод Item.Clone
    /// </summary>
    /// <returns>объект, скопированный из обьекта хукующего метод</returns>
    public override object Clone()
    {
      return base.Clone();
    }
    #endregion

    #region ctors

    /// <summary>
    /// Initializes new instance of the class with the default values.
    /// </summary>
    public Point3d() : this(0f, 0f, 500f)
    {
    }

    /// <summary>
    /// Initializes new instances of the class with specified values.
    /// </summary>
    public Point3d(float x, float y, float z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    /// <summary>
    /// Creates instance of the <see cref="Point3d" /> class and initializes it from specified XML.
    /// </summary>
    public Point3d(string xml) : this(xml, null)
    {
    }

    /// <summary>
    /// Creates instance of the <see cref="Point3d" /> class and initializes it from specified XML.
    /// </summary>
    public Point3d(string xml, GraphXmlSerializationContext context) : this()
    {
      FromXml(xml, context);
    }
    #endregion

    #region Object overrides

    /// <summary>
    /// See Object.ToString()
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return string.Format("{{X={0}, Y={1}, Z={2}}}", x, y, z);
    }

    /// <summary>
    /// See Object.Equals()
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
      if (obj is Point3d p)
        return X.Equals(p.X) && Y.Equals(p.Y) && Z.Equals(p.Z);
      return false;
    }

    /// <summary>
    /// See Object.GetHashCode()
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      return 0;
    }
    #endregion

    #region internal methods

    internal Vector3d ToVector3d()
    {
      return new Vector3d(X, Y, Z);
    }
    #endregion

    #region fields

    private float x;
    private float y;
    private float z;
    #endregion

    /// <summary>
    /// A TypeConverter that converts Point3d to/from string.
    /// </summary>
    [Browsable(false)]
    internal sealed class Converter : TxExpandableObjectConverter
    {
      #region TypeConverter overrides

      /// <summary>
      /// Determines whether the converter can convert the object to the specified type.
      /// </summary>
      /// <param name="context">An instance of an ITypeDescriptorContext interface that represents the context of a type descriptor.</param>
      /// <param name="sourceType">A Type object that represents the type you want to convert to.</param>
      /// <returns>
      ///   <see langword="true" /> if this converter can convert the object to the specified type; otherwise, <see langword="false" />.
      /// </returns>
      public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
      {
        if (sourceType == typeof(string))
          return true;
        return base.CanConvertFrom(context, sourceType);
      }

      /// <summary>
      /// Converts the specified object to a <see cref="Point3d"/>.
      /// </summary>
      /// <returns>
      /// An <see cref="Point3d"/> that represents the converted value.
      /// </returns>
      /// <param name="context">An instance of an <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> interface that represents the context of a type descriptor.</param>
      /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"/> that provides information about a specific culture, such as the calendar being used, the default currency, or the string value of true and false.</param>
      /// <param name="value">The object to convert.</param>
      /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
      public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
      {
        if (value is string s)
        {
          var split = s.Split(';');
          return new Point3d(float.Parse(split[0], culture), float.Parse(split[1], culture), float.Parse(split[2], culture));
        }
        return base.ConvertFrom(context, culture, value);
      }

      /// <summary>
      /// Determines whether the converter can convert the object to the specified type.
      /// </summary>
      /// <returns>
      /// <see langword="true"/> if this converter can convert the object to the specified type; otherwise, <see langword="false"/>.
      /// </returns>
      /// <param name="context">An instance of an <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> interface that represents the context of a type descriptor.</param>
      /// <param name="destinationType">A <see cref="T:System.Type"/> object that represents the type you want to convert to.</param>
      public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
      {
        if (destinationType == typeof(InstanceDescriptor))
          return true;
        return base.CanConvertTo(context, destinationType);
      }

      /// <summary>
      /// Converts the specified object to a <see cref="String"/>.
      /// </summary>
      /// <returns>
      /// An <see cref="Point3d"/> that represents the converted value.
      /// </returns>
      /// <param name="context">An instance of an <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> interface that represents the context of a type descriptor.</param>
      /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo"/> that provides information about a specific culture, such as the calendar being used, the default currency, or the string value of true and false.</param>
      /// <param name="value">The object to convert.</param>
      /// <param name="destinationType">The type to convert the value parameter to.</param>
      /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
      /// <exception cref="T:System.ArgumentNullException">destinationType is null.</exception>
      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType == null)
          throw new ArgumentNullException(nameof(destinationType));
        if (destinationType == typeof(string) && null != value)
        {
          var p3d = new Point3dWrapper(value);
          return p3d.X.ToString(culture) + "; " + p3d.Y.ToString(culture) + "; " + p3d.Z.ToString(culture);
        }
        if (destinationType == typeof(InstanceDescriptor) && null != value)
        {
          var id = Internal.ConstructorResolver.GetBestConstructor(value, typeof(Point3d));
          if (id != null)
            return id;
        }
        return base.ConvertTo(context, culture, value, destinationType);
      }
      #endregion

      private class Point3dWrapper : Internal.PropertyValueHelper
      {
        private readonly object _wrapper;

        public Point3dWrapper(object wrapper)
        {
          _wrapper = wrapper;
        }

        public float X
        {
          get
          {
            Point3d p3d = null;
            return GetPropertyValue<Point3d, float>(_wrapper, _ => p3d.X);
          }
        }

        public float Y
        {
          get
          {
            Point3d p3d = null;
            return GetPropertyValue<Point3d, float>(_wrapper, _ => p3d.Y);
          }
        }

        public float Z
        {
          get
          {
            Point3d p3d = null;
            return GetPropertyValue<Point3d, float>(_wrapper, _ => p3d.Z);
          }
        }
      }
    }
  }
}
