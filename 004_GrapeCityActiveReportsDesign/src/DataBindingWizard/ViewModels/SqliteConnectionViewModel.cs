/*
 * Edits an SQLite connection string through a connection-string builder made by the given provider
 * factory. The data source can be typed in or picked from query parameters through
 * SelectParameterCommand, which passes a callback to the supplied selection function. Build writes
 * the data source and a ReadOnly flag into the builder, or removes both when the source is blank,
 * and then copies every advanced option key across.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class SqliteConnectionViewModel : ConnectionViewModel
	{
		protected override string AdvancedOptionsTitle { get; } =
			DataBindingWizardResources.SQLiteConnectionTitle;

		#region Commands to select a query parameter into a property

		private string _dataSource;

		public SqliteConnectionViewModel(
			Action<Action<ParameterInfo>, string> selectParameterFn,
			Action<ConnectionStringKeysViewModel, string> advancedOptions,
			DbProviderFactory factory,
			IEnumerable<ParameterViewModel> parameters
		) :base(
			factory?.CreateConnectionStringBuilder(),
			selectParameterFn,
			advancedOptions,
			parameters
		)
		{
			// The factory?. call above lets the base call run with a null factory, and the null
			// factory is then reported here as ArgumentNullException.
			if (factory == null)
				throw new ArgumentNullException(nameof(factory));
			InitCommands();
		}

		private static class CommandConstants
		{
			internal const string DataSourceKeyword = "Data Source";
			internal const string ReadOnly = "ReadOnly";
		}

		private void InitCommands()
		{
			SelectParameterCommand =
				new DelegateCommand<SqliteProperties>(
					prop =>
					{
						// This is the title passed to the selection function, and any property
						// other than DataSource gets an empty string.
						Func<SqliteProperties, string> getTitle = p =>
						{
							switch (p)
							{
								case SqliteProperties.DataSource:
									return nameof(DataSource);
								default:
									return string.Empty;
							}
						};

						SelectParameterFn(
							parameter =>
							{
								// The callback uses the command argument prop, so the chosen value
								// goes to the property that started the selection; other values
								// are ignored.
								switch (prop)
								{
									case SqliteProperties.DataSource:
										DataSource = parameter.DisplayValue;
										break;
								}
							},
							getTitle(prop)
						);
					}
				);
		}

		public IDelegateCommand SelectParameterCommand { get; private set; }

		#endregion
		#region Data model

		public string DataSource
		{
			get => _dataSource;
			set => SetBuildProperty(() => DataSource, ref _dataSource, value);
		}

		/// <summary>
		/// Whitespace-only input counts as empty, so a path of "  " keeps Next disabled.
		/// </summary>
		public override bool CanGoNext => !string.IsNullOrWhiteSpace(_dataSource);

		#endregion

		protected override void Build()
		{
			// Removing both keys stops an earlier path or ReadOnly flag from staying in the
			// builder after the field is cleared.
			if (string.IsNullOrWhiteSpace(DataSource))
			{
				Builder.Remove(CommandConstants.DataSourceKeyword);
				Builder.Remove(CommandConstants.ReadOnly);
			}
			else
			{
				Builder[CommandConstants.DataSourceKeyword] = DataSource;
				Builder[CommandConstants.ReadOnly] = Boolean.TrueString;
			}

			// Advanced options are applied last, so a key with the same name would replace a value
			// written above.
			foreach (var k in AdvancedOptions.Keys)
				Builder[k.Name] = k.Value;
		}

		/// <summary>
		/// Data Source and ReadOnly are not in this list because Build sets those keys itself.
		/// </summary>
		private static readonly string[] _availableOptions = {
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

		protected override string[] GetAvailableOptions()
		{
			return _availableOptions;
		}
	}
}
