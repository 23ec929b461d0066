/*
 * Searches each adorner of the behavior service in order and removes the first slot holding the
 * glyph, returning whether anything was removed.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class BehaviorServiceExtensions
	{
		public static bool RemoveGlyph(this BehaviorService service, Glyph glyph)
		{
			foreach (Adorner adorner in service.Adorners)
			{
				for (int i = 0; i < adorner.Glyphs.Count; i++)
				{
					if (adorner.Glyphs[i] == glyph)
					{
						adorner.Glyphs.RemoveAt(i);
						return true;
					}
				}
			}
			return false;
		}
	}
}
