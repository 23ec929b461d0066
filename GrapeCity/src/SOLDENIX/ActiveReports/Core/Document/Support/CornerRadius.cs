/*
 * Holds the read-only width and height of one rounded corner.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal struct CornerRadius
	{
		public readonly float Width;
		public readonly float Height;

		public CornerRadius(float width, float height)
		{
			Width = width;
			Height = height;
		}
	}
}
