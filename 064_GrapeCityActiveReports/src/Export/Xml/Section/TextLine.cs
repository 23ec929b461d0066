/*
 * Collects the page objects of one text line, with a Top and Height the caller sets. It reports
 * the line's lowest bottom edge and its tallest object, and sorts its objects left to right.
 * TextLineOrderComparer orders whole lines top to bottom.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
	internal class TextLine
	{
		public int Count => _objects.Count;

		public int Top { get; set; }

		public int Height { get; set; }

		private List<PageObject> _objects = new List<PageObject>();

		public PageObject this[int i]
		{
			get { return _objects[i]; }
		}

		/// <summary>
		/// Starts at 0, so an empty line yields 0 and only a positive bottom edge raises it.
		/// </summary>
		public int GetMaxExtentCanvas()
		{
			int max = 0;
			for (int i = _objects.Count - 1; i >= 0; i--)
			{
				if (max < _objects[i].MaxY)
				{
					max = _objects[i].MaxY;
				}
			}
			return max;
		}

		/// <summary>
		/// An empty line yields 0, as above.
		/// </summary>
		public int GetMaxHeightTwips()
		{
			int max = 0;
			for (int i = _objects.Count - 1; i >= 0; i--)
			{
				if (max < _objects[i].Height)
				{
					max = _objects[i].Height;
				}
			}
			return max;
		}

		public void SortLeftAscending()
		{
			_objects.Sort(PageObject.HorizontalOrderComparer.Singleton);
		}

		internal class TextLineOrderComparer : IComparer<TextLine>
		{
			public static readonly TextLineOrderComparer Singleton = new TextLineOrderComparer();

			private TextLineOrderComparer() { }

			public int Compare(TextLine x, TextLine y)
			{
				return x.Top - y.Top;
			}
		}

		/// <summary>
		/// Non-generic, so foreach sees each object as object and casts it to the declared loop
		/// type.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _objects.GetEnumerator();
		}

		public void Add(PageObject pageObject)
		{
			_objects.Add(pageObject);
		}

		public void Sort(PageObject.HorizontalOrderComparer comparer)
		{
			_objects.Sort(comparer);
		}
	}
}
