namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Each member names one expression shape; the operand names e1, e2 and e3 in the member
    /// comments mark the sub-expressions in order.
    /// </summary>
    public enum SyntaxTreeKind
    {
        /// <summary>
        /// e1 + e2.
        /// </summary>
        Add,
        /// <summary>
        /// e1 - e2.
        /// </summary>
        Subtract,
        /// <summary>
        /// e1 * e2.
        /// </summary>
        Multiply,
        /// <summary>
        /// e1 / e2.
        /// </summary>
        Divide,
        /// <summary>
        /// e1 % e2.
        /// </summary>
        Modulo,
        /// <summary>
        /// e1 ? e2 : e3.
        /// </summary>
        Conditional,
        /// <summary>
        /// e1 &gt; e2.
        /// </summary>
        GreaterThan,
        /// <summary>
        /// e1 &gt;= e2.
        /// </summary>
        GreaterThanOrEqual,
        /// <summary>
        /// e1 &lt; e2.
        /// </summary>
        LessThan,
        /// <summary>
        /// e1 &lt;= e2.
        /// </summary>
        LessThanOrEqual,
        /// <summary>
        /// e1 == e2.
        /// </summary>
        Equal,
        /// <summary>
        /// e1 != e2.
        /// </summary>
        NotEqual,
        /// <summary>
        /// e1 &amp;&amp; e2.
        /// </summary>
        AndAlso,
        /// <summary>
        /// e1 || e2.
        /// </summary>
        OrElse,
        /// <summary>
        /// -e1.
        /// </summary>
        Negate,
        /// <summary>
        /// +e1.
        /// </summary>
        UnaryPlus,
        /// <summary>
        /// !e1.
        /// </summary>
        Not,
        /// <summary>
        /// true.
        /// </summary>
        True,
        /// <summary>
        /// false.
        /// </summary>
        False,
        /// <summary>
        /// null.
        /// </summary>
        Null,
        /// <summary>
        /// A number.
        /// </summary>
        Number,
        /// <summary>
        /// A string.
        /// </summary>
        String,
        /// <summary>
        /// @e1.
        /// </summary>
        At,
        /// <summary>
        /// e1[e2].
        /// </summary>
        ElementAccess,
        /// <summary>
        /// e1.e2.
        /// </summary>
        PropertyAccess,
        /// <summary>
        /// (e1).
        /// </summary>
        Parens,
        /// <summary>
        /// A simple identifier.
        /// </summary>
        Identifier,

        /// <summary>
        /// IsTrue and IsFalse carry fixed values 83 and 84 while every other member takes its value
        /// from its position, so inserting a member above them shifts the others but not these two.
        /// </summary>
        IsTrue = 83,
        IsFalse = 84,

    }
}
