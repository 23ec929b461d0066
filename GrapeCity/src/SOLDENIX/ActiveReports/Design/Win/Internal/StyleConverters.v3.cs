/*
 * Provides type converters that show and parse report style properties in a property grid. Each
 * converter hands most work to an inner converter of type T, which StyleConverterWrapper creates
 * on first use and keeps. Blank text or an empty expression becomes the outer converter's default
 * value. When the context's instance is an array, string output is the one value shared by every
 * instance, or null if they differ. Inherited values are resolved against an enclosing style,
 * border values are wrapped in designer objects that take the Site of the current value, and
 * expandable converters replace empty sub-expressions with an "Inherit" expression.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IStyleConverter = GrapeCity.ActiveReports.Design.DdrDesigner.TypeConverters.IStyleConverter;
    /// <summary>
    /// Shared helper for one outer style converter. It holds that converter and one inner converter
    /// of type T, created on first use; each outer converter gets its own instance through its lazy
    /// ConverterWrapper property.
    /// </summary>
    internal sealed class StyleConverterWrapper<T>
        where T : TypeConverter
    {
        /// <summary>
        /// The outer converter, used for default values and, on the string path of ConvertTo, cast
        /// to IStyleConverter for per-instance formatting; both outer base classes in this file
        /// implement that interface.
        /// </summary>
        private readonly TypeConverter _styleTypeConverter;
        /// <summary>
        /// Null until the first GetRealTypeConverter call, then reused for every later call, so
        /// only the context of that first call affects how it is built.
        /// </summary>
        private TypeConverter _realTypeConverter;

        public StyleConverterWrapper(TypeConverter styleTypeConverter)
        {
            if (styleTypeConverter == null) throw new ArgumentNullException("styleTypeConverter");
            this._styleTypeConverter = styleTypeConverter;
        }

        /// <summary>
        /// Only string input is handled; any other value returns null, which the outer converters
        /// read as a signal to fall back to their base class conversion.
        /// </summary>
        public object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The trimmed text is used only for the emptiness test; the untrimmed value is what
            // goes to the inner converter. Example: "   " trims to "" and takes the default
            // branch.
            string valueStr = value is string ? (value as string).Trim() : null;
            if (valueStr == null)
            {
                return null;
            }

            object result;

            // Text that is empty after trimming, or that parses to an empty expression, yields the
            // outer converter's default value instead of being parsed by the inner converter.
            if (string.IsNullOrEmpty(valueStr) ||
                ReportDesignHelpers.IsEmptyExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(valueStr)))
            {
                result = StyleConverterExtensions.GetDefaultValue(this._styleTypeConverter, context);
            }
            else
            {
                result = this.GetRealTypeConverter(context).ConvertFrom(context, culture, value);
            }

            // When the result is an item designer, it receives the Site of the value the property
            // holds now; other result types pass through untouched.
            StyleConverterWrapper<T>.SetSiteToInstance(context, result as ItemDesignerBase);

            return result;
        }

        /// <summary>
        /// Non-string targets, and calls without a context, go straight to the inner converter. For
        /// string targets each selected instance is formatted through the outer converter's
        /// IStyleConverter.ConvertToString.
        /// </summary>
        public object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (context == null || destinationType != typeof(string))
            {
                return this.GetRealTypeConverter(context).ConvertTo(context, culture, value, destinationType);
            }

            string convertResult = null;
            // A multi-selection arrives as an array in context.Instance; a single instance is
            // wrapped in a one-element array so both cases share the loop.
            foreach (object instance in (context.Instance is Array ? context.Instance as Array : new[] { context.Instance }))
            {
                string valuePartResult = (this._styleTypeConverter as IStyleConverter).ConvertToString(context, instance, culture, value);
                // Stops with null as soon as one instance yields null or a string different from
                // the earlier ones. Example: "Solid", "Solid" gives "Solid"; "Solid", "Dashed"
                // gives null, which leaves the grid cell blank for mixed values.
                if (valuePartResult == null || !(convertResult == null || convertResult.Equals(valuePartResult)))
                {
                    convertResult = null;
                    break;
                }
                convertResult = valuePartResult;
            }
            return convertResult;
        }

        /// <summary>
        /// Builds the inner converter once and returns the cached one on every later call.
        /// </summary>
        public TypeConverter GetRealTypeConverter(ITypeDescriptorContext context)
        {
            if (this._realTypeConverter != null)
            {
                return this._realTypeConverter;
            }

            Type type = typeof(T);

            // Types derived from EnumConverter need the enum type in their constructor, taken from
            // the property being edited, so the first call needs a context with a
            // PropertyDescriptor. IsSubclassOf is false for EnumConverter itself, so only derived
            // types take this branch.
            if (type.IsSubclassOf(typeof(EnumConverter)))
            {
                this._realTypeConverter =
                    (TypeConverter)Activator.CreateInstance(type,
                                                            new object[] { context.PropertyDescriptor.PropertyType });
            }
            else
            {
                // Every other T is built with its public parameterless constructor; Activator
                // throws if it has none.
                this._realTypeConverter = (TypeConverter)Activator.CreateInstance(type);
            }

            return this._realTypeConverter;
        }

        /// <summary>
        /// Copies the Site of the property's current value onto a newly built designer. It does
        /// nothing when the new value is null, the context has no instance or descriptor, or the
        /// current value is not an item designer. Context must be non-null whenever newValue is
        /// non-null.
        /// </summary>
        public static void SetSiteToInstance(ITypeDescriptorContext context, ItemDesignerBase newValue)
        {
            if (newValue == null) { return; }
            ItemDesignerBase oldValue = null;
            if (context.Instance != null)
            {
                if (context.PropertyDescriptor != null)
                {
                    oldValue = context.PropertyDescriptor.GetValue(context.Instance) as ItemDesignerBase;
                }
            }

            if (oldValue == null) { return; }

            newValue.Site = oldValue.Site;
        }
    }

    /// <summary>
    /// Converter for single-expression style properties. ConvertFrom goes through the wrapper first
    /// and falls back to ExpressionInfoConverterBase only when the wrapper returns null; standard
    /// values and string output come from the inner converter.
    /// </summary>
    internal class BaseStyleConverter<T> : ExpressionInfoConverterBase, IStyleConverter
        where T : TypeConverter
    {
        private StyleConverterWrapper<T> _converterWrapper;

        protected StyleConverterWrapper<T> ConverterWrapper
        {
            get
            {
                // Passes this instance as the outer converter, so default values and the
                // per-instance ConvertToString the wrapper calls are this class's or a subclass's
                // overrides.
                return this._converterWrapper ?? (this._converterWrapper = new StyleConverterWrapper<T>(this));
            }
        }

        /// <summary>
        /// Runs body and returns its result. On an exception, RethrowLocalized may throw a new
        /// Exception carrying the provider's message with the original as inner exception; if it
        /// does not, the original is rethrown with its stack intact.
        /// </summary>
        protected static R LocalizeException<R>(Func<R> body, ITypeDescriptorContext context)
        {
            try
            {
                return body();
            }
            catch (Exception ex)
            {
                RethrowLocalized(ex, context);
                // Reached only when no context or no IErrorMessageProvider service was available.
                throw;
            }
        }

        /// <summary>
        /// Throws only when a context exists and supplies an IErrorMessageProvider; otherwise it
        /// returns normally so the caller can rethrow.
        /// </summary>
        private static void RethrowLocalized(Exception ex, ITypeDescriptorContext context)
        {
            if (context != null)
            {
                IErrorMessageProvider errorMessageProvider = StyleConverterExtensions.GetService<IErrorMessageProvider>(context);
                if (errorMessageProvider != null)
                {
                    throw new Exception(
                        errorMessageProvider.GetErrorMessage(ex),
                        ex);
                }
            }
        }

        /// <summary>
        /// The wrapper returns null for non-string input, for example a value already of the
        /// property's type, and the base converter handles that case.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return this.ConverterWrapper.ConvertFrom(context, culture, value) ??
                   base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return this.ConverterWrapper.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Whether a drop-down list is offered is decided by the inner converter, not by
        /// ExpressionInfoConverterBase.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).GetStandardValuesSupported(context);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).GetStandardValues(context);
        }

        /// <summary>
        /// Treats the value as an ExpressionInfo and asks whether it is the inherited marker;
        /// subclasses whose values are not expressions override this.
        /// </summary>
        protected virtual bool ValueIsInherit(object value)
        {
            return (value as ExpressionInfo).IsInheritedValue();
        }

        /// <summary>
        /// A non-inherited value is formatted as is. An inherited value is replaced by the
        /// enclosing style's value for this instance when one exists, so the grid shows the
        /// effective value; otherwise the inherited value itself is formatted.
        /// </summary>
        public virtual string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            if (!ValueIsInherit(value))
            {
                return (string)this.ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, value, typeof(string));
            }

            object enclosingStyle = StyleConverterExtensions.GetExternalStyleValue(this, context, instance);
            if (enclosingStyle == null)
            {
                return (string)this.ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, value, typeof(string));
            }

            return (string)this.ConverterWrapper.GetRealTypeConverter(context).ConvertTo(context, culture, enclosingStyle, typeof(string));
        }

        /// <summary>
        /// Parsing goes straight to the inner converter and skips the blank-to-default handling of
        /// ConvertFrom.
        /// </summary>
        public virtual object ConvertFromString(ITypeDescriptorContext context, string text)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).ConvertFromString(context, text);
        }
    }

    /// <summary>
    /// Image source values are tested for inheritance by comparing their string form with that of
    /// ImageSource.Inherited instead of using the expression check.
    /// </summary>
    internal sealed class ImageSourceStyleConverter<T> : BaseStyleConverter<T>
        where T : TypeConverter
    {
        protected override bool ValueIsInherit(object value)
        {
            return value.ToString() == ImageSource.Inherited.ToString();
        }
    }

    /// <summary>
    /// Border style converter whose parsed values and standard values are wrapped in
    /// BorderStyleDesigner objects built around the parsed default expression.
    /// </summary>
    internal sealed class BorderStyleConverter2<T> : BaseStyleConverter<T>
        where T : TypeConverter
    {
        /// <summary>
        /// Designer-wrapped standard values, built on the first successful GetStandardValues call
        /// and reused after that.
        /// </summary>
        private TypeConverter.StandardValuesCollection _designBorderStyleValues;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object convertFrom = base.ConvertFrom(context, culture, value);
            // Only ExpressionInfo results are wrapped; a null or any other result from the base
            // conversion is returned unchanged.
            return CreateBorderStyleDesigner(context, convertFrom as ExpressionInfo) ?? convertFrom;
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Built from the expanded sub-properties using only the "Default" entry.
            return new BorderStyleDesigner((ExpressionInfo)propertyValues["Default"]);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // A list is always offered, whatever the inner converter reports, because
            // GetStandardValues builds its own designer list.
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (this._designBorderStyleValues != null)
            {
                return this._designBorderStyleValues;
            }

            TypeConverter.StandardValuesCollection values = base.GetStandardValues(context);
            // When the inner converter has no standard values, null is returned and nothing is
            // cached, so a later call asks again.
            if (values == null)
            {
                return null;
            }

            try
            {
                // Each standard value is cast to ExpressionInfo and wrapped in its own designer.
                var items = (from ExpressionInfo s in values
                             select new BorderStyleDesigner(s)).ToArray();
                this._designBorderStyleValues = new TypeConverter.StandardValuesCollection(items);
            }
            catch (ArgumentNullException)
            {
                return this._designBorderStyleValues;
            }
            catch (ArgumentException)
            {
                return this._designBorderStyleValues;
            }
            return this._designBorderStyleValues;
        }

        public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            // Values that are not border style designers display as an empty string.
            BorderStyleDesigner designer = value as BorderStyleDesigner;
            if (designer == null)
            {
                return string.Empty;
            }

            if (!ValueIsInherit(designer.Default))
            {
                return (string) this.ConverterWrapper.GetRealTypeConverter(context).
                        ConvertTo(context, culture, designer.Default, typeof (string));
            }

            // For an inherited default, the enclosing BorderStyle's Default is shown; with no
            // enclosing style the designer's own Default is formatted.
            BorderStyle enclosingStyle = (BorderStyle)StyleConverterExtensions.GetExternalStyleValue(this, context, instance);
            ExpressionInfo styleValue = (enclosingStyle != null) ? enclosingStyle.Default : designer.Default;
            return (string) this.ConverterWrapper.GetRealTypeConverter(context).
                        ConvertTo(context, culture, styleValue, typeof (string));
        }

        public override object ConvertFromString(ITypeDescriptorContext context, string text)
        {
            object convertFrom = base.ConvertFromString(context, text);
            return CreateBorderStyleDesigner(context, convertFrom as ExpressionInfo) ?? convertFrom;
        }

        /// <summary>
        /// Returns null for a null expression so callers keep the unwrapped conversion result.
        /// </summary>
        static BorderStyleDesigner CreateBorderStyleDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
        {
            if (defaultStyle == null) { return null; }

            BorderStyleDesigner designer = new BorderStyleDesigner(defaultStyle);
            StyleConverterWrapper<T>.SetSiteToInstance(context, designer);
            return designer;
        }
    }

    /// <summary>
    /// Border width converter following the border style pattern, except that designer construction
    /// runs under LocalizeException so constructor errors carry a provider-supplied message.
    /// Standard values are not wrapped in designers.
    /// </summary>
    internal sealed class BorderWidthConverter<T> : BaseStyleConverter<T>
        where T : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object convertFrom = base.ConvertFrom(context, culture, value);
            return CreateBorderWidthDesigner(context, convertFrom as ExpressionInfo) ?? convertFrom;
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Errors thrown by the BorderWidthDesigner constructor for the "Default" entry are
            // localized when the context offers a message provider.
            return LocalizeException(() => new BorderWidthDesigner((ExpressionInfo)propertyValues["Default"]), context);
        }

        public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            BorderWidthDesigner designer = value as BorderWidthDesigner;
            if (designer == null)
            {
                return string.Empty;
            }

            if (!ValueIsInherit(designer.Default))
            {
                return (string)this.ConverterWrapper.GetRealTypeConverter(context).
                        ConvertTo(context, culture, designer.Default, typeof(string));
            }

            // The enclosing BorderWidth's Default replaces an inherited value; without an
            // enclosing style the designer's own Default is used.
            BorderWidth enclosingStyle = (BorderWidth)StyleConverterExtensions.GetExternalStyleValue(this, context, instance);
            ExpressionInfo styleValue = (enclosingStyle != null) ? enclosingStyle.Default : designer.Default;
            return (string)this.ConverterWrapper.GetRealTypeConverter(context).
                        ConvertTo(context, culture, styleValue, typeof(string));
        }

        public override object ConvertFromString(ITypeDescriptorContext context, string text)
        {
            object convertFrom = base.ConvertFromString(context, text);
            return CreateBorderWidthDesigner(context, convertFrom as ExpressionInfo) ?? convertFrom;
        }

        /// <summary>
        /// Null input returns null; otherwise it builds the designer under localized error handling
        /// and hands it the current value's Site.
        /// </summary>
        static BorderWidthDesigner CreateBorderWidthDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
        {
            if (defaultStyle == null) { return null; }

            BorderWidthDesigner designer = LocalizeException(() => new BorderWidthDesigner(defaultStyle), context);
            StyleConverterWrapper<T>.SetSiteToInstance(context, designer);
            return designer;
        }
    }

    /// <summary>
    /// Border color converter following the border style pattern, without localized construction or
    /// a designer-wrapped standard value list.
    /// </summary>
    internal sealed class BorderColorConverter<T> : BaseStyleConverter<T>
        where T : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object convertFrom = base.ConvertFrom(context, culture, value);
            return CreateBorderColorDesigner(context, convertFrom as ExpressionInfo) ?? convertFrom;
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return new BorderColorDesigner((ExpressionInfo)propertyValues["Default"]);
        }

        public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            var designer = value as BorderColorDesigner;
            if (designer == null)
            {
                return string.Empty;
            }

            if (!ValueIsInherit(designer.Default))
            {
                return (string)this.ConverterWrapper.GetRealTypeConverter(context).
                        ConvertTo(context, culture, designer.Default, typeof(string));
            }

            // The enclosing BorderColor's Default replaces an inherited value; without one the
            // designer's own Default is shown.
            BorderColor enclosingStyle = (BorderColor)StyleConverterExtensions.GetExternalStyleValue(this, context, instance);
            ExpressionInfo styleValue = (enclosingStyle != null) ? enclosingStyle.Default : designer.Default;
            return (string)this.ConverterWrapper.GetRealTypeConverter(context).
                        ConvertTo(context, culture, styleValue, typeof(string));
        }

        public override object ConvertFromString(ITypeDescriptorContext context, string text)
        {
            object convertFrom = base.ConvertFromString(context, text);
            return CreateBorderColorDesigner(context, convertFrom as ExpressionInfo) ?? convertFrom;
        }

        static BorderColorDesigner CreateBorderColorDesigner(ITypeDescriptorContext context, ExpressionInfo defaultStyle)
        {
            if (defaultStyle == null) { return null; }

            BorderColorDesigner designer = new BorderColorDesigner(defaultStyle);
            StyleConverterWrapper<T>.SetSiteToInstance(context, designer);
            return designer;
        }
    }

    /// <summary>
    /// Converter for composite style properties shown with expandable sub-properties. Parsing and
    /// string output use the wrapper as in BaseStyleConverter, while sub-properties, instance
    /// creation and standard values come from the inner converter unless a subclass overrides them.
    /// </summary>
    internal class ExpandableStyleConverter<T> : BaseExpandableConverter, IStyleConverter
        where T : TypeConverter
    {
        private StyleConverterWrapper<T> _converterWrapper;
        protected StyleConverterWrapper<T> ConverterWrapper
        {
            get
            {
                return this._converterWrapper ?? (this._converterWrapper = new StyleConverterWrapper<T>(this));
            }
        }

        /// <summary>
        /// Instance counterpart of the static helper in BaseStyleConverter: returns body's result,
        /// or throws a localized Exception wrapping the failure when the context provides
        /// IErrorMessageProvider.
        /// </summary>
        protected object LocalizeException(Func<object> body, ITypeDescriptorContext context)
        {
            try
            {
                return body();
            }
            catch (Exception ex)
            {
                RethrowLocalized(ex, context);
                throw;
            }
        }

        void RethrowLocalized(Exception ex, ITypeDescriptorContext context)
        {
            if (context != null)
            {
                IErrorMessageProvider errorMessageProvider = StyleConverterExtensions.GetService<IErrorMessageProvider>(context);
                if (errorMessageProvider != null)
                {
                    throw new Exception(
                        errorMessageProvider.GetErrorMessage(ex),
                        ex);
                }
            }
        }

        /// <summary>
        /// Failures from the wrapper, including parse errors from the inner converter, are
        /// localized when possible. The base converter is used only when the wrapper yields null,
        /// such as for non-string input.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object convertFrom = null;
            try
            {
                convertFrom = this.ConverterWrapper.ConvertFrom(context, culture, value);
            }
            catch (Exception ex)
            {
                RethrowLocalized(ex, context);
                throw;
            }

            return convertFrom ?? base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return this.ConverterWrapper.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).GetProperties(context, value, attributes);
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).CreateInstance(context, propertyValues);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).GetStandardValuesSupported(context);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return this.ConverterWrapper.GetRealTypeConverter(context).GetStandardValues(context);
        }

        /// <summary>
        /// Returns null by default; through the wrapper's ConvertTo this makes string output null
        /// unless a subclass overrides it.
        /// </summary>
        public virtual string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            return null;
        }

        /// <summary>
        /// The explicit interface member calls TypeConverter.ConvertFromString, which routes
        /// through this class's ConvertFrom override.
        /// </summary>
        object IStyleConverter.ConvertFromString(ITypeDescriptorContext context, string text)
        {
            return this.ConvertFromString(context, text);
        }
    }

    /// <summary>
    /// Background image converter. Its text comes from the image value alone, resolved against the
    /// enclosing style when inherited, and its instances are built from the expanded
    /// sub-properties.
    /// </summary>
    internal sealed class BackgroundImageConverter<T> : ExpandableStyleConverter<T>
        where T : TypeConverter
    {
        public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            var designer = value as IBackgroundImage;
            if (designer == null)
            {
                return string.Empty;
            }

            // Only Value is shown; Source, MIMEType and BackgroundRepeat do not appear in the
            // text.
            ExpressionInfo valueToConvert = designer.Value;

            // An inherited value is replaced by the enclosing style's BackgroundImage value;
            // without an enclosing style the inherited value is formatted.
            Style enclosingStyle = StyleConverterExtensions.GetExternalStyle(this, context, instance);
            if (enclosingStyle != null
                && valueToConvert.IsInheritedValue())
            {
                valueToConvert = enclosingStyle.BackgroundImage.Value;
            }
            return (string)new BackgroundImageValueExpressionInfoConverter().ConvertTo(context, culture, valueToConvert, typeof(string));
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // When the Value entry already holds a designer, it is returned as the new instance
            // unchanged.
            if (propertyValues["Value"] is BackgroundImageDesigner)
            {
                return propertyValues["Value"];
            }

            // Each empty sub-expression becomes an "Inherit" expression; Source is used as given.
            ExpressionInfo inherited = ExpressionInfo.FromString("Inherit");
            ImageSource source = (ImageSource)propertyValues["Source"];
            ExpressionInfo value = (ExpressionInfo)propertyValues["Value"];
            if (ReportDesignHelpers.IsEmptyExpression(value))
            {
                value = inherited;
            }
            ExpressionInfo mIMEType = (ExpressionInfo)propertyValues["MIMEType"];
            if (ReportDesignHelpers.IsEmptyExpression(mIMEType))
            {
                mIMEType = inherited;
            }
            ExpressionInfo backgroundRepeat = (ExpressionInfo)propertyValues["BackgroundRepeat"];
            if (ReportDesignHelpers.IsEmptyExpression(backgroundRepeat))
            {
                backgroundRepeat = inherited;
            }

            return new BackgroundImageDesigner(source, value, mIMEType, backgroundRepeat);
        }
    }

    /// <summary>
    /// Padding converter that shows four lengths in the order left, right, top, bottom, joined by
    /// the culture's list separator and a space, and builds PaddingDesigner instances from
    /// sub-properties.
    /// </summary>
    internal sealed class PaddingConverter<T> : ExpandableStyleConverter<T>
        where T : TypeConverter
    {
        public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            var designer = value as IPadding;
            if (designer == null)
            {
                return string.Empty;
            }

            // A null culture falls back to the UI culture, because the separator below comes from
            // it.
            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }
            ExpressionInfo left = designer.Left;
            ExpressionInfo right = designer.Right;
            ExpressionInfo top = designer.Top;
            ExpressionInfo bottom = designer.Bottom;

            // Each side is resolved on its own: only the inherited sides take the enclosing
            // style's padding, and the others keep their values.
            Style enclosingStyle = StyleConverterExtensions.GetExternalStyle(this, context, instance);
            if (enclosingStyle != null)
            {
                if ((left as ExpressionInfo).IsInheritedValue())
                {
                    left = enclosingStyle.PaddingLeft;
                }

                if ((right as ExpressionInfo).IsInheritedValue())
                {
                    right = enclosingStyle.PaddingRight;
                }

                if ((top as ExpressionInfo).IsInheritedValue())
                {
                    top = enclosingStyle.PaddingTop;
                }

                if ((bottom as ExpressionInfo).IsInheritedValue())
                {
                    bottom = enclosingStyle.PaddingBottom;
                }
            }

            // Example: with a list separator of "," the text has the form "left, right, top,
            // bottom", each part formatted by LengthExpressionInfoConverter.
            string separator = culture.TextInfo.ListSeparator + " ";
            System.Text.StringBuilder sb = new System.Text.StringBuilder(30);
            LengthExpressionInfoConverter converter = new LengthExpressionInfoConverter();
            sb.Append(converter.ConvertTo(context, culture, left, typeof(string)));
            sb.Append(separator);
            sb.Append(converter.ConvertTo(context, culture, right, typeof(string)));
            sb.Append(separator);
            sb.Append(converter.ConvertTo(context, culture, top, typeof(string)));
            sb.Append(separator);
            sb.Append(converter.ConvertTo(context, culture, bottom, typeof(string)));
            return sb.ToString();
        }

        /// <summary>
        /// The sub-properties are read top, bottom, left, right, but the constructor takes them as
        /// left, right, top, bottom. Empty entries become "Inherit", and constructor errors are
        /// localized.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            ExpressionInfo inherited = ExpressionInfo.FromString("Inherit");
            ExpressionInfo top = (ExpressionInfo)propertyValues["Top"];
            if (ReportDesignHelpers.IsEmptyExpression(top))
            {
                top = inherited;
            }
            ExpressionInfo bottom = (ExpressionInfo)propertyValues["Bottom"];
            if (ReportDesignHelpers.IsEmptyExpression(bottom))
            {
                bottom = inherited;
            }
            ExpressionInfo left = (ExpressionInfo)propertyValues["Left"];
            if (ReportDesignHelpers.IsEmptyExpression(left))
            {
                left = inherited;
            }
            ExpressionInfo right = (ExpressionInfo)propertyValues["Right"];
            if (ReportDesignHelpers.IsEmptyExpression(right))
            {
                right = inherited;
            }

            return LocalizeException(() => new PaddingDesigner(left, right, top, bottom), context);
        }
    }

    /// <summary>
    /// Font converter that shows style, family, size and weight separated by the culture's list
    /// separator, resolving inherited parts against the enclosing style, and builds FontDesigner
    /// instances from sub-properties.
    /// </summary>
    internal sealed class FontConverter2<T> : ExpandableStyleConverter<T>
        where T : TypeConverter
    {
        public override string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value)
        {
            IFont designer = value as IFont;
            if (designer == null)
            {
                return string.Empty;
            }

            // A null culture falls back to the UI culture, whose list separator is used in the
            // text.
            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }
            ExpressionInfo style = designer.FontStyle;
            ExpressionInfo family = designer.FontFamily;
            ExpressionInfo size = designer.FontSize;
            ExpressionInfo weight = designer.FontWeight;

            // Each font part is resolved on its own; only inherited parts take the enclosing
            // style's value.
            Style enclosingStyle = StyleConverterExtensions.GetExternalStyle(this, context, instance);
            if (enclosingStyle != null)
            {
                if ((style as ExpressionInfo).IsInheritedValue())
                {
                    style = enclosingStyle.FontStyle;
                }

                if ((family as ExpressionInfo).IsInheritedValue())
                {
                    family = enclosingStyle.FontFamily;
                }

                if ((size as ExpressionInfo).IsInheritedValue())
                {
                    size = enclosingStyle.FontSize;
                }

                if ((weight as ExpressionInfo).IsInheritedValue())
                {
                    weight = enclosingStyle.FontWeight;
                }
            }
            
            // Placeholder 4 is the list separator; the four expressions are formatted with the
            // invariant culture. Example: separator ";" gives "style; family; size; weight".
            return string.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}", style, family, size, weight, culture.TextInfo.ListSeparator);
        }

        /// <summary>
        /// Each empty font sub-expression becomes "Inherit" before the designer is built under
        /// localized error handling.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            ExpressionInfo inherited = ExpressionInfo.FromString("Inherit");
            ExpressionInfo style = (ExpressionInfo)propertyValues["FontStyle"];
            if (ReportDesignHelpers.IsEmptyExpression(style))
            {
                style = inherited;
            }
            ExpressionInfo family = (ExpressionInfo)propertyValues["FontFamily"];
            if (ReportDesignHelpers.IsEmptyExpression(family))
            {
                family = inherited;
            }
            ExpressionInfo size = (ExpressionInfo)propertyValues["FontSize"];
            if (ReportDesignHelpers.IsEmptyExpression(size))
            {
                size = inherited;
            }
            ExpressionInfo weight = (ExpressionInfo)propertyValues["FontWeight"];
            if (ReportDesignHelpers.IsEmptyExpression(weight))
            {
                weight = inherited;
            }

            return LocalizeException(() => new FontDesigner(style, family, size, weight), context);
        }
    }
}
