/*
 * Exposes a node's data flag and children, and creates a context node with a replacement set of
 * children.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using System.Collections.Generic;

	internal interface IForkableNode
	{
		bool HasData { get; }
		IEnumerable<IContextNode> Children { get; }
		IContextNode Fork(IEnumerable<IContextNode> newChildren);
	}
}
