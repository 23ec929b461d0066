/*
 * Code-behind for the license agreement page. It loads License.rtf from the executing assembly's
 * folder into the rich text box when constructed, and prints the same file when its button is
 * clicked. Printing reloads the file into a new FlowDocument and asks the user for a printer
 * through the XPS writer dialog. It then sizes pages to the chosen media and pads each edge to the
 * larger of 72 device-independent units and the printer's unprintable margin.
 */
using System;
using System.IO;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps;

namespace GrapeCity.ActiveReports.SetupWizard.Views
{
    /// <summary>
    /// Interaction logic for AgreementView.xaml
    /// </summary>
    public partial class AgreementView
    {
        public AgreementView()
        {
            InitializeComponent();
            Resources.ApplyStyle();
            LoadLicense();
        }

        private void LoadLicense()
        {
            // When the file is absent nothing is loaded; the stream is disposed once the text is
            // read.
            using (var licenseAgreement = GetLicenseAgreement())
            {
                if (licenseAgreement != null)
                {
                    LicenseAgreementRtb.Selection.Load(licenseAgreement, DataFormats.Rtf);
                }
            }
        }

        private Stream GetLicenseAgreement()
        {
            string pathToLicenceFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "License.rtf");
            if (File.Exists(pathToLicenceFile))
            {
                // The caller owns and disposes the returned stream.
                Stream licenseAgreementStream = File.Open(pathToLicenceFile, FileMode.Open);

                return licenseAgreementStream;
            }
            return null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled while printing; the finally block re-enables it even if loading or
                // printing throws.
                this.PrintButton.IsEnabled = false;

                FlowDocument licenseDocument;

                using (var licenseAgreement = GetLicenseAgreement())
                {
                    licenseDocument = new FlowDocument();
                    TextRange licenseAgreementRange = new TextRange(licenseDocument.ContentStart, licenseDocument.ContentEnd);
                    licenseAgreementRange.Load(licenseAgreement, DataFormats.Rtf);
                }

                PrintDocumentImageableArea ia = null;
                // Shows the print dialog; the writer comes back null when the user cancels, and
                // then nothing is printed.
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(ref ia);
                if (writer != null && ia != null)
                {
                    DocumentPaginator paginator = ((IDocumentPaginatorSource)licenseDocument).DocumentPaginator;
                    paginator.PageSize = new Size(ia.MediaSizeWidth, ia.MediaSizeHeight);

                    // 72 device-independent units is three quarters of an inch. An edge origin of
                    // 48 gives padding 72, and an origin of 100 gives 100.
                    Thickness t = new Thickness(72);
                    licenseDocument.PagePadding = new Thickness(
                   Math.Max(ia.OriginWidth, t.Left),
                                    Math.Max(ia.OriginHeight, t.Top),
                                    Math.Max(ia.MediaSizeWidth - (ia.OriginWidth + ia.ExtentWidth), t.Right),
                                    Math.Max(ia.MediaSizeHeight - (ia.OriginHeight + ia.ExtentHeight), t.Bottom));


                    // An unbounded column width keeps the text in one column across the page.
                    licenseDocument.ColumnWidth = double.PositiveInfinity;
                    writer.Write(paginator);
                }
            }
            finally
            {
                this.PrintButton.IsEnabled = true;
            }
        }
    }
}
