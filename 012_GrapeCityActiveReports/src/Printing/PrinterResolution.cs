using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Resolution types
    /// </summary>
    public enum PrinterResolutionKind
    {
        /// <summary>
        /// A custom resolution
        /// </summary>
        Custom = 0,
        /// <summary>
        /// A printer specific high resolution
        /// </summary>
        High = -4,
        /// <summary>
        /// A printer specific medium resolution
        /// </summary>
        Medium = -3,
        /// <summary>
        /// A printer specific low resolution
        /// </summary>
        Low = -2,
        /// <summary>
        /// A printer specific draft resolution
        /// </summary>
        Draft = -1
    }

    /// <summary>
    /// Contains properties for the printer resolution.
    /// </summary>
    public class PrinterResolution
    {
        private int x;
        private int y;
        private PrinterResolutionKind kind;

        /// <summary>
        /// Gets or sets resolution types.
        /// </summary>
        public PrinterResolutionKind Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        /// <summary>
        /// Gets or sets current resolution for the x direction, in dots per inch.
        /// </summary>
        public int X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Gets or sets current resolution for the y direction, in dots per inch.
        /// </summary>
        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:PrinterResolution"/> class
        /// </summary>
        public PrinterResolution()
        {
            // X and Y are left at 0.
            kind = PrinterResolutionKind.Custom;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="T:PrinterResolution"/> class
        /// </summary>
        public PrinterResolution(PrinterResolutionKind kind, int x, int y)
        {
            this.kind = kind;
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Returns a representation of the printer resolution.
        /// </summary>
        /// <returns>System.String</returns>
        public override string ToString()
        {
            // Only Custom (0) prints X and Y, formatted with the invariant culture so the digits
            // do not change with the current culture. Any other kind prints only its name and
            // omits the dots-per-inch values.
            if ((int)kind == 0)
                return "[PrinterResolution X=" + X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " Y=" + Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
            else
                return "[PrinterResolution " + TypeDescriptor.GetConverter(typeof(PrinterResolutionKind)).ConvertToString((int)Kind) + "]";
        }
    }
}
