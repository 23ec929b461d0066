/*
 * Lists the kinds of expression node: null tests, logical and unary operators, set membership,
 * arithmetic, comparison, pattern matching and ranges, plus leaf or structural forms such as
 * functions, literals, qualified names, parameters, tuples and wildcards.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    internal enum ExpressionType
    {
        IsNull,
        IsNotNull,
        Not,
        UnaryMinus,
        And,
        Or,
        In,
        NotIn,
        Plus, Minus, Multiple, Divide, Remainder,
        Equal, NotEqual, GreaterThan, LessThan, LessThanOrEqual, GreaterThanOrEqual,
        Like, NotLike,
        Between, NotBetween,
        Function, Literal, QualifiedName, Parameter, Tuple, Wildcard, RemainderLiteral
    }
}
