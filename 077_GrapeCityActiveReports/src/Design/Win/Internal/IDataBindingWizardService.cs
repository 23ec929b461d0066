/*
 * Supplies the data binding wizard with themes, style sheets and a default Style, and returns a
 * stream for a named theme.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System.IO;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IDataBindingWizardService
    {
        IEnumerable<ThemeDescriptor> Themes { get; }

        IEnumerable<StyleSheetDescriptor> StyleSheets { get; }

        Style DefaultStyle { get; }

        Stream GetTheme(string name);
    }
}
