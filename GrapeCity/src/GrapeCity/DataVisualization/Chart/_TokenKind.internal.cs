/*
 * Token kinds for the expression syntax whose node kinds SyntaxTreeKind lists: literals,
 * identifiers, @, brackets, dot, comparison, arithmetic and logical operators, and the ? and : of
 * the conditional.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public enum _TokenKind
    {
        Unknow,
        /// <summary>
        /// Marks the end of the input.
        /// </summary>
        EOF,
        True,
        False,
        Null,
        NumberLiteral,
        StringLiteral,
        Identifier,
        At,
        OpenParen,
        CloseParen,
        OpenBracket,
        CloseBracket,
        Dot,
        LessThan,
        GreaterThan,
        LessThanEqual,
        GreaterThanEqual,
        EqualsEqual,
        ExclamationEqual,
        Plus,
        Minus,
        Asterisk,
        Slash,
        Percent,
        Exclamation,
        AmpersandAmpersand,
        BarBar,
        Question,
        Colon
    }
}
