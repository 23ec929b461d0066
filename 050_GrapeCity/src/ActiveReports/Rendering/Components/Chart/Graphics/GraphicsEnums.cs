/*
 * Chart drawing enumerations: dash patterns, picture placement, projection mode, text alignment,
 * and a flags-based text anchor.
 */
using System;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics
{
	public enum LineStyle
	{
		/// <summary>
		/// None is -1, so default(LineStyle) is Solid, not None.
		/// </summary>
		None = -1,
		Solid = 0,
		Dash = 1,
		Dot = 2,
		DashDot = 3,
		DashDotDot = 4
	}

	public enum PicturePutStyle
	{
		Stretched = 0,
		Tiled = 1,
		Centered = 2,
		Top = 3,
		Left = 4,
		Bottom = 5,
		Right = 6
	}

	public enum ProjectionType
	{
		Identical = 0,
		Orthogonal = 1,
		Perspective = 2
	}

	public enum TextAlign
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	[Flags]
	internal enum TextAnchor
	{
		MaskTop = 1,
		MaskBottom = 2,
		MaskCenter = 4,
		MaskLeft = 8,
		MaskRight = 16,
		MaskMiddle = 32,
		/// <summary>
		/// Each named anchor ORs one vertical mask with one horizontal mask, for example TopLeft =
		/// 1 | 8 = 9 and BottomRight = 2 | 16 = 18.
		/// </summary>
		TopLeft = MaskTop | MaskLeft,
		TopMiddle = MaskTop | MaskMiddle,
		TopRight = MaskTop | MaskRight,
		MiddleLeft = MaskCenter | MaskLeft,
		Center = MaskCenter | MaskMiddle,
		MiddleRight = MaskCenter | MaskRight,
		BottomLeft = MaskBottom | MaskLeft,
		BottomMiddle = MaskBottom | MaskMiddle,
		BottomRight = MaskBottom | MaskRight
	}
}
