/*
 * Adds a BehaviorService helper that removes a glyph from whichever adorner holds it.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using Behavior = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	static class BehaviorServiceExtensions
	{
		/// <summary>
		/// Removes only the first matching reference and returns false if no adorner holds the
		/// glyph.
		/// </summary>
		public static bool RemoveGlyph(this Behavior.BehaviorService service, Behavior.Glyph glyph)
		{
			foreach (Behavior.Adorner a in service.Adorners)
			{
				for (int i = 0; i < a.Glyphs.Count; i++)
				{
					if (a.Glyphs[i] == glyph)
					{
						a.Glyphs.RemoveAt(i);
						return true;
					}
				}
			}
			return false;
		}
	}
}
