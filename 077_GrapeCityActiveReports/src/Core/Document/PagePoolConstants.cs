namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// MaxPages is the upper bound for the pool size. DefaultPagePoolSize is used when no size is
	/// given.
	/// </summary>
	static class PagePoolConstants
	{
		/// <summary>
		/// Default value for page pool fill factor.
		/// Defines how many page instances will be
		/// created. Default value is 0.7.
		/// </summary>
		public const double DefaultFillFactor = 0.7;
		/// <summary>
		/// Max value for page pool size property is 1'000'000.
		/// </summary>
		public const int MaxPages = 1000000;
		/// <summary>
		/// By default pool is creates 100 page instances.
		/// </summary>
		public const int DefaultPagePoolSize = 100;
	}
}
