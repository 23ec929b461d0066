using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A cache that stores credentials for each data source.
    /// </summary>
    internal interface CredentialsCacheService
    {
        /// <summary>
        /// Retrieves stored credentials for data source.
        /// </summary>
        /// <param name="dataSource">Data source.</param>
        /// <returns>Stored credentials or null if they were never stored for this data source.</returns>
        Credentials? GetCredentials(DataSource dataSource);

        /// <summary>
        /// Stores credentials for specified data source.
        /// </summary>
        /// <param name="dataSource">Data source.</param>
        /// <param name="credentials">Credentials.</param>
        void SetCredentials(DataSource dataSource, Credentials credentials);

        /// <summary>
        /// Clears credentials for specified data source.
        /// </summary>
        /// <param name="dataSource">Data source to clear credentials for.</param>
        void ClearCredentials(DataSource dataSource);
       
        /// <summary>
        /// Drops the stored credentials of every data source, whereas ClearCredentials drops only
        /// one.
        /// </summary>
        void Clear();
    }
}
