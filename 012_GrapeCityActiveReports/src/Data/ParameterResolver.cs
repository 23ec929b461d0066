using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Report parameter placeholders ("&lt;%name%&gt;") in a data source's connection string and query.
	/// </summary>
	internal static class ParameterResolver
	{
		private static readonly Regex Placeholder = new Regex(@"(?:\<%).*?(?:\%>)", RegexOptions.Compiled);

		/// <summary>
		/// The placeholders found in the strings, each once, in the order they first appear.
		/// </summary>
		public static HashSet<string> Get(IEnumerable<string> strings)
		{
			var parameters = new HashSet<string>();
			foreach (var str in strings.Where(s => !string.IsNullOrEmpty(s)))
				foreach (Match match in Placeholder.Matches(str))
					parameters.Add(match.Value);
			return parameters;
		}

		/// <summary>
		/// Each placeholder is passed whole to <paramref name="getValue"/>; a null result leaves it in
		/// the string unchanged.
		/// </summary>
		public static string Apply(string str, IEnumerable<string> parameters, Func<string, string> getValue)
		{
			if (getValue == null || string.IsNullOrEmpty(str))
				return str;
			foreach (var parameter in parameters)
			{
				var value = getValue(parameter);
				if (value != null)
					str = str.Replace(parameter, value);
			}
			return str;
		}
	}
}
