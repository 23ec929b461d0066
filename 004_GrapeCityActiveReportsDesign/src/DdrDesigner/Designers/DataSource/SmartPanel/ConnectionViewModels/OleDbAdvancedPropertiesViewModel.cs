/*
 * Exposes the Jet OLE DB keys of an OLE DB connection string as typed properties for a property
 * grid. Every value lives in the shared OleDbConnectionBuilder, and this view model keeps no state
 * of its own. Getters read the string stored under a key and turn it into a bool?, int?, int or
 * string. Setters turn the value back into a string and pass it to UpdateKey, and they raise
 * PropertyChanged only when UpdateKey returns true. OleDbConnectionViewModel calls
 * OnConnectionStringSet after the whole connection string is replaced, so that bindings re-read
 * every key.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
    internal class OleDbAdvancedPropertiesViewModel : ActiveModel
    {
        /// <summary>
        /// The same builder instance is handed to OleDbConnectionViewModel and its other child view
        /// models, so edits made here and edits made there land in one connection string.
        /// </summary>
        private readonly OleDbConnectionBuilder _builder;

        /// <summary>
        /// Takes the builder as given and stores it; every getter and setter below indexes into it.
        /// </summary>
        public OleDbAdvancedPropertiesViewModel(OleDbConnectionBuilder builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// Each DisplayName repeats, character for character, the key string passed to the matching
        /// getter and setter, so the grid label is the raw connection-string key. If a key is
        /// edited, all three copies must change together or the label will stop matching the stored
        /// value.
        /// </summary>
        [DisplayName("Jet OLEDB:Compact Reclaimed Space Amount")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesCompactReclaimedSpaceAmountDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? CompactReclaimedSpaceAmount
        {
            // GetNullableInt turns a missing or non-numeric value into null, which the
            // NullableIntTypeConverter shows as an empty cell. For example, "" gives null and
            // "512" gives 512.
            get => GetNullableInt("Jet OLEDB:Compact Reclaimed Space Amount");
            // The int? overload writes an empty string for null, so clearing the cell empties the
            // key instead of writing "0".
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Compact Reclaimed Space Amount", nameof(CompactReclaimedSpaceAmount));
        }

        [DisplayName("Jet OLEDB:Connection Control")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesConnectionControlDescription")]
        public bool? ConnectionControl
        {
            // A stored value counts as a bool only if it is exactly "True" or "False"; "true", "1"
            // or "yes" all read back as null.
            get => GetNullableBool("Jet OLEDB:Connection Control");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Connection Control", nameof(ConnectionControl));
        }

        [DisplayName("Jet OLEDB:Create System Database")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesCreateSystemDatabaseDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? CreateSystemDatabase
        {
            get => GetNullableBool("Jet OLEDB:Create System Database");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Create System Database", nameof(CreateSystemDatabase));
        }

        [DisplayName("Jet OLEDB:Database Locking Mode")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesDatabaseLockingModeDescription")]
        public string DatabaseLockingMode
        {
            // String-typed keys go through unparsed in both directions, so whatever text the
            // builder holds is shown and written back verbatim.
            get => _builder["Jet OLEDB:Database Locking Mode"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Database Locking Mode", nameof(DatabaseLockingMode));
        }

        [DisplayName("Jet OLEDB:Database Password")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesDatabasePasswordDescription")]
        public string DatabasePassword
        {
            // The password is read straight from the builder's indexer like any other string key;
            // no masking happens in this view model.
            get => _builder["Jet OLEDB:Database Password"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Database Password", nameof(DatabasePassword));
        }

        [DisplayName("Jet OLEDB:Don't Copy Locale on Compact")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesDontCopyLocateOnCompactDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? DontCopyLocateOnCompact
        {
            get => GetNullableBool("Jet OLEDB:Don't Copy Locale on Compact");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Don't Copy Locale on Compact", nameof(DontCopyLocateOnCompact));
        }

        [DisplayName("Jet OLEDB:Encrypt Database")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesEncryptDatabaseDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? EncryptDatabase
        {
            get => GetNullableBool("Jet OLEDB:Encrypt Database");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Encrypt Database", nameof(EncryptDatabase));
        }

        [DisplayName("Jet OLEDB:Engine Type")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesEngineTypeDescription")]
        public string EngineType
        {
            get => _builder["Jet OLEDB:Engine Type"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Engine Type", nameof(EngineType));
        }

        [DisplayName("Jet OLEDB:Exclusive Async Delay")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesAsyncDelayDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? ExclusiveAsyncDelay
        {
            get => GetNullableInt("Jet OLEDB:Exclusive Async Delay");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Exclusive Async Delay", nameof(ExclusiveAsyncDelay));
        }

        [DisplayName("Jet OLEDB:Flush Transaction Timeout")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesTransactionTimeoutDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? FlushTransactionTimeout
        {
            get => GetNullableInt("Jet OLEDB:Flush Transaction Timeout");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Flush Transaction Timeout", nameof(FlushTransactionTimeout));
        }

        [DisplayName("Jet OLEDB:Global Bulk Transactions")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesGlobalBulkTransactionDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? GlobalBulkTransactions
        {
            get => GetNullableBool("Jet OLEDB:Global Bulk Transactions");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Global Bulk Transactions", nameof(GlobalBulkTransactions));
        }

        [DisplayName("Jet OLEDB:Global Partial Bulk Ops")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesGlobalPartialBulkOnDescription")]
        public string GlobalPartialBulkOps
        {
            get => _builder["Jet OLEDB:Global Partial Bulk Ops"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Global Partial Bulk Ops", nameof(GlobalPartialBulkOps));
        }

        [DisplayName("Jet OLEDB:Implicit Commit Sync")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesImplicitCommitSyncDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? ImplicitCommitSync
        {
            get => GetNullableBool("Jet OLEDB:Implicit Commit Sync");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Implicit Commit Sync", nameof(ImplicitCommitSync));
        }

        [DisplayName("Jet OLEDB:Lock Delay")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesLockDelayDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? LockDelay
        {
            get => GetNullableInt("Jet OLEDB:Lock Delay");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Lock Delay", nameof(LockDelay));
        }

        [DisplayName("Jet OLEDB:Lock Retry")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesLockRetryDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? LockRetry
        {
            get => GetNullableInt("Jet OLEDB:Lock Retry");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Lock Retry", nameof(LockRetry));
        }

        [DisplayName("Jet OLEDB:Max Buffer Size")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesMaxBufferSizeDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? MaxBufferSize
        {
            get => GetNullableInt("Jet OLEDB:Max Buffer Size");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Max Buffer Size", nameof(MaxBufferSize));
        }

        [DisplayName("Jet OLEDB:Max Locks Per File")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesMaxLockPerFileDescription")]
        [DefaultValue(9500)]
        public int MaxLocksPerFile
        {
            // This is the only non-nullable numeric key. When the key is absent or unparsable,
            // GetInt returns 9500, matching the DefaultValue attribute, so the grid treats an
            // unset key as showing its default.
            get => GetInt("Jet OLEDB:Max Locks Per File", 9500);
            // This call binds to the int overload, which always writes digits. Setting the
            // property can never clear the key, and even assigning 9500 writes "9500" into the
            // string.
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Max Locks Per File", nameof(MaxLocksPerFile));
        }

        [DisplayName("Jet OLEDB:New Database Password")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesNewDatabasePasswordDescription")]
        public string NewDatabasePassword
        {
            get => _builder["Jet OLEDB:New Database Password"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:New Database Password", nameof(NewDatabasePassword));
        }

        [DisplayName("Jet OLEDB:ODBC Command Time Out")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesOdbcCommandTimeoutDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? OdbcCommandTimeOut
        {
            get => GetNullableInt("Jet OLEDB:ODBC Command Time Out");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:ODBC Command Time Out", nameof(OdbcCommandTimeOut));
        }

        [DisplayName("Jet OLEDB:Page Locks to Table Lock")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesPageLocksToTableLockDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? PageLocksToTableLock
        {
            get => GetNullableInt("Jet OLEDB:Page Locks to Table Lock");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Page Locks to Table Lock", nameof(PageLocksToTableLock));
        }

        [DisplayName("Jet OLEDB:Page Timeout")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesPageTimeoutDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? PageTimeout
        {
            get => GetNullableInt("Jet OLEDB:Page Timeout");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Page Timeout", nameof(PageTimeout));
        }

        [DisplayName("Jet OLEDB:Recycle Long-Valued Pages")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesRecycleLongValuesPagesDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? RecycleLongValuedPages
        {
            get => GetNullableBool("Jet OLEDB:Recycle Long-Valued Pages");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Recycle Long-Valued Pages", nameof(RecycleLongValuedPages));
        }

        [DisplayName("Jet OLEDB:Registry Path")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesRegistryPathDescription")]
        public string RegistryPath
        {
            get => _builder["Jet OLEDB:Registry Path"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Registry Path", nameof(RegistryPath));
        }

        [DisplayName("Jet OLEDB:Reset ISAM Stats")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesResetISAMStatsDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? ResetIsamStats
        {
            get => GetNullableBool("Jet OLEDB:Reset ISAM Stats");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Reset ISAM Stats", nameof(ResetIsamStats));
        }

        [DisplayName("Jet OLEDB:Shared Async Delay")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesSharedAsyncPathDescription")]
        [TypeConverter(typeof(NullableIntTypeConverter))]
        public int? SharedAsyncDelay
        {
            get => GetNullableInt("Jet OLEDB:Shared Async Delay");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Shared Async Delay", nameof(SharedAsyncDelay));
        }

        [DisplayName("Jet OLEDB:System Database")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesSystemDatabaseDescription")]
        public string SystemDatabase
        {
            get => _builder["Jet OLEDB:System Database"];
            set => UpdateKeyWithNotify(value, "Jet OLEDB:System Database", nameof(SystemDatabase));
        }

        [DisplayName("Jet OLEDB:Transaction Commit Mode")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesTransactionCommitModeDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? TransactionCommitMode
        {
            get => GetNullableBool("Jet OLEDB:Transaction Commit Mode");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:Transaction Commit Mode", nameof(TransactionCommitMode));
        }

        [DisplayName("Jet OLEDB:User Commit Sync")]
        [ResourceDescription("OleDbConnectionAdvancedPropertiesUserCommitSyncDescription")]
        [TypeConverter(typeof(NullableBoolTypeConverter))]
        public bool? UserCommitSync
        {
            get => GetNullableBool("Jet OLEDB:User Commit Sync");
            set => UpdateKeyWithNotify(value, "Jet OLEDB:User Commit Sync", nameof(UserCommitSync));
        }


        /// <summary>
        /// Parses a stored flag by exact, case-sensitive match. For example, "True" gives true,
        /// "False" gives false, and "", null or "TRUE" give null. This mirrors
        /// NullableBoolTypeConverter.ConvertFrom, and the bool? setter writes the same two
        /// spellings, so values round-trip.
        /// </summary>
        private bool? GetNullableBool(string key)
        {
            var strVal = _builder[key];
            return strVal switch
            {
                "True" => true,
                "False" => false,
                _ => null
            };
        }

        /// <summary>
        /// int.TryParse rejects empty, non-numeric and out-of-range text rather than throwing, so a
        /// malformed value such as "99999999999" in a hand-edited connection string reads as null
        /// instead of breaking the grid.
        /// </summary>
        private int? GetNullableInt(string key)
        {
            return int.TryParse(_builder[key], out var val) ? val : null;
        }

        /// <summary>
        /// Same parse as GetNullableInt, but it falls back to def. With the default of 0, a missing
        /// key would read as 0, so callers that mean something else pass their own default, as
        /// MaxLocksPerFile does with 9500.
        /// </summary>
        private int GetInt(string key, int def=0)
        {
            return int.TryParse(_builder[key], out var val) ? val : def;
        }

        /// <summary>
        /// Used only by the non-nullable int property. It always sends newValue.ToString() and has
        /// no empty-string path.
        /// </summary>
        private void UpdateKeyWithNotify(int newValue, string key, [CallerMemberName] string propertyName = null)
        {
            // Notification depends on UpdateKey's return value, so a false result sends no
            // PropertyChanged and bound controls keep what they show.
            if (_builder.UpdateKey(newValue.ToString(), key))
                RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Maps null to an empty string and any number to its ToString text. For example, 30 is
        /// sent as "30" and null as "".
        /// </summary>
        private void UpdateKeyWithNotify(int? newValue, string key, [CallerMemberName] string propertyName = null)
        {
            var strVal = newValue.HasValue ? newValue.Value.ToString() : string.Empty;
            if (_builder.UpdateKey(strVal, key))
                RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// This is the final write path: the int? and bool? overloads format their value and end
        /// here or in an equivalent UpdateKey call.
        /// </summary>
        private void UpdateKeyWithNotify(string newValue, string key, [CallerMemberName] string propertyName = null)
        {
            if (_builder.UpdateKey(newValue, key))
                RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Formats a flag as "True", "False" or "" and delegates to the string overload, so a flag
        /// is written with the same spelling that GetNullableBool accepts.
        /// </summary>
        private void UpdateKeyWithNotify(bool? value, string key, [CallerMemberName] string propertyName = null)
        {
            var strVal = value.HasValue ? (value.Value ? "True" : "False") : string.Empty;
            UpdateKeyWithNotify(strVal, key, propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged for all 28 properties because replacing the connection string can
        /// change any key at once. A property added to this class must also be added here, or its
        /// grid cell will show a stale value after a new string is loaded.
        /// </summary>
        public void OnConnectionStringSet()
        {
            RaisePropertyChanged(nameof(CompactReclaimedSpaceAmount));
            RaisePropertyChanged(nameof(ConnectionControl));
            RaisePropertyChanged(nameof(CreateSystemDatabase));
            RaisePropertyChanged(nameof(DatabaseLockingMode));
            RaisePropertyChanged(nameof(DatabasePassword));
            RaisePropertyChanged(nameof(DontCopyLocateOnCompact));
            RaisePropertyChanged(nameof(EncryptDatabase));
            RaisePropertyChanged(nameof(EngineType));
            RaisePropertyChanged(nameof(ExclusiveAsyncDelay));
            RaisePropertyChanged(nameof(FlushTransactionTimeout));
            RaisePropertyChanged(nameof(GlobalBulkTransactions));
            RaisePropertyChanged(nameof(GlobalPartialBulkOps));
            RaisePropertyChanged(nameof(ImplicitCommitSync));
            RaisePropertyChanged(nameof(LockDelay));
            RaisePropertyChanged(nameof(LockRetry));
            RaisePropertyChanged(nameof(MaxBufferSize));
            RaisePropertyChanged(nameof(MaxLocksPerFile));
            RaisePropertyChanged(nameof(NewDatabasePassword));
            RaisePropertyChanged(nameof(OdbcCommandTimeOut));
            RaisePropertyChanged(nameof(PageLocksToTableLock));
            RaisePropertyChanged(nameof(PageTimeout));
            RaisePropertyChanged(nameof(RecycleLongValuedPages));
            RaisePropertyChanged(nameof(RegistryPath));
            RaisePropertyChanged(nameof(ResetIsamStats));
            RaisePropertyChanged(nameof(SharedAsyncDelay));
            RaisePropertyChanged(nameof(SystemDatabase));
            RaisePropertyChanged(nameof(TransactionCommitMode));
            RaisePropertyChanged(nameof(UserCommitSync));
        }
    }


}
