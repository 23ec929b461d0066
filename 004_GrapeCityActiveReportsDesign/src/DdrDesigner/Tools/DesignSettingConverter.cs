/*
 * Type converters let the property grid show report-item style properties both as one editable
 * string and as expandable sub-properties. For border style and border width, a list string is
 * parsed into a designer object holding a default plus four sides, and formatted back. When every
 * side is empty, only the default is written. The background image and user sort converters expose
 * fixed sub-property lists and rebuild their designer objects in CreateInstance from the
 * dictionary of sub-property values. Each expandable converter limits its sub-properties through
 * the base class's filtered GetProperties overload, and each single value is parsed or formatted
 * by an expression-info converter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class BorderStyleRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Cache of drop-down values, built on the first GetStandardValues call. It stays null if
		/// building throws, so the next call tries again.
		/// </summary>
		private StandardValuesCollection _enumValues;

		#region Public Methods

		/// <summary>
		/// Non-string input goes to the base converter. A blank or whitespace-only string gives the
		/// default border style. One item sets only the default. Two to five items fill Default,
		/// Left, Right, Top and Bottom in that order, and sides past the end of the list are padded
		/// with DesignerDefaults.BorderStyle. Six or more items throw. Example: items "a, b" give
		/// Default=a and Left=b, while Right, Top and Bottom take the padding value.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var val = value as string;
			if (val == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			val = val.Trim();
			if (string.IsNullOrEmpty(val))
			{
				return new BorderStyleDesigner(DesignerDefaults.DefaultBorderStyle);
			}
			var val2 = GetValuesFromList(val, culture);
			int num = val2.Length;
			var conv = new EnumExpressionInfoConverter();
			if (num == 1)
			{
				var def = conv.ConvertFrom(context, culture, val2[0], false) as ExpressionInfo;

				return new BorderStyleDesigner(def);
			}
			else if (num < 6)
			{
				var values = new ExpressionInfo[5];
				for (int i = 0; i < 5; i++)
				{
					string val3;
					if (i > num - 1)
					{
						val3 = (string)DesignerDefaults.BorderStyle;
					}
					else
					{
						val3 = val2[i];
					}
					// The flag passed to the element converter is false only for the first entry
					// (the default) and true for the four sides.
					values[i] = conv.ConvertFrom(context, culture, val3, i != 0) as ExpressionInfo;
				}
				return new BorderStyleDesigner(values[0], values[1], values[2], values[3], values[4]);
			}
			else
			{
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
		}

		/// <summary>
		/// A bare ExpressionInfo is formatted on its own, and any value that is neither that nor a
		/// BorderStyleDesigner yields an empty string. A null culture falls back to the current UI
		/// culture before its list separator is read.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				var conv = new EnumExpressionInfoConverter();
				if (value is ExpressionInfo)
				{
					return conv.ConvertTo(context, culture, value, destinationType);
				}
				if (!(value is BorderStyleDesigner obj))
				{
					return string.Empty;
				}
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}

				string separator = culture.TextInfo.ListSeparator + " ";
				// If all four sides are empty, only the default is written, which matches the
				// single-item form that ConvertFrom accepts.
				if (DesignerUtilities.IsEmptyExpression(obj.Left) && DesignerUtilities.IsEmptyExpression(obj.Right) && DesignerUtilities.IsEmptyExpression(obj.Top) && DesignerUtilities.IsEmptyExpression(obj.Bottom))
				{
					return conv.ConvertTo(context, culture, obj.Default, destinationType);
				}

				// Five items are written in the same order ConvertFrom reads them, each joined by
				// the culture's list separator plus a space.
				var val = new System.Text.StringBuilder(50);
				val.Append(conv.ConvertTo(context, culture, obj.Default, destinationType));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Left, destinationType));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Right, destinationType));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Top, destinationType));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Bottom, destinationType));

				return val.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Only these five members appear when the property is expanded in the grid.
			string[] filter = new[] { nameof(BorderStyleDesigner.Default), nameof(BorderStyleDesigner.Left), nameof(BorderStyleDesigner.Right), nameof(BorderStyleDesigner.Top), nameof(BorderStyleDesigner.Bottom) };
			return GetProperties(context, value, attributes, filter);
		}

		/// <inheritdoc/>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Rebuilds the designer from the sub-property values after one of them is edited. Each
			// entry is cast directly, so a value of another type throws InvalidCastException.
			var def = (ExpressionInfo)propertyValues[nameof(BorderStyleDesigner.Default)];
			var left = (ExpressionInfo)propertyValues[nameof(BorderStyleDesigner.Left)];
			var right = (ExpressionInfo)propertyValues[nameof(BorderStyleDesigner.Right)];
			var top = (ExpressionInfo)propertyValues[nameof(BorderStyleDesigner.Top)];
			var bottom = (ExpressionInfo)propertyValues[nameof(BorderStyleDesigner.Bottom)];
			return new BorderStyleDesigner(def, left, right, top, bottom);
		}

		/// <inheritdoc />
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Returning true makes the grid offer the drop-down built by GetStandardValues.
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_enumValues == null)
			{
				try
				{
					// The enum type comes from the edited property's ExpressionBaseTypeAttribute,
					// and each of its names becomes a BorderStyleDesigner whose default is that
					// name.
					ExpressionBaseTypeAttribute ValueAttribute = (ExpressionBaseTypeAttribute)context.PropertyDescriptor.Attributes[typeof(ExpressionBaseTypeAttribute)]!;
					Type t = ValueAttribute.BaseType;
					var enumValues = Enum.GetNames(t);
					// For Enums.BorderStyle, names starting with "DashDot" are left out of the
					// list.
					if (t == typeof(Enums.BorderStyle))
					{
						// Exclude values: DashDot, DashDotDot
						enumValues = enumValues.Where(s => !s.StartsWith("DashDot")).ToArray();
					}

					int count = enumValues.Length;
					var enumExpr = new BorderStyleDesigner[count];
					for (int i = 0; i < count; i++)
					{
						enumExpr[i] = new BorderStyleDesigner(ExpressionInfo.FromString(enumValues[i]));
					}
					_enumValues = new StandardValuesCollection(enumExpr);
				}
				catch (ArgumentNullException)
				{
					return _enumValues;
				}
				catch (ArgumentException)
				{
					return _enumValues;
				}
			}
			return _enumValues;
		}
		#endregion
	}

	/// <summary>
	/// Uses the same five-part list scheme as the border style converter, but with
	/// LengthExpressionInfoConverter and DesignerDefaults.BorderWidth as the padding value.
	/// </summary>
	internal sealed class BorderWidthRootConverter : BaseExpandableConverter
	{
		#region Public Methods

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var val = value as string;
			if (val == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			val = val.Trim();
			if (string.IsNullOrEmpty(val))
			{
				// A blank string gives the default border width.
				return new BorderWidthDesigner(DesignerDefaults.DefaultBorderWidth);
			}

			var val2 = GetValuesFromList(val, culture);
			int num = val2.Length;
			var conv = new LengthExpressionInfoConverter();
			if (num == 1)
			{
				var def = conv.ConvertFrom(context, culture, val2[0], false) as ExpressionInfo;

				return new BorderWidthDesigner(def);
			}
			else if (num < 6)
			{
				var values = new ExpressionInfo[5];
				for (int i = 0; i < 5; i++)
				{
					string val3;
					if (i > num - 1)
					{
						val3 = (string)DesignerDefaults.BorderWidth;
					}
					else
					{
						val3 = val2[i];
					}
					values[i] = conv.ConvertFrom(context, culture, val3, i != 0) as ExpressionInfo;
				}
				return new BorderWidthDesigner(values[0], values[1], values[2], values[3], values[4]);
			}
			else
			{
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Unlike the border style converter, a bare ExpressionInfo is not formatted here;
				// anything other than a BorderWidthDesigner gives an empty string.
				if (!(value is BorderWidthDesigner obj))
				{
					return string.Empty;
				}
				var conv = new LengthExpressionInfoConverter();
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}

				string separator = culture.TextInfo.ListSeparator + " ";
				// When all sides are empty, only the default length is written, the same
				// single-item form that ConvertFrom parses.
				if (DesignerUtilities.IsEmptyExpression(obj.Left) && DesignerUtilities.IsEmptyExpression(obj.Right) && DesignerUtilities.IsEmptyExpression(obj.Top) && DesignerUtilities.IsEmptyExpression(obj.Bottom))
				{
					return conv.ConvertTo(context, culture, obj.Default, destinationType);
				}

				var val = new System.Text.StringBuilder(35);
				val.Append(conv.ConvertTo(context, culture, obj.Default, typeof(string)));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Left, typeof(string)));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Right, typeof(string)));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Top, typeof(string)));
				val.Append(separator);
				val.Append(conv.ConvertTo(context, culture, obj.Bottom, typeof(string)));

				return val.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			string[] filter = new[] { nameof(BorderWidthDesigner.Default), nameof(BorderWidthDesigner.Left), nameof(BorderWidthDesigner.Right), nameof(BorderWidthDesigner.Top), nameof(BorderWidthDesigner.Bottom) };
			return GetProperties(context, value, attributes, filter);
		}

		/// <inheritdoc/>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			var def = (ExpressionInfo)propertyValues[nameof(BorderWidthDesigner.Default)];
			var left = (ExpressionInfo)propertyValues[nameof(BorderWidthDesigner.Left)];
			var right = (ExpressionInfo)propertyValues[nameof(BorderWidthDesigner.Right)];
			var top = (ExpressionInfo)propertyValues[nameof(BorderWidthDesigner.Top)];
			var bottom = (ExpressionInfo)propertyValues[nameof(BorderWidthDesigner.Bottom)];
			return new BorderWidthDesigner(def, left, right, top, bottom);
		}
		#endregion
	}

	internal sealed class BackgroundImageRootConverter : BaseExpandableConverter
	{
		#region Public Methods

		/// <summary>
		/// The trimmed string is parsed as the image Value expression. Other input types go to the
		/// base converter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string val)
			{
				val = val.Trim();
				var valueInfoContainer = new BackgroundImageValueExpressionInfoConverter();
				var valueInfo = (ExpressionInfo)valueInfoContainer.ConvertFrom(context, culture, val);
				// When the grid is editing a ReportItem, that item's current Source, MIMEType and
				// BackgroundRepeat are carried over, so typing in the string changes only Value.
				if (context != null && context.Instance != null && (context.Instance is ReportItem ritem))
				{
					var c = ritem.Style.BackgroundImage;
					return new BackgroundImageDesigner(c.Source, (ExpressionInfo)valueInfoContainer.ConvertFrom(context, culture, val),
						c.MIMEType, c.BackgroundRepeat);
				}
				// Without a ReportItem context, the designer is built from the value alone.
				return new BackgroundImageDesigner(valueInfo);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// The string form shows only the Value expression; Source, MIME type and repeat
				// appear only as sub-properties.
				if (value is BackgroundImageDesigner val)
				{
					var valueInfoContainer = new BackgroundImageValueExpressionInfoConverter();
					return valueInfoContainer.ConvertTo(context, culture, val.Value, typeof(string));
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			var filter = new[] { nameof(BackgroundImageDesigner.Source), nameof(BackgroundImageDesigner.Value), nameof(BackgroundImageDesigner.MIMEType), nameof(BackgroundImageDesigner.BackgroundRepeat) };
			return this.GetProperties(context, value, attributes, filter);
		}

		/// <inheritdoc/>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// If the Value entry already holds a whole BackgroundImageDesigner, that object is
			// returned as it is instead of being rebuilt.
			if (propertyValues[nameof(BackgroundImageDesigner.Value)] is BackgroundImageDesigner)
				return propertyValues[nameof(BackgroundImageDesigner.Value)];

			// Otherwise the four entries are cast to their expected types and combined into a new
			// designer.
			var source = (ImageSource)propertyValues[nameof(BackgroundImageDesigner.Source)];
			var value = (ExpressionInfo)propertyValues[nameof(BackgroundImageDesigner.Value)];
			var mimetype = (ExpressionInfo)propertyValues[nameof(BackgroundImageDesigner.MIMEType)];
			var backgroundRepeat = (ExpressionInfo)propertyValues[nameof(BackgroundImageDesigner.BackgroundRepeat)];
			return new BackgroundImageDesigner(source, value, mimetype, backgroundRepeat);
		}
		#endregion
	}

	/// <summary>
	/// The user sort property is edited only through its three sub-properties. No conversion to or
	/// from any type is offered, and its text is always empty.
	/// </summary>
	internal sealed class UserSortRootConverter : BaseExpandableConverter
	{
		#region Public Methods

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			// Always returns an empty string, whatever value or destination type is given.
			return "";
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Sub-property names are given as literals rather than with nameof, so they must match
			// the members of the sorted object exactly.
			var filter = new[] { "SortExpression", "SortExpressionScope", "SortTarget" };
			return this.GetProperties(context, value, attributes, filter);
		}

		/// <inheritdoc/>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The expression is an ExpressionInfo, while scope and target are plain strings.
			var exp = (ExpressionInfo)propertyValues["SortExpression"];
			var scope = (string)propertyValues["SortExpressionScope"];
			var target = (string)propertyValues["SortTarget"];
			return new DesignUserSort(exp, scope, target);
		}
		#endregion
	}

	/// <summary>
	/// Shows an enum value equal to -1 as an empty string. All other values, and every non-string
	/// destination type, are handled by EnumConverter.
	/// </summary>
	internal sealed class NullableEnumConverter : EnumConverter
	{
		public NullableEnumConverter(Type type) : base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);
			// The value is unboxed to int only after the is Enum check succeeds.
			return (value is Enum && (int)value == -1)
				? string.Empty
				: base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// ConvertFrom only forwards to StringExpressionInfoConverter, so parsing works the same as for
	/// any string expression.
	/// </summary>
	internal sealed class FormatExpressionInfoConverter : StringExpressionInfoConverter
	{
		/// <inheritdoc />
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return base.ConvertFrom(context, culture, value);
		}
	}
}
