/*
 * Keeps a parsed SELECT query together with the view models that edit it: relations (joins),
 * projected columns, filters and parameters. Each Update call disposes the old view models,
 * rebuilds them over the new query, wires their events and re-validates it. Edits made through
 * these view models, or new SQL text, flow back into the query and end in RaiseModelChanged, which
 * recomputes parameters and raises ModelChanged. Adding a relation adds its columns; removing it
 * drops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.ViewModels;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class QueryEditorModel : ObservableBase, IModelNotifier
	{
		/// <summary>
		/// Replaced by Update, which rebuilds every view model around the new query.
		/// </summary>
		private SelectQuery _query;

		private readonly DataSchema _schema;
		private readonly SqlDialect _dialect;
		private IDisposable _subscriptions;
		/// <summary>
		/// Starts as the constructor argument and is recomputed from the query on each model
		/// change.
		/// </summary>
		private QueryParameterInfo[] _rawParameters;

		public QueryEditorModel(SelectQuery query, DataSchema schema, QueryParameterInfo[] parameters, SqlDialect dialect)
		{
			if (query == null)
				throw new ArgumentNullException("model");
			if (schema == null)
				throw new ArgumentNullException("Schema");
			_dialect = dialect;
			_query = query;
			_schema = schema;
			_rawParameters = parameters;

			// If the first Update throws, the query is rebuilt as an unsupported query from the
			// current SQL text and Update runs again on it.
			try
			{
				Update(query);
			}
			catch (Exception)
			{
				// Parser problem: keep the SQL as an unsupported query.
				_query = SelectQuery.UnsupportedSqlQuery(Sql);
				Update(_query);
			}

		}

		[JsonIgnore]
		public SelectQuery Model
		{
			get { return _query; }
		}

		[JsonIgnore]
		public QueryParameterInfo[] RawParameters
		{
			get { return _rawParameters; }
		}

		/// <summary>
		/// True when validation in Update failed or the parser flagged the SQL itself.
		/// </summary>
		public bool IsSqlUnsupported => !IsValid || _query.IsSqlUnsupported;

		public bool IsDistinct
		{
			get { return _query.IsDistinct; }
			set
			{
				if (value == IsDistinct)
					return;
				_query.IsDistinct = value;
				this.RaisePropertyChanged<bool>(() => IsDistinct);
			}
		}

		public bool IsValid { get; set; }

		public RelationCollection Relations { get; private set; }

		public ProjectionList Columns { get; private set; }

		public FilterCollection2 Filters { get; private set; }

		public QueryParameterCollection2 Parameters { get; private set; }

		public string Sql
		{
			get { return _query.Format(_dialect); }
			set
			{
				// Text equal to the current SQL, ignoring case, is ignored only when it is
				// non-empty; empty text is always parsed again.
				if (string.Equals(value, Sql, StringComparison.InvariantCultureIgnoreCase))
				{
					if (!string.IsNullOrEmpty(value))
						return;
				}
				var query = SelectQuery.Parse(value, _dialect);
				// The parsed query is formatted as MsSql and parsed again, so the model is built
				// from its MsSql rendering whatever the editing dialect.
				query = SelectQuery.Parse(query.Format(SqlDialect.MsSql), SqlDialect.MsSql);
				Update(query);
				this.RaisePropertyChanged(() => Sql);

				RaiseModelChanged();
			}
		}

		public event Action ModelChanged;

		/// <summary>
		/// Parameters are recomputed before the parameter view model refreshes and before listeners
		/// are told, so both see the new list.
		/// </summary>
		private void RaiseModelChanged()
		{
			_rawParameters = _query.GetParameters(_schema, false);
			Parameters?.Update();
			ModelChanged?.Invoke();
		}

		/// <summary>
		/// True when any column has a Total other than Expression, for example a Sum or Group By
		/// column.
		/// </summary>
		private bool HasTotal => Columns.Any(column => column.Total != TotalKind.Expression.ToString());

		private void Update(SelectQuery query)
		{
			// Old subscriptions and view models are released first so handlers from the previous
			// query stop firing.
			_subscriptions?.Dispose();
			Filters?.Dispose();
			Relations?.Dispose();
			_query = query;
			// For dialects without parameter names, the names in the current raw parameter list
			// are assigned to the query.
			if (_dialect.UnnamedParameters)
			{
				var names = _rawParameters.Select(x => x.Name);
				query.AssignParameterNames(names);
			}
			// recreate view models

			Relations = new RelationCollection(query, _schema);

			Columns = new ProjectionList(query, _schema, this);
			// Filters are built over Columns, so Columns must exist first.
			Filters = new FilterCollection2(query, Columns);
			Parameters = new QueryParameterCollection2(query, _schema);

			// automatically add new columns
			foreach (var rel in Relations)
			{
				rel.ModelChanged += RaiseModelChanged;
				rel.PropertyModified += OnRelationChanged;
			}

			foreach (var column in Columns)
			{
				column.ModelChanged += RaiseModelChanged;
			}

			// A new relation gets a single wildcard column when none of its column names already
			// appear; otherwise its columns are added one by one.
			Relations.Added += rel =>
			{
				rel.ModelChanged += RaiseModelChanged;
				rel.PropertyModified += OnRelationChanged;
				if (CanAddWildCard(rel))
				{
					AddWildcardColumn(rel);
				}
				else
				{
					AddAllColumns(rel);
				}
				RaiseModelChanged();
			};

			// Columns whose Table matches the alias, or the table name when there is no alias, are
			// removed; ToList copies them first so Columns is not changed while being enumerated.
			Relations.Removed += rel =>
			{
				rel.ModelChanged -= RaiseModelChanged;
				rel.PropertyModified -= OnRelationChanged;

				// remove invalid columns
				string tableName = rel.Alias ?? rel.Table;
				Columns.Where(c => string.Equals(c.Table, tableName, StringComparison.InvariantCultureIgnoreCase))
					.ToList()
					.ForEach(c => Columns.Remove(c));
				RaiseModelChanged();
			};

			// On refresh, handlers move from the old relation objects to the new ones.
			Relations.Refreshed += (oldItems, newItems) =>
			{
				ListExtensions.ForEach(oldItems, x =>
				{
					x.ModelChanged -= RaiseModelChanged;
					x.PropertyModified -= OnRelationChanged;
				});
				ListExtensions.ForEach(newItems, x =>
				{
					x.ModelChanged += RaiseModelChanged;
					x.PropertyModified += OnRelationChanged;
				});
			};

			Action<QueryFieldViewModel> onColumnAdded = col =>
			{
				// A column whose table has no relation yet adds an inner join: for names
				// ["dbo","Orders"] the schema is "dbo" and the table "Orders"; for ["Orders"] the
				// schema is "".
				var r = Relations.FirstOrDefault(rel => string.Equals(rel.Alias ?? rel.Table, col.Table, StringComparison.InvariantCultureIgnoreCase));
				if (r == null)
				{
					var names = col.Projection.Expression.ResolveTableName();
					string schemaName = names.Length > 1 ? names[names.Length - 2] : "";
					Relations.Add(schemaName, names[names.Length - 1], JoinType.Inner.ToString());
				}
				// While the query groups or totals, a new column joins it as Group By.
				if (HasTotal)
				{
					// if has group by add total = 'Group By' to new columns
					col.Total = TotalKind.GroupBy.ToString();
				}
			};

			Columns.Inserted += col =>
			{
				onColumnAdded(col);
				RaiseModelChanged();
			};

			Columns.Added += col =>
			{
				onColumnAdded(col);
				col.ModelChanged += RaiseModelChanged;
				RaiseModelChanged();
			};

			Columns.Removed += col =>
			{
				col.ModelChanged -= RaiseModelChanged;
				RaiseModelChanged();
			};

			// All filter subscriptions are combined into one disposable, released at the start of
			// the next Update.
			_subscriptions = new[] {
				Filters.Rows.ObserveList((row, i) =>
				{
					var subscription = row.Listen(_ => { });
					RaiseModelChanged();
					return subscription;
				},
				row => RaiseModelChanged()),
				Filters.Listen( x => x.Rows, () => RaiseModelChanged()),
			}.From();

			// model is not valid if having a Cartesian product returned
			IsValid = Relations.ValidateJoin();
			// Validity is checked in stages: joins first, then that every table exists in the
			// schema, then the parser's unsupported flag.
			if (IsValid)
			{
				// model is not valid if having some absent table or column returned
				IsValid = ValidateQuery(_schema, _query);
			}
			// model is not valid if the Sql contains unsupported concepts
			if (IsValid && query.IsSqlUnsupported)
			{
				IsValid = false;
			}
		}

		/// <summary>
		/// the relation has unique columns among the existent columns
		/// </summary>
		private bool CanAddWildCard(JoinRelationModel rel)
		{
			// The names of the relation's table columns are intersected with the current column
			// names; any overlap means a wildcard would repeat names.
			var tmp = _schema.GetTable(rel.TableRelation).Columns.Select(x => x.Name).ToList().Intersect(Columns.GetColumnNames());
			return !tmp.Any();
		}

		private void AddAllColumns(JoinRelationModel rel)
		{
			// Does nothing when the table already contributes columns.
			if (Columns.Any(c => string.Equals(c.Table, rel.Alias ?? rel.Table, StringComparison.InvariantCultureIgnoreCase)))
			{
				return;
			}
			string schemaName = "";
			string tableName = rel.Alias;
			if (string.IsNullOrEmpty(rel.Alias))
			{
				var names = rel.TableRelation.QualifiedName;
				schemaName = names.Length > 1 ? names[names.Length - 2] : "";
				tableName = names[names.Length - 1];
			}
			// Ordering by !IsPrimaryKey puts primary key columns first, since false sorts before
			// true.
			foreach (var column in _schema.GetTable(rel.TableRelation).Columns.OrderBy(x => !x.IsPrimaryKey))
			{
				Columns.Add(schemaName, tableName, column.Name);
			}
		}

		private void AddWildcardColumn(JoinRelationModel rel)
		{
			string tableName = rel.Alias ?? rel.Table;
			if (!Columns.Any(c => string.Equals(c.Table, tableName, StringComparison.InvariantCultureIgnoreCase)))
			{
				// add wildcard
				if (!string.IsNullOrEmpty(rel.Alias))
				{
					// the wildcard uses the alias with NO table, to support multiple alias to the same table
					Columns.Add("", rel.Alias, "*");
				}
				else
				{
					// The last name part is the table and the one before it the schema, if
					// present.
					var names = rel.TableRelation.QualifiedName;
					string schemaName = names.Length > 1 ? names[names.Length - 2] : "";
					Columns.Add(schemaName, names[names.Length - 1], "*");
				}
			}
		}

		private void OnRelationChanged(object sender, PropertyModifiedEventArgs e)
		{
			// Renaming an alias rewrites every projected expression from the old alias to the new
			// one.
			if (e.PropertyName == "Alias")
			{
				// replace table alias in the columns
				foreach (var column in Columns.Where(c => c.Projection != null))
				{
					column.Expr = column.Expr.ReplaceTableAlias((string)e.OldValue, (string)e.NewValue);
				}
				RaiseModelChanged();
			}
		}

		private bool ValidateQuery(DataSchema _schema, SelectQuery query)
		{
			foreach (var table in query.Tables())
			{
				// One table missing from the schema makes the whole query invalid.
				if (_schema.FindTable(new DbName(table.TableName, table.SchemaName)) == null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Names are grouped by upper case, so "Id" and "ID" count as duplicates and are reported
		/// as "ID".
		/// </summary>
		private IEnumerable<string> GetDublicateNames() => Columns.GetColumnNames().GroupBy(x => x.ToUpper()).Where(g => g.Count() > 1).Select(y => y.Key);

		public void CheckDublicateNames()
		{
			var dublicateName = GetDublicateNames().ToArray();
			if (dublicateName.Length != 0)
			{
				// The message lists every duplicate name, comma-separated.
				throw new Exception(string.Format(VQDResources.QueryDublicateNames, string.Join(", ", dublicateName)));
			}
		}
	}
}
