namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Provides constants for PagePool.
	/// </summary>
	internal static class PagePoolConstants
	{
		/// <summary>
		/// Specifies the default minimum ratio of load actions to overall count
		/// of actions with page.
		/// </summary>
		public const double DefaultFillFactor = 0.7;

		/// <summary>
		/// Specifies the default max pages constant.
		/// </summary>
		public const int MaxPages = 1000000;

		/// <summary>
		/// Specifies default page pool size.
		/// </summary>
		public const int DefaultPagePoolSize = 100;
	}
}
