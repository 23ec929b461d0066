namespace GrapeCity.ActiveReports.Layout
{
	/// <summary>
	/// Carries result and status of reading PageInfo related data.
	/// </summary>
	public struct PageInfoResult
	{
		/// <summary>
		/// HasValue is stored apart from Status, so a result can carry a Valid status and still not
		/// count as valid until HasValue is true.
		/// </summary>
		public PageInfoResult(object value, PageInfoStatus status, bool hasValue) : this()
		{
			// Value may be null even when HasValue is true, so callers should test ValueIsValid
			// rather than Value.
			Value = value;
			Status = status;
			HasValue = hasValue;
		}

		/// <summary>
		/// Returned value.
		/// </summary>
		public object Value { get; private set; }
		
		/// <summary>
		/// Status of reading value.
		/// </summary>
		public PageInfoStatus Status { get; private set; }
		
		/// <summary>
		/// Indicates that the vaule has been read.
		/// </summary>
		public bool HasValue { get; private set; }

		/// <summary>
		/// If the value has been read, return whether is is valid.
		/// </summary>
		public bool ValueIsValid => HasValue && Status == PageInfoStatus.Valid;

		/// <summary>
		/// Helper property that shortens the neccessity of creating an instance of PageInfoResult.
		/// </summary>
		public static readonly PageInfoResult Invalid = new PageInfoResult(null, PageInfoStatus.Invalid, false);
	}
}
