using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using GrapeCity.SharpCells.Implementation;
using System.Drawing;


namespace GrapeCity.SharpCells
{

	/// <summary>
	/// Represents the border objects that make up a range border.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Border : IBorderFormat
	{
		/// <summary>
		/// Border does not store its own style; every property reads and writes through the parent
		/// Borders implementation, keyed by index.
		/// </summary>
		Borders borders;
		BordersIndex index;

		#region constructors

		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		public Border(Borders borders, BordersIndex index)
		{
			this.borders = borders;
			this.index = index;
		}

		#endregion constructors

		#region Internal property
		/// <summary>
		/// This constructor leaves index at its default value, so the properties address whichever
		/// edge that default value maps to.
		/// </summary>
		internal Border(GrapeCity.SharpCells.Implementation.IBorders impl)
		{
			this.borders = new Borders(impl);
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets or sets the <see cref="System.Drawing.Color"/> value of the border.
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return borders.impl.GetColor(index);
			}
			set
			{
				borders.impl.SetColor(index, value);
			}
		}

		/// <summary>
		/// Gets or sets the border color index.
		/// </summary>
		public int ColorIndex
		{
			get
			{
				return borders.impl.GetColorIndex(index);
			}
			set
			{
				borders.impl.SetColorIndex(index, value);
			}
		}

		/// <summary>
		/// Gets or sets the line style of the border.
		/// </summary>
		public BorderLineStyle LineStyle
		{
			get
			{
				return borders.impl.GetLineStyle(index);
			}
			set
			{
				borders.impl.SetLineStyle(index, value);
			}
		}

		/// <summary>
		/// Gets or sets the weight of the border.
		/// </summary>
		public BorderWeight Weight
		{
			get
			{
				return borders.impl.GetWeight(index);
			}
			set
			{
				borders.impl.SetWeight(index, value);
			}
		}

