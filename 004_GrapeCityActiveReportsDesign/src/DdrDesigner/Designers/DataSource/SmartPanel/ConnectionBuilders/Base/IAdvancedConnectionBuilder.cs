/*
 * Extends the connection builder contract with keyed get and set access to connection settings,
 * password and user-name key handling, key removal, an update step and disposal.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base
{
    internal interface IAdvancedConnectionBuilder : IConnectionBuilder, System.IDisposable
    {
        string this[string key] { get; set; }

        bool SavePassword { get; set; }
        void StorePassword(string resourceName);
        void SetPassword();
        string GetPassword();
        string GetPasswordKey();
        string GetUsernameKey();
        void Remove(string key);
        void Update();
    }
}
