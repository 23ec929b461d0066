/*
 * A value type pairing a display name with a width and height, used by the page descriptor to read
 * and write a page's size. ToString returns the name, and Rotate swaps the width and height but
 * keeps the name.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    using System.ComponentModel;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.PageReportModel;

    internal struct PaperSize
    {
        public PaperSize(string name, Length width, Length height)
            : this()
        {
            this.Name = name;
            this.Width = width;
            this.Height = height;
        }

        [Browsable(false)]
        public string Name { get; private set; }

        [TypeConverter(typeof(LengthConverter))]
        public Length Width { get; set; }

        [TypeConverter(typeof(LengthConverter))]
        public Length Height { get; set; }

        public override string ToString()
        {
            return this.Name;
        }

        public PaperSize Rotate()
        {
            return new PaperSize(this.Name, this.Height, this.Width);
        }

        /// <summary>
        /// A size must be strictly wider than it is tall, so a square size is not treated as
        /// landscape.
        /// </summary>
        public bool IsLandscape()
        {
            return this.Width > this.Height;
        }
    }
}
