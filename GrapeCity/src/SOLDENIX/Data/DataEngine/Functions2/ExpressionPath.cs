/*
 * Turns path strings made of a one-letter prefix, an underscore and indices into a PathItemType
 * plus an index array, and formats such paths back to text.
 */
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.Data.DataEngine.Functions2
{
	internal struct ExpressionPath
	{
		internal PathItemType PathType;

		internal int[] Indices;

		internal static ExpressionPath Parse(string text)
		{
			string[] array = text.Split('_');
			// The prefixes map R to Region, C to Column, G to Group, M to Member, S to List and T
			// to GrandTotal; any other prefix gives Unknown.
			PathItemType pathType = ((!array[0].Equals("R")) ? ((!array[0].Equals("C")) ? ((!array[0].Equals("G")) ? ((!array[0].Equals("M")) ? ((!array[0].Equals("S")) ? ((!array[0].Equals("T")) ? PathItemType.Unknown : PathItemType.GrandTotal) : PathItemType.List) : PathItemType.Member) : PathItemType.Group) : PathItemType.Column) : PathItemType.Region);
			IEnumerable<int> indices;
			switch (pathType)
			{
			case PathItemType.Region:
			case PathItemType.Group:
			case PathItemType.Member:
				// For example, "G_1,,3" yields [1,3] because empty parts are skipped; "G" alone
				// throws IndexOutOfRangeException, and a non-numeric part throws FormatException.
				indices = (from part in array[1].Split(',')
				where part.Length > 0
				select int.Parse(part)).ToArray();
				break;
			default:
				indices = new int[0];
				break;
			}
			return new ExpressionPath(pathType, indices.ToArray());
		}

		internal bool IsRegion
		{
			get
			{
				return PathType == PathItemType.Region;
			}
		}

		internal ExpressionPath(PathItemType pathType, int[] indices)
		{
			PathType = pathType;
			Indices = indices;
		}

		public override string ToString()
		{
			// Writes the enum name and underscore-joined indices, so Group with [1,3] gives
			// "Group_1_3"; a null Indices adds nothing after the underscore.
			return $"{PathType}_" + string.Join("_", Indices ?? new int[0]);
		}
	}
}
