/*
 * Dock edges with explicit values, where Bottom is 0 and therefore the default.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum Dock
	{
		Bottom = 0,
		Left = 1,
		Right = 2,
		Top = 3
	}
}
