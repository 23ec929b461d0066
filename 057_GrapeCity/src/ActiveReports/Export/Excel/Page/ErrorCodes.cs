namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Reasons a proposed sheet name is rejected.
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// The provided sheet name is empty
        /// </summary>
        EmptySheetName,
        /// <summary>
        /// The provided sheet name exceedes the character limitation
        /// of 32 characters
        /// </summary>
        LongSheetName,
        /// <summary>
        /// The provided sheet name contains one or more unacceptable characters
        /// </summary>
        SheetNameWithForbiddenCharacters,
        /// <summary>
        /// Apostrophise
        /// </summary>
        SheetNameStartsWithQuote
    }
}
