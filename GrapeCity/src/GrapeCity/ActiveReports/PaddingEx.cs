using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Wraps together values that represent margins or padding.
	/// Extension of the <a href="https://docs.microsoft.com/en-us/dotnet/api/system.windows.forms.padding">Padding</a> structure of .NET.
	/// Can be used for any attribute having fields defined for left, top, right, and bottom sides.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(PaddingExConverter))]
	public struct PaddingEx : IEquatable<PaddingEx>
	{
		/// <summary>
		/// Converts <see cref="PaddingEx"/> to another type or vice-versa.
		/// </summary>
		public sealed class PaddingExConverter : TypeConverter
		{
			/// <summary>
			/// Determines whether the type converter can convert an object from the specified type to the type
			/// of this converter.
			/// </summary>
			/// <param name="context">A <see cref="T:System.ComponentModel.TypeDescriptionProvider"/> that indicates the context in which the
			/// conversion occurs.</param>
			/// <param name="sourceType">The <see cref="T:System.Type"/> from which the object is converted.</param>
			/// <returns>
			/// <b>true</b> if the type converter can convert from the indicated type to the type of this
			/// converter; otherwise, <b>false</b>.
			/// </returns>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				// Only strings are parsed here; every other source type goes to the base
				// converter.
				return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
			}

			/// <summary>
			/// Determines whether the type converter can convert an object to the specified type.
			/// </summary>
			/// <param name="context">A <see cref="T:System.ComponentModel.TypeDescriptionProvider"/> that indicates the context in which the
			/// conversion occurs.</param>
			/// <param name="destinationType">The <see cref="T:System.Type"/> to which the object is going to be converted.</param>
			/// <returns>
			/// <b>true</b> if the type converter can convert the object to the indicated type; otherwise, <b>false</b>.
			/// </returns>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// Advertising InstanceDescriptor lets the designer serialize a value as a
				// four-argument constructor call.
				return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
			}

			/// <summary>
			/// Convert types from <see cref="T:System.String"/> to <see cref="PaddingEx"/>.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.TypeDescriptor"/> that provides the context for the conversion.</param>
			/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> that represents the current culture.</param>
			/// <param name="value">The <see cref="T:System.Object"/> value to convert.</param>
			/// <exception cref="T:System.ArgumentException">Wrong number of values.</exception>
			/// <returns>Converted value or <b>null</b> if value to convert is not a string or is empty.</returns>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				// Non-string input goes to the base converter, which throws for types it cannot
				// handle.
				var str = value as string;
				if (str == null)
				{
					return base.ConvertFrom(context, culture, value);
				}

				str = str.Trim();
				if (str.Length == 0)
				{
					// A blank or whitespace-only string gives null, not PaddingEx.Empty.
					return null;
				}

				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}
				// Only the first character of the culture's list separator splits the text. With
				// ", " from ConvertTo, the leading space in each part is accepted by the integer
				// parse.
				var args = str.Split(new[] { culture.TextInfo.ListSeparator[0] });
				// Exactly four parts are required, in the order left, top, right, bottom.
				if (args.Length != 4)
				{
					throw new ArgumentException(
						string.Format(Core.Document.Resources.PaddingConverter_ConvertFrom_WrongNumberOfValues, str,
							culture.TextInfo.ListSeparator[0]));
				}

				var padding = new int[args.Length];
				var converter = TypeDescriptor.GetConverter(typeof(int));
				for (var i = 0; i < padding.Length; i++)
				{
					padding[i] = (int)converter.ConvertFromString(context, culture, args[i]);
				}

				if (context == null)
				{
					return new PaddingEx(padding[0], padding[1], padding[2], padding[3]);
				}

				// When the edited property holds a type with a four-int constructor, that type is
				// rebuilt, so a look-alike padding type keeps its own type.
				var ctor = context.PropertyDescriptor?.GetValue(context.Instance)?.GetType().GetConstructor(new[]
					{ typeof(int), typeof(int), typeof(int), typeof(int) });
				if (ctor == null)
				{
					return new PaddingEx(padding[0], padding[1], padding[2], padding[3]);
				}

				return ctor.Invoke(new object[] { padding[0], padding[1], padding[2], padding[3] });
			}

			/// <summary>
			/// Convert values from <see cref="PaddingEx"/> to other types.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.TypeDescriptor"/> that provides the context for the conversion.</param>
			/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> that represents the current culture.</param>
			/// <param name="value">The <see cref="T:System.Object"/> value to convert.</param>
			/// <param name="destinationType">A <see cref="T:System.Type"/> that represents the converted type.</param>
			/// <exception cref="T:System.ArgumentNullException">Destination type is <b>null</b>.</exception>
			/// <returns></returns>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
				Type destinationType)
			{
				if (destinationType == null)
				{
					throw new ArgumentNullException(nameof(destinationType));
				}

				var valGetType = value?.GetType();
				// Matching on the full type name, not on the type itself, also accepts a
				// same-named PaddingEx type from another loaded assembly. Its sides are read by
				// reflection below.
				var typeFullName = typeof(PaddingEx).ToString();
				if (value != null && valGetType.ToString() == typeFullName)
				{
					PaddingEx padding;

					if (value is PaddingEx)
					{
						padding = (PaddingEx)value;
					}
					else
					{
						// A side property that is missing reads as 0.
						var valArg = new[] { "Left", "Top", "Right", "Bottom" }.Select(prop =>
							(int)(valGetType.GetProperty(prop)?.GetValue(value, null)
							      ?? default(int))).ToArray();
						padding = new PaddingEx(valArg[0], valArg[1], valArg[2], valArg[3]);
					}
					if (destinationType == typeof(string))
					{
						if (culture == null)
						{
							culture = CultureInfo.CurrentCulture;
						}
						var converter = TypeDescriptor.GetConverter(typeof(int));
						var args = new[]
						{
							converter.ConvertToString(context, culture, padding.Left),
							converter.ConvertToString(context, culture, padding.Top),
							converter.ConvertToString(context, culture, padding.Right),
							converter.ConvertToString(context, culture, padding.Bottom)
						};
						// Separator plus a space, e.g. "1, 2, 3, 4" in a culture that uses a
						// comma. ConvertFrom reads this text back.
						return string.Join(culture.TextInfo.ListSeparator + " ", args);
					}
					else if (destinationType == typeof(InstanceDescriptor))
					{
						// Always describes the four-side constructor, even when all sides are
						// equal.
						return new InstanceDescriptor(typeof(PaddingEx).GetConstructor(new[]
								{ typeof(int), typeof(int), typeof(int), typeof(int) }),
							new object[] { padding.Left, padding.Top, padding.Right, padding.Bottom });
					}
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}

			/// <summary>
			/// Converter also creates instance of <see cref="PaddingEx"/>.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.TypeDescriptor"/> that provides the context for the conversion.</param>
			/// <param name="propertyValues">A dictionary of new property values.</param>
			/// <exception cref="T:System.ArgumentNullException">Context or property values parameters are null.</exception>
			/// <returns>Object containing the values in the propertyValues dictionary as properties.</returns>
			public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
			{
				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}
				if (propertyValues == null)
				{
					throw new ArgumentNullException(nameof(propertyValues));
				}

				// The current value is read so the new instance has the same runtime type as the
				// edited property.
				var value = context.PropertyDescriptor.GetValue(context.Instance);
				// A changed All wins and sets every side to it. Otherwise the four individual side
				// values are used.
				if ((int)value.GetType().GetProperty(nameof(All)).GetValue(value, null) != (int)propertyValues[nameof(All)])
				{
					return value.GetType()
						.GetConstructor(new[] { typeof(int) })
						.Invoke(new object[] { (int)propertyValues[nameof(All)] });
				}
				return value.GetType()
					.GetConstructor(new[] { typeof(int), typeof(int), typeof(int), typeof(int) })
					.Invoke(new object[]
					{
						(int)propertyValues[nameof(Left)], (int)propertyValues[nameof(Top)],
						(int)propertyValues[nameof(Right)], (int)propertyValues[nameof(Bottom)]
					});
			}

			/// <summary>
			/// Returns whether changing a value on this object requires a call to
			/// <see cref="M:System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary)"/> to create a new value, using the specified context.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.TypeDescriptor"/> that provides the context for the conversion.</param>
			/// <returns>It always returns <b>true</b> because <see cref="PaddingEx"/> is immutable type.</returns>
			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			/// <summary>
			/// Returns a collection of <see cref="PropertyDescriptor"/> objects.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.TypeDescriptor"/> that provides the context for the conversion.</param>
			/// <param name="value">A value to convert.</param>
			/// <param name="attributes">An array of attributes to use as a filter.</param>
			/// <returns>Properties collection</returns>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
				Attribute[] attributes)
			{
				// Lists All first, then Left, Top, Right, Bottom, in the property grid.
				return TypeDescriptor.GetProperties(value != null ? value.GetType() : typeof(PaddingEx), attributes)
					.Sort(new[] { nameof(PaddingEx.All), nameof(PaddingEx.Left), nameof(PaddingEx.Top), nameof(PaddingEx.Right), nameof(PaddingEx.Bottom) });
			}

			/// <summary>
			/// Returns whether changing a value on this object should require a call to
			/// <see cref="M:System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary)"/> to create a new value.
			/// </summary>
			/// <param name="context">The <see cref="T:System.ComponentModel.TypeDescriptor"/> that provides the context for the conversion.</param>
			/// <returns>It always returns <b>true</b>, because 
			/// the <see cref="PaddingEx"/> is a value type containing primitive types.</returns>
			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return true;
			}
		}

		/// <summary>
		/// Structure storing empty (zero) <see cref="PaddingEx"/>.
		/// </summary>
		public static readonly PaddingEx Empty;

		/// <summary>
		/// True when the sides differ. When false, all sides are read from _top and All returns
		/// that value.
		/// </summary>
		private bool _set;
		private int _top;
		private int _left;
		private int _right;
		private int _bottom;

		/// <summary>
		/// Initializes a new instance of the <see cref="PaddingEx"/> structure.
		/// </summary>
		/// <param name="all">Value for all sides.</param>
		public PaddingEx(int all)
		{
			// The default struct (and Empty) is likewise unset with every side 0.
			_set = false;
			_top = _left = _right = _bottom = all;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PaddingEx"/> structure.
		/// </summary>
		/// <param name="left">Left side value.</param>
		/// <param name="top">Top side value.</param>
		/// <param name="right">Right side value.</param>
		/// <param name="bottom">Bottom side value.</param>
		public PaddingEx(int left, int top, int right, int bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
			// Recomputed on every change so _set is true exactly when some side differs from top.
			_set = (_top != _left) || (_top != _right) || (_top != _bottom);
		}

		/// <summary>
		/// Gets or sets a value indicating how all 4 sides will have the same value.
		/// </summary>
		/// <value>
		/// The all.
		/// </value>
		[RefreshProperties(RefreshProperties.All)]
		public int All
		{
			get
			{
				// -1 means the sides differ. It does not mean a padding of -1.
				return _set ? -1 : _top;
			}
			set
			{
				// Compared through All, so setting -1 on mixed sides is a no-op.
				if (All == value)
				{
					return;
				}

				_set = false;
				// Writes every field, so the raw fields stay consistent with the getters.
				_left = _top = _right = _bottom = value;
			}
		}

		/// <summary>
		/// Gets or sets the bottom.
		/// </summary>
		/// <value>
		/// The bottom.
		/// </value>
		[RefreshProperties(RefreshProperties.All)]
		public int Bottom
		{
			get => _set ? _bottom : _top;
			set
			{
				if (Bottom == value)
				{
					return;
				}

				_bottom = value;
				_set = (_top != _left) || (_top != _right) || (_top != _bottom);
			}
		}

		/// <summary>
		/// Gets or sets the left.
		/// </summary>
		/// <value>
		/// The left.
		/// </value>
		[RefreshProperties(RefreshProperties.All)]
		public int Left
		{
			get => _set ? _left : _top;
			set
			{
				if (Left == value)
				{
					return;
				}

				_left = value;
				_set = (_top != _left) || (_top != _right) || (_top != _bottom);
			}
		}

		/// <summary>
		/// Gets or sets the right.
		/// </summary>
		/// <value>
		/// The right.
		/// </value>
		[RefreshProperties(RefreshProperties.All)]
		public int Right
		{
			get => _set ? _right : _top;
			set
			{
				if (Right == value)
				{
					return;
				}

				_right = value;
				_set = (_top != _left) || (_top != _right) || (_top != _bottom);
			}
		}

		/// <summary>
		/// Gets or sets the top.
		/// </summary>
		/// <value>
		/// The top.
		/// </value>
		[RefreshProperties(RefreshProperties.All)]
		public int Top
		{
			// Top needs no _set check, because _top always holds the shared value when the sides
			// are equal.
			get => _top;
			set
			{
				if (_top == value)
				{
					return;
				}

				_top = value;
				_set = (_top != _left) || (_top != _right) || (_top != _bottom);
			}
		}

		/// <summary>
		/// Gets the horizontal.
		/// </summary>
		/// <value>
		/// The horizontal.
		/// </value>
		[Browsable(false)]
		public int Horizontal => Left + Right;

		/// <summary>
		/// Gets the vertical.
		/// </summary>
		/// <value>
		/// The vertical.
		/// </value>
		[Browsable(false)]
		public int Vertical => Top + Bottom;

		/// <summary>
		/// Size that is the combined <seealso cref="PaddingEx.Left"/> and <seealso cref="PaddingEx.Right"/>, and 
		/// <seealso cref="PaddingEx.Top"/> and <seealso cref="PaddingEx.Bottom"/> widths.
		/// </summary>
		[Browsable(false)]
		public Size Size => new Size(Horizontal, Vertical);

		/// <summary>
		/// Tests whether two <see cref="T:GrapeCity.ActiveReports.PaddingEx"/> objects have equal <see cref="PaddingEx.Left"/>,
		/// <see cref="PaddingEx.Right"/>, <see cref="PaddingEx.Top"/> and <see cref="PaddingEx.Bottom"/> properties.
		/// </summary>
		/// <param name="p1">Left <see cref="T:GrapeCity.ActiveReports.PaddingEx" />.</param>
		/// <param name="p2">Right <see cref="T:GrapeCity.ActiveReports.PaddingEx" />.</param>
		/// <returns>
		///   <b>true</b> if all properties are identical; otherwise, <b>false</b>.
		/// </returns>
		public static bool operator ==(PaddingEx p1, PaddingEx p2)
		{
			// Compares through the getters, not the raw fields.
			return
				p1.Left == p2.Left &&
				p1.Top == p2.Top &&
				p1.Right == p2.Right &&
				p1.Bottom == p2.Bottom;
		}

		/// <summary>
		/// Tests whether two <see cref="T:GrapeCity.ActiveReports.PaddingEx"/> objects do not
		/// have equal <see cref="PaddingEx.Left"/>, <see cref="PaddingEx.Right"/>, <see cref="PaddingEx.Top"/> and <see cref="PaddingEx.Bottom"/> properties.
		/// </summary>
		/// <param name="p1">Left <see cref="T:GrapeCity.ActiveReports.PaddingEx" />.</param>
		/// <param name="p2">Right <see cref="T:GrapeCity.ActiveReports.PaddingEx" />.</param>
		/// <returns>
		///   <b>true</b> if not all properties are identical; otherwise, <b>false</b>.
		/// </returns>
		public static bool operator !=(PaddingEx p1, PaddingEx p2)
		{
			return !(p1 == p2);
		}

		/// <summary>
		/// Equalses the specified paddingEx.
		/// </summary>
		/// <param name="paddingEx">The paddingEx.</param>
		/// <returns></returns>
		public bool Equals(PaddingEx paddingEx)
		{
			return paddingEx == this;
		}

		/// <summary>
		/// Determines whether the specified <b>Object</b> is equal to the current <see cref="T:GrapeCity.ActiveReports.PaddingEx"/>.
		/// </summary>
		/// <param name="obj">The <b>Object</b> to compare with the current <see cref="T:GrapeCity.ActiveReports.PaddingEx"/>.</param>
		/// <returns>
		/// <b>true</b> if the specified <b>Object</b> is equal to the current <see cref="T:GrapeCity.ActiveReports.PaddingEx"/>; otherwise, <b>false</b>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return obj is PaddingEx &&
				(PaddingEx)obj == this;
		}

		/// <summary>
		/// Returns the hash code for the current <see cref="T:GrapeCity.ActiveReports.PaddingEx"/> instance.
		/// </summary>
		/// <returns>
		/// A 32-bit signed integer hash code.
		/// </returns>
		public override int GetHashCode()
		{
			unchecked
			{
				// Order is top, left, right, bottom. For example top 1, left 2, right 3, bottom 4
				// gives ((1*29+2)*29+3)*29+4 = 26162. The unchecked block lets large sides wrap
				// instead of throwing.
				var hashCode = _top;
				hashCode = (hashCode * 29) + _left;
				hashCode = (hashCode * 29) + _right;
				hashCode = (hashCode * 29) + _bottom;
				return hashCode;
			}
		}
	}
}
