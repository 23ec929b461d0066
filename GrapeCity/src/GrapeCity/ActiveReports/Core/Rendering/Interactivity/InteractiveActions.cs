using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Interactivity
{
    [Serializable]
    public struct InteractiveActions
    {
        /// <summary>
        /// Mouse click history (optional).
        /// </summary>
        public ActionKey[] ClickHistory { get; set; }
    }
    
    /// <summary>
    /// The key value to represent the element acted on.
    /// </summary>
    [Serializable, TypeConverter(typeof(ActionKey.ActionKeyConverter))]
    public struct ActionKey : IEquatable<ActionKey>
    {
        /// <summary>
        /// The serialized form is "itemKey/kind" or "itemKey/kind?data"; parsing splits on the first
        /// '?' and the last '/' before it.
        /// </summary>
        private const string Separator = "/";

        /// <summary>
        /// Report item associated with action.
        /// </summary>
        internal readonly ReportItemKey ItemKey;

        /// <summary>
        /// Kind of action associated with action.
        /// </summary>
        public readonly ActionKind Kind;
        
        /// <summary>
        /// Addition action data associated with action.
        /// </summary>
        internal readonly string ActionData;
        
        internal ActionKey(ReportItemKey itemKey, ActionKind kind, String actionData = null)
        {
            Kind = kind;
            ItemKey = itemKey;
            ActionData = actionData;
        }

        /// <summary>
        /// Determines whether the <see cref="ActionKey"/> is equal
        /// to the specified <see cref="ActionKey"/>.
        /// </summary>
        /// <param name="other"/>.
        public bool Equals(ActionKey other) => Kind == other.Kind
                                               && Equals(ItemKey, other.ItemKey)
                                               && Equals(ActionData, other.ActionData);

        /// <summary>
        /// Indicates whether this ActionKey is equal 
        /// to another ActionKey.
        /// </summary>
        public override bool Equals(object other) => other is ActionKey otherKey && Equals(otherKey);

        /// <summary>
        /// Returns a hash code for the ActionKey 
        /// </summary>
        public override int GetHashCode() => unchecked((int)Kind ^ (ItemKey.GetHashCode()));

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(ItemKey);
            sb.Append(Separator);
            // The kind is written in lower case; parsing ignores case, so the text round-trips.
            sb.Append(Kind.ToString().ToLowerInvariant());

            if (ActionData != null)
            {
                sb.Append('?');
                sb.Append(ActionData);
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// Converts the serialized form of <see cref="ActionKey"/> back into its instance form.
        /// </summary>
        public static explicit operator ActionKey(string s)
        {
            // Null and empty text both map to the Null key, not to an exception.
            if (string.IsNullOrEmpty(s))
                return Null;

            // Data starts at the first '?', so '?' and '/' inside ActionData stay part of the
            // data.
            var questionMarkPos = s.IndexOf('?');
            // The last separator before the data is used so an item key that itself contains '/' stays whole, e.g.
            // "a/b/click" gives item "a/b" and kind "click".
            var i = s.LastIndexOf(Separator, questionMarkPos < 0 ? s.Length - 1 : questionMarkPos, StringComparison.Ordinal);

            string actionData = null;
            string actionKindStr;
            if (questionMarkPos < 0)
            {
                actionKindStr = s.Substring(i + 1);
            }
            else
            {
                actionData = s.Substring(questionMarkPos + 1);
                actionKindStr = s.Substring(i + 1, questionMarkPos - i - 1);
            }
            
            // Throws if the kind text is not an ActionKind name.
            var actionKind = (ActionKind)Enum.Parse(typeof(ActionKind), actionKindStr, true);
            return new ActionKey((ReportItemKey)s.Substring(0, i), actionKind, actionData);
        }
        
        /// <summary>
        /// Null keys.
        /// </summary>
        public static readonly ActionKey Null = new ActionKey( ReportItemKey.Null, ActionKind.None);

        /// <summary>
        /// Provide mapping from <see cref="ActionKey"/> type to <see cref="System.String"/>.
        /// </summary>
        internal sealed class ActionKeyConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
                sourceType == typeof(string);

            /// <summary>
            /// A null value goes through the string operator and comes back as ActionKey.Null.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
                value == null || value is string ? (ActionKey)(string)value : base.ConvertFrom(context, culture, value);

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
                destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
                value != null && destinationType == typeof(string) ? ((ActionKey)value).ToString() : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
