using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (PageSection, SheetBuilder): the column and row edges (twips) of a sheet, taken from
	/// the edges of the items on its pages; edges closer than a pixel are one edge.
	/// </summary>
	internal sealed class PageBoundaries
	{
		private const float Tolerance = 15f;
		private readonly float[] columns;
		private readonly float[] rows;

		public PageBoundaries(IEnumerable<float> columnEdges, IEnumerable<float> rowEdges)
		{
			columns = Join(columnEdges);
			rows = Join(rowEdges);
		}

		public int ColumnCount => columns.Length - 1;

		public int RowCount => rows.Length - 1;

		/// <summary>Width of a 1-based column, in twips.</summary>
		public float ColumnWidth(int column) => columns[column] - columns[column - 1];

		/// <summary>Height of a 1-based row, in twips.</summary>
		public float RowHeight(int row) => rows[row] - rows[row - 1];

		public AreaRenderInfo Locate(PageItem item)
		{
			int left = Nearest(columns, item.Left), right = Nearest(columns, item.Right);
			int top = Nearest(rows, item.Top), bottom = Nearest(rows, item.Bottom);
			return new AreaRenderInfo(top + 1, Math.Max(1, bottom - top), left + 1, Math.Max(1, right - left));
		}

		private static float[] Join(IEnumerable<float> edges)
		{
			var joined = new List<float> { 0f };
			foreach (var edge in edges.Where(e => e > 0).OrderBy(e => e))
			{
				if (edge - joined[joined.Count - 1] >= Tolerance)
					joined.Add(edge);
			}
			return joined.ToArray();
		}

		private static int Nearest(float[] edges, float value)
		{
			int index = Array.BinarySearch(edges, value);
			if (index >= 0)
				return index;
			index = ~index;
			if (index == 0)
				return 0;
			if (index == edges.Length)
				return edges.Length - 1;
			return value - edges[index - 1] <= edges[index] - value ? index - 1 : index;
		}
	}
}
