/*
 * Carries the page size and number passed to the generator when a page is created. Two instances
 * are equal when both size and number match, and the hash code combines both with XOR.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Export.Streaming
{
	public class PageInfo
	{
		public PageInfo(SizeF size, int pageNumber)
		{
			Size = size;
			PageNumber = pageNumber;
		}

		public SizeF Size { get;  }

		public int PageNumber { get; }

		public override int GetHashCode()
		{
			return PageNumber ^ Size.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj is PageInfo info)
			{
				return Equals(Size, info.Size) && PageNumber == info.PageNumber;
			}
			return false;
		}
	}
}
