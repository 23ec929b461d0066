namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The pixel sizes of the toolbar images that an <see cref="Icon"/> holds (its keys: 16, 24 and 32 pixel variants).
	/// </summary>
	internal static class IconSize
	{
		public const int Small = 16;
		public const int Medium = 24;
		public const int Large = 32;
	}
}
