/*
 * PaperSize pairs a paper name with a width and height in Lengths, for editing in the property
 * grid. The grid shows it by name through ToString, hides Name, and edits Width and Height with
 * LengthConverter. Rotate swaps the two dimensions and takes the new name from PaperSizeService.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Internal.Model.Datasets.Cache;
using GrapeCity.ActiveReports.Design.Internal.Model.Reports;
using GrapeCity.ActiveReports.Design.Internal.ObjectModelBridges;
using GrapeCity.ActiveReports.Design.Internal.PageScope;
using GrapeCity.ActiveReports.Design.Internal.Services.DataAccess;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.I18N;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Internal.Compilation;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal.UI.RDL;
using GrapeCity.ActiveReports.Design.Win.Internal.WinControls.CrossSection;
using GrapeCity.ActiveReports.Design.Internal.Model.Datasets;
using GrapeCity.ActiveReports.Design.Internal.Utils;
using GrapeCity.ActiveReports.Commands;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Design.Internal.Model;
using GrapeCity.ActiveReports.Design.Internal.Model.Data;
using GrapeCity.ActiveReports.Design.Internal.Model.DataSources;
using GrapeCity.ActiveReports.Design.Internal.Model.SharedDataSources;
using GrapeCity.ActiveReports.Design.Internal.Services;
using GrapeCity.ActiveReports.Design.Internal.Services.Datasets;
using GrapeCity.ActiveReports.Design.Internal.Services.Datasets.Cache;
using GrapeCity.ActiveReports.Design.Internal.Services.DataSources;
using GrapeCity.ActiveReports.Design.Internal.Services.NameResolution;
using GrapeCity.ActiveReports.Design.Internal.ObjectModelBridges.Binding.GroupBindings;
using GrapeCity.ActiveReports.Design.Win.Internal.WinControls.Chart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
    /// <summary>
    /// As a struct, PaperSize is copied on assignment. Changing Width or Height on a copy does not
    /// update its Name to match.
    /// </summary>
    internal struct PaperSize
    {
        private string _name;
        private Length _width;
        private Length _height;

        public PaperSize(string name, Length width, Length height)
        {
        _name = name;
        _width = width;
        _height = height;
      }

        /// <summary>
        /// Name can only be set by the constructor, because its setter is private.
        /// </summary>
        [Browsable(false)]
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

    [TypeConverter(typeof(LengthConverter))]
    public Length Width
    {
      get { return _width; }
      set { _width = value; }
    }

    [TypeConverter(typeof(LengthConverter))]
    public Length Height
    {
      get { return _height; }
      set { _height = value; }
    }

    /// <summary>
    /// The grid's text for the size is its name, which is empty when no size has been chosen.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// For example, 210 by 297 becomes 297 by 210. The name comes from the size service's lookup of
    /// the swapped dimensions, not from the old name.
    /// </summary>
    public PaperSize Rotate()
    {
      return new PaperSize(PaperSizeService.GetPaperSize(Height, Width).Name, Height, Width);
    }

        /// <summary>
        /// The comparison is strict, so a square size is not landscape, the same rule
        /// PageDescriptor's orientation check uses.
        /// </summary>
        public bool IsLandscape()
        {
            return Width > Height;
        }
    }
}
