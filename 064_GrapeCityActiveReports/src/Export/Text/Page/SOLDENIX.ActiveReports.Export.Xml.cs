/*
 * Provides settings for two export formats and the rendering extension that writes a report as
 * XML. The text export settings turn a font family and size into a character cell width and height
 * in twips (twentieths of a point) and copy them into the text renderer's settings. The XML
 * settings keep every value as a string in one name/value collection and fall back to fixed
 * defaults for absent keys. The renderer applies caller values over those defaults, opens the
 * primary stream, writes through a StreamWriter in the chosen encoding and cleans the streams up
 * before rethrowing if anything fails. The attributes and converters pull property-grid names,
 * descriptions and suggested values from resources and fixed lists.
 */
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Export.Xml;
using DDR = GrapeCity.ActiveReports.Export.Xml.DDR;
using GrapeCity.ActiveReports.Export.Xml.Internal;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Export.Xml.Text.Page;
using GrapeCity.Documents.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    /// <summary>
    /// Character cell size is kept in twips. Setting FontFamily or FontSize recomputes both width
    /// and height from font metrics. Setting CharWidth or CharHeight stores the size directly and
    /// blanks the family, which also tells the collection constructor not to recompute.
    /// </summary>
    public sealed class Settings : ISettings
    {
        /// <summary>
        /// The getter reports this in points, so the default of 120 twips reads back as 120 / 20 =
        /// 6.
        /// </summary>
        private int _charWidth { get; set; } = 120;

        /// <summary>
        /// The default of 257 twips reads back as 257 / 20 = 12.85 points. Neither default is
        /// derived from the default font fields; it is replaced only once a setter or the
        /// collection constructor recomputes it.
        /// </summary>
        private int _charHeight { get; set; } = 257;

        public Settings()
        {
            this.HorizontalPaddings = PaddingType.Adjust;
            this.LineEnding = Environment.NewLine;
        }

        /// <summary>
        /// The cell size is recomputed from the final family and size after all values are applied.
        /// If a family is left non-empty at the end, any explicit CharWidth or CharHeight from the
        /// collection is replaced. If a CharWidth or CharHeight assignment left the family empty,
        /// the explicit sizes survive.
        /// </summary>
        public Settings(System.Collections.Specialized.NameValueCollection settings) : this()
        {
            this.ApplySettings(settings);
            if (!string.IsNullOrEmpty(this.FontFamily) && this.FontSize > 0f)
            {
                this._charWidth = this.GetCharWidth(this.FontFamily, this.FontSize);
                this._charHeight = this.GetCharHeight(this.FontFamily, this.FontSize);
            }
        }

        /// <summary>
        /// Builds a throwaway Settings from the collection and hands the text renderer the raw
        /// twips values rather than the point values the public properties expose.
        /// </summary>
        internal static TxtSettings GetTxtRESettings(System.Collections.Specialized.NameValueCollection settings)
        {
            Settings settings2 = new Settings(settings);
            return new TxtSettings
            {
                CharWidthInTwips = settings2._charWidth,
                CharHeightInTwips = settings2._charHeight,
                HorizontalPaddings = Settings.GetPaddingsType(settings2.HorizontalPaddings),
                LineEnding = settings2.LineEnding
            };
        }

        /// <summary>
        /// Maps the public padding enum to the renderer's own enum one member at a time. Any value
        /// outside the three named members falls back to Adjust.
        /// </summary>
        private static PaddingsType GetPaddingsType(PaddingType type)
        {
            PaddingsType result;
            switch (type)
            {
            case PaddingType.Adjust:
                result = PaddingsType.Adjust;
                break;
            case PaddingType.Keep:
                result = PaddingsType.Keep;
                break;
            case PaddingType.Remove:
                result = PaddingsType.Remove;
                break;
            default:
                result = PaddingsType.Adjust;
                break;
            }
            return result;
        }

        /// <summary>
        /// Looks the family up by family name and falls back to the Consolas family. If neither
        /// font is found it returns the 120-twip default. The metric is in font units, so it is
        /// scaled by size / UnitsPerEm and by 20 twips per point, then truncated. For example,
        /// AvgCharWidth 1000, UnitsPerEm 2000 and size 12 give 1000 * 12 * 20 / 2000 = 120 twips.
        /// </summary>
        private int GetCharWidth(string fontFamily, float fontSize)
        {
            Font font = (FontCollection.SystemFonts.FindFamilyName(fontFamily, false, false) ?? FontCollection.SystemFonts.FindFamilyName("Consolas", false, false));
            if (font == null)
            {
                return 120;
            }
            return (int)((float)font.AvgCharWidth * fontSize * 20f / (float)font.UnitsPerEm);
        }

        /// <summary>
        /// The first lookup here goes by full name, not by family name as for the width, and falls
        /// back to the Consolas family or to the 257-twip default. It uses line spacing instead of
        /// average width. For example, spacing 2400, UnitsPerEm 2000 and size 10 give 2400 * 10 *
        /// 20 / 2000 = 240 twips, or 12 points.
        /// </summary>
        private int GetCharHeight(string fontFamily, float fontSize)
        {
            Font font = (FontCollection.SystemFonts.FindFullName(fontFamily) ?? FontCollection.SystemFonts.FindFamilyName("Consolas", false, false));
            if (font == null)
            {
                return 257;
            }
            return (int)((float)font.HorizontalLineSpacing * fontSize * 20f / (float)font.UnitsPerEm);
        }

        [ResourceDescription("TxtRenderingExtension_Settings_FontFamily_Description")]
        [ResourceDisplayName("TxtRenderingExtension_Settings_FontFamily_Name")]
        [TypeConverter(typeof(Settings.FontFamilyConverter))]
        [NotifyParentProperty(true)]
        public string FontFamily
        {
            get
            {
                return this._fontFamily;
            }
            set
            {
                // A null or empty value becomes Consolas, so after this setter the family is never
                // empty. Only the CharWidth and CharHeight setters leave it empty.
                this._fontFamily = (string.IsNullOrEmpty(value) ? "Consolas" : value);
                // Uses the current size, so width and height always follow the most recent family
                // and size together.
                this._charWidth = this.GetCharWidth(this._fontFamily, this._fontSize);
                this._charHeight = this.GetCharHeight(this._fontFamily, this._fontSize);
            }
        }

        [ResourceDescription("TxtRenderingExtension_Settings_FontSize_Description")]
        [ResourceDisplayName("TxtRenderingExtension_Settings_FontSize_Name")]
        [TypeConverter(typeof(Settings.FontSizeHeightConverter))]
        [NotifyParentProperty(true)]
        public float FontSize
        {
            get
            {
                return this._fontSize;
            }
            set
            {
                // Zero and negative sizes are rejected before any state changes, leaving the
                // previous size and cell dimensions intact.
                if (value <= 0f)
                {
                    throw new Exception(DDR.AssemblyResources.Resources.Invalid_Size_Value_Exception);
                }
                this._fontSize = value;
                // Recomputing here also overwrites any cell size set earlier through CharWidth or
                // CharHeight.
                this._charWidth = this.GetCharWidth(this._fontFamily, this._fontSize);
                this._charHeight = this.GetCharHeight(this._fontFamily, this._fontSize);
            }
        }

        [ResourceDescription("TxtRenderingExtension_Settings_CharWidth_Description")]
        [ResourceDisplayName("TxtRenderingExtension_Settings_CharWidth_Name")]
        [NotifyParentProperty(true)]
        public float CharWidth
        {
            get
            {
                // Converts stored twips to points; for example, 150 twips reads as 7.5.
                return (float)this._charWidth / 20f;
            }
            set
            {
                if (value <= 0f)
                {
                    throw new Exception(DDR.AssemblyResources.Resources.Invalid_Size_Value_Exception);
                }
                // Blanking the family marks the cell size as explicit. The collection constructor
                // then skips its recomputation and the FontFamily getter reports an empty string.
                this._fontFamily = string.Empty;
                // Truncates to whole twips; for example, 7.53 points gives 150.6 and is stored as
                // 150, so it reads back as 7.5.
                this._charWidth = (int)(value * 20f);
            }
        }

        [ResourceDescription("TxtRenderingExtension_Settings_CharHeight_Description")]
        [ResourceDisplayName("TxtRenderingExtension_Settings_CharHeight_Name")]
        [NotifyParentProperty(true)]
        public float CharHeight
        {
            get
            {
                return (float)this._charHeight / 20f;
            }
            set
            {
                if (value <= 0f)
                {
                    throw new Exception(DDR.AssemblyResources.Resources.Invalid_Size_Value_Exception);
                }
                // Same explicit-size rule as CharWidth: the family is blanked so the collection
                // constructor keeps this height.
                this._fontFamily = string.Empty;
                this._charHeight = (int)(value * 20f);
            }
        }

        /// <summary>
        /// The declared default matches the value assigned in the parameterless constructor.
        /// </summary>
        [DefaultValue(PaddingType.Adjust)]
        [TypeConverter(typeof(Settings.ResourceEnumConverter))]
        [ResourceDescription("TxtRenderingExtension_Settings_HorizontalPaddings_Description")]
        [ResourceDisplayName("TxtRenderingExtension_Settings_HorizontalPaddings_Name")]
        public PaddingType HorizontalPaddings { get; set; }

        /// <summary>
        /// Defaults to the platform's Environment.NewLine until a collection or caller replaces it.
        /// </summary>
        [TypeConverter(typeof(LineEndingConverter))]
        [NonEmpty]
        [ResourceDescription("TxtRenderingExtension_Settings_LineEnding_Description")]
        [ResourceDisplayName("TxtRenderingExtension_Settings_LineEnding_Name")]
        public string LineEnding { get; set; }

        public void ApplySettings(System.Collections.Specialized.NameValueCollection settings)
        {
            // A null collection is swapped for an empty one, so nothing is changed and no
            // exception is raised.
            settings = (settings ?? new System.Collections.Specialized.NameValueCollection());
            settings.ApplyTo(this, false, true);
        }

        public System.Collections.Specialized.NameValueCollection GetSettings()
        {
            // Produces a new collection on every call, so editing the result does not change this
            // object.
            System.Collections.Specialized.NameValueCollection nameValueCollection = new System.Collections.Specialized.NameValueCollection();
            nameValueCollection.UpdateSettings(this);
            return nameValueCollection;
        }

        public static implicit operator System.Collections.Specialized.NameValueCollection(Settings settings)
        {
            return settings.GetSettings();
        }

        private const int TwipsPerPoint = 20;

        private const string DefaultFont = "Consolas";

        private const int DefaultFontWidth = 120;

        private const int DefaultFontHeight = 257;

        /// <summary>
        /// Holds Consolas by default. It becomes empty only when an explicit CharWidth or
        /// CharHeight was set.
        /// </summary>
        private string _fontFamily = "Consolas";

        /// <summary>
        /// The default size of 11 is used by the first FontFamily assignment if no FontSize was set
        /// before it.
        /// </summary>
        private float _fontSize = 11f;

        /// <summary>
        /// Offers three monospace family names in property editors. Because the list is not
        /// exclusive, any other typed name is still accepted and resolved through the lookup chain.
        /// </summary>
        internal sealed class FontFamilyConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(new string[]
                {
                    "Consolas",
                    "Courier New",
                    "Lucida Console"
                });
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }
        }

        /// <summary>
        /// Offers point sizes 10 through 16 as suggestions. The list is not exclusive, so other
        /// values may be typed.
        /// </summary>
        internal sealed class FontSizeHeightConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new TypeConverter.StandardValuesCollection(new float[]
                {
                    10f,
                    11f,
                    12f,
                    13f,
                    14f,
                    15f,
                    16f
                });
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return false;
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                // Only with a descriptor context is a float turned into its ToString text. Without
                // one, conversion is left to the base string converter.
                if (context != null && value is float && destinationType == typeof(string))
                {
                    return value.ToString();
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                if (context != null)
                {
                    string text = value as string;
                    if (text != null)
                    {
                        float result;
                        // TryParse without a culture uses the current culture, so the decimal
                        // separator follows the running thread's settings.
                        if (float.TryParse(text, out result))
                        {
                            return result;
                        }
                    }
                }
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Shows enum members by their DescriptionAttribute text instead of their names and caches
        /// a text-to-value table per culture. Conversion to string always yields the description,
        /// or the member name when no description exists.
        /// </summary>
        internal sealed class ResourceEnumConverter : EnumConverter
        {
            public ResourceEnumConverter(Type type) : base(type)
            {
            }

            /// <summary>
            /// A null culture means CurrentUICulture, so each culture's table is built once on
            /// first use and then reused. GetValueText does not use the culture, so every cached
            /// table holds the same texts. Two members with identical description text would make
            /// Dictionary.Add throw.
            /// </summary>
            private Dictionary<string, object> GetLookupTable(System.Globalization.CultureInfo culture)
            {
                if (culture == null)
                {
                    culture = System.Globalization.CultureInfo.CurrentUICulture;
                }
                Dictionary<string, object> dictionary;
                if (!this._lookupTables.TryGetValue(culture, out dictionary))
                {
                    dictionary = new Dictionary<string, object>();
                    System.Collections.ICollection standardValues = base.GetStandardValues();
                    if (standardValues != null)
                    {
                        foreach (object obj in standardValues)
                        {
                            string valueText = this.GetValueText(culture, obj);
                            if (valueText != null)
                            {
                                dictionary.Add(valueText, obj);
                            }
                        }
                    }
                    this._lookupTables.Add(culture, dictionary);
                }
                return dictionary;
            }

            private string GetValueText(System.Globalization.CultureInfo culture, object value)
            {
                Type type = value.GetType();
                return this.GetDescription(type, value.ToString());
            }

            /// <summary>
            /// Picks the member with that name declared on the enum itself and reads its first
            /// DescriptionAttribute, including resource-backed subclasses. If the member has no
            /// such attribute, the index or null access throws and the catch returns the plain
            /// name; for example, an undescribed member Keep yields "Keep".
            /// </summary>
            private string GetDescription(Type enumType, string name)
            {
                string description;
                try
                {
                    description = ((DescriptionAttribute)enumType.GetMember(name).FirstOrDefault((System.Reflection.MemberInfo m) => m.DeclaringType == enumType).GetCustomAttributes(typeof(DescriptionAttribute), false)[0]).Description;
                }
                catch
                {
                    return name;
                }
                return description;
            }

            private object GetValue(System.Globalization.CultureInfo culture, string text)
            {
                object result;
                this.GetLookupTable(culture).TryGetValue(text, out result);
                return result;
            }

            /// <summary>
            /// Description text is tried first. Text that matches no description, such as a raw
            /// member name, falls through to the base enum parsing.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                string text = value as string;
                if (text != null)
                {
                    return this.GetValue(culture, text) ?? base.ConvertFrom(context, culture, value);
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                if (value != null && destinationType == typeof(string))
                {
                    return this.GetValueText(culture, value);
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            /// <summary>
            /// Cache keyed by culture. It is filled lazily by GetLookupTable and never cleared for
            /// the converter's lifetime.
            /// </summary>
            private readonly Dictionary<System.Globalization.CultureInfo, Dictionary<string, object>> _lookupTables = new Dictionary<System.Globalization.CultureInfo, Dictionary<string, object>>();
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Xml.Page
{
    /// <summary>
    /// Stateless XML renderer. Each Render call builds its own settings, so one instance can be
    /// reused across reports.
    /// </summary>
    public sealed class XmlRenderingExtension : IRenderingExtension, IDisposable, IConfigurable
    {
        public void Render(IReport report, StreamProvider streams)
        {
            this.Render(report, streams, null, System.Threading.CancellationToken.None);
        }

        public void Render(IReport report, StreamProvider streams, System.Collections.Specialized.NameValueCollection settings)
        {
            this.Render(report, streams, settings, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Caller values are layered over a fresh default Settings. A null collection keeps all
        /// defaults, and an empty suggested extension becomes "xml".
        /// </summary>
        public void Render(IReport report, StreamProvider streams, System.Collections.Specialized.NameValueCollection settings, System.Threading.CancellationToken cancel)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            if (streams == null)
            {
                throw new ArgumentNullException("streams");
            }
            Settings settings2 = new Settings();
            if (settings != null)
            {
                settings2.ApplySettings(settings);
            }
            string extension = string.IsNullOrEmpty(settings2.SuggestedFileExtension) ? "xml" : settings2.SuggestedFileExtension;
            try
            {
                // The primary stream must be created before GetPrimaryStream can hand back a
                // stream to open.
                streams.CreatePrimaryStream("text/xml", extension);
                using (Stream stream = streams.GetPrimaryStream().OpenStream())
                {
                    // EncodingValue is read inside the try, so an unknown encoding name throws
                    // after the primary stream exists and still triggers the cleanup below.
                    using (StreamWriter streamWriter = new StreamWriter(stream, settings2.EncodingValue))
                    {
                        // Formatted is always true, while every other export option comes from the
                        // merged settings.
                        XmlExport.Export(report, streamWriter, cancel, new XmlExportSettings
                        {
                            XslStylesheet = settings2.XslStylesheet,
                            WriteEmptyAttributes = settings2.WriteEmptyAttributes,
                            OutputHiddenMatrixMembers = settings2.OutputHiddenMatrixMembers,
                            OutputTextboxConstantValues = settings2.OutputTextboxConstantValues,
                            DefaultDateFormat = settings2.DefaultDateFormat,
                            Formatted = true
                        });
                    }
                }
            }
            catch
            {
                // Removes partial output, then rethrows the original exception unchanged so
                // callers see the real failure.
                streams.CleanUpOnError();
                throw;
            }
        }

        public ISettings GetSupportedSettings()
        {
            return this.GetSupportedSettings(false);
        }

        /// <summary>
        /// The flag is ignored; both overloads return a new Settings holding only the defaults.
        /// </summary>
        public ISettings GetSupportedSettings(bool fpl)
        {
            return new Settings();
        }

        public void Dispose()
        {
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Xml.Internal
{
    /// <summary>
    /// The description is read from the resource manager on every access, using the current UI
    /// culture. A key with no resource yields null.
    /// </summary>
    internal class ResourceDescriptionAttribute : DescriptionAttribute
    {
        public ResourceDescriptionAttribute(string resourceKey)
        {
            this._resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                return DDR.AssemblyResources.Resources.ResourceManager.GetString(this._resourceKey);
            }
        }

        private readonly string _resourceKey;
    }

    /// <summary>
    /// Works like the description attribute but supplies the property-grid display name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class ResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public ResourceDisplayNameAttribute(string resourceKey)
        {
            this._resourceKey = resourceKey;
        }

        public override string DisplayName
        {
            get
            {
                return DDR.AssemblyResources.Resources.ResourceManager.GetString(this._resourceKey);
            }
        }

        private readonly string _resourceKey;
    }

    /// <summary>
    /// Lists the only encoding names the property grid allows, because the list is exclusive.
    /// UTF-8's web name is upper-cased to "UTF-8", matching the default the XML Settings stores.
    /// </summary>
    internal sealed class EncodingNameConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new TypeConverter.StandardValuesCollection(new string[]
            {
                Encoding.UTF8.WebName.ToUpper(),
                "ASCII",
                "Unicode"
            });
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Xml.Page
{
    /// <summary>
    /// Every value lives as a string in one collection, and typed getters parse it on each access.
    /// Absent keys fall back to fixed defaults. GetSettings returns this same collection, not a
    /// copy, so edits to it change these settings.
    /// </summary>
    public sealed class Settings : ISettings
    {
        /// <summary>
        /// Seeds four keys with their defaults. XslStylesheet, SuggestedFileExtension and
        /// DefaultDateFormat stay absent until applied, so their getters use fallbacks.
        /// </summary>
        public Settings()
        {
            this._settings = new System.Collections.Specialized.NameValueCollection();
            this._settings.Add(Settings.EncodingPropertyName, Settings.EncodingDefaultValue.WebName.ToUpper());
            this._settings.Add(Settings.OutputHiddenMatrixMembersPropertyName, "true");
            this._settings.Add(Settings.OutputTextboxConstantValuesPropertyName, "false");
            this._settings.Add(Settings.WriteEmptyAttributesPropertyName, "false");
        }

        /// <summary>
        /// Each name property is the key used both for storage and for reading caller collections
        /// in ApplySettings.
        /// </summary>
        public static string OutputHiddenMatrixMembersPropertyName
        {
            get
            {
                return "OutputHiddenMatrixMembers";
            }
        }

        public static string EncodingPropertyName
        {
            get
            {
                return "Encoding";
            }
        }

        public static string XslStylesheetPropertyName
        {
            get
            {
                return "XslStylesheet";
            }
        }

        internal static string SuggestedFileExtensionPropertyName
        {
            get
            {
                return "SuggestedFileExtension";
            }
        }

        internal static string OutputTextboxConstantValuesPropertyName
        {
            get
            {
                return "OutputTextboxConstantValues";
            }
        }

        internal static string WriteEmptyAttributesPropertyName
        {
            get
            {
                return "WriteEmptyAttributes";
            }
        }

        [TypeConverter(typeof(EncodingNameConverter))]
        [ResourceDescription("EncodingPropertyDescription")]
        [ResourceDisplayName("EncodingName")]
        public string Encoding
        {
            get
            {
                // A missing key reads as upper-cased "UTF-8". An explicitly stored empty string is
                // returned as is, and EncodingValue then maps it to UTF-8.
                if (this._settings == null || this._settings.Get(Settings.EncodingPropertyName) == null)
                {
                    return Settings.EncodingDefaultValue.WebName.ToUpper();
                }
                return this._settings.Get(Settings.EncodingPropertyName);
            }
            set
            {
                this._settings.Set(Settings.EncodingPropertyName, value);
            }
        }

        [Editor("System.Windows.Forms.Design.FileNameEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [ResourceDescription("XslStylesheetPropertyDescription")]
        [ResourceDisplayName("XslStyleSheetName")]
        public string XslStylesheet
        {
            get
            {
                string text;
                // Both a missing key and an empty value read as the empty default.
                if (this._settings == null || string.IsNullOrEmpty(text = this._settings.Get(Settings.XslStylesheetPropertyName)))
                {
                    return Settings.XslStylesheetDefaultValue;
                }
                return text;
            }
            set
            {
                this._settings.Set(Settings.XslStylesheetPropertyName, value);
            }
        }

        internal string SuggestedFileExtension
        {
            get
            {
                // Reads empty when unset, which Render turns into the "xml" extension.
                if (this._settings == null || this._settings.Get(Settings.SuggestedFileExtensionPropertyName) == null)
                {
                    return string.Empty;
                }
                return this._settings.Get(Settings.SuggestedFileExtensionPropertyName);
            }
            set
            {
                this._settings.Set(Settings.SuggestedFileExtensionPropertyName, value);
            }
        }

        internal System.Text.Encoding EncodingValue
        {
            get
            {
                if (string.IsNullOrEmpty(this.Encoding))
                {
                    return Settings.EncodingDefaultValue;
                }
                // Encoding.GetEncoding throws for a name it does not recognise.
                return System.Text.Encoding.GetEncoding(this.Encoding);
            }
        }

        internal bool WriteEmptyAttributes
        {
            get
            {
                if (this._settings == null || this._settings.Get(Settings.WriteEmptyAttributesPropertyName) == null)
                {
                    return Settings.WriteEmptyAttributesDefaultValue;
                }
                return Settings.ToBoolean(this._settings.Get(Settings.WriteEmptyAttributesPropertyName));
            }
            set
            {
                // Stores "True" or "False", which ToBoolean reads back through Convert.ToBoolean.
                this._settings[Settings.WriteEmptyAttributesPropertyName] = value.ToString();
            }
        }

        internal bool OutputHiddenMatrixMembers
        {
            get
            {
                if (this._settings == null || this._settings.Get(Settings.OutputHiddenMatrixMembersPropertyName) == null)
                {
                    return Settings.OutputHiddenMatrixMembersDefaultValue;
                }
                return Settings.ToBoolean(this._settings.Get(Settings.OutputHiddenMatrixMembersPropertyName));
            }
            set
            {
                this._settings[Settings.OutputHiddenMatrixMembersPropertyName] = value.ToString();
            }
        }

        internal bool OutputTextboxConstantValues
        {
            get
            {
                if (this._settings == null || this._settings.Get(Settings.OutputTextboxConstantValuesPropertyName) == null)
                {
                    return Settings.OutputTextboxConstantValuesDefaultValue;
                }
                return Settings.ToBoolean(this._settings.Get(Settings.OutputTextboxConstantValuesPropertyName));
            }
            set
            {
                this._settings[Settings.OutputTextboxConstantValuesPropertyName] = value.ToString();
            }
        }

        private static bool OutputHiddenMatrixMembersDefaultValue
        {
            get
            {
                return true;
            }
        }

        private static bool OutputTextboxConstantValuesDefaultValue
        {
            get
            {
                return false;
            }
        }

        private static bool WriteEmptyAttributesDefaultValue
        {
            get
            {
                return false;
            }
        }

        private static System.Text.Encoding EncodingDefaultValue
        {
            get
            {
                return System.Text.Encoding.UTF8;
            }
        }

        private static string XslStylesheetDefaultValue
        {
            get
            {
                return string.Empty;
            }
        }

        internal string DefaultDateFormat
        {
            get
            {
                // Null when never applied, because the collection indexer returns null for an
                // absent key.
                return this._settings[Settings.DefaultDateFormatString];
            }
        }

        /// <summary>
        /// Case-insensitive "no" gives false and "yes" gives true. Anything else goes to
        /// Convert.ToBoolean, which accepts "true" or "false" in any case, returns false for null
        /// and throws FormatException otherwise; for example, "1" throws.
        /// </summary>
        internal static bool ToBoolean(string stringValue)
        {
            return string.Compare("no", stringValue, true, System.Globalization.CultureInfo.InvariantCulture) != 0 && (string.Compare("yes", stringValue, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || System.Convert.ToBoolean(stringValue));
        }

        internal GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind Target
        {
            get
            {
                return GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind.Export;
            }
        }

        /// <summary>
        /// Only keys present in the caller's collection override stored values. Booleans are parsed
        /// and re-stored, so "yes" becomes "True". An invalid boolean throws partway through,
        /// leaving the keys before it already applied.
        /// </summary>
        public void ApplySettings(System.Collections.Specialized.NameValueCollection settings)
        {
            string text = settings.Get(Settings.EncodingPropertyName);
            if (text != null)
            {
                this.Encoding = text;
            }
            text = settings.Get(Settings.OutputHiddenMatrixMembersPropertyName);
            if (text != null)
            {
                this.OutputHiddenMatrixMembers = Settings.ToBoolean(text);
            }
            text = settings.Get(Settings.OutputTextboxConstantValuesPropertyName);
            if (text != null)
            {
                this.OutputTextboxConstantValues = Settings.ToBoolean(text);
            }
            text = settings.Get(Settings.WriteEmptyAttributesPropertyName);
            if (text != null)
            {
                this.WriteEmptyAttributes = Settings.ToBoolean(text);
            }
            text = settings.Get(Settings.SuggestedFileExtensionPropertyName);
            if (text != null)
            {
                this.SuggestedFileExtension = text;
            }
            text = settings.Get(Settings.XslStylesheetPropertyName);
            if (text != null)
            {
                this.XslStylesheet = text;
            }
            if (settings[Settings.DefaultDateFormatString] != null)
            {
                // Copied as raw text without validation and passed straight to the exporter.
                this._settings[Settings.DefaultDateFormatString] = settings[Settings.DefaultDateFormatString];
            }
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("XmlRenderingExtension Settings {");
            if (this._settings == null)
            {
                stringBuilder.Append("<none>");
            }
            else
            {
                // Lists every stored key and value in the order they were added; for example,
                // defaults alone produce " Encoding:UTF-8 OutputHiddenMatrixMembers:true ...".
                foreach (string text in this._settings.AllKeys)
                {
                    stringBuilder.Append(' ').Append(text).Append(":").Append(this._settings[text]);
                }
            }
            stringBuilder.Append(" }");
            return stringBuilder.ToString();
        }

        public System.Collections.Specialized.NameValueCollection GetSettings()
        {
            // Returns the live backing collection, which the implicit conversion below also
            // exposes.
            return this._settings;
        }

        public static implicit operator System.Collections.Specialized.NameValueCollection(Settings settings)
        {
            return settings.GetSettings();
        }

        private readonly System.Collections.Specialized.NameValueCollection _settings;

        private const string DefaultDateFormatString = "DefaultDateFormat";
    }
}
