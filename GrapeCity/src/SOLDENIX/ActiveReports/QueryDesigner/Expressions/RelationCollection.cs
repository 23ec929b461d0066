/*
 * Keeps an observable list of join relation models that mirrors the FROM clause of a select query:
 * the base table first, then one model per join, then placeholder models whose Relation is null.
 * Add edits the query and fills the first placeholder in place. RemoveAt edits the query and then
 * rebuilds the whole list through Refresh. Each model's Alias is watched so that a rename is
 * applied across every relation. The Added, Removed and Refreshed events report these changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class RelationCollection : IItemCollection<JoinRelationModel>, IReadOnlyList<JoinRelationModel>, IReadOnlyCollection<JoinRelationModel>, IEnumerable<JoinRelationModel>, IEnumerable
	{
		public RelationCollection(SelectQuery query, DataSchema schema)
		{
			if (query == null)
			{
				throw new ArgumentNullException(StringResolver.GetString(26506));
			}
			if (schema == null)
			{
				throw new ArgumentNullException(StringResolver.GetString(26496));
			}
			this._query = query;
			this._schema = schema;
			// Each list item gets an Alias listener, so renaming one table's alias calls
			// OnAliasChanged, which rewrites that alias in every relation.
			this._subscriptions = ObservableHelper.ObserveList<JoinRelationModel>(this._list, (JoinRelationModel rel, int i) => ModelExtensions.Listen<JoinRelationModel, string>(rel, r => r.Alias, (JoinRelationModel r, string oldValue, string newValue) =>
			{
				this.OnAliasChanged(oldValue, newValue);
			}), delegate(JoinRelationModel rel)
			{
				rel.Dispose();
			});
			// Builds the initial models from whatever the query's FROM clause already holds.
			this.Refresh();
		}

		public event Action<JoinRelationModel> Added;

		public event Action<JoinRelationModel> Removed;

		public event Action<IEnumerable<JoinRelationModel>, IEnumerable<JoinRelationModel>> Refreshed;

		public void Dispose()
		{
			this._subscriptions.Dispose();
			foreach (JoinRelationModel relation in this._list)
			{
				relation.Dispose();
			}
			this._list.Clear();
		}

		public IEnumerator<JoinRelationModel> GetEnumerator()
		{
			return this._list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return this._list.Count;
			}
		}

		public JoinRelationModel this[int index]
		{
			get
			{
				return this._list[index];
			}
		}

		public JoinRelationModel Add(string schemaName, string tableName, string joinType)
		{
			if (tableName == null)
			{
				throw new ArgumentNullException(StringResolver.GetString(26476));
			}
			Table table = SchemaExtensions.GetTable(this._schema, schemaName, tableName);
			// Example: schema "dbo" and table "Orders" give {"dbo","Orders"}; a null or empty
			// schema gives just {"Orders"}.
			string[] items = string.IsNullOrEmpty(schemaName) ? new string[]
			{
				tableName
			} : new string[]
			{
				schemaName,
				tableName
			};
			TableReference tableRelation = new TableReference(items, null);
			List<TableReference> tables = QueryTableExtensions.Tables(this._query);
			// When a table with the same name is already in the query, a generated alias keeps the
			// new reference distinct.
			if (tables.Any((TableReference t) => t.Name == tableRelation.Name))
			{
				tableRelation.Alias = TableAliasExtensions.GetTableAlias(tables, tableName);
			}
			JoinRelationModel relation;
			// The first table becomes the base table with no join, so the joinType argument is not
			// used in this branch.
			if (this._query.From.BaseTable == null)
			{
				this._query.From.BaseTable = tableRelation;
				relation = new JoinRelationModel(this._query, this._schema, tableRelation);
			}
			else
			{
				TableReference lastTable = this._list.Last((JoinRelationModel t) => t.Relation != null).TableRelation;
				// A table linked to the new one by a foreign key in either direction is preferred;
				// otherwise the new table joins the last filled relation.
				TableReference joinTarget = this.FindJoinTarget(tables, tableRelation) ?? lastTable;
				SqlExpression joinCondition = JoinExtensions.BuildJoinCondition(this._schema, joinTarget, tableRelation);
				// Inner is used when a condition could be built and Cross when it could not, but
				// the joinType argument then overwrites this.
				JoinClause join = new JoinClause(joinTarget, tableRelation, (joinCondition != null) ? GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Inner : GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Cross, joinCondition);
				this._query.From.Joins.Add(join);
				relation = new JoinRelationModel(this._query, this._schema, join);
				relation.JoinType = joinType;
			}
			// The new model replaces the first placeholder; when that slot was the last one, a
			// fresh placeholder is appended so the list still ends with an empty row.
			int emptyIndex = SequenceExtensions.FindIndex<JoinRelationModel>(this._list, (JoinRelationModel t) => t.Relation == null);
			this._list[emptyIndex] = relation;
			if (emptyIndex + 1 >= this._list.Count)
			{
				this._list.Add(new JoinRelationModel(this._query, this._schema, null));
			}
			Action<JoinRelationModel> added = this.Added;
			if (added != null)
			{
				added(relation);
			}
			return relation;
		}

		public void RemoveAt(int index)
		{
			// Snapshot taken before Refresh; Removed later receives these old instances, which
			// Refresh has already disposed.
			JoinRelationModel[] relations = this._list.ToArray<JoinRelationModel>();
			string tableId = this._list[index].TableId;
			// Placeholder rows have no TableId and cannot be removed.
			if (tableId == null)
			{
				throw new ArgumentOutOfRangeException(StringResolver.GetString(26371));
			}
			// Tables whose joins depend on the removed table are removed with it.
			string[] referencingTables = this.GetReferencingTables(index);
			string[] removedTables = new string[]
			{
				tableId
			}.Union(referencingTables).ToArray<string>();
			foreach (string table in removedTables)
			{
				if (JoinExtensions.TableId(this._query.From.BaseTable) == table)
				{
					// Removing the base table promotes the first join's right side. Example: base
					// A with joins A→B and B→C becomes base B with join B→C.
					if (this._query.From.Joins.Count == 0)
					{
						this._query.From.BaseTable = null;
					}
					else
					{
						TableReference left = this._query.From.Joins[0].Right as TableReference;
						this._query.From.BaseTable = left;
						this._query.From.Joins.RemoveAt(0);
					}
				}
				else
				{
					List<JoinClause> joins = this._query.From.Joins;
					int joinIndex = joins.FindIndex((JoinClause j) => JoinExtensions.TableId(j.Right) == table);
					int nextIndex = joinIndex + 1;
					// The following join inherits the removed join's left side. Example: A→B, B→C
					// with B removed becomes A→C.
					if (nextIndex < joins.Count)
					{
						joins[nextIndex].Left = joins[joinIndex].Left;
					}
					joins.RemoveAt(joinIndex);
				}
				using (List<JoinClause>.Enumerator enumerator = this._query.From.Joins.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						JoinClause join = enumerator.Current;
						// Strips from every remaining join condition each binary term whose left
						// or right column resolves, case-insensitively, to the removed table.
						join.Condition = ExpressionExtensions2.Remove(join.Condition, delegate(SqlExpression c)
						{
							BinaryExpression binary = c as BinaryExpression;
							if (binary == null)
							{
								return false;
							}
							ColumnReference leftColumn = binary.Left as ColumnReference;
							if (leftColumn != null && string.Equals(string.Join(StringResolver.GetString(26247), ExpressionExtensions2.ResolveTableName(leftColumn)), table, StringComparison.InvariantCultureIgnoreCase))
							{
								return true;
							}
							ColumnReference rightColumn = binary.Right as ColumnReference;
							return rightColumn != null && string.Equals(string.Join(StringResolver.GetString(26247), ExpressionExtensions2.ResolveTableName(rightColumn)), table, StringComparison.InvariantCultureIgnoreCase);
						});
					}
				}
			}
			// The models are rebuilt from the edited query, not patched.
			this.Refresh();
			if (this.Removed != null)
			{
				for (int k = 0; k < relations.Length; k++)
				{
					JoinRelationModel relation = relations[k];
					if (removedTables.Contains(relation.TableId))
					{
						this.Removed(relation);
					}
				}
			}
		}

		/// <summary>
		/// For the base table: when more than one join lists it as a left table, every other table
		/// is returned; otherwise nothing is returned. For any other table, joins are walked in
		/// order, collecting each right table whose single left table is the source or one already
		/// collected. Example: source B with joins A→B, B→C, C→D gives {C, D}. Joins with several
		/// left tables are skipped.
		/// </summary>
		public string[] GetReferencingTables(int relationIndex)
		{
			JoinRelationModel sourceRelation = this._list[relationIndex];
			if (this._query.From.BaseTable == sourceRelation.TableRelation)
			{
				if (this._query.From.Joins.Count((JoinClause j) => JoinExtensions.GetLeftTables(j).Contains(sourceRelation.TableId)) > 1)
				{
					return this._list.Where((JoinRelationModel r, int i) => i != relationIndex).Select((JoinRelationModel r) => r.TableId).Where((string t) => t != null).ToArray<string>();
				}
				return new string[0];
			}
			string sourceTable = sourceRelation.TableId;
			HashSet<string> tables = new HashSet<string>();
			foreach (JoinClause join in this._query.From.Joins)
			{
				string[] leftTables = JoinExtensions.GetLeftTables(join);
				if (leftTables.Length == 1 && (tables.Contains(leftTables[0]) || leftTables[0] == sourceTable) && !tables.Contains(JoinExtensions.TableId(join.Right)))
				{
					tables.Add(JoinExtensions.TableId(join.Right));
				}
			}
			return tables.ToArray<string>();
		}

		/// <summary>
		/// Returns the first query table with a different name and a different schema table that
		/// shares a foreign key with the new table in either direction, or null if none does.
		/// </summary>
		private TableReference FindJoinTarget(IEnumerable<TableReference> tables, TableReference right)
		{
			if (tables == null)
			{
				throw new ArgumentNullException(StringResolver.GetString(26313));
			}
			if (right == null)
			{
				throw new ArgumentNullException(StringResolver.GetString(26304));
			}
			IEnumerable<TableReference> enumerable = from left in tables
			where !string.Equals(left.Name, right.Name, StringComparison.InvariantCultureIgnoreCase)
			let leftTable = SchemaExtensions.GetTable(this._schema, left)
			let rightTable = SchemaExtensions.GetTable(this._schema, right)
			where leftTable != rightTable
			let fks1 = this._schema.ForeignKeys.Where((ForeignKey x) => x.Source == leftTable && x.Destination == rightTable)
			let fks2 = this._schema.ForeignKeys.Where((ForeignKey x) => x.Source == rightTable && x.Destination == leftTable)
			where fks1.Any<ForeignKey>() || fks2.Any<ForeignKey>()
			select left;
			return enumerable.FirstOrDefault<TableReference>();
		}

		/// <summary>
		/// Replaces the list with new models built from the query. Refreshed receives the old and
		/// new models before the old ones are disposed and before any padding is added.
		/// </summary>
		private void Refresh()
		{
			JoinRelationModel[] relations = this._list.ToArray<JoinRelationModel>();
			this._list.Clear();
			if (this._query.From.BaseTable != null)
			{
				this._list.Add(new JoinRelationModel(this._query, this._schema, this._query.From.BaseTable));
				foreach (JoinClause join in this._query.From.Joins)
				{
					this._list.Add(new JoinRelationModel(this._query, this._schema, join));
				}
			}
			Action<IEnumerable<JoinRelationModel>, IEnumerable<JoinRelationModel>> refreshed = this.Refreshed;
			if (refreshed != null)
			{
				refreshed(relations, this._list);
			}
			foreach (JoinRelationModel relation in relations)
			{
				relation.Dispose();
			}
			// Pads to three rows and then always adds one more. Example: a base table with one
			// join gives 2 models, plus one pad, plus the extra placeholder, for 4 rows; an empty
			// query gives 4 placeholders.
			while (this._list.Count < 3)
			{
				this._list.Add(new JoinRelationModel(this._query, this._schema, null));
			}
			this._list.Add(new JoinRelationModel(this._query, this._schema, null));
		}

		private void OnAliasChanged(string oldValue, string newValue)
		{
			// Placeholder rows are passed the rename too.
			ListExtensions.ForEach<JoinRelationModel>(this._list, delegate(JoinRelationModel rel)
			{
				rel.ReplaceTableAlias(oldValue, newValue);
			});
		}

		/// <summary>
		/// Returns false at the first relation reporting a join error, and true when none does or
		/// the list is empty.
		/// </summary>
		internal bool ValidateJoin()
		{
			foreach (JoinRelationModel relation in this._list)
			{
				if (relation.HasErrorInJoin)
				{
					return false;
				}
			}
			return true;
		}

		private readonly SelectQuery _query;

		private readonly DataSchema _schema;

		private readonly IDisposable _subscriptions;

		/// <summary>
		/// Placeholders and filled models share this list, so indexes passed to RemoveAt and
		/// GetReferencingTables refer to its rows.
		/// </summary>
		private readonly ObservableList<JoinRelationModel> _list = new ObservableList<JoinRelationModel>();
	}
}
