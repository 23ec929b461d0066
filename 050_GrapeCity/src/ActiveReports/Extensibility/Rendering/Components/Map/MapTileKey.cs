/*
 * Identifies a map tile by column, row and level of detail, with value equality over all three
 * fields. It converts a tile into the longitude and latitude of its center and into a quadkey
 * string with one digit per level.
 */
using System;
using System.Drawing;
using System.Text;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public struct MapTileKey
	{
		public readonly int Col;
		public readonly int Row;
		public readonly int LevelOfDetail;

		public MapTileKey(int col, int row, int levelOfDetail)
		{
			this.Col = col;
			this.Row = row;
			this.LevelOfDetail = levelOfDetail;
		}
		
		public override bool Equals(object obj)
		{
			if (!(obj is MapTileKey))
				return false;
			var other = (MapTileKey)obj;
			return other.Col == Col && other.Row == Row && other.LevelOfDetail == LevelOfDetail;
		}

		public override int GetHashCode()
		{
			return Col ^ Row ^ LevelOfDetail;
		}
		public static bool operator ==(MapTileKey x, MapTileKey y)
		{
			return x.Col == y.Col && x.Row == y.Row && x.LevelOfDetail == y.LevelOfDetail;
		}

		public static bool operator != (MapTileKey x, MapTileKey y)
		{
			return !(x == y);
		}

		public PointF ToWorldPos()
		{
			// Each level has 2 to the level's power tiles per side; the half-tile offset aims at
			// the tile's center.
			float max = (1 << LevelOfDetail);
			var lon = (Col + .5) / max * 360.0 - 180.0;
			var latDegrees = (3.141592653589793) - (2 * 3.141592653589793 * (Row + .5) / max);
			// atan(sinh(y)) is the inverse Mercator projection. For level 1, Col 0 and Row 0, this
			// gives longitude -90 and latitude about 66.51.
			var lat = 180.0 / 3.141592653589793 * Math.Atan(.5 * (Math.Exp(latDegrees) - Math.Exp(-latDegrees)));
			return new PointF((float)lon, (float)lat);
		}

		public string ToQuadKey()
		{
			StringBuilder sb = new StringBuilder();
			// From the highest bit down, each digit is 0 to 3: add 1 for a Col bit and 2 for a Row
			// bit. For example, Col 3, Row 1 at level 2 gives "13".
			for (int i = LevelOfDetail; i > 0; i--)
			{
				char digit = '0';
				int mask = 1 << (i - 1);
				if ((Col & mask) != 0)
				{
					digit++;
				}
				if ((Row & mask) != 0)
				{
					digit++;
					digit++;
				}
				sb.Append(digit);
			}
			return sb.ToString();
		}
	}
}
