namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Picture marker carried by CharacterProperties. It has no members.
	/// </summary>
	internal class PictureInfo
	{
	}
}
