namespace GrapeCity.ActiveReports.ImageRenderers.PageControl
{
    /// <summary>
    /// Specifies how logical pages are laid out on a physical page.
    /// </summary>
    public enum PrintLayoutMode
    {
        /// <summary>
        /// One logical page is rendered on a physical page.
        /// </summary>
        OneLogicalPageOnSinglePhysicalPage = 0,

		/// <summary>
		/// Two logical pages are rendered on a physical page.
		/// </summary>
		TwoLogicalPagesOnSinglePhysicalPage = 1,
		
		/// <summary>
		/// Four logical pages are rendered on a physical page.
		/// </summary>
		FourLogicalPagesOnSinglePhysicalPage = 2,
		
		/// <summary>
		/// Eight logical pages are rendered on a physical page.
		/// </summary>
		EightLogicalPagesOnSinglePhysicalPage = 3,
		
		/// <summary>
		/// Two logical pages are laid out to form a booklet.
		/// </summary>
        BookletMode = 4
    }
}
