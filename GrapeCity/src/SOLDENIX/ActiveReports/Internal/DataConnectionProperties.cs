/*
 * Holds the provider name and connection string for one connection. SetCredentials records a user
 * name and password but returns the connection string unchanged, so callers can see the
 * credentials only through the UserName and Password properties.
 */
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Internal
{
    // It holds all the minimum needed information for a specific connection 
    internal sealed class DataConnectionProperties : System.MarshalByRefObject, IDbConnectionProperties
    {
        internal DataConnectionProperties(string providerName, string connectionString)
        {
            ProviderName = providerName;
            ConnectionString = connectionString;
        }

        public string ProviderName { get; }

        public string ConnectionString { get; }

        public string SetCredentials(string username, string password)
        {
            UserName = username;
            Password = password;
            return ConnectionString;
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
    }
}
