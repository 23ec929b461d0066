/*
 * Presents a join's ON condition as an editable list of JoinRelation items, one for each binary
 * comparison in its And chain. Refresh rebuilds the items from the existing condition. Add builds
 * a new column equality and, when no column is given, picks defaults from foreign keys or from
 * columns with matching data types. Every item in the observed list is subscribed, so adding or
 * editing an item rebuilds the join condition as the And of all item expressions and raises a
 * change for Condition. Dispose ends those subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
  internal sealed class JoinFieldCollection : ObservableBase, IItemCollection<JoinRelation>, IReadOnlyList<JoinRelation>, IEnumerable<JoinRelation>, IEnumerable
  {
    private readonly SelectQuery _query;
    private readonly JoinClause _join;
    private readonly DataSchema _schema;
    private readonly IDisposable _subscriptions;
    private readonly ObservableList<JoinRelation> _fields = new ObservableList<JoinRelation>();

    public event Action<JoinRelation> Added;

    public event Action<JoinRelation> Removed;

    public JoinFieldCollection(SelectQuery query, JoinClause join, DataSchema schema)
    {
      if (schema == null)
        throw new ArgumentNullException("schema");
      this._query = query;
      this._join = join;
      this._schema = schema;
      // Subscribing before Refresh means items created from the existing condition are already
      // watched; the item callback passed here also rebuilds the condition.
      this._subscriptions = ObservableHelper.ObserveList<JoinRelation>((IObservableList<JoinRelation>) this._fields, new Func<JoinRelation, int, IDisposable>(this.SubscribeField), (Action<JoinRelation>) (f => this.UpdateCondition()));
      this.Refresh();
    }

    /// <summary>
    /// With no join or no condition, the list is simply left empty. Otherwise only BinaryExpression
    /// parts of the And chain become items.
    /// </summary>
    public void Refresh()
    {
      this._fields.Clear();
      if (this._join == null || this._join.Condition == null)
        return;
      foreach (BinaryExpression field in ((IEnumerable) ExpressionExtensions2.SplitAnd(this._join.Condition)).OfType<BinaryExpression>())
        this.AddField(field);
    }

    public void Dispose()
    {
      this._subscriptions.Dispose();
    }

    /// <summary>
    /// Empties the items, then sets the join condition to null explicitly.
    /// </summary>
    public void Clear()
    {
      this._fields.Clear();
      this._join.Condition = (SqlExpression) null;
    }

    [JsonIgnore]
    public SqlExpression Condition
    {
      get
      {
        return this._join.Condition;
      }
    }

    public IEnumerator<JoinRelation> GetEnumerator()
    {
      return (IEnumerator<JoinRelation>) this._fields.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator) this.GetEnumerator();
    }

    public int Count
    {
      get
      {
        return this._fields.Count;
      }
    }

    public JoinRelation this[int index]
    {
      get
      {
        return this._fields[index];
      }
    }

    /// <summary>
    /// Adds the equality "relatedTable.relatedTableColumn = rightTable.joinColumn", where an empty
    /// relatedTable falls back to the join's left table and a dotted name is split into parts. When
    /// joinColumn is empty, the first item takes both columns from FindDefaultColumns, and later
    /// items copy relatedTableColumn from the last item. Throws InvalidOperationException when
    /// there is no join.
    /// </summary>
    public JoinRelation Add(string joinColumn, string relatedTable, string relatedTableColumn)
    {
      if (this._join == null)
        throw new InvalidOperationException();
      IEnumerable<string> source;
      if (string.IsNullOrEmpty(relatedTable))
        source = JoinExtensions.TableNameOf((IRelationInfo) this._join.Left);
      else
        source = ((IEnumerable<string>) relatedTable.Split(new char[1]
        {
          '.'
        })).AsEnumerable<string>();
      if (string.IsNullOrEmpty(joinColumn))
      {
        if (this._fields.Count == 0)
        {
          string[] defaultColumns = this.FindDefaultColumns();
          relatedTableColumn = defaultColumns[0];
          joinColumn = defaultColumns[1];
        }
        else
          relatedTableColumn = this._fields[this._fields.Count - 1].RelatedTableColumn;
      }
      // An empty joinColumn reaches this point only when items already exist, so the last item can
      // be read.
      if (string.IsNullOrEmpty(joinColumn))
        joinColumn = this._fields[this._fields.Count - 1].JoinColumn;
      BinaryExpression field = new BinaryExpression(ExpressionType.Equal, (SqlExpression) new ColumnReference(Enumerable.ToArray<string>(SequenceExtensions.Append<string>(source, new string[1] { relatedTableColumn }))), (SqlExpression) new ColumnReference(Enumerable.ToArray<string>(SequenceExtensions.Append<string>(JoinExtensions.TableNameOf((IRelationInfo) this._join.Right), new string[1] { joinColumn }))));
      return this.AddField(field);
    }

    /// <summary>
    /// Removed is raised only after the item has left the observed list.
    /// </summary>
    public void RemoveAt(int index)
    {
      JoinRelation relation = this._fields[index];
      this._fields.RemoveAt(index);
      if (this.Removed == null)
        return;
      this.Removed(relation);
    }

    /// <summary>
    /// The join's right reference is passed before its left reference. Adding the item to the
    /// observed list is what subscribes it, and Added is raised afterwards.
    /// </summary>
    private JoinRelation AddField(BinaryExpression condition)
    {
      JoinRelation @new = new JoinRelation(this._query, (TableReference) this._join.Right, (TableReference) this._join.Left, this._schema, condition);
      this._fields.Add(@new);
      if (this.Added != null)
        this.Added(@new);
      return @new;
    }

    /// <summary>
    /// Replaces the join condition with the And of every item expression, then notifies listeners
    /// that Condition changed.
    /// </summary>
    private void UpdateCondition()
    {
      this._join.Condition = ExpressionExtensions2.And(Enumerable.Select<JoinRelation, SqlExpression>((IEnumerable<JoinRelation>) this._fields, (Func<JoinRelation, SqlExpression>) (f => f.Expression)));
      this.RaisePropertyChanged<SqlExpression>(() => this.Condition);
    }

    /// <summary>
    /// Returns {left column, right column}, using a foreign-key pair when one exists. Otherwise it
    /// takes the first pair with equal DataType, scanning left columns in order and, for each, all
    /// right columns. Example: left (Id:int, Name:string) and right (Code:string, OrderId:int) give
    /// {"Id", "OrderId"}. Throws InvalidOperationException when no types match.
    /// </summary>
    private string[] FindDefaultColumns()
    {
      JoinFieldCollection.TableContext context = new JoinFieldCollection.TableContext();
      Table table1 = this._schema.GetTable((object) this._join.Left as TableReference);
      context.RelatedTable = this._schema.GetTable((object) this._join.Right as TableReference);
      string[] validColumnsPair = this._schema.GetValidColumnsPair(table1, context.RelatedTable);
      if (validColumnsPair != null)
        return validColumnsPair;
      string[] columns = Enumerable.FirstOrDefault<string[]>(Enumerable.Select<Pair2<Column, Column>, string[]>(Enumerable.Where<Pair2<Column, Column>>(Enumerable.SelectMany<Column, Column, Pair2<Column, Column>>((IEnumerable<Column>) table1.Columns, new Func<Column, IEnumerable<Column>>(context.GetColumns), (c1, c2) => new Pair2<Column, Column>(c1, c2)), (Func<Pair2<Column, Column>, bool>) (by => by.c1.DataType == by.c2.DataType)), (Func<Pair2<Column, Column>, string[]>) (by => new string[2]
      {
        by.c1.Name,
        by.c2.Name
      })));
      if (columns == null)
        throw new InvalidOperationException();
      return columns;
    }

    /// <summary>
    /// Runs for each item entering the list. It rebuilds the condition at once, then listens for
    /// changes to the item's Expression, so later edits rebuild it too, and returns the listener's
    /// handle.
    /// </summary>
    private IDisposable SubscribeField(JoinRelation field, int i)
    {
      this.UpdateCondition();
      return ObservableHelper.Listen<JoinRelation, BinaryExpression>(field, by => by.Expression, new Action(this.OnFieldExpressionChanged));
    }

    private void OnFieldExpressionChanged()
    {
      this.UpdateCondition();
    }

    /// <summary>
    /// Carries the right table into the SelectMany selector, so that every left column is paired
    /// with all of the right table's columns.
    /// </summary>
    private sealed class TableContext
    {
      public Table RelatedTable;

      internal IEnumerable<Column> GetColumns(Column c1)
      {
        return (IEnumerable<Column>) this.RelatedTable.Columns;
      }
    }
  }
}
