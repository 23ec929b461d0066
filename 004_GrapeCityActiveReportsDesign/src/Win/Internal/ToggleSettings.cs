namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents a data transfer value with information necessary to tie toggling actions between two groups.
    /// </summary>
    internal struct ToggleSettings
    {
        /// <summary>
        /// A default instance has a null name, which IsEmpty treats as empty.
        /// </summary>
        private bool _isPreviousGroupExpandCollapse;
        private string _previousGroupName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleSettings"/> struct.
        /// </summary>
        /// <param name="isPreviousGroupExpandCollapse">Do the previous group have any settings for toggling visibility.</param>
        /// <param name="previousGroupName">The name of the already configured toggled group.</param>
        public ToggleSettings(bool isPreviousGroupExpandCollapse, string previousGroupName)
        {
            _isPreviousGroupExpandCollapse = isPreviousGroupExpandCollapse;
            _previousGroupName = previousGroupName;
        }

        /// <summary>
        /// Gets a value indicating whether the previous group has settings for toggling visibility.
        /// </summary>
        internal bool IsPreviousGroupExpandCollapse => _isPreviousGroupExpandCollapse;

        /// <summary>
        /// Gets a value representing the name of the preconfigured toggled group.
        /// </summary>
        internal string PreviousGroupName => _previousGroupName;

        /// <summary>
        /// True for a null, empty or whitespace group name. The expand/collapse flag is not
        /// consulted.
        /// </summary>
        internal bool IsEmpty()
        {
            return string.IsNullOrWhiteSpace(_previousGroupName);
        }
    }
}
