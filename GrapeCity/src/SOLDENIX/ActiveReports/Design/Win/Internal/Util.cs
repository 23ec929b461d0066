/*
 * Defines a custom property group for a range on a custom report item, made of a lower bound
 * expression, an upper bound expression and a nested gradient backdrop group. The constructor
 * registers the three descriptors in CustomProperties under fixed keys. The LowerValue, UpperValue
 * and Backdrop getters use those keys to read values back from CustomReportItem. InitDefaultValues
 * turns positional default strings into a backdrop default text. The nested converter shows the
 * group as one string made of its non-empty values, joined by the culture's list separator.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Property group holding the lower and upper bounds of a range and its backdrop
	/// </summary>
	[TypeConverter(typeof(RangeBackdropProperties.ExpressionListConverter))]
	internal sealed class RangeBackdropProperties : CustomPropertyGroup
	{
		private string _defaultBackdrop;

		/// <summary>
		/// Initializes an instance of RangeBackdropProperties class
		/// </summary>
		/// <param name="reportItem">Owner report item</param>
		/// <param name="name">Property name prefix</param>
		/// <param name="filterName">Designtime filter-name</param>
		public RangeBackdropProperties(CustomReportItem reportItem, string name, string filterName)
			: base(reportItem, filterName)
		{
			// The descriptor is stored under the key MinValuePropertyName, which LowerValue uses
			// for lookup; its second argument joins the name prefix with "Min", and its default is
			// an empty expression.
			CustomProperties.Add(CustomPropertyDescriptor.Create(MinValuePropertyName,
				DesignerHelpers.CombinePropertyName(name, "Min"),
				typeof(ExpressionInfo),
				new Attribute[]{
					new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
					new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
					new TypeConverterAttribute(typeof(VariantExpressionInfoConverter))
				}));

			CustomProperties.Add(CustomPropertyDescriptor.Create(MaxValuePropertyName,
				DesignerHelpers.CombinePropertyName(name, "Max"),
				typeof(ExpressionInfo),
				new Attribute[]{
					new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
					new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
					new TypeConverterAttribute(typeof(VariantExpressionInfoConverter))
				}));

			// The backdrop is a nested GradientProperties group that shares the name prefix and is
			// passed whatever text _defaultBackdrop holds at this point.
			CustomProperties.Add(FieldPropertyDescriptor.Create(BackdropPropertyName,
				new GradientProperties(CustomReportItem, name, _defaultBackdrop),
				new Attribute[0]));
		}

		/// <summary>
		/// Builds the default backdrop from the gradient style and the two colors
		/// </summary>
		/// <param name="values">Default values</param>
		protected override void InitDefaultValues(string[] values)
		{
			// The positions hold the gradient style, the start color and the end color. Supplied
			// values replace them by position after trimming, extra values are ignored, and
			// positions with no value keep the default.
			string[] defaults = new string[] { "None", "Gray", "White" };
			for (int i = 0; i < defaults.Length && i < values.Length; i++)
			{
				defaults[i] = values[i].Trim();
			}

			// An exact, case-sensitive "None" leaves out the end color. For example, {" Linear",
			// "Red"} gives "Linear, Red, White", and an empty array gives "None, Gray".
			if (defaults[0] == "None")
			{
				_defaultBackdrop = string.Format("{0}, {1}", defaults[0], defaults[1]);
				return;
			}
			_defaultBackdrop = string.Format("{0}, {1}, {2}", defaults[0], defaults[1], defaults[2]);
		}

		/// <summary>
		/// Lower bound of the range
		/// </summary>
		public ExpressionInfo LowerValue
		{
			get { return (ExpressionInfo)this.CustomProperties[MinValuePropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Upper bound of the range
		/// </summary>
		public ExpressionInfo UpperValue
		{
			get { return (ExpressionInfo)this.CustomProperties[MaxValuePropertyName].GetValue(CustomReportItem); }
		}

		/// <summary>
		/// Backdrop of the range
		/// </summary>
		public GradientProperties Backdrop
		{
			get { return (GradientProperties)this.CustomProperties[BackdropPropertyName].GetValue(CustomReportItem); }
		}

		public static readonly string MinValuePropertyName = "LowerBound";
		public static readonly string MaxValuePropertyName = "UpperBound";
		public static readonly string BackdropPropertyName = "Backdrop";

		/// <summary>
		/// Shows the non-empty values of the group as a list
		/// </summary>
		internal class ExpressionListConverter : CustomPropertyGroup.CustomPropertyGroupConverter
		{
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					if (culture == null)
					{
						// A null culture falls back to the current UI culture, so the separator
						// follows that culture's list separator.
						culture = CultureInfo.CurrentUICulture;
					}

					string separator = culture.TextInfo.ListSeparator + " ";
					StringBuilder builder = new StringBuilder();
					PropertyDescriptorCollection properties = base.GetProperties(context, value);
					for (int i = 0; i < properties.Count; i++)
					{
						object propertyValue = properties[i].GetValue(value);
						if (propertyValue == null)
						{
							continue;
						}

						ExpressionInfo expression = propertyValue as ExpressionInfo;
						// Empty expressions, such as unset bounds, are skipped, so they add
						// neither text nor a separator.
						if (expression != null && ReportItemDesignerBase.IsEmptyExpression(expression))
						{
							continue;
						}

						// The separator is added only between items, so the result has no leading
						// separator. For example, Min "0" with an empty Max gives "0" followed by
						// the separator and the backdrop text.
						if (builder.Length > 0)
						{
							builder.Append(separator);
						}
						builder.Append(properties[i].Converter.ConvertToString(context, culture, propertyValue));
					}
					return builder.ToString();
				}
				// Any destination type other than string is handled by the base group converter.
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
