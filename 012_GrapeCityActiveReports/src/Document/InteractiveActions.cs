using System;
using System.ComponentModel;
using System.Text;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Describes the user actions performed on a report.
	/// </summary>
	[Serializable]
	public struct InteractiveActions
	{
		/// <summary>
		/// Indicates all the items that were clicked to get to this page.
		/// </summary>
		public ActionKey[] ClickHistory { get; set; }
	}

	/// <summary>
	/// Identifies a user action related to one particular report element.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ActionKey.ActionKeyConverter))]
	public struct ActionKey : IEquatable<ActionKey>
	{
		/// <summary>
		/// ToString writes the item key, this separator, the lowercase kind and, when data exists,
		/// the data separator and the data. The parser splits on the last '?' and on the last "/"
		/// before it, so an item key or the data may contain "/".
		/// </summary>
		private const string Separator = "/";
		/// <summary>
		/// Action data must not contain this character, because the parser takes everything after
		/// the last '?' as data.
		/// </summary>
		private const char DataSeparator = '?';

		/// <summary>
		/// Defines a <see langword="null"/> action.
		/// </summary>
		public static readonly ActionKey Null = new ActionKey(string.Empty, ActionKind.None, default);

		/// <summary>
		/// Constructs a new action key.
		/// </summary>
		/// <param name="itemKey"></param>
		/// <param name="kind"></param>
		/// <param name="data"></param>
		public ActionKey(string itemKey, ActionKind kind, string data = default)
		{
			// No argument is validated, so the item key and the data may be null.
			ItemKey = itemKey;
			Kind = kind;
			ActionData = data;
		}

		/// <summary>
		/// Identifies the item on which the action is applied.
		/// </summary>
		public string ItemKey { get; }

		/// <summary>
		/// Describes kind of user action.
		/// </summary>
		public ActionKind Kind { get; }

		/// <summary>
		/// Data associated with the action, if any.
		/// </summary>
		public string ActionData { get; }

		/// <summary>
		/// Compares two values for equality.
		/// </summary>
		/// <param name="other"></param>
		public bool Equals(ActionKey other) =>
			Kind == other.Kind &&
			string.Equals(ItemKey, other.ItemKey, StringComparison.Ordinal) &&
			string.Equals(ActionData, other.ActionData, StringComparison.Ordinal);

		/// <summary>
		/// Compares two values for equality.
		/// </summary>
		/// <param name="other"></param>
		public override bool Equals(object other) =>
			other is ActionKey otherAK && Equals(otherAK);

		/// <summary>
		/// Determines the hash code.
		/// </summary>
		public override int GetHashCode()
		{
			// Equal keys always get equal hashes. ActionData is left out of the hash, so keys that
			// differ only in data collide but stay unequal.
			return (int)Kind ^
				(ItemKey?.GetHashCode() ?? 0);
		}

		/// <summary>
		/// Converts the value of this object to a <see cref="string"/>.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append(ItemKey);
			sb.Append(Separator);
			sb.Append(Kind.ToString().ToLowerInvariant());
			// Null data writes no '?', so parsing it back gives null. Empty data writes a trailing
			// '?', so parsing it back gives an empty string.
			if (ActionData != null)
			{
				sb.Append(DataSeparator);
				sb.Append(ActionData);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts string to an action key. The opposite to <see cref="ToString"/>.
		/// </summary>
		/// <param name="s">String in ActionKey.ToString() format.</param>
		/// <returns></returns>
		public static explicit operator ActionKey(string s)
		{
			// A null or empty string, or one without "/" before the data separator, gives Null.
			// Otherwise parsing never throws.
			if (string.IsNullOrEmpty(s))
				return Null;
			// This takes the last '?' as the data separator, so item keys must not contain '?'.
			int dataPos = s.LastIndexOf(DataSeparator);
			int kindPos = dataPos < 0 ?
				s.LastIndexOf(Separator, StringComparison.Ordinal) :
				s.LastIndexOf(Separator, dataPos, StringComparison.Ordinal);
			if (kindPos < 0)
				return Null;
			string data = dataPos < 0 ? null : s.Substring(dataPos + 1);
			int idPos = kindPos + 1;
			// Example: "a/b/expand?x" gives kindPos 3 and dataPos 10, so kind is "expand" (start
			// 4, length 6), key is "a/b" and data is "x".
			int kindLen = dataPos < 0 ? s.Length - idPos : dataPos - idPos;
			var kindStr = s.Substring(idPos, kindLen);
			// An unknown kind name parses to ActionKind.None instead of throwing, so bad text
			// still yields a key.
			var kind = Enum.TryParse(kindStr, ignoreCase: true, out ActionKind parsedKind) ? 
				parsedKind :
				ActionKind.None;
			var key = s.Substring(0, kindPos);
			return new ActionKey(key, kind, data);
		}

		/// <summary>Compares left for equality to right.</summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		public static bool operator ==(ActionKey left, ActionKey right) =>
			left.Equals(right);

		/// <summary>Compares left for inequality to right.</summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		public static bool operator !=(ActionKey left, ActionKey right) =>
			!left.Equals(right);

		/// <summary>
		/// Lets component-model APIs convert between an ActionKey and the text form used by
		/// ToString and the explicit string operator.
		/// </summary>
		internal sealed class ActionKeyConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
				sourceType == typeof(string);

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				if (value is string s)
					return (ActionKey)s;
				// Any value that is not a string falls through to the base converter.
				return base.ConvertFrom(context, culture, value);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(string))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if (value is ActionKey ak)
				{
					if (destinationType == typeof(string))
						return ak.ToString();
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
