using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Export.Excel.Section.InternalC
{
	/// <summary>A peekable walk over a list of canvas items.</summary>
	internal sealed class CanvasEnumerator : IPeekableCanvasItemEnumerator
	{
		private readonly IList<CanvasItem> _items;
		private int _index = -1;

		public CanvasEnumerator(IList<CanvasItem> items)
		{
			_items = items ?? new List<CanvasItem>();
		}

		public CanvasItem Current => _index >= 0 && _index < _items.Count ? _items[_index] : null;

		object IEnumerator.Current => Current;

		public bool MoveNext() => ++_index < _items.Count;

		public CanvasItem Peek() => _index + 1 < _items.Count ? _items[_index + 1] : null;

		public void Reset() => _index = -1;

		public void Dispose()
		{
		}
	}
}
