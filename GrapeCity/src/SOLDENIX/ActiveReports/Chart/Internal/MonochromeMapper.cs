/*
 * Turns coloured chart styles into black-and-white ones. Visible backdrops and lines become plain
 * white or black when distinguish is false. When it is true, they get a hatch pattern or dash
 * style handed out in turn from static tables and cached, so the same input keeps its substitute.
 * Text is only recoloured, on a copy, when distinguishing. Reset clears every cache and restarts
 * both cycles, so assignments depend on the order of calls since the last reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System.Drawing;
	using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Chart.Graphics;
	internal sealed class MonochromeMapper : IStyleApplier
	{
		/// <summary>
		/// Reset creates the caches, so they must exist before any ApplyStyle call.
		/// </summary>
		public MonochromeMapper()
		{
			Reset();
		}

		public void Reset()
		{
			blackLinesByWeight = new Dictionary<int, Line>(INITIAL_HASHSIZE);
			monochromeLines = new Hashtable(INITIAL_HASHSIZE);
			lineStylesByKey = new Hashtable(INITIAL_HASHSIZE);
			// After a reset, the first distinct backdrop again gets LightDownwardDiagonal and the
			// first distinct line key gets Solid.
			nextLineStyleIndex = nextBackdropIndex = 0;
			monochromeBackdrops = new Hashtable(INITIAL_HASHSIZE);
		}

		public Backdrop ApplyStyle(Backdrop backdrop, bool distinguish)
		{
			// Null, transparent-style, zero-alpha, solid black and solid transparent backdrops
			// fall through and are returned unchanged.
			if (backdrop != null && backdrop.Style != BackdropStyle.Transparent && !(backdrop.Alpha == 0 || (backdrop.Style == BackdropStyle.Solid && (backdrop.Color == Color.Black || backdrop.Color == Color.Transparent)))) 
			{
				if (distinguish)
				{
					if (!monochromeBackdrops.Contains(backdrop))
					{
						monochromeBackdrops.Add(backdrop, bwBackdrops[nextBackdropIndex]);
						// bwBackdrops holds 43 entries, so the 44th distinct backdrop wraps round
						// to the first hatch.
						if (++nextBackdropIndex >= bwBackdrops.Count)
							nextBackdropIndex = 0;
					}
					return monochromeBackdrops[backdrop] as Backdrop;
				}
				else
					return whiteBackdrop;
			}
			return backdrop;
		}

		public Line ApplyStyle(Line line, bool distinguish)
		{
			// Null lines and lines with style None, weight 0, or a transparent or white colour are
			// returned unchanged.
			if (line != null && line.Style != LineStyle.None && !(line.Weight == 0 || line.Color == Color.Transparent || line.Color == Color.White))
			{
				if (distinguish)
				{
					// The key uses only style and colour, so two lines that differ only in weight
					// share a dash style. Each still gets its own cached black Line at its own
					// weight.
					object key = GetLineKey(line);
					if (!lineStylesByKey.Contains(key))
					{
						lineStylesByKey.Add(key, bwLineStyles[nextLineStyleIndex]);
						// With five styles in the cycle, the sixth distinct key wraps round to
						// Solid.
						if (++nextLineStyleIndex >= bwLineStyles.Length)
							nextLineStyleIndex = 0;
					}
					LineStyle style = (LineStyle)lineStylesByKey[key];
					if (!monochromeLines.Contains(line))
						monochromeLines.Add(line, new Line(Color.Black, line.Weight, style));
					return monochromeLines[line] as Line;
				}
				else
				{
					// One black Line is cached per weight, so every caller passing that weight
					// receives the same instance.
					if (!blackLinesByWeight.ContainsKey(line.Weight))
						blackLinesByWeight.Add(line.Weight, new Line(Color.Black, line.Weight));
					return blackLinesByWeight[line.Weight];
				}
			}
			return line;
		}
		
		public TextStyle ApplyStyle(TextStyle textStyle, bool distinguish)
		{
			// Without distinguish the text keeps its original colour, even though lines and
			// backdrops are still mapped.
			if (!distinguish || textStyle == null || textStyle.Color == Color.Transparent)
				return textStyle;
			// The style is cloned so the caller's object keeps its colour.
			TextStyle clone = textStyle.Clone() as TextStyle;
			clone.Color = Color.Black;
			return clone;
		}

		private const int INITIAL_HASHSIZE = 8;
		private static LineStyle[] bwLineStyles = new LineStyle[] { LineStyle.Solid, LineStyle.Dash, LineStyle.DashDot, LineStyle.Dot, LineStyle.DashDotDot };
		private IDictionary<int, Line> blackLinesByWeight;
		private Hashtable monochromeLines;
		private Hashtable lineStylesByKey;
		private int nextLineStyleIndex;
		private static Backdrop whiteBackdrop = new Backdrop(Color.White);
		private static ArrayList bwBackdrops = new ArrayList(32);
		private int nextBackdropIndex;
		private Hashtable monochromeBackdrops;

		/// <summary>
		/// Runs once per type and fills bwBackdrops with black-on-white hatch backdrops in the
		/// listed order, which sets the order of assignment.
		/// </summary>
		static MonochromeMapper()
		{
			foreach (HatchStyle hs in new HatchStyle[]{
				HatchStyle.LightDownwardDiagonal,
				HatchStyle.DiagonalCross,
				HatchStyle.HorizontalBrick,
				HatchStyle.DashedHorizontal,
				HatchStyle.Percent30,
				HatchStyle.DashedVertical,
				HatchStyle.SmallCheckerBoard,
				HatchStyle.ZigZag,
				HatchStyle.DiagonalBrick,
				HatchStyle.SmallGrid,
				HatchStyle.Percent60,
				HatchStyle.BackwardDiagonal,
				HatchStyle.Cross,
				HatchStyle.LargeCheckerBoard,
				HatchStyle.Horizontal,
				HatchStyle.ForwardDiagonal,
				HatchStyle.Cross,
				HatchStyle.Percent05,
				HatchStyle.DarkHorizontal,
				HatchStyle.LightUpwardDiagonal,
				HatchStyle.Divot,
				HatchStyle.WideDownwardDiagonal,
				HatchStyle.Percent10,
				HatchStyle.WideUpwardDiagonal,
				HatchStyle.LightVertical,
				HatchStyle.SmallConfetti,
				HatchStyle.LightHorizontal,
				HatchStyle.DarkDownwardDiagonal,
				HatchStyle.Plaid,
				HatchStyle.DashedDownwardDiagonal,
				HatchStyle.Percent50,
				HatchStyle.LargeConfetti,
				HatchStyle.Wave,
				HatchStyle.Weave,
				HatchStyle.DashedUpwardDiagonal,
				HatchStyle.Percent20,
				HatchStyle.DarkUpwardDiagonal,
				HatchStyle.DottedGrid,
				HatchStyle.Percent40,
				HatchStyle.NarrowHorizontal,
				HatchStyle.DottedDiamond,
				HatchStyle.Shingle,
				HatchStyle.SolidDiamond
				})
			{
				bwBackdrops.Add(new Backdrop(hs, Color.Black, Color.White));
			}
		}

		private object GetLineKey(Line line)
		{
			// Joins the style name and the colour text with a separator taken from the resource
			// table.
			return line.Style.ToString() + ResourceStringTable.GetResourceString(17578) + line.Color.ToString();
		}
	}
}
