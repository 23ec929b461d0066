/*
 * Limits the Micro QR error-level dropdown to the levels the chosen symbol version allows. All
 * text conversion is handed to an EnumConverter for the edited property's type. GetStandardValues
 * first reads the version from whichever of four supported instance kinds the grid is editing. It
 * then picks the matching value representation and filters the list by that version.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using SR = GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed class MicroQRCodeErrorLevelEnumConverter : TypeConverter
	{
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			GrapeCity.ActiveReports.SectionReportModel.Barcode section = context.Instance as GrapeCity.ActiveReports.SectionReportModel.Barcode;
			GrapeCity.ActiveReports.PageReportModel.CustomReportItem page = context.Instance as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
			var design = context.Instance is DesignMicroQRCodeOptions;
			MicroQRCodeOptions microQROptions = context.Instance as MicroQRCodeOptions;

			// Later checks overwrite earlier ones, so when an instance matches several kinds the
			// last match wins. With no match the version stays empty, and the default branch
			// returns every enum value.
			var i = "";
			if (section != null)
			{
				i = section.MicroQRCode.Version.ToString();
			}

			if (page != null)
			{
				// A missing custom property is treated as the Auto version.
				i = page.CustomProperties["dd:MicroQRCodeOptions.Version"] != null ? page.CustomProperties["dd:MicroQRCodeOptions.Version"].Value.ToString() : SR.Barcode.MicroQRVersion.Auto.ToString();
			}

			if (design)
			{
				i = ((DesignMicroQRCodeOptions)context.Instance).Version.ToString();
			}

			if (microQROptions != null)
			{
				i = microQROptions.Version.ToString();
			}

			object none = null;
			object L = null;
			object M = null;
			object Q = null;

			if (design)
			{
				none = Enum.Parse(typeof(SR.Barcode.MicroQRErrorLevel), "None");
				L = Enum.Parse(typeof(SR.Barcode.MicroQRErrorLevel),"L");
				M = Enum.Parse(typeof(SR.Barcode.MicroQRErrorLevel), "M");
				Q = Enum.Parse(typeof(SR.Barcode.MicroQRErrorLevel), "Q");
			}

			if (microQROptions != null)
			{
				none = Enum.Parse(typeof(MicroQRCodeErrorLevel), "None");
				L = Enum.Parse(typeof(MicroQRCodeErrorLevel), "L");
				M = Enum.Parse(typeof(MicroQRCodeErrorLevel), "M");
				Q = Enum.Parse(typeof(MicroQRCodeErrorLevel), "Q");
			}

			// Section and page report items get plain strings here instead of enum members.
			if (section != null || page != null)
			{
				none = "None";
				L = "L";
				M = "M";
				Q = "Q";
			}


			// Example: version "M1" offers only None, "M2" and "M3" offer L and M, and "M4" and
			// "Auto" offer L, M and Q.
			switch (i)
			{
				case "M1":
					{
						return new StandardValuesCollection(new object[] { none });
					}

				case "M2":
				case "M3":
					{
						return new StandardValuesCollection(new object[] { L, M});
					}

				case "M4":
				case "Auto":
					{
						return new StandardValuesCollection(new object[] { L, M, Q});
					}

				default:
					return new EnumConverter(context.PropertyDescriptor.PropertyType).GetStandardValues(context);
			}
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Exclusive values mean the user can only pick from the filtered list and cannot type
		/// another level.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) ||
				destinationType == typeof(Enum[]))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string) ||
				sourceType == typeof(Enum[]))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A context with a PropertyDescriptor is required, because the converter is built from
			// that property's enum type.
			return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Without a context there is no property type to build an EnumConverter from, so the
			// base converter handles the value.
			if (context != null)
				return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value, destinationType);
			return base.ConvertTo(null, culture, value, destinationType);
		}
	}
}
