// Stand-in for SQL Server (see Program.cs): splits a T-SQL batch into statements. The statements
// SlpDb sends ([bracketed] names, its column types, PRIMARY KEY constraints, views) are understood
// by SQLite as they are; only N'..' literals lose their N.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
	public static class SqlText
	{
		// "SET option ON|OFF" starts a statement even without a ";" before it: SqlClient appends
		// " SET FMTONLY OFF; ..." to the command text
		private static readonly Regex SetOption = new Regex(@"\GSET\s+\w+\s+(ON|OFF)\b", RegexOptions.IgnoreCase);

		/// <summary>
		/// statements of a batch, split at ";" outside quotes, brackets and comments; N'..'
		/// literals lose their N and comments are dropped
		/// </summary>
		public static List<string> Split(string sBatch)
		{
			List<string> aStatements = new List<string>();
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while(i < sBatch.Length)
			{
				char c = sBatch[i];
				char cNext = i + 1 < sBatch.Length ? sBatch[i + 1] : '\0';
				if(c == '\'' || c == '"' || c == '[')
				{
					char cEnd = c == '[' ? ']' : c;
					int nEnd = i + 1;
					while(nEnd < sBatch.Length)
					{
						if(sBatch[nEnd] == cEnd)
						{
							// a doubled closing character stands for itself
							if(nEnd + 1 < sBatch.Length && sBatch[nEnd + 1] == cEnd)
							{
								nEnd += 2;
								continue;
							}
							break;
						}
						nEnd++;
					}
					nEnd = System.Math.Min(nEnd, sBatch.Length - 1);
					sb.Append(sBatch, i, nEnd - i + 1);
					i = nEnd + 1;
				}
				else if((c == 'N' || c == 'n') && cNext == '\'' && (i == 0 || !IsWordChar(sBatch[i - 1])))
				{
					i++;
				}
				else if(c == '-' && cNext == '-')
				{
					while(i < sBatch.Length && sBatch[i] != '\n')
					{
						i++;
					}
					sb.Append(' ');
				}
				else if(c == '/' && cNext == '*')
				{
					int nEnd = sBatch.IndexOf("*/", i + 2);
					i = nEnd < 0 ? sBatch.Length : nEnd + 2;
					sb.Append(' ');
				}
				else if(c == ';' || (char.ToUpperInvariant(c) == 'S' && (i == 0 || !IsWordChar(sBatch[i - 1])) && SetOption.Match(sBatch, i).Success))
				{
					Add(aStatements, sb);
					if(c == ';')
					{
						i++;
					}
					else
					{
						sb.Append(c);
						i++;
					}
				}
				else
				{
					sb.Append(c);
					i++;
				}
			}
			Add(aStatements, sb);
			return aStatements;
		}

		private static void Add(List<string> aStatements, StringBuilder sb)
		{
			string s = sb.ToString().Trim();
			if(s.Length > 0)
			{
				aStatements.Add(s);
			}
			sb.Length = 0;
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
		}

		/// <summary>
		/// first word of a statement, upper case
		/// </summary>
		public static string Keyword(string sStatement, int nWord = 0)
		{
			string[] aWords = sStatement.Split(new char[] {' ', '\t', '\r', '\n', '('}, System.StringSplitOptions.RemoveEmptyEntries);
			return nWord < aWords.Length ? aWords[nWord].ToUpperInvariant() : "";
		}

		/// <summary>
		/// a name as written after CREATE DATABASE or USE: [x], "x" or x
		/// </summary>
		public static string Name(string sText)
		{
			sText = sText.Trim();
			if(sText.StartsWith("[") && sText.EndsWith("]"))
			{
				return sText.Substring(1, sText.Length - 2).Replace("]]", "]");
			}
			if(sText.StartsWith("\"") && sText.EndsWith("\""))
			{
				return sText.Substring(1, sText.Length - 2).Replace("\"\"", "\"");
			}
			return sText;
		}
	}
}
