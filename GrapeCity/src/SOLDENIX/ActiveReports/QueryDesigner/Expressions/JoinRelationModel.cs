/*
 * Wraps one relation of a select query, either a plain table reference or a join clause, as an
 * observable model for the query designer, and exposes its table, alias and join type as
 * properties. Changes in the join fields collection surface as one ModelChanged event: each added
 * field gets the handler, each removed field loses it, and any change to a field's Condition runs
 * UpdateJoinType. The Listen subscription stays active until Dispose is called. The setters
 * validate input, write straight into the underlying relation, and then raise property or model
 * notifications.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class JoinRelationModel : ObservableModel, IModelNotifier, IDisposable
	{
		/// <summary>
		/// Holds the Listen subscription on the fields' Condition, so disposing it stops
		/// UpdateJoinType from running.
		/// </summary>
		private readonly IDisposable _subscriptions;

		public JoinRelationModel(SelectQuery query, DataSchema schema, IRelationInfo relation)
		{
			if (query == null)
				throw new ArgumentNullException("query");
			if (schema == null)
				throw new ArgumentNullException("schema");

			Query = query;
			Schema = schema;
			Relation = relation;

			// The collection receives null in place of a join when the relation is a plain table
			// reference or is null.
			JoinFields = new JoinFieldCollection(query, relation as JoinClause, schema);
			JoinFields.Added += item =>
			{
				item.ModelChanged += RaiseModelChanged;
				RaiseModelChanged();
			};
			JoinFields.Removed += item =>
			{
				item.ModelChanged -= RaiseModelChanged;
				RaiseModelChanged();
			};
			// Fields already in the collection at construction never raise Added, so their
			// handlers are attached here instead.
			foreach (var item in JoinFields)
				item.ModelChanged += RaiseModelChanged;

			_subscriptions = JoinFields.Listen(x => x.Condition, UpdateJoinType);
		}

		public void Dispose()
		{
			_subscriptions.Dispose();
		}

		[JsonIgnore]
		private SelectQuery Query
		{
			set;
			get;
		}

		[JsonIgnore]
		private DataSchema Schema
		{
			set;
			get;
		}

		[JsonIgnore]
		public IRelationInfo Relation
		{
			private set;
			get;
		}

		public bool IsEnabled
		{
			get 
			{
				return Relation != null;
			}
		}
		public string RelationType
		{
			get
			{
				return (Relation == null ? string.Empty : Relation.RelationType.ToString());
			}
		}
		[JsonIgnore]
		public TableReference TableRelation
		{
			get
			{
				// For a join, the right-hand side is the table this model stands for; any other
				// relation kind gives null.
				var tableRelation = Relation as TableReference;
				if (tableRelation != null)
					return tableRelation;

				var join = Relation as JoinClause;
				if (join != null)
					return join.Right as TableReference;

				return null;
			}
		}

		public string TableId
		{
			// The alias takes precedence over the table name; for example, table Orders with alias
			// o gives "o".
			get { return Alias ?? Table; }
		}

		public string Table
		{
			get { return TableRelation == null ? null : TableRelation.Name; }
		}

		public string Alias
		{
			get { return TableRelation == null ? null : TableRelation.Alias; }
			set
			{
				var value2 = value;

				var relation = TableRelation;
				// Whitespace-only input becomes null, so setting "  " clears the alias, and a
				// value equal to the current alias after trimming returns without any
				// notification.
				if (value2 != null && (value2 = value2.Trim()).Length == 0)
					value2 = null;
				if (Alias == value2)
					return;

				AliasValidator.Validate(value2);
				relation = TableRelation;

				// The alias must be unique among the query's other tables, compared
				// case-insensitively; for example, setting "O" throws when another table already
				// uses "o".
				if (!string.IsNullOrEmpty(value2) && Query.Tables().Any(t => t != relation && string.Equals(t.Alias, value2, StringComparison.InvariantCultureIgnoreCase)))
					throw new ArgumentException(string.Format(VQDResources.AliasIsBusy, value2));

				// The old and new values reported both fall back to the table name, so listeners
				// see the effective identifier rather than a null alias.
				var old = relation.Alias ?? relation.Name;
				relation.Alias = value2;

				RaisePropertyChanged(() => Alias, old, value2 ?? relation.Name);
			}
		}

		public string SchemaName
		{
			get 
			{
				return TableRelation == null ? null : TableRelation.SchemaName;
			}
		}

		public string TableName
		{
			get { return TableRelation == null ? null : TableRelation.TableName; }
		}


		public bool IsJoin
		{
			get { return Relation is JoinClause; }
		}

		public bool HasErrorInJoin
		{
			get;
			set;
		}

		public bool HasValidDefaultJoin
		{
			get
			{
				// Returns true only when the schema yields a column-pair array of exactly two
				// entries for the join's left and right tables.
				if (!IsJoin) return false;
				var join = (JoinClause)Relation;
				var left = join.Left as TableReference;
				var right = join.Right as TableReference;
				var table1 = Schema.FindTable(new DbName(left.TableName, left.SchemaName));
				var table2 = Schema.FindTable(new DbName(right.TableName, right.SchemaName));

				if(table1 == null || table2 == null)
				{
					// Reading this property sets HasErrorInJoin as a side effect when either table
					// is missing from the schema; nothing here resets it.
					HasErrorInJoin = true;
				}

				var joins = Schema.GetValidColumnsPair(table1, table2);
				if (joins == null) return false;
				return joins.Length == 2;
			}
		}
		
		public string JoinType
		{
			get
			{
				var join = Relation as JoinClause;
				return join == null ? null : join.Type.ToString();
			}
			set
			{
				var joinType = JoinType;
				if (value == joinType)
					return;

				var join = Relation as JoinClause;
				if (join == null)
					throw new InvalidOperationException();
				
				// The parse is case-insensitive, so "inner" matches Inner; a name that is not a
				// member of the enum makes Enum.Parse throw.
				var val = (GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType)Enum.Parse(typeof(GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType), value, true);
				join.Type = val;
				
				switch (val)
				{
					case GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Cross:
						JoinFields.Clear();
						
						break;
					default:
						// A non-cross join always keeps at least one field row, added empty, so a
						// condition can be edited.
						if (JoinFields.Count == 0)
							JoinFields.Add(null, null, null);
						
						break;
				}

				RaisePropertyChanged(() => JoinType, joinType, value);
				RaiseModelChanged();
			}
		}

		public JoinFieldCollection JoinFields
		{
			get;
			private set;
		}
		public void ReplaceTableAlias(string oldAlias, string newAlias)
		{
			var join = Relation as JoinClause;
			if (join == null)
				return;

			if (join.Condition == null)
				return;

			var condition = join.Condition.ReplaceTableAlias(oldAlias, newAlias);
			// A return of the same instance means no alias matched, so the refresh and the
			// notification are skipped.
			if (ReferenceEquals(condition, join.Condition))
				return;

			join.Condition = condition;

			JoinFields.Refresh();
			RaiseModelChanged();
		}

		public event Action ModelChanged;

		private void RaiseModelChanged()
		{
			if (ModelChanged != null) ModelChanged();
		}

		/// <summary>
		/// Keeps the join type consistent with the condition: a null condition forces Cross, and a
		/// condition on a Cross join switches it to Inner. Other types stay as they are, and
		/// ModelChanged fires only when the type actually changes.
		/// </summary>
		private void UpdateJoinType()
		{
			var join = Relation as JoinClause;
			if (join == null) throw new InvalidOperationException();
			
			if (join.Condition == null)
			{
				if (join.Type != GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Cross)
				{
					join.Type = GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Cross;
					RaiseModelChanged();
				}
				return;
			}
			if (join.Type == GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Cross)
			{
				join.Type = GrapeCity.ActiveReports.QueryDesigner.Implementation.JoinType.Inner;
				RaiseModelChanged();
			}
		}
	}
}
