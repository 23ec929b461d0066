using System;

namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// Identifies any dataset-based filter (named or unnamed) unambiguously.
	/// </summary>
	public readonly struct FilterId
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterId"/> structure with the specified scope id and a filter index.
		/// </summary>
		/// <param name="scopeId"></param>
		/// <param name="filterIndex"></param>
		public FilterId(string scopeId, int filterIndex)
		{
			// No validation is done here. A null ScopeId makes GetHashCode throw.
			ScopeId = scopeId;
			FilterIndex = filterIndex;
		}

		/// <summary>
		/// Gets the scope id.
		/// </summary>
		public string ScopeId { get; }

		/// <summary>
		/// Gets the filter index.
		/// </summary>
		public int FilterIndex { get; }

		/// <summary>
		/// Reports whether all fields of this FilterId are equal to corresponding fields of <paramref name="obj"/>.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Ordinal string equality together with index equality, so ids built from the same
			// scope path and index always match.
			return obj is FilterId that && ScopeId == that.ScopeId && FilterIndex == that.FilterIndex;
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			return ScopeId.GetHashCode() ^ FilterIndex;
		}

		/// <inheritdoc/>
		public static implicit operator string(FilterId id)
		{
			// Example: scope "a" with index -1 gives "a:-1". The negative sign survives a round
			// trip through the parser below.
			return string.Format("{0}:{1}", id.ScopeId, id.FilterIndex);
		}

		/// <inheritdoc/>
		public static implicit operator FilterId(string id)
		{
			// The id must contain exactly one ':'. A scope path that contains ':' cannot be parsed
			// back and throws a FormatException. A null id throws a NullReferenceException.
			var idPair = id.Split(':');
			if (idPair.Length != 2 || !int.TryParse(idPair[1], out var idNum))
				throw new FormatException("Invalid FilterId format: " + id);
			return new FilterId(idPair[0], idNum);
		}
	}
}
