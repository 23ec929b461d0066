/*
 * Removes a glyph from whichever adorner of a behavior service holds it.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GlyphExtensions
	{
		public static bool RemoveGlyph(this GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService behaviorService, GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph glyph)
		{
			foreach (GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Adorner adorner in behaviorService.Adorners)
			{
				int j = 0;
				while (true)
				{
					if (j >= adorner.Glyphs.Count)
					{
						break;
					}
					// Only the first match is removed and true is returned; false means no adorner
					// held the glyph.
					if (adorner.Glyphs[j] == glyph)
					{
						adorner.Glyphs.RemoveAt(j);
						return true;
					}
					j++;
				}
			}

			return false;
		}
	}
}
