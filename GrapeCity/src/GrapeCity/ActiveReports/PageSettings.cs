/*
 * Holds a report's page and printer options (margins, gutter, paper kind and size in inches, paper
 * source, orientation, duplex and collate) and raises Changed when a setter actually alters a
 * value or the attached Margins object reports a change. Setters validate their input, then go
 * through UpdateValue or an equality check, so assigning the current value raises nothing. A
 * static table of known paper kinds supplies inch sizes when PaperKind is set. The default
 * printer's paper size is consulted only when a width or height holds -1. XMLRead calls Reset and
 * then overwrites fields from attributes stored as 1/1440-inch integers, while XMLWrite omits
 * values it treats as defaults.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Internal;
using Margins = GrapeCity.ActiveReports.Document.Section.Margins;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Represents page settings for the report.
	/// </summary>
	public class PageSettings : IDisposable
	{
		/// <summary>
		/// Guards the one-time construction of the shared paper-size table; because it is static, a
		/// single lock serves every instance.
		/// </summary>
		private static readonly object _mutex = new object();
		/// <summary>
		/// Owned margins object; this instance stays subscribed to its Changed event so that edits
		/// made directly on it surface as this object's Changed, and the subscription moves
		/// whenever the instance is replaced.
		/// </summary>
		private Margins m_margins;
		/// <summary>
		/// When true, XMLWrite omits PaperBin and PaperBinName; XMLRead clears it as soon as a
		/// PaperBin attribute is found.
		/// </summary>
		private bool m_bDefaultPaperSource = true;
		/// <summary>
		/// When true, XMLWrite omits PaperSize, PaperWidth, PaperHeight and PaperName; any
		/// assignment to PaperKind, or a PaperSize attribute read by XMLRead, clears it.
		/// </summary>
		private bool m_bDefaultPaperSize = true;

		/// <summary>
		/// Gutter width in inches; the setter rejects negatives, and XMLWrite writes it only when
		/// nonzero.
		/// </summary>
		private float m_gutter;
		/// <summary>
		/// Reset sets it to 0; XMLWrite emits a GutterDirection attribute only when it is nonzero,
		/// and then always writes 0.
		/// </summary>
		private short m_gutterDirection;
		private bool m_bMirrorMargins;

		private PaperSourceKind m_paperSource;
		private string m_paperSourceName;

		/// <summary>
		/// Selected paper kind; the width and height below are recomputed from the known-size table
		/// whenever it changes to a kind other than Custom.
		/// </summary>
		private PaperKind m_paperSize;
		private string _paperName;
		/// <summary>
		/// Paper width and height in inches; -1 in either one makes both getters fill them from the
		/// default printer through GetPrinterSettings.
		/// </summary>
		private float m_paperWidth;
		private float m_paperHeight;

		private PageOrientation m_orientation;

		private Duplex m_duplex;

		private PrinterCollate m_collate;

		/// <summary>
		/// Letter size in inches, used by Reset and as the fallback of GetPrinterSettings whenever
		/// the printer cannot be queried.
		/// </summary>
		private const float PaperLetterWidthIn = 8.5f;
		private const float PaperLetterHeightIn = 11f;

		/// <summary>
		/// One row of the paper table: the kind, its width and height as integers, and the unit
		/// those integers use.
		/// </summary>
		private struct PaperSizeEntry
		{
			public readonly PaperKind PaperKind;
			public readonly string Name;
			/// <summary>
			/// Width and height in millimetres when IsMetric is true, otherwise in thousandths of
			/// an inch; CalcKnownPaperSize converts either to inches.
			/// </summary>
			public readonly Size PaperSize;
			public readonly bool IsMetric;

			public PaperSizeEntry(PaperKind pk, Size size, bool sizeInMm)
			{
				PaperKind = pk;
				PaperSize = size;
				IsMetric = sizeInMm;
				// The constructor takes no name, so every entry it builds carries a null Name.
				Name = null;
			}
		}
		/// <summary>
		/// Built lazily by KnownPaperSizes, then shared by all instances for the life of the
		/// process.
		/// </summary>
		private static IList<PaperSizeEntry> _knownPaperSizes;

		/// <summary>
		/// Represents printer collation options.
		/// </summary>
		public enum PrinterCollate
		{
			Default = 0,
			Collate = 1,
			DontCollate = 2
		}

		#region PrinterSettings

		/// <summary>
		/// Creates PageSettings with default values.
		/// </summary>
		public PageSettings()
		{
			// Reset both fills the defaults and creates the Margins object, so every field is
			// usable once construction returns.
			Reset();
		}

		/// <summary>
		/// Resets printer PageSettings to default values.
		/// </summary>
		internal void Reset()
		{
			// Fields are assigned directly rather than through the setters, so a reset raises no
			// Changed event, and XMLRead can overwrite fields afterwards without notifications.
			m_gutterDirection = 0;
			// Default gutter and margins are parsed with the invariant culture, so the decimal
			// separator in the resource text does not depend on the thread's culture.
			m_gutter = float.Parse(Resources.PageSettings_DefaultGutter, CultureInfo.InvariantCulture);
			m_bMirrorMargins = bool.Parse(Resources.PageSettings_DefaultMirrorMargins);
			m_bDefaultPaperSize = true;
			m_bDefaultPaperSource = true;
			m_orientation = PageOrientation.Default;
			m_collate = PrinterCollate.Default;
			m_paperSource = PaperSourceKind.AutomaticFeed;
			m_paperSourceName = null;
			m_paperSize = PaperKind.Letter;
			_paperName = string.Empty;
			m_paperWidth = PaperLetterWidthIn;
			m_paperHeight = PaperLetterHeightIn;
			m_collate = PrinterCollate.Default;
			m_duplex = Duplex.Default;
			// The old margins object is unsubscribed before it is replaced so it no longer
			// forwards edits here; on the first call from the constructor the field is still null.
			if (m_margins != null)
			{
				m_margins.Changed -= MarginsChanged;
			}
			m_margins = new Margins(
				float.Parse(Resources.PageSettings_DefaultLeftMargin, CultureInfo.InvariantCulture),
				float.Parse(Resources.PageSettings_DefaultTopMargin, CultureInfo.InvariantCulture),
				float.Parse(Resources.PageSettings_DefaultRightMargin, CultureInfo.InvariantCulture),
				float.Parse(Resources.PageSettings_DefaultBottomMargin, CultureInfo.InvariantCulture));
			// Subscribing the fresh object keeps the rule that edits made through Margins raise
			// this object's Changed.
			m_margins.Changed += MarginsChanged;
		}

		/// <summary>
		/// Specifies the widths of the left, right, top, and bottom margins.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue(null)]
		public Margins Margins
		{
			get
			{
				return m_margins;
			}
			set
			{
				// Null is refused because XMLWrite and this setter's own comparison dereference
				// the field without checks.
				if (value == null)
					throw new ArgumentNullException(nameof(value));
				// Reassigning the same instance is a no-op and raises nothing.
				if (ReferenceEquals(m_margins, value))
					return;

				// A different instance with the same four sides is discarded. The field keeps the
				// old object and stays subscribed to it, so later edits to the passed instance
				// raise nothing here. For example, assigning new margins of 1,1,1,1 while the
				// current ones are 1,1,1,1 leaves the old instance in place.
				if (m_margins.Left != value.Left ||
					m_margins.Top != value.Top ||
					m_margins.Right != value.Right ||
					m_margins.Bottom != value.Bottom)
				{

					// The subscription moves from the old object to the new one before raising, so
					// Changed handlers already see the new margins.
					m_margins.Changed -= MarginsChanged;
					m_margins = value;
					m_margins.Changed += MarginsChanged;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Forwards any change reported by the owned Margins object as a change of these page
		/// settings.
		/// </summary>
		private void MarginsChanged(object sender, EventArgs e)
		{
			RaiseChanged();
		}

		/// <summary>
		/// Specifies the width of the gutter margin.
		/// </summary>
		[Description("Sets/returns gutter margin")]
		[DefaultValue(0f)]
		public float Gutter
		{
			get { return m_gutter; }
			set
			{
				// Negative gutters are rejected before comparison; zero is allowed and is the
				// value XMLWrite omits.
				if (value < 0)
				{
					throw new ArgumentException(Resources.PageSettingsException1);
				}

				UpdateValue(ref m_gutter, value);
			}
		}

		/// <summary>
		/// Shared setter path: it assigns and raises Changed only when CompareTo reports a
		/// difference, so setting the current value is silent. The value is boxed for the
		/// non-generic IComparable call. For example, setting Orientation to its present value
		/// raises nothing.
		/// </summary>
		private void UpdateValue<T>(ref T member, T value) where T : struct, IComparable
		{
			if (member.CompareTo(value) != 0)
			{
				member = value;
				RaiseChanged();
			}
		}

		/// <summary>
		/// Specify whether the margins of the report will be reflected in RTF and DOCX exports.
		/// </summary>
		[DefaultValue(false)]
		public bool MirrorMargins
		{
			get { return m_bMirrorMargins; }
			set
			{
				UpdateValue(ref m_bMirrorMargins, value);
			}
		}

		/// <summary>
		/// Use the default printer paper source.
		/// Ignore <see cref="PaperSource"/> and <see cref="PaperSourceName"/>.
		/// </summary>
		[DefaultValue(true)]
		public bool DefaultPaperSource
		{
			get { return m_bDefaultPaperSource; }
			set 
			{ 
				UpdateValue(ref m_bDefaultPaperSource, value);
			}
		}

		/// <summary>
		/// Value indicating the specific printer paper source.
		/// </summary>
		/// <remarks>
		/// Various paper input types may be present on the printer.
		/// PageSetting.PaperSource indicates which input bin should be used. 
		/// If none of the PaperSourceKind values apply to your printer, then
		/// you can use the PaperSourceName property to specify a custom input source
		/// for your printer. PaperSourceKind value must be PaperSourceKind.Custom if
		/// PaperSourceName is used.
		/// </remarks>
		[DefaultValue(PaperSourceKind.AutomaticFeed)]
		public PaperSourceKind PaperSource
		{
			get { return m_paperSource; }
			set
			{
				UpdateValue(ref m_paperSource, value);
			}
		}

		/// <summary>
		/// Convenience property used to specify a custom paper source, not represented by
		/// any from the PaperSourceKind enumeration.
		/// </summary>
		/// <remarks>PaperSource property must be PaperSourceKind.Custom when this property used.</remarks>
		[DefaultValue(null)]
		public string PaperSourceName
		{
			get { return m_paperSourceName; }
			set
			{
				// String inequality is ordinal, and null and empty count as different, so
				// switching between them raises Changed.
				if (m_paperSourceName != value)
				{
					m_paperSourceName = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// If this property set to true printer paper size settings determined by the property <see cref="PageSettings.PaperKind"/> will be ignored.
		/// PaperKind, PaperHeight and PaperWidth properties will get theirs values from printer paper size settings.
		/// </summary>
		[DefaultValue(true)]
		public bool DefaultPaperSize
		{
			get { return m_bDefaultPaperSize; }
			set 
			{ 
				UpdateValue(ref m_bDefaultPaperSize, value);
			}
		}

		/// <summary>
		/// Double-checked lazy initialisation: the unlocked null test skips the lock once the table
		/// exists, and the second test inside the lock stops a waiting thread from building it
		/// again.
		/// </summary>
		private static IList<PaperSizeEntry> KnownPaperSizes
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

						// Lookups scan in order and stop at the first matching kind. Rows entered
						// as 0 x 0 come back from CalcKnownPaperSize as a zero size.
						_knownPaperSizes = new List<PaperSizeEntry>
						{
							new PaperSizeEntry(PaperKind.A2, new Size(420, 594), true),
							new PaperSizeEntry(PaperKind.A3, new Size(297, 420), true),
							new PaperSizeEntry(PaperKind.A3Extra, new Size(322, 445), true),
							new PaperSizeEntry(PaperKind.A3ExtraTransverse, new Size(322, 445), true),
							new PaperSizeEntry(PaperKind.A3Rotated, new Size(420, 297), true),
							new PaperSizeEntry(PaperKind.A3Transverse, new Size(297, 420), true),
							new PaperSizeEntry(PaperKind.A4, new Size(210, 297), true),
							new PaperSizeEntry(PaperKind.A4Extra, new Size(236, 322), true),
							new PaperSizeEntry(PaperKind.A4Plus, new Size(210, 330), true),
							new PaperSizeEntry(PaperKind.A4Rotated, new Size(297, 210), true),
							new PaperSizeEntry(PaperKind.A4Small, new Size(210, 297), true),
							new PaperSizeEntry(PaperKind.A4Transverse, new Size(210, 297), true),
							new PaperSizeEntry(PaperKind.A5, new Size(148, 210), true),
							new PaperSizeEntry(PaperKind.A5Extra, new Size(174, 235), true),
							new PaperSizeEntry(PaperKind.A5Rotated, new Size(210, 148), true),
							new PaperSizeEntry(PaperKind.A5Transverse, new Size(148, 210), true),
							new PaperSizeEntry(PaperKind.A6, new Size(105, 148), true),
							new PaperSizeEntry(PaperKind.A6Rotated, new Size(148, 105), true),
							new PaperSizeEntry(PaperKind.APlus, new Size(227, 356), true),
							new PaperSizeEntry(PaperKind.B4, new Size(250, 353), true),
							new PaperSizeEntry(PaperKind.B4Envelope, new Size(250, 353), true),
							new PaperSizeEntry(PaperKind.B4JisRotated, new Size(364, 257), true),
							new PaperSizeEntry(PaperKind.B5, new Size(176, 250), true),
							new PaperSizeEntry(PaperKind.B5Envelope, new Size(176, 250), true),
							new PaperSizeEntry(PaperKind.B5Extra, new Size(201, 276), true),
							new PaperSizeEntry(PaperKind.B5JisRotated, new Size(257, 182), true),
							new PaperSizeEntry(PaperKind.B5Transverse, new Size(182, 257), true),
							new PaperSizeEntry(PaperKind.B6Envelope, new Size(176, 125), true),
							new PaperSizeEntry(PaperKind.B6Jis, new Size(128, 182), true),
							new PaperSizeEntry(PaperKind.B6JisRotated, new Size(182, 128), true),
							new PaperSizeEntry(PaperKind.BPlus, new Size(305, 487), true),
							new PaperSizeEntry(PaperKind.C3Envelope, new Size(324, 458), true),
							new PaperSizeEntry(PaperKind.C4Envelope, new Size(229, 324), true),
							new PaperSizeEntry(PaperKind.C5Envelope, new Size(162, 229), true),
							new PaperSizeEntry(PaperKind.C65Envelope, new Size(114, 229), true),
							new PaperSizeEntry(PaperKind.C6Envelope, new Size(114, 162), true),

							new PaperSizeEntry(PaperKind.CSheet, new Size(17000, 22000), false),
							new PaperSizeEntry(PaperKind.DLEnvelope, new Size(110, 220), true),
							new PaperSizeEntry(PaperKind.DSheet, new Size(22000, 34000), false),
							new PaperSizeEntry(PaperKind.ESheet, new Size(34000, 44000), false),
							new PaperSizeEntry(PaperKind.Executive, new Size(7250, 10500), false),
							new PaperSizeEntry(PaperKind.Folio, new Size(8500, 13000), false),
							new PaperSizeEntry(PaperKind.GermanLegalFanfold, new Size(8500, 13000), false),
							new PaperSizeEntry(PaperKind.GermanStandardFanfold, new Size(8500, 12000), false),

							new PaperSizeEntry(PaperKind.InviteEnvelope, new Size(220, 220), true),
							new PaperSizeEntry(PaperKind.IsoB4, new Size(250, 353), true),
							new PaperSizeEntry(PaperKind.ItalyEnvelope, new Size(110, 230), true),
							new PaperSizeEntry(PaperKind.JapaneseDoublePostcard, new Size(200, 148), true),
							new PaperSizeEntry(PaperKind.JapaneseDoublePostcardRotated, new Size(148, 200), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeChouNumber3, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeChouNumber3Rotated, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeChouNumber4, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeChouNumber4Rotated, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeKakuNumber2, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeKakuNumber2Rotated, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeKakuNumber3, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeKakuNumber3Rotated, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeYouNumber4, new Size(0, 0), true),
							new PaperSizeEntry(PaperKind.JapaneseEnvelopeYouNumber4Rotated, new Size(0, 0), true),

							new PaperSizeEntry(PaperKind.JapanesePostcard, new Size(100, 148), true),
							new PaperSizeEntry(PaperKind.JapanesePostcardRotated, new Size(148, 100), true),

							new PaperSizeEntry(PaperKind.Ledger, new Size(17000, 11000), false),
							new PaperSizeEntry(PaperKind.Legal, new Size(8500, 14000), false),
							new PaperSizeEntry(PaperKind.LegalExtra, new Size(9275, 15000), false),
							new PaperSizeEntry(PaperKind.Letter, new Size(8500, 11000), false),
							new PaperSizeEntry(PaperKind.LetterExtra, new Size(9275, 12000), false),
							new PaperSizeEntry(PaperKind.LetterExtraTransverse, new Size(9275, 12000), false),
							new PaperSizeEntry(PaperKind.LetterPlus, new Size(8500, 12690), false),
							new PaperSizeEntry(PaperKind.LetterRotated, new Size(11000, 8500), false),
							new PaperSizeEntry(PaperKind.LetterSmall, new Size(8500, 11000), false),
							new PaperSizeEntry(PaperKind.LetterTransverse, new Size(8275, 11000), false),
							new PaperSizeEntry(PaperKind.MonarchEnvelope, new Size(3875, 7500), false),
							new PaperSizeEntry(PaperKind.Note, new Size(8500, 11000), false),
							new PaperSizeEntry(PaperKind.Number10Envelope, new Size(4125, 9500), false),
							new PaperSizeEntry(PaperKind.Number11Envelope, new Size(4500, 10375), false),
							new PaperSizeEntry(PaperKind.Number12Envelope, new Size(4750, 11000), false),
							new PaperSizeEntry(PaperKind.Number14Envelope, new Size(5000, 11500), false),
							new PaperSizeEntry(PaperKind.Number9Envelope, new Size(3875, 8875), false),

							new PaperSizeEntry(PaperKind.PersonalEnvelope, new Size(3625, 6500), false),
							new PaperSizeEntry(PaperKind.Prc16K, new Size(146, 215), true),
							new PaperSizeEntry(PaperKind.Prc16KRotated, new Size(146, 215), true),
							new PaperSizeEntry(PaperKind.Prc32K, new Size(97, 151), true),
							new PaperSizeEntry(PaperKind.Prc32KBig, new Size(97, 151), true),
							new PaperSizeEntry(PaperKind.Prc32KBigRotated, new Size(151, 97), true),
							new PaperSizeEntry(PaperKind.Prc32KRotated, new Size(151, 97), true),

							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber1, new Size(102, 165), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber10, new Size(324, 458), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber10Rotated, new Size(458, 324), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber1Rotated, new Size(165, 102), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber2, new Size(102, 176), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber2Rotated, new Size(176, 102), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber3, new Size(125, 176), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber3Rotated, new Size(176, 125), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber4, new Size(110, 208), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber4Rotated, new Size(208, 110), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber5, new Size(110, 220), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber5Rotated, new Size(220, 110), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber6, new Size(120, 230), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber6Rotated, new Size(230, 120), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber7, new Size(160, 230), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber7Rotated, new Size(230, 160), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber8, new Size(120, 309), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber8Rotated, new Size(309, 120), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber9, new Size(229, 324), true),
							new PaperSizeEntry(PaperKind.PrcEnvelopeNumber9Rotated, new Size(324, 229), true),

							new PaperSizeEntry(PaperKind.Quarto, new Size(215, 275), true),
							new PaperSizeEntry(PaperKind.Standard10x11, new Size(10000, 11000), false),
							new PaperSizeEntry(PaperKind.Standard10x14, new Size(10000, 14000), false),
							new PaperSizeEntry(PaperKind.Standard11x17, new Size(11000, 17000), false),
							new PaperSizeEntry(PaperKind.Standard12x11, new Size(12000, 11000), false),
							new PaperSizeEntry(PaperKind.Standard15x11, new Size(15000, 11000), false),
							new PaperSizeEntry(PaperKind.Standard9x11, new Size(9000, 11000), false),

							new PaperSizeEntry(PaperKind.Statement, new Size(5500, 8500), false),
							new PaperSizeEntry(PaperKind.Tabloid, new Size(11000, 17000), false),
							new PaperSizeEntry(PaperKind.TabloidExtra, new Size(11690, 18000), false),
							new PaperSizeEntry(PaperKind.USStandardFanfold, new Size(14875, 11000), false),
						};
					}
				}
				// Reached without locking once the list exists, and also by the thread that just
				// built it.
				return _knownPaperSizes;
			}
		}

		/// <summary>
		/// Gets paper size in inches by paper kind.
		/// </summary>
		/// <param name="paperKind">Paper kind.</param>
		/// <returns>Paper size in inches.</returns>
		public static SizeF CalcKnownPaperSize(PaperKind paperKind)
		{
			// Linear scan: metric entries are divided by 25.4 millimetres per inch and the others
			// by 1000. For example, A4 at 210 x 297 gives about 8.27 x 11.69, and Letter at 8500 x
			// 11000 gives 8.5 x 11.
			foreach (var ps in KnownPaperSizes)
			{
				if (ps.PaperKind != paperKind)
					continue;

				if (ps.IsMetric)
					return new SizeF(ps.PaperSize.Width / 25.4f, ps.PaperSize.Height / 25.4f);

				return new SizeF(ps.PaperSize.Width / 1000f, ps.PaperSize.Height / 1000f);
			}

			// Kinds absent from the table, Custom among them, yield 0 x 0.
			return new SizeF(0, 0);
		}

		/// <summary>
		/// Specifies the paper size of the document.
		/// </summary>
		[DefaultValue(PaperKind.Letter)]
		public PaperKind PaperKind
		{
			get
			{
				return m_paperSize;
			}
			set
			{
				// Enum.IsDefined rejects integers cast to PaperKind that name no member, so only
				// named kinds reach the table lookup.
				if (!Enum.IsDefined(typeof(PaperKind), value))
				{
					throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(PaperKind));
				}

				if (m_paperSize != value)
				{
					m_paperSize = value;
					// For Custom, the current width and height are kept, so a size set earlier
					// through PaperWidth and PaperHeight survives. Any other kind overwrites both
					// with the table size; switching to Legal, for example, sets 8.5 x 14.
					if (PaperKind.Custom != m_paperSize)
					{
						SizeF paperSize = CalcKnownPaperSize(m_paperSize);
						m_paperWidth = paperSize.Width;
						m_paperHeight = paperSize.Height;
					}
					RaiseChanged();
				}

				// Runs even when the kind is unchanged, so any assignment opts out of the
				// printer's default paper size and makes XMLWrite store the paper attributes; this
				// flag change by itself raises no Changed.
				m_bDefaultPaperSize = false;
			}
		}

		/// <summary>
		/// Paper name
		/// </summary>
		[DefaultValue("")]
		public string PaperName
		{
			get
			{
				return _paperName;
			}
			set
			{
				// Same ordinal comparison as PaperSourceName; Reset starts it as an empty string,
				// and null is accepted.
				if (_paperName != value)
				{
					_paperName = value;
					RaiseChanged();
				}
			}
		}

		/// <summary>
		/// Specifies the width of the paper.
		/// </summary>
		[DefaultValue(-1f)]
		public float PaperWidth
		{
			get 
			{
				// -1 in either dimension acts as a marker to ask the printer. GetPrinterSettings
				// overwrites both fields, so the getter returns the printer's size, or Letter if
				// it cannot be read. The setters below refuse negative values.
				if (m_paperWidth == -1
					|| m_paperHeight == -1)
				{
					GetPrinterSettings();
				}
				return m_paperWidth;
			}
			set
			{
				// Negative widths are refused; zero is accepted.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException(Resources.PageSettingsException2);
				}

				UpdateValue(ref m_paperWidth, value);
			}
		}

		/// <summary>
		/// Specifies the height of the paper.
		/// </summary>
		[DefaultValue(-1f)]
		public float PaperHeight
		{
			get
			{ 
				// Same test as in PaperWidth, so whichever getter runs first triggers the printer
				// query, and that query fills both fields.
				if (m_paperWidth == -1
					|| m_paperHeight == -1)
				{
					GetPrinterSettings();
				}
				return m_paperHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException(Resources.PageSettingsException3);
				}
				UpdateValue(ref m_paperHeight, value);
			}
		}

		/// <summary>
		/// Specifies the paper orientation for the document.
		/// </summary>
		[DefaultValue(PageOrientation.Default)]
		public PageOrientation Orientation
		{
			get
			{
				return m_orientation;
			}
			set
			{
				// Enum.IsDefined refuses numeric values with no member; valid ones go through
				// UpdateValue, so an unchanged orientation raises nothing.
				if (!Enum.IsDefined(typeof(PageOrientation), value))
				{
					throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(PageOrientation));
				}

				UpdateValue(ref m_orientation, value);
			}
		}

		/// <summary>
		/// Specifies the printer's duplex setting.
		/// </summary>
		/// <remarks>The printer driver should support duplex printing.</remarks>
		[DefaultValue(Duplex.Default)]
		public Duplex Duplex
		{
			get
			{
				return m_duplex;
			}
			set
			{
				// Same validation as Orientation: undefined numeric values throw, and defined ones
				// reach UpdateValue.
				if (!Enum.IsDefined(typeof(Duplex), value))
				{
					throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(Duplex));
				}

				UpdateValue(ref m_duplex, value);
			}
		}

		/// <summary>
		/// Specifies the printer's collate setting.
		/// </summary>
		[DefaultValue(PrinterCollate.Default)]
		public PrinterCollate Collate
		{
			get
			{
				return m_collate;
			}
			set
			{
				// Undefined numbers cast to PrinterCollate throw here. Only Default, Collate and
				// DontCollate pass.
				if (!Enum.IsDefined(typeof(PrinterCollate), value))
				{
					throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(PrinterCollate));
				}

				UpdateValue(ref m_collate, value);
			}
		}

		#endregion

		/// <summary>
		/// Single point that raises Changed, with this instance as sender; with no subscribers the
		/// null-conditional call does nothing.
		/// </summary>
		private void RaiseChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Occurs when any of the page setting properties has changed.</summary>
		public event EventHandler Changed;

		#region DocumentLoad/Save
		/// <summary>
		/// Load PageSettings from an XML node
		/// </summary>
		/// <param name="node">xml which has loaded by Reader class</param>
		internal void XMLRead(XmlNode node)
		{
			// A null node is refused before any field is touched, so a failed call leaves the
			// settings unchanged.
			if (node == null)
				throw new ArgumentNullException(nameof(node));

			// The Reset call below runs before any attribute is read, so anything absent from the
			// node keeps its default rather than an earlier value.
			String strValue = null;
			int nValue = 0;

			// reset params
			Reset();

			// loading
			if (PropertyNames2.ReadInt32(node, "LeftMargin", ref nValue))
				m_margins.Left = (float)nValue / 1440;

			// Stored values are integers in 1/1440 inch; dividing by 1440 gives inches, so 720
			// becomes 0.5.
			if (PropertyNames2.ReadInt32(node, "RightMargin", ref nValue))
				m_margins.Right = (float)nValue / 1440;

			if (PropertyNames2.ReadInt32(node, "TopMargin", ref nValue))
				m_margins.Top = (float)nValue / 1440;

			if (PropertyNames2.ReadInt32(node, "BottomMargin", ref nValue))
				m_margins.Bottom = (float)nValue / 1440;

			// The gutter is written straight to the field, bypassing the Gutter setter's negative
			// check and its Changed event.
			if (PropertyNames2.ReadInt32(node, "GutterMargin", ref nValue))
				m_gutter = (float)nValue / 1440;

			PropertyNames2.ReadBool(node, "MirrorMargins", ref m_bMirrorMargins);

			// The presence of PaperSize alone clears the default-size flag. PaperName, PaperWidth
			// and PaperHeight are read only inside this branch, so they are ignored without
			// PaperSize. The kind is cast without Enum.IsDefined, and the table is not consulted,
			// so the size comes only from these attributes or Reset's Letter values.
			if (PropertyNames2.ReadInt32(node, "PaperSize", ref nValue))
			{
				m_bDefaultPaperSize = false;
				m_paperSize = (PaperKind)nValue;

				if (PropertyNames2.ReadString(node, "PaperName", ref strValue))
				{
					_paperName = strValue;
				}

				if (PropertyNames2.ReadInt32(node, "PaperWidth", ref nValue))
				{
					m_paperWidth = (float)nValue / 1440;
				}

				if (PropertyNames2.ReadInt32(node, "PaperHeight", ref nValue))
				{
					m_paperHeight = (float)nValue / 1440;
				}
			}

			// Cast directly from the stored integer, without the Enum.IsDefined check the
			// Orientation setter applies.
			if (PropertyNames2.ReadInt32(node, "Orientation", ref nValue))
				m_orientation = (PageOrientation)nValue;

			// A PaperBin attribute marks the source as explicitly chosen, which makes XMLWrite
			// write it back.
			if (PropertyNames2.ReadInt32(node, "PaperBin", ref nValue))
			{
				m_bDefaultPaperSource = false;
				m_paperSource = (PaperSourceKind)nValue;
			}

			// PaperBinName is read whether or not PaperBin is present.
			PropertyNames2.ReadString(node, "PaperBinName", ref m_paperSourceName);

			// load after '<PaperBinName>' and overwrite user name if predefined
			if (PropertyNames2.ReadInt32(node, "PaperBin", ref nValue))
			{
				m_bDefaultPaperSource = false;
				m_paperSource = (PaperSourceKind)nValue;
			}

			// File codes are 1 for Simplex, 2 for Horizontal and 3 for Vertical; any other number
			// leaves the Duplex.Default set by Reset. XMLWrite emits the same codes.
			if (PropertyNames2.ReadInt32(node, "Duplex", ref nValue))
			{
				switch (nValue)
				{
					case 1:
						m_duplex = Duplex.Simplex; break;
					case 2:
						m_duplex = Duplex.Horizontal; break;
					case 3:
						m_duplex = Duplex.Vertical; break;
				}
			}

			// File codes differ from the enum's numbers: 0 maps to DontCollate (enum value 2) and
			// 1 to Collate (enum value 1). Other numbers keep Default.
			if (PropertyNames2.ReadInt32(node, "Collate", ref nValue))
			{
				switch (nValue)
				{
					case 0:
						m_collate = PrinterCollate.DontCollate; break;
					case 1:
						m_collate = PrinterCollate.Collate; break;
				}
			}
		}
		/// <summary>
		/// Save PageSettings to an XML node
		/// </summary>
		/// <param name="layoutDoc">xml which has loaded by Reader class</param>
		internal void XMLWrite(XmlDocument layoutDoc)
		{
			// Besides a non-null document, the document needs a root element, since the new
			// element is appended to DocumentElement.
			if (layoutDoc == null)
				throw new ArgumentNullException(nameof(layoutDoc));

			// create node
			XmlElement elmPageSettings = layoutDoc.CreateElement("PageSettings");
			// Each call appends a new PageSettings element, so calling twice on one document
			// leaves two of them.
			layoutDoc.DocumentElement.AppendChild(elmPageSettings);

			int nValue;

			// A margin of exactly 1 inch is omitted, and XMLRead then leaves that side at Reset's
			// default. Adding 0.5 before truncating rounds to the nearest 1/1440 inch: 0.1235 inch
			// gives 177.84 + 0.5 = 178.34, stored as 178.
			if (m_margins.Left != 1f)
			{
				nValue = (int)(m_margins.Left * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "LeftMargin", nValue);
			}

			if (m_margins.Right != 1f)
			{
				nValue = (int)(m_margins.Right * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "RightMargin", nValue);
			}

			if (m_margins.Top != 1f)
			{
				nValue = (int)(m_margins.Top * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "TopMargin", nValue);
			}

			if (m_margins.Bottom != 1f)
			{
				nValue = (int)(m_margins.Bottom * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "BottomMargin", nValue);
			}

			// Only a nonzero gutter is written, using the same rounding as the margins.
			if (m_gutter != 0)
			{
				nValue = (int)(m_gutter * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "GutterMargin", nValue);
			}

			if (m_bMirrorMargins)
				ReportUtilities.WriteBoolAttr(elmPageSettings, "MirrorMargins", true);

			// Paper attributes are written as a group only when the size is not the printer
			// default. Width and height are written even for table kinds, so the file keeps the
			// exact inches in force when saved.
			if (!m_bDefaultPaperSize)
			{
				ReportUtilities.WriteI4Attr(elmPageSettings, "PaperSize", (int)m_paperSize);

				nValue = (int)(m_paperWidth * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "PaperWidth", nValue);

				nValue = (int)(m_paperHeight * 1440 + 0.5f);
				ReportUtilities.WriteI4Attr(elmPageSettings, "PaperHeight", nValue);

				ReportUtilities.WriteStringAttr(elmPageSettings, "PaperName", _paperName);
			}

			if (m_orientation != PageOrientation.Default)
			{
				ReportUtilities.WriteI4Attr(elmPageSettings, "Orientation", (int)m_orientation);
			}

			// PaperBinName is written only for Custom, matching the rule that a source name
			// requires PaperSourceKind.Custom.
			if (!m_bDefaultPaperSource)
			{
				ReportUtilities.WriteI4Attr(elmPageSettings, "PaperBin", (int)m_paperSource);

				if (m_paperSource == PaperSourceKind.Custom)
					ReportUtilities.WriteStringAttr(elmPageSettings, "PaperBinName", m_paperSourceName);
			}

			// Writes the same 1 to 3 codes that XMLRead decodes; Default writes nothing.
			if (m_duplex != Duplex.Default)
			{
				switch (m_duplex)
				{
					case Duplex.Simplex:
						ReportUtilities.WriteI4Attr(elmPageSettings, "Duplex", 1);
						break;

					case Duplex.Horizontal:
						ReportUtilities.WriteI4Attr(elmPageSettings, "Duplex", 2);
						break;

					case Duplex.Vertical:
						ReportUtilities.WriteI4Attr(elmPageSettings, "Duplex", 3);
						break;
				}
			}

			// Writes 1 for Collate and 0 for DontCollate, the mapping XMLRead expects; Default
			// writes nothing.
			if (m_collate != PrinterCollate.Default)
			{
				if (m_collate == PrinterCollate.Collate)
					ReportUtilities.WriteI4Attr(elmPageSettings, "Collate", 1);
				else if (m_collate == PrinterCollate.DontCollate)
					ReportUtilities.WriteI4Attr(elmPageSettings, "Collate", 0);
			}

			if (m_gutterDirection != 0)
			{
				ReportUtilities.WriteI4Attr(elmPageSettings, "GutterDirection",
					0); // because other values isn't supported
			}
		}

		#endregion

		private void GetPrinterSettings()
		{
			// Letter is set first, so an early return or a failure below still leaves a usable
			// size. The printer object gets a Windows printer only when running on Windows in a
			// fully trusted domain, and null otherwise.
			m_paperWidth = PaperLetterWidthIn;
			m_paperHeight = PaperLetterHeightIn;
			Printing.Printer printDoc = new Printing.Printer(ReportUtilities.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted ? GrapeCity.ActiveReports.Tools.WinCoreTools.GetWinPrinter() : null);
			// Without default page settings, the Letter values set above stand.
			if (printDoc.DefaultPageSettings == null)
				return;
			try
			{
				// The printer's size is used only when its settings are valid and a paper size
				// exists. It is divided by 100 as hundredths of an inch, so 850 x 1100 gives 8.5 x
				// 11.
				if (printDoc.DefaultPageSettings.PrinterSettings.IsValid &&
					printDoc.DefaultPageSettings.PaperSize != null)
				{
					m_paperWidth = printDoc.DefaultPageSettings.PaperSize.Width / 100f;
					m_paperHeight = printDoc.DefaultPageSettings.PaperSize.Height / 100f;
				}
			}
			catch (Exception)
			{
				// Any failure while querying the printer restores Letter rather than leaving one
				// dimension updated and the other not.
				m_paperWidth = PaperLetterWidthIn;
				m_paperHeight = PaperLetterHeightIn;
			}
		}

		#region IDisposable Members
		/// <summary>
		/// Set once cleanup has run, so repeated Dispose calls do nothing.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Actual Dispose method
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Only the disposing path does work; a call with false does nothing.
			if (disposing)
			{
				if (!_disposed)
				{
					if (m_margins != null)
					{
						// Detaches from the margins object so it stops holding this instance
						// through its event; afterwards the Margins getter returns null.
						m_margins.Changed -= MarginsChanged;
						m_margins = null;
					}
					_disposed = true;
				}
			}
		}

		/// <summary>
		/// Disposes the objects, cleanes memory
		/// </summary>
		public void Dispose()
		{
			// Derived classes extend cleanup by overriding Dispose(bool), which this method always
			// calls with true.
			Dispose(true);
		}
		#endregion
	}
}
