namespace GrapeCity.Viewer.Common.Model
{
	/// <summary>
	/// A framed rectangular area on a page.
	/// </summary>
	public struct Frame
	{
		/// <summary>
		/// Page 0 with empty bounds; IsEmpty is true because the bounds are empty.
		/// </summary>
		public static readonly Frame Empty = new Frame(0, Rect.Empty);

		public Frame(int pageIndex, Rect frame)
			: this()
		{
			PageIndex = pageIndex;
			Bounds = frame;
		}

		/// <summary>
		/// Get the page index of the framed area.
		/// </summary>
		public int PageIndex { get; private set; }

		/// <summary>
		/// Get the rectangular area.
		/// </summary>
		public Rect Bounds { get; private set; }

		/// <summary>
		/// Indicates if it's an empty frame.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// A negative page index makes the frame empty whatever its bounds.
				if (PageIndex >= 0)
				{
					return Bounds.IsEmpty;
				}
				return true;
			}
		}
	}
}
