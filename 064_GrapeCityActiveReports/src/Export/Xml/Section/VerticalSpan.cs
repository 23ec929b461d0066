/*
 * Holds the page objects in a vertical band whose Top and Bottom the caller sets, with indexed
 * access, removal by index, and sorting tallest first.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	internal class VerticalSpan
	{
		public int Top { get; set; }

		public int Bottom { get; set; }

		public int Count => _objects.Count;

		private List<PageObject> _objects = new List<PageObject>();

		public PageObject this[int index] => _objects[index];

		public void RemoveAt(int index)
		{
			_objects.RemoveAt(index);
		}

		public void Add(PageObject item)
		{
			_objects.Add(item);
		}

		public void SortHeightDescending()
		{
			_objects.Sort(Section.PageObject.SortPageObjectsByHeightDecending.Singleton);
		}
	}
}
