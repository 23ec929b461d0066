/*
 * Resolves one report item's text and box style by CSS-like inheritance. It keeps an override
 * table with one slot per eCSSProperty value. Each getter reads its own slot, then asks the parent
 * rule, then returns a fixed default. Setters replace a slot through AddModifier, which clears the
 * cached CSS text; setters that affect the font also mark the font dirty, so the Font getter
 * rebuilds a Font from the resolved family, size, unit, style, weight, decoration and charset.
 * CSSText turns the non-empty slots into a CSSDeclaration string and back again. The parent rule
 * is looked up by class name in the parent stylesheet, so SetStyleSheet or ParentStyleSheet must
 * be assigned before the ClassName setter is used.
 */
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Internal {
    /// <summary>
    /// A single style rule whose unset properties fall back to a parent rule. Serialization to and
    /// from CSS text goes through a CSSDeclaration that is created when CSSText is first read or
    /// written.
    /// </summary>
    internal class CssStyle : MivoVia.IStyleSheetRule {
        /// <summary>
        /// an array list of modifiers - if a slot is empty, look up the css hierarchy for a value 
        /// </summary>
        private readonly System.Collections.Generic.List<StyleValue> m_modifiersTable;

        /// <summary>
        /// The rule that every getter asks when its own slot is null. It is changed by
        /// SetStyleSheet, the ClassName setter and ParentStyleSheetRule, and it may be null, in
        /// which case getters return their built-in defaults.
        /// </summary>
        private MivoVia.IStyleSheetRule m_parentStyle;
        /// <summary>
        /// The stylesheet that the ClassName setter searches for a parent rule. That setter
        /// dereferences it without a null check.
        /// </summary>
        private MivoVia.StyleSheet m_parentStyleSheet;

        /// <summary>
        /// Stays null until CSSText is read or written. The ForeColor and BackColor setters
        /// therefore only remove entries from it when it already exists.
        /// </summary>
        private MivoVia.CSSDeclaration m_declaration;
        /// <summary>
        /// The cached result of rebuildFontObject, returned by the Font getter until a font-related
        /// change sets m_isFontDirty again.
        /// </summary>
        private GrapeCity.ActiveReports.Document.Drawing.Font m_font;
        /// <summary>
        /// Starts true, so the first read of Font always builds the font.
        /// </summary>
        private bool m_isFontDirty = true;
        /// <summary>
        /// Cached value of the CSS declaration for optimization of serialization.
        /// Should be reset when any property changes.
        /// </summary>
        private string _cachedCssValue;
        private GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit _fontUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Point;

        public CssStyle() {
            // A List built from a 171-element array, so Count is 171 and every slot starts null.
            // Assigning through the indexer needs that Count; a List created with only a capacity
            // of 171 would throw on the first slot write. Slots are indexed by (int)eCSSProperty.
            m_modifiersTable = new System.Collections.Generic.List<StyleValue>(new StyleValue[171]);
            ResetCachedData();
        }

        /// <summary>
        /// Clears only the serialized text, which forces the next CSSText read to rebuild it. It
        /// does not touch m_isFontDirty, so callers that change font inputs set that flag
        /// themselves.
        /// </summary>
        private void ResetCachedData() {
            _cachedCssValue = null;
        }

        /// <summary>
        /// sets the outer StyleSheet context.  If a rule exists in the  parent stylesheet
        /// then it becomes the parent.
        /// </summary>
        /// <param name="styleSheet">the parent stylesheet</param>
        public void SetStyleSheet(MivoVia.StyleSheet styleSheet) {
            m_parentStyleSheet = styleSheet;
            // ClassName is read while m_parentStyle still holds the old parent. On a fresh
            // instance the old parent is null, so ClassName returns "Normal" and the stylesheet's
            // "Normal" rule becomes the parent. A null styleSheet throws here.
            m_parentStyle = styleSheet.GetRuleByClassName(ClassName);
            m_isFontDirty = true;
            ResetCachedData();
        }

        /// <summary>
        /// Every overload builds a new StyleValue and replaces the whole slot, so any fields
        /// previously stored in that slot are lost. The FontUnit setter relies on this and passes
        /// the current size back in with the new unit.
        /// </summary>
        private void AddModifier(MivoVia.eCSSProperty property, System.Drawing.Color color, string text) {
            var modifier = new StyleValue();
            modifier.m_color = color;
            modifier.m_string = text;
            this.m_modifiersTable[(int)property] = modifier;
            ResetCachedData();
        }
        /// <summary>
        /// Used for all enum-valued properties; the getters cast the stored int back to their own
        /// enum type.
        /// </summary>
        private void AddModifier(MivoVia.eCSSProperty property, int value) {
            var modifier = new StyleValue();
            modifier.IntValue = value;
            m_modifiersTable[(int)property] = modifier;
            ResetCachedData();
        }
        /// <summary>
        /// Font_size is the only caller; this one slot carries both the number and its unit, and
        /// FontSize and FontUnit read it.
        /// </summary>
        private void AddModifier(MivoVia.eCSSProperty property, float size, MivoVia.eCSSUnit unit) {
            var modifier = new StyleValue();
            modifier.m_float = size;
            modifier.m_unit = unit;
            m_modifiersTable[(int)property] = modifier;
            ResetCachedData();
        }
        /// <summary>
        /// Null or empty text stores null, which clears the override so the getter inherits again.
        /// For example, FontFamily = "" makes FontFamily return the parent's family, or
        /// string.Empty when there is no parent.
        /// </summary>
        private void AddModifier(MivoVia.eCSSProperty property, string text) {
            StyleValue modifier = null;
            if (!string.IsNullOrEmpty(text)) {
                modifier = new StyleValue(text);
            }
            m_modifiersTable[(int)property] = modifier;
            ResetCachedData();
        }
        #region IStyleSheetRule Members
        ///<summary>
        /// Gets or sets the font information for the rule. 
        /// </summary>
        /// <remarks>This member overrides <see cref="P:MivoVia.IStyleSheetRule.Font"></see>.</remarks>
        public GrapeCity.ActiveReports.Document.Drawing.Font Font {
            get {
                // The font is rebuilt lazily, only when some font input changed or it was never
                // built.
                if (m_isFontDirty || m_font == null) {
                    rebuildFontObject();
                }
                return m_font;
            }

            set {
                // Display, Document and World units are rejected before any state changes, so a
                // failed assignment leaves the rule untouched.
                if (value.Unit == GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Display ||
                    value.Unit == GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Document ||
                    value.Unit == GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.World) {
                    throw new System.NotSupportedException(string.Format(GrapeCity.ActiveReports.Resources.CSSException_InvalidFontUnits, value.Unit));
                }
                // Brings m_font up to date before it is passed, together with the requested font,
                // to CssValueConverter.SetFontDelta.
                if (m_font == null || m_isFontDirty) {
                    rebuildFontObject();
                }
                _fontUnit = value.Unit;
                CssValueConverter.SetFontDelta(this, this.m_font, value);
            }
        }

        ///<summary>
        /// Indicates whether the text should be shrinked to fit in the available area.
        /// </summary>
        public MivoVia.ddShrinkToFitTypes ShrinkToFit {
            get {
                // Every getter of this shape resolves in three steps: the rule's own slot, then
                // the parent rule's property, which repeats the same lookup up the chain, and
                // finally a fixed default.
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Text_shrink_to_fit];
                if (modifier != null) {
                    return (MivoVia.ddShrinkToFitTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.ShrinkToFit;
                }
                // The default used at the top of the chain when nothing is set anywhere is None.
                return MivoVia.ddShrinkToFitTypes.None;
            }

            set {
                this.AddModifier(MivoVia.eCSSProperty.Text_shrink_to_fit, (int)value);
            }
        }

        ///<summary>
        /// Indicates whether the text wraps at the line end or not.
        /// </summary>
        public MivoVia.ddWhiteSpaceTypes WhiteSpace {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.White_space];
                if (modifier != null) {
                    return (MivoVia.ddWhiteSpaceTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.WhiteSpace;
                }
                return MivoVia.ddWhiteSpaceTypes.Inherit;
            }

            set {
                this.AddModifier(MivoVia.eCSSProperty.White_space, (int)value);
            }
        }

        ///<summary>
        /// Determines the text wrap mode.
        /// </summary>
        public MivoVia.ddWrapModeTypes WrapMode {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Text_wrap_mode];
                if (modifier != null) {
                    return (MivoVia.ddWrapModeTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.WrapMode;
                }
                return MivoVia.ddWrapModeTypes.Inherit;
            }

            set {
                this.AddModifier(MivoVia.eCSSProperty.Text_wrap_mode, (int)value);
            }
        }

        ///<summary>
        /// Controls the breaking method for Japanese on a line where south-east Asian and
        /// non-south-east Asian characters co-occur.
        /// </summary>
        public MivoVia.ddKinsokuTypes Kinsoku {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Text_enable_kinsoku];
                if (modifier != null) {
                    return (MivoVia.ddKinsokuTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.Kinsoku;
                }
                // Unlike most enum properties here, the fallback is Auto rather than Inherit.
                return MivoVia.ddKinsokuTypes.Auto;
            }

            set {
                this.AddModifier(MivoVia.eCSSProperty.Text_enable_kinsoku, (int)value);
            }
        }

        ///<summary>
        /// Determines the vertical alignment of the text with the containing region.
        /// </summary>
        public MivoVia.ddVerticalAlignTypes VerticalAlign {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Vertical_align];
                if (modifier != null) {
                    return (MivoVia.ddVerticalAlignTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.VerticalAlign;
                }
                return MivoVia.ddVerticalAlignTypes.Inherit;
            }

            set {
                this.AddModifier(MivoVia.eCSSProperty.Vertical_align, (int)value);
            }
        }

        ///<summary>
        /// Determines the text decoration applied to the font.
        /// </summary>
        public MivoVia.ddTextDecorationTypes TextDecoration {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Text_decoration];
                if (modifier != null) {
                    return (MivoVia.ddTextDecorationTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.TextDecoration;
                }
                return MivoVia.ddTextDecorationTypes.Inherit;
            }

            set {
                // The font is marked dirty because rebuildFontObject turns the Underline and
                // Linethrough bits of this value into font style flags.
                this.m_isFontDirty = true;
                this.AddModifier(MivoVia.eCSSProperty.Text_decoration, (int)value);
            }
        }

        ///<summary>
        /// Specifies the text alignment of the text within the control rectangle in the report item.
        /// </summary>
        public MivoVia.ddTextAlignTypes TextAlign {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Text_align];
                if (modifier != null) {
                    return (MivoVia.ddTextAlignTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.TextAlign;
                }
                return MivoVia.ddTextAlignTypes.Inherit;
            }

            set {
                // Alignment does not feed rebuildFontObject, so this setter does not mark the font
                // dirty.
                AddModifier(MivoVia.eCSSProperty.Text_align, (int)value);
            }
        }

        ///<summary>
        /// Specifies text alignment within the control rectangle in the report item when the text is spread
        /// out, which is determined by the <see cref="MivoVia.IStyleSheetRule.TextAlign"></see> property.
        /// </summary>
        public MivoVia.ddTextJustifyTypes TextJustify {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Text_justify];
                if (modifier != null) {
                    return (MivoVia.ddTextJustifyTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.TextJustify;
                }
                // As with Kinsoku, the fallback is Auto.
                return MivoVia.ddTextJustifyTypes.Auto;
            }

            set {
                this.AddModifier(MivoVia.eCSSProperty.Text_justify, (int)value);
            }
        }

        ///<summary>
        /// Gets or sets the foreground text color of the report item.
        /// </summary>
        public System.Drawing.Color ForeColor {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Color];
                if (modifier != null) {
                    return modifier.m_color;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.ForeColor;
                }
                // The default text color when neither this rule nor any ancestor sets one is
                // Black.
                return System.Drawing.Color.Black;
            }

            set {
                // Color.Empty removes the override so the color inherits again. The entry is also
                // removed from the declaration because the CSSText getter appends into the
                // existing declaration without resetting it, so a stale entry would otherwise stay
                // in the output.
                if (System.Drawing.Color.Empty == value) {
                    m_modifiersTable[(int)MivoVia.eCSSProperty.Color] = null;
                    if (null != m_declaration) {
                        m_declaration.Remove((int)MivoVia.eCSSProperty.Color);
                    }
                    ResetCachedData();
                } else {
                    var html = "";
                    // SystemColors.HotTrack is stored under the literal text "Hottrack". All other
                    // colors use the ToHtml text.
                    if (value == System.Drawing.SystemColors.HotTrack) { html = "Hottrack"; }
                    // This check only stops the ToHtml text from overwriting the "Hottrack" name
                    // set on the previous line.
                    if (html != "Hottrack") { html = value.ToHtml(); }
                    AddModifier(MivoVia.eCSSProperty.Color, value, html);
                }
            }
        }

        ///<summary>
        /// Specifies the font weight (bold) information of the report item
        /// </summary>
        public MivoVia.ddFontWeightTypes FontWeight {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Font_weight];
                if (modifier != null) {
                    return (MivoVia.ddFontWeightTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.FontWeight;
                }
                return MivoVia.ddFontWeightTypes.Inherit;
            }

            set {
                this.m_isFontDirty = true;
                this.AddModifier(MivoVia.eCSSProperty.Font_weight, (int)value);
            }
        }

        /// <summary>
        /// Specifies value specifies the font style (italics) information of the report item.
        /// </summary>
        public MivoVia.ddFontStyleTypes FontStyle {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Font_style];
                if (modifier != null) {
                    return (MivoVia.ddFontStyleTypes)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.FontStyle;
                }
                return MivoVia.ddFontStyleTypes.Inherit;
            }

            set {
                this.m_isFontDirty = true;
                this.AddModifier(MivoVia.eCSSProperty.Font_style, (int)value);
            }
        }

        /// <summary>
        /// Gets or sets font size values.
        /// </summary>
        /// <remarks>
        /// The size can only be set in combination with <see cref="FontUnit">font units</see>.
        /// </remarks>
        public float FontSize {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Font_size];
                if (modifier != null) {
                    return modifier.m_float;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.FontSize;
                }
                // Parsed with the invariant culture so a decimal point in the resource text reads
                // the same under any current culture.
                return float.Parse(GrapeCity.ActiveReports.AR.CSS.CSSResources.Default_FontSize, System.Globalization.CultureInfo.InvariantCulture);
            }

            set {
                this.m_isFontDirty = true;
                // FontUnit is read before the slot is replaced, so an unset slot keeps the unit it
                // inherits. For example, if the parent is in pixels, FontSize = 10 stores 10 with
                // the CSS unit for pixels.
                AddModifier(MivoVia.eCSSProperty.Font_size, value, CssValueConverter.GetCssUnit(FontUnit));
            }
        }

        /// <summary>
        /// Returns the unit of measurement for the size of the <see cref="Font">font</see> that this instance
        /// describes.
        /// </summary>
        public GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit FontUnit {
            get {
                // Reads the same slot as FontSize. Size and unit are always set and inherited
                // together.
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Font_size];
                if (modifier != null) {
                    return CssValueConverter.GetGraphicsUnit(modifier.m_unit);
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.FontUnit;
                }
                return GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit.Point;
            }

            set {
                m_isFontDirty = true;
                // The resolved size is kept and only the unit changes; no conversion takes place.
                // For example, 12 in points followed by FontUnit = Pixel gives 12 in pixels, so
                // the text renders at a different size.
                AddModifier(MivoVia.eCSSProperty.Font_size, this.FontSize, CssValueConverter.GetCssUnit(value));
            }
        }

        ///<summary>
        /// Specifies the font family information of the report item
        /// </summary>
        public string FontFamily {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Font_family];
                if (modifier != null) {
                    return modifier.m_string;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.FontFamily;
                }
                // An empty family makes rebuildFontObject fall back to a built-in family name.
                return string.Empty;
            }

            set {
                this.m_isFontDirty = true;
                this.AddModifier(MivoVia.eCSSProperty.Font_family, value);
            }
        }

        ///<summary>
        /// Specifies the font charcater set that is used for this instance.  This is actually a
        /// numeric value, but was converted to a string when it made its
        /// way through the CSS DOM parser.
        /// </summary>
        public string DdCharset {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Ddo_char_set];
                if (modifier != null) {
                    return modifier.m_string;
                }
                // With no override and no parent this is empty, so byte.TryParse fails in
                // rebuildFontObject and charset 1 is used.
                if (m_parentStyle == null) {
                    return string.Empty;
                }
                return m_parentStyle.DdCharset;
            }

            set {
                this.m_isFontDirty = true;
                this.AddModifier(MivoVia.eCSSProperty.Ddo_char_set, value);
            }
        }

        ///<summary>
        /// Specifies the vertical font style.
        /// </summary>
        public MivoVia.ddVerticalFontStyles DdVerticalFont {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Ddo_font_vertical];
                if (modifier != null) {
                    return (MivoVia.ddVerticalFontStyles)modifier.IntValue;
                }
                if (m_parentStyle != null) {
                    return m_parentStyle.DdVerticalFont;
                }
                return MivoVia.ddVerticalFontStyles.Inherit;
            }

            set {
                this.m_isFontDirty = true;
                this.AddModifier(MivoVia.eCSSProperty.Ddo_font_vertical, (int)value);
            }
        }

        /// <summary>
        /// Accesses the underlying css information - allows iterating the css properties.
        /// </summary>
        public MivoVia.CSSDeclaration Declaration {
            get => m_declaration;
        }

        ///<summary>
        /// Gets or sets the class name that is associated with the rule.
        /// </summary>
        /// <remarks>
        /// If there is a stylesheet, which has a rule with the specified class name,
        /// then the style will inherit from the other rule.
        /// </remarks>
        public string ClassName {
            get {
                // Returns the parent rule's class name rather than a name stored on this rule;
                // with no parent it reports "Normal".
                if (null != m_parentStyle) {
                    return this.m_parentStyle.ClassName;
                }
                return "Normal";
            }

            set {
                // An empty name, or a name that has no rule in the stylesheet, falls back to the
                // "Normal" rule. If "Normal" is also missing, m_parentStyle ends up null and
                // getters use their defaults.
                if (string.Empty == value) {
                    m_parentStyle = this.m_parentStyleSheet.GetRuleByClassName("Normal");
                } else {
                    this.m_parentStyle = this.m_parentStyleSheet.GetRuleByClassName(value);
                    if (null == this.m_parentStyle) {
                        this.m_parentStyle = this.m_parentStyleSheet.GetRuleByClassName("Normal");
                    }
                }
                ResetCachedData();
                this.m_isFontDirty = true;
            }
        }

        ///<summary>
        /// Gets or sets the background color.
        /// </summary>
        public System.Drawing.Color BackColor {
            get {
                var modifier = this.m_modifiersTable[(int)MivoVia.eCSSProperty.Background_color];
                if (modifier != null) return modifier.m_color;
                // The default background when nothing in the chain sets one is Transparent.
                if (m_parentStyle == null) return System.Drawing.Color.Transparent;
                return m_parentStyle.BackColor;
            }

            set {
                // Transparent is handled like Empty: the override is removed rather than stored.
                // For example, setting Transparent on a rule whose parent has a red background
                // makes BackColor return red.
                if (System.Drawing.Color.Empty == value || System.Drawing.Color.Transparent == value) {
                    if (null != m_declaration) {
                        m_declaration.Remove((int)MivoVia.eCSSProperty.Background_color);
                    }
                    m_modifiersTable[(int)MivoVia.eCSSProperty.Background_color] = null;
                    ResetCachedData();
                } else {
                    var html = "";
                    if (value == System.Drawing.SystemColors.HotTrack) { html = "Hottrack"; }
                    if (html != "Hottrack") { html = value.ToHtml(); }
                    AddModifier(MivoVia.eCSSProperty.Background_color, value, html);
                }
            }
        }

        /// <summary>
        /// gets or sets the parent style sheet rule - the rule that acts at the "normal" class
        /// </summary>
        public MivoVia.IStyleSheetRule ParentStyleSheetRule {
            get {
                return m_parentStyle;
            }
            set {
                // Replacing the parent keeps this rule's own slots but can change every inherited
                // value. For that reason the font and the cached text are both invalidated.
                m_parentStyle = value;
                m_isFontDirty = true;
                ResetCachedData();
            }
        }

        ///<summary>
        /// Gets or sets the string representation of the CSS specification.
        /// </summary>
        /// <value>The CSS text.</value>
        public string CSSText {
            get {
                // The cached text stays valid until a setter calls ResetCachedData.
                if (_cachedCssValue != null) {
                    return _cachedCssValue;
                }
                
                // The declaration is created on first use. Later reads reuse it and append values
                // into it.
                if (null == m_declaration) {
                    m_declaration = new MivoVia.CSSDeclaration();
                    m_declaration.Reset();
                }
                // Slots are walked in eCSSProperty order. Null slots are skipped, and so are
                // properties that have no case below, so only recognized overrides are written.
                for (var index = 0; index < this.m_modifiersTable.Count; index++) {
                    var property = (MivoVia.eCSSProperty)index;
                    var modifier = m_modifiersTable[index];
                    if (null != modifier) {
                        switch (property) {
                            case MivoVia.eCSSProperty.Background_color:
                                // Colors carry both the Color value and the stored text, such as
                                // "Hottrack" or the ToHtml form.
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(MivoVia.eCSSUnit.Color_Hex, modifier.m_color, modifier.m_string));
                                break;
                            case MivoVia.eCSSProperty.Font_family:
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(modifier.m_string, MivoVia.eCSSUnit.String));
                                break;
                            case MivoVia.eCSSProperty.Font_size:
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(modifier.m_float, modifier.m_unit));
                                break;
                            case MivoVia.eCSSProperty.Font_style:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromFontStyle((MivoVia.ddFontStyleTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Font_weight:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromFontWeight((MivoVia.ddFontWeightTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Ddo_font_vertical:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromFontVertical((MivoVia.ddVerticalFontStyles)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Color:
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(MivoVia.eCSSUnit.Color_Hex, modifier.m_color, modifier.m_string));
                                break;
                            case MivoVia.eCSSProperty.Text_align:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromTextAlign((MivoVia.ddTextAlignTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Text_justify:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromTextJustify((MivoVia.ddTextJustifyTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Text_decoration:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromTextDecoration((MivoVia.ddTextDecorationTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Vertical_align:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromVerticalAlign((MivoVia.ddVerticalAlignTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.White_space:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromWhiteSpace((MivoVia.ddWhiteSpaceTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Ddo_char_set:
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(modifier.m_string, MivoVia.eCSSUnit.String));
                                break;
                            case MivoVia.eCSSProperty.Text_shrink_to_fit:
                                // Shrink-to-fit, like kinsoku below, is written as a raw
                                // enumerated int rather than through a named-value converter.
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(modifier.IntValue, MivoVia.eCSSUnit.Enumerated));
                                break;
                            case MivoVia.eCSSProperty.Text_wrap_mode:
                                m_declaration.AppendValue(property, CssValueConverter.CSSValueFromWrapMode((MivoVia.ddWrapModeTypes)modifier.IntValue));
                                break;
                            case MivoVia.eCSSProperty.Text_enable_kinsoku:
                                m_declaration.AppendValue(property, new MivoVia.CSSValue(modifier.IntValue, MivoVia.eCSSUnit.Enumerated));
                                break;
                        }
                    }
                }
                // The string is stored in the cache and returned, so repeated reads skip the loop
                // until a property changes.
                return _cachedCssValue = m_declaration.ToString();
            }

            set {
                // Assigning text replaces every override. Any property missing from the new text
                // reverts to inheriting from the parent.
                this.m_isFontDirty = true;
                if (null == m_declaration) {
                    m_declaration = new MivoVia.CSSDeclaration();
                }
                ResetCachedData();
                // The declaration is reset and all slots cleared before parsing, so values from
                // earlier text cannot leak into the result.
                this.m_declaration.Reset();
                for (var index = 0; index < this.m_modifiersTable.Count; index++) {
                    this.m_modifiersTable[index] = null;
                }
                var parser = new CssValueParser();
                parser.ParseDeclarationBlock(value, this.m_declaration);
                // m_alOrder lists the property ids the parser put into the declaration. Each one
                // is replayed into the slot table through AddModifier.
                var order = this.m_declaration.m_alOrder;
                for (var i = 0; i < order.Count; i++) {
                    var property = (MivoVia.eCSSProperty)order[i];
                    switch (property) {
                        case MivoVia.eCSSProperty.Background_color:
                            var backValue = m_declaration.GetValue(property);
                            var backColor = CssValueConverter.BackColorFromCSSValue(backValue);
                            // A value that converts to Transparent is stored with the text
                            // "Transparent". Unlike the BackColor setter, parsing keeps it as an
                            // explicit override.
                            AddModifier(property, backColor, backColor == System.Drawing.Color.Transparent ? "Transparent" : backValue.GetStringValue());
                            break;
                        case MivoVia.eCSSProperty.Font_family:
                            AddModifier(property, CssValueConverter.FontFamilyFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Font_size:
                            // Both converters receive m_parentStyle, so the stored size and unit
                            // depend on the parent in effect when the text is assigned. Assigning
                            // the same text under another parent can store different values.
                            AddModifier(property, CssValueConverter.FontSizeFromCSSValue(m_declaration.GetValue(property), m_parentStyle), CssValueConverter.FontUnitFromCSSValue(m_declaration.GetValue(property), m_parentStyle));
                            break;
                        case MivoVia.eCSSProperty.Font_style:
                            AddModifier(property, (int)CssValueConverter.FontStyleFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Font_weight:
                            AddModifier(property, (int)CssValueConverter.FontWeightFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Ddo_font_vertical:
                            AddModifier(property, (int)CssValueConverter.FontVerticalFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Color:
                            var foreValue = m_declaration.GetValue(property);
                            AddModifier(property, CssValueConverter.ForeColorFromCSSValue(foreValue), foreValue.GetStringValue());
                            break;
                        case MivoVia.eCSSProperty.Text_align:
                            AddModifier(property, (int)CssValueConverter.TextAlignFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Text_justify:
                            AddModifier(property, (int)CssValueConverter.TextJustifyFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Text_decoration:
                            AddModifier(property, (int)CssValueConverter.TextDecorationFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Vertical_align:
                            AddModifier(property, (int)CssValueConverter.VerticalAlignFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.White_space:
                            AddModifier(property, (int)CssValueConverter.WhiteSpaceFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Ddo_char_set:
                            AddModifier(property, m_declaration.GetValue(property).GetStringValue());
                            break;
                        case MivoVia.eCSSProperty.Text_shrink_to_fit:
                            // Shrink-to-fit, like kinsoku below, is read back as the declaration's
                            // raw int value.
                            AddModifier(property, m_declaration.GetValue(property).GetIntValue());
                            break;
                        case MivoVia.eCSSProperty.Text_wrap_mode:
                            AddModifier(property, (int)CssValueConverter.WrapModeFromCSSValue(m_declaration.GetValue(property)));
                            break;
                        case MivoVia.eCSSProperty.Text_enable_kinsoku:
                            AddModifier(property, m_declaration.GetValue(property).GetIntValue());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// gets or sets the parent stylesheet containing this instance
        /// </summary>
        public MivoVia.StyleSheet ParentStyleSheet {
            get {
                return m_parentStyleSheet;
            }

            set {
                m_parentStyleSheet = value;
                ResetCachedData();
            }
        }
        #endregion

        private void rebuildFontObject() {
            // Every input is read through the public getters, so inherited and default values are
            // applied exactly as the properties would report them.
            string text = FontFamily;
            float emSize;
            try {
                // A failure while resolving the size, for example from a parent's getter, falls
                // back to the resource default size. That fallback parse is outside the try.
                emSize = FontSize;
            } catch (System.Exception) {
                emSize = float.Parse(GrapeCity.ActiveReports.AR.CSS.CSSResources.Default_FontSize, System.Globalization.CultureInfo.InvariantCulture);
            }
            GrapeCity.ActiveReports.Document.Drawing.FontStyle style = GrapeCity.ActiveReports.Document.Drawing.FontStyle.Regular;
            MivoVia.ddFontStyleTypes fontStyle = this.FontStyle;
            MivoVia.ddTextDecorationTypes decoration = this.TextDecoration;
            // Only the Italic value adds the italic flag; every other font style builds an upright
            // font.
            if (MivoVia.ddFontStyleTypes.Italic == fontStyle) {
                style |= GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic;
            }

            // Text decoration is tested as bit flags, so one value can add both strikeout and
            // underline.
            if (((int)MivoVia.ddTextDecorationTypes.Linethrough & (int)decoration) != 0) {
                style |= GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout;
            }

            if (((int)MivoVia.ddTextDecorationTypes.Underline & (int)decoration) != 0) {
                style |= GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline;
            }

            var ddFontWeight = this.FontWeight;
            // Bold and Bolder map to bold, while Lighter and Normal stay regular. Any other value
            // counts as a numeric weight: 600 stays regular, while 700 and 900 become bold.
            switch (ddFontWeight) {
                case MivoVia.ddFontWeightTypes.Bold:
                    style |= GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold;
                    break;
                case MivoVia.ddFontWeightTypes.Bolder:
                    style |= GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold;
                    break;
                case MivoVia.ddFontWeightTypes.Lighter:
                    break;
                case MivoVia.ddFontWeightTypes.Normal:
                    break;
                default:
                    if ((int)ddFontWeight >= 700) {
                        style |= GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold;
                    }
                    break;
            }
            string charset = DdCharset;
            byte gdiCharSet;
            // The charset text must parse as a byte from 0 to 255. Empty, non-numeric or larger
            // values such as "300" fall back to charset 1.
            if (!byte.TryParse(charset, out gdiCharSet)) {
                gdiCharSet = 1;// DefaultCharSet;
            }
            // The flag is cleared before construction. Each path below assigns m_font, so the
            // cache is never left null once this point is reached.
            this.m_isFontDirty = false;
            // Only the first entry of a comma list is used: "'Arial', sans-serif" gives "'Arial'",
            // and the trim below turns that into "Arial".
            var families = text.Split(new char[]
                {
                    ','
                });
            if (families.Length > 0) {
                text = families[0];
            }

            //font-family should be wrapped with single / double quotation marks. See http://www.w3.org/TR/CSS1
            //Trim quotation marks.
            text = text.Trim(new char[]
                {
                    '\'',
                    '"',
                    ' '
                });

            // An empty or quote-only family is replaced with "Microsoft Sans Serif" before the
            // font is constructed.
            if (string.IsNullOrEmpty(text)) {
                text = "Microsoft Sans Serif";
            }
            try {
                // If construction throws, the resource default family is tried with the same size,
                // style and unit and charset 1. If that also throws, a fixed 8.25 "Microsoft Sans
                // Serif" font is built that ignores the resolved style and unit.
                m_font = new GrapeCity.ActiveReports.Document.Drawing.Font(text, emSize, style, FontUnit, gdiCharSet, false);
            } catch (System.Exception) {
                try {
                    m_font = new GrapeCity.ActiveReports.Document.Drawing.Font(GrapeCity.ActiveReports.AR.CSS.CSSResources.Default_FontFamily, emSize, style, FontUnit, 1, false);
                } catch (System.Exception) {
                    m_font = new GrapeCity.ActiveReports.Document.Drawing.Font("Microsoft Sans Serif", 8.25f);
                }
            }
        }
    }

    /// <summary>
    /// Holds one slot of the override table. Each property fills only the fields it uses: color and
    /// text for colors, IntValue for enums, size and unit for the font size, and text for family
    /// and charset. The other fields keep their defaults.
    /// </summary>
    internal sealed class StyleValue {
        public System.Drawing.Color m_color;
        public int IntValue;
        public float m_float;
        public string m_string;
        public MivoVia.eCSSUnit m_unit;

        public StyleValue() {
        }

        /// <summary>
        /// Used by the string overload of AddModifier, which only calls it for non-empty text.
        /// </summary>
        public StyleValue(string text) {
            this.m_string = text;
        }
    }
}
