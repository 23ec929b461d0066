using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	///     Enables conversion between <see cref="DesignEndPoint" /> and other representations.
	/// </summary>
	internal sealed class DesignEndPointConverter : BaseExpandableConverter
	{
		#region TypeConverter members

		/// <summary>
		///     Returns whether this converter can convert an object of the given type to the reference type,
		///     using the specified context.
		/// </summary>
		/// <param name="context"> An <see cref="ITypeDescriptorContext" /> that provides a format context.
		///     You can use this object to get additional information about the environment this converter is being invoked from.
		///     This may be <c>null</c>, so you should always check. Also, properties on the context object may also return <c>null</c>.
		/// </param>
		/// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
		/// <returns>
		///     Returns always <c>true</c> when conversion is to <see cref="System.String" />, otherwise it calls the base type
		///     implementation.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		///     Converts the given value to the specified type
		/// </summary>
		/// <param name="context"> An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="culture"> The culture into which will convert. </param>
		/// <param name="value"> The value to convert. </param>
		/// <param name="destinationType"> The type to convert the value to. </param>
		/// <returns> An <see cref="Object" /> that represents the converted <see cref="Value" />. </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// We don't need to check the validity of context.Instance is DesignEndPoint, because it just works when IExpandableTypeConverter is true.
			if (destinationType == typeof(string))
			{
				// Any value that is not a DesignEndPoint throws InvalidCastException here.
				var point = (DesignEndPoint)value;
				if (culture == null)
					culture = CultureInfo.CurrentUICulture;
				// Gives "horizontal, vertical" with the culture's list separator. Each length is
				// always written in invariant form.
				string listSeparator = culture.TextInfo.ListSeparator + " ";
				var builder = new StringBuilder(30);
				var nakedConverter = new LengthConverter();
				builder.Append(nakedConverter.ConvertTo(context, culture, point.Horizontal, typeof(string)));
				builder.Append(listSeparator);
				builder.Append(nakedConverter.ConvertTo(context, culture, point.Vertical, typeof(string)));
				return builder.ToString();
			}
			// The InstanceDescriptor lets designer serialization recreate the value through the
			// (Length, Length) constructor, passing Horizontal and Vertical.
			if (destinationType == typeof(InstanceDescriptor))
			{
				if (value is DesignEndPoint)
				{
					var endPoint = (DesignEndPoint)value;
					var info = typeof(DesignEndPoint).GetConstructor(new[] { typeof(Length), typeof(Length) });
					// If that constructor is not found, the request falls through to the base
					// converter.
					if (info != null)
						return new InstanceDescriptor(info, new object[] { endPoint.Horizontal, endPoint.Vertical });
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		///     Returns whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context"> An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="value"> An <see cref="Object" /> which should be expanded. </param>
		/// <param name="attributes">
		///     An array of <see cref="Attribute" /> values that is used to filter the properties returned.
		/// </param>
		/// <returns>
		///     Returns a <see cref="PropertyDescriptorCollection" /> with the properties that are exposed for this data type.
		/// </returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// These names must match the keys that CreateInstance reads.
			return GetProperties(context, value, attributes, new[] { nameof(DesignEndPoint.Horizontal), nameof(DesignEndPoint.Vertical) });
		}

		/// <summary>
		///     Converts the given value from the specified type
		/// </summary>
		/// <param name="context"> An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="culture"> The culture into which will convert. </param>
		/// <param name="value"> The <see cref="Value" /> will convert. </param>
		/// <returns> An <see cref="Object" /> that represents the converted value. </returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string trimedValue = ((string)value).Trim();
				string[] data = GetValuesFromList(trimedValue, culture);
				int nudalteVik = data.Length;
				var nakedConverter = new LengthConverter();
				// The array is sized from the count, but it is only filled when the count is
				// exactly two.
				var parsedValue = new Length[nudalteVik];
				// Horizontal comes first and Vertical second, matching ConvertTo.
				if (nudalteVik == 2)
				{
					for (int i = 0; i < nudalteVik; i++)
						parsedValue[i] = (Length)nakedConverter.ConvertFrom(context, culture, data[i]);
					return new DesignEndPoint(parsedValue[0], parsedValue[1]);
				}
				// Any other count of parts is rejected.
				throw new ArgumentException(Resources.CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, value);
		}

		#endregion

		#region IExpandableTypeConverter members

		/// <summary>
		///     Returns whether changing a value on this object requires a call to CreateInstance()
		///     to create a new value.
		/// </summary>
		/// <param name="context"> An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <returns> Returns whether changing a value on this object requires a call to CreateInstance(). </returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Null property values yield null rather than a default end point.
			if (propertyValues != null)
			{
				// The keys match the nameof names used in GetProperties.
				return new DesignEndPoint((Length)propertyValues["Horizontal"], (Length)propertyValues["Vertical"]);
			}
			return null;
		}

		#endregion
	}
}
