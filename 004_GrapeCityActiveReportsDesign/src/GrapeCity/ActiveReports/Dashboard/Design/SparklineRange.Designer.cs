using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
	[TypeConverter(typeof(SparklineRange.RangeConverter))]
	internal sealed class SparklineRange : CompoundType
	{
		internal class RangeConverter : CompoundType.CompoundTypeConverter
		{
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					if (culture == null)
						culture = CultureInfo.CurrentUICulture;
					string listSeparator = culture.TextInfo.ListSeparator + " ";
					var text = new StringBuilder();
					var descriptors = GetProperties(context, value);
					for (int i = 0; i < descriptors.Count; i++)
					{
						var member = descriptors[i].GetValue(value);
						if (member != null)
						{
							var expInfo = member as ExpressionInfo;
							if (expInfo != null && ReportItemDesignerBase.IsEmptyExpression(expInfo))
								continue;

							if (text.Length > 0)
								text.Append(listSeparator);
							text.Append(descriptors[i].Converter.ConvertToString(context, culture, member));
						}
					}
					return text.ToString();
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		#region property names

		public static readonly string MinValuePropertyName = "LowerBound";
		public static readonly string MaxValuePropertyName = "UpperBound";
		public static readonly string BackdropPropertyName = "Backdrop";

		#endregion

		string _defaultBackdrop;

		public SparklineRange(CustomReportItem reportItem, string substitution, string defaultValue)
			: base(reportItem, defaultValue)
		{
			CustomProperties.Add(CustomProperty.Create(MinValuePropertyName, GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "Min"), typeof(ExpressionInfo), new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(VariantExpressionInfoConverter))));
			CustomProperties.Add(CustomProperty.Create(MaxValuePropertyName, GrapeCity.ActiveReports.Core.Rendering.Internal.ExpressionHelper.CombinePropertyName(substitution, "Max"), typeof(ExpressionInfo), new DefaultValueAttribute((string)ExpressionInfo.FromString("")),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)), new TypeConverterAttribute(typeof(VariantExpressionInfoConverter))));
			CustomProperties.Add(CompoundProperty.Create(BackdropPropertyName, new DesignFillStyle(CustomReportItem, substitution, _defaultBackdrop)));
		}

		protected override void InitDefaultValues(string[] defaultValues)
		{
			var values = new[] { "None", "Gray", "White" };
			for (int i = 0; i < values.Length && i < defaultValues.Length; i++)
				values[i] = defaultValues[i].Trim();

			if (values[0] == "None")
				_defaultBackdrop = String.Format("{0}, {1}", values[0], values[1]);
			else
				_defaultBackdrop = String.Format("{0}, {1}, {2}", values[0], values[1], values[2]);
		}

		public ExpressionInfo LowerValue { get { return (ExpressionInfo)CustomProperties[MinValuePropertyName].GetValue(CustomReportItem); } }
		public ExpressionInfo UpperValue { get { return (ExpressionInfo)CustomProperties[MaxValuePropertyName].GetValue(CustomReportItem); } }
		public DesignFillStyle Backdrop { get { return (DesignFillStyle)CustomProperties[BackdropPropertyName].GetValue(CustomReportItem); } }
	}
}
