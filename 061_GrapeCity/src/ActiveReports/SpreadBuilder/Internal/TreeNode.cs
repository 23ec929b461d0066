/*
 * The self-referencing constraint types Parent and Children as the derived class; setting Parent
 * does not touch Children, so callers set both.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	internal class TreeNode<T> : TreeNodeInfo where T : TreeNode<T>
	{
		private T parent;

		public T Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		public System.Collections.Generic.List<T> Children
		{
			get
			{
				return children;
			}
		}

		private readonly System.Collections.Generic.List<T> children =
			new System.Collections.Generic.List<T>();
	} // EOC
} // EON
