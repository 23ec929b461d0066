using System.Globalization;
using System.Linq;

using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export.Html.Section;

namespace GrapeCity.ActiveReports.Export.Html.Internal
{
	/// <summary>
    /// Holds single cell.
	/// </summary>
    class HtmlTableCell
    {
        private CellStyle style;
        private int colSpanCount;
        private int rowSpanCount;
        private int width;
        private int height;
        private string innerHtml = string.Empty;
        private ItemList children;
        public int colNum;
        private string debugAttribute = string.Empty;

        public HtmlTableCell()
        {
            children = new ItemList();
        }

        /// <summary>
        /// Gets or sets cell html
        /// </summary>
        public string InnerHtml { get { return innerHtml; } set { innerHtml = value; } }

        public void Render(HtmlRenderContext renderContext)
        {
            // Reads the writer and does nothing else; no markup is produced here.
            _ = renderContext.HtmlWriter;
        }


        #region Private methods

        /// <summary>
        /// Creates style attribute and sets all styles id into HtmlTagWriter.
        /// </summary> 
        internal void BuildStyleAttribute(HtmlTagWriter htmlWriter, CompatibilityModes mode)
        {
            // Style must be set before this call; a null Style throws here.
            var font = style.Font;
            if (font.Italic)
            {
                htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontStyle, "italic");
            }
            if (font.Bold)
            {
                htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
            }
            if (font.Underline)
            {
                // When the font is both underlined and struck out, line-through is set later and
                // replaces underline, because the same property is set twice.
                htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "underline");
            }
            ColorStyleWriter.WriteColor(htmlWriter, HtmlTextWriterStyle.Color, style.ForeColor);
            // Uses the invariant culture, so a fractional size is always written with a period decimal
            // separator.
            string sizeInPt = font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt";
            htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontSize, sizeInPt);

            var fontFamily = font.Name.CssEncode();
            // Names containing anything but letters, such as spaces or digits, are quoted so CSS
            // reads them as one family name.
            if (!fontFamily.All(char.IsLetter))
                fontFamily = "'" + fontFamily + "'";
            htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.FontFamily, fontFamily);
            
            // Only justify is written; other alignments produce no text-align here.
            if (style.TextAlignment == GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify)
            {
                htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "justify");
            }

            if (font.Strikeout)
			{
                htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.TextDecoration, "line-through");
			}
		}  
        #endregion


        #region Properties

        /// <summary>
        /// Gets an instance of the ItemList. This instance contains items inside table cell.
        /// </summary>
        public ItemList Children
		{
			get
			{
				return children;
			}
		}

        /// <summary>
        /// Gets or sets Style field.
        /// </summary>
		public CellStyle Style 
        { 
            get{ return style; } 
            set{ style=value; } 
        }

        /// <summary>
        /// Gets or sets RowSpanCount field.
        /// </summary>
        public int RowSpanCount 
        { 
            get{ return rowSpanCount; } 
            set{ rowSpanCount=value; } 
        }

        /// <summary>
        /// Gets or sets ColSpanCount field.
        /// </summary>
        public int ColSpanCount 
        {
            get { return colSpanCount; } 
            set { colSpanCount=value; } 
        }

        /// <summary>
        /// Gets or sets DebugAttribute field.
        /// </summary>
        public string DebugAttribute 
        {
            get{ return debugAttribute; }
            set{ debugAttribute=value; } 
        }

        /// <summary>
        /// Gets or sets Width field.
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Gets or sets Height field.
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
		
		#endregion
	}
}
