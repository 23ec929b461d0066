/*
 * Builds a SQLite connection string from a single data source value and the user's advanced
 * options, and gates the wizard's next step on that data source. The data source can be typed in
 * or filled from a chosen report parameter through SelectParameterCommand. Build writes the data
 * source and a read-only flag into the provider's connection string builder, then copies every
 * advanced option over it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Extensibility.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SqliteConnectionViewModel : ConnectionStringModelBase
	{
		/// <summary>
		/// These are the keyword names that GetAvailableOptions offers for the advanced options
		/// dialog.
		/// </summary>
		private static readonly string[] _availableOptions = new[] {
			"SyncMode",
			"UseUTF16Encoding",
			"Pooling",
			"BinaryGUID",
			"Uri",
			"FullUri",
			"DefaultTimeout",
			"Enlist",
			"FailIfMissing",
			"LegacyFormat",
			"Password",
			"HexPassword",
			"PageSize",
			"MaxPageCount",
			"CacheSize",
			"DateTimeFormat",
			"DateTimeKind",
			"DateTimeFormatString",
			"BaseSchemaName",
			"JournalMode",
			"DefaultIsolationLevel",
			"DefaultDbType",
			"DefaultTypeName",
			"ForeignKeys",
			"Flags",
			"SetDefaults",
			"ToFullPath",
			"NoSharedFlags"
		};

		private string _dataSource;

		protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.SQLiteConnectionTitle;

		public SqliteConnectionViewModel(Action<Action<ParameterInfo2>, string> selectParameterFn, Action<AdvancedOptionsModel, string> advancedOptions, DbProviderFactory factory, IEnumerable<ParameterItem> parameters)
			: base(factory?.CreateConnectionStringBuilder(), selectParameterFn, advancedOptions, parameters)
		{
			if (factory == null)
			{
				throw new ArgumentNullException(nameof(factory));
			}
			InitCommands();
		}

		private void InitCommands()
		{
			SelectParameterCommand = new DelegateCommand<SqliteProperties>(
				(SqliteProperties prop) =>
				SelectParameterFn.Invoke(
					(parameter) =>
					{
						// Only DataSource is handled, so other enum values leave the connection
						// unchanged.
						switch (prop)
						{
							case SqliteProperties.DataSource:
								DataSource = parameter.DisplayValue;
								break;
						}
					}, prop switch
					{
						SqliteProperties.DataSource => SqliteProperties.DataSource.ToString(),
						_ => string.Empty
					}
				)
			);
		}

		public IDelegateCommand SelectParameterCommand { get; private set; }

		public string DataSource
		{
			get { return _dataSource; }
			set { this.SetBuildProperty(() => DataSource, ref _dataSource, value); }
		}

		public override bool CanGoNext => !string.IsNullOrWhiteSpace(_dataSource);

		protected override void Build()
		{
			if (string.IsNullOrWhiteSpace(DataSource))
			{
				// Clearing the data source removes both keys, so no ReadOnly flag is left behind
				// without a file.
				Builder.Remove(ConnectionKeywords.DataSourceKeyword);
				Builder.Remove(ConnectionKeywords.ReadOnly);
			}
			else
			{
				Builder[ConnectionKeywords.DataSourceKeyword] = DataSource;
				Builder[ConnectionKeywords.ReadOnly] = bool.TrueString;
			}

			// Advanced options are applied last, so an option with the same keyword overrides the
			// values set above.
			foreach (var property in AdvancedOptions.Keys)
			{
				Builder[property.Name] = property.Value;
			}
		}

		protected override string[] GetAvailableOptions() => _availableOptions;

		private static class ConnectionKeywords
		{
			internal const string DataSourceKeyword = "Data Source";
			internal const string ReadOnly = "ReadOnly";
		}
	}
}
