/*
 * Exposes the Jet OLE DB connection-string keys of an OleDbConnectionBuilder as typed properties
 * that a grid can edit. Nothing is cached: every getter reads the builder by key and parses the
 * text, and every setter formats the value back to text and hands it to UpdateKey. PropertyChanged
 * is raised only when UpdateKey returns true. Because the connection string can be replaced as a
 * whole, the owner must then call OnConnectionStringSet so bound views re-read every property.
 */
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
		/// Holds the only copy of the values, keyed by the same strings used as each property's
		/// DisplayName; the owning view model passes in the builder it edits, so both see the same
		/// data.
		/// </summary>
		private readonly OleDbConnectionBuilder _builder;

		/// <summary>
		/// Changes made through this object go straight into the builder's connection string, so no
		/// separate save step exists here.
		/// </summary>
		public OleDbAdvancedPropertiesViewModel(OleDbConnectionBuilder builder)
		{
			_builder = builder;
		}

		/// <summary>
		/// Each property's builder key repeats its DisplayName text; changing one without the other
		/// makes the grid label differ from the stored key.
		/// </summary>
		[DisplayName("Jet OLEDB:Compact Reclaimed Space Amount")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesCompactReclaimedSpaceAmountDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? CompactReclaimedSpaceAmount
		{
			// Read on every access, so the value reflects changes made to the builder from
			// anywhere, not only through this setter.
			get => GetNullableInt("Jet OLEDB:Compact Reclaimed Space Amount");
			// Resolves to the int? overload: null clears the key text, and the property name for
			// the notification is filled in by CallerMemberName.
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Compact Reclaimed Space Amount");
		}

		[DisplayName("Jet OLEDB:Connection Control")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesConnectionControlDescription")]
		public bool? ConnectionControl
		{
			get => GetNullableBool("Jet OLEDB:Connection Control");
			// Resolves to the bool? overload, so true and false are written with the exact casing
			// that GetNullableBool reads back.
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Connection Control");
		}

		[DisplayName("Jet OLEDB:Create System Database")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesCreateSystemDatabaseDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? CreateSystemDatabase
		{
			get => GetNullableBool("Jet OLEDB:Create System Database");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Create System Database");
		}

		[DisplayName("Jet OLEDB:Database Locking Mode")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesDatabaseLockingModeDescription")]
		public string DatabaseLockingMode
		{
			// Text keys pass straight through: the getter returns whatever the builder holds, and
			// the setter stores the value unchanged, with no parsing.
			get => _builder["Jet OLEDB:Database Locking Mode"];
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Database Locking Mode");
		}

		[DisplayName("Jet OLEDB:Database Password")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesDatabasePasswordDescription")]
		public string DatabasePassword
		{
			get => _builder["Jet OLEDB:Database Password"];
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Database Password");
		}

		[DisplayName("Jet OLEDB:Don't Copy Locale on Compact")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesDontCopyLocateOnCompactDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? DontCopyLocateOnCompact
		{
			get => GetNullableBool("Jet OLEDB:Don't Copy Locale on Compact");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Don't Copy Locale on Compact");
		}

		[DisplayName("Jet OLEDB:Encrypt Database")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesEncryptDatabaseDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? EncryptDatabase
		{
			get => GetNullableBool("Jet OLEDB:Encrypt Database");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Encrypt Database");
		}

		[DisplayName("Jet OLEDB:Engine Type")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesEngineTypeDescription")]
		public string EngineType
		{
			get => _builder["Jet OLEDB:Engine Type"];
			// Kept as raw text, so any string is accepted and written as typed.
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Engine Type");
		}

		[DisplayName("Jet OLEDB:Exclusive Async Delay")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesAsyncDelayDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? ExclusiveAsyncDelay
		{
			get => GetNullableInt("Jet OLEDB:Exclusive Async Delay");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Exclusive Async Delay");
		}

		[DisplayName("Jet OLEDB:Flush Transaction Timeout")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesTransactionTimeoutDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? FlushTransactionTimeout
		{
			get => GetNullableInt("Jet OLEDB:Flush Transaction Timeout");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Flush Transaction Timeout");
		}

		[DisplayName("Jet OLEDB:Global Bulk Transactions")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesGlobalBulkTransactionDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? GlobalBulkTransactions
		{
			get => GetNullableBool("Jet OLEDB:Global Bulk Transactions");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Global Bulk Transactions");
		}
		[DisplayName("Jet OLEDB:Global Partial Bulk Ops")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesGlobalPartialBulkOnDescription")]
		public string GlobalPartialBulkOps
		{
			// Stored as free text like the other string keys; no conversion or validation happens
			// on either side.
			get => _builder["Jet OLEDB:Global Partial Bulk Ops"];
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Global Partial Bulk Ops");
		}

		[DisplayName("Jet OLEDB:Implicit Commit Sync")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesImplicitCommitSyncDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? ImplicitCommitSync
		{
			get => GetNullableBool("Jet OLEDB:Implicit Commit Sync");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Implicit Commit Sync");
		}

		[DisplayName("Jet OLEDB:Lock Delay")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesLockDelayDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? LockDelay
		{
			get => GetNullableInt("Jet OLEDB:Lock Delay");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Lock Delay");
		}

		[DisplayName("Jet OLEDB:Lock Retry")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesLockRetryDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? LockRetry
		{
			get => GetNullableInt("Jet OLEDB:Lock Retry");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Lock Retry");
		}

		[DisplayName("Jet OLEDB:Max Buffer Size")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesMaxBufferSizeDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? MaxBufferSize
		{
			// An unparsable stored value reads as null and shows blank. Non-numeric text typed
			// into the grid goes through NullableIntTypeConverter and its int.Parse, which throws
			// before this setter runs.
			get => GetNullableInt("Jet OLEDB:Max Buffer Size");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Max Buffer Size");
		}

		[DisplayName("Jet OLEDB:Max Locks Per File")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesMaxLockPerFileDescription")]
		[DefaultValue(9500)]
		public int MaxLocksPerFile
		{
			// This property can never be null: a missing or unparsable value reads as 9500,
			// matching DefaultValue, so the grid treats that as the default and can reset to it.
			get => GetInt("Jet OLEDB:Max Locks Per File", 9500);
			// Resolves to the int overload, so the key is always written as a number and cannot be
			// cleared through this property.
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Max Locks Per File");
		}

		[DisplayName("Jet OLEDB:New Database Password")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesNewDatabasePasswordDescription")]
		public string NewDatabasePassword
		{
			get => _builder["Jet OLEDB:New Database Password"];
			set => UpdateKeyWithNotify(value, "Jet OLEDB:New Database Password");
		}

		[DisplayName("Jet OLEDB:ODBC Command Time Out")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesOdbcCommandTimeoutDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? OdbcCommandTimeOut
		{
			get => GetNullableInt("Jet OLEDB:ODBC Command Time Out");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:ODBC Command Time Out");
		}

		[DisplayName("Jet OLEDB:Page Locks to Table Lock")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesPageLocksToTableLockDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? PageLocksToTableLock
		{
			get => GetNullableInt("Jet OLEDB:Page Locks to Table Lock");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Page Locks to Table Lock");
		}

		[DisplayName("Jet OLEDB:Page Timeout")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesPageTimeoutDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? PageTimeout
		{
			get => GetNullableInt("Jet OLEDB:Page Timeout");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Page Timeout");
		}

		[DisplayName("Jet OLEDB:Recycle Long-Valued Pages")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesRecycleLongValuesPagesDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? RecycleLongValuedPages
		{
			get => GetNullableBool("Jet OLEDB:Recycle Long-Valued Pages");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Recycle Long-Valued Pages");
		}

		[DisplayName("Jet OLEDB:Registry Path")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesRegistryPathDescription")]
		public string RegistryPath
		{
			get => _builder["Jet OLEDB:Registry Path"];
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Registry Path");
		}

		[DisplayName("Jet OLEDB:Reset ISAM Stats")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesResetISAMStatsDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? ResetIsamStats
		{
			get => GetNullableBool("Jet OLEDB:Reset ISAM Stats");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Reset ISAM Stats");
		}

		[DisplayName("Jet OLEDB:Shared Async Delay")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesSharedAsyncPathDescription")]
		[TypeConverter(typeof(NullableIntTypeConverter))]
		public int? SharedAsyncDelay
		{
			get => GetNullableInt("Jet OLEDB:Shared Async Delay");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Shared Async Delay");
		}

		[DisplayName("Jet OLEDB:System Database")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesSystemDatabaseDescription")]
		public string SystemDatabase
		{
			get => _builder["Jet OLEDB:System Database"];
			set => UpdateKeyWithNotify(value, "Jet OLEDB:System Database");
		}

		[DisplayName("Jet OLEDB:Transaction Commit Mode")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesTransactionCommitModeDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? TransactionCommitMode
		{
			get => GetNullableBool("Jet OLEDB:Transaction Commit Mode");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:Transaction Commit Mode");
		}

		[DisplayName("Jet OLEDB:User Commit Sync")]
		[DescriptionResource("OleDbConnectionAdvancedPropertiesUserCommitSyncDescription")]
		[TypeConverter(typeof(NullableBoolTypeConverter))]
		public bool? UserCommitSync
		{
			get => GetNullableBool("Jet OLEDB:User Commit Sync");
			set => UpdateKeyWithNotify(value, "Jet OLEDB:User Commit Sync");
		}

		/// <summary>
		/// Matches the builder text case-sensitively: "True" gives true and "False" gives false,
		/// while any other text, such as "true", "1" or an empty string, gives null.
		/// </summary>
		private bool? GetNullableBool(string value)
		{
			switch (_builder[value])
			{
				case "True":
					return true;
				case "False":
					return false;
				default:
					return null;
			}
		}

		/// <summary>
		/// TryParse keeps bad text from throwing: "250" gives 250, while "", "abc" or a number
		/// beyond the int range give null.
		/// </summary>
		private int? GetNullableInt(string value)
		{
			return int.TryParse(_builder[value], out int result) ? result : (int?)null;
		}

		/// <summary>
		/// Parses the same way as GetNullableInt but falls back to defaultValue. MaxLocksPerFile
		/// passes 9500, so "abc" reads as 9500 and "8000" reads as 8000.
		/// </summary>
		private int GetInt(string value, int defaultValue = 0)
		{
			return int.TryParse(_builder[value], out int result) ? result : defaultValue;
		}

		/// <summary>
		/// The overload is picked by the type of the setter's value. CallerMemberName fills
		/// propertyName with the calling property, so for example the LockDelay setter notifies
		/// "LockDelay".
		/// </summary>
		private void UpdateKeyWithNotify(int value, string key,
			[CallerMemberName] string propertyName = null)
		{
			// Notification depends on UpdateKey's result, so a write that the builder reports as
			// false raises no event.
			if (_builder.UpdateKey(value.ToString(), key))
				RaisePropertyChanged(propertyName);
		}

		private void UpdateKeyWithNotify(int? value, string key, [CallerMemberName] string propertyName = null)
		{
			// Null becomes an empty string and a number becomes its text, for example null writes
			// "" and 30 writes "30". Clearing the cell in the grid therefore clears the key text.
			var valueStr = value.HasValue ? value.Value.ToString() : string.Empty;
			if (_builder.UpdateKey(valueStr, key))
				RaisePropertyChanged(propertyName);
		}

		private void UpdateKeyWithNotify(string value, string key, [CallerMemberName] string propertyName = null)
		{
			if (_builder.UpdateKey(value, key))
				RaisePropertyChanged(propertyName);
		}

		private void UpdateKeyWithNotify(bool? value, string key, [CallerMemberName] string propertyName = null)
		{
			// Writes exactly "True" or "False" so that GetNullableBool and
			// NullableBoolTypeConverter can read the text back; null writes an empty string.
			var valueStr = value.HasValue ? (value.Value ? "True" : "False") : string.Empty;
			// propertyName is passed on explicitly. If CallerMemberName filled it here, it would
			// name this method instead of the property, and bound views would not refresh.
			UpdateKeyWithNotify(valueStr, key, propertyName);
		}

		/// <summary>
		/// Raises a change for every public property, because none has a backing field and a new
		/// connection string can change all of them at once. Each newly added property must be
		/// added to this list, or its view will keep showing the old value.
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
