using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
	/// <summary>
	/// Represents a generic attribute that describes how a text is used to
	/// request additional context information (e.g. the help topic which shall be
	/// displayed after pressing the F1 key for a specific element in the UI).
	/// </summary>
	public sealed class ContextAttribute
	{
		/// <summary>
		/// Name of the F1 keyword attribute.
		/// </summary>
		internal const string Keyword = "keyword";

		/// <summary>
		/// Name of the F1 help topic attribute.
		/// </summary>
		internal const string Topic = "topic";

		// usage
		private readonly ContextAttributeUsage usage;

		// name
		private readonly string name;

		// value
		private readonly string value;

		/// <summary>
		/// Initializes a <see cref="ContextAttribute"/>.
		/// </summary>
		public ContextAttribute(
			ContextAttribute attribute)
			: this(attribute.Usage, attribute.Name, attribute.Value)
		{
		}
        /// <summary>
        /// Initializes a <see cref="ContextAttribute"/>.
        /// </summary>
        public ContextAttribute(string value)
            : this(ContextAttributeUsage.UsageLookupF1, Keyword, value)
        {
        }

        /// <summary>
        /// Initializes a <see cref="ContextAttribute"/>.
        /// </summary>
        /// <param name="usage">In which way the attribute shall be treated.</param>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="name"/> and/or <paramref name="value"/> is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// If <paramref name="usage"/> is not a valid <see cref="ContextAttributeUsage"/>.
        /// </exception>
        public ContextAttribute(
			ContextAttributeUsage usage,
			string name,
			string value)
		{
			// Enum.IsDefined rejects values cast from integers outside the declared members, so
			// Usage is always UsageLookupF1 or UsageUserData.
			if (!Enum.IsDefined(typeof(ContextAttributeUsage), usage))
				throw new ArgumentOutOfRangeException("usage");

			// Name and value are never null once constructed, so lookups by name and comparisons
			// on Value need no null checks.
			if (name == null)
				throw new ArgumentNullException("name");

			if (value == null)
				throw new ArgumentNullException("value");

			// All three fields are readonly and set only here, so an attribute is immutable and
			// can be shared between collections.
			this.usage = usage;
			this.name = name;
			this.value = value;
		}


        /// <summary>
        /// Gets the attribute usage.
        /// </summary>
        public ContextAttributeUsage Usage
        {
            get { return this.usage; }
        }

		/// <summary>
		/// Gets the attribute name.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Gets the attribute value.
		/// </summary>
		public string Value
		{
			get { return this.value; }
		}
	}
}
