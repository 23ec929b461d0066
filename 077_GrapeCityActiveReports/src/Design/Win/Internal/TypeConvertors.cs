/*
 * Type converters that let the property grid show and rebuild border colour, style and width
 * values, and offer colour lists and background image sources. Each border converter first
 * replaces inherited sides with the matching sides of an external style. It then shows just the
 * default value when all four sides are empty, or otherwise five values joined by the culture's
 * list separator. On edit, each border converter builds a new designer object in which blank
 * entries become an "Inherit" expression. The colour converters mainly differ in the flag they
 * pass to shared base conversion methods. The image source converter falls back from the
 * designer's own source to the external style, and then to a designer default.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	sealed internal class BorderColorConverter2<TConverter> : WrappedExpandableConverter<TConverter> where TConverter : TypeConverter
	{
		/// <summary>
		/// Anything that is not an IBorderColor is shown as empty text.
		/// </summary>
		public override string ConvertToString(ITypeDescriptorContext context, object component, CultureInfo culture, object value)
		{
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IBorderColor m =value as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IBorderColor;
			if (m == null) return string.Empty;
			// A null culture falls back to the current UI culture, which also supplies the list
			// separator used below.
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo b, l, r, t, bt;
			b = m.Default;
			l = m.Left;
			r = m.Right;
			t = m.Top;
			bt = m.Bottom;
			// GetExternalStyle may return null; in that case inherited sides stay as they are and
			// are formatted unchanged.
			var externalStyle = StyleValueExtensions.GetExternalStyle(this, context, component);
			if (externalStyle != null)
			{
				if (b.IsInheritedValue())
				{
					b = externalStyle.BorderColor.Default;
				}
				if (l.IsInheritedValue())
				{
					l = externalStyle.BorderColor.Left;
				}
				if (r.IsInheritedValue())
				{
					r = externalStyle.BorderColor.Right;
				}
				if (t.IsInheritedValue())
				{
					t = externalStyle.BorderColor.Top;
				}
				if (bt.IsInheritedValue())
				{
					bt = externalStyle.BorderColor.Bottom;
				}
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorExpressionInfoConverter d = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorExpressionInfoConverter();
			// The default goes through ColorExpressionInfoConverter while the four sides go
			// through NullableColorExpressionInfoConverter, so keep that split when changing the
			// output.
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NullableColorExpressionInfoConverter nd =new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NullableColorExpressionInfoConverter();
			// If all four sides are empty, only the default is shown. Otherwise the order is
			// default, left, right, top, bottom. For example, with an en-US culture the list
			// separator is "," and the parts are joined by ", ".
			if (DesignerHelpers.IsEmptyExpression(l) && DesignerHelpers.IsEmptyExpression(r) && DesignerHelpers.IsEmptyExpression(t) && DesignerHelpers.IsEmptyExpression(bt))
			{
				return (string)d.ConvertTo(context, culture, b, typeof(string));
			}
			string s = culture.TextInfo.ListSeparator + " ";
			StringBuilder sb = new StringBuilder(50); 
			sb.Append(d.ConvertTo(context, culture, b, typeof(string)));
			sb.Append(s);
			sb.Append(nd.ConvertTo(context, culture, l, typeof(string)));
			sb.Append(s);
			sb.Append(nd.ConvertTo(context, culture, r, typeof(string)));
			sb.Append(s);
			sb.Append(nd.ConvertTo(context, culture, t, typeof(string)));
			sb.Append(s);
			sb.Append(nd.ConvertTo(context, culture, bt, typeof(string)));
			return sb.ToString();
		}

		/// <summary>
		/// Rebuilds the value from the grid's child entries keyed Default, Top, Bottom, Left and
		/// Right, and replaces each empty entry with an "Inherit" expression. An entry of another
		/// type makes the cast throw InvalidCastException.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary values)
		{
			ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");

			ExpressionInfo defaultStyle = (ExpressionInfo)values["Default"];
			if (DesignerHelpers.IsEmptyExpression(defaultStyle))
				defaultStyle = inherit;

			ExpressionInfo top = (ExpressionInfo)values["Top"];
			if (DesignerHelpers.IsEmptyExpression(top))
				top = inherit;

			ExpressionInfo bottom = (ExpressionInfo)values["Bottom"];
			if (DesignerHelpers.IsEmptyExpression(bottom))
				bottom = inherit;

			ExpressionInfo left = (ExpressionInfo)values["Left"];
			if (DesignerHelpers.IsEmptyExpression(left))
				left = inherit;

			ExpressionInfo right = (ExpressionInfo)values["Right"];
			if (DesignerHelpers.IsEmptyExpression(right))
				right = inherit;

			// The constructor order is default, left, right, top, bottom, which differs from the
			// order the entries are read in above.
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BorderColorDesigner(defaultStyle, left, right, top, bottom);
		}
	}

	sealed internal class BorderStyleConverter3<TConverter> : WrappedExpandableConverter<TConverter> where TConverter : TypeConverter
	{
		/// <summary>
		/// This uses the same inheritance resolution and output order as the colour converter, but
		/// a single EnumExpressionInfoConverter formats the default and all four sides.
		/// </summary>
		public override string ConvertToString(ITypeDescriptorContext context, object component, CultureInfo culture, object value)
		{
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IBorderStyle m = value as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IBorderStyle;
			if (m == null) return string.Empty;
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo b, l, r, t, bt;
			b = m.Default;
			l = m.Left;
			r = m.Right;
			t = m.Top;
			bt = m.Bottom;
			var externalStyle = StyleValueExtensions.GetExternalStyle(this, context, component);
			if (externalStyle != null)
			{
				if (b.IsInheritedValue())
				{
					b = externalStyle.BorderStyle.Default;
				}
				if (l.IsInheritedValue())
				{
					l = externalStyle.BorderStyle.Left;
				}
				if (r.IsInheritedValue())
				{
					r = externalStyle.BorderStyle.Right;
				}
				if (t.IsInheritedValue())
				{
					t = externalStyle.BorderStyle.Top;
				}
				if (bt.IsInheritedValue())
				{
					bt = externalStyle.BorderStyle.Bottom;
				}
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.EnumExpressionInfoConverter d = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.EnumExpressionInfoConverter();
			if (DesignerHelpers.IsEmptyExpression(l) && DesignerHelpers.IsEmptyExpression(r) && DesignerHelpers.IsEmptyExpression(t) && DesignerHelpers.IsEmptyExpression(bt))
			{
				return (string)d.ConvertTo(context, culture, b, typeof(string));
			}
			else
			{
				string s = culture.TextInfo.ListSeparator + " ";
				StringBuilder sb = new StringBuilder(50); 
				sb.Append(d.ConvertTo(context, culture, b, typeof(string)));
				sb.Append(s);
				sb.Append(d.ConvertTo(context, culture, l, typeof(string)));
				sb.Append(s);
				sb.Append(d.ConvertTo(context, culture, r, typeof(string)));
				sb.Append(s);
				sb.Append(d.ConvertTo(context, culture, t, typeof(string)));
				sb.Append(s);
				sb.Append(d.ConvertTo(context, culture, bt, typeof(string)));
				return sb.ToString();
			}
		}

		/// <summary>
		/// Blank entries become "Inherit" exactly as in the colour converter.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary values)
		{
			ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");

			ExpressionInfo defaultStyle = (ExpressionInfo)values["Default"];
			if (DesignerHelpers.IsEmptyExpression(defaultStyle))
				defaultStyle = inherit;

			ExpressionInfo top = (ExpressionInfo)values["Top"];
			if (DesignerHelpers.IsEmptyExpression(top))
				top = inherit;

			ExpressionInfo bottom = (ExpressionInfo)values["Bottom"];
			if (DesignerHelpers.IsEmptyExpression(bottom))
				bottom = inherit;

			ExpressionInfo left = (ExpressionInfo)values["Left"];
			if (DesignerHelpers.IsEmptyExpression(left))
				left = inherit;

			ExpressionInfo right = (ExpressionInfo)values["Right"];
			if (DesignerHelpers.IsEmptyExpression(right))
				right = inherit;

			// Unlike the colour converter, construction runs inside LocalizeException with the
			// context, so exceptions from the BorderStyleDesigner constructor pass through that
			// helper.
			return LocalizeException(
				()=>new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BorderStyleDesigner(defaultStyle, left, right, top, bottom)
				, context);
		}
	}

	sealed internal class BorderWidthConverter2<TConverter> : WrappedExpandableConverter<TConverter> where TConverter : TypeConverter
	{
		/// <summary>
		/// This follows the same steps as the style converter, but LengthExpressionInfoConverter
		/// formats every part. The initial builder capacity of 35 is only a sizing hint.
		/// </summary>
		public override string ConvertToString(ITypeDescriptorContext context, object component, CultureInfo culture, object value)
		{
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IBorderWidth d = value as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IBorderWidth;
			if (d == null) return string.Empty;
			if (culture == null)
			{
				culture = CultureInfo.CurrentUICulture;
			}
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo b, l, r, t, bt;
			b = d.Default;
			l = d.Left;
			r = d.Right;
			t = d.Top;
			bt = d.Bottom;
			var externalStyle = StyleValueExtensions.GetExternalStyle(this, context, component);
			if (externalStyle != null)
			{
				if (b.IsInheritedValue())
				{
					b = externalStyle.BorderWidth.Default;
				}
				if (l.IsInheritedValue())
				{
					l = externalStyle.BorderWidth.Left;
				}
				if (r.IsInheritedValue())
				{
					r = externalStyle.BorderWidth.Right;
				}
				if (t.IsInheritedValue())
				{
					t = externalStyle.BorderWidth.Top;
				}
				if (bt.IsInheritedValue())
				{
					bt = externalStyle.BorderWidth.Bottom;
				}
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthExpressionInfoConverter c=new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthExpressionInfoConverter();
			if (DesignerHelpers.IsEmptyExpression(l) && DesignerHelpers.IsEmptyExpression(r) && DesignerHelpers.IsEmptyExpression(t) && DesignerHelpers.IsEmptyExpression(bt))
			{
				return (string)c.ConvertTo(context, culture, b, typeof(string));
			}
			string s = culture.TextInfo.ListSeparator + " ";
			StringBuilder sb = new StringBuilder(35); 
			sb.Append(c.ConvertTo(context, culture, b, typeof(string)));
			sb.Append(s);
			sb.Append(c.ConvertTo(context, culture, l, typeof(string)));
			sb.Append(s);
			sb.Append(c.ConvertTo(context, culture, r, typeof(string)));
			sb.Append(s);
			sb.Append(c.ConvertTo(context, culture, t, typeof(string)));
			sb.Append(s);
			sb.Append(c.ConvertTo(context, culture, bt, typeof(string)));
			return sb.ToString();
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary values)
		{
			ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");

			ExpressionInfo defaultWidth = (ExpressionInfo)values["Default"];
			if (DesignerHelpers.IsEmptyExpression(defaultWidth))
				defaultWidth = inherit;

			ExpressionInfo top = (ExpressionInfo)values["Top"];
			if (DesignerHelpers.IsEmptyExpression(top))
				top = inherit;

			ExpressionInfo bottom = (ExpressionInfo)values["Bottom"];
			if (DesignerHelpers.IsEmptyExpression(bottom))
				bottom = inherit;

			ExpressionInfo left = (ExpressionInfo)values["Left"];
			if (DesignerHelpers.IsEmptyExpression(left))
				left = inherit;

			ExpressionInfo right = (ExpressionInfo)values["Right"];
			if (DesignerHelpers.IsEmptyExpression(right))
				right = inherit;

			// Like the style converter, construction is wrapped in LocalizeException with the
			// context.
			return LocalizeException(()=>new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BorderWidthDesigner(defaultWidth, left, right, top, bottom), context);
		}
	}

	internal class ColorStandardValuesConverter : GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ColorExpressionInfoConverter
	{
		/// <summary>
		/// The context and its PropertyDescriptor must be non-null here. Only a property whose
		/// editor is a ColorTypeEditor gets the ColorListBox colours; any other editor gets the
		/// base list.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var editor = context.PropertyDescriptor.GetEditor(typeof(UITypeEditor)) as ColorTypeEditor;
            if (editor == null)
                return base.GetStandardValues(context);
			// GetColors receives true only for a TransparentColorTypeEditor, and the resulting
			// colours are converted to ExpressionInfo values for the grid.
			return new StandardValuesCollection(ConvertToExpressionInfo(DdrDesigner.Tools.ColorListBox.GetColors(editor is TransparentColorTypeEditor)));
		}
	}
	sealed internal class ExtendedColorConverter : ColorStandardValuesConverter
	{
		/// <summary>
		/// Passes true to the shared base conversion, where BasicColorConverter passes false.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ConvertTo(context, culture, value, destinationType, true);
		}

		/// <summary>
		/// Parsing uses the same flag, true, as BasicColorConverter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, true);
		}
	}

	internal class BasicColorConverter : ColorStandardValuesConverter
	{
		/// <summary>
		/// Only conversion to a destination type uses false; parsing below still passes true.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return ConvertTo(context, culture, value, destinationType, false);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, true);
		}
	}

	sealed internal class TransparentColorConverter : BasicColorConverter
	{
		/// <summary>
		/// The text "transparent" in any letter case is compared invariantly and becomes the
		/// "Transparent" expression. For example, "TRANSPARENT" gives "Transparent". Non-strings
		/// and any other text go to the base parse with the flag true.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string str = value as string;
			if (str != null && str.ToLower(CultureInfo.InvariantCulture) == "transparent")
				return ExpressionInfo.FromString("Transparent");

			return ConvertFrom(context, culture, value, true);
		}
	}

    sealed internal class BackgroundImageSourceConverter : ImageValueExpressionInfoConverterBase
    {
		/// <summary>
		/// The source is chosen in three steps. A null context, or an instance that is not a
		/// BackgroundImageDesigner, gives DesignerDefaults.BackgroundSource. A source other than
		/// Inherited is returned as it is. An Inherited source takes the external style's
		/// background image source, or the default when no external style is found.
		/// </summary>
		protected override PageReportModel.ImageSource? GetSource(ITypeDescriptorContext context)
		{
			var d = context == null ? null : context.Instance as DdrDesigner.Designers.BackgroundImageDesigner; 
			if (d == null) return DesignerDefaults.BackgroundSource;
			if (d.Source != ImageSource.Inherited) return d.Source;
			var style = StyleValueExtensions.GetExternalStyle(this, context, context.Instance);
			return style == null ? DesignerDefaults.BackgroundSource : style.BackgroundImage.Source;
        }
    }
}
