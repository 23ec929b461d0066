using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// The page objects that the RTF export writes as one paragraph line, with the line's top and height in twips.
	/// </summary>
	internal sealed class ObjLine
	{
		public readonly List<PageObject> objects = new List<PageObject>();
		public int top;
		public int height;
		public bool hasImageObject;

		public PageObject pObj(int i) => objects[i];

		/// <summary>
		/// The largest bottom edge among the line's objects (0 for an empty line).
		/// </summary>
		public int maxExtentCanvas()
		{
			int max = 0;
			foreach (var o in objects)
				if (max < o.maxy())
					max = o.maxy();
			return max;
		}

		/// <summary>
		/// The tallest object's height (0 for an empty line).
		/// </summary>
		public int maxHeightTwips()
		{
			int max = 0;
			foreach (var o in objects)
				if (max < o.height())
					max = o.height();
			return max;
		}

		/// <summary>
		/// Whether an object after index <paramref name="j"/> follows without a leading tab stop of its own, so that
		/// it runs on from the text at j (whose trailing blanks then stay).
		/// </summary>
		public bool isThereNextObjectWithbLeadingTabStopUnset(int j)
		{
			for (int i = j + 1; i < objects.Count; i++)
				if (!objects[i].bLeadingTabStop)
					return true;
			return false;
		}

		internal sealed class SortObjLineByTopAscending : IComparer<ObjLine>
		{
			public static readonly SortObjLineByTopAscending Singleton = new SortObjLineByTopAscending();

			public int Compare(ObjLine x, ObjLine y) => x.top - y.top;
		}
	}
}
