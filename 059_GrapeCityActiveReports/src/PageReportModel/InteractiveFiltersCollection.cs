using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A strongly-typed collection of InteractiveFilter objects.
	/// </summary>
	[Serializable]
	public class InteractiveFiltersCollection : ItemCollection<InteractiveFilter>, IValidateable
	{
		/// <summary>
		/// Creates a new InteractiveFilterCollection.
		/// </summary>
		public InteractiveFiltersCollection()
		{
		}

		/// <summary>
		/// Validates this InteractiveFilterCollection.
		/// </summary>
		/// <param name="context">The validation context.</param>
		/// <returns>A collection of validationentry returned from the validation check.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
				throw new ArgumentNullException(nameof(context));

			var results = new List<ValidationEntry>();
			// Null items are skipped rather than reported.
			foreach (IValidateable item in this)
			{
				if (item != null)
				{
					var validationResult = item.Validate(context);
					results.AddRange(validationResult);
				}
			}

			return results.ToArray();
		}

		/// <summary>
		/// Determines whether this and another specified Object have the same value. 
		/// </summary>
		/// <param name="obj">Another Object to compare to.</param>
		/// <returns>True if the the two Objects have the same value, false otherwise.</returns>
		public override bool Equals(Object obj)
		{
			var other = obj as IList<InteractiveFilter>;
			if (other == null || this.Count != other.Count)
				return false;
			for (int i = 0; i < this.Count; i++)
				if (!object.Equals(this[i], other[i]))
					return false;
			return true;
		}

		/// <summary>
		/// Returns the hash code for this interactivefilter collection.
		/// </summary>
		/// <returns>An integer that is a hash code for this object.</returns>
		public override Int32 GetHashCode()
		{
			// This hash depends on order, which matches the positional comparison in Equals. A
			// null item adds 0, so the hash for [a, null] differs from the hash for [a].
			return this.Aggregate(17, (current, filter) => current * 23 + (filter?.GetHashCode() ?? 0));
		}
	}
}
