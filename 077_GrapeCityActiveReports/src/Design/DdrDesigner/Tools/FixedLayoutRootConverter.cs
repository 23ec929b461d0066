/*
 * Shows a fixed-layout value in a property grid as an expandable node with no text of its own.
 * Conversion to and from strings is refused, so the value is edited only through its DataSetName
 * and Grouping sub-properties. CreateInstance then builds a new DesignFixedLayout from the edited
 * values for the component being edited.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class FixedLayoutRootConverter : BaseExpandableConverter
	{
		private const string DataSetName = "DataSetName";
		private const string Grouping = "Grouping";
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
		{
			return false; //can not convert from a string
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
		{
			return false; // do not convert to string
		}
		/// <summary>
		/// Always gives an empty string, so the grid cell shows no text.
		/// </summary>
		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object objToConvert, Type type)
		{
			return string.Empty;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object o, Attribute[] atts)
		{
			// Hands the base overload the two sub-property names, DataSetName and Grouping.
			return GetProperties(context, o, atts, new string[] { DataSetName, Grouping });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			string dataSetName = (string)propertyValues[DataSetName];
			GrapeCity.ActiveReports.PageReportModel.Grouping groupingName = (GrapeCity.ActiveReports.PageReportModel.Grouping)propertyValues[Grouping];
			// If context.Instance is not an IComponent, the new layout gets null as its owner.
			return new DesignFixedLayout(context.Instance as IComponent, dataSetName, groupingName);
		}
	}
}
