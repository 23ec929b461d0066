using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// A Cell style
    /// </summary>
    internal sealed class CellStyle
    {
        /// <summary>
        /// Other wrappers read this field directly when a new style is based on this one.
        /// </summary>
        internal StyleBase innerStyle;

        internal CellStyle(StyleBase style)
        {
            // A null style is refused at once, so every member below can rely on innerStyle being
            // set.
            if (style == null)
            {
                throw new ArgumentNullException("impl");
            }
            this.innerStyle = style;
        }

        /// <summary>
        /// Returns the collection of Border objects that represents the border of cells.
        /// </summary>
        public BorderCollection Borders
        {
            get
            {
                // Borders, font and interior all read the style's format record; each read returns
                // a new wrapper over that record.
                return new BorderCollection(innerStyle.StyleXf.Borders);
            }
        }

        /// <summary>
        /// Checks whether the style is built-in or custom
        /// </summary>
        public bool BuiltIn
        {
            get
            {
                // This is true only when the inner style is a BuiltInCellStyle; any other type
                // counts as custom.
                return (object)this.innerStyle is BuiltInCellStyle;
            }
        }

        /// <summary>
        /// Gets the font attribute for the object.
        /// </summary>
        public FontFormat Font
        {
            get { return new FontFormat(this.innerStyle.StyleXf.Font); }
        }

        /// <summary>
        /// Gets or sets the FormulaHidden attribute of the style.
        /// </summary>
        public bool FormulaHidden
        {
            get
            {
                return innerStyle.StyleXf.Hidden;
            }
            set
            {
                // FormulaHidden is stored as the Hidden flag of the format record.
                innerStyle.StyleXf.Hidden = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
        public GrapeCity.SharpCells.HAlign HorizontalAlignment
        {
            get
            {
                return this.innerStyle.StyleXf.HAlign;
            }
            set
            {
                this.innerStyle.StyleXf.HAlign = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment.
        /// </summary>
        public GrapeCity.SharpCells.VAlign VerticalAlignment
        {
            get
            {
                return this.innerStyle.StyleXf.VAlign;
            }
            set
            {
                this.innerStyle.StyleXf.VAlign = value;
            }
        }

        /// <summary>
        /// This passes straight through to the format record's AddIndent flag.
        /// </summary>
        public bool AddIndent
        {
            get
            {
                return this.innerStyle.StyleXf.AddIndent;
            }
            set
            {
                this.innerStyle.StyleXf.AddIndent = value;
            }
        }

        /// <summary>
        /// Gets or sets whether alignment includes properties from the parent style.
        /// </summary>
        public bool IncludeAlignment
        {
            // The Include flags go straight to the format record; this wrapper does no checking or
            // defaulting of its own.
            get
            {
                return innerStyle.StyleXf.IncludeAlignment;
            }
            set
            {
                innerStyle.StyleXf.IncludeAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets whether border includes properties from the parent style.
        /// </summary>
        public bool IncludeBorder
        {
            get
            {
                return innerStyle.StyleXf.IncludeBorders;
            }
            set
            {
                // The public name is singular, but the record field it sets is IncludeBorders.
                innerStyle.StyleXf.IncludeBorders = value;
            }
        }

        /// <summary>
        /// Gets or sets whether font includes properties from the parent style.
        /// </summary>
        public bool IncludeFont
        {
            get
            {
                return innerStyle.StyleXf.IncludeFont;
            }
            set
            {
                innerStyle.StyleXf.IncludeFont = value;
            }
        }

        /// <summary>
        /// Gets or sets whether number includes properties from the parent style.
        /// </summary>
        public bool IncludeNumber
        {
            get
            {
                return innerStyle.StyleXf.IncludeNumberFormat;
            }
            set
            {
                // IncludeNumber is stored as IncludeNumberFormat on the record.
                innerStyle.StyleXf.IncludeNumberFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets whether patterns includes properties from the parent style.
        /// </summary>
        public bool IncludePatterns
        {
            get
            {
                return innerStyle.StyleXf.IncludePatterns;
            }
            set
            {
                innerStyle.StyleXf.IncludePatterns = value;
            }
        }

        /// <summary>
        /// Gets or sets whether protection includes properties from the parent style.
        /// </summary>
        public bool IncludeProtection
        {
            get
            {
                return innerStyle.StyleXf.IncludeProtection;
            }
            set
            {
                innerStyle.StyleXf.IncludeProtection = value;
            }
        }

        /// <summary>
        /// The indent value is passed through unchecked, with no range limit here.
        /// </summary>
        public int IndentLevel
        {
            get
            {
                return innerStyle.StyleXf.Indent;
            }
            set
            {
                innerStyle.StyleXf.Indent = value;
            }
        }

        /// <summary>
        /// Gets a value that represents interior attributes of the object.
        /// </summary>
        public InteriorFormat2 Interior
        {
            get { return new InteriorFormat2(this.innerStyle.StyleXf.Interior); }
        }

        /// <summary>
        /// Gets or sets the LockedAttribute for the object.
        /// </summary>
        public bool Locked
        {
            get
            {
                return this.innerStyle.StyleXf.Locked;
            }
            set
            {
                this.innerStyle.StyleXf.Locked = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the style cells should be merged.
        /// </summary>
        public bool MergeCells
        {
            get
            {
				return this.innerStyle.StyleXf.MergeCells;
            }
            set
            {
                // This writes the MergeCells flag of the shared format record, so it changes every
                // cell that uses this style.
                innerStyle.StyleXf.MergeCells = value;
            }
        }

        /// <summary>
        /// Gets the name of the style.
        /// </summary>
        public string Name
        {
            get { return this.innerStyle.Name; }
        }

        /// <summary>
        /// Gets or sets a value that represents the text orientation of the object.
        /// </summary>
        public int Orientation
        {
            get
            {
                return this.innerStyle.StyleXf.Orientation;
            }
            set
            {
                // The orientation value is passed on as given, with no range check.
                this.innerStyle.StyleXf.Orientation = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the reading order for the object.
        /// </summary>
        public GrapeCity.SharpCells.ReadingOrder ReadingOrder
        {
            get
            {
                return innerStyle.StyleXf.ReadingOrder;
            }
            set
            {
                innerStyle.StyleXf.ReadingOrder = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that represents the shrink to fit attribute of the style.
        /// </summary>
        public bool ShrinkToFit
        {
            get
            {
                return innerStyle.StyleXf.ShrinkToFit;
            }
            set
            {
                innerStyle.StyleXf.ShrinkToFit = value;
            }
        }

        /// <summary>
        /// Gets the name of the style.
        /// </summary>
        public string Value
        {
            // Value is the same as Name and always returns it.
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Gets or sets if the text wraps
        /// </summary>
        public bool WrapText
        {
            get
            {
                return innerStyle.StyleXf.WrapText;
            }
            set
            {
               innerStyle.StyleXf.WrapText = value;
            }
        }

        /// <summary>
        /// Deletes this style.
        /// </summary>
        public void Delete()
        {
			// The style is removed by its name, so it is found again by name rather than held by
			// reference.
			innerStyle.Workbook.SharedStrings.Remove(Name);
        }
    }
}
