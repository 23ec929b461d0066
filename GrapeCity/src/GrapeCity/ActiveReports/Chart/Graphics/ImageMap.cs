/*
 * Keeps shape areas in insertion order and hit-tests a point against them, newest first.
 */
namespace GrapeCity.ActiveReports.Chart.Graphics
{
	using System.Collections;

	public sealed class ImageMap
	{
		#region Fields

		private const int INITIAL_SHAPEBUFFER_SIZE = 1024;
		private ArrayList agyr = new ArrayList(INITIAL_SHAPEBUFFER_SIZE);

		#endregion

		#region Methods

		public void Clear() => agyr.Clear();

		public void AddArea(ShapeArea area) => agyr.Add(area);

		public ShapeArea FindArea(float x, float y)
		{
			ShapeArea result = null;
			// Walks backwards so the most recently added area wins where areas overlap; the cheap
			// Bounds test gates the Region test, and null means no area matched.
			for (int index = agyr.Count; --index >= 0;)
			{
				var node = (ShapeArea)agyr[index];
				if (node.Bounds.Contains(x, y))
				{
					if (node.Region.IsVisible(x, y))
					{
						result = node;
						break;
					}
					else
						continue;
				}
			}
			return result;
		}
		#endregion
	}
}
