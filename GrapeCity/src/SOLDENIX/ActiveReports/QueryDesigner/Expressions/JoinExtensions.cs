/*
 * Derives SQL join information from a schema's foreign keys and from existing join conditions.
 * Foreign keys linking two tables are gathered in both directions and flattened into column-name
 * pairs by zipping each key's source and destination columns. Those pairs are either returned as a
 * suggested column pair or turned into equality conditions, qualified by each side's alias or
 * qualified name, and combined with And. The remaining helpers reduce a relation to its name parts
 * or a single id, and list the tables that a join condition refers to apart from its right side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
  internal static class JoinExtensions
  {
    /// <summary>
    /// Returns the first {left column, right column} pair from foreign keys between the two tables,
    /// or null when no key links them; keys running from left to right are tried before keys
    /// running from right to left.
    /// </summary>
    public static string[] GetValidColumnsPair(this DataSchema schema, Table left, Table right)
    {
      JoinExtensions.TablePairFilter filter = new JoinExtensions.TablePairFilter();
      filter.left = left;
      filter.right = right;
      IEnumerable<ForeignKey> first = Enumerable.Where<ForeignKey>((IEnumerable<ForeignKey>) schema.ForeignKeys, new Func<ForeignKey, bool>(filter.MatchesForward));
      IEnumerable<ForeignKey> second = Enumerable.Where<ForeignKey>((IEnumerable<ForeignKey>) schema.ForeignKeys, new Func<ForeignKey, bool>(filter.MatchesReverse));
      // Reverse-key pairs are swapped so element 0 still names a left-table column. Example: key
      // Orders.CustId -> Customers.Id with left = Customers yields {"Id", "CustId"}.
      return Enumerable.FirstOrDefault<string[]>(JoinExtensions.ColumnPairs((IEnumerable<ForeignKey>) first).Concat<string[]>(Enumerable.Select<string[], string[]>(JoinExtensions.ColumnPairs((IEnumerable<ForeignKey>) second), (Func<string[], string[]>) (p => new string[2]
      {
        p[1],
        p[0]
      }))));
    }

    /// <summary>
    /// Builds the ON condition for two table references from every foreign key between their
    /// tables. It returns null when both references resolve to the same Table. Keys from left to
    /// right give "left.src = right.dst". Keys from right to left are built with the sides swapped,
    /// so each column stays qualified by its own table.
    /// </summary>
    public static SqlExpression BuildJoinCondition(this DataSchema schema, TableReference left, TableReference right)
    {
      if (schema == null)
        throw new ArgumentNullException(nameof (schema));
      if (left == null)
        throw new ArgumentNullException(nameof (left));
      if (right == null)
        throw new ArgumentNullException(nameof (right));
      Table table1 = schema.GetTable(left);
      Table table2 = schema.GetTable(right);
      if (table1 == table2)
        return (SqlExpression) null;
      IEnumerable<ForeignKey> forwardKeys = Enumerable.Where<ForeignKey>((IEnumerable<ForeignKey>) schema.ForeignKeys, (Func<ForeignKey, bool>) (x =>
      {
        if (x.Source == table1)
          return x.Destination == table2;
        return false;
      }));
      IEnumerable<ForeignKey> reverseKeys = Enumerable.Where<ForeignKey>((IEnumerable<ForeignKey>) schema.ForeignKeys, (Func<ForeignKey, bool>) (x =>
      {
        if (x.Source == table2)
          return x.Destination == table1;
        return false;
      }));
      IEnumerable<SqlExpression> conditions1 = JoinExtensions.BuildConditions(forwardKeys, new JoinClause() { Left = left, Right = right });
      IEnumerable<SqlExpression> conditions2 = JoinExtensions.BuildConditions(reverseKeys, new JoinClause() { Left = right, Right = left });
      return ExpressionExtensions2.And(Enumerable.Concat<SqlExpression>(conditions1, conditions2));
    }

    /// <summary>
    /// Gives the name parts that qualify a column: the alias alone when one is set, otherwise the
    /// reference's qualified name parts, and null for anything that is not a TableReference.
    /// </summary>
    public static IEnumerable<string> TableNameOf(this IRelationInfo relation)
    {
      TableReference by = relation as TableReference;
      if (by != null)
      {
        if (!string.IsNullOrEmpty(by.Alias))
          return Enumerable.AsEnumerable<string>((IEnumerable<string>) new string[1]
          {
            by.Alias
          });
        return by.QualifiedName;
      }
      return (IEnumerable<string>) null;
    }

    /// <summary>
    /// Makes the same choice as TableNameOf but returns one string, joining qualified name parts
    /// with dots, e.g. {"dbo", "Orders"} gives "dbo.Orders"; GetLeftTables compares against it.
    /// </summary>
    public static string TableId(this IRelationInfo relation)
    {
      TableReference by = relation as TableReference;
      if (by != null)
      {
        if (!string.IsNullOrEmpty(by.Alias))
          return by.Alias;
        return string.Join(".", by.QualifiedName);
      }
      return (string) null;
    }

    /// <summary>
    /// Pairs each key's source and destination columns by position into {source name, destination
    /// name} and concatenates the pairs of all keys.
    /// </summary>
    private static IEnumerable<string[]> ColumnPairs(this IEnumerable<ForeignKey> foreignKeys)
    {
      return Enumerable.SelectMany<ForeignKey, string[], string[]>(foreignKeys, (Func<ForeignKey, IEnumerable<string[]>>) (fk => SequenceExtensions.Zip<Column, Column, string[]>(fk.SourceColumns, fk.DestinationColumns, (Func<Column, Column, string[]>) ((c1, c2) => new string[2]
      {
        c1.Name,
        c2.Name
      }))), (fk, p) => p);
    }

    /// <summary>
    /// Each pair p becomes "Left.p[0] = Right.p[1]", with both qualifiers taken from TableNameOf of
    /// the join's sides.
    /// </summary>
    private static IEnumerable<SqlExpression> BuildConditions(IEnumerable<ForeignKey> foreignKeys, JoinClause join)
    {
      return JoinExtensions.ColumnPairs(foreignKeys).Select<string[], SqlExpression>((Func<string[], SqlExpression>) (p => (SqlExpression) new BinaryExpression(ExpressionType.Equal, (SqlExpression) new ColumnReference(Enumerable.ToArray<string>(SequenceExtensions.Append<string>(join.Left.TableNameOf(), new string[1] { p[0] }))), (SqlExpression) new ColumnReference(Enumerable.ToArray<string>(SequenceExtensions.Append<string>(join.Right.TableNameOf(), new string[1] { p[1] }))))));
    }

    /// <summary>
    /// Lists the distinct tables named by columns on either side of binary comparisons in the
    /// condition, after splitting it on And and Or. The join's right table is excluded using a
    /// case-insensitive comparison, while the set itself removes duplicates with its default
    /// comparison.
    /// </summary>
    public static string[] GetLeftTables(this JoinClause join)
    {
      HashSet<string> hashSet = new HashSet<string>();
      foreach (BinaryExpression by in ExpressionExtensions2.Decomposite(join.Condition, new ExpressionType[2] { ExpressionType.And, ExpressionType.Or }).OfType<BinaryExpression>())
      {
        if (by.Left is ColumnReference left)
        {
          string ce = string.Join(".", left.ResolveTableName());
          if (!string.Equals(ce, join.Right.TableId(), StringComparison.InvariantCultureIgnoreCase) && !hashSet.Contains(ce))
            hashSet.Add(ce);
        }
        if (by.Right is ColumnReference right)
        {
          string cg = string.Join(".", right.ResolveTableName());
          if (!string.Equals(cg, join.Right.TableId(), StringComparison.InvariantCultureIgnoreCase) && !hashSet.Contains(cg))
            hashSet.Add(cg);
        }
      }
      return Enumerable.ToArray<string>((IEnumerable<string>) hashSet);
    }

    /// <summary>
    /// Holds the two tables for the foreign-key predicates used by GetValidColumnsPair; both
    /// predicates compare the tables with ==.
    /// </summary>
    private sealed class TablePairFilter
    {
      public Table left;
      public Table right;

      internal bool MatchesForward(ForeignKey x)
      {
        return x.Source == this.left && x.Destination == this.right;
      }

      internal bool MatchesReverse(ForeignKey x)
      {
        return x.Source == this.right && x.Destination == this.left;
      }
    }
  }
}
