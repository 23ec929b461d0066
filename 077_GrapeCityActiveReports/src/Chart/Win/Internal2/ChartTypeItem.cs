/*
 * Pairs an arbitrary object with an index into an image list; its text is the object's ToString,
 * or an empty string when the object is null.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	/// <summary>
	/// object-ImageIndex pairs for the strongly typed collection
	/// </summary>
	internal sealed class ChartTypeItem
	{
		public readonly object Object;
		public readonly int ImageIndex;

		public ChartTypeItem(object parObject, int imageIndex)
		{
			Object = parObject;
			ImageIndex = imageIndex;
		}

		public override string ToString()
		{
			if (Object != null)
			{
				return Object.ToString();
			}
			return string.Empty;
		}
	}
}
