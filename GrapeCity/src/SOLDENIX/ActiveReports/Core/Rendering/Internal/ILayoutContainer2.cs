/*
 * Layout item that holds a sequence of child layout items.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ILayoutContainer2 : ILayoutItem
	{
		IEnumerable<ILayoutItem> Content { get; }
	}
}
