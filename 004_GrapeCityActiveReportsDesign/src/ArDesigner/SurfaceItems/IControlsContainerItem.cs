/*
 * Exposes the contained control items; section items implement it.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IControlsContainerItem
	{
		IEnumerable<IControlItem> Controls { get; }
	}
}
