using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// A formula placed in a worksheet cell; Clone copies the cell so it can be put somewhere else.
    /// </summary>
    internal interface IFormulaCell : ICloneable
    {
        /// <summary>
        /// Gets the reference to the formula itself. Fromula cannot be changed
        /// by setting this property. To change the forula create a new one.
        /// </summary>
        CellFormula Formula { get; }

        /// <summary>
        /// Zero-based row of the cell; ushort limits it to 65535.
        /// </summary>
        ushort Row { get; }

        /// <summary>
        /// Zero-based column of the cell; ushort limits it to 65535.
        /// </summary>
        ushort Column { get; }
    }
}
