namespace GrapeCity.ActiveReports.FormattedText
{
    /// <summary>
    /// Current layout status of the box.
    /// </summary>
    internal enum BoxLayoutStatus
    {
        /// <summary>
        /// The box is currently not laid out at all.
        /// </summary>
        None = 0,

        /// <summary>
        /// Parts of the box are laid out but unable to lay out everything.
        /// </summary>
        Some = 1,

        /// <summary>
        /// The complete box has been laid out but child boxes are flagged as some.
        /// </summary>
        All = 2,
        
        /// <summary>
        /// Everything has be completely laid out.
        /// </summary>
        Complete = 3,
    }
}
