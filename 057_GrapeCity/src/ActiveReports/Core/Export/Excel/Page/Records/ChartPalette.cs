/*
 * Exposes a chart color palette with one-based positions over a zero-based index mapper, so
 * palette[1] reads and writes mapper entry 0.
 */
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation.Biff;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class ChartPalette
	{
		private readonly BiffIndexMapper _palette;

        internal ChartPalette(BiffIndexMapper palette)
		{
			_palette=palette;
		}

        public Color this[int index]
		{
			get 
			{
                return _palette[index-1];
			}
			set 
			{
                _palette[index - 1] = value;
			}
		}

		/// <summary>
		/// Returns the mapper's count unchanged, so valid positions run from 1 to Count.
		/// </summary>
		public int Count
		{
			get
			{
				return _palette.Count;
			}
		}

		/// <summary>
		/// Reads and writes the mapper's eyh flag directly, with no conversion.
		/// </summary>
		public bool UseCustomPalette
		{
			get 
			{
				return _palette.eyh;
			}
			set 
			{
				_palette.eyh=value;
			}
		}
 

	}
}
