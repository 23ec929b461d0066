namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{

    /// <summary>
    /// Provides report related code.
    /// </summary>
    public interface ICodeItemsProvider
    {

        /// <summary>
        /// Returns text provider for report's main code-behind file.
        /// </summary>
        ITextProvider MainTextProvider { get; }

        /// <summary>
        /// Returns text provider for report's designer code-behind file.
        /// </summary>
        ITextProvider DesignerTextProvider { get; }

        /// <summary>
        /// Try to return an existing ".report.resx" file provider in Report Project.
        /// </summary>
        /// <param name="name">reportName</param>
        ITextProvider FindResxTextProvider(string name);

        /// <summary>
        /// Creates ".report.resx" file provider in Report Project.
        /// The result file contains empty "&lt;root&gt;" element ready to xml-serialization.
        /// </summary>
        /// <param name="name">reportName</param>
        ITextProvider CreateResxTextProvider(string name);

        /// <summary>
        /// Try to return a report-base main code-behind file. (Report.cs)
        /// </summary>
        ITextProvider FindBaseMainClassTextProvider();

        /// <summary>
        /// Try to return a report-base designer code-behind file. (Report.Designer.cs)
        /// </summary>
        ITextProvider FindBaseDesignClassTextProvider();

        /// <summary>
        /// Try to return a report-base ".report.resx" file provider. (Report.report.resx)
        /// </summary>
        ITextProvider FindBaseResxTextProvider();

        /// <summary>
        /// Returns true when Main file is focused, when Designer file is unfocused.
        /// </summary>
        bool ShowEventHandlerInTheCode(int rowNumber, int columnNumber);
    }
}
