using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.Viewer.Common.Model.PageSetup
{
    /// <summary>
    /// Paper size.
    /// </summary>
    public struct PaperSize : IComparable<PaperSize>
    {
        /// <summary>
        /// Used as the name when none is given, so a constructed size always has a non-empty Name.
        /// </summary>
        internal static readonly string CustomPaperName = GrapeCity.ActiveReports.Viewer.Common.Properties.Resources.CustomPaperName;
        /// <summary>
        /// Create new paper size.
        /// </summary>
        /// <param name="name">Name of the paper size.</param>
        /// <param name="isCustom">True if the size is custom.</param>
        /// <param name="unit">Unit of the paper size.</param>
        /// <param name="size">Size</param>
        public PaperSize(string name, bool isCustom, PaperSizeUnit unit, Size size)
            : this()
        {
            // Only default(PaperSize) can have an empty Name, which is what IsEmpty relies on.
            Name = !string.IsNullOrEmpty(name) ? name : CustomPaperName;
            IsCustom = isCustom;
            Units = unit;
            Size = size;
        }

        /// <summary>
        /// Metric name of the page size.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Indicates if the size is custom.
        /// </summary>
        public bool IsCustom { get; private set; }

        /// <summary>
        /// Getst unit of measurement.
        /// </summary>
        public PaperSizeUnit Units { get; private set; }

        /// <summary>
        /// Gets (width, height) tuple.
        /// </summary>
        public Size Size { get; private set; }

        /// <summary>
        /// Indicates if the paper size is empty.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(Name) && Size == Size.Empty; } }

        /// <summary>
        /// Get size always of inch unit of measurement.
        /// </summary>
        public Size GetSizeIn()
        {
            // 1 / 25.4. For example, a 210 mm width gives about 8.27 in.
            const double mmInInchRatio = 0.03937007874015748;
            return Units == PaperSizeUnit.US ? Size : Size * mmInInchRatio;
        }

        /// <summary>
        /// Compares this instance to specified size in following way:
        /// 1) PaperSize instances are compared as (width,height) tuples without rotation. This means: PS(1,1).CompareTo(PS(2,1)) &lt; 0
        /// and PS(1,1).CompareTo(PS(1,2)) &lt; 0. If both are smaller or bigger, the result is undefined. PS(1,2).CompareTo(PS(2,1)) == 0
        /// 2) PaperSize instances with different metrics units are converted into one metric unit before the comparison.
        /// </summary>
        /// <param name="other">Size to compare against.</param>
        public int CompareTo(PaperSize other)
        {
            const double mmInInchRatio = 0.03937007874015748;
            const double inInMmRatio = 25.4;
            Size otherSize;

            // The other size is converted into this instance's unit: inches are multiplied by 25.4
            // to get millimetres, and millimetres by 1/25.4 to get inches.
            if (Units == other.Units)
            {
                otherSize = other.Size;
            }
            else if (other.Units == PaperSizeUnit.US)
            {
                otherSize = other.Size * inInMmRatio;
            }
            else
            {
                otherSize = other.Size * mmInInchRatio;
            }

            var widthCmp = Size.Width.CompareTo(otherSize.Width);
            var heightCmp = Size.Height.CompareTo(otherSize.Height);

            // Not a total order. If either dimension is smaller the result is -1, even when the
            // other is larger, so (1,2) compared with (2,1) gives -1 in both directions. Only
            // exact equality gives 0.
            if (heightCmp != 0 || widthCmp != 0)
            {
                if (heightCmp < 0 || widthCmp < 0)
                    return -1;
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Determines whether the specified <see cref="PaperSize" /> is equal to this instance.
        /// </summary>
        public bool Equals(PaperSize other)
        {
            // Equality is member-wise and does not convert units, so 25.4 mm and 1 in are not
            // equal even though CompareTo returns 0.
            return Equals(other.Name, Name) && other.IsCustom == IsCustom && Equals(other.Units, Units) && other.Size.Equals(Size);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return obj.GetType() == typeof (PaperSize) && Equals((PaperSize) obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // IsCustom is left out of the hash. That is still consistent with Equals, which
                // compares it.
                int result = (((Name != null ? Name.GetHashCode() : 0)*397) ^ Units.GetHashCode());
                return (result*397) ^ Size.GetHashCode();
            }
        }

        /// <summary>
        /// Returns the size name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Abstract printer settings
    /// </summary>
    public abstract class PrinterSettings
    {
        /// <summary>
        /// Paper sizes are created on the first read and then cached as a read-only list, so
        /// PopulatePaperSizes runs at most once per instance.
        /// </summary>
        private readonly string _printerName;
        private IList<PaperSize> _paperSizes;

        /// <summary>
        /// Initialize new printer settings.
        /// </summary>
        /// <param name="printerName">Printer name</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="printerName"/> is null.
        ///
        /// -or-
        ///
        /// <paramref name="printerName"/> is empty string.</exception>
        protected PrinterSettings(string printerName)
        {
            // Any null or empty name is rejected.
            if (string.IsNullOrEmpty(printerName))
                throw new ArgumentException();
            _printerName = printerName;
        }

        /// <summary>
        /// Gets collection of available paper sizes.
        /// </summary>
        public IList<PaperSize> PaperSizes
        {
            get
            {
                if (_paperSizes == null)
                    _paperSizes = PopulatePaperSizes().ToList().AsReadOnly();

                return _paperSizes;
            }
        }

        /// <summary>
        /// Obtains paper size by its name.
        /// </summary>
        public PaperSize GetPaperSize(string sizeName)
        {
            // Returns default(PaperSize) (IsEmpty is true) when no name matches. The match is
            // exact and case-sensitive.
            return PaperSizes.FirstOrDefault(size => string.Compare(size.Name, sizeName, StringComparison.InvariantCulture) == 0);
        }

        /// <summary>
        /// Gets printer name.
        /// </summary>
        public string PrinterName { get { return _printerName; } }

        /// <summary>
        /// Create the sequence of supported paper sizes.
        /// </summary>
        protected abstract IEnumerable<PaperSize> PopulatePaperSizes();
    }
}

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Represents undefined printer, supports metric paper sizes
    /// </summary>
    internal sealed class VirtualPrinterSettings : PrinterSettings
    {
        private const string VirtualPrinterName = "Virtual";

        /// <summary>
        /// Initialize printer settings with sample metric paper sizes supported and default printer name.
        /// </summary>
        public VirtualPrinterSettings()
            : base(VirtualPrinterName)
        {
        }

        /// <summary>
        /// Some entries share dimensions under different names, for example A4 and A4Small. Equals
        /// still tells them apart by name.
        /// </summary>
        protected override IEnumerable<PaperSize> PopulatePaperSizes()
        {
            return new[]
            {
                VirtualPrinterSettings.Metric("A2", 420, 594),
                VirtualPrinterSettings.Metric("A3", 297, 420),
                VirtualPrinterSettings.Metric("A3Extra", 322, 445),
                VirtualPrinterSettings.Metric("A3ExtraTransverse", 322, 445),
                VirtualPrinterSettings.Metric("A3Rotated", 420, 297),
                VirtualPrinterSettings.Metric("A3Transverse", 297, 420),
                VirtualPrinterSettings.Metric("A4", 210, 297),
                VirtualPrinterSettings.Metric("A4Extra", 236, 322),
                VirtualPrinterSettings.Metric("A4Plus", 210, 330),
                VirtualPrinterSettings.Metric("A4Rotated", 297, 210),
                VirtualPrinterSettings.Metric("A4Small", 210, 297),
                VirtualPrinterSettings.Metric("A4Transverse", 210, 297),
                VirtualPrinterSettings.Metric("A5", 148, 210),
                VirtualPrinterSettings.Metric("A5Extra", 174, 235),
                VirtualPrinterSettings.Metric("A5Rotated", 210, 148),
                VirtualPrinterSettings.Metric("A5Transverse", 148, 210),
                VirtualPrinterSettings.Metric("A6", 105, 148),
                VirtualPrinterSettings.Metric("A6Rotated", 148, 105),
                VirtualPrinterSettings.Metric("APlus", 227, 356),
                VirtualPrinterSettings.Metric("B4", 250, 353),
                VirtualPrinterSettings.Metric("B4Envelope", 250, 353),
                VirtualPrinterSettings.Metric("B4JisRotated", 364, 257),
                VirtualPrinterSettings.Metric("B5", 176, 250),
                VirtualPrinterSettings.Metric("B5Envelope", 176, 250),
                VirtualPrinterSettings.Metric("B5Extra", 201, 276),
                VirtualPrinterSettings.Metric("B5JisRotated", 257, 182),
                VirtualPrinterSettings.Metric("B5Transverse", 182, 257),
                VirtualPrinterSettings.Metric("B6Envelope", 176, 125),
                VirtualPrinterSettings.Metric("B6Jis", 128, 182),
                VirtualPrinterSettings.Metric("B6JisRotated", 182, 128),
                VirtualPrinterSettings.Metric("BPlus", 305, 487),
                VirtualPrinterSettings.Metric("C3Envelope", 324, 458),
                VirtualPrinterSettings.Metric("C4Envelope", 229, 324),
                VirtualPrinterSettings.Metric("C5Envelope", 162, 229),
                VirtualPrinterSettings.Metric("C65Envelope", 114, 229),
                VirtualPrinterSettings.Metric("C6Envelope", 114, 162),
            };
        }

        private static PaperSize Metric(string name, float widthMm, float heightMm)
        {
            return new PaperSize(name, false, PaperSizeUnit.Metric, new Size(widthMm, heightMm));
        }
    }
}
