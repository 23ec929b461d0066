/*
 * Holds a report's page layout: margins, gutter, mirroring, paper kind, name and size, paper tray,
 * orientation, duplex and collation. The public setters route through UpdateValue, which raises
 * Changed only when a value really differs, and edits made inside the current Margins object are
 * forwarded as this object's Changed as well. Reset restores the defaults and is run by the
 * constructor and again at the start of XMLRead. XMLRead turns twips (1/1440 inch) into inches and
 * assigns the fields directly, so setter validation is skipped. XMLWrite stores only values that
 * differ from their defaults, turning inches back into twips with rounding.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports
{
    using GrapeCity.ActiveReports.Document.Section;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Printing;

    /// <summary>
    /// Reports/Settings Page
    /// </summary>
    public class PageSettings : IDisposable
    {
        #region Static
        /// <summary>
        /// Integer values of PaperSizesProvider.PaperSizes with 0 left out. CalcKnownPaperSize
        /// matches a PaperKind against this set by number only, so a kind whose number is absent
        /// here cannot be sized.
        /// </summary>
        private static readonly HashSet<int> CorePaperSizeValues = new HashSet<int>(
            Enum.GetValues(typeof(GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider.PaperSizes)).Cast<int>().Where(x => x != 0)
            );

        #endregion
        #region constants
        /// <summary>
        /// Letter size in inches. Reset uses it as the starting paper size, and GetPrinterSettings
        /// falls back to it.
        /// </summary>
        private const float PaperLetterWidthIn = 8.5F;
        private const float PaperLetterHeightIn = 11F;
        #endregion

        #region Internal fields

        /// <summary>
        /// Set by Reset and kept non-null until Dispose. MarginsChanged is subscribed to it, so
        /// whatever replaces this object must move that subscription too.
        /// </summary>
        private Margins m_margins;
        private float m_gutter;
        private short m_gutterDirection;
        private bool m_bMirrorMargins;

        /// <summary>
        /// While true, XMLWrite leaves out PaperSize, PaperWidth, PaperHeight and PaperName. The
        /// PaperKind setter and a PaperSize attribute in XMLRead clear it.
        /// </summary>
        private bool m_bDefaultPaperSize = true;

        private PaperSourceKind m_paperSource;
        private string m_paperSourceName;

        private PaperKind m_paperSize;
        private string _paperName;
        /// <summary>
        /// Width and height in inches. If either one equals -1, the PaperWidth and PaperHeight
        /// getters first reload both from the default printer.
        /// </summary>
        private float m_paperWidth;
        private float m_paperHeight;

        /// <summary>
        /// While true, XMLWrite leaves out PaperBin and PaperBinName. A PaperBin attribute in
        /// XMLRead clears it.
        /// </summary>
        private bool m_bDefaultPaperSource = true;

        /// <summary>
        /// Reset sets this to -1, meaning no orientation was chosen, and XMLWrite omits the
        /// Orientation attribute while it holds that value.
        /// </summary>
        private PageOrientation m_orientation;

        private Duplex m_duplex;
        private PrinterCollate m_collate;

        #endregion // Internal fields

        /// <summary>
        /// Enumerates the possible assignments for the <see cref="GrapeCity.ActiveReports.PageSettings.Collate">PageSettings.Collate</see> property.
        /// </summary>
        public enum PrinterCollate : int
        {
            /// <summary>
            /// The printer default setting will be used for collation.
            /// </summary>
            Default = 0,

            /// <summary>
            /// Printed documents will be collated.
            /// </summary>
            Collate = 1,

            /// <summary>
            /// Printed documents will not be collated.
            /// </summary>
            DontCollate = 2
        }

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PageSettings"/> class.
        /// </summary>
        public PageSettings()
        {
            // Reset builds the Margins object and hooks its handler, so nothing is left null after
            // construction.
            Reset();
        }
        #endregion

        /// <summary>
        /// Initializes layout page settings with default values.
        /// </summary>
        internal void Reset()
        {
            // Reset raises no Changed of its own. Callers such as XMLRead rely on it to overwrite
            // every field silently before reading.
            m_gutterDirection = 0;
            // The resource texts are parsed with the invariant culture, so a decimal point is read
            // the same way whatever the current culture is.
            m_gutter = float.Parse(Resources.PageSettings_DefaultGutter, System.Globalization.CultureInfo.InvariantCulture);
            // bool.Parse accepts only "True" or "False" (case ignored) and throws on any other
            // resource text.
            m_bMirrorMargins = bool.Parse(Resources.PageSettings_DefaultMirrorMargins);

            m_bDefaultPaperSize = true;
            m_bDefaultPaperSource = true;

            // The value -1 is kept as the "not set" marker; XMLWrite tests for it, and XMLRead
            // overwrites it only when an Orientation attribute exists.
            m_orientation = (PageOrientation)(-1); // Any is initial default

            m_collate = PrinterCollate.Default;

            m_paperSource = PaperSourceKind.AutomaticFeed;
            m_paperSourceName = null;

            // Letter is paired with the 8.5 by 11 inch width and height set just below, so the
            // kind and the dimensions start out consistent.
            m_paperSize = PaperKind.Letter; // Letter size

            _paperName = string.Empty;
            m_paperWidth = PaperLetterWidthIn;
            m_paperHeight = PaperLetterHeightIn;

            m_collate = PrinterCollate.Default;
            m_duplex = Duplex.Default;

            // The handler is taken off the old Margins object first, so later edits to that object
            // no longer raise Changed here.
            if (m_margins != null)
            {
                m_margins.Changed -= MarginsChanged;
            }

            m_margins = new Margins(
                float.Parse(Resources.PageSettings_DefaultLeftMargin, System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(Resources.PageSettings_DefaultTopMargin, System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(Resources.PageSettings_DefaultRightMargin, System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(Resources.PageSettings_DefaultBottomMargin, System.Globalization.CultureInfo.InvariantCulture));

            // From here on, any change raised by the Margins object is passed on through
            // MarginsChanged as this instance's Changed.
            m_margins.Changed += MarginsChanged;
        }

        /// <summary>
        /// Specifies page margins, measured in inch.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.DefaultValue(null)]
        public Margins Margins
        {
            get { return m_margins; }
            set
            {
                // Null is refused, so the field stays usable for the comparisons below and for
                // XMLWrite.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Assigning the same instance again does nothing.
                if (m_margins == value)
                {
                    return;
                }

                // A different Margins object with the same four values is ignored and the old
                // object is kept, so later edits made to the passed object are not seen here.
                if (m_margins.Left != value.Left ||
                    m_margins.Top != value.Top ||
                    m_margins.Right != value.Right ||
                    m_margins.Bottom != value.Bottom
                    )
                {
                    // The subscription moves from the old object to the new one before Changed is
                    // raised, so handlers already see the new margins hooked up.
                    m_margins.Changed -= MarginsChanged;
                    m_margins = value;
                    m_margins.Changed += MarginsChanged;
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Turns a change inside the Margins object into this object's Changed event.
        /// </summary>
        private void MarginsChanged(object sender, EventArgs e)
        {
            RaiseChanged();
        }

        /// <summary>
        /// Specifies the gutter width in inch.
        /// </summary>
        [System.ComponentModel.Description("Sets/returns gutter margin")]
        [System.ComponentModel.DefaultValue(0.0f)]
        public float Gutter
        {
            get { return m_gutter; }
            set
            {
                // Negative widths throw; zero is allowed and means no gutter, which XMLWrite then
                // omits.
                if (value < 0.0F)
                {
                    throw new ArgumentException(Resources.PageSettingsException1);
                }
                UpdateValue(ref m_gutter, value);
            }
        }

        /// <summary>
        /// The struct and IComparable constraint lets one method serve float, bool and enum fields.
        /// Changed is raised only when CompareTo reports a difference, so setting Gutter to 0.5
        /// twice raises it once.
        /// </summary>
        private void UpdateValue<T>(ref T t, T newValue) where T: struct, IComparable
        {
            if (t.CompareTo(newValue) != 0)
            {
                t = newValue;
                RaiseChanged();
            }
        }

        /// <summary>
        /// Specifies whether the margins for successive pages will be reflected.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool MirrorMargins
        {
            get { return m_bMirrorMargins; }
            set { UpdateValue(ref m_bMirrorMargins, value); }
        }

        /// <summary>
        /// Specifies whether the paper tray should be read from the default printer settings or set explicitly.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool DefaultPaperSource
        {
            get { return m_bDefaultPaperSource; }
            set { UpdateValue(ref m_bDefaultPaperSource, value); }
        }

        /// <summary>
        /// Specifies the PaperSourceKind to use.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(PaperSourceKind), "AutomaticFeed")]
        public PaperSourceKind PaperSource
        {
            get { return m_paperSource; }
            set
            {
                UpdateValue(ref m_paperSource, value);
            }
        }

        /// <summary>
        /// Specifies the paper tray name (if custom) to use.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public string PaperSourceName
        {
            get { return m_paperSourceName; }
            set
            {
                // Strings are compared by value, so changing null to an empty string still counts
                // as a change and raises Changed.
                if (m_paperSourceName != value)
                {
                    m_paperSourceName = value;
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Specifies whether the paper size should be read from the default printer settings or set explicitly.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool DefaultPaperSize
        {
            get { return m_bDefaultPaperSize; }
            set { UpdateValue(ref m_bDefaultPaperSize, value); }
        }

        /// <summary>
        /// Calcluate paper size according to the specified paper kind.
        /// </summary>
        /// <param name="paperKind">Paper kind</param>
        /// <returns>SizeF that corresponds to the specified paper kind</returns>
        public static SizeF CalcKnownPaperSize(GrapeCity.ActiveReports.Printing.PaperKind paperKind)
        {
            // The enum is compared as an integer against the provider's set. Any value not found,
            // including 0, returns a 0 by 0 size and does not throw.
            var pk = (int)paperKind;
            if (!CorePaperSizeValues.Contains(pk))
            {
                return new SizeF(0, 0);
            }
            var size = GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider.GetActualPaperSize((GrapeCity.ActiveReports.Rendering.Tools.PaperSizesProvider.PaperSizes)pk);
            // The provider's measurements are turned into inches with ToInches, so the result uses
            // the same unit as PaperWidth and PaperHeight.
            return new SizeF(size.Width.ToInches(), size.Height.ToInches());
        }

        /// <summary>
        /// Specifies the PaperKind to use.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(PaperKind), "Letter")]
        public PaperKind PaperKind
        {
            get { return m_paperSize; }
            set
            {
                // Integers that are not defined members of PaperKind throw before any state
                // changes.
                if (!Enum.IsDefined(typeof(PaperKind), (int)value))
                {
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(PaperKind));
                }
                if (m_paperSize != value)
                {
                    m_paperSize = value;
                    // Custom keeps the current width and height, so sizes set through PaperWidth
                    // and PaperHeight survive. A kind missing from CorePaperSizeValues gets 0 by 0
                    // here.
                    if (m_paperSize != PaperKind.Custom)
                    {
                        var size = CalcKnownPaperSize(m_paperSize);
                        m_paperWidth = size.Width;
                        m_paperHeight = size.Height;
                    }

                    // Changed is raised after both dimensions are updated, so handlers see a size
                    // that matches the new kind.
                    RaiseChanged();
                }
                // Runs even when the kind is unchanged, so any assignment marks the size as
                // explicit for XMLWrite. This flag change raises no Changed of its own.
                m_bDefaultPaperSize = false;
            }
        }

        /// <summary>
        /// Specifies Paper name
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string PaperName
        {
            get { return _paperName; }
            set
            {
                if (_paperName != value)
                {
                    _paperName = value;
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// Physical paper width if PaperKind is Custom.
        /// </summary>
        [System.ComponentModel.DefaultValue(-1.0f)]
        public float PaperWidth
        {
            get
            {
                // A value of -1 in either dimension triggers a printer lookup. GetPrinterSettings
                // overwrites both, so the pair stays consistent.
                if (m_paperWidth == -1.0f || m_paperHeight == -1.0f)
                {
                    GetPrinterSettings();
                }
                return m_paperWidth;
            }
            set
            {
                // Negative values throw, and zero is accepted. Setting the width does not change
                // PaperKind.
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException(Resources.PageSettingsException2);
                }
                UpdateValue(ref m_paperWidth, value);
            }
        }

        /// <summary>
        /// Paper height if PaperKind is Custom.
        /// </summary>
        [System.ComponentModel.DefaultValue(-1.0f)]
        public float PaperHeight
        {
            get
            {
                // Same lazy printer lookup as the width getter. Whichever getter runs first loads
                // both values.
                if (m_paperWidth == -1.0f || m_paperHeight == -1.0f)
                {
                    GetPrinterSettings();
                }
                return m_paperHeight;
            }
            set
            {
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException(Resources.PageSettingsException3);
                }
                UpdateValue(ref m_paperHeight, value);
            }
        }

        /// <summary>
        /// Gets or sets a value specifying the orientation to use for the page.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(PageOrientation), "Default")]
        public PageOrientation Orientation
        {
            get { return m_orientation; }
            set
            {
                // The value is checked as an integer, so only named PageOrientation members pass.
                if (!Enum.IsDefined(typeof(PageOrientation), (int)value))
                {
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(PageOrientation));
                }
                UpdateValue(ref m_orientation, value);
            }
        }

        /// <summary>
        /// Gets or sets the printer duplex mode.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Duplex), "Default")]
        public Duplex Duplex
        {
            get { return m_duplex; }
            set
            {
                // Only named Duplex members pass. XMLWrite maps each one to its own stored number.
                if (!Enum.IsDefined(typeof(Duplex), (int)value))
                {
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(Duplex));
                }
                UpdateValue(ref m_duplex, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document is collated when printing multiple copies.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(PrinterCollate), "Default")]
        public PrinterCollate Collate
        {
            get { return m_collate; }
            set
            {
                // Only Default, Collate and DontCollate (0 to 2) pass this check.
                if (!Enum.IsDefined(typeof(PrinterCollate), (int)value))
                {
                    throw new System.ComponentModel.InvalidEnumArgumentException("value", (int)value, typeof(PrinterCollate));
                }
                UpdateValue(ref m_collate, value);
            }
        }

        #region events

        /// <summary>
        /// With no subscribers this does nothing. Every Changed event in the class goes through
        /// here.
        /// </summary>
        private void RaiseChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the page settings changes.
        /// </summary>
        public event EventHandler Changed;

        #endregion

        /// <summary>
        /// Fills the settings from the attributes of a layout XML node. Attributes that are absent
        /// keep the defaults Reset has just restored.
        /// </summary>
        internal void XMLRead(XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // Set to default values
            string paperName = null;
            // One scratch integer is reused for every numeric attribute. Each block uses it only
            // after its own read call returns true.
            int nValue = 0;

            Reset();

            // Read the margins
            if (Internal.gp.ReadInt32(node, "LeftMargin", ref nValue))
            {
                // Twips become inches by dividing by 1440, so 720 becomes 0.5 inch.
                m_margins.Left = (float)nValue / 1440f;
            }

            if (Internal.gp.ReadInt32(node, "RightMargin", ref nValue))
            {
                m_margins.Right = (float)nValue / 1440f;
            }

            if (Internal.gp.ReadInt32(node, "TopMargin", ref nValue))
            {
                m_margins.Top = (float)nValue / 1440f;
            }

            if (Internal.gp.ReadInt32(node, "BottomMargin", ref nValue))
            {
                m_margins.Bottom = (float)nValue / 1440f;
            }

            if (Internal.gp.ReadInt32(node, "GutterMargin", ref nValue))
            {
                // Written straight to the field, so the Gutter setter's check against negatives is
                // not applied.
                m_gutter = (float)nValue / 1440f;
            }
            // The field is passed by reference, so the Reset default stays unless the attribute
            // supplies a value.
            Internal.gp.ReadBool(node, "MirrorMargins", ref m_bMirrorMargins);

            // PaperName, PaperWidth and PaperHeight are read only inside this block, so they are
            // ignored when no PaperSize attribute is present.
            if (Internal.gp.ReadInt32(node, "PaperSize", ref nValue))
            {
                m_bDefaultPaperSize = false;

                // The raw integer is stored without the PaperKind setter, so it is not checked
                // against the enum and the size is not recomputed from the kind.
                m_paperSize = (PaperKind)nValue;

                if (Internal.gp.ReadString(node, "PaperName", ref paperName))
                {
                    _paperName = paperName;
                }

                if (Internal.gp.ReadInt32(node, "PaperWidth", ref nValue))
                {
                    // When either dimension attribute is missing, that dimension keeps Reset's
                    // Letter value.
                    m_paperWidth = (float)nValue / 1440f;
                }

                if (Internal.gp.ReadInt32(node, "PaperHeight", ref nValue))
                {
                    m_paperHeight = (float)nValue / 1440f;
                }
            }

            if (Internal.gp.ReadInt32(node, "Orientation", ref nValue))
            {
                // Cast without validation, so any stored integer becomes the orientation.
                m_orientation = (PageOrientation)nValue;
            }

            if (Internal.gp.ReadInt32(node, "PaperBin", ref nValue))
            {
                m_bDefaultPaperSource = false;
                m_paperSource = (PaperSourceKind)nValue;
            }

            // The tray name is read whether or not PaperBin is present. XMLWrite emits it only for
            // a Custom tray.
            Internal.gp.ReadString(node, "PaperBinName", ref m_paperSourceName);
            if (Internal.gp.ReadInt32(node, "PaperBin", ref nValue))
            {
                m_bDefaultPaperSource = false;
                m_paperSource = (PaperSourceKind)nValue;
            }

            if (Internal.gp.ReadInt32(node, "Duplex", ref nValue))
            {
                // Stored numbers 1, 2 and 3 map to Simplex, Horizontal and Vertical; any other
                // number leaves Duplex at Default.
                switch (nValue)
                {
                    case 1:
                        m_duplex = Duplex.Simplex;
                        break;
                    case 2:
                        m_duplex = Duplex.Horizontal;
                        break;
                    case 3:
                        m_duplex = Duplex.Vertical;
                        break;
                }
            }

            if (Internal.gp.ReadInt32(node, "Collate", ref nValue))
            {
                // The stored numbers differ from the enum: 0 means DontCollate and 1 means
                // Collate. Any other number leaves Default.
                switch (nValue)
                {
                    case 0:
                        m_collate = PrinterCollate.DontCollate;
                        break;
                    case 1:
                        m_collate = PrinterCollate.Collate;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a PageSettings element under the document's root element, so layoutDoc must already
        /// have one.
        /// </summary>
        internal void XMLWrite(XmlDocument layoutDoc)
        {
            if (layoutDoc == null)
            {
                throw new ArgumentNullException("layoutDoc");
            }

            var node = layoutDoc.CreateElement("PageSettings");

            layoutDoc.DocumentElement.AppendChild(node);

            // While we are dumping out the values, convert to twips
            // left margin
            int nValue;
            // A margin of exactly 1.0 inch is not written. On reading it back, the missing
            // attribute leaves that margin at Reset's default.
            if (m_margins.Left != 1.0)
            {
                // Adding 0.5 before the integer cast rounds non-negative values to the nearest
                // twip: 0.333 inch gives 479.52 + 0.5 = 480.02, which truncates to 480.
                nValue = (int)(m_margins.Left * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "LeftMargin", nValue);
            }

            // right margin
            if (m_margins.Right != 1.0)
            {
                nValue = (int)(m_margins.Right * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "RightMargin", nValue);
            }

            // top margin
            if (m_margins.Top != 1.0)
            {
                nValue = (int)(m_margins.Top * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "TopMargin", nValue);
            }

            // bottom margin
            if (m_margins.Bottom != 1.0)
            {
                nValue = (int)(m_margins.Bottom * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "BottomMargin", nValue);
            }

            // gutter margin
            if (m_gutter != 0.0)
            {
                // A zero gutter is omitted; any other value is rounded to twips the same way as
                // the margins.
                nValue = (int)(m_gutter * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "GutterMargin", nValue);
            }

            // mirror margins
            if (m_bMirrorMargins)
            {
                // Only true is written; false is left for the reader's default.
                Internal.fe.WriteBoolAttr(node, "MirrorMargins", true);
            }

            if (!m_bDefaultPaperSize)
            {
                // The kind, both dimensions and the name are written together, matching the nested
                // reads in XMLRead. PaperName is written even when it is empty.
                Internal.fe.WriteI4Attr(node, "PaperSize", (int)m_paperSize);

                nValue = (int)(m_paperWidth * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "PaperWidth", nValue);

                nValue = (int)(m_paperHeight * 1440f + 0.5f);
                Internal.fe.WriteI4Attr(node, "PaperHeight", nValue);

                Internal.fe.WriteStringAttr(node, "PaperName", _paperName);
            }

            // The -1 "not set" marker from Reset is never stored.
            if (m_orientation != (PageOrientation)(-1))
            {
                Internal.fe.WriteI4Attr(node, "Orientation", (int)m_orientation);
            }

            if (!m_bDefaultPaperSource)
            {
                Internal.fe.WriteI4Attr(node, "PaperBin", (int)m_paperSource);
                // The tray name is written only for a Custom tray. For other kinds the name is
                // left out even if one is set.
                if (m_paperSource == PaperSourceKind.Custom)
                {
                    Internal.fe.WriteStringAttr(node, "PaperBinName", m_paperSourceName);
                }
            }

            if (m_duplex != Duplex.Default)
            {
                // These numbers match the ones XMLRead maps back. Default writes nothing.
                switch (m_duplex)
                {
                    case Duplex.Horizontal:
                        Internal.fe.WriteI4Attr(node, "Duplex", 2);
                        break;
                    case Duplex.Simplex:
                        Internal.fe.WriteI4Attr(node, "Duplex", 1);
                        break;
                    case Duplex.Vertical:
                        Internal.fe.WriteI4Attr(node, "Duplex", 3);
                        break;
                }
            }

            if (m_collate != PrinterCollate.Default)
            {
                // Written as 1 for Collate and 0 for DontCollate, the inverse mapping of XMLRead.
                // These are not the enum's own values.
                if (m_collate == PrinterCollate.Collate)
                {
                    Internal.fe.WriteI4Attr(node, "Collate", 1);
                }
                else if (m_collate == PrinterCollate.DontCollate)
                {
                    Internal.fe.WriteI4Attr(node, "Collate", 0);
                }
            }

            if (m_gutterDirection != 0)
            {
                Internal.fe.WriteI4Attr(node, "GutterDirection", 0);
            }
        }

        /// <summary>
        /// Loads the default printer's paper size into both dimensions. It starts from Letter, so
        /// an early return leaves 8.5 by 11 inches.
        /// </summary>
        private void GetPrinterSettings()
        {
            m_paperWidth = PaperLetterWidthIn;
            m_paperHeight = PaperLetterHeightIn;

            // A Windows printer is requested only on Windows in a fully trusted domain. Otherwise
            // Printer gets null.
            var printer = new Printer(Internal.fe.IsWindows && System.AppDomain.CurrentDomain.IsFullyTrusted ? Tools.WinCoreTools.GetWinPrinter(null, null, null) : null);
            if (printer.DefaultPageSettings == null)
            {
                return;
            }

            try
            {
                // The size is used only when the printer settings are valid and a paper size
                // exists. Otherwise Letter stays.
                if (printer.DefaultPageSettings.PrinterSettings.IsValid
                    && printer.DefaultPageSettings.PaperSize != null)
                {
                    // The paper size is given in hundredths of an inch, so a width of 850 becomes
                    // 8.5 inches.
                    m_paperWidth = printer.DefaultPageSettings.PaperSize.Width / 100.0F;
                    m_paperHeight = printer.DefaultPageSettings.PaperSize.Height / 100.0F;
                }
            }
            catch (Exception)
            {
                // Any failure while reading the printer goes back to Letter, so the getters always
                // return a usable size.
                m_paperWidth = PaperLetterWidthIn;
                m_paperHeight = PaperLetterHeightIn;
            }
        }

        #region Disposal
        /// <summary>
        /// Set once managed cleanup has run, so repeated Dispose calls do nothing more.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Releases all resources used by this <see cref="PageSettings"/>.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources;
        /// <b>false</b> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does work: it unhooks and drops the Margins object, after
            // which the Margins getter returns null.
            if (disposing)
            {
                if (!_disposed)
                {
                    if (m_margins != null)
                    {
                        m_margins.Changed -= MarginsChanged;
                        m_margins = null;
                    }
                    _disposed = true;
                }
            }
        }

        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // Public disposal takes the managed path.
            Dispose(true);
        }
        #endregion //Disposal
    } // class PageSettings
} // namespace GrapeCity.ActiveReports
