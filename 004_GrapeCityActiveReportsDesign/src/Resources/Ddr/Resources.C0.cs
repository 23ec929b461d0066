/*
 * Returns localized strings through static read-only properties, most of them in pairs keyed
 * PropertyX and PropertyXDescription, such as PropertyHeight and PropertyHeightDescription. Each
 * getter passes its own literal key and the class's resourceCulture to the shared ResourceManager
 * and returns what GetString hands back. The members keep no state of their own, so they can be
 * read in any order and from any caller in the assembly. Culture resolution, fallback and any
 * caching all happen inside the ResourceManager. The members are laid out in alphabetical order of
 * their keys, ignoring letter case.
 */
namespace GrapeCity.ActiveReports.Design.Resources.Ddr {
    internal partial class Resources {
        
        /// <summary>
        /// The key is the literal text "PropertyHeadingLevelDescription", not a nameof expression.
        /// Renaming this property leaves the lookup unchanged, while editing the quoted string
        /// points it at a different resource entry.
        /// </summary>
        internal static string PropertyHeadingLevelDescription {
            get {
                // Nothing is cached here, so every read calls GetString again. When
                // resourceCulture is null, the manager resolves the culture at the moment of the
                // call. A thread whose CurrentUICulture changes between two reads can therefore
                // get two different texts.
                return ResourceManager.GetString("PropertyHeadingLevelDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The height caption is paired with PropertyHeightDescription directly below it. In this
        /// pair the description key is the caption key followed by the word Description, which is
        /// the pattern most members here follow.
        /// </summary>
        internal static string PropertyHeight {
            get {
                // Worked fallback: with resourceCulture null and the UI culture set to de-AT, the
                // manager looks for "PropertyHeight" in the de-AT resources, then in de, then in
                // the neutral resources. It returns the first match it finds.
                return ResourceManager.GetString("PropertyHeight", resourceCulture);
            }
        }
        
        internal static string PropertyHeightDescription {
            get {
                // When no culture in that chain has an entry named "PropertyHeightDescription",
                // the neutral resources included, GetString returns null rather than throwing. A
                // caller that concatenates the result into a larger string gets an empty segment,
                // because C# treats a null string operand as empty.
                return ResourceManager.GetString("PropertyHeightDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PropertyHidden sorts ahead of PropertyHtml because, after the shared "PropertyH" prefix,
        /// i precedes t.
        /// </summary>
        internal static string PropertyHidden {
            get {
                // GetString throws InvalidOperationException if the entry under "PropertyHidden"
                // exists but holds a non-string object, so this key must be stored as text in the
                // resources.
                return ResourceManager.GetString("PropertyHidden", resourceCulture);
            }
        }
        
        internal static string PropertyHiddenDescription {
            get {
                // If the manager can locate no resource set at all for the requested culture
                // chain, the neutral one included, GetString throws
                // MissingManifestResourceException instead of returning null. In that case this
                // read fails with an exception rather than yielding empty text.
                return ResourceManager.GetString("PropertyHiddenDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The property is static and has only a getter. Callers read PropertyHtml without an
        /// instance, and the text can change only through the resource entry itself or through the
        /// culture the manager resolves.
        /// </summary>
        internal static string PropertyHtml {
            get {
                return ResourceManager.GetString("PropertyHtml", resourceCulture);
            }
        }
        
        /// <summary>
        /// The caption key is a prefix of this description key, so under the case-insensitive
        /// ordering the description follows PropertyHtml immediately.
        /// </summary>
        internal static string PropertyHtmlDescription {
            get {
                return ResourceManager.GetString("PropertyHtmlDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the first of four image captions, ordered ApplyExifOrientation, HorizontalAlign,
        /// Value, VerticalAlign. Value comes before VerticalAlign because a precedes e in the
        /// second letter.
        /// </summary>
        internal static string PropertyImageApplyExifOrientation {
            get {
                return ResourceManager.GetString("PropertyImageApplyExifOrientation", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key matches the member name character for character. The two stay aligned only while
        /// both are edited together, since the compiler does not link them.
        /// </summary>
        internal static string PropertyImageApplyExifOrientationDescription {
            get {
                return ResourceManager.GetString("PropertyImageApplyExifOrientationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lookups are by string, so a misspelled key here would compile without complaint and show
        /// up only at run time, as a null text from GetString.
        /// </summary>
        internal static string PropertyImageHorizontalAlign {
            get {
                return ResourceManager.GetString("PropertyImageHorizontalAlign", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the description counterpart of PropertyImageHorizontalAlign, read through the
        /// same manager and culture as every other member, so both texts come from the same
        /// culture's resources whenever both entries exist there.
        /// </summary>
        internal static string PropertyImageHorizontalAlignDescription {
            get {
                return ResourceManager.GetString("PropertyImageHorizontalAlignDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Under the case-insensitive order, "PropertyImageValue" sits between HorizontalAlign and
        /// VerticalAlign, with h &lt; v and then a &lt; e deciding the two boundaries.
        /// </summary>
        internal static string PropertyImageValue {
            get {
                return ResourceManager.GetString("PropertyImageValue", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text is fetched on demand. A resource entry edited and rebuilt into the assembly is
        /// picked up without any change to this getter.
        /// </summary>
        internal static string PropertyImageValueDescription {
            get {
                return ResourceManager.GetString("PropertyImageValueDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last image caption. VerticalAlign follows Value because the comparison
        /// reaches the second letter, where e comes after a.
        /// </summary>
        internal static string PropertyImageVerticalAlign {
            get {
                return ResourceManager.GetString("PropertyImageVerticalAlign", resourceCulture);
            }
        }
        
        /// <summary>
        /// A null return here means the entry is absent in every culture the manager tried. The
        /// getter adds no default text of its own.
        /// </summary>
        internal static string PropertyImageVerticalAlignDescription {
            get {
                return ResourceManager.GetString("PropertyImageVerticalAlignDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This opens the group of twelve input captions, from Checked through Value, each followed
        /// by its description. Checked precedes CheckSize because, with case ignored after the
        /// shared "InputCheck" prefix, e comes before s.
        /// </summary>
        internal static string PropertyInputChecked {
            get {
                // The argument passed to GetString is exactly "PropertyInputChecked", with the
                // same casing the resource entry must use unless the manager is set to ignore
                // case.
                return ResourceManager.GetString("PropertyInputChecked", resourceCulture);
            }
        }
        
        internal static string PropertyInputCheckedDescription {
            get {
                return ResourceManager.GetString("PropertyInputCheckedDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The capital S in CheckSize shows that the ordering ignores case. A plain ordinal
        /// comparison would put "PropertyInputCheckSize" before "PropertyInputChecked", because
        /// uppercase letters have lower code points than lowercase ones.
        /// </summary>
        internal static string PropertyInputCheckSize {
            get {
                return ResourceManager.GetString("PropertyInputCheckSize", resourceCulture);
            }
        }
        
        /// <summary>
        /// This description key is the CheckSize caption key plus Description, so it sits directly
        /// after its caption in the listing.
        /// </summary>
        internal static string PropertyInputCheckSizeDescription {
            get {
                return ResourceManager.GetString("PropertyInputCheckSizeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// FieldName follows the two Check entries because f sorts after c once the "PropertyInput"
        /// prefix is passed.
        /// </summary>
        internal static string PropertyInputFieldName {
            get {
                return ResourceManager.GetString("PropertyInputFieldName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this one forwards resourceCulture unchanged. Setting that field
        /// to a specific culture makes this text ignore the thread's UI culture.
        /// </summary>
        internal static string PropertyInputFieldNameDescription {
            get {
                return ResourceManager.GetString("PropertyInputFieldNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// MaxLength precedes Multiline because, after the shared M, a comes before u.
        /// </summary>
        internal static string PropertyInputMaxLength {
            get {
                return ResourceManager.GetString("PropertyInputMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned value is a plain string. It carries no culture information, so callers
        /// cannot tell from the text alone which culture in the fallback chain supplied it.
        /// </summary>
        internal static string PropertyInputMaxLengthDescription {
            get {
                return ResourceManager.GetString("PropertyInputMaxLengthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Multiline caption closes the M entries of the input group before Password begins.
        /// </summary>
        internal static string PropertyInputMultiline {
            get {
                return ResourceManager.GetString("PropertyInputMultiline", resourceCulture);
            }
        }
        
        /// <summary>
        /// This description key ends in "MultilineDescription"; the resource entry has to use the
        /// same lowercase l in line for the default case-sensitive match to succeed.
        /// </summary>
        internal static string PropertyInputMultilineDescription {
            get {
                return ResourceManager.GetString("PropertyInputMultilineDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Password caption is fetched like the others. The getter does not inspect or
        /// transform the text it returns.
        /// </summary>
        internal static string PropertyInputPassword {
            get {
                return ResourceManager.GetString("PropertyInputPassword", resourceCulture);
            }
        }
        
        /// <summary>
        /// The description text is returned as stored, without trimming or formatting, so any
        /// placeholders in the resource text are left for the caller to fill.
        /// </summary>
        internal static string PropertyInputPasswordDescription {
            get {
                return ResourceManager.GetString("PropertyInputPasswordDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Readonly precedes Required because, after the shared "Re", a comes before q.
        /// </summary>
        internal static string PropertyInputReadonly {
            get {
                return ResourceManager.GetString("PropertyInputReadonly", resourceCulture);
            }
        }
        
        internal static string PropertyInputReadonlyDescription {
            get {
                return ResourceManager.GetString("PropertyInputReadonlyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Required is followed by SpellCheck, keeping the input group in key order as it moves
        /// from R to S.
        /// </summary>
        internal static string PropertyInputRequired {
            get {
                return ResourceManager.GetString("PropertyInputRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// This lookup shares no state with the caption getter above it. Reading the description
        /// never requires reading the caption first.
        /// </summary>
        internal static string PropertyInputRequiredDescription {
            get {
                return ResourceManager.GetString("PropertyInputRequiredDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is written with a capital C in "SpellCheck"; with default case-sensitive
        /// matching, a resource entry spelled "Spellcheck" would not be found.
        /// </summary>
        internal static string PropertyInputSpellCheck {
            get {
                return ResourceManager.GetString("PropertyInputSpellCheck", resourceCulture);
            }
        }
        
        internal static string PropertyInputSpellCheckDescription {
            get {
                return ResourceManager.GetString("PropertyInputSpellCheckDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text precedes Type because, after the shared T, e comes before y.
        /// </summary>
        internal static string PropertyInputText {
            get {
                return ResourceManager.GetString("PropertyInputText", resourceCulture);
            }
        }
        
        internal static string PropertyInputTextDescription {
            get {
                return ResourceManager.GetString("PropertyInputTextDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This getter returns the text stored under "PropertyInputType" and does nothing else with
        /// it.
        /// </summary>
        internal static string PropertyInputType {
            get {
                return ResourceManager.GetString("PropertyInputType", resourceCulture);
            }
        }
        
        internal static string PropertyInputTypeDescription {
            get {
                return ResourceManager.GetString("PropertyInputTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last caption in the input group; its description below ends the group before
        /// KeepTogether starts the K entries.
        /// </summary>
        internal static string PropertyInputValue {
            get {
                return ResourceManager.GetString("PropertyInputValue", resourceCulture);
            }
        }
        
        internal static string PropertyInputValueDescription {
            get {
                return ResourceManager.GetString("PropertyInputValueDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// KeepTogether is the only K entry here and sits between the input group and the Label
        /// entries, in key order.
        /// </summary>
        internal static string PropertyKeepTogether {
            get {
                return ResourceManager.GetString("PropertyKeepTogether", resourceCulture);
            }
        }
        
        internal static string PropertyKeepTogetherDescription {
            get {
                return ResourceManager.GetString("PropertyKeepTogetherDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label, LabelDescription and LabelTextOrientationDescription share the Label stem. The D
        /// of Description precedes the T of TextOrientation, which gives this order.
        /// </summary>
        internal static string PropertyLabel {
            get {
                return ResourceManager.GetString("PropertyLabel", resourceCulture);
            }
        }
        
        internal static string PropertyLabelDescription {
            get {
                return ResourceManager.GetString("PropertyLabelDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key joins two words between Label and Description. The getter looks it up exactly
        /// as written, with no composition from other keys.
        /// </summary>
        internal static string PropertyLabelTextOrientationDescription {
            get {
                return ResourceManager.GetString("PropertyLabelTextOrientationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Language precedes LayoutDirection because, after "La", n comes before y.
        /// </summary>
        internal static string PropertyLanguage {
            get {
                return ResourceManager.GetString("PropertyLanguage", resourceCulture);
            }
        }
        
        internal static string PropertyLanguageDescription {
            get {
                return ResourceManager.GetString("PropertyLanguageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// LayoutDirection precedes LayoutPagesOrder because d comes before p after the shared
        /// "Layout".
        /// </summary>
        internal static string PropertyLayoutDirection {
            get {
                return ResourceManager.GetString("PropertyLayoutDirection", resourceCulture);
            }
        }
        
        internal static string PropertyLayoutDirectionDescription {
            get {
                return ResourceManager.GetString("PropertyLayoutDirectionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLayoutPagesOrder {
            get {
                return ResourceManager.GetString("PropertyLayoutPagesOrder", resourceCulture);
            }
        }
        
        internal static string PropertyLayoutPagesOrderDescription {
            get {
                return ResourceManager.GetString("PropertyLayoutPagesOrderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// LeadingChar sits between the Layout entries and Legend because, after "Le", a precedes
        /// g.
        /// </summary>
        internal static string PropertyLeadingChar {
            get {
                return ResourceManager.GetString("PropertyLeadingChar", resourceCulture);
            }
        }
        
        internal static string PropertyLeadingCharDescription {
            get {
                return ResourceManager.GetString("PropertyLeadingCharDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The order runs Legend, LegendDescription, Legends: with case ignored, the d of
        /// Description comes before the final s, so the singular description lands between the two
        /// captions.
        /// </summary>
        internal static string PropertyLegend {
            get {
                return ResourceManager.GetString("PropertyLegend", resourceCulture);
            }
        }
        
        internal static string PropertyLegendDescription {
            get {
                return ResourceManager.GetString("PropertyLegendDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The plural caption "PropertyLegends" is a separate key from "PropertyLegend". A lookup
        /// for one never returns the other's text.
        /// </summary>
        internal static string PropertyLegends {
            get {
                return ResourceManager.GetString("PropertyLegends", resourceCulture);
            }
        }
        
        internal static string PropertyLegendsDescription {
            get {
                return ResourceManager.GetString("PropertyLegendsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The text under "PropertyLevels" is returned by itself; this getter's result does not
        /// depend on any other member.
        /// </summary>
        internal static string PropertyLevels {
            get {
                return ResourceManager.GetString("PropertyLevels", resourceCulture);
            }
        }
        
        /// <summary>
        /// This opens the Line entries: Color, Height, PositionDescription, Spacing, Style, Width.
        /// Spacing comes before Style because p precedes t.
        /// </summary>
        internal static string PropertyLineColor {
            get {
                return ResourceManager.GetString("PropertyLineColor", resourceCulture);
            }
        }
        
        internal static string PropertyLineColorDescription {
            get {
                return ResourceManager.GetString("PropertyLineColorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// LineHeight is a distinct key from PropertyHeight above. The two texts can differ in each
        /// culture even though both mention height.
        /// </summary>
        internal static string PropertyLineHeight {
            get {
                return ResourceManager.GetString("PropertyLineHeight", resourceCulture);
            }
        }
        
        internal static string PropertyLineHeightDescription {
            get {
                return ResourceManager.GetString("PropertyLineHeightDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The entry is looked up under its full literal key, independent of which captions
        /// surround it in the listing.
        /// </summary>
        internal static string PropertyLinePositionDescription {
            get {
                return ResourceManager.GetString("PropertyLinePositionDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLineSpacing {
            get {
                return ResourceManager.GetString("PropertyLineSpacing", resourceCulture);
            }
        }
        
        internal static string PropertyLineSpacingDescription {
            get {
                return ResourceManager.GetString("PropertyLineSpacingDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// LineStyle follows LineSpacing in key order; both share the "LineS" prefix, so the third
        /// character decides.
        /// </summary>
        internal static string PropertyLineStyle {
            get {
                return ResourceManager.GetString("PropertyLineStyle", resourceCulture);
            }
        }
        
        internal static string PropertyLineStyleDescription {
            get {
                return ResourceManager.GetString("PropertyLineStyleDescription", resourceCulture);
            }
        }
        
        internal static string PropertyLineWidth {
            get {
                return ResourceManager.GetString("PropertyLineWidth", resourceCulture);
            }
        }
        
        internal static string PropertyLineWidthDescription {
            get {
                return ResourceManager.GetString("PropertyLineWidthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// LinkToChild follows LineWidth because, after "Lin", k comes after e.
        /// </summary>
        internal static string PropertyLinkToChild {
            get {
                return ResourceManager.GetString("PropertyLinkToChild", resourceCulture);
            }
        }
        
        internal static string PropertyLinkToChildDescription {
            get {
                return ResourceManager.GetString("PropertyLinkToChildDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Location follows LinkToChild because o comes after i in the second letter.
        /// </summary>
        internal static string PropertyLocation {
            get {
                return ResourceManager.GetString("PropertyLocation", resourceCulture);
            }
        }
        
        internal static string PropertyLocationDescription {
            get {
                return ResourceManager.GetString("PropertyLocationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// MailMerge begins the M entries ahead of the Margin group because i precedes r after
        /// "Ma".
        /// </summary>
        internal static string PropertyMailMerge {
            get {
                return ResourceManager.GetString("PropertyMailMerge", resourceCulture);
            }
        }
        
        internal static string PropertyMailMergeDescription {
            get {
                return ResourceManager.GetString("PropertyMailMergeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Margin captions run Bottom, Left, Right, the plural Margins, then Top. Margins comes
        /// before MarginTop because, ignoring case, s precedes t.
        /// </summary>
        internal static string PropertyMarginBottom {
            get {
                return ResourceManager.GetString("PropertyMarginBottom", resourceCulture);
            }
        }
        
        internal static string PropertyMarginBottomDescription {
            get {
                return ResourceManager.GetString("PropertyMarginBottomDescription", resourceCulture);
            }
        }
        
        internal static string PropertyMarginLeft {
            get {
                return ResourceManager.GetString("PropertyMarginLeft", resourceCulture);
            }
        }
        
        internal static string PropertyMarginLeftDescription {
            get {
                return ResourceManager.GetString("PropertyMarginLeftDescription", resourceCulture);
            }
        }
        
        internal static string PropertyMarginRight {
            get {
                return ResourceManager.GetString("PropertyMarginRight", resourceCulture);
            }
        }
        
        internal static string PropertyMarginRightDescription {
            get {
                return ResourceManager.GetString("PropertyMarginRightDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The plural key "PropertyMargins" is separate from the four side keys. Each side's text
        /// is fetched under its own name rather than derived from this one.
        /// </summary>
        internal static string PropertyMargins {
            get {
                return ResourceManager.GetString("PropertyMargins", resourceCulture);
            }
        }
        
        internal static string PropertyMarginsDescription {
            get {
                return ResourceManager.GetString("PropertyMarginsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// With case ignored, MarginTop follows Margins; under an ordinal comparison the capital T
        /// would sort ahead of the lowercase s instead.
        /// </summary>
        internal static string PropertyMarginTop {
            get {
                return ResourceManager.GetString("PropertyMarginTop", resourceCulture);
            }
        }
        
        internal static string PropertyMarginTopDescription {
            get {
                return ResourceManager.GetString("PropertyMarginTopDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// MaxLevel follows the Margin group because r precedes x after "Ma".
        /// </summary>
        internal static string PropertyMaxLevel {
            get {
                return ResourceManager.GetString("PropertyMaxLevel", resourceCulture);
            }
        }
        
        internal static string PropertyMaxLevelDescription {
            get {
                return ResourceManager.GetString("PropertyMaxLevelDescription", resourceCulture);
            }
        }
        
        internal static string PropertyMergeTransactions {
            get {
                return ResourceManager.GetString("PropertyMergeTransactions", resourceCulture);
            }
        }
        
        internal static string PropertyMergeTransactionsDescription {
            get {
                return ResourceManager.GetString("PropertyMergeTransactionsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The caption key writes MimeType in mixed case. The description key below spells MIME in
        /// capitals, so the two keys differ in more than the Description suffix.
        /// </summary>
        internal static string PropertyMimeType {
            get {
                return ResourceManager.GetString("PropertyMimeType", resourceCulture);
            }
        }
        
        /// <summary>
        /// ResourceManager matches names case-sensitively unless its IgnoreCase flag is set. This
        /// key must therefore match the resource entry's capital MIME exactly, independent of how
        /// PropertyMimeType is cased.
        /// </summary>
        internal static string PropertyMIMETypeDescription {
            get {
                return ResourceManager.GetString("PropertyMIMETypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// MinCondenseRate follows the MIME pair because, ignoring case, "mime" precedes "minc" at
        /// the third letter.
        /// </summary>
        internal static string PropertyMinCondenseRate {
            get {
                return ResourceManager.GetString("PropertyMinCondenseRate", resourceCulture);
            }
        }
        
        internal static string PropertyMinCondenseRateDescription {
            get {
                return ResourceManager.GetString("PropertyMinCondenseRateDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PropertyName begins the N entries. Its text and PropertyNameDescription's text are
        /// fetched separately and can come from different cultures in the fallback chain.
        /// </summary>
        internal static string PropertyName {
            get {
                return ResourceManager.GetString("PropertyName", resourceCulture);
            }
        }
        
        internal static string PropertyNameDescription {
            get {
                return ResourceManager.GetString("PropertyNameDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNewPage {
            get {
                return ResourceManager.GetString("PropertyNewPage", resourceCulture);
            }
        }
        
        internal static string PropertyNewPageDescription {
            get {
                return ResourceManager.GetString("PropertyNewPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNewSection {
            get {
                return ResourceManager.GetString("PropertyNewSection", resourceCulture);
            }
        }
        
        internal static string PropertyNewSectionDescription {
            get {
                return ResourceManager.GetString("PropertyNewSectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// NoDataText precedes NoRows because D comes before R after the shared "No".
        /// </summary>
        internal static string PropertyNoDataText {
            get {
                return ResourceManager.GetString("PropertyNoDataText", resourceCulture);
            }
        }
        
        internal static string PropertyNoDataTextDescription {
            get {
                return ResourceManager.GetString("PropertyNoDataTextDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNoRows {
            get {
                return ResourceManager.GetString("PropertyNoRows", resourceCulture);
            }
        }
        
        internal static string PropertyNoRowsDescription {
            get {
                return ResourceManager.GetString("PropertyNoRowsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// NumberingStyle precedes NumeralLanguage because, after "Num", b comes before e.
        /// </summary>
        internal static string PropertyNumberingStyle {
            get {
                return ResourceManager.GetString("PropertyNumberingStyle", resourceCulture);
            }
        }
        
        internal static string PropertyNumberingStyleDescription {
            get {
                return ResourceManager.GetString("PropertyNumberingStyleDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNumeralLanguage {
            get {
                return ResourceManager.GetString("PropertyNumeralLanguage", resourceCulture);
            }
        }
        
        internal static string PropertyNumeralLanguageDescription {
            get {
                return ResourceManager.GetString("PropertyNumeralLanguageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyNumeralVariant {
            get {
                return ResourceManager.GetString("PropertyNumeralVariant", resourceCulture);
            }
        }
        
        internal static string PropertyNumeralVariantDescription {
            get {
                return ResourceManager.GetString("PropertyNumeralVariantDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Offset, Opacity and OverflowName follow in key order, with f, p and v deciding at the
        /// second letter.
        /// </summary>
        internal static string PropertyOffset {
            get {
                return ResourceManager.GetString("PropertyOffset", resourceCulture);
            }
        }
        
        internal static string PropertyOffsetDescription {
            get {
                return ResourceManager.GetString("PropertyOffsetDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This returns whatever text is stored under "PropertyOpacity". The getter does not parse
        /// or validate it as a number.
        /// </summary>
        internal static string PropertyOpacity {
            get {
                return ResourceManager.GetString("PropertyOpacity", resourceCulture);
            }
        }
        
        internal static string PropertyOpacityDescription {
            get {
                return ResourceManager.GetString("PropertyOpacityDescription", resourceCulture);
            }
        }
        
        internal static string PropertyOverflowName {
            get {
                return ResourceManager.GetString("PropertyOverflowName", resourceCulture);
            }
        }
        
        internal static string PropertyOverflowNameDescription {
            get {
                return ResourceManager.GetString("PropertyOverflowNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This opens the Padding entries: the general caption, Bottom, the general description,
        /// Left, Right, Top.
        /// </summary>
        internal static string PropertyPadding {
            get {
                return ResourceManager.GetString("PropertyPadding", resourceCulture);
            }
        }
        
        internal static string PropertyPaddingBottom {
            get {
                return ResourceManager.GetString("PropertyPaddingBottom", resourceCulture);
            }
        }
        
        /// <summary>
        /// Because members follow key order, PropertyPaddingDescription sits between PaddingBottom
        /// and PaddingLeft rather than next to PropertyPadding. Where a member sits has no effect
        /// on its lookup.
        /// </summary>
        internal static string PropertyPaddingDescription {
            get {
                return ResourceManager.GetString("PropertyPaddingDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPaddingLeft {
            get {
                return ResourceManager.GetString("PropertyPaddingLeft", resourceCulture);
            }
        }
        
        internal static string PropertyPaddingRight {
            get {
                return ResourceManager.GetString("PropertyPaddingRight", resourceCulture);
            }
        }
        
        internal static string PropertyPaddingTop {
            get {
                return ResourceManager.GetString("PropertyPaddingTop", resourceCulture);
            }
        }
        
        /// <summary>
        /// The PageBreak keys run AtEnd, AtGroupEnd, AtGroupStart, AtStart, then the two Tablix
        /// descriptions. E precedes G, which precedes S, which precedes T after "PageBreakAt".
        /// </summary>
        internal static string PropertyPageBreakAtEnd {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtEnd", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupEnd {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupEnd", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupStart {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupStart", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtGroupStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtGroupStartDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtStart {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtStart", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtStartDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key carries the Tablix word between PageBreakAt and Description and is read under
        /// that exact name.
        /// </summary>
        internal static string PropertyPageBreakAtTablixEndDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtTablixEndDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageBreakAtTablixStartDescription {
            get {
                return ResourceManager.GetString("PropertyPageBreakAtTablixStartDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PageHeight follows the PageBreak entries because h comes after b in "PageH" versus
        /// "PageB".
        /// </summary>
        internal static string PropertyPageHeight {
            get {
                return ResourceManager.GetString("PropertyPageHeight", resourceCulture);
            }
        }
        
        internal static string PropertyPageName {
            get {
                return ResourceManager.GetString("PropertyPageName", resourceCulture);
            }
        }
        
        internal static string PropertyPageNameDescription {
            get {
                return ResourceManager.GetString("PropertyPageNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PageSize follows PageName because s comes after n after the shared "Page".
        /// </summary>
        internal static string PropertyPageSize {
            get {
                return ResourceManager.GetString("PropertyPageSize", resourceCulture);
            }
        }
        
        internal static string PropertyPageSizeDescription {
            get {
                return ResourceManager.GetString("PropertyPageSizeDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPageVisibilityDescription {
            get {
                return ResourceManager.GetString("PropertyPageVisibilityDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PageWidth follows PageVisibilityDescription because w comes after v.
        /// </summary>
        internal static string PropertyPageWidth {
            get {
                return ResourceManager.GetString("PropertyPageWidth", resourceCulture);
            }
        }
        
        /// <summary>
        /// Palette follows the Page entries because, after "Pa", l comes after g.
        /// </summary>
        internal static string PropertyPalette {
            get {
                return ResourceManager.GetString("PropertyPalette", resourceCulture);
            }
        }
        
        internal static string PropertyPaletteDescription {
            get {
                return ResourceManager.GetString("PropertyPaletteDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPaperOrientation {
            get {
                return ResourceManager.GetString("PropertyPaperOrientation", resourceCulture);
            }
        }
        
        internal static string PropertyPaperOrientationDescription {
            get {
                return ResourceManager.GetString("PropertyPaperOrientationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Parameters precedes Parent because, after "Par", a comes before e. PaperOrientation
        /// comes before both because p precedes r.
        /// </summary>
        internal static string PropertyParameters {
            get {
                return ResourceManager.GetString("PropertyParameters", resourceCulture);
            }
        }
        
        internal static string PropertyParametersDescription {
            get {
                return ResourceManager.GetString("PropertyParametersDescription", resourceCulture);
            }
        }
        
        internal static string PropertyParent {
            get {
                return ResourceManager.GetString("PropertyParent", resourceCulture);
            }
        }
        
        internal static string PropertyParentDescription {
            get {
                return ResourceManager.GetString("PropertyParentDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PointWidth starts the Po entries ahead of Position because i precedes s after "Po".
        /// </summary>
        internal static string PropertyPointWidth {
            get {
                return ResourceManager.GetString("PropertyPointWidth", resourceCulture);
            }
        }
        
        internal static string PropertyPointWidthDescription {
            get {
                return ResourceManager.GetString("PropertyPointWidthDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPosition {
            get {
                return ResourceManager.GetString("PropertyPosition", resourceCulture);
            }
        }
        
        internal static string PropertyPositionDescription {
            get {
                return ResourceManager.GetString("PropertyPositionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Footer caption precedes the Header caption because f comes before h after the shared
        /// "PreventOrphaned" prefix.
        /// </summary>
        internal static string PropertyPreventOrphanedFooter {
            get {
                return ResourceManager.GetString("PropertyPreventOrphanedFooter", resourceCulture);
            }
        }
        
        internal static string PropertyPreventOrphanedFooterDescription {
            get {
                return ResourceManager.GetString("PropertyPreventOrphanedFooterDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPreventOrphanedHeader {
            get {
                return ResourceManager.GetString("PropertyPreventOrphanedHeader", resourceCulture);
            }
        }
        
        internal static string PropertyPreventOrphanedHeaderDescription {
            get {
                return ResourceManager.GetString("PropertyPreventOrphanedHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// PreviewPages follows the PreventOrphaned pair because, after "Prev", i comes after e.
        /// </summary>
        internal static string PropertyPreviewPages {
            get {
                return ResourceManager.GetString("PropertyPreviewPages", resourceCulture);
            }
        }
        
        internal static string PropertyPreviewPagesDescription {
            get {
                return ResourceManager.GetString("PropertyPreviewPagesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Print entries run AtBottom, OnFirstPage, OnLastPage. A precedes O, and after "On"
        /// the letter F precedes L.
        /// </summary>
        internal static string PropertyPrintAtBottom {
            get {
                return ResourceManager.GetString("PropertyPrintAtBottom", resourceCulture);
            }
        }
        
        internal static string PropertyPrintAtBottomDescription {
            get {
                return ResourceManager.GetString("PropertyPrintAtBottomDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnFirstPage {
            get {
                return ResourceManager.GetString("PropertyPrintOnFirstPage", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnFirstPageDescription {
            get {
                return ResourceManager.GetString("PropertyPrintOnFirstPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnLastPage {
            get {
                return ResourceManager.GetString("PropertyPrintOnLastPage", resourceCulture);
            }
        }
        
        internal static string PropertyPrintOnLastPageDescription {
            get {
                return ResourceManager.GetString("PropertyPrintOnLastPageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Radial sorts ahead of every Repeat entry because a precedes e in the second letter.
        /// </summary>
        internal static string PropertyRadial {
            get {
                return ResourceManager.GetString("PropertyRadial", resourceCulture);
            }
        }
        
        internal static string PropertyRadialDescription {
            get {
                return ResourceManager.GetString("PropertyRadialDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This opens the Repeat group: AsBlankRow, BlankRows, ColumnHeaders, FooterOnNewPage,
        /// HeaderOnNewPage, OnNewPage, RowHeaders, ToFill, With.
        /// </summary>
        internal static string PropertyRepeatAsBlankRow {
            get {
                return ResourceManager.GetString("PropertyRepeatAsBlankRow", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatAsBlankRowDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatAsBlankRowDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatBlankRows {
            get {
                return ResourceManager.GetString("PropertyRepeatBlankRows", resourceCulture);
            }
        }
        
        /// <summary>
        /// The caption key is PropertyRepeatBlankRows, but this description key inserts Table
        /// before Description. Code that builds a description key by appending Description to a
        /// caption key would look up a different name than the one this member uses.
        /// </summary>
        internal static string PropertyRepeatBlankRowsTableDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatBlankRowsTableDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatColumnHeaders {
            get {
                return ResourceManager.GetString("PropertyRepeatColumnHeaders", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatColumnHeadersDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatColumnHeadersDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// FooterOnNewPage and HeaderOnNewPage are separate keys that differ only in their first
        /// word. Each resolves independently in the fallback chain.
        /// </summary>
        internal static string PropertyRepeatFooterOnNewPage {
            get {
                return ResourceManager.GetString("PropertyRepeatFooterOnNewPage", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatFooterOnNewPageDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatFooterOnNewPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatHeaderOnNewPage {
            get {
                return ResourceManager.GetString("PropertyRepeatHeaderOnNewPage", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatHeaderOnNewPageDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatHeaderOnNewPageDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// RepeatOnNewPage sits after the Footer and Header variants because o follows f and h
        /// after "Repeat".
        /// </summary>
        internal static string PropertyRepeatOnNewPage {
            get {
                return ResourceManager.GetString("PropertyRepeatOnNewPage", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatOnNewPageDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatOnNewPageDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatRowHeaders {
            get {
                return ResourceManager.GetString("PropertyRepeatRowHeaders", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatRowHeadersDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatRowHeadersDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This description key includes ToFill and Tablix. It sorts between RowHeaders and With
        /// because t falls between r and w.
        /// </summary>
        internal static string PropertyRepeatToFillTablixDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatToFillTablixDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// RepeatWith is the last caption of the Repeat group; W is the highest starting letter
        /// among its entries.
        /// </summary>
        internal static string PropertyRepeatWith {
            get {
                return ResourceManager.GetString("PropertyRepeatWith", resourceCulture);
            }
        }
        
        internal static string PropertyRepeatWithDescription {
            get {
                return ResourceManager.GetString("PropertyRepeatWithDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This opens the Report entries: Name, Parameters, Parts, then two ReportSection
        /// descriptions. ReportParameters precedes ReportParts because a precedes t after "Par".
        /// </summary>
        internal static string PropertyReportName {
            get {
                return ResourceManager.GetString("PropertyReportName", resourceCulture);
            }
        }
        
        internal static string PropertyReportNameDescription {
            get {
                return ResourceManager.GetString("PropertyReportNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// "PropertyReportParameters" is a different key from "PropertyParameters" further up. Each
        /// returns its own text.
        /// </summary>
        internal static string PropertyReportParameters {
            get {
                return ResourceManager.GetString("PropertyReportParameters", resourceCulture);
            }
        }
        
        internal static string PropertyReportParametersDescription {
            get {
                return ResourceManager.GetString("PropertyReportParametersDescription", resourceCulture);
            }
        }
        
        internal static string PropertyReportParts {
            get {
                return ResourceManager.GetString("PropertyReportParts", resourceCulture);
            }
        }
        
        internal static string PropertyReportPartsDescription {
            get {
                return ResourceManager.GetString("PropertyReportPartsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two ReportSection descriptions follow the Parts pair because S comes after P.
        /// Margins precedes PageSize within them because m precedes p.
        /// </summary>
        internal static string PropertyReportSectionMarginsDescription {
            get {
                return ResourceManager.GetString("PropertyReportSectionMarginsDescription", resourceCulture);
            }
        }
        
        internal static string PropertyReportSectionPageSizeDescription {
            get {
                return ResourceManager.GetString("PropertyReportSectionPageSizeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// RoundingRadius precedes RowHeight because, after "Ro", u comes before w.
        /// </summary>
        internal static string PropertyRoundingRadius {
            get {
                return ResourceManager.GetString("PropertyRoundingRadius", resourceCulture);
            }
        }
        
        internal static string PropertyRoundingRadiusDescription {
            get {
                return ResourceManager.GetString("PropertyRoundingRadiusDescription", resourceCulture);
            }
        }
        
        internal static string PropertyRowHeight {
            get {
                return ResourceManager.GetString("PropertyRowHeight", resourceCulture);
            }
        }
        
        internal static string PropertyRowHeightDescription {
            get {
                return ResourceManager.GetString("PropertyRowHeightDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// RowsOrColumnsCount follows RowHeight because, ignoring case, s comes after h after
        /// "Row".
        /// </summary>
        internal static string PropertyRowsOrColumnsCount {
            get {
                return ResourceManager.GetString("PropertyRowsOrColumnsCount", resourceCulture);
            }
        }
        
        internal static string PropertyRowsOrColumnsCountDescription {
            get {
                return ResourceManager.GetString("PropertyRowsOrColumnsCountDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// RulerUnits follows the Row entries because u comes after o in the second letter.
        /// </summary>
        internal static string PropertyRulerUnits {
            get {
                return ResourceManager.GetString("PropertyRulerUnits", resourceCulture);
            }
        }
        
        internal static string PropertyRulerUnitsDescription {
            get {
                return ResourceManager.GetString("PropertyRulerUnitsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This opens the Series entries: Groupings, then LineColor, LineStyle and LineWidth with
        /// their descriptions. G precedes L after "Series".
        /// </summary>
        internal static string PropertySeriesGroupings {
            get {
                return ResourceManager.GetString("PropertySeriesGroupings", resourceCulture);
            }
        }
        
        internal static string PropertySeriesGroupingsDescription {
            get {
                return ResourceManager.GetString("PropertySeriesGroupingsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key carries the Series prefix and so is distinct from PropertyLineColor. The two
        /// captions are stored and translated separately.
        /// </summary>
        internal static string PropertySeriesLineColor {
            get {
                return ResourceManager.GetString("PropertySeriesLineColor", resourceCulture);
            }
        }
        
        internal static string PropertySeriesLineColorDescription {
            get {
                return ResourceManager.GetString("PropertySeriesLineColorDescription", resourceCulture);
            }
        }
        
        internal static string PropertySeriesLineStyle {
            get {
                return ResourceManager.GetString("PropertySeriesLineStyle", resourceCulture);
            }
        }
        
        internal static string PropertySeriesLineStyleDescription {
            get {
                return ResourceManager.GetString("PropertySeriesLineStyleDescription", resourceCulture);
            }
        }
        
        internal static string PropertySeriesLineWidth {
            get {
                return ResourceManager.GetString("PropertySeriesLineWidth", resourceCulture);
            }
        }
        
        internal static string PropertySeriesLineWidthDescription {
            get {
                return ResourceManager.GetString("PropertySeriesLineWidthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// ShadowOffset precedes ShapeStyle because, after "Sha", d comes before p.
        /// </summary>
        internal static string PropertyShadowOffset {
            get {
                return ResourceManager.GetString("PropertyShadowOffset", resourceCulture);
            }
        }
        
        internal static string PropertyShadowOffsetDescription {
            get {
                return ResourceManager.GetString("PropertyShadowOffsetDescription", resourceCulture);
            }
        }
        
        internal static string PropertyShapeStyle {
            get {
                return ResourceManager.GetString("PropertyShapeStyle", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last member in this part of the class. It returns the text under
        /// "PropertyShapeStyleDescription" by the same single GetString call as every member above
        /// it.
        /// </summary>
        internal static string PropertyShapeStyleDescription {
            get {
                return ResourceManager.GetString("PropertyShapeStyleDescription", resourceCulture);
            }
        }
    }
}
