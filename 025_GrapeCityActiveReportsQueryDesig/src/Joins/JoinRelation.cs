/*
 * Models one comparison in a join's ON condition, such as o.CustomerId = c.Id, and lets a designer
 * read and replace either side as a table plus a column. Each operand is a qualified name: its
 * last segment is the column and the segments before it are the table path. The operand whose
 * table path matches the join table's alias or name is the join side, and the other is the related
 * side. IsLeftRelatedTable and IsRightRelatedTable decide which operand is which. Setters never
 * edit the expression in place; they build a new BinaryExpression, raise property notifications,
 * then ModelChanged so the owner can rebuild the whole condition.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
	internal sealed class JoinRelation : ObservableObject, IModelNotifier
	{
		readonly SelectQuery query;

		DataSchema schema;

		/// <summary>
		/// The table being joined; its alias, or its name when there is no alias, identifies the
		/// join side of Expression.
		/// </summary>
		TableReference joinTable;
		/// <summary>
		/// The join's other table, used by RelatedTableColumns when the related side cannot be
		/// resolved through GetValidTablesPair.
		/// </summary>
		TableReference joinLeftTable;
		BinaryExpression expression;
		
		public event Action ModelChanged;

		void RaiseModelChanged()
		{
			if (ModelChanged != null)
				ModelChanged();
		}

		/// <summary>
		/// query is not checked and is read only by RelatedTables and GetValidTablesPair.
		/// Expression is assigned without notifications because nothing can be listening yet.
		/// </summary>
		public JoinRelation(SelectQuery query, TableReference joinTable, TableReference joinLeftTable,
			DataSchema schema, BinaryExpression expression)
		{
			if (joinTable == null)
				throw new ArgumentNullException("joinTable");
			if (joinLeftTable == null)
				throw new ArgumentNullException("joinLeftTable");
			if (schema == null)
				throw new ArgumentNullException("schema");
			if (expression == null)
				throw new ArgumentNullException("expression");
			this.query = query;
			this.joinTable = joinTable;
			this.joinLeftTable = joinLeftTable;
			this.schema = schema;
			Expression = expression;
		}

		[SerializationIgnore]
		private TableReference JoinTable
		{
			get { return joinTable; }
			set { joinTable = value; }
		}

		[SerializationIgnore]
		private TableReference JoinLeftTable
		{
			get { return joinLeftTable; }
			set { joinLeftTable = value; }
		}

		[SerializationIgnore]
		private DataSchema Schema
		{
			get { return schema; }
			set { schema = value; }
		}

		[SerializationIgnore]
		public BinaryExpression Expression
		{
			get { return expression; }
			private set { expression = value; }
		}

		/// <summary>
		/// Candidates for the related side: every table in the query except the join table, by
		/// alias when it has one, with duplicates removed ignoring case.
		/// </summary>
		public string[] RelatedTables 
		{
			get
			{
				return query
					.Tables()
					.Where(t => t != JoinTable)
					.Select(t => t.Alias ?? t.Name)
					.Distinct(StringComparer.InvariantCultureIgnoreCase)
					.ToArray();
			}
		}
		
		public string RelatedTable
		{
			get
			{
				// When neither operand names the join table, the left operand is taken as the
				// related side.
				if (IsLeftRelatedTable || IsRightRelatedTable)
					return string.Join(".", ExpressionExtensions.ResolveTableName(RelatedTableExpression));
				return string.Join(".", ExpressionExtensions.ResolveTableName(Expression.Left));
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException("value");
				if (value == RelatedTable)
					return;
				// The current column is kept when the new table has it; otherwise the new table's
				// first column is used, or an empty name if it has none. If the table is not in
				// the schema, the column is kept unchanged. Example: Orders.Id moved to Customers
				// with columns Code and Name gives Customers.Code.
				var relatedTableColumn = GetColumnValue(IsLeftRelatedTable || IsRightRelatedTable ? RelatedTableExpression : Expression.Left);
				string[] newNamePath = value.Split('.');
				var newT = Schema.FindTableByQualifiedName(newNamePath);
				if (newT != null && newT.Columns.All(c => c.Name != relatedTableColumn))
				{
					var nColumn = newT.Columns.FirstOrDefault();
					relatedTableColumn = nColumn == null
						? ""
						: nColumn.Name;
				}
				var joinPath = new QualifiedNameExpression(newNamePath.Append(relatedTableColumn).ToArray());
				Expression = IsLeftRelatedTable || IsRightRelatedTable
					? CreateWithNewRightExpression(joinPath)
					: new BinaryExpression(Expression.NodeType, joinPath, Expression.Right);
				// The column list and selected column depend on the related table, so they are
				// announced along with Expression.
				this.RaisePropertyChangedFor(() => Expression);
				this.RaisePropertyChangedFor(() => RelatedTableColumns);
				this.RaisePropertyChangedFor(() => RelatedTableColumn);
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// Columns of the related table, taken from GetValidTablesPair or else from the join's
		/// other table, and null when neither is in the schema. When the schema gives a matching
		/// column pair, its first column is swapped to the front: [A, B, C] with pair [C, X]
		/// becomes [C, B, A].
		/// </summary>
		public string[] RelatedTableColumns
		{
			get
			{
				Table t1;
				Table t2;
				var pair = GetValidTablesPair(out t1, out t2);
				var t = Schema.FindTable(new DbName(JoinLeftTable.TableName, JoinLeftTable.SchemaName));
				var columns = t1 == null
					? t == null ? null : Schema.GetColumns(t)
					: Schema.GetColumns(t1);
				if (pair != null && pair.Length == 2)
				{
					int relatedTable = Array.IndexOf(columns, pair[0]);
					if (relatedTable > 0)
					{
						columns[relatedTable] = columns[0];
						columns[0] = pair[0];
					}
				}
				return columns;
			}
		}
		
		public string RelatedTableColumn
		{
			get
			{
				if (IsLeftRelatedTable || IsRightRelatedTable)
					return GetColumnValue(RelatedTableExpression);
				return GetColumnValue(Expression.Left);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException("value");
				if (value == RelatedTableColumn)
					return;
				// Only the last segment of the related operand changes; its table path is reused.
				Expression = IsLeftRelatedTable || IsRightRelatedTable
					? CreateWithNewRightExpression(new QualifiedNameExpression(ExpressionExtensions.ResolveTableName(RelatedTableExpression).Append(value).ToArray())
					)
					: new BinaryExpression(Expression.NodeType,
						new QualifiedNameExpression(ExpressionExtensions.ResolveTableName(Expression.Left).Append(value).ToArray()),
						Expression.Right);
				this.RaisePropertyChangedFor(() => Expression);
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// Mirrors RelatedTableColumns for the join table, moving the pair's second column to the
		/// front.
		/// </summary>
		public string[] JoinColumns
		{
			get
			{
				Table t1;
				Table t2;
				var pair = GetValidTablesPair(out t1, out t2);
				var t = Schema.FindTable(new DbName(JoinTable.TableName, JoinTable.SchemaName));
				var columns = t2 == null
					? t == null ? null : Schema.GetColumns(t)
					: Schema.GetColumns(t2);
				if (pair != null && pair.Length == 2)
				{
					int joinTable = Array.IndexOf(columns, pair[1]);
					if (joinTable > 0)
					{
						columns[joinTable] = columns[0];
						columns[0] = pair[1];
					}
				}
				return columns;
			}
		}
		
		public string JoinColumn
		{
			get
			{
				if (IsLeftRelatedTable || IsRightRelatedTable)
					return GetColumnValue(RightJoinColumn);
				return GetColumnValue(Expression.Right);
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException("value");
				if (value == JoinColumn)
					return;
				// When neither operand names the join table, the right operand is rebuilt from the
				// join table's alias or name plus the new column.
				Expression = IsLeftRelatedTable || IsRightRelatedTable
					? CreateWithNewLeftExpression(new QualifiedNameExpression(
						ExpressionExtensions.ResolveTableName(RightJoinColumn).Append(value)
							.ToArray()))
					: new BinaryExpression(Expression.NodeType, Expression.Left,
						new QualifiedNameExpression((JoinTable.Alias ?? JoinTable.Name).Split('.').Append(value)
							.ToArray()));
				this.RaisePropertyChangedFor(() => Expression);
				RaiseModelChanged();
			}
		}

		/// <summary>
		/// The operand naming the join table: Right when IsLeftRelatedTable, otherwise Left.
		/// </summary>
		private SqlExpression RightJoinColumn
		{
			get { return IsLeftRelatedTable ? Expression.Right : Expression.Left; }
			
		}

		/// <summary>
		/// The operand opposite RightJoinColumn.
		/// </summary>
		private SqlExpression RelatedTableExpression 
		{
			get { return IsLeftRelatedTable ? Expression.Left : Expression.Right; }
		}

		/// <summary>
		/// Replaces the related-table operand, keeping the operator and the join-side operand.
		/// </summary>
		private BinaryExpression CreateWithNewRightExpression(QualifiedNameExpression right)
		{
			if (!IsLeftRelatedTable)
				return new BinaryExpression(Expression.NodeType, Expression.Left, right);
			return new BinaryExpression(Expression.NodeType, right, Expression.Right);
		}

		/// <summary>
		/// Replaces the join-table operand, keeping the operator and the related operand.
		/// </summary>
		private BinaryExpression CreateWithNewLeftExpression(QualifiedNameExpression left)
		{
			if (!IsLeftRelatedTable)
				return new BinaryExpression(Expression.NodeType, left, Expression.Right);
			return new BinaryExpression(Expression.NodeType, Expression.Left, left);
		}

		/// <summary>
		/// True when the right operand's table path equals the join table's alias or name, ignoring
		/// case, so the related table is on the left. This and IsRightRelatedTable can both be
		/// false, for example a.x = b.y where neither a nor b is the join table.
		/// </summary>
		private bool IsLeftRelatedTable
		{
			get
			{
				return string.Equals(string.Join(".", ExpressionExtensions.ResolveTableName(Expression.Right)),
					JoinTable.Alias ?? JoinTable.Name, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		private bool IsRightRelatedTable
		{
			get
			{
				return string.Equals(string.Join(".", ExpressionExtensions.ResolveTableName(Expression.Left)),
					JoinTable.Alias ?? JoinTable.Name, StringComparison.InvariantCultureIgnoreCase);
			}
		}

		/// <summary>
		/// Returns null with both outputs null when neither operand names the join table. Otherwise
		/// the related path is first matched against aliases and names of the query's other tables;
		/// only if none matches is it looked up directly, using the first segment as schema when
		/// there are several and the last as table. The schema's column pair is read by callers as
		/// [related column, join column].
		/// </summary>
		private string[] GetValidTablesPair(out Table left, out Table right)
		{
			if (!IsLeftRelatedTable && !IsRightRelatedTable)
			{
				left = null;
				right = null;
				return null;
			}
			string[] leftPath = ExpressionExtensions.ResolveTableName(RelatedTableExpression);
			string leftName = string.Join(".", leftPath);
			var tableNameValid =
				query.Tables().Where(
						t =>
							t != JoinTable &&
							(string.Equals(t.Alias, leftName, StringComparison.InvariantCultureIgnoreCase) ||
							 string.Equals(t.Name, leftName, StringComparison.InvariantCultureIgnoreCase)))
					.Select(t => Schema.FindTable(new DbName(t.TableName, t.SchemaName))).FirstOrDefault();
			left = tableNameValid ?? Schema.GetTable(leftPath.Length > 1 ? leftPath[0] : null, leftPath[leftPath.Length - 1]);
			right = Schema.FindTable(new DbName(JoinTable.TableName, JoinTable.SchemaName));
			return Schema.GetValidColumnsPair(left, right);
		}

		/// <summary>
		/// Returns the last segment of a qualified name, so Orders.CustomerId gives CustomerId; any
		/// other expression is returned as its MsSql text.
		/// </summary>
		private static string GetColumnValue(SqlExpression expr)
		{
			var path = expr as QualifiedNameExpression;
			if(path is null)
				return expr.Format(SqlDialect.MsSql);
			
			return path.Name[path.Name.Length - 1];
		}
	}
}
