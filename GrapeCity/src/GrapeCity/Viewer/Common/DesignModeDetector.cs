namespace GrapeCity.Viewer.Common
{
    /// <summary>
    /// Provides methods for indicating that there is or not design environment
    /// </summary>
    internal static class DesignModeDetector
    {
        /// <summary>
        /// Gets a value that specifies whether or not if snap is in design tool.
        /// </summary>
        /// <value>
        /// <b>true</b> if snap is running in design mode; otherwise, <b>false</b>.
        /// </value>
        public static bool IsInDesignTool
        {
            // Always returns false, so NotInDesignTool is always true and any design-time branch
            // guarded by this property never runs.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value that specifies whether or not if snap is in design tool.
        /// </summary>
        /// <value>
        /// <b>false</b> if snap is running in design mode; otherwise, <b>true</b>.
        /// </value>
        public static bool NotInDesignTool
        {
            // Defined as the negation of IsInDesignTool, so the two can never disagree.
            get { return !IsInDesignTool; }
        }
    }
}
