/*
 * Represents one entry of a range collection as a group of two custom properties on a report item:
 * a Bound expression and a Backdrop gradient, both keyed by the item's name. Values are read and
 * written through descriptors against the report item rather than held in this object. The nested
 * converter shows the item in the property grid by that name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[TypeConverter(typeof(DesignRangeItem.CustomItemSettingsConverter))]
	internal sealed class DesignRangeItem : CustomPropertyGroup
	{
		private readonly string _name;
		private string _defaultBackdrop;

		const string BoundValuePropertyName = "Bound";
		const string BackdropPropertyName = "Backdrop";

		public DesignRangeItem(CustomReportItem reportItem, string name, string defaultValue) : base(reportItem, defaultValue)
		{
			_name = name;
            // Stored under the item's name combined with Bound, so items with different names keep
            // separate values; the default is an empty expression.
            CustomProperties.Add(CustomPropertyDescriptor.Create(BoundValuePropertyName, DesignerHelpers.CombinePropertyName(name, BoundValuePropertyName), typeof(ExpressionInfo),
                new Attribute[]{
                    new DefaultValueAttribute(ExpressionInfo.FromString("")),
                    new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
                    new TypeConverterAttribute(typeof(StringExpressionInfoConverter))
                    }));
            // The gradient default comes from _defaultBackdrop, which this class sets only in
            // InitDefaultValues, so that method must run before this point for the default to
            // apply.
            CustomProperties.Add(FieldPropertyDescriptor.Create(BackdropPropertyName, new GradientProperties(CustomReportItem, name, _defaultBackdrop)));
        }

        protected override void InitDefaultValues(string[] values)
        {
            //Backdrop backdrop is readonly
            string[] tempArray = { "None", "Gray", "White"};
            // Up to three trimmed values replace None, Gray and White in order, and any extras are
            // ignored. When the first value is None only two parts are kept: empty input gives
            // "None, Gray", while {"A", " B"} gives "A, B, White".
            for (int i = 0; (i < tempArray.Length) && (i < values.Length); i++)
            {
                tempArray[i] = values[i].Trim();
            }
            if (tempArray[0] == "None")
                _defaultBackdrop = String.Format("{0}, {1}", tempArray[0], tempArray[1]);//Don't set the white color in this period
            else
                _defaultBackdrop = String.Format("{0}, {1}, {2}", tempArray[0], tempArray[1], tempArray[2]);
        }

        public ExpressionInfo BoundValue 
        { 
            get 
            { 
                return (ExpressionInfo)CustomProperties[BoundValuePropertyName].GetValue(CustomReportItem);
            } 
            set 
            {
                CustomProperties[BoundValuePropertyName].SetValue(CustomReportItem, value);
            } 
        }

        public GradientProperties Backdrop
        {
            get 
            { 
                return (GradientProperties)CustomProperties[BackdropPropertyName].GetValue(CustomReportItem);
            }
        }

        public override string ToString()
        {
            return _name;
        }

        internal class CustomItemSettingsConverter : CustomPropertyGroup.CustomPropertyGroupConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                // Converting to a string yields the item's name, such as the indexed name that
                // DesignRangeCollection.CreateItem builds.
                if (destinationType == typeof(string))
                    return value.ToString();
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
