using System;
using System.Linq;
using System.Xml;
using System.Linq.Expressions;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Internal;
using Font = GrapeCity.ActiveReports.Chart.Drawing.Font;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Font infomation.
    /// </summary>
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
	[Serializable]
	[TypeConverter(typeof(FontInfoConverter))]
    public sealed class FontInfo : Item
    {
        private const string DEFAULT_FONT_FAMILY = "Arial";
        private const int DEFAULT_FONT_SIZE = 10;

        private Color color;
        private Font font;
        private float angle;
        [NonSerialized]
        internal LabelStyle2 cachedSnapshot;
        [NonSerialized]
        private int zoom;

        /// <summary>
        /// Font color.
        /// </summary>
        [LocalizedDescription("Description_FontInfo_Color")]
        [DefaultValue(typeof(Color), "Black")]
        [RefreshProperties(RefreshProperties.All)]
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // An empty colour is ignored rather than stored, so the previous colour is kept.
                if (value.IsEmpty) return;
                if (string.IsNullOrEmpty(value.ToString())) return;
                if (color != value)
                {
                    color = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Angle to rotate font to.
        /// </summary>
        [DefaultValue(0f)]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedDescription("Description_FontInfo_Angle")]
        public float Angle
        {
            get
            {
                return angle;
            }
            set
            {
                // Math.IEEERemainder keeps the angle within -180..180 rather than 0..360, so 270
                // is stored as -90 and 540 as 180; equal rotations therefore compare equal.
                float val = (float)Math.IEEERemainder((double)value, 360);
                if (angle != val)
                {
                    angle = val;
                    NotifyOnAnyPropertyChange(val);
                }
            }
        }

        /// <summary>
        /// Font properties.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedDescription("Description_FontInfo_Font")]
        [XmlIgnore]
        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                // A null font is replaced by 10-point Arial, so Font is never null after
                // construction and Equals, GetHashCode and Clone can dereference it.
                if (value == null)
                    value = new Font(DEFAULT_FONT_FAMILY, DEFAULT_FONT_SIZE);
                if (font != value)
                {
                    font = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Built once per type: every public instance property except those marked
        /// GraphXmlNonSerializable takes part in XML serialization.
        /// </summary>
        static readonly PropertyInfo[] AllProperties = typeof(FontInfo).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(info => Attribute.GetCustomAttribute(info, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

        internal override PropertyInfo[] GetAllProperties(GraphXmlSerializationContext dummy)
        {
            return AllProperties;
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="FontInfo"/> class to their default values.
        /// </summary>
        public FontInfo()
            : this(Color.Black, new Font(DEFAULT_FONT_FAMILY, DEFAULT_FONT_SIZE))
        {
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="FontInfo"/> class to color, font, angle specifies.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="font">The font.</param>
        /// <param name="angle">The angle.</param>
        public FontInfo(Color color, Font font, float angle)
        {
            // Assigning through the properties rather than the fields applies their rules: empty
            // colours are skipped, null fonts get the default, and the angle is wrapped.
            Color = color;
            Font = font;
            Angle = angle;
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="FontInfo"/> class to color, font specifies.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="font">The font.</param>
        public FontInfo(Color color, Font font)
            : this(color, font, 0)
        {
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="FontInfo"/> class to xml.
        /// </summary>
        /// <param name="xml">The xml.</param>
        public FontInfo(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="FontInfo"/> class to xml.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <param name="context">serialization context.</param>
        public FontInfo(string xml, GraphXmlSerializationContext context)
            : this()
        {
            XmlDocument doc = new XmlDocument();
            // Only the first child of the loaded document is read; the instance starts from the
            // defaults set by the parameterless constructor.
            doc.Load(new StringReader(xml));
            // With no context given, a new FromXml context is built over this document.
            FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        internal LabelStyle2 BuildSnapshot(int zoom)
        {
            // The snapshot is rebuilt when the item is dirty, when none exists yet, or when a
            // non-zero zoom differs from the one last used; a zoom of 0 never forces a rebuild on
            // its own.
            if (((IGraphItem)this).IsDirty || cachedSnapshot == null || (zoom != 0 && zoom != this.zoom))
            {
                cachedSnapshot = new LabelStyle2();
                cachedSnapshot.Color = Color;
                cachedSnapshot.Font = Font;
                cachedSnapshot.Angle = Angle;
                ((IGraphItem)this).IsDirty = false;
                this.zoom = zoom;
            }
            return cachedSnapshot;
        }

        /// <summary>
        /// Return a copy.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            FontInfo obj = (FontInfo)base.Clone();
            // The font is cloned so the copy and the original do not share one Font object.
            obj.font = (Font)font.Clone();
            // The copy drops the cached snapshot and zoom so its first BuildSnapshot call builds a
            // fresh one.
            obj.cachedSnapshot = null;
            obj.zoom = 0;
            return obj;
        }


        /// <summary>
        /// Specifies whether this <see cref="FontInfo"/> is equal to another <see cref="FontInfo"/>.
        /// </summary>
        /// <param name="obj">The <see cref="FontInfo"/> to compare to this one.</param>
        /// <returns>
        /// Returns <c>true</c> if they are equal, otherwise, returns <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            FontInfo other = obj as FontInfo;

            // A non-FontInfo argument falls back to the base comparison instead of returning false
            // directly.
            if (other == null)
                return base.Equals(obj);

            return (Color.Equals(other.Color) && Font.Equals(other.Font) && Angle.Equals(other.Angle));
        }

        /// <summary>
        /// Calculates a hash code for this object.
        /// </summary>
        /// <returns>Returns a hash code.</returns>
        public override int GetHashCode()
        {
            // XOR of the three property hashes keeps equal instances, as defined by Equals,
            // hashing alike.
            return Color.GetHashCode() ^ Font.GetHashCode() ^ Angle.GetHashCode();
        }

		/// <summary>
		/// FontInfo converter.
		/// </summary>
		[Browsable(false)]
		internal class FontInfoConverter : TxExpandableObjectConverter
		{
			/// <summary>
			/// Determines if this conversion type is supported. For FontInfo, the only supported type is System.String.
			/// </summary>
			/// <param name="context">Not used.</param>
			/// <param name="sourceType">A Type containing the destination type to be converted from.</param>
			/// <returns>true if the type is supported by this converter, otherwise returns false.</returns>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				else
					return base.CanConvertFrom(context, sourceType);
			}

			/// <summary>
			/// Converts the specified string into a FontInfo instance.
			/// </summary>
			/// <param name="context">Not used.</param>
			/// <param name="culture">Not used.</param>
			/// <param name="value">The string to convert into a FontInfo instance.</param>
			/// <returns>The FontInfo instance converted from the string.</returns>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				string strValue = value as string;
				if (strValue != null)
				{
					// Strings are resolved as style names through StyleManager rather than parsed
					// into values.
					return StyleManager.GetValue(typeof(FontInfo), strValue);
				}
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Determines if this conversion type is supported. For FontInfo, the only supported type is System.ComponentModel.Design.Serialization.InstanceDescriptor.
			/// </summary>
			/// <param name="context">Not used.</param>
			/// <param name="destinationType">A Type containing the destination type to be converted.</param>
			/// <returns>true if the type is supported by this converter, otherwise returns false.</returns>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if(destinationType == typeof(InstanceDescriptor))
					return true;
				else 
					return base.CanConvertTo(context, destinationType);
			}

			/// <summary>
			/// the specified FontInfo instance into another type.
			/// </summary>
			/// <param name="context">Not used.</param>
			/// <param name="culture">Not used.</param>
			/// <param name="value">The FontInfo instance to convert.</param>
			/// <param name="destinationType">The destination type.</param>
			/// <returns>The source FontInfo instance converted into another type.</returns>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{ 
				if (destinationType == null)
				{
					throw new ArgumentNullException("destinationType");
				}
				if (destinationType == typeof(string) && value != null)
				{
					// Conversion to a string yields the style name given by StyleManager.
					return StyleManager.GetName(value, null);
				}
				if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					InstanceDescriptor descriptor = ChartUtilities.CreateInstanceDescriptor(value, typeof(FontInfo));
					// If no descriptor can be built, conversion falls through to the base
					// converter.
					if (descriptor != null)
					{
						return descriptor;
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}


    [Serializable]
    [TypeConverter(typeof(GridLayout.Converter))]
    public sealed class GridLayout : Item
    {
        /// <summary>
        /// Upper bound shared by rows and columns; with both at 10 the grid holds 100 cells.
        /// </summary>
        private const float MAX_COLROW_COUNT = 10;

        int _rows;
        int _columns;

        /// <summary>
        /// Always reports clean, so this layout never looks dirty to code that reads this property.
        /// </summary>
        protected override bool IsDirty
        {
            get
            {
                return false;
            }
        }

        static readonly PropertyInfo[] AllProperties = typeof(GridLayout).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(info => Attribute.GetCustomAttribute(info, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

        internal override PropertyInfo[] GetAllProperties(GraphXmlSerializationContext dummy)
        {
            return AllProperties;
        }
        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="GridLayout"/> class.
        /// </summary>
        public GridLayout()
            : this(1, 1)
        {
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="GridLayout"/> class.
        /// </summary>
        /// <param name="rows">The rows count.</param>
        /// <param name="columns">The columns count.</param>
        public GridLayout(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="GridLayout"/> class.
        /// </summary>
        /// <param name="xml">The xml.</param>
        public GridLayout(string xml)
            : this(xml, null)
        {
        }

        /// <summary>
        /// Constructor. Initializes a new instance of the <see cref="GridLayout"/> class.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <param name="context">serialization context.</param>
        public GridLayout(string xml, GraphXmlSerializationContext context) : this()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(new StringReader(xml));
            FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        /// <summary>
        /// Number of Rows.
        /// </summary>
        [DefaultValue(1)]
        [LocalizedDescription("Description_GridLayout_Rows")]
        [RefreshProperties(RefreshProperties.All)]
        public int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                // Zero passes this check, so a grid of 0 rows or columns can be set even though
                // the message names 1 as the lower bound.
                if (value < 0 || value > MAX_COLROW_COUNT)
                    throw new ArgumentException(
                        string.Format(Globalization.strings.ValueCannotBeLess, value, "Rows", 1, MAX_COLROW_COUNT), "Rows");

                if (_rows != value)
                {
                    _rows = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }

        /// <summary>
        ///  Number of Columns.
        /// </summary>
        [DefaultValue(1)]
        [LocalizedDescription("Description_GridLayout_Columns")]
        [RefreshProperties(RefreshProperties.All)]
        public int Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                if (value < 0 || value > MAX_COLROW_COUNT)
                    throw new ArgumentException(
                        string.Format(Globalization.strings.ValueCannotBeLess, value, "Columns", 1, MAX_COLROW_COUNT), "Columns");

                if (_columns != value)
                {
                    _columns = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }

        [Browsable(false)]
        [GraphXmlNonSerializable]
        public int Size
        {
            get { return Columns * Rows; }
        }
        /// <summary>
        /// To Increase number of Rows or Columns based on maximum row count.
        /// </summary>
        public void IncreaseSize()
        {
            // Growth stops only when both dimensions are at the maximum; otherwise the smaller
            // side grows, which cannot exceed 10.
            if (_rows == MAX_COLROW_COUNT && _columns == MAX_COLROW_COUNT)
                throw new InvalidOperationException(string.Format(Globalization.strings.CellLimit, 100));

            // The smaller dimension grows, and columns grow on a tie: 1x1 becomes 1x2, then 2x2,
            // then 2x3.
            if (_rows < _columns)
                Rows += 1;
            else
                Columns += 1;
        }
        /// <summary>
        /// To decrease number of Rows or Columns based on minimum row count.
        /// </summary>
        public void DecreaseSize()
        {
            // The larger dimension shrinks, and columns shrink on a tie: 2x3 becomes 2x2, then
            // 2x1. At 0 the setter throws.
            if (_rows > _columns)
                Rows -= 1;
            else
                Columns -= 1;
        }
        /// <summary>
        /// Specifies whether this <see cref="GridLayout"/> is equal to another <see cref="GridLayout"/>.
        /// </summary>
        /// <param name="obj">The <see cref="GridLayout"/> to compare to this one.</param>
        /// <returns>
        /// Returns <c>true</c> if they are equal, otherwise, returns <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            GridLayout other = obj as GridLayout;

            if (other == null)
                return base.Equals(obj);

            return other._rows == _rows && other._columns == _columns;
        }

        /// <summary>
        /// Calculates a hash code for this object.
        /// </summary>
        /// <returns>Returns a hash code.</returns>
        public override int GetHashCode()
        {
            // XOR makes 2x3 and 3x2 hash alike; Equals still tells them apart.
            return _rows ^ _columns;
        }

        [Browsable(false)]
        public class Converter : TxExpandableObjectConverter
        {
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Rows is listed before Columns in the property grid.
                return base.GetProperties(context, value, attributes).Sort(new string[] { "Rows", "Columns" });
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if(destinationType == typeof(InstanceDescriptor))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                string strValue = value as string;
                if (strValue != null)
                {
                    // Expected text is "rows;columns", for example "2;3"; splitting into at most
                    // two parts leaves any further ';' in the second part, where int.Parse rejects
                    // it.
                    String[] values = ((string)value).Split(new Char[] { ';' }, 2);

                    if (values.Length != 2)
                        throw new ArgumentException("value");

                    // Goes through the constructor, so each count is range-checked and
                    // out-of-range text throws.
                    return new GridLayout(
                             int.Parse(values[0], CultureInfo.InvariantCulture),
                             int.Parse(values[1], CultureInfo.InvariantCulture));
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                // Values are read by property name through reflection, so any object with matching
                // Rows and Columns properties works, and a null value reads as 0;0.
                var obj = new LayoutValueAccessor(value);

                if (destinationType == typeof(string))
                {
                    return obj.RowsValue.ToString() + ";" + obj.ColumnsValue.ToString();
                }
                if(destinationType == typeof(InstanceDescriptor))
                {
                    // Lets the designer emit code that calls the (rows, columns) constructor.
                    return new InstanceDescriptor(typeof(GridLayout).GetConstructor(new[]
                    {
                        typeof(int),
                        typeof(int),
                    }), new object[] { obj.RowsValue, obj.ColumnsValue });
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }

            internal class LayoutValueAccessor : PropertyExpressionHelper
            {
                private readonly object target;

                public LayoutValueAccessor(object target)
                {
                    this.target = target;
                }

                public int RowsValue
                {
                    get { return GetPropertyValue<GridLayout, int>(target, gl => gl.Rows); }
                }

                public int ColumnsValue
                {
                    get { return GetPropertyValue<GridLayout, int>(target, gl => gl.Columns); }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GraphXmlNonSerializableAttribute : Attribute { }
}
