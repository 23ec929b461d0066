using System;
using System.Drawing;
#if ReportDesign || RdlCompiler
using GrapeCity.ActiveReports.PageReportModel;
#endif

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	/// <summary>
	/// Represents key of Map tile.
	/// </summary>
	public struct MapTileKey
	{
		/// <summary>
		/// Tile column.
		/// </summary>
		public readonly int Col;

		/// <summary>
		/// Tile row.
		/// </summary>
		public readonly int Row;

		/// <summary>
		/// Level of detail.
		/// </summary>
		public readonly int LevelOfDetail;

		/// <summary>
		/// Initializes structure instance with coordinates and zoom.
		/// </summary>
		/// <param name="col">Tile column.</param>
		/// <param name="row">Tile row.</param>
		/// <param name="levelOfDetail">Level of detail.</param>
		public MapTileKey(int col, int row, int levelOfDetail)
			: this()
		{
			this.Col = col;
			this.Row = row;
			this.LevelOfDetail = levelOfDetail;
		}

		/// <summary>
		/// Performs operation of equality checking for the two objects, 
		/// that are result of the <see cref="MapTileKey"/>.
		/// </summary>
		/// <param name="x">An object 
		/// that is the instance of <see cref="MapTileKey"/> structure.</param>
		/// <param name="y">An object 
		/// that is the instance of <see cref="MapTileKey"/> structure.</param>
		/// <returns>
		/// Does key <paramref name="x"/> equal to key <paramref name="y"/>.
		/// </returns>
		public static bool operator ==(MapTileKey x, MapTileKey y)
		{
			return x.Col == y.Col && x.Row == y.Row && x.LevelOfDetail == y.LevelOfDetail;
		}

		/// <summary>
		/// Performs operation of inequality checking for the two objects, 
		/// that are the result of the <see cref="MapTileKey"/>.
		/// </summary>
		/// <param name="x">An object 
		/// that is the instance of <see cref="MapTileKey"/> structure.</param>
		/// <param name="y">An object 
		/// that is the instance of <see cref="MapTileKey"/> structure.</param>
		/// <returns>
		/// Does key <paramref name="x"/> inequal to key <paramref name="y"/>.
		/// </returns>
		public static bool operator !=(MapTileKey x, MapTileKey y)
		{
			return !(x == y);
		}

	    /// <summary>
	    /// Converts tile key to world (lat/lon,EPSG:4326) position.
	    /// </summary>
	    /// <returns></returns>
	    public PointF ToWorldPos()
	    {
			float tiles = 1 << LevelOfDetail;
			double lon = (Col + 0.5) / tiles * 360d - 180d;
			double n = Math.PI - 2 * Math.PI * (Row + 0.5) / tiles;
			double lat = 180d / Math.PI * Math.Atan(0.5 * (Math.Exp(n) - Math.Exp(-n)));
			return new PointF((float)lon, (float)lat);
    	}

		/// <summary>
		/// Converts tile key to quadkey. Quadkeys are used to calculate tile URLs for Bing map.
		/// </summary>
		/// <returns></returns>
		public string ToQuadKey()
		{
			var sb = new System.Text.StringBuilder();
			for (int i = LevelOfDetail; i > 0; i--)
			{
				char digit = '0';
				int mask = 1 << (i - 1);
				if ((Col & mask) != 0)
					digit++;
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
