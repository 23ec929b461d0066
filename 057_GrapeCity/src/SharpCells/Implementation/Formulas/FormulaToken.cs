using System.Collections.Specialized;

namespace GrapeCity.SharpCells.Implementation.Formulas
{
    /// <summary>
    /// One token of a parsed BIFF8 formula. Written from its callers (the formula serializer): the
    /// token keeps its id and the whitespace that stood before and after it in the formula text;
    /// the serializer writes that whitespace back as space attributes.
    /// </summary>
    internal class FormulaToken
    {
        private readonly StringCollection preWhitespaces = new StringCollection();
        private readonly StringCollection postWhitespaces = new StringCollection();

        public FormulaToken(FormulaTokenId id)
        {
            Id = id;
        }

        public FormulaTokenId Id { get; set; }

        /// <summary>Whitespace runs (spaces or line breaks) before the token, in order.</summary>
        public StringCollection PreWhitespaces
        {
            get { return preWhitespaces; }
        }

        /// <summary>Whitespace runs after the token, in order.</summary>
        public StringCollection PostWhitespaces
        {
            get { return postWhitespaces; }
        }

        /// <summary>All whitespace before the token as one string.</summary>
        public string PreString
        {
            get { return Join(preWhitespaces); }
        }

        /// <summary>All whitespace after the token as one string.</summary>
        public string PostString
        {
            get { return Join(postWhitespaces); }
        }

        private static string Join(StringCollection parts)
        {
            string[] items = new string[parts.Count];
            parts.CopyTo(items, 0);
            return string.Concat(items);
        }
    }
}
