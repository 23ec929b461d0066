namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// It provides a context to <see cref="IDbConnectionAdapter"/> called when using the <see cref="ResourceLocator"/>
    /// to add <see cref="System.Data.Common.DbConnection"/> to data sets in <see cref="GrapeCity.ActiveReports.PageReportModel.Report"/>.
    /// </summary>
    public sealed class DbConnectionAdapterContext
    {
        /// <summary>
        /// Only code within this assembly creates it, and the locator is stored as given.
        /// </summary>
        internal DbConnectionAdapterContext(ResourceLocator resourceLocator)
        {
            ResourceLocator = resourceLocator;
        }

        public ResourceLocator ResourceLocator { get; }
    }
}
