/*
 * Holds an immutable set of highlight areas for one page. The constructor copies the sequence into
 * a read-only list, so lazy queries run once and later changes to the source are not seen; a null
 * sequence throws. Empty is one shared instance with no areas.
 */
namespace GrapeCity.Viewer.Common.Model
{
	public class HighlightPage
	{
		public static readonly global::GrapeCity.Viewer.Common.Model.HighlightPage Empty = new global::GrapeCity.Viewer.Common.Model.HighlightPage(new global::GrapeCity.Viewer.Common.Model.HighlightArea[0]);

		private readonly global::System.Collections.Generic.IList<global::GrapeCity.Viewer.Common.Model.HighlightArea> _areas;

		internal HighlightPage(global::System.Collections.Generic.IEnumerable<global::GrapeCity.Viewer.Common.Model.HighlightArea> areas)
		{
			if (areas == null)
			{
				throw new global::System.ArgumentNullException("areas");
			}
			_areas = global::System.Linq.Enumerable.ToList(areas).AsReadOnly();
		}

		public bool IsEmpty
		{
			get
			{
				return _areas.Count == 0;
			}
		}

		public global::System.Collections.Generic.IEnumerable<global::GrapeCity.Viewer.Common.Model.HighlightArea> Areas
		{
			get
			{
				return _areas;
			}
		}
	}
}
