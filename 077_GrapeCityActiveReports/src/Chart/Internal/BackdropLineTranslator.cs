/*
 * Turns chart backdrops, lines and text styles into black-and-white versions. When color is
 * preserved, each new fill, and each new line style and color pair, takes the next hatch pattern
 * or dash style from a fixed cycle. The choice is stored in a per-instance map, so an equal key
 * looked up later reuses it until ResetMap runs. Without color preservation, fills become plain
 * white and lines plain black. The hatch list is built once by the static constructor and shared
 * by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Color= System.Drawing.Color;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// Translates color graphics to black and white
	/// </summary>
    internal sealed class BackdropLineTranslator : IBackdropTranslator
    {
	    public BackdropLineTranslator()
	    {
		    // The maps are only created by ResetMap, so the Translate methods rely on this call
		    // having run first.
		    ResetMap();
	    }

		#region Map implementation

		/// <summary>
		/// Resets all translation maps
		/// </summary>
		public void ResetMap()
	    {
		    blackLineCache = new Dictionary<int, Line>(INITIAL_HASHSIZE);
		    styledLineCache = new Hashtable(INITIAL_HASHSIZE);
		    // Restarting both cycle counters makes the first new key after a reset get the first
		    // dash style and hatch pattern again.
		    lineStyleIndex = 0;
		    backdropIndex = 0;
		    backdropMap = new Hashtable(INITIAL_HASHSIZE);
		    lineStyleMap = new Hashtable(INITIAL_HASHSIZE);
	    }
	    #endregion

		#region  IBackdropTranslator members

	    public Backdrop Translate(Backdrop bk, bool preserveColor)
		{
			Backdrop bd = null;
			// Missing, invisible, fully transparent, or solid black or transparent fills are
			// returned as they are, because they already read correctly in monochrome.
			if (bk == null || bk.Style == BackdropStyle.None || bk.Alpha == 0 ||
				(bk.Style == BackdropStyle.Solid && (bk.Color == Color.Black || bk.Color == Color.Transparent)))
			{
				bd = bk;
			}
			else
			{
				if (preserveColor)
				{
					if (!backdropMap.Contains(bk))
					{
						// Hatch patterns are handed out in list order; after the last entry the
						// index wraps to zero, so the first pattern is used again.
						backdropMap.Add(bk, bwBackdrops[backdropIndex]);

						// Increment index
						backdropIndex++;
						if (backdropIndex >= bwBackdrops.Count)
							backdropIndex = 0;
					}
					bd = backdropMap[bk] as Backdrop;
				}
				else
					bd = whiteBackdrop;
			}
			return bd;
		}
		
	    public Line Translate(Line li, bool preserveColor)
	    {
			Line l = null;
			// Absent, invisible, zero-weight, transparent and white lines are returned unchanged
			// rather than being blackened.
			if (li == null || li.Style == LineStyle.None || li.Weight == 0 || li.Color == Color.Transparent || li.Color == Color.White)
				l = li;
			else
			{
				if (preserveColor)
				{
					// Cache custom objects
					object key = GetLineKey(li);
					if (!lineStyleMap.Contains(key))
					{
						// There are five dash styles, so the sixth distinct style and color key
						// wraps around and gets Solid again.
						lineStyleMap.Add(key, bwLineStyles[lineStyleIndex]);

						// Increment index
						lineStyleIndex++;
						if (lineStyleIndex >= bwLineStyles.Length)
							lineStyleIndex = 0;
					}
					var style = (LineStyle)lineStyleMap[key];
					// Keyed by the Line object itself, so lines with the same style and color but
					// different weights share a dash style but each get their own black Line.
					if (!styledLineCache.Contains(li))
						styledLineCache.Add(li, new Line(Color.Black, li.Weight, style));
					l = styledLineCache[li] as Line;
				}
				else
				{
					// Keyed only by weight, so a weight-2 red line and a weight-2 blue line both
					// resolve to the same black Line.
					if (!blackLineCache.ContainsKey(li.Weight))
						blackLineCache.Add(li.Weight, new Line(Color.Black, li.Weight));
					l = blackLineCache[li.Weight];
				}
			}
			return l;
		}
		
		public TextStyle Translate(TextStyle ts, bool preserveColor)
		{
			if (preserveColor || ts == null || ts.Color == Color.Transparent)
				return ts;
			// The style is cloned so that setting the color to black does not change the caller's
			// TextStyle.
			var clone = ts.Clone() as TextStyle;
			clone.Color = Color.Black;
			return clone;
		}
		
		#endregion

		private object GetLineKey(Line line)
		{
			// Combines style and color, so two lines with the same color but different dash styles
			// get different monochrome styles.
			return line.Style.ToString() + "@" + line.Color.ToString();
		}

		private const int INITIAL_HASHSIZE = 8;

	    /// <summary>
	    /// Color->Black translation line caches
	    /// </summary>
	    private IDictionary<int, Line> blackLineCache;
	    private Hashtable styledLineCache;
	    private Hashtable lineStyleMap;
		private int lineStyleIndex;
		// Pre-constructed line array
		private static LineStyle[] bwLineStyles =
	    {
		    LineStyle.Solid,
		    LineStyle.Dash,
		    LineStyle.DashDot,
		    LineStyle.Dot,
		    LineStyle.DashDotDot
	    };

	    /// <summary>
	    /// Color->Black translation backdrop caches
	    /// </summary>
	    private static Backdrop whiteBackdrop = new Backdrop(Color.White);
		private static ArrayList bwBackdrops = new ArrayList(32); 
	    private int backdropIndex;
		private Hashtable backdropMap;

	    /// <summary>
	    /// Runs once per type, so ResetMap never rebuilds this list and the order of the hatch
	    /// array sets the order in which patterns are assigned.
	    /// </summary>
	    static BackdropLineTranslator()
	    {
		    // Construct backdrop list

		    Drawing.Drawing2D.HatchStyle[] bakHatchStyles = {
			    Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.DiagonalCross,
			    Drawing.Drawing2D.HatchStyle.HorizontalBrick,
			    Drawing.Drawing2D.HatchStyle.DashedHorizontal,
			    Drawing.Drawing2D.HatchStyle.Percent30,
			    Drawing.Drawing2D.HatchStyle.DashedVertical,
			    Drawing.Drawing2D.HatchStyle.SmallCheckerBoard,
			    Drawing.Drawing2D.HatchStyle.ZigZag,
			    Drawing.Drawing2D.HatchStyle.DiagonalBrick,
			    Drawing.Drawing2D.HatchStyle.SmallGrid,
			    Drawing.Drawing2D.HatchStyle.Percent60,
			    Drawing.Drawing2D.HatchStyle.BackwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Cross,
			    Drawing.Drawing2D.HatchStyle.LargeCheckerBoard,
			    Drawing.Drawing2D.HatchStyle.Horizontal,
			    Drawing.Drawing2D.HatchStyle.ForwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Cross,
			    Drawing.Drawing2D.HatchStyle.Percent05,
			    Drawing.Drawing2D.HatchStyle.DarkHorizontal,
			    Drawing.Drawing2D.HatchStyle.LightUpwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Divot,
			    Drawing.Drawing2D.HatchStyle.WideDownwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Percent10,
			    Drawing.Drawing2D.HatchStyle.WideUpwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.LightVertical,
			    Drawing.Drawing2D.HatchStyle.SmallConfetti,
			    Drawing.Drawing2D.HatchStyle.LightHorizontal,
			    Drawing.Drawing2D.HatchStyle.DarkDownwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Plaid,
			    Drawing.Drawing2D.HatchStyle.DashedDownwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Percent50,
			    Drawing.Drawing2D.HatchStyle.LargeConfetti,
			    Drawing.Drawing2D.HatchStyle.Wave,
			    Drawing.Drawing2D.HatchStyle.Weave,
			    Drawing.Drawing2D.HatchStyle.DashedUpwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.Percent20,
			    Drawing.Drawing2D.HatchStyle.DarkUpwardDiagonal,
			    Drawing.Drawing2D.HatchStyle.DottedGrid,
			    Drawing.Drawing2D.HatchStyle.Percent40,
			    Drawing.Drawing2D.HatchStyle.NarrowHorizontal,
			    Drawing.Drawing2D.HatchStyle.DottedDiamond,
			    Drawing.Drawing2D.HatchStyle.Shingle,
			    Drawing.Drawing2D.HatchStyle.SolidDiamond,
		    };

		    foreach (Drawing.Drawing2D.HatchStyle bh in bakHatchStyles)
			    bwBackdrops.Add(new Backdrop(bh, Color.Black, Color.White));
	    }
    }
}
