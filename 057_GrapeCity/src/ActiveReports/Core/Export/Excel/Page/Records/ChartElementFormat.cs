namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Represents a up-down bars.
    /// </summary>
    internal class ChartElementFormat
    {
        /// <summary>
        /// Border, interior and name come from this up-bars format; each read of Border or Interior
        /// builds a new wrapper.
        /// </summary>
        private UpBarsFormat format;

        internal ChartElementFormat(UpBarsFormat format)
        {
            this.format = format;
        }

        /// <summary>
        /// Returns the Border object that represents the border of the specified object.
        /// </summary>
        public CellBorder2 Border
        {
            get
            {
                // A new CellBorder2 is made on every read.
                return new CellBorder2(format.Border);
            }
        }

        /// <summary>
        /// Returns the Interior object that represents the interior of the specified object.
        /// </summary>
        public InteriorFormat2 Interior
        {
            get
            {
                return new InteriorFormat2(format.Interior);
            }
        }

        /// <summary>
        /// Returns the name of object.
        /// </summary>
        public string Name
        {
            get
            {
                // The name is read only.
                return format.Name;
            }
        }
    }
}
