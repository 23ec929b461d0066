/*
 * Page setup returned by IReport.OpenPrinter: four margins, column count, width and spacing, a
 * default-size flag, orientation and paper size; it is disposable like the report.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IPrinterSettings : IDisposable
    {
        int TopMargin { get; }

        int BottomMargin { get; }

        int LeftMargin { get; }

        int RightMargin { get; }

        int ColumnSpacing { get; }

        int ColumnCount { get; }

        int ColumnWidth { get; }

        bool IsDefaultSize { get; }

        int Orientation { get; }

        int PaperSize { get; }
    }
}
