/*
 * Column alignment and value format choices, each with fixed numbers; zero is Left and General.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns
{
    internal enum AlignmentType
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3
    }

    internal enum FormatType
    {
        General = 0,
        Currency = 1,
        Number = 2,
        Percent = 3,
        Date = 4
    }
}
