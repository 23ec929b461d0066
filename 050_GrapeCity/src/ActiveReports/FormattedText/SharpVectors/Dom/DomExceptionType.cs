namespace GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom
{
    /// <summary>
    /// Specifies the exception error type.
    /// </summary>
    internal enum DomExceptionType
    {
        /// <summary>
        /// The exception error type is index size error.
        /// </summary>
        IndexSizeErr,

        /// <summary>
        /// The exception error type is not media access error.
        /// </summary>
        NoModificationAllowedErr,

        /// <summary>
        /// The exception error type is not syntax error.
        /// </summary>
        SyntaxErr,

        /// <summary>
        /// The exception error type is invalid media error.
        /// </summary>
        InvalidModificationErr,

        /// <summary>
        /// The exception error type is invalid access error.
        /// </summary>
        InvalidAccessErr
    }
}
