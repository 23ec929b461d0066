/*
 * Holds the colors, sizes and shared pen for the decoration layer. GetBoundsSnapLineColor and
 * GetDimensionHelperColor keep lines visible on a given background: when the RGB distance between
 * the default color and the background is under 127, they return red.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
	internal static class Defaults
	{
		public static Pen DecorationPen
		{
			get
			{
				// Created on first use and then shared by all callers, so it must not be disposed.
				// Inset alignment keeps the 2-pixel stroke inside the rectangle being drawn.
				if (Defaults.__decorationPen == null)
				{
					Defaults.__decorationPen = new Pen(Defaults.DecorationColor, 2f)
					{
						Alignment = PenAlignment.Inset
					};
				}
				return Defaults.__decorationPen;
			}
		}

		public static Color BaseLineColor
		{
			get
			{
				return Defaults._baselineColor;
			}
		}

		/// <summary>
		/// Euclidean distance in RGB space, from 0 for equal colors up to about 441.7 for black
		/// against white. Blue (0,0,255) against Navy (0,0,128) gives exactly 127.
		/// </summary>
		public static double CompareColors(Color e1, Color e2)
		{
			double colorX = Math.Pow(Convert.ToDouble(e2.R) - Convert.ToDouble(e1.R), 2.0);
			double colorY = Math.Pow(Convert.ToDouble(e2.G) - Convert.ToDouble(e1.G), 2.0);
			double colorZ = Math.Pow(Convert.ToDouble(e2.B) - Convert.ToDouble(e1.B), 2.0);
			return Math.Sqrt(colorX + colorZ + colorY);
		}

		public static Color GetBoundsSnapLineColor(Color backColor)
		{
			return Defaults.GetContrastColor(backColor, Defaults._boundslineColor);
		}

		public static Color GetDimensionHelperColor(Color backColor)
		{
			return Defaults.GetContrastColor(backColor, Defaults.DimensionHelperColor);
		}

		private static Color GetContrastColor(Color back, Color color)
		{
			// Color.Empty means the background is unknown, so the default color is used unchanged.
			if (back == Color.Empty)
			{
				return color;
			}
			return (Math.Abs(Defaults.CompareColors(back, color)) < 127.0) ? Color.Red : color;
		}

		public static Color BoundsSnapLineColor
		{
			get
			{
				return Defaults._boundslineColor;
			}
		}

		public static Color DecorationColor
		{
			get
			{
				return Defaults.DefaultDecorationColor;
			}
		}

		public static SizeF MinimalControlSize
		{
			get
			{
				return Defaults._minimalControlSize;
			}
		}

		private static readonly Color DefaultDecorationColor = Color.DimGray;

		private static readonly Color _baselineColor = Color.Magenta;

		private static readonly Color _boundslineColor = Color.Blue;

		public static readonly Color SizeBorderColor = Color.DarkSeaGreen;

		private static readonly Color DimensionHelperColor = Color.CornflowerBlue;

		private static readonly SizeF _minimalControlSize = new SizeF(0.1f, 0.1f);

		public const int DecorationPenWidth = 2;

		private static Pen __decorationPen;

		private static Pen __boundsAnnotationPen;
	}
}
