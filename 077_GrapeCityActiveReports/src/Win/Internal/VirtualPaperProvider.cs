/*
 * Supplies paper sizes without a real printer, using a list built from PaperSizesProvider plus one
 * custom form, cached statically and shared by all instances. The current size starts as Letter
 * (850 x 1100 hundredths) and is read and set directly; width and height divide it by 100 to give
 * inches.
 */
using System.Drawing.Printing;
using System.Linq;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal class VirtualPaperProvider : PrinterImplBase
    {
        private PaperSize _virtualPaperSize = new DDPaperSize(PaperKind.Letter, "Letter", 850, 1100);
        private static PrinterSettings.PaperSizeCollection _virtualPaperSizes;

        /// <summary>
        /// The default is the first entry of the virtual list, so it follows PaperSizesProvider's
        /// order.
        /// </summary>
        public override PaperSize DefaultPaperSize => _defaultPaperSize ?? (_defaultPaperSize = PaperSizes[0]);

        public override PrinterSettings.PaperSizeCollection PaperSizes =>
            _virtualPaperSizes ?? (_virtualPaperSizes = new PrinterSettings.PaperSizeCollection(GetVirtualPaperSizes()));

        public override float PaperWidth => _virtualPaperSize.Width / 100.0f;

        public override float PaperHeight => _virtualPaperSize.Height / 100.0f;

        public override PaperSize PaperSize
        {
            get { return _virtualPaperSize; }
            set { _virtualPaperSize = value; }
        }

        static PaperSize[] GetVirtualPaperSizes()
        {
            // Each size is converted to inches and scaled by 100 with truncation, so 8.27 inches
            // becomes 827.
            var paperSizes = from pd in PaperSizesProvider.GetPaperSizes()
                select new DDPaperSize(
                    PrintTypeConverter.ToGdi(pd.PaperKind),
                    pd.PaperName,
                    (int)(pd.Width.ToInches() * 100f),
                    (int)(pd.Height.ToInches() * 100f));

            var customPaperSizes = new[]
            {
                new DDPaperSize(PaperKind.Custom, "ARCustomForm", 1200, 1100)
            };

            var virtualPaperSizes = paperSizes.Concat(customPaperSizes).ToArray();

            return virtualPaperSizes;
        }
    }
}
