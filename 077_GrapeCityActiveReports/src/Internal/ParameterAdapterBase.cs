/*
 * Base for adapters that put report parameters on a command. SetParameters clears the command's
 * parameters and adds a DbParameter for each value. When the adapter supports it, an object[]
 * value instead replaces the parameter's name in the command text with a literal list. Subclasses
 * shape the name pattern and the literal text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;

namespace GrapeCity.ActiveReports.Internal
{
	internal abstract class ParameterAdapterBase : IDbConnectionAdapter, IDbCommandParametersAdapter
	{
		/// <summary>
		/// Maximum number of replacements per multi-value parameter. The default of -1 makes
		/// Regex.Replace replace every match.
		/// </summary>
		private readonly int _countToReplace;
		protected ParameterAdapterBase(int a = -1)
		{
			this._countToReplace = a;
		}
		public virtual bool IsCredentialsSupported => false;
		public virtual void SetCredentials(DbConnection a, LoginPasswordCredentials b)
		{
			throw new NotSupportedException();
		}
		public virtual bool IsSetConnectionStringSupported => false;
		public virtual void SetConnectionString(DbConnection a, string b, DbConnectionAdapterContext c)
		{
			throw new NotSupportedException();
		}
		public virtual bool IsSetMultiValueParameterSupported => true;
		public void SetMultiValueParameter(DbCommand a, string b, object[] c)
		{
			var d = c.Length == 0 ? EmptyMultivalueParameterValueToString() : MultivalueParameterValueToString(c);
			var e = new Regex(CreateParameterNamePattern(b), RegexOptions.IgnoreCase);
			// Matching ignores case, so @country in the text matches the parameter @Country.
			a.CommandText = e.Replace(a.CommandText, d, _countToReplace);
		}
		protected virtual string CreateParameterNamePattern(string a)
		{
			var b = new StringBuilder("(");
			// Word runs that start with a letter or digit get \b anchors; other runs are kept
			// escaped as they are. @Country splits into @ and Country, giving (@\bCountry\b).
			foreach (string d in DisectString(a))
			{
				if (char.IsLetterOrDigit(d, 0))
				{
					b.Append("\\b");
					b.Append(d);
					b.Append("\\b");
				}
				else
				{
					b.Append(d);
				}
			}
			b.Append(")");
			return b.ToString();
		}
		private static ICollection DisectString(string a)
		{
			var b = new ArrayList();
			var c = NextNonCharacterIndex(a, 0);
			var d = NextCharacterIndex(a, 0);
			while (a.Length > 0)
			{
				// For a non-empty string one of the two indexes is 0, since the first character is
				// either a word or non-word character. The larger index is therefore the length of
				// the leading run.
				var e = Math.Max(c, d);
				if (e >= a.Length)
				{
					b.Add(Regex.Escape(a));
					break;
				}
				b.Add(Regex.Escape(a.Substring(0, e)));
				a = a.Remove(0, e);
				c = NextNonCharacterIndex(a, 0);
				d = NextCharacterIndex(a, 0);
			}
			return b;
		}
		private static int NextNonCharacterIndex(string a, int b)
		{
			for (var c = b; c < a.Length; c++)
			{
				if (!char.IsLetterOrDigit(a, c) && a[c] != '_')
				{
					return c;
				}
			}
			return a.Length;
		}
		private static int NextCharacterIndex(string a, int b)
		{
			for (var c = b; c < a.Length; c++)
			{
				if (char.IsLetterOrDigit(a, c) || a[c] == '_')
				{
					return c;
				}
			}
			return a.Length;
		}
		protected virtual string EmptyMultivalueParameterValueToString()
		{
			return "(NULL)";
		}
		public virtual void SetParameters(DbCommand a, IReadOnlyList<CommandParameter> b)
		{
			// A NotSupportedException ends the loop silently, leaving parameters already processed
			// on the command.
			try
			{
				a.Parameters.Clear();
				foreach (var d in b)
				{
					if (d.Value is object[] e && IsSetMultiValueParameterSupported)
					{
						SetMultiValueParameter(a, d.Name, e);
					}
					else
					{
						var f = a.CreateParameter();
						f.ParameterName = d.Name;
						f.Value = d.Value ?? DBNull.Value;
						a.Parameters.Add(f);
					}
				}
			}
			catch (NotSupportedException)
			{
			}
		}
		protected abstract string MultivalueParameterValueToString(object[] a);
	}
}
