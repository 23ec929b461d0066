/*
 * Value type for a paper size in the property grid: a name hidden from browsing, plus a width and
 * height edited through LengthConverter. ToString returns the name, so an unnamed size shows
 * blank. Rotate swaps the dimensions and keeps the name. IsLandscape requires the width to be
 * strictly greater than the height, so a square counts as portrait.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    internal struct PaperSize
    {
        [Browsable(false)]
        public string Name
        {
            readonly get;
            private set;
        }

        [TypeConverter(typeof(LengthConverter))]
        public Length Width
        {
            readonly get;
            set;
        }

        [TypeConverter(typeof(LengthConverter))]
        public Length Height
        {
            readonly get;
            set;
        }

        public PaperSize(string name, Length width, Length height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public override string ToString()
        {
            return Name;
        }

        public PaperSize Rotate()
        {
            return new PaperSize(Name, Height, Width);
        }

        public bool IsLandscape()
        {
            return Width > Height;
        }
    }
}
