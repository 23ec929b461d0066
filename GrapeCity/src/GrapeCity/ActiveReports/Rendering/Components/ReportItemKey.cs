using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Represents the unique key for the <see cref="ReportItem"/>.
	/// </summary>
	public struct ReportItemKey : IEquatable<ReportItemKey>
	{
		/// <summary>
		/// Separator to form string keys.
		/// </summary>
		private const string Separator = "/";

		/// <summary>
		/// Creates a new instance of the <see cref="ReportItemKey"/> structure.
		/// </summary>
		/// <param name="scopeId">The scope identifier.</param>
		/// <param name="name">The report item name.</param>
		/// <param name="reportName">The report name.</param>
		public ReportItemKey(int scopeId, string name, string reportName)
		{
			// Null parts become empty strings so ToString, Equals and GetHashCode never see null.
			ReportName = reportName ?? string.Empty;
			Name = name ?? string.Empty;
			ScopeId = scopeId;
		}

		/// <summary>
		/// Default instance for null object.
		/// </summary>
		public static readonly ReportItemKey Null = new ReportItemKey(-1, null, null);

		/// <summary>
		/// Gets the report name part of the object.
		/// </summary>
		public readonly string ReportName;

		/// <summary>
		/// Gets the report item name part of the object.
		/// </summary>
		public readonly string Name;

		/// <summary>
		/// Gets the scope id part of the object.
		/// </summary>
		public readonly int ScopeId;

		/// <summary>
		/// Composes the string key for the report item.
		/// </summary>
		/// <returns>A <see cref="string"/> object.</returns>
		public override string ToString()
		{
			// Produces "report/name/scope", e.g. ReportName "R", Name "Tb1", ScopeId 5 gives
			// "R/Tb1/5", the format the string conversion parses back.
			return ReportName + Separator + Name + Separator + ScopeId;
		}

		/// <inheritdoc/>
		/// <param name="other">The <see cref="ReportItemKey"/> object to compare.</param>
		public bool Equals(ReportItemKey other)
		{
			// Name compares case-insensitively but ReportName compares exactly; the hash code
			// mirrors this by upper-casing only Name.
			return ScopeId == other.ScopeId
				&& string.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase)
				&& Equals(ReportName, other.ReportName);
		}

		/// <inheritdoc/>
		/// <param name="obj">The <see cref="object"/> to check.</param>
		public override bool Equals(object obj)
		{
			return obj is ReportItemKey && Equals((ReportItemKey)obj);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return ScopeId ^ Name.ToUpperInvariant().GetHashCode() ^ ReportName.GetHashCode();
		}

		/// <summary>
		/// Explicit conversion from string to <see cref="ReportItemKey"/>.
		/// String key must be in the same format as used by the method <see cref="ToString"/> to compose the key.
		/// </summary>
		public static explicit operator ReportItemKey(string s)
		{
			if (s == null) s = string.Empty;
			var split = s.Split(new[] { Separator }, StringSplitOptions.None);
			// A name or report name containing "/" splits into more than three parts, so such a
			// key does not round-trip and comes back as Null.
			if (split.Length != 3)
			{
				return Null;
			}
			// The scope part is parsed with the invariant culture to match how ToString writes an
			// int; any non-integer yields Null.
			if (!int.TryParse(split[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int scopeId))
			{
				return Null;
			}
			return new ReportItemKey(scopeId, split[1], split[0]);
		}
	}
}
