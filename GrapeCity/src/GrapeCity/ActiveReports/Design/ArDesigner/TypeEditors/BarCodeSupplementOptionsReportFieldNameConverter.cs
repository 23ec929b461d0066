/*
 * Converts a barcode supplement's report field name between a string and the property value: an
 * empty string is stored as null, and null is shown as an empty string. The drop-down list of
 * field names comes from the DataField property of the barcode held by the DesignSupplementOptions
 * instance being edited. The DataField converter is queried through a wrapping context whose
 * Instance is that barcode, while services, change notifications, container and property
 * descriptor still come from the original context. When the edited instance is not such an object,
 * or it has no barcode, the base TypeConverter answers instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
  using static GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner;

	[SuppressMessage("ReSharper", "EmptyNamespace")]
	/// <summary>
	/// CustomTypeconverter<see cref="T:GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.BarCodeSupplementOptionsReportFieldNameConverter" /> class.
	/// It is inherited from <see cref="T:System.ComponentModel.TypeConverter" /> class.
	/// It is used for converting the "SupplementOptions.ReportFieldName" property to System.String.
	/// <see cref="T:GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.BarCodeSupplementOptionsReportFieldNameConverter" /> should be associated with 
	///<see cref="T:GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner.DesignSupplementOptions" /> type.
	/// </summary>
	internal sealed class BarCodeSupplementOptionsReportFieldNameConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A null value passes through unchanged; only strings are handled here, and other
			// types go to the base converter.
			if (value == null)
				return value;

			if (value is string stringValue)
			{
				// Clearing the text yields null, so no field name is stored; a non-empty string is
				// returned as is, without trimming.
				if (stringValue.Length == 0)
					return null;
				return value;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// A non-null value is returned as it is, not passed through ToString; null becomes
				// an empty string, mirroring ConvertFrom.
				if (value != null)
					return value;
				return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Both this method and GetStandardValues take the same route, so whether the list is
			// supported and what it holds stay consistent with the barcode's DataField.
			if (context.Instance is DesignSupplementOptions proxyClass && proxyClass._barcode != null)
			{
				//Get DataField propertieDescriptors of the barcode object 
				PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(proxyClass._barcode)["DataField"];
				if (propertyDescriptor.Converter != null)
				{
					//Using another context
					return propertyDescriptor.Converter.GetStandardValuesSupported(
						new TypeDescriptorContext(proxyClass._barcode, context)
					);
				}
			}
			return base.GetStandardValuesSupported(context);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context.Instance is DesignSupplementOptions proxyClass && proxyClass._barcode != null)
			{
				//Get DataField propertieDescriptors of the barcode object 
				PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(proxyClass._barcode)["DataField"];
				if (propertyDescriptor.Converter != null)
				{
					//Using another context
					return propertyDescriptor.Converter.GetStandardValues(new TypeDescriptorContext(proxyClass._barcode, context));
				}
			}
			return base.GetStandardValues(context);
		}

		/// <summary>
		/// Only Instance is replaced, so the DataField converter sees the barcode as the object
		/// being edited; every other member forwards to the wrapped context.
		/// </summary>
		private sealed class TypeDescriptorContext
			: ITypeDescriptorContext, IServiceProvider
		{
			private readonly object _instance;
			private readonly ITypeDescriptorContext _context;
			public TypeDescriptorContext(object instance, ITypeDescriptorContext context)
			{
				_instance = instance;
				_context = context;
			}
			public object Instance => _instance;

			public object GetService(Type serviceType)
			{
				return _context.GetService(serviceType);
			}

			public void OnComponentChanged()
			{
				_context.OnComponentChanged();
			}

			public bool OnComponentChanging()
			{
				return _context.OnComponentChanging();
			}

			public IContainer Container => _context.Container;
			public PropertyDescriptor PropertyDescriptor => _context.PropertyDescriptor;
		}
	}
}
