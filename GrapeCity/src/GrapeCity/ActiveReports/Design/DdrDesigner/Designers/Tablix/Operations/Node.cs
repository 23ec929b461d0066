using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
	/// <summary>
	/// Contains methods for the <see cref="INode"/> interface.
	/// </summary>
	internal static class Node
	{
		/// <summary>
		/// Gets whether the node has size.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>True if the node has size; otherwise, false.</returns>
		public static bool HasSize(this INode node) => node.Size > PageReportModel.Length.Zero;
		/// <summary>
		/// Gets whether the node is colored.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>True if the node is colored; otherwise, false.</returns>
		public static bool IsColored(this INode node) => node.Color != null;
		/// <summary>
		/// Gets whether the node is a root node.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>True if the node is a root node; otherwise, false.</returns>
		public static bool IsRootNode(this INode node) => node.Parent == null;
		/// <summary>
		/// Gets the level of the node.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>The level of the node.</returns>
		public static int Level(this INode node)
		{
			// The level is the index of the node's start position among the root's level bounds; a
			// start position that is not one of those bounds yields -1.
			PageReportModel.Length startPos = node.StartPos();
			// IndexOf uses equality of Length values, so the start position must match a bound
			// exactly, not merely fall inside a level.
			return node.FindRoot().LevelsBounds().ToList().IndexOf(startPos);
		}
	}
}
