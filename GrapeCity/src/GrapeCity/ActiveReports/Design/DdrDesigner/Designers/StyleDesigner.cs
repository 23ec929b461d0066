/*
 * Exposes a report style's settings as property-grid descriptors for the report designer and keeps
 * the style's document-map label expression in step with two boolean switches. The constructor
 * registers one descriptor per requested `Styles` member. Simple members are bound straight to the
 * `Style`. Grouped members (background image, borders, font, padding) are bound to this designer
 * and served as expandable designers from a static cache keyed by style name. `ComputedStyle`
 * lazily merges the local style with an external one taken from the line-style default, the
 * style-sheet service or the global default. Callers must invalidate it after edits that change
 * the effective style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using TextAlign = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.TextAlign;
    /// <summary>
    /// Designer wrapper around one `Style`. Which descriptor fields are non-null depends on the
    /// `Styles` list given to the constructor.
    /// </summary>
    internal class StyleDesigner : ItemDesignerBase
    {
        /// <summary>
        /// Prefix passed to every `AddProperty` call that takes one. The grid label and description
        /// lookups use it.
        /// </summary>
        private const string ResourcePrefix = "Style";

        /// <summary>
        /// Gets a style.
        /// </summary>
        /// <value>A <see cref="Style"/> object.</value>
        public Style Style => _style;

        #region Inner classes
        /// <summary>
        /// Shared "everything inherits" values for the grouped properties. They serve both as the
        /// grid's default values and as the values `ResetProperties` writes back.
        /// </summary>
        private static class Defaults
        {
            /// <summary>
            /// Every slot is set to the shared `InheritValue` expression, so a grouped property
            /// equal to this default counts as unmodified in the grid.
            /// </summary>
            public static readonly BackgroundImageDesigner BackgroundImage = new BackgroundImageDesigner
                (
                    ImageSource.Inherited, InheritValue, InheritValue, InheritValue
                );
            public static readonly FontDesigner Font = new FontDesigner(InheritValue, InheritValue, InheritValue, InheritValue);
            public static readonly PaddingDesigner Padding = new PaddingDesigner(InheritValue, InheritValue, InheritValue, InheritValue);
            public static readonly BorderColorDesigner BorderColor = new BorderColorDesigner(InheritValue, InheritValue, InheritValue, InheritValue, InheritValue);
            public static readonly BorderStyleDesigner BorderStyle = new BorderStyleDesigner(InheritValue, InheritValue, InheritValue, InheritValue, InheritValue);
            public static readonly BorderWidthDesigner BorderWidth = new BorderWidthDesigner(InheritValue, InheritValue, InheritValue, InheritValue, InheritValue);
        }

        /// <summary>
        /// Type-descriptor context handed to converters and editors for style properties. It
        /// resolves the owning designer and its host container from a component.
        /// </summary>
        internal sealed class StyleTypeDescriptorContext : ITypeDescriptorContext
        {
            private readonly ItemDesignerBase _itemDesigner;
            private readonly IContainer _container;
            private readonly PropertyDescriptor _propertyDescriptor;

            /// <summary>
            /// Throws on a null component. The property descriptor may be null.
            /// </summary>
            public StyleTypeDescriptorContext(IComponent designer, PropertyDescriptor propertyDescriptor)
            {
                if (designer == null)
                {
                    throw new ArgumentNullException(nameof(designer));
                }
                _propertyDescriptor = propertyDescriptor;
                // An `ItemDesignerBase` is used as is. Otherwise the component's `StyleDesigner`
                // is used when the component is a `ReportComponentDesigner`, and the result is
                // null for any other component.
                _itemDesigner = designer as ItemDesignerBase ?? GetStyleDesigner(designer); 
                // Without a designer or an `IDesignerHost`, `Container` stays null.
                var designerHost = _itemDesigner != null ? _itemDesigner.Site.GetService<IDesignerHost>() : null;
                if (designerHost != null)
                {
                    _container = designerHost.Container;
                }
            }
            #region ITypeDescriptorContext Members

            /// <summary>
            /// Gets the container representing this IDesignerHost and containing a collection of components. 
            /// </summary>
            public IContainer Container => _container;
            /// <summary>
            /// Gets the object that is connected with this type descriptor request. The instance object is the owner of the property or properties that are represented by this type descriptor.
            /// </summary>
            public object Instance => _itemDesigner;
            /// <summary>
            /// Gets the PropertyDescriptor that describes the property represented by this descriptor.
            /// </summary>
            public PropertyDescriptor PropertyDescriptor => _propertyDescriptor;
            #endregion

            #region IServiceProvider Members

            /// <summary>
            /// Forwards service requests to the site of the resolved designer.
            /// </summary>
            public Object GetService(Type serviceType)
            {
                return _itemDesigner.Site.GetService(serviceType);
            }
            #endregion

            #region IComponentChangeService

            /// <summary>
            /// The change notifications are not supported here, and callers get
            /// `NotSupportedException`.
            /// </summary>
            public bool OnComponentChanging() { throw new NotSupportedException(); }
            public void OnComponentChanged() { throw new NotSupportedException(); }
            #endregion

            /// <summary>
            /// Yields null for components that are not `ReportComponentDesigner`s.
            /// </summary>
            private static StyleDesigner GetStyleDesigner(IComponent component)
            {
                return (component as ReportComponentDesigner)?.StyleDesigner;
            }
        }

        /// <summary>
        /// Cache key for the static expandable-property cache: the same property key is cached
        /// separately for each style name.
        /// </summary>
        private sealed class KeyWithStyleName
        {
            private readonly string _styleName;
            private readonly object _key;

            public KeyWithStyleName(string styleName, object key)
            {
                _styleName = styleName;
                _key = key;
            }

            /// <summary>
            /// Combines both hashes with XOR, so equal name/key pairs always hash alike; both
            /// members must be non-null.
            /// </summary>
            public override int GetHashCode()
            {
                return _styleName.GetHashCode() ^ _key.GetHashCode();
            }

            /// <summary>
            /// Two keys are equal only when both the style name and the inner key compare equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as KeyWithStyleName;
                if (other == null)
                {
                    return false;
                }
                return _styleName.Equals(other._styleName) && _key.Equals(other._key);
            }
        }

        #endregion
        #region Fields

        /// <summary>
        /// The expression written into style members to mean "take the value from the parent or
        /// external style".
        /// </summary>
        private static readonly ExpressionInfo InheritValue = ExpressionInfo.FromString("Inherit");

        private readonly Style _style;
        private bool _isLineStyle;
        private readonly ReportComponent _reportComponent;
        private IStyleSheetService _styleSheetService;

        /// <summary>
        /// Fragments of the document-map label expression, searched for by `ParseLabel` and joined
        /// by `UpdateLabelExpression`.
        /// </summary>
        private static class Expressions
        {
            public const string Label = "DocumentMap.Label";
            public const string Path = "DocumentMap.Path";
            public const string Leaders = "Chr(9)";
            public const string PageNumber = "DocumentMap.PageNumber";
        }

        /// <summary>
        /// Flags for the optional pieces of the label expression; the label itself is always
        /// present and has no flag.
        /// </summary>
        [Flags]
        private enum LabelPart
        {
            None = 0,
            LabelPath = 0x1,
            PageNumber = 0x2,
            Leaders = 0x4
        }

        private readonly PropertyDescriptor _styleNameProperty;
        public readonly PropertyDescriptor BackgroundColorProperty;
        public readonly PropertyDescriptor FormatProperty;
        public readonly PropertyDescriptor BackgroundGradientTypeProperty;
        public readonly PropertyDescriptor BackgroundGradientEndColorProperty;
        public readonly PropertyDescriptor VerticalAlignProperty;
        public readonly PropertyDescriptor TextDecorationProperty;
        public readonly PropertyDescriptor WritingModeProperty;
        public readonly PropertyDescriptor UprightInVerticalTextProperty;
        public readonly PropertyDescriptor DirectionProperty;
        public readonly PropertyDescriptor AngleProperty;
        public readonly PropertyDescriptor MinCondenseRateProperty;
        public readonly PropertyDescriptor PaddingProperty;
        public readonly PropertyDescriptor FontProperty;
        public readonly PropertyDescriptor HeadingLevelProperty;

        /// <summary>
        /// Maps display names to heading-level expressions: "None" maps to "0", and "Heading 1"
        /// through "Heading 5" map to "1" through "5".
        /// </summary>
        internal static readonly IDictionary<string, ExpressionInfo> StandardHeadingLevels =
            Enumerable.Range(0, 6).Select(i => new { i, label = i != 0 ? ("Heading " + i) : "None" })
                .Select(pair => new { pair, value = pair.i.ToString(CultureInfo.InvariantCulture) })
                .Select(pair => new KeyValuePair<string, string>(pair.pair.label, pair.value))
                .ToDictionary(pair => pair.Key, pair => ExpressionInfo.FromString(pair.Value));

        /// <summary>
        /// Maps "0" through "10" to the same numbers as expressions, eleven entries in all.
        /// </summary>
        internal static readonly IDictionary<string, ExpressionInfo> StandardMaxLevels =
            Enumerable.Range(0, 11).Select(i => i.ToString(CultureInfo.InvariantCulture))
                .ToDictionary(key => key, key => ExpressionInfo.FromString(key));

        /// <summary>
        /// Built from `DocumentMapDesigner`'s labels, with each label mapped to an expression of
        /// its value's string form.
        /// </summary>
        private static readonly IDictionary<string, ExpressionInfo> NumberingStyleLabels =
            DocumentMapDesigner.NumberingStyleLabels.Keys.Cast<string>()
                .ToDictionary(label => label, label => ExpressionInfo.FromString(DocumentMapDesigner.NumberingStyleLabels[label].ToString()));

        public readonly PropertyDescriptor BackgroundImageProperty;

        /// <summary>
        /// Merged local-plus-external style, built on first read of `ComputedStyle` and dropped by
        /// `InvalidateComputedStyle`.
        /// </summary>
        private ComputedStyle _computedStyle;
        /// <summary>
        /// Style computed from the local style against itself. Only its grouped members are used,
        /// and only as cache keys.
        /// </summary>
        private ComputedStyle _computedStyleForCache;
        public readonly PropertyDescriptor FillCharacterProperty;
        public readonly PropertyDescriptor DisplayFillCharactersProperty;
        public readonly PropertyDescriptor DisplayPageNumberProperty;
        public readonly PropertyDescriptor TextIndentProperty;
        /// <summary>
        /// Per-instance lock taken around every read or write of the static cache.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// The style-sheet service seen by the last cache lookup. A different service clears the
        /// whole cache.
        /// </summary>
        private static IStyleSheetService _lastStyleSheetService;
        /// <summary>
        /// Shared by all instances. Entries hold designers over cloned styles, keyed by style name
        /// plus grouped-property key.
        /// </summary>
        private static readonly Dictionary<object, ExpandableStyleDesigner> ExpandablePropertiesChache =
            new Dictionary<object, ExpandableStyleDesigner>();
        #endregion

        #region Constructors

        /// <summary>
        /// Same as the properties-only constructor, but also records the report component exposed
        /// by `ReportComponent`.
        /// </summary>
        public StyleDesigner(Style style, ReportComponent reportComponent, Styles[] properties) : this(style, properties)
        {
            _reportComponent = reportComponent;
        }

        /// <summary>
        /// Uses the report item's style. `ReportComponent` stays null on this path.
        /// </summary>
        public StyleDesigner(ReportItem reportItem, Styles[] properties, bool isLineStyle = false) : this(reportItem.Style, properties, isLineStyle)
        {
        }

        public StyleDesigner(Style style, ReportComponent reportComponent) : this(style, reportComponent, null)
        {
            
        }

        public StyleDesigner(ReportItem reportItem) : this(reportItem.Style)
        {

        }

        /// <summary>
        /// Chains through the two-argument overload with a null component and then with null
        /// properties, so every property except `StyleName` is added.
        /// </summary>
        public StyleDesigner(Style style) : this(style, null)
        {

        }

        /// <summary>
        /// A null `properties` array adds every style property and the hidden `ParentStyle`. A
        /// non-null array adds only the listed ones, and `StyleName` is added only when it is
        /// listed.
        /// </summary>
        public StyleDesigner(Style style, Styles[] properties, bool isLineStyle = false)
        {
            _style = style;
            _isLineStyle = isLineStyle;
            // Each block below checks the same condition and returns the created descriptor;
            // members that are not requested leave their descriptor field null.
            if (properties == null || properties.Contains(Styles.ShadowOffset))
            {
                AddProperty(style, s => s.ShadowOffset, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<StringExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.TextAlign))
            {
                TextAlignProperty = AddProperty(style, s => s.TextAlign, ResourcePrefix, Categories.Appearance,
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(TextAlign)),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.TextJustify))
            {
                AddProperty(style, s => s.TextJustify, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.VerticalAlign))
            {
                VerticalAlignProperty = AddProperty(style, s => s.VerticalAlign, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.TextDecoration))
            {
                TextDecorationProperty = AddProperty(style, s => s.TextDecoration, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }

            if (properties == null || properties.Contains(Styles.Color))
            {
                ColorProperty = AddProperty(style, s => s.Color, ResourcePrefix, Categories.Appearance, Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NoneAwareColorConverter>)));
            }
            if (properties == null || properties.Contains(Styles.LineSpacing))
            {
                AddProperty(style, s => s.LineSpacing, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NullableLengthExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.LineHeight))
            {
                AddProperty(style, s => s.LineHeight, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.CharacterSpacing))
            {
                AddProperty(style, s => s.CharacterSpacing, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NullableLengthExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.BackgroundColor))
            {
                BackgroundColorProperty = AddProperty(style, s => s.BackgroundColor, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<Type[], ColorVisualizerAttribute>(new[] {typeof(StyleTypedDesigner) , typeof(TextBox), typeof(CheckBox)}),
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NoneAwareColorConverter>)),
                    Attributes.Get<EditorAttribute>(typeof (TransparentColorTypeEditor)));
            }
            if (properties == null || properties.Contains(Styles.BackgroundGradientType))
            {
                BackgroundGradientTypeProperty = AddProperty(style, s => s.BackgroundGradientType, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.BackgroundGradientEndColor))
            {
                BackgroundGradientEndColorProperty = AddProperty(style, s => s.BackgroundGradientEndColor, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NoneAwareColorConverter>)),
                    Attributes.Get<EditorAttribute>(typeof (TransparentColorTypeEditor)));
            }
            if (properties == null || properties.Contains(Styles.WrapMode))
            {
                AddProperty(style, s => s.WrapMode, ResourcePrefix, Categories.Appearance, Attributes.Get<ExpressionBaseTypeAttribute>(typeof (DdrDesigner.Tools.Enums.WrapMode)),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.Format))
            {
                FormatProperty = AddProperty(style, s => s.Format, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<FormatExpressionInfoConverter>)),
                    Attributes.Get<EditorAttribute>(typeof (FormatUITypeEditor)));
            }
            // Grouped properties bind to this designer rather than to the style, so the grid reads
            // and writes them through the cached expandable designers.
            if (properties == null || properties.Contains(Styles.BackgroundImage))
            {
                BackgroundImageProperty = AddProperty(this, x => x.BackgroundImage, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.BackgroundImage),
                    Attributes.Get<TypeConverterAttribute>(
                        typeof (BackgroundImageConverter<BackgroundImageRootConverter>)));
            }
            if (properties == null || properties.Contains(Styles.BorderColor))
            {
                BorderColorProperty = AddProperty(this, x => x.BorderColor, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderColor),
                    Attributes.Get<TypeConverterAttribute>(typeof (BorderColorExpressionConverter<BorderColorRootConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(BorderColorTypeEditor)));
            }
            if (properties == null || properties.Contains(Styles.BorderStyle))
            {
                BorderStyleProperty = AddProperty(this, x => x.BorderStyle, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(BorderDrawingStyle)),
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderStyle),
                    Attributes.Get<TypeConverterAttribute>(typeof(BorderStyleExpressionConverter<BorderStyleConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
            }
            if (properties == null || properties.Contains(Styles.BorderWidth))
            {
                BorderWidthProperty = AddProperty(this, x => x.BorderWidth, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.BorderWidth),
                    Attributes.Get<TypeConverterAttribute>(
                        typeof (BorderWidthExpressionConverter<BorderWidthRootConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(ExpressionInfoTypeEditor)));
            }
            if (properties == null || properties.Contains(Styles.Font))
            {
                FontProperty = AddProperty(this, x => x.Font, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.Font),
                    Attributes.Get<TypeConverterAttribute>(typeof(FontConverter2<DesignFontConverter>)),
                    Attributes.Get<EditorAttribute>(typeof(SubItemFontUITypeEditor)));
            }
            if (properties == null || properties.Contains(Styles.Angle))
            {
                AngleProperty = AddProperty(style, s => s.Angle, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<AngleExpressionInfoConverter>)),
                    Attributes.Get<bool, Tools.ExpressionEditorAttribute>(false));
            }
            if (properties == null || properties.Contains(Styles.Angle))
            {
                AngleProperty = AddProperty(style, s => s.Angle, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<AngleExpressionInfoConverter>)),
                    Attributes.Get<bool, Tools.ExpressionEditorAttribute>(false));
            }
            if (properties == null || properties.Contains(Styles.ShrinkToFit))
            {
                AddProperty(style, s => s.ShrinkToFit, ResourcePrefix, Categories.Layout, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<BooleanExpressionInfoConverter>)),
                    Attributes.Get<bool, Tools.ExpressionEditorAttribute>(false));
            }
            if (properties == null || properties.Contains(Styles.MinCondenseRate))
            {
                MinCondenseRateProperty = AddProperty(style, s => s.MinCondenseRate, ResourcePrefix, Categories.Layout, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<IntegerExpressionInfoConverter>)),
                    Attributes.Get<bool, Tools.ExpressionEditorAttribute>(true));
            }
            // Numbering style is shown through the label map, so the grid lists display names
            // while the stored value is the mapped expression.
            if (properties == null || properties.Contains(Styles.NumberingStyle))
            {
                AddProperty(style, s => s.NumberingStyle, ResourcePrefix, Categories.Appearance, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<MappedExpressionConverter>)),
                    Attributes.Get<IDictionary<string, ExpressionInfo>, ExpressionMapAttribute>(NumberingStyleLabels),
                    Attributes.Get<ExpressionBaseTypeAttribute>(typeof(NumberingStyle)));
            }

            if (properties == null || properties.Contains(Styles.DisplayPageNumber))
            {
                DisplayPageNumberProperty = AddProperty(this, x => x.DisplayPageNumber, ResourcePrefix, Categories.General);
            }
            if (properties == null || properties.Contains(Styles.DisplayFillCharacters))
            {
                DisplayFillCharactersProperty = AddProperty(this, x => x.DisplayFillCharacters, ResourcePrefix, Categories.General);
            }
            // The label expression is registered but hidden whenever either document-map switch is
            // shown, because those switches edit it.
            if (DisplayPageNumberProperty != null || DisplayFillCharactersProperty != null)
            {
                AddProperty(style, x => x.LabelExpression,
                    Attributes.Get<bool, BrowsableAttribute>(false));
            }


            if (properties == null || properties.Contains(Styles.LeadingChar))
            {
                FillCharacterProperty = AddProperty(style, x => x.LeadingChar, ResourcePrefix, Categories.General,
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<MappedExpressionConverter>)));
            }

            if (properties == null || properties.Contains(Styles.TextIndent))
            {
                TextIndentProperty = AddProperty(style, x => x.TextIndent, ResourcePrefix,
                      Categories.Layout,
                      Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LengthExpressionInfoConverter>)),
                      Attributes.Get<EditorAttribute>(typeof(UITypeEditor)),
                      Attributes.Get<bool, Tools.ExpressionEditorAttribute>(false));
            }
            if (properties == null || properties.Contains(Styles.HeadingLevel))
            {
                HeadingLevelProperty = AddProperty(style, x => x.HeadingLevel, ResourcePrefix, Categories.Misc,
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<MappedExpressionConverter>)),
                    Attributes.Get<IDictionary<string, ExpressionInfo>, ExpressionMapAttribute>(StandardHeadingLevels),
                    Attributes.Get<int[], ValueValidatorAttribute>(new[] { 0, 100 }));
            }

            if (properties == null || properties.Contains(Styles.MaxLevel))
            {
                AddProperty(style, x => x.MaxLevel, ResourcePrefix, Categories.Data,
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<MappedExpressionConverter>)),
                Attributes.Get<IDictionary<string, ExpressionInfo>, ExpressionMapAttribute>(StandardMaxLevels),
                Attributes.Get<int[], ValueValidatorAttribute>(new[] { 0, 100 }));
            }

            if (properties == null || properties.Contains(Styles.Calendar))
            {
                AddProperty(style, x => x.Calendar, ResourcePrefix, Categories.International,
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<CalendarExpressionInfoConverter>)));
            }

            if (properties == null || properties.Contains(Styles.Language))
            {
                AddProperty(style, s => s.Language, ResourcePrefix, Categories.International,
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LanguageExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.NumeralLanguage))
            {
                AddProperty(style, s => s.NumeralLanguage, ResourcePrefix, Categories.International, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<LanguageExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.NumeralVariant))
            {
                AddProperty(style, s => s.NumeralVariant, ResourcePrefix, Categories.International, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<NumeralVariantExpressionInfoConverter>)));
            }
            if (properties == null || properties.Contains(Styles.Direction))
            {
                DirectionProperty = AddProperty(style, s => s.Direction, ResourcePrefix, Categories.International, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }

            if (properties == null || properties.Contains(Styles.WritingMode))
            {
                WritingModeProperty = AddProperty(style, s => s.WritingMode, ResourcePrefix, Categories.International, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<WritingModeExpressionInfoConverter>)));
            }

            if (properties == null || properties.Contains(Styles.UprightInVerticalText))
            {
                UprightInVerticalTextProperty = AddProperty(style, s => s.UprightInVerticalText, ResourcePrefix, Categories.International, Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<UprightTextModeExpressionInfoConverter>)));
            }

            if (properties == null || properties.Contains(Styles.UnicodeBiDi))
            {
                AddProperty(style, s => s.UnicodeBiDi, ResourcePrefix, Categories.International, Attributes.Get<ExpressionBaseTypeAttribute>(typeof(DdrDesigner.Tools.Enums.UnicodeBiDi)), Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<EnumExpressionInfoConverter>)));
            }

            if (properties == null || properties.Contains(Styles.Padding))
            {
                PaddingProperty = AddProperty(this, x => x.Padding, ResourcePrefix,
                    Categories.Appearance,
                    Attributes.Get<object, DefaultValueAttribute>(Defaults.Padding),
                    Attributes.Get<TypeConverterAttribute>(
                        typeof (PaddingConverter<PaddingRootConverter>))
                    );
            }
            // `RefreshProperties.All` makes the grid re-read every property after a style-name
            // change, which resets the other properties.
            if (properties != null && properties.Contains(Styles.StyleName))
            {
                _styleNameProperty = AddProperty(this, s => s.StyleName, ResourcePrefix, Categories.Appearance,
                    Attributes.Get<object, DefaultValueAttribute>(ExpressionInfo.FromString(String.Empty)),
                    Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<StyleNameExpressionInfoConverter>)),
                    Attributes.Get<bool[], Tools.ExpressionEditorAttribute>(new[] { true, false }),
                    Attributes.Get<RefreshProperties, RefreshPropertiesAttribute>(RefreshProperties.All)
                    );
            }

            // `ParentStyle` is registered hidden only in the full property set.
            if (properties == null)
            {
                AddProperty(style, s => s.ParentStyle, ResourcePrefix,
                    Attributes.Get<bool, BrowsableAttribute>(false)
                    );
            }
            // An explicit label expression is rebuilt with no flags changed, which rewrites it
            // into the canonical order produced by `UpdateLabelExpression`.
            if (!style.LabelExpression.IsInheritedValue())
            {
                UpdateLabelExpression(LabelPart.None, true);
                // Drops the computed style that `UpdateLabelExpression` built while reading the
                // label, so the next read is made from the updated style.
                InvalidateComputedStyle();
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Removes this style name's six cache entries before base disposal. Other designers
        /// sharing the name recreate theirs on next read.
        /// </summary>
        public override void Dispose()
        {
            DeleteExpandableProperties();
            base.Dispose();
        }

        /// <summary>
        /// Replaces the text-align descriptor with one using a `BaseStyleConverter` over the given
        /// converter type.
        /// </summary>
        internal void SetTextAlignTypeConverter<T>() where T : TypeConverter
        {
            TextAlignProperty = ChangePropertyAttributes(TextAlignProperty as ObservableShadowProperty,
                Attributes.Get<TypeConverterAttribute>(typeof(BaseStyleConverter<T>)));
        }

        /// <summary>
        /// Switches the three border descriptors to converters that edit each border as a single
        /// value instead of an expandable group.
        /// </summary>
        internal void SetBordersNotExpandableTypeConverters()
        {
            BorderColorProperty = ChangePropertyAttributes(BorderColorProperty as ObservableShadowProperty,
                Attributes.Get<TypeConverterAttribute>(typeof(BorderColorConverter<ColorExpressionInfoConverter>)));
            BorderStyleProperty = ChangePropertyAttributes(BorderStyleProperty as ObservableShadowProperty,
                Attributes.Get<TypeConverterAttribute>(typeof(BorderStyleConverter2<NullableEnumExpressionInfoConverter>)));
            BorderWidthProperty = ChangePropertyAttributes(BorderWidthProperty as ObservableShadowProperty,
                Attributes.Get<TypeConverterAttribute>(typeof(BorderWidthConverter<LengthExpressionInfoConverter>)));
        }

        /// <summary>
        /// Replaces the color descriptor so the grid shows the given display name.
        /// </summary>
        internal void SetColorDisplayName(string str)
        {
            ColorProperty = ChangePropertyAttributes(ColorProperty as ObservableShadowProperty,
                new DisplayNameAttribute(str));
        }

        internal void SetRdl2008()
        {
            SetBorderEnum(typeof(BorderDrawingStyle2008));
        }

        /// <summary>
        /// Changes the enum the border-style descriptor offers. The change is also passed to the
        /// cached border-style designer, which reading `BorderStyle` fetches or creates.
        /// </summary>
        internal void SetBorderEnum(Type enumType)
        {
            BorderStyleProperty = ChangePropertyAttributes(BorderStyleProperty as ObservableShadowProperty,
                Attributes.Get<ExpressionBaseTypeAttribute>(enumType));
            BorderStyle?.SetBorderEnum(enumType);
        }

        #endregion

        #region Public properties

        public PropertyDescriptor ColorProperty { get; private set; }

        public PropertyDescriptor TextAlignProperty { get; private set; }

        public PropertyDescriptor BorderColorProperty { get; private set; }

        public PropertyDescriptor BorderStyleProperty { get; private set; }

        public PropertyDescriptor BorderWidthProperty { get; private set; }

        /// <summary>
        /// Built lazily from the local style and `GetExternalStyle`, so it reflects the style sheet
        /// as it was at build time until invalidated.
        /// </summary>
        public ComputedStyle ComputedStyle
        {
            get { return _computedStyle ?? (_computedStyle = new ComputedStyle(_style, GetExternalStyle(), _isLineStyle)); }
        }

        public ReportComponent ReportComponent => _reportComponent;

        /// <summary>
        /// Getter returns a cached designer over a clone of the style. Setter copies each part into
        /// the live style and then evicts the cache entry.
        /// </summary>
        public BackgroundImageDesigner BackgroundImage
        {
            get { return GetCacheValue<BackgroundImageDesigner>(ComputedStyleForCache.BackgroundImage, StyleSheetService); }
            set
            {
                // Every part is copied into the existing background-image object on the style, so
                // the object itself is kept.
                _style.BackgroundImage.Source = value.Source;
                _style.BackgroundImage.Value = value.Value;
                _style.BackgroundImage.MIMEType = value.MIMEType;
                _style.BackgroundImage.BackgroundRepeat = value.BackgroundRepeat;
                // Eviction is needed because the cached designer wraps a clone and would not see
                // this write; the next get builds from a fresh clone.
                DeleteCacheValue(ComputedStyleForCache.BackgroundImage);
            }
        }

        public BorderColorDesigner BorderColor
        {
            get { return GetCacheValue<BorderColorDesigner>(ComputedStyleForCache.BorderColor, StyleSheetService); }
            set
            {
                _style.BorderColor.Default = value.Default;
                _style.BorderColor.Left = value.Left;
                _style.BorderColor.Right = value.Right;
                _style.BorderColor.Top = value.Top;
                _style.BorderColor.Bottom = value.Bottom;
                DeleteCacheValue(ComputedStyleForCache.BorderColor);
            }
        }

        public BorderStyleDesigner BorderStyle
        {
            get { return GetCacheValue<BorderStyleDesigner>(ComputedStyleForCache.BorderStyle, StyleSheetService); }
            set
            {
                _style.BorderStyle.Default = value.Default;
                _style.BorderStyle.Left = value.Left;
                _style.BorderStyle.Right = value.Right;
                _style.BorderStyle.Top = value.Top;
                _style.BorderStyle.Bottom = value.Bottom;
                DeleteCacheValue(ComputedStyleForCache.BorderStyle);
            }
        }

        public BorderWidthDesigner BorderWidth
        {
            get { return GetCacheValue<BorderWidthDesigner>(ComputedStyleForCache.BorderWidth, StyleSheetService); }
            set
            {
                _style.BorderWidth.Default = value.Default;
                _style.BorderWidth.Left = value.Left;
                _style.BorderWidth.Right = value.Right;
                _style.BorderWidth.Top = value.Top;
                _style.BorderWidth.Bottom = value.Bottom;
                DeleteCacheValue(ComputedStyleForCache.BorderWidth);
            }
        }

        public FontDesigner Font
        {
            get { return GetCacheValue<FontDesigner>(ComputedStyleForCache.Font, StyleSheetService); }
            set
            {
                _style.FontStyle = value.FontStyle;
                _style.FontFamily = value.FontFamily;
                _style.FontSize = value.FontSize;
                _style.FontWeight = value.FontWeight;
                DeleteCacheValue(ComputedStyleForCache.Font);
            }
        }

        public PaddingDesigner Padding
        {
            get { return GetCacheValue<PaddingDesigner>(ComputedStyleForCache.Padding, StyleSheetService); }
            set
            {
                _style.PaddingLeft = value.Left;
                _style.PaddingRight = value.Right;
                _style.PaddingTop = value.Top;
                _style.PaddingBottom = value.Bottom;
                DeleteCacheValue(ComputedStyleForCache.Padding);
            }
        }

        /// <summary>
        /// Resolved from the site on demand. While there is no site it stays null and is looked up
        /// again on the next read.
        /// </summary>
        private IStyleSheetService StyleSheetService => _styleSheetService ??
                                                        (_styleSheetService = Site == null ? null : Site.GetService<IStyleSheetService>());
        #endregion

        #region DocumentMap specific members

        /// <summary>
        /// True when the effective label expression contains the page-number fragment; the label
        /// may come from the external style.
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayPageNumber
        {
            get { return HasLabelPart(ComputedStyle.LabelExpression, LabelPart.PageNumber); }
            // Turning page numbers off also removes the leaders, and the fill-characters switch is
            // set false through its descriptor first.
            set
            {
                var part = LabelPart.PageNumber;
                if (!value)
                {
                    part |= LabelPart.Leaders;
                    if (DisplayFillCharactersProperty != null)
                    {
                        DisplayFillCharactersProperty.SetValue(_style, false);
                    }
                }
                UpdateLabelExpression(part, value);
            }
        }

        /// <summary>
        /// True when the effective label expression contains the leaders fragment; setting it adds
        /// or removes only that fragment.
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayFillCharacters
        {
            get { return HasLabelPart(ComputedStyle.LabelExpression, LabelPart.Leaders); }
            set
            {
                UpdateLabelExpression(LabelPart.Leaders, value);
            }
        }

        /// <summary>
        /// Setting a style name resets all other local settings to inherit, so the named style's
        /// values take effect.
        /// </summary>
        public ExpressionInfo StyleName
        {
            get { return _style.StyleName; }
            set
            {
                _style.StyleName = value;
                InvalidateComputedStyle();
                ResetProperties();
            }
        }
        #endregion
        #region Internal methods

        public void InvalidateComputedStyle()
        {
            _computedStyle = null;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Writes `InheritValue` to every expression-typed descriptor except the style name, then
        /// the inherit defaults to each grouped property that is registered. Every descriptor from
        /// `GetProperties` must be an `ObservableShadowProperty`, or the cast throws.
        /// </summary>
        private void ResetProperties()
        {
            var properties = GetProperties()
                .Cast<ObservableShadowProperty>()
                .Where(p => p.PropertyType == typeof(ExpressionInfo) && p != _styleNameProperty);
            foreach (var property in properties)
            {
                property.SetValue(this, InheritValue);
            }
            if (BackgroundImageProperty != null)
            {
                BackgroundImageProperty.SetValue(this, Defaults.BackgroundImage);
            }
            if (FontProperty != null)
            {
                FontProperty.SetValue(this, Defaults.Font);
            }
            if (PaddingProperty != null)
            {
                PaddingProperty.SetValue(this, Defaults.Padding);
            }
            if (BorderColorProperty != null)
            {
                BorderColorProperty.SetValue(this, Defaults.BorderColor);
            }
            if (BorderStyleProperty != null)
            {
                BorderStyleProperty.SetValue(this, Defaults.BorderStyle);
            }
            if (BorderWidthProperty != null)
            {
                BorderWidthProperty.SetValue(this, Defaults.BorderWidth);
            }
        }

        #region Styles check methods

        /// <summary>
        /// True only when every flag in `part` is found; for `None` it is always true.
        /// </summary>
        private bool HasLabelPart(ExpressionInfo expression, LabelPart part)
        {
            return (ParseLabel(expression) & part) == part;
        }

        /// <summary>
        /// Detects flags by plain substring search of the expression text; a null expression yields
        /// `None`.
        /// </summary>
        private LabelPart ParseLabel(ExpressionInfo expression)
        {
            var expr = expression != null ? expression.Expression : "";
            var parts = new Dictionary<LabelPart, string> {
                { LabelPart.LabelPath, Expressions.Path },
                { LabelPart.PageNumber, Expressions.PageNumber },
                { LabelPart.Leaders, Expressions.Leaders }
                };
            // Example: "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber" contains the leaders
            // and page-number fragments but not the path, giving `PageNumber | Leaders`.
            return parts
                .Where(p => expr.Contains(p.Value))
                .Aggregate(LabelPart.None, (s, p) => s | p.Key);
        }

        #endregion

        #region Styles update methods

        /// <summary>
        /// Reads the current flags from the effective label, sets or clears the given ones, and
        /// writes a rebuilt expression to the local style.
        /// </summary>
        private void UpdateLabelExpression(LabelPart part, bool value)
        {
            var parts = ParseLabel(ComputedStyle.LabelExpression);
            if (value)
            {
                parts |= part;
            }
            else
            {
                // Clearing with `None` leaves the flags unchanged, which only normalises the
                // expression.
                parts = parts & ~part;
            }
            UpdateLabelExpression(parts);
        }

        /// <summary>
        /// Joins the fragments in a fixed order: path, label, leaders, page number. Quoted spaces
        /// separate the parts unless leaders precede the page number.
        /// </summary>
        private void UpdateLabelExpression(LabelPart parts)
        {
            var sb = new StringBuilder();
            Predicate<LabelPart> has = p => ((parts & p) == p);
            var insert = new Action<string>(s => sb.Insert(0, s));
            // Adds " & sep" only when the text is non-empty and `sep` is non-empty, then " & "
            // before the next part whenever text exists.
            var append = new Action<string, string>((sep, s) =>
                {
                    if (sb.Length > 0 && sep.Length > 0) sb.Append(" & ").Append(sep);
                    if (sb.Length > 0) sb.Append(" & ");
                    sb.Append(s);
                });

            // The path is the first part, so no separator is written before it.
            if (has(LabelPart.LabelPath))
            {
                append("\" \"", Expressions.Path);
            }
            // The label is always included. After a path it becomes `DocumentMap.Path & " " &
            // DocumentMap.Label`.
            append("\" \"", Expressions.Label);
            if (has(LabelPart.Leaders))
            {
                append("", Expressions.Leaders);
            }
            if (has(LabelPart.PageNumber))
            {
                // With leaders the page number follows directly: `... & Chr(9) &
                // DocumentMap.PageNumber`. Without them a quoted space separates it, as in
                // `DocumentMap.Label & " " & DocumentMap.PageNumber`.
                append(has(LabelPart.Leaders) ? "" : "\" \"", Expressions.PageNumber);
            }
            // The leading "=" marks the result as an expression rather than literal text.
            insert("=");
            _style.LabelExpression = sb.ToString();
        }
        #endregion
        /// <summary>
        /// Built lazily and never reset. Its grouped members serve as the inner part of cache keys.
        /// </summary>
        private ComputedStyle ComputedStyleForCache
        {
            get { return _computedStyleForCache ?? (_computedStyleForCache = new ComputedStyle(_style, _style, _isLineStyle)); }
        }

        /// <summary>
        /// The cache is partitioned by the parent style's name when there is one, otherwise by the
        /// `StyleName` expression text.
        /// </summary>
        private string GetStyleNameForCache()
        {
            return _style.ParentStyle == null ? StyleName.ToString() : _style.ParentStyle.Name;
        }

        /// <summary>
        /// Returns the shared designer for this style name and key, creating it over a clone of the
        /// local style on a miss and assigning it this designer's site.
        /// </summary>
        private T GetCacheValue<T>(object key, IStyleSheetService styleSheetService) where T : ExpandableStyleDesigner
        {
            lock (_lockObject)
            {
                // A new style-sheet service makes every cached designer stale, so the whole cache
                // is emptied before the lookup.
                if (!ReferenceEquals(_lastStyleSheetService, styleSheetService))
                {
                    ExpandablePropertiesChache.Clear();
                    _lastStyleSheetService = styleSheetService;
                }

                var valueKey = new KeyWithStyleName(GetStyleNameForCache(), key);

                if (ExpandablePropertiesChache.ContainsKey(valueKey))
                {
                    return (T) ExpandablePropertiesChache[valueKey];
                }

                // The clone keeps the cached designer separate from later edits to the live style,
                // which is why the setters evict entries.
                var newStyle = (Style)((ICloneable)_style).Clone();
                var value = (T)Activator.CreateInstance(typeof(T), newStyle);
                value.Site = Site;
                ExpandablePropertiesChache.Add(valueKey, value);
                return value;
            }
        }

        /// <summary>
        /// Removes the entry for this style name and key if there is one; a missing entry is
        /// ignored.
        /// </summary>
        private void DeleteCacheValue(object key)
        {
            lock (_lockObject)
            {
                var valueKey = new KeyWithStyleName(GetStyleNameForCache(), key);

                if (!ExpandablePropertiesChache.ContainsKey(valueKey))
                {
                    return;
                }
                ExpandablePropertiesChache.Remove(valueKey);
            }
        }

        /// <summary>
        /// Evicts the six grouped-property entries used by the getters above.
        /// </summary>
        private void DeleteExpandableProperties()
        {
            DeleteCacheValue(ComputedStyleForCache.BackgroundImage);
            DeleteCacheValue(ComputedStyleForCache.Font);
            DeleteCacheValue(ComputedStyleForCache.Padding);
            DeleteCacheValue(ComputedStyleForCache.BorderColor);
            DeleteCacheValue(ComputedStyleForCache.BorderStyle);
            DeleteCacheValue(ComputedStyleForCache.BorderWidth);
        }

        /// <summary>
        /// Picks the style that the computed style falls back on: line styles use a fresh default
        /// line style, no style-sheet service gives the global default, and otherwise the style
        /// sheet is asked by name.
        /// </summary>
        private Style GetExternalStyle()
        {
            if (_isLineStyle)
            {
                return Style.CreateDefaultStyle(true);
            }
            // The parent style's name takes precedence over the `StyleName` expression, matching
            // the cache partitioning in `GetStyleNameForCache`.
            var parentStyleName = _style.ParentStyle != null
                ? _style.ParentStyle.Name
                : _style.StyleName.ToString();

            if (StyleSheetService == null)
            {
                return Style.DefaultStyle;
            }

            return StyleSheetService.GetStyle(parentStyleName);
        }

        #endregion

        /// <summary>
        /// Finds a named descriptor: first through `ICustomTypeDescriptor`, then through a
        /// `ReportComponentDesigner`'s shadow properties, and last through the designer the host
        /// holds for the component. It returns null when none applies.
        /// </summary>
        internal static PropertyDescriptor GetPropertyDescriptor(IComponent designerToCheck, string propertyName)
        {
            // A custom type descriptor is checked first, so its property list wins even when the
            // component is also a `ReportComponentDesigner`.
            if (designerToCheck is ICustomTypeDescriptor)
            {
                return (designerToCheck as ICustomTypeDescriptor).GetProperties()[propertyName];
            }
            var designer = designerToCheck as ReportComponentDesigner;
            if (designer != null)
            {
                return designer.ShadowProperties[propertyName];
            }
            // Neither check matched, so the host is asked for the component's designer; without a
            // host the result is null.
            var designerHost = designerToCheck.Site.GetService<IDesignerHost>();
            if (designerHost == null)
            {
                return null;
            }
            designer = designerHost.GetDesigner(designerToCheck) as ReportComponentDesigner;
            if (designer != null)
            {
                return designer.ShadowProperties[propertyName];
            }
            return null;
        }
    }
}
