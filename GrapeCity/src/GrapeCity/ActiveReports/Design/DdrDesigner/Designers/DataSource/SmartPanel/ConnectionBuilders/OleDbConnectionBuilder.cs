/*
 * Sets up the credential base builder for OLE DB with an OleDbConnectionStringBuilder and adds
 * Jet-specific behaviour based on the Provider value. A Jet 4.0 or ACE 12.0 provider makes the
 * database-password key the password key; any other provider uses plain "Password". A Jet 4.0
 * provider also turns off AllowIntegratedSecurity. A fixed list of Jet OLEDB settings is exposed
 * as advanced properties, and SavePassword starts true only when a constant incoming string
 * already carries the chosen password key.
 */
using System.Data.OleDb;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
  internal sealed class OleDbConnectionBuilder : BaseCredentialConnectionBuilder
  {
    public const string Jet4Provider = "Microsoft.Jet.OLEDB.4.0";
    public const string Ace12Provider = "Microsoft.ACE.OLEDB.12.0";

    private static readonly string[] _usernameKeys = { "User Id" };
    /// <summary>
    /// GetPasswordKey selects between these two entries by exact value with First, so renaming
    /// either entry would make First throw InvalidOperationException.
    /// </summary>
    private static readonly string[] _passwordKeys = { "Password", "Jet OLEDB:Database Password" };
    /// <summary>
    /// Each entry gives the key name, a second value, a localized description and the value type.
    /// The second value is string.Empty for every string entry and null for every bool and int
    /// entry except Max Locks Per File, which gives 9500. "Jet OLEDB:Database Password" appears
    /// here as well as among the password keys.
    /// </summary>
    private static readonly AdvancedPropertyInfo[] _advancedProperties =
        {
          new AdvancedPropertyInfo("Jet OLEDB:Compact Reclaimed Space Amount",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesCompactReclaimedSpaceAmountDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Connection Control",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesConnectionControlDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Create System Database",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesCreateSystemDatabaseDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Database Locking Mode",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesDatabaseLockingModeDescription,
            typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:Database Password",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesDatabasePasswordDescription,
            typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:Don't Copy Locale on Compact",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesDontCopyLocateOnCompactDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Encrypt Database",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesEncryptDatabaseDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Engine Type",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesEngineTypeDescription, typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:Exclusive Async Delay",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesAsyncDelayDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Flush Transaction Timeout",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesTransactionTimeoutDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Global Bulk Transactions",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesGlobalBulkTransactionDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Global Partial Bulk Ops",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesGlobalPartialBulkOnDescription,
            typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:Implicit Commit Sync",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesImplicitCommitSyncDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Lock Delay",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesLockDelayDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Lock Retry",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesLockRetryDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Max Buffer Size",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesMaxBufferSizeDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Max Locks Per File",
            9500,
            CommonResources.OleDbConnectionAdvancedPropertiesMaxLockPerFileDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:New Database Password",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesNewDatabasePasswordDescription,
            typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:ODBC Command Time Out",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesOdbcCommandTimeoutDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Page Locks to Table Lock",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesPageLocksToTableLockDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Page Timeout",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesPageTimeoutDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:Recycle Long-Valued Pages",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesRecycleLongValuesPagesDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Registry Path",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesRegistryPathDescription,
            typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:Reset ISAM Stats",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesResetISAMStatsDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:Shared Async Delay",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesSharedAsyncPathDescription,
            typeof(int)),
          new AdvancedPropertyInfo("Jet OLEDB:System Database",
            string.Empty,
            CommonResources.OleDbConnectionAdvancedPropertiesSystemDatabaseDescription,
            typeof(string)),
          new AdvancedPropertyInfo("Jet OLEDB:Transaction Commit Mode",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesTransactionCommitModeDescription,
            typeof(bool)),
          new AdvancedPropertyInfo("Jet OLEDB:User Commit Sync",
            null,
            CommonResources.OleDbConnectionAdvancedPropertiesUserCommitSyncDescription,
            typeof(bool))
        };

    public OleDbConnectionBuilder(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
      : base(connectionString, eval,
        _usernameKeys,
        _passwordKeys,
        new OleDbConnectionStringBuilder())
    {
      // The conditions short-circuit in order, so a null, invalid, non-constant or expression
      // string gives false before the builder is touched. The body runs after the base
      // constructor, so ConnectionStringBuilder and GetPasswordKey see whatever the base set up.
      // For example, the constant "Provider=Microsoft.Jet.OLEDB.4.0;Jet OLEDB:Database Password=x"
      // selects the Jet key, finds it, and gives true.
      SavePassword = connectionString != null && connectionString.IsValid()
                                              && connectionString.IsConstant
                                              && !connectionString.IsExpression
                                              && ConnectionStringBuilder != null
                                              && ConnectionStringBuilder.ContainsKey(GetPasswordKey());
    }

    /// <summary>
    /// Returns the shared static array itself, so every instance hands out the same array, and
    /// changing an element affects all OLE DB builders.
    /// </summary>
    public override AdvancedPropertyInfo[] GetAdvancedProperties() => _advancedProperties;

    /// <summary>
    /// For example, Provider=Microsoft.ACE.OLEDB.12.0 gives "Jet OLEDB:Database Password", while
    /// Provider=SQLOLEDB, no Provider, or no builder gives "Password".
    /// </summary>
    public override string GetPasswordKey()
    {
      if (IsAccessProvider())
      {
        return _passwordKeys.First(a => a == "Jet OLEDB:Database Password");
      }

      return _passwordKeys.First(a => a == "Password");
    }

    /// <summary>
    /// Always returns "User Id", whatever the provider, which matches the single username key.
    /// </summary>
    public override string GetUsernameKey()
    {
      return "User Id";
    }

    /// <summary>
    /// True when there is no builder, no Provider value, or a provider whose text does not contain
    /// the Jet 4.0 name, compared case-insensitively. Unlike IsAccessProvider, an ACE 12.0 provider
    /// still allows integrated security; "microsoft.jet.oledb.4.0" gives false.
    /// </summary>
    public bool AllowIntegratedSecurity
    {
      get
      {
        // A null builder makes provider null, which the IsNullOrWhiteSpace check below treats as
        // allowed.
        var provider = ConnectionStringBuilder?.GetValueByKey("Provider");
        return string.IsNullOrWhiteSpace(provider)
               || provider.IndexOf(Jet4Provider, System.StringComparison.InvariantCultureIgnoreCase) < 0;
      }
    }

    private bool IsAccessProvider()
    {
      if (ConnectionStringBuilder == null)
      {
        return false;
      }

      var provider = ConnectionStringBuilder.GetValueByKey("Provider");
      if (string.IsNullOrWhiteSpace(provider))
      {
        return false;
      }

      // Uses a case-insensitive substring match, so a provider value with surrounding text still
      // counts as Jet 4.0 or ACE 12.0.
      return provider.IndexOf(Jet4Provider, System.StringComparison.InvariantCultureIgnoreCase) >= 0 || provider.IndexOf(Ace12Provider, System.StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
  }
}
