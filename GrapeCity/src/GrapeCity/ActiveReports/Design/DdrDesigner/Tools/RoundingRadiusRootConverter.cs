using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	///     Enables conversion between <see cref="DesignRoundingRadius" /> and other representations
	/// </summary>
	internal sealed class RoundingRadiusRootConverter : BaseExpandableConverter
	{
		#region IExpandableTypeConverter Members

		/// <summary>
		///     Returns whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="value">An <see cref="Object" /> which should be expanded.</param>
		/// <param name="attributes">
		///     An array of <see cref="Attribute" /> values that is used to filter the properties returned.
		/// </param>
		/// <returns>Returns a <see cref="PropertyDescriptorCollection" /> with the properties that are exposed for this data type.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			=> GetProperties(context, value, attributes,
				new[] { nameof(DesignRoundingRadius.Default), nameof(DesignRoundingRadius.TopLeft), nameof(DesignRoundingRadius.TopRight), nameof(DesignRoundingRadius.BottomLeft), nameof(DesignRoundingRadius.BottomRight) });

		/// <summary>
		///     Returns whether changing a value on this object requires a call to CreateInstance()
		///     to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>Returns whether changing a value on this object requires a call to CreateInstance().</returns>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
			=> new DesignRoundingRadius(
				(ExpressionInfo)propertyValues[nameof(DesignRoundingRadius.Default)],
				(ExpressionInfo)propertyValues[nameof(DesignRoundingRadius.TopLeft)],
				(ExpressionInfo)propertyValues[nameof(DesignRoundingRadius.TopRight)],
				(ExpressionInfo)propertyValues[nameof(DesignRoundingRadius.BottomLeft)],
				(ExpressionInfo)propertyValues[nameof(DesignRoundingRadius.BottomRight)]);

		/// <summary>
		/// Converts the given value to the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="destinationType">The type to convert the value to.</param>
		/// <returns>An <see cref="Object" /> that represents the converted <see cref="Value" />.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// The text lists Default, TopLeft, TopRight, BottomLeft and BottomRight in that order,
			// which is the same index order ConvertFrom reads back.
			if (destinationType == typeof(string))
			{
				if (!(value is DesignRoundingRadius))
					return string.Empty;
				var today = (DesignRoundingRadius)value;
				if (culture == null)
					culture = CultureInfo.CurrentUICulture;
				// The culture's list separator plus a space. For example, en-US gives "4pt, 2pt,
				// 0pt, 0pt, 0pt".
				string listSeparator = culture.TextInfo.ListSeparator + " ";
				var converterForExpression = new LengthExpressionInfoConverter();
				// When all four corners are empty, only the Default length is written. ConvertFrom
				// reads that single value back through its one-component branch.
				if (today.TopLeft.IsEmptyExpression() && today.TopRight.IsEmptyExpression() && today.BottomLeft.IsEmptyExpression() && today.BottomRight.IsEmptyExpression())
					return converterForExpression.ConvertTo(context, culture, today.Default, typeof(string));
				// Each length goes through LengthExpressionInfoConverter, so the parts look the
				// same as when the property is edited on its own.
				var stringBuilder = new System.Text.StringBuilder(50);
				stringBuilder.Append(converterForExpression.ConvertTo(context, culture, today.Default, typeof(string)));
				stringBuilder.Append(listSeparator);
				stringBuilder.Append(converterForExpression.ConvertTo(context, culture, today.TopLeft, typeof(string)));
				stringBuilder.Append(listSeparator);
				stringBuilder.Append(converterForExpression.ConvertTo(context, culture, today.TopRight, typeof(string)));
				stringBuilder.Append(listSeparator);
				stringBuilder.Append(converterForExpression.ConvertTo(context, culture, today.BottomLeft, typeof(string)));
				stringBuilder.Append(listSeparator);
				stringBuilder.Append(converterForExpression.ConvertTo(context, culture, today.BottomRight, typeof(string)));
				return stringBuilder.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Converts the given value from the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The <see cref="Value" /> will convert.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string trimedValue = ((string)value).Trim();
				// Empty text resets the value to DesignerDefaults.DefaultRoundingRadius.
				if (string.IsNullOrEmpty((string)value))
					return new DesignRoundingRadius(DesignerDefaults.DefaultRoundingRadius);
				if (culture == null)
					culture = CultureInfo.CurrentUICulture;
				// The text is split on the culture's list separator, so it must use the same
				// separator that ConvertTo writes.
				string[] data = GetValuesFromList(trimedValue, culture);
				int nudalteVik = data.Length;
				var converterForExpression = new LengthExpressionInfoConverter();
				// A single component sets only Default and leaves the corners unset.
				if (nudalteVik == 1)
					return new DesignRoundingRadius(converterForExpression.ConvertFrom(context, culture, data[0], false) as ExpressionInfo);
				// Two to five components are accepted. Any missing trailing corners take
				// DesignerDefaults.RoundingRadius. For example, "4pt, 2pt" gives Default 4pt,
				// TopLeft 2pt, and the default for the other three.
				if (nudalteVik < 6)
				{
					var parsedValue = new ExpressionInfo[5];
					for (int i = 0; i < 5; i++)
					{
						string currValue = i > nudalteVik - 1 ? (string)DesignerDefaults.RoundingRadius : data[i];
						// The last argument is false only for Default (i == 0) and true for the
						// four corners.
						parsedValue[i] = converterForExpression.ConvertFrom(context, culture, currValue, i != 0) as ExpressionInfo;
					}
					return new DesignRoundingRadius(parsedValue[0], parsedValue[1], parsedValue[2], parsedValue[3], parsedValue[4]);
				}
				// Six or more components are rejected.
				throw new ArgumentException(Resources.CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		#endregion

	}

	/// <summary>
	///     Enables conversion between <see cref="DesignUserSort" /> and other representations
	/// </summary>
	internal sealed class UserSortRootConverter : BaseExpandableConverter
	{
		#region TypeConverter Members

		/// <summary>
		///     Returns whether this converter can convert an object of the given type to the reference type,
		///     using the specified context.
		/// </summary>
		/// <param name="context">
		///     An <see cref="ITypeDescriptorContext" /> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.
		/// </param>
		/// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
		/// <returns>
		///     Returns always <c>false</c>.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => false;

		/// <summary>
		///     Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">
		///     An <see cref="ITypeDescriptorContext" /> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.
		/// </param>
		/// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
		/// <returns>
		///     Returns always <c>false</c>.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => false;

		/// <summary>
		///     Converts the given value to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">
		///     An <see cref="ITypeDescriptorContext" /> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.
		/// </param>
		/// <param name="culture">A <see cref="CultureInfo" />. The culture to represent the number as. If <c>null</c> is passed, the current culture is assumed.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The type to convert the object to.</param>
		/// <returns>An empty string.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) => "";

		#endregion

		#region IExpandableTypeConverter Members

		/// <summary>
		///     Returns whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="value">An <see cref="Object" /> which should be expanded.</param>
		/// <param name="attributes">
		///     An array of <see cref="Attribute" /> values that is used to filter the properties returned.
		/// </param>
		/// <returns>Returns a <see cref="PropertyDescriptorCollection" /> with the properties that are exposed for this data type.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			=> GetProperties(context, value, attributes,
				new[] { "SortExpression", "SortExpressionScope", "SortTarget" });

		/// <summary>
		///     Returns whether changing a value on this object requires a call to CreateInstance()
		///     to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>Returns whether changing a value on this object requires a call to CreateInstance().</returns>
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The keys must match the names returned by GetProperties. This value can only be
			// rebuilt here, because CanConvertFrom is always false and the collapsed row always
			// shows "".
			var sort = (ExpressionInfo)propertyValues["SortExpression"];
			var scope = (string)propertyValues["SortExpressionScope"];
			var target = (string)propertyValues["SortTarget"];
			return new DesignUserSort(sort, scope, target);
		}

		#endregion
	}
}
