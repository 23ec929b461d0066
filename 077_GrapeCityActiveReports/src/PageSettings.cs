/*
 * Holds the page layout and print options for a report page (margins, gutter, paper kind and size
 * in inches, paper source, orientation, duplex, collation) and raises Changed whenever a setter
 * actually alters a value. Setters validate their input and pass through UpdateValue or an
 * equality check, so assigning the current value raises nothing; edits made inside the owned
 * Margins object are forwarded through MarginsChanged. XMLRead first calls Reset and then fills
 * the fields directly from twip-valued attributes, while XMLWrite emits only the values that
 * differ from the defaults. Known paper kinds are converted to inches through a static table that
 * is built once, and width and height fall back to the default printer when they hold -1.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Document.Section;
using tls = GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Owns one Margins instance at a time and stays subscribed to its Changed event until the
	/// instance is replaced or Dispose runs, so margin edits made through the Margins object also
	/// reach this object's listeners.
	/// </summary>
	public class PageSettings : IDisposable
	{
		#region Constructor

		/// <summary>
		/// Starts from the same state Reset produces: US Letter at 8.5 by 11 inches, automatic
		/// feed, default flags set, and margins, gutter and mirroring taken from the resource
		/// strings.
		/// </summary>
		public PageSettings()
		{
			Reset();
		}

		/// <summary>
		/// Restores every setting to its default without raising Changed, so callers such as
		/// XMLRead can rebuild state silently. The resource strings are parsed with the invariant
		/// culture, so a value like "0.5" reads the same under any locale. The old Margins handler
		/// is detached before the new Margins is created, so a discarded Margins can no longer
		/// raise this object's Changed.
		/// </summary>
		internal void Reset()
		{
            m_gutterDirection = 0;
            m_gutter = float.Parse(Resources.PageSettings_DefaultGutter, System.Globalization.CultureInfo.InvariantCulture);
            m_bMirrorMargins = bool.Parse(Resources.PageSettings_DefaultMirrorMargins);
			m_bDefaultPaperSize = true;
			m_bDefaultPaperSource = true;
			m_orientation = PageOrientation.Default;
			m_collate = PrinterCollate.Default;
			m_paperSource = PaperSourceKind.AutomaticFeed;
            m_paperSourceName = null;

            m_paperSize = Printing.PaperKind.Letter;
			_paperName = String.Empty;
			m_paperWidth = PaperLetterWidthIn;
			m_paperHeight = PaperLetterHeightIn;
			m_collate = PrinterCollate.Default;
			m_duplex = Duplex.Default;
			// m_margins is null only on the first call from the constructor, so there is nothing
			// to unhook then.
			if (m_margins != null)
				m_margins.Changed -= MarginsChanged;
			m_margins = new Margins(
				 float.Parse(Resources.PageSettings_DefaultLeftMargin, System.Globalization.CultureInfo.InvariantCulture),
				 float.Parse(Resources.PageSettings_DefaultTopMargin, System.Globalization.CultureInfo.InvariantCulture),
				 float.Parse(Resources.PageSettings_DefaultRightMargin, System.Globalization.CultureInfo.InvariantCulture),
				 float.Parse(Resources.PageSettings_DefaultBottomMargin, System.Globalization.CultureInfo.InvariantCulture)
				 );
			// Subscribing here keeps the rule that the current Margins always forwards its changes
			// through MarginsChanged.
			m_margins.Changed += MarginsChanged;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Sets/returns margins
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue(null)]
		public Margins Margins
		{
			get { return m_margins; }
			set
			{
				// Null is rejected because XMLWrite, XMLRead and the getter all dereference
				// m_margins without checking it.
				if (value == null)
					throw new ArgumentNullException("value");
				// Assigning the instance already held is a no-op, which avoids detaching and
				// reattaching the same handler.
				if (ReferenceEquals(m_margins, value))
					return;
				// A different instance with equal Left, Top, Right and Bottom is not adopted: the
				// old instance and its subscription stay, and no Changed is raised. Only a
				// differing value swaps the handler over to the new instance and notifies
				// listeners.
				if (   m_margins.Left   != value.Left   || m_margins.Top    != value.Top
					|| m_margins.Right  != value.Right  || m_margins.Bottom != value.Bottom)
				{
					m_margins.Changed -= MarginsChanged;
					m_margins = value;
					m_margins.Changed += MarginsChanged;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Sets/returns gutter margins
		/// </summary>
		[Description("Sets/returns gutter margin")]
		[DefaultValue(0f)]
		public float Gutter
		{
			get { return m_gutter; }
			set
			{
				// A negative gutter is rejected before UpdateValue, so through this setter the
				// gutter is always zero or more.
				if (value < 0) throw new ArgumentException(Resources.PageSettingsException1);
				UpdateValue(ref m_gutter, value);
			}
		}

		/// <summary>
		/// Shared change gate for the value-type properties. It writes b into the field and raises
		/// Changed only when CompareTo reports a difference. For example, setting Gutter from 0.5
		/// to 0.5 leaves everything untouched, while 0.5 to 0.25 stores the new value and fires one
		/// event.
		/// </summary>
		private void UpdateValue<T>(ref T a, T b) where T : struct, IComparable
		{
			if (0 != a.CompareTo(b))
			{
				a = b;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Sets/returns whether margins are mirrored
		/// </summary>
		[DefaultValue(false)]
		public bool MirrorMargins
		{
			get { return m_bMirrorMargins; }
			set { UpdateValue(ref m_bMirrorMargins, value); }
		}

		/// <summary>
		/// Sets/returns whether DefaultPaperSource flag is used
		/// </summary>
		[DefaultValue(true)]
		public bool DefaultPaperSource
		{
			get { return m_bDefaultPaperSource; }
			set { UpdateValue(ref m_bDefaultPaperSource, value); }
		}

		/// <summary>
		/// Sets/returns source of paper for this page.
		/// </summary>
		[DefaultValue(typeof(PaperSourceKind), "AutomaticFeed")]
		public PaperSourceKind PaperSource
		{
			get { return m_paperSource; }
			set { UpdateValue(ref m_paperSource, value); }
		}

        /// <summary>
        /// Sets/returns name of the paper source for this page.
        /// </summary>
        [DefaultValue(null)]
		public string PaperSourceName
		{
			get { return m_paperSourceName; }
			set
			{
                // The string comparison is by value, so assigning an equal string, or null over
                // null, raises nothing.
                if (m_paperSourceName == value) return;
                m_paperSourceName = value;
                RaiseChanged();
			}
		}


		/// <summary>
		/// Sets/returns whether DefaultPaperSize flag is used
		/// </summary>
		[DefaultValue(true)]
		public bool DefaultPaperSize
		{
			get { return m_bDefaultPaperSize; }
			set { UpdateValue(ref m_bDefaultPaperSize, value); }
		}

        /// <summary>
        /// Builds the paper table lazily with double-checked locking. The outer null test skips the
        /// lock once the list exists. The inner test handles a second thread that waited on _mutex
        /// while the first one filled the list, so the list is created only once. Metric entries
        /// are in millimetres, and the others are in thousandths of an inch.
        /// </summary>
        private static IList<KnownPaperSize> KnownPaperSizes
        {
            get
            {
                if (_knownPaperSizes == null)
                {
                    lock (_mutex)
                    {
                        if (_knownPaperSizes != null)
                        {
                            return _knownPaperSizes;
                        }
                        _knownPaperSizes = new List<KnownPaperSize>
                        {
                            new KnownPaperSize(Printing.PaperKind.A2, new Size(420, 594), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A3, new Size(297, 420), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A3Extra, new Size(322, 445), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A3ExtraTransverse, new Size(322, 445), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A3Rotated, new Size(420, 297), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A3Transverse, new Size(297, 420), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A4, new Size(210, 297), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A4Extra, new Size(236, 322), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A4Plus, new Size(210, 330), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A4Rotated, new Size(297, 210), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A4Small, new Size(210, 297), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A4Transverse, new Size(210, 297), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A5, new Size(148, 210), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A5Extra, new Size(174, 235), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A5Rotated, new Size(210, 148), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A5Transverse, new Size(148, 210), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A6, new Size(105, 148), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.A6Rotated, new Size(148, 105), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.APlus, new Size(227, 356), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B4, new Size(250, 353), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B4Envelope, new Size(250, 353), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B4JisRotated, new Size(364, 257), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B5, new Size(176, 250), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B5Envelope, new Size(176, 250), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B5Extra, new Size(201, 276), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B5JisRotated, new Size(257, 182), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B5Transverse, new Size(182, 257), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B6Envelope, new Size(176, 125), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B6Jis, new Size(128, 182), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.B6JisRotated, new Size(182, 128), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.BPlus, new Size(305, 487), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.C3Envelope, new Size(324, 458), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.C4Envelope, new Size(229, 324), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.C5Envelope, new Size(162, 229), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.C65Envelope, new Size(114, 229), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.C6Envelope, new Size(114, 162), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.CSheet, new Size(17000, 22000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.DLEnvelope, new Size(110, 220), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.DSheet, new Size(22000, 34000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.ESheet, new Size(34000, 44000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Executive, new Size(7250, 10500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Folio, new Size(8500, 13000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.GermanLegalFanfold, new Size(8500, 13000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.GermanStandardFanfold, new Size(8500, 12000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.InviteEnvelope, new Size(220, 220), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.IsoB4, new Size(250, 353), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.ItalyEnvelope, new Size(110, 230), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseDoublePostcard, new Size(200, 148), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseDoublePostcardRotated, new Size(148, 200), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeChouNumber3, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeChouNumber3Rotated, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeChouNumber4, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeChouNumber4Rotated, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeKakuNumber2, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeKakuNumber2Rotated, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeKakuNumber3, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeKakuNumber3Rotated, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeYouNumber4, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapaneseEnvelopeYouNumber4Rotated, new Size(0, 0), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapanesePostcard, new Size(100, 148), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.JapanesePostcardRotated, new Size(148, 100), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Ledger, new Size(17000, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Legal, new Size(8500, 14000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LegalExtra, new Size(9275, 15000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Letter, new Size(8500, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LetterExtra, new Size(9275, 12000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LetterExtraTransverse, new Size(9275, 12000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LetterPlus, new Size(8500, 12690), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LetterRotated, new Size(11000, 8500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LetterSmall, new Size(8500, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.LetterTransverse, new Size(8275, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.MonarchEnvelope, new Size(3875, 7500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Note, new Size(8500, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Number10Envelope, new Size(4125, 9500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Number11Envelope, new Size(4500, 10375), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Number12Envelope, new Size(4750, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Number14Envelope, new Size(5000, 11500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Number9Envelope, new Size(3875, 8875), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.PersonalEnvelope, new Size(3625, 6500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Prc16K, new Size(146, 215), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Prc16KRotated, new Size(146, 215), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Prc32K, new Size(97, 151), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Prc32KBig, new Size(97, 151), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Prc32KBigRotated, new Size(151, 97), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Prc32KRotated, new Size(151, 97), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber1, new Size(102, 165), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber10, new Size(324, 458), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber10Rotated, new Size(458, 324), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber1Rotated, new Size(165, 102), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber2, new Size(102, 176), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber2Rotated, new Size(176, 102), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber3, new Size(125, 176), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber3Rotated, new Size(176, 125), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber4, new Size(110, 208), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber4Rotated, new Size(208, 110), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber5, new Size(110, 220), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber5Rotated, new Size(220, 110), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber6, new Size(120, 230), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber6Rotated, new Size(230, 120), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber7, new Size(160, 230), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber7Rotated, new Size(230, 160), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber8, new Size(120, 309), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber8Rotated, new Size(309, 120), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber9, new Size(229, 324), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.PrcEnvelopeNumber9Rotated, new Size(324, 229), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Quarto, new Size(215, 275), isMetric: true),
                            new KnownPaperSize(Printing.PaperKind.Standard10x11, new Size(10000, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Standard10x14, new Size(10000, 14000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Standard11x17, new Size(11000, 17000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Standard12x11, new Size(12000, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Standard15x11, new Size(15000, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Standard9x11, new Size(9000, 11000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Statement, new Size(5500, 8500), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.Tabloid, new Size(11000, 17000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.TabloidExtra, new Size(11690, 18000), isMetric: false),
                            new KnownPaperSize(Printing.PaperKind.USStandardFanfold, new Size(14875, 11000), isMetric: false),
                        };
                    }
                }

                // After the first build, every call returns the same shared list instance.
                return _knownPaperSizes;
            }
        }

        /// <summary>
        /// Returns the width and height of the paper corresponding to the enum
        /// </summary>
        public static SizeF CalcKnownPaperSize(Printing.PaperKind paperKind)
        {
            // A kind that has no entry in the table leaves size at its default (0, 0) with metric
            // false, so the result is a zero SizeF.
            float dblWidth, dblHeight;
            Size size = new Size();
            bool metric = false;
            // This is a linear scan that stops at the first entry whose kind matches. Each kind
            // appears once, so the order of the entries does not change the result.
            foreach (KnownPaperSize k in KnownPaperSizes)
            {
                if (k.PaperKind != paperKind)
                    continue;
                metric = k.IsMetric;
                size = k.PaperSize;
                break;
            }

            // Millimetres are divided by 25.4 to get inches: A4 at 210 by 297 mm gives about 8.27
            // by 11.69 inches. Non-metric entries are divided by 1000: Letter at 8500 by 11000
            // gives 8.5 by 11.
            if (metric)
            {
                dblWidth = (float)size.Width / 25.4F;
                dblHeight = (float)size.Height / 25.4F;
            }
            else
            {
                dblWidth = (float)size.Width / (float)1000;
                dblHeight = (float)size.Height / (float)1000;
            }
            return new SizeF(dblWidth, dblHeight);
        }

        /// <summary>
        /// Sets/returns kind of paper
        /// </summary>
        [DefaultValue(typeof(Printing.PaperKind), "Letter")]
		public Printing.PaperKind PaperKind
		{
			get { return m_paperSize; }
			set
			{
				// Undefined numeric values cast to PaperKind are rejected here, before any state
				// changes.
				if (!Enum.IsDefined(typeof(Printing.PaperKind), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(Printing.PaperKind));
				if (m_paperSize != value)
				{
					m_paperSize = value;
					// For Custom the current width and height are kept, because the table has no
					// dimensions for it. Any other kind overwrites both with the table size in
					// inches, ahead of the single Changed notification.
					if (m_paperSize != Printing.PaperKind.Custom)
					{
						SizeF size = CalcKnownPaperSize(m_paperSize);
						m_paperWidth = size.Width;
						m_paperHeight = size.Height;
					}
					RaiseChanged();
				}
				// This runs even when the kind did not change, so assigning Letter over Letter
				// still clears DefaultPaperSize and makes XMLWrite emit the paper attributes. The
				// flag change itself raises no event.
				m_bDefaultPaperSize = false;
			}
		}

		/// <summary>
		/// Sets/returns name of custom paper
		/// </summary>
		[DefaultValue("")]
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
		/// Sets/returns width of paper, in inches
		/// </summary>
		[DefaultValue(-1f)]
		public float PaperWidth
		{
			get
			{
				// -1 acts as a sentinel for an unknown size. If either dimension holds it, both
				// are reloaded from the default printer before the width is returned.
				if (m_paperWidth == -1 || m_paperHeight == -1)
					GetPrinterSettings();
				return m_paperWidth;
			}
			set
			{
				// A negative width is rejected, so -1 cannot be stored through this setter.
				// UpdateValue then fires Changed only for a real change.
				if (value < 0)
					throw new ArgumentOutOfRangeException(Resources.PageSettingsException2);
				UpdateValue(ref m_paperWidth, value);
			}
		}

		/// <summary>
		/// Sets/returns height of paper, in inches 
		/// </summary>
		[DefaultValue(-1f)]
		public float PaperHeight
		{
			get
			{
				// This uses the same -1 sentinel as PaperWidth. Either getter can trigger the
				// printer lookup, and the lookup fills both fields at once.
				if (m_paperWidth == -1 || m_paperHeight == -1)
					GetPrinterSettings();
				return m_paperHeight;
			}
			set
			{
				// Negative heights are refused with their own resource message, mirroring the
				// width setter.
				if (value < 0)
					throw new ArgumentOutOfRangeException(Resources.PageSettingsException3);
				UpdateValue(ref m_paperHeight, value);
			}
		}

		/// <summary>
		/// Sets or returns the page orientation
		/// </summary>
		[DefaultValue(typeof(PageOrientation), "Default")]
		public PageOrientation Orientation
		{
			get { return m_orientation; }
			set
			{
				// The value is validated against the enum's defined members before it reaches
				// UpdateValue, so an out-of-range cast never gets stored.
				if (!Enum.IsDefined(typeof(PageOrientation), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(PageOrientation));
				UpdateValue(ref m_orientation, value);
			}
		}

		/// <summary>
		/// Sets/returns duplex printing
		/// </summary>
		[DefaultValue(typeof(Duplex), "Default")]
		public Duplex Duplex 
		{
			get { return m_duplex; }
			set 
			{
				// Undefined Duplex values are rejected the same way as orientation.
				if (!Enum.IsDefined(typeof(Duplex), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(Duplex));
				UpdateValue(ref m_duplex, value);
			}
		}

		/// <summary>
		/// Sets/returns whether collation is the same
		/// </summary>
		[DefaultValue(typeof(PrinterCollate), "Default")]
		public PrinterCollate Collate
		{
			get { return m_collate;	}
			set 
			{
				// Only Default, Collate and DontCollate pass this check, and those are the three
				// values XMLWrite knows how to map.
				if (!Enum.IsDefined(typeof(PrinterCollate), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(PrinterCollate));
				UpdateValue(ref m_collate, value);
			}
		}

		#endregion

		#region Event

		/// <summary>
		/// This is the single place where Changed fires. Every setter, UpdateValue and
		/// MarginsChanged route through it.
		/// </summary>
		private void RaiseChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raised with EventArgs.Empty and this object as sender after any effective change to a
		/// property or to the owned Margins.
		/// </summary>
		public event EventHandler Changed;

		#endregion

		#region IXmlStorage

		/// <summary>
		/// Internal. XML read.
		/// </summary>
		internal void XMLRead(XmlNode node)
		{
			// A null node is refused before Reset, so a failed call leaves the existing settings
			// intact.
			if (node == null)
				throw new ArgumentNullException("node");
			string	 s = null;
			int i = 0;

			// Reset runs first, so any attribute missing from the node keeps its default rather
			// than a value from an earlier load. Fields are then assigned directly, which skips
			// the setters' validation and raises no Changed from this object.
			Reset();

			// Lengths are stored in twips, 1440 to the inch. A LeftMargin of 720 becomes 0.5 inch,
			// and 1080 becomes 0.75.
			if (XmlAttributeReader.ReadInt32(node, "LeftMargin", ref i))
				m_margins.Left = (float)i / 1440f;
			if (XmlAttributeReader.ReadInt32(node, "RightMargin", ref i))
				m_margins.Right = (float)i / 1440f;
			if (XmlAttributeReader.ReadInt32(node, "TopMargin", ref i))
				m_margins.Top = (float)i / 1440f;
			if (XmlAttributeReader.ReadInt32(node, "BottomMargin", ref i))
				m_margins.Bottom = (float)i / 1440f;
			if (XmlAttributeReader.ReadInt32(node, "GutterMargin", ref i))
				m_gutter = (float)i / 1440f;

			XmlAttributeReader.ReadBool(node, "MirrorMargins", ref m_bMirrorMargins);

			// Paper attributes are read only when PaperSize is present. Its presence also marks
			// the size as non-default, matching XMLWrite, which writes PaperSize together with
			// width, height and name.
			if (XmlAttributeReader.ReadInt32(node, "PaperSize", ref i))
			{
				m_bDefaultPaperSize = false;
				m_paperSize = (Printing.PaperKind)i;
				if (XmlAttributeReader.ReadString(node, "PaperName", ref s))
					_paperName = s;
				if (XmlAttributeReader.ReadInt32(node, "PaperWidth", ref i))
					m_paperWidth = (float)i / 1440f;
				if (XmlAttributeReader.ReadInt32(node, "PaperHeight", ref i))
					m_paperHeight = (float)i / 1440f;
			}
			// The stored integer is cast straight to PageOrientation. It is the enum's own numeric
			// value, which XMLWrite writes out the same way.
			if (XmlAttributeReader.ReadInt32(node, "Orientation", ref i))
				m_orientation = (PageOrientation)i;
			// When PaperBin is present, the paper source is marked as explicitly chosen.
			if (XmlAttributeReader.ReadInt32(node, "PaperBin", ref i))
			{
				m_bDefaultPaperSource = false;
				m_paperSource = (PaperSourceKind)i;
			}
			// Reads the bin name straight into the field. XMLWrite only writes this attribute for
			// a Custom source.
			XmlAttributeReader.ReadString(node, "PaperBinName", ref m_paperSourceName);
		
            if (XmlAttributeReader.ReadInt32(node, "PaperBin", ref i))
			{
				m_bDefaultPaperSource = false;
				m_paperSource = (PaperSourceKind)i;
			}
			// The file uses 1, 2 and 3 for Simplex, Horizontal and Vertical. Any other number
			// leaves Duplex at the Default that Reset set.
			if (XmlAttributeReader.ReadInt32(node, "Duplex", ref i)) 
			{
				switch (i)
				{
					case 1: 
						m_duplex = Duplex.Simplex; break;
					case 2: 
						m_duplex = Duplex.Horizontal; break;
					case 3: 
						m_duplex = Duplex.Vertical; break;
				}
			}
			// The file codes differ from the enum values: 0 means DontCollate (enum value 2) and 1
			// means Collate (enum value 1). Any other number keeps Default.
			if (XmlAttributeReader.ReadInt32(node, "Collate", ref i))
			{
				switch (i)
				{
					case 0:
						m_collate = PrinterCollate.DontCollate; break;
					case 1:
						m_collate = PrinterCollate.Collate; break;
				}
			}
		}


		/// <summary>
		/// Internal. XML write.
		/// </summary>
		internal void XMLWrite(System.Xml.XmlDocument layoutDoc)
		{
			// Validation comes first, so nothing is appended to the document when the argument is
			// null.
			if (layoutDoc == null)
				throw new ArgumentNullException("layoutDoc");
			// Appends a new PageSettings child under the document element on each call, so
			// layoutDoc must already have a root element.
			XmlElement elem = layoutDoc.CreateElement("PageSettings");
			layoutDoc.DocumentElement.AppendChild(elem);
			int i;

			// Margins
			if (m_margins.Left != 1)
			{
				// Inches are converted to twips with half-up rounding: a 0.75-inch margin gives
				// 1080 + 0.5, truncated to 1080. Margins of exactly 1 inch are not written, so on
				// read they fall back to Reset's defaults.
				i = (int)(m_margins.Left * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "LeftMargin", i);
			}
			if (m_margins.Right != 1)
			{
				i = (int)(m_margins.Right * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "RightMargin", i);
			}
			if (m_margins.Top != 1)
			{
				i = (int)(m_margins.Top * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "TopMargin", i);
			}
			if (m_margins.Bottom != 1)
			{
				i = (int) (m_margins.Bottom * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "BottomMargin", i);
			}
			// A zero gutter is omitted, and reading then keeps the Reset default.
			if (m_gutter != 0)
			{
				i = (int) (m_gutter * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "GutterMargin", i);
			}
			if (m_bMirrorMargins != false)
				ReportHelpers.WriteBoolAttr(elem, "MirrorMargins", true);

			// Paper size
			if (m_bDefaultPaperSize == false)
			{
				ReportHelpers.WriteI4Attr(elem, "PaperSize", (int)m_paperSize);
				// The raw fields are used, not the PaperWidth getter, so writing never triggers
				// the default-printer lookup.
				i = (int)(m_paperWidth * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "PaperWidth", i);
				i = (int)(m_paperHeight * 1440f + 0.5f);
				ReportHelpers.WriteI4Attr(elem, "PaperHeight", i);
				ReportHelpers.WriteStringAttr(elem, "PaperName", _paperName);
			}

			// Orientation
			if ((int)PageOrientation.Default != (int)m_orientation) 
				ReportHelpers.WriteI4Attr(elem, "Orientation", (int)m_orientation);


			// Paper Bin
			if (m_bDefaultPaperSource == false)
			{
				// The bin name is written only for a Custom source. For any other source it is
				// left out even if a name is set.
				ReportHelpers.WriteI4Attr(elem, "PaperBin", (int)m_paperSource);
				if (m_paperSource == PaperSourceKind.Custom)
					ReportHelpers.WriteStringAttr(elem, "PaperBinName", m_paperSourceName);
			}
			
            // Duplex
			if (Duplex.Default != m_duplex)
			{
				// This maps the enum back to the file codes 1, 2 and 3 that XMLRead expects.
				switch (m_duplex)
				{
					case Duplex.Simplex: 
						ReportHelpers.WriteI4Attr(elem, "Duplex", 1); break;
					case Duplex.Horizontal: 
						ReportHelpers.WriteI4Attr(elem, "Duplex", 2); break;
					case Duplex.Vertical: 
						ReportHelpers.WriteI4Attr(elem, "Duplex", 3); break;
				}
			}

			// Collate
			if (PrinterCollate.Default != m_collate)
			{
				// This is the inverse of the XMLRead mapping: Collate is written as 1 and
				// DontCollate as 0.
				if (m_collate == PrinterCollate.Collate)
					ReportHelpers.WriteI4Attr(elem, "Collate", 1);
				else if (m_collate == PrinterCollate.DontCollate)
					ReportHelpers.WriteI4Attr(elem, "Collate", 0);
			}

			// gutter direction...
			if (m_gutterDirection != 0)
			{
				ReportHelpers.WriteI4Attr(elem, "GutterDirection", 0);
			}
		}
		#endregion

		#region Enums

		/// <summary>
		/// Specifies the collation mode
		/// </summary>
		public enum PrinterCollate
		{
			/// <summary>
			/// XMLWrite omits Default, and XMLRead leaves it in place when no recognised Collate
			/// code is found.
			/// </summary>
			Default		= 0,
			Collate		= 1,
			DontCollate	= 2
		}
		#endregion

		#region Private

		/// <summary>
		/// This is the handler kept attached to the current Margins, turning its edits into this
		/// object's Changed event.
		/// </summary>
		private void MarginsChanged(object sender, EventArgs e)
		{ RaiseChanged(); }

		/// <summary>
		/// Seeds Letter dimensions first, so every exit path, including an early return or an
		/// exception, leaves a usable size. A Windows printer is requested only when running on
		/// Windows in a fully trusted domain; otherwise Printer is built from null.
		/// </summary>
		private void GetPrinterSettings()
		{
			m_paperWidth = PaperLetterWidthIn;
			m_paperHeight = PaperLetterHeightIn;
			var printer =
				new Printer(ReportHelpers.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted
                    ? WinCoreTools.GetWinPrinter(null, null, null)
					: null);
			if (printer.DefaultPageSettings == null)
				return;
			try
			{
				// The printer's paper size is in hundredths of an inch, so 850 by 1100 becomes 8.5
				// by 11. If the printer settings are not valid, or no paper size is reported, the
				// Letter defaults stay.
				if (printer.DefaultPageSettings.PrinterSettings.IsValid &&
					printer.DefaultPageSettings.PaperSize != null)
				{
					//Setting for page size from printer  in Inches. getting it in 100th of an Inch.
					m_paperWidth = (printer.DefaultPageSettings.PaperSize.Width / 100f);
					m_paperHeight = (printer.DefaultPageSettings.PaperSize.Height / 100f);
				}
			}
			catch (Exception) { m_paperWidth = PaperLetterWidthIn; m_paperHeight = PaperLetterHeightIn; }
		}
		#endregion

		#region Members

		/// <summary>
		/// These constants are the Letter fallback used by Reset, GetPrinterSettings and its
		/// exception path.
		/// </summary>
		private const float PaperLetterWidthIn  = 8.5f;
		private const float PaperLetterHeightIn = 11f;
		private Margins		  m_margins;
		private float			m_gutter;
		/// <summary>
		/// This field is only ever set to 0 by Reset. XMLWrite checks it before writing
		/// GutterDirection.
		/// </summary>
		private short			m_gutterDirection;
		private bool			m_bMirrorMargins;
		/// <summary>
		/// When true, XMLWrite leaves out all paper size attributes. It is cleared by the PaperKind
		/// setter and by XMLRead when PaperSize is present.
		/// </summary>
		private bool			m_bDefaultPaperSize = true;
		private PaperSourceKind	m_paperSource;
		private string m_paperSourceName;
		/// <summary>
		/// When true, XMLWrite leaves out PaperBin and PaperBinName. It is cleared by XMLRead when
		/// PaperBin is present.
		/// </summary>
		private bool			m_bDefaultPaperSource = true;
		private Printing.PaperKind	 m_paperSize;
		private string	 _paperName;
		/// <summary>
		/// The width and height are kept in inches. -1 marks an unknown value that the getters
		/// resolve from the default printer.
		/// </summary>
		private float			m_paperWidth;
		private float			m_paperHeight;
		private PageOrientation	m_orientation;
		private Duplex			m_duplex;
		private PrinterCollate	m_collate;
        /// <summary>
        /// This list is shared by all instances, built lazily under _mutex by KnownPaperSizes, and
        /// never rebuilt afterwards.
        /// </summary>
        private static IList<KnownPaperSize> _knownPaperSizes;
        private static readonly object _mutex = new object();
        /// <summary>
        /// One row of the paper table. PaperSize is in millimetres when IsMetric is true, and
        /// otherwise in thousandths of an inch.
        /// </summary>
        private struct KnownPaperSize
        {
            public readonly Printing.PaperKind PaperKind;
            public readonly string Name;
            public readonly Size PaperSize;
            public readonly bool IsMetric;

            /// <summary>
            /// Name is always left null by this constructor.
            /// </summary>
            public KnownPaperSize(Printing.PaperKind paperKind, Size paperSize, bool isMetric)
            {
                PaperKind = paperKind;
                PaperSize = paperSize;
                IsMetric = isMetric;
                Name = null;
            }
        }
        #endregion Members

        #region IDisposable

        /// <summary>
        /// Makes Dispose idempotent: the unhook runs at most once.
        /// </summary>
        private bool _disposed;

		/// <summary>
		/// Only the disposing path does work. It detaches MarginsChanged and drops the Margins
		/// reference, so later edits to that Margins no longer raise Changed here. After disposal
		/// the Margins getter returns null.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;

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

		/// <summary>
		/// Disposes with disposing set to true. No finalizer is declared, so the false path is only
		/// reached by a derived class calling Dispose(false).
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}

}
