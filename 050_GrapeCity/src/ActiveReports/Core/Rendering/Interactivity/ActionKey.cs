using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Interactivity
{
    /// <summary>Stores the actions applied to the report document. </summary>
    [Obsolete("This is not used anywhere, and should be removed")]
    [Serializable]
    public struct InteractiveActions
    {
        /// <summary>
        /// Gets or sets an array containing the actions recorded during navigation such as hyperlink and toggle.
        /// </summary>
        public ActionKey[] ClickHistory
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds information about single action performed on the report.
    /// Used to identify the report item that was clicked.
    /// </summary>
    [TypeConverterAttribute(typeof(ActionKeyConverter))]
    [Serializable]
    public struct ActionKey : IEquatable<ActionKey>
    {
        /// <summary>
        /// Lets designers and serializers round-trip a key through its string form. A null string
        /// converts to ActionKey.Null.
        /// </summary>
        internal sealed class ActionKeyConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return (sourceType == typeof(string));
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value == null || value is string)
                    return (ActionKey)(string)value;

                return base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(string))
                    return true;

                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (value != null && destinationType == typeof(string))
                    return ((ActionKey)value).ToString();

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        private const string Separator = "/";

        /// <summary>A special value that represents no action.</summary>
        public static readonly ActionKey Null = new ActionKey(ReportItemKey.Null, ActionKind.None, null);

        internal readonly ReportItemKey ItemKey;

        /// <summary>
        /// The kind of the performed action.
        /// </summary>
        public readonly ActionKind Kind;

        internal readonly string ActionData;

        internal ActionKey(ReportItemKey itemKey, ActionKind kind, string data = null)
        {
            Kind = kind;
            ItemKey = itemKey;
            ActionData = data;
        }

        /// <summary>
        /// ItemKey and ActionData are compared with object.Equals, so two null data values are
        /// equal.
        /// </summary>
        public bool Equals(ActionKey other) => Kind == other.Kind && Equals(ItemKey, other.ItemKey) && Equals(ActionData, other.ActionData);

        public override bool Equals(object other)
        {
            if (!(other is ActionKey))
                return false;
            var key = (ActionKey)other;
            return Equals(key);
        }

        /// <summary>
        /// ActionData is left out of the hash, so keys that differ only in data share a hash. This
        /// is still consistent with Equals.
        /// </summary>
        public override int GetHashCode() => (int)Kind ^ ItemKey.GetHashCode();

        /// <summary>
        /// Format is "itemKey/kind" with the kind in lower case, plus "?data" when data is present.
        /// Null data writes no "?", while empty data writes a trailing "?", so each parses back to
        /// what it was.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append(ItemKey);
            sb.Append(Separator);
            sb.Append(Kind.ToString().ToLowerInvariant());

            if (ActionData != null)
            {
                sb.Append("?");
                sb.Append(ActionData);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Implements cast from string operator and converts specified string
        /// to an action key.
        /// </summary>
        /// <param name="s">The string action key e.g. 1.5.d/hyperlink to convert.</param>
        public static explicit operator ActionKey(string s)
        {
            if (string.IsNullOrEmpty(s))
                return Null;

            // The first "?" starts the data and the last "/" before it ends the item key. For
            // "1.5.d/hyperlink?abc": i = 5, d = 15, kind = Substring(6, 9) = "hyperlink", data =
            // "abc".
            var d = s.IndexOf('?');
            var i = d < 0 ? s.LastIndexOf(Separator, StringComparison.Ordinal) : s.LastIndexOf(Separator, d, StringComparison.Ordinal);

            var data = d < 0 ? null : s.Substring(d + 1);
            var kind = d < 0 ? s.Substring(i + 1) : s.Substring(i + 1, d - i - 1);

            // Case is ignored so the lower-case kind written by ToString parses back to the enum
            // value.
            var actionKind = (ActionKind)Enum.Parse(typeof(ActionKind), kind, true);
            return new ActionKey((ReportItemKey)s.Substring(0, i), actionKind, data);
        }
    }
}
