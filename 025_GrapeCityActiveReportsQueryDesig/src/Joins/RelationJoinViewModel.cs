/*
 * Adapts one table or join node of a SELECT query for editing: it exposes the relation's table,
 * alias and join type, and keeps the join's condition and type consistent. JoinFields is built
 * from the join clause. Additions, removals and each item's own changes all forward to
 * ModelChanged. A listener on the items' conditions switches the join between Cross and Inner, and
 * Dispose releases that listener. Setting Alias or JoinType changes the query objects directly and
 * raises a modified notification carrying the old and new values.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal sealed class RelationJoinViewModel : ObservableModel, IModelNotifier, IDisposable
{
	private readonly IDisposable _joinFieldsHandler;
	private SelectQuery _query;
	private DataSchema _schema;
	private QueryElement _relation;
	private bool err_join;
	private JoinRelationCollection joinFields;
	public RelationJoinViewModel(SelectQuery query, DataSchema schema, QueryElement relation)
	{
		if (query == null)
			throw new ArgumentNullException("query");
		if (schema == null)
			throw new ArgumentNullException("schema");
		Query = query;
		Schema = schema;
		Relation = relation;
		JoinFields = new JoinRelationCollection(query, relation as JoinClause, schema);
		JoinFields.Added += OnItemAdded;
		JoinFields.Removed += OnItemRemoved;
		foreach (JoinRelation joinField in JoinFields)
		{
			joinField.ModelChanged += HandleModelChanged;
		}
		// The handle is kept so Dispose can stop listening to the collection's condition changes.
		_joinFieldsHandler = ObservableExtensions.Listen(JoinFields, m => m.Condition, HandleConditionChanged);
	}
	public void Dispose()
	{
		_joinFieldsHandler.Dispose();
	}

	[SerializationIgnore]
	private SelectQuery Query
	{
		get { return _query; }
		set { _query = value; }
	}
	[SerializationIgnore]
	private DataSchema Schema
	{
		get { return _schema; }
		set { _schema = value; }
	}
	[SerializationIgnore]
	public QueryElement Relation
	{
		get { return _relation; }
		private set { _relation = value; }
	}

	public bool IsEnabled
	{
		get { return Relation != null; }
	}

	public string RelationType
	{
		get { return Relation?.RelationType.ToString() ?? string.Empty; }
	}

	[SerializationIgnore]
	public TableReference TableRelation
	{
		get
		{
			if (Relation is TableReference)
				return (TableReference)Relation;
			if (Relation is JoinClause)
				return ((JoinClause)Relation).Right as TableReference;
			return null;
		}
	}

	public string TableId
	{
		// An alias, when set, is how the query refers to the table; otherwise the bare table name
		// is used.
		get { return Alias ?? Table; }
	}

	public string Table
	{
		get { return TableRelation?.Name; }
	}

	public string Alias
	{
		get { return TableRelation?.Alias; }
		set
		{
			// Blank input clears the alias: "  o  " becomes "o" and "   " becomes null, so the
			// equality check below treats every form of empty alike.
			value = (value ?? "").Trim();
			if (value.Length == 0)
				value = null;
			if (Alias == value)
				return;
			AliasValidator.Validate(value);
			var relation = TableRelation;
			// Uniqueness is checked case-insensitively against every other table in the query,
			// excluding this relation, so renaming to "A1" fails if another table is aliased "a1".
			if (!string.IsNullOrEmpty(value) && QueryTableExtractor.Tables(Query).Any(t => t != relation && string.Equals(t.Alias, value, StringComparison.InvariantCultureIgnoreCase)))
				throw new ArgumentException(string.Format(VQDResources.AliasIsBusy, value));
			// Both values fall back to the table name, so the notification reports the identifier
			// the query uses before and after the change.
			var prevValue = relation.Alias ?? relation.Name;
			relation.Alias = value;
			var newValue = value ?? relation.Name;
			RaisePropertyModifiedFor(() => Alias, prevValue, newValue);
		}
	}

	public string SchemaName
	{
		get { return TableRelation?.SchemaName; }
	}

	public string TableName
	{
		get { return TableRelation?.TableName; }
	}

	public bool IsJoin
	{
		get { return Relation is JoinClause; }
	}

	public bool HasErrorInJoin
	{
		get { return err_join; }
		set { err_join = value; }
	}

	public bool HasValidDefaultJoin
	{
		get
		{
			if (!IsJoin)
				return false;
			var join = (JoinClause)Relation;
			var leftTable = join.Left as TableReference;
			var rightTable = join.Right as TableReference;
			// Either side may be a subquery rather than a table; the casts then yield null and
			// no default join applies.
			if (leftTable == null || rightTable == null)
				return false;
			var leftTableInfo = Schema.FindTable(new DbName(leftTable.TableName, leftTable.SchemaName));
			var rightTableInfo = Schema.FindTable(new DbName(rightTable.TableName, rightTable.SchemaName));
			// A table missing from the schema only sets HasErrorInJoin; the column lookup below
			// still runs with the null table info.
			if (leftTableInfo == null || rightTableInfo == null)
			{
				HasErrorInJoin = true;
			}

			var columns = JoinExtensions.GetValidColumnsPair(Schema, leftTableInfo, rightTableInfo);
			// Only a result of exactly two columns counts as a valid default join.
			return columns != null && columns.Length == 2;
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
			var prevValue = JoinType;
			if (value == prevValue)
				return;
			var join = Relation as JoinClause;
			if (join == null)
				throw new InvalidOperationException();
			// Parsing ignores case, so "inner" and "INNER" map to the same value; an unknown name
			// throws here, before the join is changed.
			var joinType = (Implementation.JoinType)Enum.Parse(typeof(Implementation.JoinType), value, true);
			join.Type = joinType;
			// A cross join clears its relation fields. Switching to any other type with no fields
			// adds one empty relation to fill in.
			if (joinType == Implementation.JoinType.Cross)
			{
				JoinFields.Clear();
			}
			else if (JoinFields.Count == 0)
			{
				JoinFields.Add(null, null, null);
			}

			RaisePropertyModifiedFor(() => JoinType, prevValue, value);
			HandleModelChanged();
		}
	}

	public JoinRelationCollection JoinFields
	{
		get { return joinFields; }
		private set { joinFields = value; }
	}

	public void ReplaceTableAlias(string oldAlias, string newAlias)
	{
		var join = Relation as JoinClause;
		if (join == null || join.Condition == null)
			return;
		var condition = ExpressionExtensions.ReplaceTableAlias(join.Condition, oldAlias, newAlias);
		// An unchanged reference is taken as nothing replaced, so no refresh or notification
		// follows.
		if (ReferenceEquals(condition, join.Condition))
			return;
		join.Condition = condition;
		JoinFields.Refresh();
		HandleModelChanged();
	}

	public event Action ModelChanged;

	private void HandleModelChanged()
	{
		if (ModelChanged != null)
			ModelChanged();
	}

	private void HandleConditionChanged()
	{
		var join = Relation as JoinClause;
		if (join == null)
			throw new InvalidOperationException();

		// The join type follows the condition. Losing the condition makes the join Cross, and
		// gaining one turns a Cross join into Inner. Any other type with a condition is left as it
		// is.
		if (join.Condition == null)
		{
			if (join.Type != Implementation.JoinType.Cross)
			{
				join.Type = Implementation.JoinType.Cross;
				HandleModelChanged();
			}
			return;
		}

		if (join.Condition != null && join.Type == Implementation.JoinType.Cross)
		{
			join.Type = Implementation.JoinType.Inner;
			HandleModelChanged();
		}
	}

	/// <summary>
	/// Items added later get the same subscription the constructor gave to the existing ones.
	/// Removal undoes it, so removed items no longer raise ModelChanged here.
	/// </summary>
	private void OnItemAdded(JoinRelation item)
	{
		item.ModelChanged += HandleModelChanged;
		HandleModelChanged();
	}

	private void OnItemRemoved(JoinRelation item)
	{
		item.ModelChanged -= HandleModelChanged;
		HandleModelChanged();
	}
}
