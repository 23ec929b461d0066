/*
 * Builds the XML serializer for a report style by declaring, property by property, how each part
 * of a Style is read and written. Create assembles the top-level Style serializer from scalar
 * expression coders plus nested serializers for the background image and the various border
 * objects, each built by its own private factory. Each nested object is also paired with a
 * predicate; the Is* helpers serve as those predicates and judge whether a background image or
 * border holds only inherited, empty or default values. ArNsInstance is one Style serializer built
 * once when the type is initialized.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rdl.Extensibility;
using GrapeCity.ActiveReports.Core.Rdl.Persistence.Xml;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common.ExpressionCoder;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Seralization.Common;
using System;

namespace GrapeCity.ActiveReports.Rdl.Extensibility.XML
{
    public static class StyleSerializer
    {
        /// <summary>
        /// Returns true only when all four parts of the image are inherited: MIMEType, Value and
        /// BackgroundRepeat must pass IsInheritedValue, and Source must equal
        /// ImageSource.Inherited. A single explicit part, such as a set MIMEType, makes it false.
        /// </summary>
        private static bool IsBackgroundImageDefault(BackgroundImage propValue)
        {
            if (StyleExpressionExtensions.IsInheritedValue(propValue.MIMEType)
                && StyleExpressionExtensions.IsInheritedValue(propValue.Value)
                && propValue.Source == ImageSource.Inherited)
            {
                return StyleExpressionExtensions.IsInheritedValue(propValue.BackgroundRepeat);
            }
            return false;
        }

        /// <summary>
        /// Treats a border as default when Width is 1pt, Color is inherited, Black or empty, and
        /// Style is None. For example, 1pt / Black / None gives true, but 2pt / Black / None fails
        /// the first test and gives false, as does 1pt / Red / None.
        /// </summary>
        private static bool IsDefaultBorderDefault(Border propValue)
        {
            if (propValue.Width == "1pt")
            {
                if (StyleExpressionExtensions.IsInheritedValue(propValue.Color) || propValue.Color == "Black" || propValue.Color.IsNullOrEmpty())
                {
                    return propValue.Style == "None";
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when Width, Color and Style are each either inherited or null/empty. A
        /// border with Width 1pt and nothing else set gives false, because Width fails the first
        /// test.
        /// </summary>
        private static bool IsBorderNullOrEmpty(Border propValue)
        {
            if (StyleExpressionExtensions.IsInheritedValue(propValue.Width) || propValue.Width.IsNullOrEmpty())
            {
                if (StyleExpressionExtensions.IsInheritedValue(propValue.Color) || propValue.Color.IsNullOrEmpty())
                {
                    return StyleExpressionExtensions.IsInheritedValue(propValue.Style) || propValue.Style.IsNullOrEmpty();
                }
            }
            return false;
        }

        /// <summary>
        /// Source uses an enum coder defaulted to ImageSource.Inherited, matching the Source test
        /// in IsBackgroundImageDefault; the other three parts use the inherit-defaulted expression
        /// coder.
        /// </summary>
        private static IXmlItemSerializer StyleBackgroundImageSerializer(string xmlnamespace)
        {
            return SerializerBuilder
                .Type<BackgroundImage>("BackgroundImage", xmlnamespace)
                .Prop(nameof(BackgroundImage.BackgroundRepeat), x => x.BackgroundRepeat, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(BackgroundImage.MIMEType), x => x.MIMEType, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(BackgroundImage.Source), x => x.Source, Coders.Default(Coders.Enum<ImageSource>(), ImageSource.Inherited))
                .Prop(nameof(BackgroundImage.Value), x => x.Value, ExpressionCoder.Expression.Default.Inherit)
                .BuildXmlSerializer();
        }

        /// <summary>
        /// Serializes the all-sides Border. Each part's coder carries the same default that
        /// IsDefaultBorderDefault checks (None, 1pt, Black), and each is skipped on write when its
        /// expression is Inherit or an empty string.
        /// </summary>
        private static IXmlItemSerializer StyleDefaultBorderSerializer(string xmlnamespace)
        {
            return SerializerBuilder
                .Type<Border>("Border", xmlnamespace)
                .Prop(nameof(Border.Style), x => x.Style, Coders.SkipOnWriteIf(Coders.Default<ExpressionInfo>(ExpressionCoder.Expression, "None"), x => x.Expression == "Inherit" || x.IsEmptyString))
                .Prop(nameof(Border.Width), x => x.Width, Coders.SkipOnWriteIf(Coders.Default<ExpressionInfo>(ExpressionCoder.Expression, "1pt"), x => x.Expression == "Inherit" || x.IsEmptyString))
                .Prop(nameof(Border.Color), x => x.Color, Coders.SkipOnWriteIf(Coders.Default<ExpressionInfo>(ExpressionCoder.Expression, "Black"), x => x.Expression == "Inherit" || x.IsEmptyString))
                .BuildXmlSerializer();
        }

        /// <summary>
        /// Takes the element name as a parameter so one definition serves TopBorder, BottomBorder,
        /// RightBorder and LeftBorder. Unlike the all-sides Border, these coders carry no default
        /// value, only the skip-on-write test for Inherit or empty string.
        /// </summary>
        private static IXmlItemSerializer StyleBorderSerializer(string xmlnamespace, string borderName)
        {
            return SerializerBuilder
                .Type<Border>(borderName, xmlnamespace)
                .Prop(nameof(Border.Style), x => x.Style, Coders.SkipOnWriteIf(ExpressionCoder.Expression, x => x.Expression == "Inherit" || x.IsEmptyString))
                .Prop(nameof(Border.Width), x => x.Width, Coders.SkipOnWriteIf(ExpressionCoder.Expression, x => x.Expression == "Inherit" || x.IsEmptyString))
                .Prop(nameof(Border.Color), x => x.Color, Coders.SkipOnWriteIf(ExpressionCoder.Expression, x => x.Expression == "Inherit" || x.IsEmptyString))
                .BuildXmlSerializer();
        }

        /// <summary>
        /// The per-side style values Default, Bottom, Top, Left and Right all share one coder chain
        /// with EmptyString and SkipOnWrite steps; BorderColor and BorderWidth below use the same
        /// five sides and chain.
        /// </summary>
        private static IXmlItemSerializer StyleBorderStyleSerializer(string xmlnamespace)
        {
            return SerializerBuilder
                .Type<BorderStyle>("BorderStyle", xmlnamespace)
                .Prop(nameof(BorderStyle.Default), x => x.Default, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderStyle.Bottom), x => x.Bottom, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderStyle.Top), x => x.Top, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderStyle.Left), x => x.Left, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderStyle.Right), x => x.Right, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .BuildXmlSerializer();
        }

        private static IXmlItemSerializer StyleBorderColorSerializer(string xmlnamespace)
        {
            return SerializerBuilder
                .Type<BorderColor>("BorderColor", xmlnamespace)
                .Prop(nameof(BorderColor.Default), x => x.Default, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderColor.Bottom), x => x.Bottom, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderColor.Top), x => x.Top, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderColor.Left), x => x.Left, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderColor.Right), x => x.Right, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .BuildXmlSerializer();
        }

        private static IXmlItemSerializer StyleBorderWidthSerializer(string xmlnamespace)
        {
            return SerializerBuilder
                .Type<BorderWidth>("BorderWidth", xmlnamespace)
                .Prop(nameof(BorderWidth.Default), x => x.Default, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderWidth.Bottom), x => x.Bottom, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderWidth.Top), x => x.Top, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderWidth.Left), x => x.Left, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(BorderWidth.Right), x => x.Right, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .BuildXmlSerializer();
        }

        /// <summary>
        /// Builds a new serializer on each call, including fresh nested serializers, so the name
        /// and namespace can differ per caller. Nested objects pass a serializer plus a predicate:
        /// Border combines both helpers, so either an all-empty border or the 1pt / Black / None
        /// border satisfies it, while the four side borders use only IsBorderNullOrEmpty.
        /// </summary>
        public static IXmlItemSerializer Create(string name, string xmlnamespace)
        {
            return SerializerBuilder
                .Type<Style>(name, xmlnamespace)
                .Prop(nameof(Style.Language), x => x.Language, ExpressionCoder.Expression.Default.EmptyString.SkipOnWrite.Inherit)
                .Prop(nameof(Style.BackgroundColor), x => x.BackgroundColor, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.BackgroundGradientType), x => x.BackgroundGradientType, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.BackgroundGradientEndColor), x => x.BackgroundGradientEndColor, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.BackgroundImage), x => x.BackgroundImage, StyleBackgroundImageSerializer(xmlnamespace), y => IsBackgroundImageDefault(y))
                .Prop(nameof(Style.Border), x => x.Border, StyleDefaultBorderSerializer(xmlnamespace), prop => IsBorderNullOrEmpty(prop) || IsDefaultBorderDefault(prop))
                .Prop(nameof(Style.TopBorder), x => x.TopBorder, StyleBorderSerializer(xmlnamespace, nameof(Style.TopBorder)), y => IsBorderNullOrEmpty(y))
                .Prop(nameof(Style.BottomBorder), x => x.BottomBorder, StyleBorderSerializer(xmlnamespace, nameof(Style.BottomBorder)), y => IsBorderNullOrEmpty(y))
                .Prop(nameof(Style.RightBorder), x => x.RightBorder, StyleBorderSerializer(xmlnamespace, nameof(Style.RightBorder)), y => IsBorderNullOrEmpty(y))
                .Prop(nameof(Style.LeftBorder), x => x.LeftBorder, StyleBorderSerializer(xmlnamespace, nameof(Style.LeftBorder)), y => IsBorderNullOrEmpty(y))
                .Prop(nameof(Style.BorderColor), x => x.BorderColor, StyleBorderColorSerializer(xmlnamespace), y => true)
                .Prop(nameof(Style.BorderWidth), x => x.BorderWidth, StyleBorderWidthSerializer(xmlnamespace), y => true)
                .Prop(nameof(Style.BorderStyle), x => x.BorderStyle, StyleBorderStyleSerializer(xmlnamespace), y => true)
                .Prop(nameof(Style.PaddingBottom), x => x.PaddingBottom, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.PaddingLeft), x => x.PaddingLeft, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.PaddingRight), x => x.PaddingRight, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.PaddingTop), x => x.PaddingTop, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.TextDecoration), x => x.TextDecoration, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.TextAlign), x => x.TextAlign, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.TextJustify), x => x.TextJustify, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.FontFamily), x => x.FontFamily, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.FontSize), x => x.FontSize, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.FontStyle), x => x.FontStyle, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.FontWeight), x => x.FontWeight, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.Format), x => x.Format, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.Color), x => x.Color, ExpressionCoder.Expression.Default.Inherit)
                .Prop(nameof(Style.WritingMode), x => x.WritingMode, ExpressionCoder.Expression.Default.Inherit)
                .BuildXmlSerializer();
        }

        /// <summary>
        /// Built once during static initialization with the element name Style, so callers share
        /// one instance instead of calling Create each time.
        /// </summary>
        public static readonly IXmlItemSerializer ArNsInstance = Create("Style", "http://schemas.reporting.example/reporting/2023/08/reportdefinition");
    }
}
