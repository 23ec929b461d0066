/*
 * Property-grid descriptor for a range on a custom report item. It registers lower and upper bound
 * expressions and a backdrop gradient, and reads their current values back from the report item
 * through those same descriptors. InitDefaultValues builds the backdrop's default text from
 * optional translated parts. The nested converter shows the whole range as one line by joining the
 * non-empty property values with the culture's list separator.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[TypeConverter(typeof(RangeProperties.RangePropertiesConverter))]
	internal sealed class RangeProperties : CustomItemDescriptor
	{
		/// <summary>
		/// Default backdrop text built by InitDefaultValues and passed to the backdrop's
		/// GradientProperties.
		/// </summary>
		private string _defaultBackdrop;
		#region constructor
		public RangeProperties(CustomReportItem reportItem, string prefix, string prefixForPropertyName) :    base(reportItem, prefixForPropertyName)
        {
            // Registered under the LowerBound key, which LowerValue later uses for lookup, with a
            // second name combined from prefix and Min; the expression editor and the variant
            // converter are attached as attributes.
            CustomProperties.Add(CustomPropertyDescriptorFactory.Create(MinValuePropertyName, DesignerConstants.CombinePropertyName(prefix, "Min"), typeof(ExpressionInfo), new Attribute[] { new DefaultValueAttribute((string)ExpressionInfo.FromString("")), new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                                                                               new TypeConverterAttribute(typeof(VariantExpressionInfoConverter)) }));
            CustomProperties.Add(CustomPropertyDescriptorFactory.Create(MaxValuePropertyName, DesignerConstants.CombinePropertyName(prefix, "Max"), typeof(ExpressionInfo), new Attribute[] { new DefaultValueAttribute((string)ExpressionInfo.FromString("")), new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                                                                               new TypeConverterAttribute(typeof(VariantExpressionInfoConverter)) }));
            // Passes whatever _defaultBackdrop holds when this line runs; it is null unless
            // InitDefaultValues has set it by then.
            CustomProperties.Add(CustomPropertyFactory.Create(BackdropPropertyName, new GradientProperties(CustomReportItem, prefix, _defaultBackdrop), new Attribute[0]));

        }
        #endregion

        #region support constants
        public static readonly string MinValuePropertyName = "LowerBound";
		public static readonly string MaxValuePropertyName = "UpperBound";
		public static readonly string BackdropPropertyName = "Backdrop";
		#endregion

		#region public property
		public ExpressionInfo LowerValue
		{
			get
			{
				// Looks up the descriptor by the same key used in the constructor and reads the
				// value from the report item.
				return (ExpressionInfo)CustomProperties[MinValuePropertyName].GetValue(CustomReportItem);
			}
		}

		public ExpressionInfo UpperValue
		{
			get
			{
				return (ExpressionInfo)CustomProperties[MaxValuePropertyName].GetValue(CustomReportItem);
			}
		}

		public GradientProperties Backdrop
		{
			get
			{
				return (GradientProperties)CustomProperties[BackdropPropertyName].GetValue(CustomReportItem);
			}
		}

		#endregion

		#region internal methods
        /// <summary>
        /// Starts from None, Gray and White, and replaces them position by position with trimmed
        /// entries from translate. Extra entries are ignored, and missing ones keep the default.
        /// </summary>
        protected override void InitDefaultValues(string[] translate)
		{
			string[] defaults = new string[] { "None", "Gray", "White" };
			for (int i = 0; i < defaults.Length && i < translate.Length; i++)
			{
				defaults[i] = translate[i].Trim();
			}
			// The comparison is case-sensitive. "None" gives two parts, "None, Gray"; any other
			// first part gives three, so { "Linear", "Red", "Blue" } yields "Linear, Red, Blue".
			if (defaults[0] == "None")
			{
				_defaultBackdrop = string.Format("{0}, {1}", defaults[0], defaults[1]);
			}
			else
			{
				_defaultBackdrop = string.Format("{0}, {1}, {2}", defaults[0], defaults[1], defaults[2]);
			}
		}
		#endregion

		#region internal classes

		internal class RangePropertiesConverter : CustomItemDescriptor.CustomItemConverter
        {
            public RangePropertiesConverter()
            {
            }

            /// <summary>
            /// Only string output is handled here; other target types go to the base converter.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    if (culture == null)
                    {
                        culture = CultureInfo.CurrentUICulture;
                    }
                    // A null culture falls back to the current UI culture, so en-US gives the
                    // separator ", ".
                    string separator = culture.TextInfo.ListSeparator + " ";
                    StringBuilder builder = new StringBuilder();
                    PropertyDescriptorCollection properties = base.GetProperties(context, value);
                    for (int i = 0; i < properties.Count; i++)
                    {
                        object propertyValue = properties[i].GetValue(value);
                        if (propertyValue != null)
                        {
                            ExpressionInfo expression = propertyValue as ExpressionInfo;
                            // Null values and empty expressions are skipped, and values that are
                            // not expressions are always shown. With Min "0" and Max empty, the
                            // result is "0" followed by the separator and the backdrop text.
                            if (expression == null || !ReportItemDesignerBase.IsEmptyExpression(expression))
                            {
                                if (builder.Length > 0)
                                {
                                    builder.Append(separator);
                                }
                                // Each value is rendered by its own property's converter, so
                                // nested values such as the backdrop appear in their own string
                                // form.
                                builder.Append(properties[i].Converter.ConvertToString(context, culture, propertyValue));
                            }
                        }
                    }
                    return builder.ToString();
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
		
		#endregion
	}

    
}
