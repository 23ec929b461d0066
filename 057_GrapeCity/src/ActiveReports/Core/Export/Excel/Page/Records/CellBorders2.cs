/*
 * Holds the borders of one cell keyed by side, together with an index. Two sets are equal when
 * they have the same number of sides and every side matches. The hash is computed once in the
 * constructor from the borders present then.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Export.Excel.DDR.Common;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal sealed class CellBorders2 : BorderSetBase
	{
		private readonly int hashCode;
		private readonly int index;
		private readonly Dictionary<BorderIndex, CellBorder> borderMap = new Dictionary<BorderIndex, CellBorder>();

		public CellBorders2()
		{ }

		public CellBorders2(IReadOnlyDictionary<BorderIndex, CellBorder> borders, int index)
		{
			// The hash is computed right after copying, so it reflects only the borders present at
			// construction.
			Borders.AddRange(borders);
			this.index = index;
			hashCode = CalculateHashcode();
		}

		public Dictionary<BorderIndex, CellBorder> Borders => borderMap;

		public FormatBase this[BorderIndex index]
		{
			get
			{
				// A side with no entry reads as a default CellBorder, meaning no border.
				return Borders.TryGetValue(index, out var border) ? border : new CellBorder();
			}
		}

		public int Index => index;

		public override bool Equals(object obj)
		{
			return obj is CellBorders2 border && Equals(border);
		}

		/// <summary>
		/// Each key of this set is looked up in the other through the indexer, so a key missing
		/// there is compared against the default border.
		/// </summary>
		private bool Equals(CellBorders2 b)
		{
			if (Borders.Count != b.Borders.Count)
			{
				return false;
			}

			foreach (var key in Borders.Keys)
			{
				if (!this[key].Equals(b[key]))
					return false;
			}

			return true;
		}

		private int CalculateHashcode()
		{
			if (Borders.Count == 0)
			{
				return 0;
			}

			var hash = 0;
			// Each side gets an equal share of the 32 bits. With four sides, pow is 8 and mask is
			// 0xFF, and the low 8 bits of each border hash are shifted by 0, 8, 16 and 24 in
			// sorted side order.
			var pow = 32 / Borders.Count;
			var mask = (1 << pow) - 1;
			var i = 0;

			foreach (var border in Borders.Keys.OrderBy(k => k))
			{
				var borderHash = (this[border].GetHashCode() & mask) << pow * i++;
				hash ^= borderHash;
			}
			return hash;
		}

		public override int GetHashCode()
		{
			return hashCode;
		}
	}
}
