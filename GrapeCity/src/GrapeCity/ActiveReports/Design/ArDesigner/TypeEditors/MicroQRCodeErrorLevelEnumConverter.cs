using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.PageReportModel;
using Barcodes = GrapeCity.ActiveReports.BarCodes;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed class MicroQRCodeErrorLevelEnumConverter : TypeConverter
	{
		/// <summary>
		/// Returns a collection of standard values for the data type this type converter is designed for when provided with a format context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment from which this converter is invoked.</param>
		/// <returns> A TypeConverter.StandardValuesCollection that holds a standard set of valid values, or null if the data type does not support a standard set of values.</returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The instance may be a section barcode, a custom report item, the UI options object
			// or the barcode options. Each later match overrides the version found earlier.
			SectionReportModel.Barcode barcode = context.Instance as SectionReportModel.Barcode;
			CustomReportItem customReportItem = context.Instance as CustomReportItem;
			bool isUI = context.Instance is DesignMicroQRCodeOptions;
			Barcodes.MicroQRCodeOptions microQRCodeOptions = context.Instance as Barcodes.MicroQRCodeOptions;

			string version = "";
			if (barcode != null)
			{
				version = barcode.MicroQRCode.Version.ToString();
			}
			if (customReportItem != null)
			{
				// A missing custom property is treated as the Auto version.
				version = customReportItem.CustomProperties["dd:MicroQRCodeOptions.Version"] != null
					? customReportItem.CustomProperties["dd:MicroQRCodeOptions.Version"].Value.ToString()
					: MicroQRVersion.Auto.ToString();
			}

			if (isUI)
			{
				version = ((DesignMicroQRCodeOptions)context.Instance).Version.ToString();
			}

			if(microQRCodeOptions!=null)
			{
				version = microQRCodeOptions.Version.ToString();
			}

			object none = null;
			object l = null;
			object m = null;
			object q = null;

			// Each kind of instance needs the offered values as its own property type: the
			// designer enum, the barcode enum, or plain strings for barcodes and custom items.
			if (isUI)
			{
				none = Enum.Parse(typeof(MicroQRErrorLevel), MicroQRErrorLevel.None.ToString());
				l = Enum.Parse(typeof(MicroQRErrorLevel), MicroQRErrorLevel.L.ToString());
				m = Enum.Parse(typeof(MicroQRErrorLevel), MicroQRErrorLevel.M.ToString());
				q = Enum.Parse(typeof(MicroQRErrorLevel), MicroQRErrorLevel.Q.ToString());
			}

			if (microQRCodeOptions != null)
			{
				none = Enum.Parse(typeof(Barcodes.MicroQRCodeErrorLevel), Barcodes.MicroQRCodeErrorLevel.None.ToString());
				l = Enum.Parse(typeof(Barcodes.MicroQRCodeErrorLevel), Barcodes.MicroQRCodeErrorLevel.L.ToString());
				m = Enum.Parse(typeof(Barcodes.MicroQRCodeErrorLevel), Barcodes.MicroQRCodeErrorLevel.M.ToString());
				q = Enum.Parse(typeof(Barcodes.MicroQRCodeErrorLevel), Barcodes.MicroQRCodeErrorLevel.Q.ToString());
			}

			// These run last, so string values win if the instance also matched an earlier check.
			if(barcode != null || customReportItem!=null)
			{
				none = "None";
				l = "L";
				m = "M";
				q = "Q";

			}
			// Only offer the error levels that are valid for the selected version
			switch (version)
			{
				// Per the list below, M1 offers only None, M2 and M3 offer L and M, and M4 and
				// Auto add Q.
				case "M1":
				return new TypeConverter.StandardValuesCollection(new[] { none});
				case "M2":
				case "M3":
				return new TypeConverter.StandardValuesCollection(new[] { l, m });
				case "M4":
				case "Auto":
				return new TypeConverter.StandardValuesCollection(new[] { l, m, q });
				// An unknown or empty version falls back to every value of the property's enum
				// type.
				default:
				return new EnumConverter(context.PropertyDescriptor.PropertyType).GetStandardValues(context);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this object supports a standard set of values that can be picked from a list using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if GetStandardValues should be called to find a common set of values the object supports; otherwise, false.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Returns whether the collection of standard values returned from GetStandardValues is an exclusive list of possible values, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if the StandardValuesCollection returned from GetStandardValues is an exhaustive list of possible values; false if other values are possible.</returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// The dropdown is exclusive, so only version-valid levels can be picked.
			return true;
		}

		/// <summary>
		/// Returns whether this converter can convert an object to the given destination type using the context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment from which this converter is invoked.</param>
		/// <param name="destinationType">A Type that represents the type you want to convert to.</param>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) ||
				destinationType == typeof(Enum[]))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="sourceType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string) || sourceType == typeof(Enum[]))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value to the type of the edited property using the specified context and culture information.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture, object value)
		{
			// This uses the property's actual enum type, because this converter serves several
			// enum types. It needs a non-null context with a property descriptor.
			return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (context != null)
			{
				return new EnumConverter(context.PropertyDescriptor.PropertyType).ConvertTo(context, culture, value,
					destinationType);
			}
			return base.ConvertTo(null, culture, value, destinationType);
		}
	}
}
