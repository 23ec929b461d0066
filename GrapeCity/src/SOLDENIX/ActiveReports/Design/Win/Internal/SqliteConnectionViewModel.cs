/*
 * View model for a SQLite connection in the wizard. The chosen database path and the advanced
 * options are turned into keywords on a connection-string builder made by the given provider
 * factory. Setting DataSource goes through SetBuildProperty, and Build writes the path together
 * with a read-only flag. CanGoNext allows moving on once a path has been entered.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	class SqliteConnectionViewModel : ConnectionModelBase
	{
        protected override string AdvancedOptionsTitle { get; } = DataBindingWizardResources.SQLiteConnectionTitle;

        public SqliteConnectionViewModel(Action<Action<ParameterInfo2>, string> selectParameter, Action<ConnectionKeyEditor, string> editKey, DbProviderFactory factory, IEnumerable<ParameterViewModel2> parameters) : base(factory?.CreateConnectionStringBuilder(), selectParameter, editKey, parameters)
		{
			// A null factory is rejected with ArgumentNullException after the base constructor has
			// already run.
			if (factory == null)
			{
				throw new ArgumentNullException("factory");
			}

            InitCommands();
        }

		private void InitCommands()
        {
			// The command argument names the property being filled. Only DataSource is handled:
			// the chosen parameter's DisplayValue replaces the path, and "DataSource" is offered
			// as the default parameter. Any other value passes an empty default and changes
			// nothing.
			SelectParameterCommand = new DelegateCommand<GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SqliteProperties>(x =>
			{
				SelectParameterFn(d =>
				{
					switch (x)
					{
						case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SqliteProperties.DataSource:
							DataSource = d.DisplayValue;
							break;
					}
				}, x == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SqliteProperties.DataSource ? "DataSource" : string.Empty);
			});
		}

		public IDelegateCommand SelectParameterCommand { get; private set; }

        private static class SqliteKeywords
        {
            internal const string DataSourceKeyword = "Data Source";

            internal const string ReadOnly = "ReadOnly";
        }

        string _dataSource;
		/// <summary>
		/// Gets and sets address to the database to read.
		/// </summary>
		public string DataSource
		{
			get { return _dataSource; }
			set { SetBuildProperty(() => DataSource, ref _dataSource, value); }
		}

		public override bool CanGoNext
		{
			get
			{
				return !String.IsNullOrWhiteSpace(_dataSource);
			}
		}

		protected override void Build()
		{
			// A blank path removes both keys, so no stale path or read-only flag is left behind. A
			// non-blank path always sets ReadOnly to "True".
			if (String.IsNullOrWhiteSpace(DataSource))
			{
				Builder.Remove(SqliteKeywords.DataSourceKeyword);
                Builder.Remove(SqliteKeywords.ReadOnly);
            }
			else
			{
				Builder[SqliteKeywords.DataSourceKeyword] = DataSource;
                Builder[SqliteKeywords.ReadOnly] = Boolean.TrueString;
            }

			// Advanced options are copied by name on every build, even when the path is blank.
			foreach (var option in AdvancedOptions.Keys)
			{
				Builder[option.Name] = option.Value;
			}
		}

		/// <summary>
		/// Option keywords offered for editing. The static constructor builds them once, and each
		/// call to GetAvailableOptions returns this same array.
		/// </summary>
		static readonly String[] _availableOptions;

		static SqliteConnectionViewModel()
		{
			_availableOptions = new[]
			{
				"Cache",
				"Foreign Keys",
				"Recursive Triggers",
				"Default Timeout",
				"Command Timeout",
				"Pooling",
				"Version",
				"New",
				"UseUTF16Encoding",
				"Password",
				"Legacy Format",
				"Max Pool Size",
				"DateTimeFormat",
				"BinaryGUID",
				"Cache Size",
				"Page Size",
				"Enlist",
				"FailIfMissing",
				"Max Page Count",
				"Journal Mode",
				"Synchronous"
			};
		}

		protected override String[] GetAvailableOptions()
		{
			return _availableOptions;
		}
	}
}
