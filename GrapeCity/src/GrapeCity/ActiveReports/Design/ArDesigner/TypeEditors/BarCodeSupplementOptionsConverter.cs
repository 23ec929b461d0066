/*
 * Makes barcode supplement options an expandable node in the property grid with no text form of
 * its own. It refuses all conversions and shows an empty summary, so editing happens only through
 * the five listed sub-properties. CreateInstance rebuilds the object from those edited values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	using DesignSupplementOptions = GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner.DesignSupplementOptions;

	internal sealed class BarCodeSupplementOptionsConverter : BaseExpandableConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Returning false in both directions keeps the user from typing a value for the whole
			// object.
			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return false;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return "";
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// The name list is handed to the base helper.
			return GetProperties(context, value, attributes, new []{nameof(DesignSupplementOptions.Text), 
				nameof(DesignSupplementOptions.DataField),
				nameof(DesignSupplementOptions.BarHeight),
				nameof(DesignSupplementOptions.CaptionPosition),
				nameof(DesignSupplementOptions.Spacing)});
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The string keys must match the property names above. Each entry must hold the exact
			// type cast here, or construction fails. The constructor takes its arguments in a
			// different order from the display list.
			float barHeight = (float) propertyValues["BarHeight"];
			BarCodeCaptionPosition position = (BarCodeCaptionPosition) propertyValues["CaptionPosition"];
			string text = (string) propertyValues["Text"];
			string dataField = (string) propertyValues["DataField"];
			float spacing = (float) propertyValues["Spacing"];

			return new DesignSupplementOptions(barHeight, position, text, dataField, spacing);
		}
	}
}
