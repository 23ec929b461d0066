/*
 * Derives join conditions from the schema's foreign keys, and reads table identities back out of
 * join conditions. GetValidColumnsPair and BuildJoinCondition look for foreign keys in both
 * directions between two tables. For a reverse-direction key they swap the column pair or the join
 * sides, so each column stays with the table that owns it. TableNameOf and TableId name a table
 * reference by its alias or its qualified name. GetLeftTables uses TableId to collect the tables
 * that a join condition touches, other than its right table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal static class JoinExtensions
    {
        /// <summary>
        /// Return possible columns pairs for joining two tables.
        /// </summary>
        /// <param name="schema">A <see cref="Implementation.Data.SchemaModel.DataSchema"/></param>
        /// <param name="left">The left table</param>
        /// <param name="right">The right table</param>
        /// <returns>An array of columns to join <paramref name="left"/> with <paramref name="right"/>; <see langword="null"/>
        /// no columns found.</returns>
        public static string[] GetValidColumnsPair(this DataSchema schema, Table left, Table right)
        {
            var l2r = schema.ForeignKeys.Where(x => x.Source == left && x.Destination == right);
            var r2l = schema.ForeignKeys.Where(x => x.Source == right && x.Destination == left);
            // Pairs from left-to-right keys come first, and reverse pairs are swapped into [left
            // column, right column] order. FirstOrDefault keeps only one pair. For example, with a
            // key Orders.CustomerId -> Customers.Id, left Customers and right Orders: l2r is
            // empty, r2l yields ["CustomerId","Id"], and the result becomes ["Id","CustomerId"].
            return l2r.SelectColumns()
                .Concat(r2l.SelectColumns().Select(p => new[] { p[1], p[0] }))
                .FirstOrDefault();
        }

        public static SqlExpression BuildJoinCondition(this DataSchema schema, TableReference left, TableReference right)
        {
            if (schema == null)
                throw new ArgumentNullException(nameof(schema));
            if (left == null)
                throw new ArgumentNullException(nameof(left));
            if (right == null)
                throw new ArgumentNullException(nameof(right));

            var t1 = schema.GetTable(left);
            var t2 = schema.GetTable(right);

            // No condition is built when both references resolve to the same schema table, even if
            // they use different aliases.
            if (t1 == t2)
                return null;

            var l2r = schema.ForeignKeys.Where(x => x.Source == t1 && x.Destination == t2);
            var r2l = schema.ForeignKeys.Where(x => x.Source == t2 && x.Destination == t1);

            var a = GetJoinConditionsFor(l2r, new JoinClause { Left = left, Right = right });
            // For reverse keys the clause's sides are swapped, so each column is qualified by the
            // name of the reference whose table owns it.
            var b = GetJoinConditionsFor(r2l, new JoinClause { Left = right, Right = left });
            return ExpressionExtensions.And(a.Concat(b));
        }

        public static IEnumerable<string> TableNameOf(this QueryElement relation)
        {
            var t = relation as TableReference;
            if (t != null)
            {
                // An alias takes precedence, so generated conditions refer to the table the way it
                // is written in the query.
                if (!string.IsNullOrEmpty(t.Alias))
                    return new[] { t.Alias };
                return t.QualifiedName;
            }
            // Any element that is not a TableReference has no name and yields null.
            return null;
        }

        public static string TableId(this QueryElement relation)
        {
            var t = relation as TableReference;
            if (t != null)
            {
                if (!string.IsNullOrEmpty(t.Alias))
                    return t.Alias;
                // A qualified name such as ["dbo","Orders"] becomes "dbo.Orders".
                return string.Join(".", t.QualifiedName);
            }
            return null;
        }

        private static IEnumerable<string[]> SelectColumns(this IEnumerable<ForeignKey> foreignKeys)
        {
            // Source and destination columns are paired by position, giving one [source,
            // destination] name pair per column of a composite key.
            return foreignKeys.SelectMany(fk => CollectionExtensions.Zip(fk.SourceColumns, fk.DestinationColumns, (c1, c2) => new[] { c1.Name, c2.Name }), (fk, p) => p);
        }

        private static IEnumerable<SqlExpression> GetJoinConditionsFor(IEnumerable<ForeignKey> foreignKeys, JoinClause join)
        {
            // For example, the pair ["CustomerId","Id"] with Left alias "o" and Right alias "c"
            // gives the predicate o.CustomerId = c.Id.
            return foreignKeys.SelectColumns().Select(p => (SqlExpression)new BinaryExpression(ExpressionType.Equal,
                new QualifiedNameExpression(join.Left.TableNameOf().Append(new[] { p[0] }).ToArray()),
                new QualifiedNameExpression(join.Right.TableNameOf().Append(new[] { p[1] }).ToArray())));
        }

        public static string[] GetLeftTables(this JoinClause join)
        {
            var left = new HashSet<string>();
            // The condition is split at And and Or operators, and only the binary predicates that
            // result are inspected.
            foreach (var predicate in join.Condition.Decomposite(new[] { ExpressionType.And, ExpressionType.Or }).OfType<BinaryExpression>())
            {
                if (predicate.Left is QualifiedNameExpression l)
                {
                    var tbl = string.Join(".", l.ResolveTableName());
                    // A column's table counts as a left table unless its name matches the right
                    // side's TableId, compared without regard to case. A name written with an
                    // alias and the same table written by its full name are therefore treated as
                    // different tables.
                    if (!string.Equals(tbl, join.Right.TableId(), StringComparison.InvariantCultureIgnoreCase) && !left.Contains(tbl))
                        left.Add(tbl);
                }

                if (predicate.Right is QualifiedNameExpression r)
                {
                    var tbl = string.Join(".", r.ResolveTableName());
                    if (!string.Equals(tbl, join.Right.TableId(), StringComparison.InvariantCultureIgnoreCase) && !left.Contains(tbl))
                        left.Add(tbl);
                }
            }
            // The order of the returned names follows the HashSet and is not guaranteed.
            return left.ToArray();
        }
    }
}
