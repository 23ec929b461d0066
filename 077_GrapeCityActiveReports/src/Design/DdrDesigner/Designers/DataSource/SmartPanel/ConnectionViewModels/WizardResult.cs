
/*
 * Holds what a connection wizard returned: either a cancelled result with no string, or a
 * completed one with a connection string.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class WizardResult
    {
        /// <summary>
        /// Each access builds a new instance with `Cancelled` set and `ConnectionString` null.
        /// </summary>
        public static WizardResult Cancel => new WizardResult { Cancelled = true };
        public static WizardResult OkResult(string connectionString)
        {
            return new WizardResult
            {
                ConnectionString = connectionString
            };
        }
        public string ConnectionString { get; private set; }
        public bool Cancelled { get; private set; }
    }
}