		#endregion public properties



	} // end Border


	/// <summary>
	/// Represents the borders on a range.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Borders
	{
		#region Internal property
		internal GrapeCity.SharpCells.Implementation.IBorders impl;
		#endregion

		/// <summary>
		/// The eight Border objects are created on first access and then reused, so repeated
		/// lookups return the same instances.
		/// </summary>
		Border[] borders;

		internal Borders(GrapeCity.SharpCells.Implementation.IBorders impl)
		{
			this.impl = impl;
		}

		#region public properties
		/// <summary>
		/// Gets or sets the color of the border.
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return impl.Color;
			}
			set
			{
				impl.Color = value;
			}
		}

		/// <summary>
		/// Gets or sets the border color index.
		/// </summary>
		public int ColorIndex
		{
			get
			{
				return impl.ColorIndex;
			}
			set
			{
				impl.ColorIndex = value;
			}
		}

		/// <summary>
		/// Gets a specific <see cref="Border"/> object.
		/// </summary>
		/// <param name="borderIndex"></param>
		/// <returns></returns>
		public Border this[BordersIndex borderIndex]
		{
			get
			{
				if (borders == null)
					borders = new Border[]{
                        new Border(this, BordersIndex.EdgeTop),
                        new Border(this, BordersIndex.EdgeBottom),
                        new Border(this, BordersIndex.EdgeLeft),
                        new Border(this, BordersIndex.EdgeRight),
                        new Border(this, BordersIndex.InsideHorizontal),
                        new Border(this, BordersIndex.InsideVertical),
                        new Border(this, BordersIndex.DiagonalDown),
                        new Border(this, BordersIndex.DiagonalUp)};

				// This indexes the array by the enum's integer value, so BordersIndex values must
				// be 0 to 7 in the order listed above; any other value throws
				// IndexOutOfRangeException.
				return borders[(int)borderIndex];
			}
		}

		internal BorderLineStyle LineStyle
		{
			get
			{
				return impl.LineStyle;
			}
			set
			{
				impl.LineStyle = value;
			}
		}

		internal BorderWeight Weight
		{
			get
			{
				return impl.Weight;
			}
			set
			{
				impl.Weight = value;
			}
		}
		#endregion public properties
	} // end Borders

	/// <summary>
	/// Gets a collection of the colors on the workbook.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Colors
	{
		private readonly ColorPalette _impl;

		internal Colors(ColorPalette impl)
		{
			_impl = impl;
		}

		/// <summary>
		/// Gets or sets the color set on the specified index.
		/// </summary>
		/// <param name="index">The index (1-based) at which the <see cref="System.Drawing.Color"/> is set.</param>
		/// <returns></returns>
		public System.Drawing.Color this[int index]
		{
			get
			{
				// The public index starts at 1 and the palette index starts at 0: index 1 reads
				// _impl[0].
				return _impl[index - 1];
			}
			set
			{
				_impl[index - 1] = value;
			}
		}

		/// <summary>
		/// Gets the number of colors in the collection.
		/// </summary>
		public int Count
		{
			get { return _impl.Count; }
		}

		/// <summary>
		/// The workbook color palette is taken from XLS. If this property is false, the color indices of BIFF XLS files are updated in color changes. To exclude this operation, set the UseCustomPalette property to true. Then, no color indexes will be updated when workbook colors changes.
		/// </summary>
		public bool UseCustomPalette
		{
			get { return _impl.UseCustomPalette; }
			set { _impl.UseCustomPalette = value; }
		}
	} // end Colors class

	/// <summary>
	/// Represents the font attributes (font name, font size, color, and so on) for a Range object.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Font
	{
		#region Internal property
		private IFont impl;
		#endregion

		internal Font(IFont impl)
		{
			this.impl = impl;
		}

		#region public properties

		internal Background Background
		{
			get
			{
				return impl.Background;
			}
			set
			{
				impl.Background = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the bold font style.
		/// </summary>
		public BooleanWrapper Bold
		{
			get
			{
				return impl.Bold;
			}
			set
			{
				impl.Bold = value;
			}
		}

		/// <summary>
		/// Gets or sets the color for the font.
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return impl.Color;
			}
			set
			{
				impl.Color = value;
			}
		}

		/// <summary>
		/// Gets or sets the color index of the specified Font.
		/// </summary>
		public int ColorIndex
		{
			get
			{
				//Excel returns an undocumented value when ColorIndex = automatic.
				//impl.ColorIndex in such a case is -1, and the compatible ColorIndex is +1.
				return impl.ColorIndex + 1;
			}
			set
			{
				// The setter undoes the getter's shift, so setting 0 stores -1.
				impl.ColorIndex = value - 1;
			}
		}

		/// <summary>
		/// Gets or sets the name of the font (for example, Arial).
		/// </summary>
		public string Name
		{
			get
			{
				return impl.FontStyle;
			}
			set
			{
				impl.FontStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates the italic font style.
		/// </summary>
		public BooleanWrapper Italic
		{
			get
			{
				return impl.Italic;
			}
			set
			{
				impl.Italic = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the font is an outline font.
		/// </summary>
		public BooleanWrapper OutlineFont
		{
			get
			{
				return impl.OutlineFont;
			}
			set
			{
				impl.OutlineFont = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the font has a shadow.
		/// </summary>
		public BooleanWrapper Shadow
		{
			get
			{
				return impl.Shadow;
			}
			set
			{
				impl.Shadow = value;
			}
		}

		/// <summary>
		/// Gets or sets the font size (in points).
		/// </summary>
		public double Size
		{
			get
			{
				return impl.Size;
			}
			set
			{
				impl.Size = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the font is struck through.
		/// </summary>
		public BooleanWrapper Strikethrough
		{
			get
			{
				return impl.Strikethrough;
			}
			set
			{
				impl.Strikethrough = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the font is subscript.
		/// </summary>
		public BooleanWrapper Subscript
		{
			get
			{
				return impl.Subscript;
			}
			set
			{
				impl.Subscript = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the font is superscript.
		/// </summary>
		public BooleanWrapper Superscript
		{
			get
			{
				return impl.Superscript;
			}
			set
			{
				impl.Superscript = value;
			}
		}

		/// <summary>
		/// Gets or sets the way the font is underlined.
		/// </summary>
		public UnderlineStyle Underline
		{
			get
			{
				return impl.Underline;
			}
			set
			{
				impl.Underline = value;
			}
		}
		#endregion

	} // Font class

	/// <summary>
	/// Provides the Boolean wrapper class used to support null values in Range.Value2 property.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class BooleanWrapper : IFormattable
	{
		bool booleanValue;

		private BooleanWrapper(bool booleanValue)
		{
			this.booleanValue = booleanValue;
		}

		///<summary>
		/// Casts BooleanWrapper objects to bool. If the BooleanWrapper object is NULL, an exception of type System.InvalidCastException is thrown.
		///</summary>
		public static implicit operator bool(BooleanWrapper value)
		{
			// The cast to BooleanWrapper makes this use the overloaded ==, which calls
			// object.Equals, so a null value is caught without recursion.
			if (value == (BooleanWrapper)null)
				throw new InvalidCastException(StringResources.GetString("NullBooleanWrapper"));

			return value.booleanValue;
		}

		///<summary>
		/// Casts bool to BooleanWrapper objects.
		///</summary>
		public static implicit operator BooleanWrapper(bool value)
		{
			return new BooleanWrapper(value);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			return booleanValue.ToString(formatProvider);
		}

		///<summary>Represents boolean true as BooleanWrapper.</summary>
		public static readonly BooleanWrapper True = true;
		///<summary>Represents boolean false as BooleanWrapper.</summary>
		public static readonly BooleanWrapper False = false;
		///<summary>Represents boolean undefined as BooleanWrapper.</summary>
		public static readonly BooleanWrapper Undefined = null;

		#region Operator "=="
		private bool Equals(BooleanWrapper other)
		{
			// This is reached only after Equals(object) has checked that other is a non-null
			// BooleanWrapper.
			return this.booleanValue.Equals(other.booleanValue);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			else if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			return obj is BooleanWrapper && Equals((BooleanWrapper)obj);
		}

		public override int GetHashCode()
		{
			return booleanValue.GetHashCode();
		}

		public static bool operator ==(BooleanWrapper left, BooleanWrapper right)
		{
			// object.Equals treats two nulls as equal and null against a value as unequal, so
			// Undefined == Undefined is true.
			return object.Equals(left, right);
		}

		public static bool operator !=(BooleanWrapper left, BooleanWrapper right)
		{
			return !object.Equals(left, right);
		}
		#endregion Operator "=="
	}

	/// <summary>
	/// Provides the integer wrapper class used to support null values in Range.Value2 property.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class IntegerWrapper : IFormattable
	{
		/// <summary>
		/// IntegerWrapper does not override == or Equals, so the null check below compares
		/// references.
		/// </summary>
		private int integerValue;
		private IntegerWrapper(int integerValue)
		{
			this.integerValue = integerValue;
		}

		///<summary>
		/// Casts IntegerWrapper objects to int. If the IntegerWrapper object is NULL, an exception of type System.InvalidCastException is thrown.
		///</summary>
		public static implicit operator int(IntegerWrapper value)
		{
			if (value == null)
				throw new InvalidCastException(StringResources.GetString("NullIntegerWrapper"));
			return value.integerValue;
		}

		///<summary>
		/// Casts int to IntegerWrapper objects.
		///</summary>
		public static implicit operator IntegerWrapper(int value)
		{
			return new IntegerWrapper(value);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			return integerValue.ToString(formatProvider);
		}
	}

	/// <summary>
	/// This property is for internal use only. Do not use it in your code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Interior
	{
		private IInterior impl;
		internal Interior(IInterior impl)
		{
			this.impl = impl;
		}

		/// <summary>
		/// Represents the object background color as an RGBA value.
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return impl.Color;
			}
			set
			{
				impl.Color = value;
			}
		}

		/// <summary>
		/// Gets or sets the color index of the specified Font.
		/// </summary>
		public byte ColorIndex
		{
			get
			{
				//Excel returns an undocumented value when ColorIndex = automatic.
				//impl.ColorIndex in such a case is -1, and the compatible ColorIndex is +1.
				return (byte)(impl.ColorIndex + 1);
			}
			set
			{
				// A byte is never below 0, so only values above 56 are rejected; 0 is stored
				// internally as -1.
				if (value < 0 || value > 56)
					throw new ArgumentOutOfRangeException(string.Format(System.Globalization.CultureInfo.InvariantCulture, StringResources.GetString("Between"), "Color Index", 0, 56));

				impl.ColorIndex = value - 1;
			}
		}

		internal BooleanWrapper InvertIfNegative
		{
			get
			{
				return impl.InvertIfNegative;
			}
			set
			{
				impl.InvertIfNegative = value;
			}
		}

		internal Pattern Pattern
		{
			get
			{
				return impl.Pattern;
			}
			set
			{
				impl.Pattern = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the pattern as an RGBA value (if there is no pattern and the color has been set, reading this property will result in an error). You can use this property to pass an array of three numbers to apply an RGB value.
		/// </summary>
		public System.Drawing.Color PatternColor
		{
			get
			{
				return impl.PatternColor;
			}
			set
			{
				impl.PatternColor = value;
			}
		}

		/// <summary>
		/// Represents the pattern color index. If Pattern is set to Automatic, this property is unused and the value = Automatic (-4105, as long). Returns the Interior.ColorIndex or Interior.ColorIndex2 value for the current pattern. Gets or sets the color of the pattern as an RGBA value (if there is no pattern and the color has been set, reading this property will result in an error).
		/// </summary>
		public int PatternColorIndex
		{
			get
			{
				// This uses the same plus-one shift as ColorIndex, with no range check.
				return impl.PatternColorIndex + 1;
			}
			set
			{
				impl.PatternColorIndex = value - 1;
			}
		}

	} // Interior class

	/// <summary>
	/// Represents a defined name for a range of cells or a formula.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Name
	{
		#region Internal property
		internal GrapeCity.SharpCells.MSApi.Name name;
		#endregion

		internal Name(GrapeCity.SharpCells.MSApi.Name name)
		{
			this.name = name;
		}

		#region public properties / methods

		/// <summary>
		/// Gets the index of the name in the collection.
		/// </summary>
		public int Index
		{
			get
			{
				return name.Index;
			}
		}

		/// <summary>
		/// Gets or sets the name text.
		/// </summary>
		public string TheName
		{
			get
			{
				return name.TheName;
			}
			set
			{
				name.TheName = value;
			}
		}

		/// <summary>
		/// Gets or sets the formula the name refers to.
		/// </summary>
		public string RefersTo
		{
			get
			{
				return name.RefersTo;
			}
			set
			{
				name.RefersTo = value;
			}
		}

		/// <summary>
		/// Gets or sets the range the name refers to.
		/// </summary>
		public Range RefersToRange
		{
			get
			{
				// A new Range wrapper is created on each read, so two reads return different
				// objects.
				return new Range(name.RefersToRange);
			}
			set
			{
				// A null range throws NullReferenceException here.
				name.RefersToRange = value.impl;
			}
		}

		/// <summary>
		/// Gets or sets whether the name is visible.
		/// </summary>
		public bool Visible
		{
			get
			{
				return name.Visible;
			}
			set
			{
				name.Visible = value;
			}
		}

		/// <summary>
		/// Deletes the name.
		/// </summary>
		public void Delete()
		{
			name.Delete();
		}

		/// <summary>
		/// Gets the localized name text.
		/// </summary>
		public string NameLocal
		{
			get
			{
				return name.NameLocal;
			}
		}

		#endregion
	} // end Name

	/// <summary>
	/// Gets a collection of the names defined on a particular worksheet or workbook.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class Names : System.Collections.IEnumerable
	{
		#region Internal property
		INameCollection impl;
		#endregion

		internal Names(WorkbookData workbook, WorksheetData worksheet)
		{
			// Names for a worksheet also wrap the workbook's names, built from the worksheet's own
			// Workbook, so the workbook argument is not used in that case.
			if (worksheet == null)
				impl = new WorkbookNames(workbook);
			else
				impl = new WorksheetNames(worksheet, new WorkbookNames(worksheet.Workbook));
		}

		#region public properties / methods

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return impl.Count;
			}
		}

		/// <summary>
		/// Gets a specific object in the collection.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Name this[int index]
		{
			get
			{
				// The public index starts at 1: this[1] returns the underlying item 0.
				return new Name(impl[index - 1]);
			}
		}

		/// <summary>
		/// Gets a specific object in the collection.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public Name this[string name]
		{
			get
			{
				return new Name(impl[name]);
			}
		}

		/// <summary>
		/// Gets a specific object in the collection by the name of the name string.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="formula"></param>
		/// <returns></returns>
		public Name Add(string name, string formula)
		{
			return new Name(impl.Add(name, formula));
		}

		/// <summary>
		/// Gets a specific object in the collection by the name of the name rang.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="range"></param>
		/// <returns></returns>
		public Name Add(string name, Range range)
		{
			return new Name(impl.Add(name, range.impl));
		}

		/// <summary>
		/// This property is for internal use only. Do not use it in your code.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Each enumerated item is wrapped in a new Name on every read of Current.
			return new NameEnumerator(impl.GetLinearEnumerator());
		}

		/// <summary>
		/// Removes the specified name from the collection.
		/// </summary>
		/// <param name="name"></param>
		public void Remove(Name name)
		{
			// Removal goes by name text, so any name with the same text is removed, not only this
			// instance.
			impl.Remove(name.TheName);
		}

		/// <summary>
		/// Returns an integer value containing the 1-based index of the first occurrence of the specified name in the collection
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public int IndexOf(Name name)
		{
			// This passes the underlying name object, not its text; the result comes straight from
			// impl, with no plus-one shift.
			return impl.IndexOf(name.name);
		}

		#endregion

		internal class NameEnumerator : System.Collections.IEnumerator
		{
			private System.Collections.IEnumerator implEnumerator;

			public NameEnumerator(System.Collections.IEnumerator implEnumerator)
			{
				this.implEnumerator = implEnumerator;
			}

			public object Current
			{
				get { return new Name((GrapeCity.SharpCells.MSApi.Name)implEnumerator.Current); }
			}

			public bool MoveNext()
			{
				return implEnumerator.MoveNext();
			}

			public void Reset()
			{
				implEnumerator.Reset();
			}
		}
	} // end Names

    /// <summary>
    /// Represents the page setup instructions for a worksheet.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PageSetup
    {
		#region Internal property
        private PageSetupData impl;
		#endregion

		internal PageSetup(PageSetupData impl)
		{
			this.impl = impl;
		}

        #region public properties
		/// <summary>
		/// True prints the worksheet content in black and white format without considering the actual colors of cells.
		/// </summary>
        public bool BlackAndWhite
        {
            get
            {
                return impl.BlackAndWhite;
            }
            set
            {
                impl.BlackAndWhite = value;
            }
        }

		/// <summary>
		/// Gets or sets the distance between the bottom edge of the worksheet and the footer.
		/// </summary>
		public double BottomMargin
        {
            get
            {
                return impl.BottomMargin;
            }
            set
            {
                impl.BottomMargin = value;
            }
        }

		/// <summary>
		/// Gets or sets the center part of the footer.
		/// </summary>
		public string CenterFooter
        {
            get
            {
                return impl.CenterFooter;
            }
            set
            {
                impl.CenterFooter = value;
            }
        }

		/// <summary>
		/// Gets or sets the center part of the header.
		/// </summary>
		public string CenterHeader
        {
            get
            {
                return impl.CenterHeader;
            }
            set
            {
                impl.CenterHeader = value;
            }
        }

		/// <summary>
		/// Gets or sets whether to center the worksheet image horizontally between the margins.
		/// </summary>
		public bool CenterHorizontally
        {
            get
            {
                return impl.CenterHorizontally;
            }
            set
            {
                impl.CenterHorizontally = value;
            }
        }

		/// <summary>
		/// Gets or sets whether to center worksheet image vertically between the margins.
		/// </summary>
		public bool CenterVertically
        {
            get
            {
                return impl.CenterVertically;
            }
            set
            {
                impl.CenterVertically = value;
            }
        }

		/// <summary>
		/// Gets or sets whether to print the worksheet in draft quality.
		/// </summary>
		public bool Draft
        {
            get
            {
                return impl.Draft;
            }
            set
            {
                impl.Draft = value;
            }
        }

		/// <summary>
		/// Gets or sets for the worksheet the page number of the first printed page.
		/// </summary>
		public int FirstPageNumber
        {
            get
            {
                return impl.FirstPageNumber;
            }
            set
            {
                impl.FirstPageNumber = value;
            }
        }

		/// <summary>
		/// Gets or sets the number of pages high the worksheet image is printed to.
		/// </summary>
		public int FitToPagesTall
        {
            get
            {
                return impl.FitToPagesTall;
            }
            set
            {
                impl.FitToPagesTall = value;
            }
        }

		/// <summary>
		/// Gets or sets the number of pages wide the worksheet image is printed to.
		/// </summary>
		public int FitToPagesWide
        {
            get
            {
                return impl.FitToPagesWide;
            }
            set
            {
                impl.FitToPagesWide = value;
            }
        }

		/// <summary>
		/// Gets or sets the margin between the footer and the bottom of the page.
		/// </summary>
		public double FooterMargin
        {
            get
            {
                return impl.FooterMargin;
            }
            set
            {
                impl.FooterMargin = value;
            }
        }

		/// <summary>
		/// Gets or sets the margin between the header and the top of the page.
		/// </summary>
		public double HeaderMargin
        {
            get
            {
                return impl.HeaderMargin;
            }
            set
            {
                impl.HeaderMargin = value;
            }
        }

		/// <summary>
		/// Gets or sets the left part of the footer.
		/// </summary>
		public string LeftFooter
        {
            get
            {
                return impl.LeftFooter;
            }
            set
            {
                impl.LeftFooter = value;
            }
        }

		/// <summary>
		/// Gets or sets the left part of the header.
		/// </summary>
		public string LeftHeader
        {
            get
            {
                return impl.LeftHeader;
            }
            set
            {
                impl.LeftHeader = value;
            }
        }

		/// <summary>
		/// Gets or sets the left margin size.
		/// </summary>
		public double LeftMargin
        {
            get
            {
                return impl.LeftMargin;
            }
            set
            {
                impl.LeftMargin = value;
            }
        }

		internal Order Order
		{
			get
			{
				return impl.Order;
			}
			set
			{
				impl.Order = value;
			}
		}

		/// <summary>
		/// Gets or sets the orientation of the page. 1=portrait (tall) and 2=landscape (wide).
		/// </summary>
		public PageOrientation PageOrientation
        {
            get
            {
                return impl.PageOrientation;
            }
            set
            {
                impl.PageOrientation = value;
            }
        }

		/// <summary>
		/// Gets or sets the paper size.
		/// </summary>
		public PaperSize PaperSize
        {
            get
            {
                return impl.PaperSize;
            }
            set
            {
                impl.PaperSize = value;
            }
        }

		/// <summary>
		/// Gets or sets the print area for the worksheet. Returns null if the area is not set. The area is set for all worksheets in the workbook.
		/// </summary>
		public string PrintArea
        {
            get
            {
                return impl.PrintArea;
            }
            set
            {
                impl.PrintArea = value;
            }
        }

		internal PrintLocation PrintComments
		{
			get
			{
				return impl.PrintComments;
			}
			set
			{
				impl.PrintComments = value;
			}
		}

		internal PrintError PrintError
		{
			get
			{
				return impl.PrintError;
			}
			set
			{
				impl.PrintError = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to print the worksheet gridlines.
		/// </summary>
		public bool PrintGridlines
        {
            get
            {
                return impl.PrintGridlines;
            }
            set
            {
                impl.PrintGridlines = value;
            }
        }

		/// <summary>
		/// Gets or sets whether to print row and column headings. 
		/// </summary>
		public bool PrintHeadings
        {
            get
            {
                return impl.PrintHeadings;
            }
            set
            {
                impl.PrintHeadings = value;
            }
        }

		/// <summary>
		/// Gets or sets whether to print notes.
		/// </summary>
		public bool PrintNotes
        {
            get
            {
                return impl.PrintNotes;
            }
            set
            {
                impl.PrintNotes = value;
            }
        }

		/// <summary>
		/// Gets or sets the worksheet print quality.
		/// </summary>
		public int PrintQuality
        {
            get
            {
                return impl.PrintQuality;
            }
            set
            {
                impl.PrintQuality = value;
            }
        }

		/// <summary>
		/// Gets or sets the right part of the footer.
		/// </summary>
		public string RightFooter
        {
            get
            {
                return impl.RightFooter;
            }
            set
            {
                impl.RightFooter = value;
            }
        }

		/// <summary>
		/// Gets or sets the right part of the header.
		/// </summary>
		public string RightHeader
        {
            get
            {
                return impl.RightHeader;
            }
            set
            {
                impl.RightHeader = value;
            }
        }

		/// <summary>
		/// Gets or sets the size of the right margin.
		/// </summary>
		public double RightMargin
        {
            get
            {
                return impl.RightMargin;
            }
            set
            {
                impl.RightMargin = value;
            }
        }

		/// <summary>
		/// Gets or sets the size of the top margin.
		/// </summary>
		public double TopMargin
        {
            get
            {
                return impl.TopMargin;
            }
            set
            {
                impl.TopMargin = value;
            }
        }

		/// <summary>
		/// Gets or sets the magnification factor for the worksheet (in percent).
		/// </summary>
		public int Zoom
        {
            get
            {
                return impl.Zoom;
            }
            set
            {
                impl.Zoom = value;
            }
        }
        #endregion public properties

    } // PageSetup class
}
