using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represens a grid layout of a chart.
	/// </summary>
	[TypeConverter(typeof(Converter))]
	[Serializable]
	public sealed class GridLayout : Item
	{
		#region Private Fields
		//Max rows and columns count
		private const float MAX_COLROW_COUNT = 10.0f;

		private int _rows;
		private int _columns;
		#endregion

		/// <summary>
		/// Always reads false, so nothing reading it sees this layout as needing a refresh.
		/// </summary>
		protected override bool IsDirty
		{
			get { return false; }
		}

		#region ICloneable Members and Constructors

		private static readonly PropertyInfo[] AllProperties =
			typeof (GridLayout).GetProperties(BindingFlags.Instance | BindingFlags.Public)
					.Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null)
					.ToArray();

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GridLayout"/> class.
		/// </summary>
		public GridLayout()
			: this(1, 1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GridLayout"/> class 
		/// with specific rows and columns.
		/// </summary>
		/// <param name="rows">Number of rows in the layout.</param>
		/// <param name="columns">Number of columns in the layout.</param>
		public GridLayout(int rows, int columns)
		{
			Rows = rows;
			Columns = columns;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GridLayout"/> class 
		/// with specifed parameters taken from XML string.
		/// </summary>
		/// <param name="xml">An XML-string containing <see cref="GridLayout"/> paratmers.</param>
		public GridLayout(string xml) : this(xml, null)
		{
		}

		public GridLayout(string xml, GraphXmlSerializationContext context)
			: this()
		{
			FromXml(xml, context);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the number of columns in the layout.
		/// </summary>
		/// <exception cref="ArgumentException">Value invalid.</exception>
		[LocalizedDescription("Description_GridLayout_Columns")]
		[DefaultValue(1)]
		[RefreshProperties(RefreshProperties.All)]
		public int Columns
		{
			get { return _columns; }
			set
			{
				// Zero passes this check even though the message states a minimum of 1; the upper
				// limit is 10.
				if (value < 0 || value > MAX_COLROW_COUNT)
					throw new ArgumentException(String.Format(strings.ExceptionArgumentInvalidRange, value, "Columns",
						1, MAX_COLROW_COUNT), "Columns");

				if (_columns != value)
				{
					_columns = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of rows in the layout.
		/// </summary>
		/// <exception cref="ArgumentException">Value invalid.</exception>
		[LocalizedDescription("Description_GridLayout_Rows")]
		[DefaultValue(1)]
		[RefreshProperties(RefreshProperties.All)]
		public int Rows
		{
			get { return _rows; }
			set
			{
				if (value < 0 || value > MAX_COLROW_COUNT)
					throw new ArgumentException(String.Format(strings.ExceptionArgumentInvalidRange, value, "Rows",
						1, MAX_COLROW_COUNT), "Rows");

				if (_rows != value)
				{
					_rows = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets the total size (count of cells) of the layout.
		/// </summary>
		[Browsable(false), GraphXmlNonSerializable]
		public int Size
		{
			// For example, 3 rows by 4 columns gives 12 cells.
			get { return Columns * Rows; }
		}

		#endregion

		#region Public Methods and Operators

		/// <summary>
		/// Increases grid size while keeping relative size to one.
		/// i.e. (Rows == Columns) and (Rows != Columns + 1)
		/// </summary>
		public void IncreaseSize()
		{
			// Throws only at 10 by 10; otherwise the smaller side grows, with columns winning
			// ties. From 2x2 this gives 2x3, then 3x3.
			if (_rows == MAX_COLROW_COUNT && _columns == MAX_COLROW_COUNT)
				throw new InvalidOperationException(String.Format(strings.ExceptionGridLayoutMaxCount, (MAX_COLROW_COUNT * MAX_COLROW_COUNT)));

			if (_rows < _columns)
				Rows++;
			else
				Columns++;
		}

		/// <summary>
		/// Decreases grid size while keeping relative size to one.
		/// i.e. (Rows == Columns) and (Rows != Columns - 1)
		/// </summary>
		public void DecreaseSize()
		{
			// The larger side shrinks, with columns on ties, so from 3x3 this gives 3x2. No lower
			// bound is checked here; the setters allow reaching 0.
			if (_rows > _columns)
				Rows--;
			else
				Columns--;
		}

		/// <summary>
		/// Returns a value indicating whether this <see cref="GridLayout"/>
		/// is equal to the specified <see cref="GridLayout"/>.
		/// </summary>
		/// <param name="obj">
		/// A <see cref="Object"/> to compare with a current instance.
		/// </param>
		public override bool Equals(object obj)
		{
			if (obj is GridLayout)
			{
				GridLayout compObj = (GridLayout)obj;
				return (compObj._rows == _rows && compObj._columns == _columns);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Constant because rows and columns can change after the object is placed in a hashed
			// collection.
			return 0;
		}

		#endregion

		#region GridLayout TypeConverter

		/// <summary>
		/// Provides a <see cref="TypeConverter"/> which is capable of converting
		/// the grid element to other types.
		/// </summary>
		[Browsable(false)]
		public class Converter : TxExpandableObjectConverter
		{
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// Rows is listed before Columns to match the "rows; columns" text form.
				return base.GetProperties(context, value, attributes)
					.Sort(new String[] { "Rows", "Columns" });
			}

			public override bool
				CanConvertFrom(
				ITypeDescriptorContext context,
				Type sourceType)
			{
				if (sourceType == typeof(string))
					return true; // We allow evaluation here

				return base.CanConvertFrom(context, sourceType);
			}

			public override bool
				CanConvertTo(
				ITypeDescriptorContext context,
				Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
					return true;

				return base.CanConvertTo(context, destinationType);
			}

			public override object
				ConvertFrom(
				ITypeDescriptorContext context,
				CultureInfo culture,
				object value)
			{
				if (value is string)
				{
					// The string is split once, so "2; 3" gives "2" and " 3". int.Parse allows the
					// surrounding spaces.
					String[] data = ((String)value).Split(new char[] { ';' }, 2);

					if (data.Length != 2)
						throw new ArgumentException("Invalid format. Should be \"rows; columns\"");

					return new GridLayout(
						int.Parse(data[0], CultureInfo.InvariantCulture),
						int.Parse(data[1], CultureInfo.InvariantCulture));
				}

				return base.ConvertFrom(context, culture, value);
			}

			public override object
				ConvertTo(
				ITypeDescriptorContext context,
				CultureInfo culture,
				object value,
				Type destinationType)
			{
				// The value is read by property name, so an object that is not a GridLayout but
				// has Rows and Columns properties also converts; a null value gives 0; 0.
				var grid = new GridLayoutWrapper(value);

				if (destinationType == typeof(string))
					return grid.Rows + "; " + grid.Columns;

				if (destinationType == typeof(InstanceDescriptor))
				{
					ConstructorInfo constructorInfo = typeof(GridLayout).GetConstructor(new[] { typeof(int), typeof(int) });
					return new InstanceDescriptor(constructorInfo, new object[] { grid.Rows, grid.Columns });
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}

			private class GridLayoutWrapper : PropertyValueHelper
			{
				private readonly object _wrapper;

				public GridLayoutWrapper(object wrapper)
				{
					_wrapper = wrapper;
				}

				public int Rows
				{
					get
					{
						GridLayout grid = null;
						// The lambda is used only to name the property and is never invoked, so
						// the null local is never dereferenced.
						return GetPropertyValue<GridLayout, int>(_wrapper, _ => grid.Rows);
					}
				}
				
				public int Columns
				{
					get
					{
						GridLayout grid = null;
						return GetPropertyValue<GridLayout, int>(_wrapper, _ => grid.Columns);
					}
				}
			}
		}

		#endregion
	}
}
