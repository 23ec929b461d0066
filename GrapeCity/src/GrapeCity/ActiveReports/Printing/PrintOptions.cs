using System.ComponentModel;
using System.Drawing;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Represents options used for printing report.
    /// </summary>
    public sealed class PrintOptions
    {
        /// <summary>
        /// The constructor is private, so CreateDefault is the only way to obtain an instance.
        /// Margin starts as the shared zero instance and never as null.
        /// </summary>
        private PrintOptions()
        {
            Margin = Margin.Empty;
        }

        /// <summary>
        /// Creates print options with default values.
        /// </summary>
        public static PrintOptions CreateDefault()
        {
            // The defaults print two pages per sheet in horizontal order with no scaling. The
            // watermark is gray 72 pt Arial at 45 degrees. Its Title is empty and DrawOver is
            // true.
            return new PrintOptions
            {
                AutoRotate = false,
                PageOrder = PageOrder.Horizontal,
                PageScaling = PageScaling.None,
                PagesPerSheet = 2,
                PrintPageBorder = false,
                Watermark = new WatermarkOptions
                {
                    Angle = 45,
                    Color = Color.Gray,
                    Font = new Font("Arial", 72),
                    Title = ""
                }
            };
        }

        /// <summary>
        /// Gets or sets <see cref="PageScaling"/> option.
        /// </summary>
        public PageScaling PageScaling { get; set; }

        /// <summary>
        /// Gets or sets pages per sheet.
        /// </summary>
        public int PagesPerSheet { get; set; }

        /// <summary>
        /// Gets or sets <see cref="PageOrder"/> option.
        /// </summary>
        public PageOrder PageOrder { get; set; }

        /// <summary>
        /// Gets or sets whether to draw print page border.
        /// </summary>
        public bool PrintPageBorder { get; set; }

        /// <summary>
        /// Gets or sets whether to auto rotate page.
        /// </summary>
        public bool AutoRotate { get; set; }

        /// <summary>
        /// Gets or sets value indicating printer margin. Valid only if Printer.OriginAtMargins property is true.
        /// </summary>
        public Margin Margin { get; set; }

        /// <summary>
        /// Gets bool value indicating if margin is larger than zero.
        /// </summary>
        public bool IsMarginExist
        {
            get
            {
                // Margin has a public setter and can be assigned null, which is treated the same
                // as having no margin.
                if (Margin != null)
                {
                    // A single positive side is enough. Negative values count as no margin, so
                    // Margin(-5, 0, 0, 0) gives false.
                    return (Margin.Left > 0 || Margin.Right > 0 || Margin.Top > 0 || Margin.Bottom > 0);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the watermark options.
        /// </summary>
        public WatermarkOptions Watermark { get; set; }
    }

    /// <summary>
    /// Represents margin options. Valid only if Printer.OriginAtMargins property is true.
    /// </summary>
    public sealed class Margin
    {
        /// <summary>
        /// Returns Margin with zero values.
        /// </summary>
        public static readonly Margin Empty = new Margin(0, 0, 0, 0);

        /// <summary>
        /// Gets value indicating top margin.
        /// </summary>
        public float Top { get; private set; }

        /// <summary>
        /// Gets value indicating bottom margin.
        /// </summary>
        public float Bottom { get; private set; }

        /// <summary>
        /// Gets value indicating left margin.
        /// </summary>
        public float Left { get; private set; }

        
        /// <summary>
        /// Gets value indicating right margin.
        /// </summary>
        public float Right { get; private set; }

        /// <summary>
        /// Initializing constructor.
        /// </summary>
        /// <param name="left">Left margin.</param>
        /// <param name="right">Right margin.</param>
        /// <param name="top">Top margin.</param>
        /// <param name="bottom">Bottom margin.</param>
        public Margin(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }
    }

    /// <summary>
    /// Represents options for printed report watermark.
    /// </summary>
    public sealed class WatermarkOptions
    {
        /// <summary>
        /// Gets or sets watermark title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets watermark Font.
        /// </summary>
        public Font Font{ get; set; }

        /// <summary>
        /// Gets or sets watermark Color.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets watermark Angle.
        /// </summary>
        public float Angle { get; set; }

        /// <summary>
        /// Gets or sets boolean value indicating if the watermark is drawn over or under the page content.
        /// </summary>
        public bool DrawOver { get; set; } = true;
    }

    /// <summary>
    /// A read-only collection of paper sources.
    /// </summary>
    public sealed class PaperSourceCollection : System.Collections.ICollection
    {
        /// <summary>
        /// The collection wraps the caller's array without copying it, so later changes to that
        /// array show through the indexer.
        /// </summary>
        private readonly PaperSource[] _array;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSourceCollection"/> class.
        /// </summary>
        /// <param name="array">Array of <see cref="PaperSource"/>.</param>
        public PaperSourceCollection(PaperSource[] array)
        {
            _array = array;
        }

        /// <summary>
        /// Returns the paper source at the specified index.
        /// </summary>
        public PaperSource this[int index] => _array[index];

        /// <summary>
        /// Copies a collection of paper sources to a specified array.
        /// </summary>
        /// <param name="array">
        /// The array to copy.
        /// </param>
        /// <param name="index">
        /// The array index where copying starts.
        /// </param>
        public void CopyTo(System.Array array, int index)
        {
            // Always copies the whole source array, starting at the target index. The target must
            // have room for Count elements from that index onward, or Array.Copy throws.
            System.Array.Copy(_array, 0, array, index, _array.Length);
        }

        /// <summary>
        /// Gets the number of paper sources.
        /// </summary>
        public int Count { get { return _array.Length; } }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot { get { return this; } }

        /// <summary>
        /// Gets a value indicating whether access to the collection is synchronized.
        /// </summary>
        public bool IsSynchronized { get { return false; } }

        /// <summary>
        /// Implemented explicitly, so iteration goes through the non-generic IEnumerable interface
        /// and yields PaperSource values as object.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _array.GetEnumerator();
        }
    }

    /// <summary>
    /// Specifies the margins of a printed page.
    /// </summary>
    public class Margins
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Margins"/> class with the specified left, right, top, and 
        /// bottom margins.
        /// </summary>
        /// <param name="left">
        /// The left margin of the page, in hundredths of an inch.
        /// </param>
        /// <param name="right">
        /// The right margin of the page, in hundredths of an inch.
        /// </param>
        /// <param name="top">
        /// The top margin of the page, in hundredths of an inch.
        /// </param>
        /// <param name="bottom">
        /// The bottom margin of the page, in hundredths of an inch.
        /// </param>
        public Margins(int left, int right, int top, int bottom)
        {
            this.Left = left;
            this.Right = right;
            this.Top = top;
            this.Bottom = bottom;
        }

        /// <summary>
        /// Gets or sets the bottom margin, in hundredths of an inch.
        /// </summary>
        public int Bottom { get; set; }

        /// <summary>
        /// Gets or sets the left margin, in hundredths of an inch.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// Gets or sets the right margin, in hundredths of an inch.
        /// </summary>
        public int Right { get; set; }

        /// <summary>
        /// Gets or sets the top margin, in hundredths of an inch.
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// Returns a string that represents the current <see cref="Margins"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the value of the current margins.
        /// </returns>
        public override string ToString()
        {
            return string.Format("[Margins Left={0} Right={1} Top={2} Bottom={3}]", this.Left, this.Right, this.Top, this.Bottom);
        }

        /// <summary>
        /// Compares two margins. The result specifies whether the values of the <see cref="Left"/>,
        /// <see cref="Right"/>, <see cref="Bottom"/>, and <see cref="Top"/> properties of the two 
        /// margins are equal.
        /// </summary>
        /// <param name="obj">
        /// An <see cref="object"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="Right"/>, <see cref="Left"/>, <see cref="Bottom"/>, and <see cref="Top"/> 
        /// property values of the two <see cref="Margins"/> are equal; otherwise, <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            Margins m = obj as Margins;

            if ((m != null)
                && (m.Left == this.Left)
                && (m.Right == this.Right)
                && (m.Top == this.Top)
                && (m.Bottom == this.Bottom))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a hash code.
        /// </summary>
        /// <returns>
        /// A signed number indicating the <see cref="Left"/>, <see cref="Right"/>, <see cref="Bottom"/>, and
        /// <see cref="Top"/> property values of this <see cref="Margins"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Each side is shifted by 8 more bits than the one before. For example, Left=100,
            // Right=100, Top=0, Bottom=0 gives 100 ^ 25600 = 25700. Values wider than 8 bits
            // overlap, so unequal margins can share a hash, but equal margins always hash equally.
            return this.Left ^ (this.Right << 8) ^ (this.Top << 16) ^ (this.Bottom << 24);
        }

        /// <summary>
        /// Compares two margins. The result specifies whether the values of the <see cref="Left"/>, 
        /// <see cref="Right"/>, <see cref="Bottom"/>, and <see cref="Top"/> properties of the two 
        /// <see cref="Margins"/> are equal.
        /// </summary>
        /// <param name="x">
        /// A <see cref="Margins"/> to compare to <paramref name="y"/>.
        /// </param>
        /// <param name="y">
        /// A <see cref="Margins"/> to compare to <paramref name="x"/>.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="Left"/>, <see cref="Right"/>, <see cref="Bottom"/>, and <see cref="Top"/>
        /// property values of the two <see cref="Margins"/> are equal; otherwise, <b>false</b>.
        /// </returns>
        public static bool operator ==(Margins x, Margins y)
        {
            // The casts to object force a reference comparison so that this operator does not call
            // itself. When x is null, y must also be null for a true result.
            return (object)x == (object)y || ((object)x != null && x.Equals(y));
        }

        /// <summary>
        /// Compares two margins. The result specifies whether the values of the <see cref="Left"/>,
        /// <see cref="Right"/>, <see cref="Bottom"/>, and <see cref="Top"/> properties of the two
        /// <see cref="Margins"/> are unequal.
        /// </summary>
        /// <param name="x">
        /// A <see cref="Margins"/> to compare to <paramref name="y"/>.
        /// </param>
        /// <param name="y">
        /// A <see cref="Margins"/> to compare to <paramref name="x"/>.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="Left"/>, <see cref="Right"/>, <see cref="Bottom"/>, and <see cref="Top"/>
        /// property values of the two <see cref="Margins"/> are unequal; otherwise, <b>false</b>.
        /// </returns>
        public static bool operator !=(Margins x, Margins y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// Specifies the size of a piece of paper.
    /// </summary>
    public class PaperSize
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSize"/> class.
        /// </summary>
        /// <param name="kind">
        /// One of the <see cref="PaperKind"/> values.
        /// </param>
        /// <param name="name">
        /// The name of the paper.
        /// </param>
        /// <param name="width">
        /// The width, in hundredths of an inch.
        /// </param>
        /// <param name="height">
        /// The height, in hundredths of an inch.
        /// </param>
        public PaperSize(PaperKind kind, string name, int width, int height)
        {
            Kind = kind;
            PaperName = name;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSize"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of the paper.
        /// </param>
        /// <param name="width">
        /// The width, in hundredths of an inch.
        /// </param>
        /// <param name="height">
        /// The height, in hundredths of an inch.
        /// </param>
        public PaperSize(string name, int width, int height)
        {
            // The name, width and height are kept as given. Kind is always Custom for this
            // constructor.
            Kind = PaperKind.Custom;
            PaperName = name;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Gets or sets the width, in hundredths of an inch.
        /// </summary>
        public int Width { get; set; }
        
        /// <summary>
        /// Gets or sets the height, in hundredths of an inch.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets the paper size.
        /// </summary>
        public PaperKind Kind { get; private set; }

        /// <summary>
        /// Gets or sets value indicating paper kind.
        /// </summary>
        public int RawKind
        {
            // RawKind and Kind share one storage field. Setting RawKind to a number with no named
            // PaperKind still stores it, and Kind then returns that unnamed value.
            get => (int)Kind;
            set => Kind = (PaperKind)value;
        }

        /// <summary>
        /// Gets or sets the name of the paper size.
        /// </summary>
        public string PaperName { get; set; }

        /// <summary>
        /// Returns a string that represents the current <see cref="PaperSize"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the value of the current paper size.
        /// </returns>
        public override string ToString()
        {
            // Widths and heights are formatted with the invariant culture, so the text does not
            // vary between locales.
            return "[PaperSize " + this.PaperName + " Kind=" +
                this.Kind.ToString() +
                " Height=" + this.Height.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                " Width=" + this.Width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
        }

        /// <summary>
        /// Compares the paper sizes.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="object"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b>, if the <see cref="PaperName"/>, <see cref="Height"/>, <see cref="Width"/>, and
        /// <see cref="Kind"/> properties of the two <see cref="PaperSize"/> are equal;
        /// otherwise, <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            PaperSize other = obj as PaperSize;
            if (other != null)
            {
                // object.Equals is used so that two null names count as equal without throwing.
                return object.Equals(this.PaperName, other.PaperName) &&
                    this.Width == other.Width &&
                    this.Height == other.Height &&
                    this.Kind == other.Kind;
            }
            return false;
        }

        /// <summary>
        /// Gets a hashing key.
        /// </summary>
        /// <returns>
        /// A signed number indicating the <see cref="Width"/>, <see cref="Height"/>, and <see cref="Kind"/>
        /// values of this <see cref="PaperSize"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Height is shifted 16 bits to separate it from Width. For example, 850 x 1100 gives
            // 850 ^ (1100 << 16). The name and kind are then XORed in.
            return 
                ((object)this.PaperName == null ? 0 : this.PaperName.GetHashCode()) 
                ^ (this.Width.GetHashCode() ^ (this.Height << 0x10).GetHashCode()) 
                ^ this.RawKind.GetHashCode();
        }

        /// <summary>
        /// Compares two paper sizes. The result specifies whether the values of the <see cref="PaperName"/>, 
        /// <see cref="Height"/>, <see cref="Width"/>, and <see cref="Kind"/> properties of 
        /// the two <see cref="PaperSize"/> are equal.
        /// </summary>
        /// <param name="x">
        /// A <see cref="PaperSize"/> to compare.
        /// </param>
        /// <param name="y">
        /// A <see cref="PaperSize"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="PaperName"/>, <see cref="Height"/>, <see cref="Width"/>, and 
        /// <see cref="Kind"/> properties values of the two <see cref="PaperSize"/> are equal; 
        /// otherwise, <b>false</b>.
        /// </returns>
        public static bool operator ==(PaperSize x, PaperSize y)
        {
            return (object)x == (object)y || ((object)x != null && x.Equals(y));
        }

        /// <summary>
        /// Compares two paper sizes. The result specifies whether the values of the <see cref="PaperName"/>, 
        /// <see cref="Height"/>, <see cref="Width"/>, and <see cref="Kind"/> properties of 
        /// the two <see cref="PaperSize"/> are unequal.
        /// </summary>
        /// <param name="x">
        /// A <see cref="PaperSize"/> to compare.
        /// </param>
        /// <param name="y">
        /// A <see cref="PaperSize"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="PaperName"/>, <see cref="Height"/>, <see cref="Width"/>, and
        /// <see cref="Kind"/> properties values of the two <see cref="PaperSize"/> 
        /// are unequal; otherwise, <b>false</b>.
        /// </returns>
        public static bool operator !=(PaperSize x, PaperSize y)
        {
            return !(x == y);
        }
    }


    /// <summary>
    /// Specifies the available paper sources on a printer.
    /// </summary>
    public sealed class PaperSource
    {
        /// <summary>
        /// The raw value is stored as given, including driver-specific codes of 256 or above. Kind
        /// maps those codes to Custom, while RawKind keeps the original number.
        /// </summary>
        private string _name;
        private PaperSourceKind _kind;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSource"/> class.
        /// </summary>
        public PaperSource()
        {
            _kind = PaperSourceKind.Custom;
            _name = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaperSource"/> class with the specified paper source code and name.
        /// </summary>
        /// <param name="kind">
        /// The <see cref="PaperSourceKind"/> value.
        /// </param>
        /// <param name="name">
        /// The paper source name.
        /// </param>
        public PaperSource(PaperSourceKind kind, string name)
        {
            _kind = kind;
            _name = name;
        }

        /// <summary>
        /// Gets the paper source.
        /// </summary>
        public PaperSourceKind Kind
        {
            get
            {
                // Codes below 256 are returned as they are. Anything else, such as 260, is
                // reported as Custom.
                if ((int)_kind < 256)
                {
                    return _kind;
                }
                return PaperSourceKind.Custom;
            }
        }

        /// <summary>
        /// Gets or sets the integer value representing the paper source.
        /// </summary>
        public int RawKind
        {
            get => (int)_kind;
            set => _kind = (PaperSourceKind)value;
        }

        /// <summary>
        /// Gets or sets the name of the paper source.
        /// </summary>
        public string SourceName
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Returns a string that represents the current <see cref="PaperSource"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the value of the current paper source.
        /// </returns>
        public override string ToString()
        {
            // Uses the mapped Kind, so any raw code of 256 or above prints as Custom.
            return "[PaperSource " + this.SourceName + " Kind=" + ((PaperSourceKind)this.Kind).ToString() + "]";
        }

        /// <summary>
        /// Compares two paper sources.
        /// </summary>
        /// <param name="obj">
        /// An <see cref="object"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="Kind"/> and <see cref="SourceName"/> property values of the two
        /// <see cref="PaperSource"/> are equal; otherwise, <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            PaperSource ps = obj as PaperSource;

            // Compares the raw code rather than the mapped Kind. Two sources with codes 260 and
            // 261 are therefore unequal, even though both report Custom.
            if ((ps != null)
                && (ps._kind == this._kind)
                && (ps._name == this._name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a hash code.
        /// </summary>
        /// <returns>
        /// A signed number indicating the <see cref="Kind"/> property value of the <see cref="PaperSource"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses only the raw code, which is consistent with Equals since equal sources
            // always share a code. Sources that differ only by name collide.
            return (int)this._kind;
        }

        /// <summary>
        /// Compares two paper sources.
        /// </summary>
        /// <param name="x">
        /// A <see cref="PaperSource"/> to compare.
        /// </param>
        /// <param name="y">
        /// A <see cref="PaperSource"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="Kind"/> values for the two <see cref="PaperSource"/> are equal;
        /// otherwise, <b>false</b>.
        /// </returns>
        public static bool operator ==(PaperSource x, PaperSource y)
        {
            return (object)x == (object)y || ((object)x != null && x.Equals(y));
        }

        /// <summary>
        /// Compares two paper sources.
        /// </summary>
        /// <param name="x">
        /// A <see cref="PaperSource"/> to compare.
        /// </param>
        /// <param name="y">
        /// A <see cref="PaperSource"/> to compare.
        /// </param>
        /// <returns>
        /// <b>true</b> if the <see cref="Kind"/> values for the two <see cref="PaperSource"/> are not equal;
        /// otherwise, <b>false</b>.
        /// </returns>
        public static bool operator !=(PaperSource x, PaperSource y)
        {
            return !(x == y);
        }
    }

}
