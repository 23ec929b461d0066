/*
 * Converts DesignMargins to and from one line of four lengths, in Left, Right, Top, Bottom order
 * and separated by the culture's list separator. It also exposes the four sides as expandable
 * sub-properties. Parsing rejects five or more parts, fills missing trailing sides from
 * DesignerDefaults.Margins, and replaces the culture's decimal separator with the invariant one
 * before each Length is built.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class DesignMarginsConverter : BaseExpandableConverter
	{
		public DesignMarginsConverter() : base()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}

				string separator = culture.TextInfo.ListSeparator + " ";
				StringBuilder sb = new StringBuilder(30);

				var margins = (DesignMargins)value;
				// Sides are written in the same order that ConvertFrom reads them back, each
				// formatted with the given culture.
				sb.Append(margins.Left.ToString(culture));
				sb.Append(separator);
				sb.Append(margins.Right.ToString(culture));
				sb.Append(separator);
				sb.Append(margins.Top.ToString(culture));
				sb.Append(separator);
				sb.Append(margins.Bottom.ToString(culture));
				return sb.ToString();
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
		
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string[] lengths = GetValuesFromList((string)value, culture);
				int argc = lengths.Length;
				var finalMargins = new Length[4]; // left, right, top, bottom

				// Zero to four parts are accepted; five or more throw ArgumentException.
				if (argc >= 5)
				{
					throw new ArgumentException(CommonResources.ParameterCountMismatch);
				}

				for (int loop = 0; loop < 4; loop++)
				{
					string sLength;
					// Example: "1in, 2in" gives argc 2, so passes 2 and 3 take the default margin
					// for Top and Bottom.
					if (loop > (argc - 1))
					{
						// The default is formatted with the same culture, so it goes through the
						// separator rewrite below just like typed text.
						sLength = DesignerDefaults.Margins.ToString(culture);
					}
					else
					{
						sLength = lengths[loop];
					}

					// convert the liststring decimalseparator to invariant separator
					var currentSeparator = culture.NumberFormat.NumberDecimalSeparator;
					var invariantSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
					// Example: in a culture whose decimal separator is ",", "2,5cm" becomes
					// "2.5cm" before Length parses it; every occurrence is replaced.
					if (currentSeparator != invariantSeparator)
						sLength = sLength.Replace(currentSeparator, invariantSeparator);

					finalMargins[loop] = new Length(sLength);
				}
				// The array indexes follow the constructor's Left, Right, Top, Bottom order.
				return new DesignMargins(finalMargins[0], finalMargins[1], finalMargins[2], finalMargins[3]);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			if (propertyValues != null)
			{
				// The keys must match the names that GetProperties exposes.
				return new DesignMargins((Length)propertyValues["Left"], (Length)propertyValues["Right"], 
					(Length)propertyValues["Top"], (Length)propertyValues["Bottom"]);
			}
			return null;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,
			object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new string[] { "Left", "Right", "Top", "Bottom" });
		}
	}
}
