using System;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Exception thrown when theme is not found.
    /// </summary>
	public class ThemeNotFoundException : Exception
	{
        /// <summary>
        /// Initializes a new instance of ThemeNotFoundException.
        /// </summary>
        public ThemeNotFoundException() { }
    }
}
