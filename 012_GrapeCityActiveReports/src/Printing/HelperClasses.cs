using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Provides the standard printer paper sizes.
    /// </summary>
    public static class PaperSizesProvider
    {
        /// <summary>
        /// Returns the descriptors of the standard printer paper sizes.
        /// </summary>
        /// <returns>The available standard paper sizes.</returns>
        public static PaperDescriptor[] GetPaperSizes()
        {
            // This returns the shared table itself rather than a copy.
            return _sizes;
        }

        /// <summary>
        /// The array is created once and the same instance is returned on every call, so an element
        /// changed through the returned array is seen by all later callers. The entries are in
        /// table order, not sorted by kind or size. Every width and height is parsed from a unit
        /// string through the Length cast, in inches or millimetres, when the class is first
        /// initialised.
        /// </summary>
        private static PaperDescriptor[] _sizes = new PaperDescriptor[] { 
            new PaperDescriptor(PaperKind.Letter, (Length)"8.5in", (Length)"11in"),
			new PaperDescriptor(PaperKind.LetterSmall, (Length)"8.5in", (Length)"11in"),
			new PaperDescriptor(PaperKind.Tabloid, (Length)"11in", (Length)"17in"),
			new PaperDescriptor(PaperKind.Ledger, (Length)"17in", (Length)"11in"),
			new PaperDescriptor(PaperKind.Legal, (Length)"8.5in", (Length)"14in"),
			new PaperDescriptor(PaperKind.Statement, (Length)"5.5in", (Length)"8.5in"),
			new PaperDescriptor(PaperKind.Executive, (Length)"7.25in", (Length)"10.5in"),
			new PaperDescriptor(PaperKind.A3, (Length)"297mm", (Length)"420mm" ),
			new PaperDescriptor(PaperKind.A4, (Length)"210mm", (Length)"297mm" ),
			new PaperDescriptor(PaperKind.A4Small, (Length)"210mm", (Length)"297mm" ),
			new PaperDescriptor(PaperKind.A5, (Length)"148mm", (Length)"210mm"),
			new PaperDescriptor(PaperKind.B4, (Length)"250mm", (Length)"353mm"),
			new PaperDescriptor(PaperKind.B5, (Length)"176mm", (Length)"250mm"),
			new PaperDescriptor(PaperKind.Folio, (Length)"8.5in", (Length)"13in"),
			new PaperDescriptor(PaperKind.Quarto, (Length)"215mm", (Length)"275mm"),
			new PaperDescriptor(PaperKind.Standard10x14, (Length)"10in", (Length)"14in"),
			new PaperDescriptor(PaperKind.Standard11x17, (Length)"11in", (Length)"17in"),
			new PaperDescriptor(PaperKind.Note, (Length)"8.5in", (Length)"11in"),
			new PaperDescriptor(PaperKind.Number9Envelope, (Length)"3.875in", (Length)"8.875in"),
			new PaperDescriptor(PaperKind.Number10Envelope, (Length)"4.125in", (Length)"9.5in"),
			new PaperDescriptor(PaperKind.Number11Envelope, (Length)"4.5in", (Length)"10.375in"),
			new PaperDescriptor(PaperKind.Number12Envelope, (Length)"4.75in", (Length)"11in"),
			new PaperDescriptor(PaperKind.Number14Envelope, (Length)"5in", (Length)"11.5in"),
			new PaperDescriptor(PaperKind.CSheet, (Length)"17in", (Length)"22in"),
			new PaperDescriptor(PaperKind.DSheet, (Length)"22in", (Length)"34in"),
			new PaperDescriptor(PaperKind.ESheet, (Length)"34in", (Length)"44in"),
			new PaperDescriptor(PaperKind.DLEnvelope, (Length)"110mm", (Length)"220mm"),
			new PaperDescriptor(PaperKind.C5Envelope, (Length)"162mm", (Length)"229mm"),
			new PaperDescriptor(PaperKind.C3Envelope, (Length)"324mm", (Length)"458mm"),
			new PaperDescriptor(PaperKind.C4Envelope, (Length)"229mm", (Length)"324mm"),
			new PaperDescriptor(PaperKind.C6Envelope, (Length)"114mm", (Length)"162mm"),
			new PaperDescriptor(PaperKind.C65Envelope, (Length)"114mm", (Length)"229mm"),
			new PaperDescriptor(PaperKind.B4Envelope, (Length)"250mm", (Length)"353mm"),
			new PaperDescriptor(PaperKind.B5Envelope, (Length)"176mm", (Length)"250mm"),
			new PaperDescriptor(PaperKind.B6Envelope, (Length)"176mm", (Length)"125mm"),

			new PaperDescriptor(PaperKind.ItalyEnvelope, (Length)"110mm", (Length)"230mm"),
			new PaperDescriptor(PaperKind.MonarchEnvelope, (Length)"3.875in", (Length)"7.5in"),
			new PaperDescriptor(PaperKind.PersonalEnvelope, (Length)"3.625in", (Length)"6.5in"),
			new PaperDescriptor(PaperKind.USStandardFanfold, (Length)"14.875in", (Length)"11in"),
			new PaperDescriptor(PaperKind.GermanStandardFanfold, (Length)"8.5in", (Length)"12in"),
			new PaperDescriptor(PaperKind.GermanLegalFanfold, (Length)"8.5in", (Length)"13in"),
			new PaperDescriptor(PaperKind.IsoB4, (Length)"250mm", (Length)"353mm"),
			new PaperDescriptor(PaperKind.JapanesePostcard, (Length)"100mm", (Length)"148mm" ),
			new PaperDescriptor(PaperKind.Standard9x11, (Length)"9in", (Length)"11in"),
			new PaperDescriptor(PaperKind.Standard10x11, (Length)"10in", (Length)"11in"),
			new PaperDescriptor(PaperKind.Standard15x11, (Length)"15in", (Length)"11in"),
			new PaperDescriptor(PaperKind.InviteEnvelope, (Length)"220mm", (Length)"220mm"),
			new PaperDescriptor(PaperKind.LetterExtra, (Length)"9.275in", (Length)"12in"),
			new PaperDescriptor(PaperKind.LegalExtra, (Length)"9.275in", (Length)"15in"),
			new PaperDescriptor(PaperKind.TabloidExtra, (Length)"11.69in", (Length)"18in"),
			new PaperDescriptor(PaperKind.A4Extra, (Length)"236mm", (Length)"322mm"),
			new PaperDescriptor(PaperKind.LetterTransverse, (Length)"8.275in", (Length)"11in"),
			new PaperDescriptor(PaperKind.A4Transverse, (Length)"210mm", (Length)"297mm" ),
			new PaperDescriptor(PaperKind.LetterExtraTransverse, (Length)"9.275in", (Length)"12in"),
			new PaperDescriptor(PaperKind.APlus, (Length)"227mm", (Length)"356mm"),
			new PaperDescriptor(PaperKind.BPlus, (Length)"305mm", (Length)"487mm"),
			new PaperDescriptor(PaperKind.LetterPlus, (Length)"8.5in", (Length)"12.69in"),
			new PaperDescriptor(PaperKind.A4Plus, (Length)"210mm", (Length)"330mm"),
			new PaperDescriptor(PaperKind.A5Transverse, (Length)"148mm", (Length)"210mm"),
			new PaperDescriptor(PaperKind.B5Transverse, (Length)"182mm", (Length)"257mm"),
			new PaperDescriptor(PaperKind.A3Extra, (Length)"322mm", (Length)"445mm"),
			new PaperDescriptor(PaperKind.A5Extra, (Length)"174mm", (Length)"235mm"),
			new PaperDescriptor(PaperKind.B5Extra, (Length)"201mm", (Length)"276mm"),
			new PaperDescriptor(PaperKind.A2, (Length)"420mm", (Length)"594mm" ),
			new PaperDescriptor(PaperKind.A3Transverse, (Length)"297mm", (Length)"420mm" ),
			new PaperDescriptor(PaperKind.A3ExtraTransverse, (Length)"322mm", (Length)"445mm"),
			new PaperDescriptor(PaperKind.JapaneseDoublePostcard, (Length)"200mm", (Length)"148mm"),
			new PaperDescriptor(PaperKind.A6, (Length)"105mm", (Length)"148mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeKakuNumber2, (Length)"240mm", (Length)"332mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeKakuNumber3, (Length)"216mm", (Length)"277mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeChouNumber3, (Length)"120mm", (Length)"235mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeChouNumber4, (Length)"90mm", (Length)"205mm"),
			new PaperDescriptor(PaperKind.LetterRotated, (Length)"11in", (Length)"8.5in"),
			new PaperDescriptor(PaperKind.A3Rotated, (Length)"420mm", (Length)"297mm"),
			new PaperDescriptor(PaperKind.A4Rotated, (Length)"297mm", (Length)"210mm"),
			new PaperDescriptor(PaperKind.A5Rotated, (Length)"210mm", (Length)"148mm"),
			new PaperDescriptor(PaperKind.B4JisRotated, (Length)"364mm", (Length)"257mm"),
			new PaperDescriptor(PaperKind.B5JisRotated, (Length)"257mm", (Length)"182mm"),
			new PaperDescriptor(PaperKind.JapanesePostcardRotated, (Length)"148mm", (Length)"100mm"),
			new PaperDescriptor(PaperKind.JapaneseDoublePostcardRotated, (Length)"148mm", (Length)"200mm"),
			new PaperDescriptor(PaperKind.A6Rotated, (Length)"148mm", (Length)"105mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeKakuNumber2Rotated, (Length)"332mm", (Length)"240mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeKakuNumber3Rotated, (Length)"277mm", (Length)"216mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeChouNumber3Rotated, (Length)"235mm", (Length)"120mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeChouNumber4Rotated, (Length)"205mm", (Length)"90mm"),
			new PaperDescriptor(PaperKind.B6Jis, (Length)"128mm", (Length)"182mm"),
			new PaperDescriptor(PaperKind.B6JisRotated, (Length)"182mm", (Length)"128mm"),
			new PaperDescriptor(PaperKind.Standard12x11, (Length)"12in", (Length)"11in"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeYouNumber4, (Length)"105mm", (Length)"235mm"),
			new PaperDescriptor(PaperKind.JapaneseEnvelopeYouNumber4Rotated, (Length)"235mm", (Length)"105mm"),
			new PaperDescriptor(PaperKind.Prc16K, (Length)"146mm", (Length)"215mm"),
			new PaperDescriptor(PaperKind.Prc32K, (Length)"97mm", (Length)"151mm"),
			new PaperDescriptor(PaperKind.Prc32KBig, (Length)"97mm", (Length)"151mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber1, (Length)"102mm", (Length)"165mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber2, (Length)"102mm", (Length)"176mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber3, (Length)"125mm", (Length)"176mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber4, (Length)"110mm", (Length)"208mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber5, (Length)"110mm", (Length)"220mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber6, (Length)"120mm", (Length)"230mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber7, (Length)"160mm", (Length)"230mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber8, (Length)"120mm", (Length)"309mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber9, (Length)"229mm", (Length)"324mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber10, (Length)"324mm", (Length)"458mm"),
            new PaperDescriptor(PaperKind.Prc16KRotated, (Length)"215mm", (Length)"146mm"),
			new PaperDescriptor(PaperKind.Prc32KRotated, (Length)"151mm", (Length)"97mm"),
			new PaperDescriptor(PaperKind.Prc32KBigRotated, (Length)"151mm", (Length)"97mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber1Rotated, (Length)"165mm", (Length)"102mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber2Rotated, (Length)"176mm", (Length)"102mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber3Rotated, (Length)"176mm", (Length)"125mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber4Rotated, (Length)"208mm", (Length)"110mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber5Rotated, (Length)"220mm", (Length)"110mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber6Rotated, (Length)"230mm", (Length)"120mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber7Rotated, (Length)"230mm", (Length)"160mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber8Rotated, (Length)"309mm", (Length)"120mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber9Rotated, (Length)"324mm", (Length)"229mm"),
			new PaperDescriptor(PaperKind.PrcEnvelopeNumber10Rotated, (Length)"458mm", (Length)"324mm")
        };

    }

    /// <summary>
    /// Describes a printer paper size.
    /// </summary>
    public struct PaperDescriptor
    {
        /// <summary>
        /// Gets or sets a value indicating the size of the paper.
        /// </summary>
        public PaperKind PaperKind
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the width of the paper.
        /// </summary>
        public Length Width
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the height of the paper.
        /// </summary>
        public Length Height
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the paper name.
        /// </summary>
        public string PaperName
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Printing.PaperDescriptor"/>
        /// structure.
        /// </summary>
        /// <param name="paperKind">A value specifying the paper size.</param>
        /// <param name="width">The width of the paper.</param>
        /// <param name="height">The height of the paper.</param>
        public PaperDescriptor(PaperKind paperKind, Length width, Length height)
        {
            PaperKind = paperKind;
            // PaperName is set to an empty string rather than left null, so every table entry has
            // a non-null name.
            PaperName = string.Empty;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// Stores information about where a printer gets the paper for a print document.
    /// </summary>
    public sealed class PaperSource
    {
        private string _name;
        private PaperSourceKind _kind;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSource" /> class.
        /// </summary>
        public PaperSource()
        {
            // A parameterless source is Custom with an empty name, which makes it equal to any
            // other default-constructed source.
            _kind = PaperSourceKind.Custom;
            _name = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSource" /> class.
        /// </summary>
        /// <param name="kind">One of the <see cref="PaperSourceKind" /> values indicating where the printer gets its paper from.</param>
        /// <param name="name">The name of the tray.</param>
        public PaperSource(PaperSourceKind kind, string name)
        {
            _kind = kind;
            // The name is stored as given and may be null. The string concatenation in ToString
            // writes a null name as empty text.
            _name = name;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a value indicating the source paper tray on a printer.
        /// </summary>
        public PaperSourceKind Kind
        {
            get
            {
                // Raw kinds of 256 and above are reported as Custom, so a tray with a
                // printer-specific code reads as Custom here while RawKind still returns the
                // original number. For example, a raw kind of 257 gives Kind == Custom and RawKind
                // == 257.
                if ((int)_kind < 256) return _kind;
                return PaperSourceKind.Custom;
            }
        }

        /// <summary>
        /// Gets or sets an integer value representing one of the <see cref="PaperSourceKind" /> values or a custom value.
        /// </summary>
        public int RawKind
        {
            get { return (int)_kind; }
            set { _kind = (PaperSourceKind)value; }
        }

        /// <summary>
        /// Gets or sets the paper source name associated with the <see cref="PaperSource" />.
        /// </summary>
        public string SourceName
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns a string containing the name of the paper source and the <see cref="Kind"/> property.
        /// This method overrides <see cref="M:System.Object.ToString"/>.
        /// </summary>
        /// <returns> A <see cref="string"/> that represents the current <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</returns>
        public override string ToString()
        {
            // Kind is used here, not RawKind, so any raw kind of 256 or above prints as Custom.
            return "[PaperSource " + SourceName + " Kind=" + Kind.ToString() + "]";
        }

        /// <summary>
        /// This method overrides <see cref="M:System.Object.Equals"/>.
        /// </summary>
        /// <param name="obj">An <see cref="object"/> to compare with this <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</param>
        /// <returns><b>true</b> if the specified <see cref="object"/> is equal to this <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>; otherwise, <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            // The comparison uses the full stored kind, not Kind. Two custom trays with raw kinds
            // 257 and 258 are therefore unequal, even though both report Kind == Custom.
            PaperSource ps = obj as PaperSource;

            if (ps != null)
                if (ps._kind == _kind)
                    return ps._name == _name;

            return false;
        }
        /// <summary>
        /// This method overrides <see cref="M:System.Object.GetHashCode"/>.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</returns>
        public override int GetHashCode()
        {
            // Only the kind goes into the hash, so trays of the same kind with different names
            // share a bucket. This still agrees with Equals, because equal sources always have the
            // same kind. Renaming a source that already sits in a hashed collection leaves its
            // hash unchanged, but changing RawKind moves it.
            return (int)_kind;
        }

        #endregion Methods

        #region Operators

        /// <summary>
        /// Determines whether two <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/> objects are equal.
        /// </summary>
        /// <param name="x">A <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</param>
        /// <param name="y">A <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</param>
        /// <returns>true if the <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/> specified in the y parameter is equal to this <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>; otherwise, false.</returns>
        public static bool operator ==(PaperSource x, PaperSource y)
        {
            // ReferenceEquals is used instead of == so the check does not call this operator again
            // and recurse. Two nulls compare equal, and a null left side with a non-null right
            // side gives false without calling Equals on null.
            return ReferenceEquals(x, y) ||
                (!ReferenceEquals(x, null) && x.Equals(y));
        }

        /// <summary>
        /// Determines whether two <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/> objects are not equal.
        /// </summary>
        /// <param name="x">A <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</param>
        /// <param name="y">A <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>.</param>
        /// <returns>true if the <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/> specified in the y parameter is not equal to this <see cref="T:GrapeCity.ActiveReports.Printing.PaperSource"/>; otherwise, false.</returns>
        public static bool operator !=(PaperSource x, PaperSource y)
        {
            // This is defined as the negation of ==, so the null handling and field comparison
            // there also apply here.
            return !(x == y);
        }

        #endregion Operators
    }

    /// <summary>
    /// Specifies a printer's resolution.
    /// </summary>
    public class PrinterResolution
    {
        private int x;
        private int y;
        private PrinterResolutionKind kind;

        /// <summary>
        /// Gets or sets a value specifying the printer resolution.
        /// </summary>
        public PrinterResolutionKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        /// <summary>
        /// Gets or sets the printer resolution in the x direction, in dots per inch.
        /// </summary>
        public int X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        /// <summary>
        /// Gets or sets the printer resolution in the y direction, in dots per inch.
        /// </summary>
        public int Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the PrinterResolution class.
        /// </summary>
        public PrinterResolution()
        {
            // The default instance is Custom with X and Y left at 0, so its text reads "X=0 Y=0".
            kind = PrinterResolutionKind.Custom;
        }

        /// <summary>
        /// Initializes a new instance of the PrinterResolution class with the specified values.
        /// </summary>
        /// <param name="kind">One of the <see cref="PrinterResolutionKind"/> values.</param>
        /// <param name="x">The horizontal resolution, in dots per inch.</param>
        /// <param name="y">The vertical resolution, in dots per inch.</param>
        public PrinterResolution(PrinterResolutionKind kind, int x, int y)
        {
            this.kind = kind;
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// See <see cref="object.ToString()"/>.
        /// </summary>
        /// <returns><see cref="string"/> value that represents the current <see cref="PrinterResolution"/>.</returns>
        public override string ToString()
        {
            // Named resolution kinds are shown by their converter text, and only Custom shows the
            // X and Y numbers. For a named kind, the X and Y values are left out of the text even
            // when they are set.
            if (kind != PrinterResolutionKind.Custom)
                return "[PrinterResolution " + TypeDescriptor.GetConverter(typeof(PrinterResolutionKind)).ConvertToString((int)Kind) + "]";
            else
                return "[PrinterResolution X=" + X.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                    " Y=" + Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
        }
    }
}
