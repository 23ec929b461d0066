namespace GrapeCity.ActiveReports.VisualStudio.Core
{
    /// <summary>
    /// Must match the category name the code-based report generator expects, or the designer is not
    /// recognised.
    /// </summary>
    public static class CodeBasedDesignerConstants
    {
        /// <summary>
        /// Used as an expected value of AttributeProvider.CategoryName inside of code-based report generator file.
        /// </summary>
        public const string DesignerCategory = "ArSectionReport";
    }
}
