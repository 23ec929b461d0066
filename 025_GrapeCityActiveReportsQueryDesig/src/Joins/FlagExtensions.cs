/*
 * Small helpers around the Irony parser types: bit-flag tests for its enums, an immutable parser
 * message with location ordering, text constants, and named collection types. StringSet and
 * StringList render themselves by passing their contents to TextHelper.JoinStrings, and CharSet
 * can store characters in both cases so that plain lookups ignore case.
 */
using Irony;
using Irony.Parsing;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal static class FlagExtensions
    {
        /// <summary>
        /// True when any bit of flag is present in flags, so passing a combined mask returns true
        /// if even one of its bits is set, not only when all of them are.
        /// </summary>
        public static bool IsSet(this TermFlags flags, TermFlags flag)
        {
            return ((flags & flag) != 0);
        }
        public static bool IsSet(this LanguageFlags flags, LanguageFlags flag)
        {
            return ((flags & flag) != 0);
        }
        public static bool IsSet(this ParseOptions options, ParseOptions option)
        {
            return ((options & option) != 0);
        }
        public static bool IsSet(this TermListOptions options, TermListOptions option)
        {
            return ((options & option) != 0);
        }
        public static bool IsSet(this ProductionFlags flags, ProductionFlags flag)
        {
            return ((flags & flag) != 0);
        }
    } //ext class
    internal class ParserMessage
    {
        /// <summary>
        /// All fields are readonly and set once in the constructor, so a message cannot change
        /// after it is created.
        /// </summary>
        public readonly ErrorLevel Level;
        public readonly ParserState ParserState;
        public readonly SourceLocation Location;
        public readonly string Message;
        public ParserMessage(ErrorLevel level, SourceLocation location, string message, ParserState parserState)
        {
            Level = level;
            Location = location;
            Message = message;
            this.ParserState = parserState;
        }
        public override string ToString()
        {
            return this.Message;
        }
    }
    internal class ParserMessageList : System.Collections.Generic.List<ParserMessage>
    {
        /// <summary>
        /// Fits Comparison&lt;ParserMessage&gt;, so a list can be sorted by source position with
        /// Sort(ByLocation).
        /// </summary>
        public static int ByLocation(ParserMessage x, ParserMessage y)
        {
            return SourceLocation.Compare(x.Location, y.Location);
        }
    }
    internal static class TextHelper
    {
        public const string AllLatinLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        public const string DecimalDigits = "1234567890";
        public const string OctalDigits = "12345670";
        public const string HexDigits = DecimalDigits + "aAbBcCdDeEfF";
        public const string BinaryDigits = "01";
        public static string JoinStrings(string separator, System.Collections.Generic.IEnumerable<string> values)
        {
            // Copies the sequence into a list and then an array before joining; an empty sequence
            // gives an empty string, and the output follows the sequence's enumeration order.
            StringList list = new StringList();
            list.AddRange(values);
            string[] array = new string[list.Count];
            list.CopyTo(array, 0);
            return string.Join(separator, array);
        }
    }
    internal class StringMap : System.Collections.Generic.Dictionary<string, string>
    {
    }
    internal class CharList : System.Collections.Generic.List<char>
    {
    }
    internal class CharSet : System.Collections.Generic.HashSet<char>
    {
        private bool caseSensitive;
        public CharSet()
            : this(true)
        {
        }
        public CharSet(bool caseSensitive)
        {
            this.caseSensitive = caseSensitive;
        }
        /// <summary>
        /// Hides rather than overrides HashSet.Add, so this logic runs only when called through a
        /// CharSet reference; in case-insensitive mode either input stores both 'a' and 'A',
        /// letting Contains match either case.
        /// </summary>
        public new void Add(char c)
        {
            if (caseSensitive)
            {
                base.Add(c);
                return;
            }
            base.Add(char.ToLowerInvariant(c));
            base.Add(char.ToUpperInvariant(c));
        }
    }
    internal class TypeList : System.Collections.Generic.List<System.Type>
    {
        public TypeList()
        {
        }
        public TypeList(params System.Type[] types)
            : base(types)
        {
        }
    }
    internal class StringSet : System.Collections.Generic.HashSet<string>
    {
        public StringSet()
            : base()
        {
        }
        public StringSet(System.StringComparer comparer)
            : base(comparer)
        {
        }
        public override string ToString()
        {
            return this.ToString(" ");
        }
        /// <summary>
        /// Goes through UnionWith, so duplicates are skipped under the set's comparer.
        /// </summary>
        public void AddRange(params string[] items)
        {
            UnionWith(items);
        }
        public string ToString(string separator)
        {
            return TextHelper.JoinStrings(separator, this);
        }
    }
    internal class StringList : System.Collections.Generic.List<string>
    {
        public StringList()
        {
        }
        public StringList(params string[] items)
        {
            AddRange(items);
        }
        public override string ToString()
        {
            return this.ToString(" ");
        }
        public string ToString(string separator)
        {
            return TextHelper.JoinStrings(separator, this);
        }
        /// <summary>
        /// Orders longer strings first: ("abc", "ab") gives -1, equal strings give 0, and any other
        /// pair, such as ("ab", "abc") or ("ab", "cd"), gives 1. If either argument is null the
        /// length check throws, the catch swallows the exception, and the equality test decides.
        /// </summary>
        public static int LongerFirst(string x, string y)
        {
            try
            {
                if (x.Length > y.Length)
                    return -1;
            }
            catch
            {
            }
            if (x == y)
                return 0;
            return 1;
        }
    }
}
