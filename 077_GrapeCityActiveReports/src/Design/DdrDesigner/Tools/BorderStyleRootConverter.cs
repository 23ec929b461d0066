/*
 * Converts a border style between property-grid text and a BorderStyleDesigner holding a default
 * style plus optional Left, Right, Top and Bottom styles, and offers a cached drop-down list of
 * styles. ConvertFrom reads up to five comma-style entries in the order Default, Left, Right, Top,
 * Bottom through one EnumExpressionInfoConverter. ConvertTo writes them back in that order, or the
 * default alone when every side is empty. GetStandardValues builds its list once from the enum
 * named by the property's ExpressionBaseTypeAttribute and keeps it in _enumValues for later calls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class BorderStyleRootConverter : BaseExpandableConverter
	{
		/// <summary>
		/// Lazily built drop-down list. It stays null until GetStandardValues succeeds once.
		/// </summary>
		private StandardValuesCollection _enumValues;

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object obj)
		{
			if (obj is string value)
			{
				string val = value.Trim();
				if (string.IsNullOrEmpty(val))
				{
					return new BorderStyleDesigner(DesignerDefaults.DefaultBorderStyle);
				}

				// The entry count chooses the branch: one entry sets the default only, two to five
				// fill the sides, and six or more throw.
				string[] valuesFromList = GetValuesFromList(val, culture);
				int num = valuesFromList.Length;
				EnumExpressionInfoConverter enumExpressionInfoConverter = new EnumExpressionInfoConverter();
				if (num == 1)
				{
					// A lone entry is converted with the flag false and becomes the default style
					// only.
					return new BorderStyleDesigner(enumExpressionInfoConverter.ConvertFrom(context, culture, valuesFromList[0], false) as ExpressionInfo);
				}
				if (num < 6)
				{
					ExpressionInfo[] array = new ExpressionInfo[5];
					for (int i = 0; i < 5; i++)
					{
						// Sides missing from the text fall back to DesignerDefaults.BorderStyle.
						// For example, "Solid, Dotted" gives Default Solid, Left Dotted, and the
						// default style for Right, Top and Bottom.
						string text = ((i <= num - 1) ? valuesFromList[i] : ((string)DesignerDefaults.BorderStyle));
						// The flag passed to the converter is false for the default slot at index
						// 0 and true for every side slot.
						array[i] = enumExpressionInfoConverter.ConvertFrom(context, culture, text, i != 0) as ExpressionInfo;
					}
					return new BorderStyleDesigner(array[0], array[1], array[2], array[3], array[4]);
				}
				throw new ArgumentException(CommonResources.ParameterCountMismatch);
			}
			return base.ConvertFrom(context, culture, obj);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object obj, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				EnumExpressionInfoConverter enumExpressionInfoConverter = new EnumExpressionInfoConverter();
				// A bare ExpressionInfo is formatted directly by the enum converter without
				// wrapping it in a designer.
				if (obj is ExpressionInfo)
				{
					return enumExpressionInfoConverter.ConvertTo(context, culture, obj, destinationType);
				}

				if (!(obj is BorderStyleDesigner))
				{
					return string.Empty;
				}

				BorderStyleDesigner borderStyleDesigner = (BorderStyleDesigner)obj;
				if (culture == null)
				{
					culture = CultureInfo.CurrentUICulture;
				}
				string text = culture.TextInfo.ListSeparator + " ";
				// If no side has its own expression, only the default is written, so the text
				// parses back as a single entry.
				if (DesignerHelpers.IsEmptyExpression(borderStyleDesigner.Left) && DesignerHelpers.IsEmptyExpression(borderStyleDesigner.Right) && DesignerHelpers.IsEmptyExpression(borderStyleDesigner.Top) && DesignerHelpers.IsEmptyExpression(borderStyleDesigner.Bottom))
				{
					return enumExpressionInfoConverter.ConvertTo(context, culture, borderStyleDesigner.Default, destinationType);
				}
				StringBuilder stringBuilder = new StringBuilder(50);
				stringBuilder.Append(enumExpressionInfoConverter.ConvertTo(context, culture, borderStyleDesigner.Default, destinationType));
				stringBuilder.Append(text);
				stringBuilder.Append(enumExpressionInfoConverter.ConvertTo(context, culture, borderStyleDesigner.Left, destinationType));
				stringBuilder.Append(text);
				stringBuilder.Append(enumExpressionInfoConverter.ConvertTo(context, culture, borderStyleDesigner.Right, destinationType));
				stringBuilder.Append(text);
				stringBuilder.Append(enumExpressionInfoConverter.ConvertTo(context, culture, borderStyleDesigner.Top, destinationType));
				stringBuilder.Append(text);
				stringBuilder.Append(enumExpressionInfoConverter.ConvertTo(context, culture, borderStyleDesigner.Bottom, destinationType));
				return stringBuilder.ToString();
			}
			return base.ConvertTo(context, culture, obj, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object obj, Attribute[] attributeFilter)
		{
			return GetProperties(context, obj, attributeFilter, new string[5] { "Default", "Left", "Right", "Top", "Bottom" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"], (ExpressionInfo)propertyValues["Left"], (ExpressionInfo)propertyValues["Right"], (ExpressionInfo)propertyValues["Top"], (ExpressionInfo)propertyValues["Bottom"]);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (_enumValues == null)
			{
				try
				{
					// The enum type comes from the ExpressionBaseTypeAttribute on the property
					// being edited, so the list matches whichever enum that property declares.
					Type baseType = ((ExpressionBaseTypeAttribute)context.PropertyDescriptor.Attributes[typeof(ExpressionBaseTypeAttribute)]).BaseType;
					string[] names = Enum.GetNames(baseType);
					if (baseType == typeof(BorderStyle))
					{
						// For the BorderStyle enum, every name beginning with "DashDot" is left
						// out of the drop-down list.
						names = names.Where((string h) => !h.StartsWith("DashDot")).ToArray();
					}
					int num = names.Length;
					BorderStyleDesigner[] array = new BorderStyleDesigner[num];
					for (int i = 0; i < num; i++)
					{
						// Each name becomes a designer holding that style as its default only.
						array[i] = new BorderStyleDesigner(ExpressionInfo.FromString(names[i]));
					}
					_enumValues = new StandardValuesCollection(array);
				}
				catch (ArgumentNullException)
				{
					// On either caught exception, the cache is still null here. Null is returned,
					// and the next call tries again.
					return _enumValues;
				}
				catch (ArgumentException)
				{
					return _enumValues;
				}
			}
			return _enumValues;
		}
	}
}
