/*
 * Maps a context node to a sequence of context nodes.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using System.Collections.Generic;

	internal delegate IEnumerable<IContextNode> ContextChildSelector(IContextNode ctx);
}
