/*
 * Keeps one JoinRelation per comparison in a join's ON condition and writes the relations back as
 * their AND. The list is built by splitting join.Condition on AND; after that the list is the
 * source and the condition is derived from it. The ObserveList subscription calls WatchField for
 * each added relation, which rebuilds the condition and listens for that relation's Expression
 * changes, and HeadRemoved for removals, which rebuilds it again. Dispose ends that subscription.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
	internal sealed class JoinRelationCollection : ObservableObject, IItemCollection<JoinRelation>
	{
		readonly SelectQuery query;

		readonly JoinClause join;

		readonly DataSchema schema;

		readonly IDisposable sub;

		public event Action<JoinRelation> Added;
		void RaiseAdded(JoinRelation item)
		{
			if (Added != null)
				Added(item);
		}

		public event Action<JoinRelation> Removed;
		void RaiseRemoved(JoinRelation item)
		{
			if (Removed != null)
				Removed(item);
		}
		
		readonly ObservableList<JoinRelation> fields = new ObservableList<JoinRelation>();


		public JoinRelationCollection(SelectQuery query, JoinClause join, DataSchema schema)
		{
			if (schema == null)
				throw new ArgumentNullException("schema");
			this.query = query;
			this.join = join;
			this.schema = schema;
			this.sub = fields.ObserveList(WatchField, HeadRemoved);
			Refresh();
		}

		/// <summary>
		/// Conjuncts that are not BinaryExpression get no relation; with no join or no condition
		/// the list is just left empty.
		/// </summary>
		public void Refresh()
		{
			fields.Clear();
			if (join == null || join.Condition == null)
				return;
			foreach (BinaryExpression cond in ExpressionExtensions.SplitAnd(join.Condition).OfType<BinaryExpression>())
			{
				AddWithoutRaisingEvents(cond);
			}
		}

		public void Dispose()
		{
			sub.Dispose();
		}

		/// <summary>
		/// Condition is set to null after the list is cleared, so it ends null whatever the list
		/// callbacks wrote.
		/// </summary>
		public void Clear()
		{
			fields.Clear();
			join.Condition = null;
		}

		[SerializationIgnore]
		public SqlExpression Condition
		{
			get { return join.Condition; }
		}

		public IEnumerator<JoinRelation> GetEnumerator()
		{
			return fields.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int Count
		{
			get { return fields.Count; }
		}

		public JoinRelation this[int index]
		{
			get { return fields[index]; }
		}

		/// <summary>
		/// Fills in missing parts. An empty relatedTable means the join's left table. With no
		/// joinColumn, the first relation takes both columns from GetColumnsForJoin, and later ones
		/// copy both columns from the last relation. The condition is always an equality, with the
		/// related table on the left and the join table on the right.
		/// </summary>
		public JoinRelation Add(string joinColumn, string relatedTable, string relatedTableColumn)
		{
			if (join == null)
				throw new InvalidOperationException();
			IEnumerable<string> leftTable = string.IsNullOrEmpty(relatedTable)
				? JoinExtensions.TableNameOf(join.Left)
				: relatedTable.Split('.');
			if (string.IsNullOrEmpty(joinColumn))
			{
				if (fields.Count == 0)
				{
					var columns = GetColumnsForJoin();
					relatedTableColumn = columns[0];
					joinColumn = columns[1];
				}
				else
				{
					relatedTableColumn = fields[fields.Count - 1].RelatedTableColumn;
				}
			}
			if (string.IsNullOrEmpty(joinColumn))
				joinColumn = fields[fields.Count - 1].JoinColumn;
			var cond = new BinaryExpression(ExpressionType.Equal
				, new QualifiedNameExpression(leftTable.Append(relatedTableColumn).ToArray())
				, new QualifiedNameExpression(JoinExtensions.TableNameOf(join.Right).Append(joinColumn).ToArray())
				);
			return AddWithoutRaisingEvents(cond);
		}

		public void RemoveAt(int index)
		{
			var h = fields[index];
			fields.RemoveAt(index);
			// Removed is raised only after the item has left the list.
			RaiseRemoved(h);
		}

		private JoinRelation AddWithoutRaisingEvents(BinaryExpression condition)
		{
			// join.Right becomes the join table and join.Left the fallback related table; both
			// casts throw if a side is not a TableReference.
			var item = new JoinRelation(query, (TableReference)join.Right, (TableReference)join.Left, schema, condition);
			fields.Add(item);
			RaiseAdded(item);
			return item;
		}
		
		private void UpdateCondition()
		{
			join.Condition = ExpressionExtensions.And(fields.Select(f => (SqlExpression)f.Expression));
			this.RaisePropertyChangedFor(() => Condition);
		}

		/// <summary>
		/// Prefers the schema's valid column pair; otherwise takes the first left-right pair with
		/// equal data types, checking each left column against every right column in turn. Example:
		/// left Id:int, Name:string and right Code:string, Ref:int give [Id, Ref]. Throws when no
		/// types match.
		/// </summary>
		private string[] GetColumnsForJoin()
		{
			var rt1 = schema.GetTable(join.Left as TableReference);
			var rt2 = schema.GetTable(join.Right as TableReference);
			var columns = schema.GetValidColumnsPair(rt1, rt2);
			if (columns != null) return columns;
			columns = rt1.Columns.SelectMany(c1 => rt2.Columns.Select(c2 => Tuple.Create(c1, c2)))
				.Where(a => a.Item1.DataType == a.Item2.DataType).Select(a => new []{a.Item1.Name, a.Item2.Name})
				.FirstOrDefault();
			if (columns == null)
				throw new InvalidOperationException();
			return columns;
		}

		private IDisposable WatchField(JoinRelation field, int i)
		{
			UpdateCondition();
			return field.Listen(f => f.Expression, ModelChanged);
		}

		private void ModelChanged()
		{
			UpdateCondition();
		}

		private void HeadRemoved(JoinRelation field)
		{
			UpdateCondition();
		}
	}
}
