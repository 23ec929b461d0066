namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	internal static class UrlEncoder
	{
		/// <summary>
		/// Matches a lone '%' not followed by two hex digits, any character outside printable ASCII
		/// 0x21-0x7E (which includes space), and characters that are unsafe in URLs. Valid %XX
		/// escapes are left as they are.
		/// </summary>
		private static readonly Regex UnsafeUrlCharacters = new Regex(@"%(?![0-9A-Fa-f]{2})|[^\x21-\x7E]|[""{}\[\]\\^`|<>]", RegexOptions.Compiled);

		public static string TryEncodeUrl(string link)
		{
			if (string.IsNullOrEmpty(link))
				return link;

			// https://docs.microsoft.com/en-us/dotnet/api/system.uri.iswellformeduristring
			// Under the .NET Framework 4.5 and later versions, the IsWellFormedUriString(String, UriKind) method treats backslashes (\) as invalid rather than converting them to forward slashes (/).
			// As a result, in versions of the .NET Framework earlier than .NET Framework 4.5, there are cases where this method round-trips in the default installation but does not round-trip if the application is explicitly configured to use the 4.5 runtime.
			// see https://docs.microsoft.com/en-us/dotnet/api/system.uri.iswellformeduristring#remarks
			var shouldEncode = !IsWellFormedUriString(link);
			if (!shouldEncode)
				return link;

			// Null means the link could not be parsed as a Uri or was already escaped; the link is
			// then returned unchanged.
			var unescapedUrl = GetDecodedUrl(link);
			if (unescapedUrl == null)
				return link;

			var escapedUrl = UnsafeUrlCharacters.Replace(unescapedUrl, EncodeRegMatch);
			return escapedUrl;

			// return original string for well formed links
			bool IsWellFormedUriString(string value) => Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute);

			string GetDecodedUrl(string relativeOrAbsoluteUrl)
			{
				if (!Uri.TryCreate(relativeOrAbsoluteUrl, UriKind.RelativeOrAbsolute, out var uri) || uri.UserEscaped)
					// dont try to encode strings wich can't be converted to Uri or were already escaped
					return null;

				// Uri.ToString() is needed to DE-ESCAPE ONLY allowed ESCAPED SYMBOLS. such as LF
				return uri.ToString();
			}

			string EncodeRegMatch(Match m)
			{
				// Encode unsafe url characters:
				// Exclude %XX sequences from encoding, but make sure that only the %XX form is valid

				var val = m.Value;
				var bytes = Encoding.UTF8.GetBytes(val);
				// Each UTF-8 byte becomes three characters, for example 'é' is the bytes C3 A9,
				// which become "%C3%A9".
				var sb = new StringBuilder(bytes.Length * 3);

				foreach (var b in bytes)
					// see RFC 2396 escaped symbols: https://tools.ietf.org/html/rfc2396#section-2.4
					sb.Append('%').Append(b.ToString("X2"));

				return sb.ToString();
			}
		}
	}
}
