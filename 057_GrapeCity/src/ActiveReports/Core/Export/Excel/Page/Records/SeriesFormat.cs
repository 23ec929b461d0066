namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Represents the format of chart walls.
    /// </summary>
    internal class SeriesFormat
    {
        /// <summary>
        /// Border, interior and name come from this walls format, and each read builds a new
        /// wrapper.
        /// </summary>
        private WallsFormat format;

        internal SeriesFormat(WallsFormat format)
        {
            this.format = format;
        }

        /// <summary>
        /// Gets the Border object for the element
        /// </summary>
        public CellBorder2 Border
        {
            get
            {
                return new CellBorder2(format.Border);
            }
        }

        /// <summary>
        /// Gets the interior attributes of the element. 
        /// </summary>
        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(format.Interior);
            }
        }

        /// <summary>
        /// Gets the name of the element
        /// </summary>
        public string Name
        {
            get
            {
                return format.Name;
            }
        }

        /// <summary>
        /// Clears all formats from the object.
        /// </summary>
        public void ClearFormats()
        {
            // This only passes the call on; its effect is decided by the walls format.
            format.ClearFormats();
        }
    }
}
