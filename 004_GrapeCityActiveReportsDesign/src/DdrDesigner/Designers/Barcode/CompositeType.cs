using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
    /// <summary>
    /// Specifies composite symbology type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum CompositeType
    {
        /// <summary>No composite specified.</summary>
        None,

        /// <summary>CC-A is two-dimensional stacked barcode that encodes a maximum of 56 characters which may include alphabetic and numeric data as well as special printable characters.</summary>
        CCA,

        /// <summary>CC-B is two-dimensional stacked barcode that encodes a maximum of 264 characters which may include alphabetic and numeric data as well as special printable characters.</summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        CCB
    }
}
