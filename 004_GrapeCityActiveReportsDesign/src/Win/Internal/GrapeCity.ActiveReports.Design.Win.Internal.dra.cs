/*
 * Keeps a list of word-wrap points for an editor's text and uses it to convert positions between
 * real lines and wrapped display lines. Each Point stores a character offset in X and a real line
 * number in Y. The display line of a piece of text is its real line plus the number of wrap points
 * before it. The comparers let FindLast and FindExact search the list by real or display
 * coordinates, and both conversion methods call the owner's EnsureWrapped before searching.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class LineWrapIndex : DisplayLineBase, VelneNo.Syntax.IStringList, System.Collections.Generic.IList<string>, System.Collections.Generic.ICollection<string>, System.Collections.Generic.IEnumerable<string>, System.Collections.IEnumerable, VelneNo.Syntax.IImport, VelneNo.Syntax.IExport, dxf, dvc, dxh, VelneNo.Common.IUpdate, dxx, IDisplayLines, dxb, dxc
	{
		class PointOrderComparer : System.Collections.Generic.IComparer<System.Drawing.Point>
		{
			public int Compare(System.Drawing.Point x, System.Drawing.Point y)
			{
				// Orders points by line, then by offset within the line; AddItem uses this order
				// to find an exact match or an insertion place.
				int result = x.Y - y.Y;
				if (result == 0)
				{
					result = x.X - y.X;
				}

				return result;
			}
		}

		class LineComparer : System.Collections.Generic.IComparer<System.Drawing.Point>
		{
			public int Compare(System.Drawing.Point x, System.Drawing.Point y)
			{
				// Ignores X, so ClearLines can search by line number alone.
				return x.Y - y.Y;
			}
		}

		class ClampedWrapComparer : System.Collections.Generic.IComparer<System.Drawing.Point>
		{
			public int Compare(System.Drawing.Point x, System.Drawing.Point y)
			{
				// Clamps negative differences to zero, so a point before the searched one compares
				// as equal rather than smaller; GetDisplayPoint and LineToDisplayLine search with
				// it.
				int result = x.Y - y.Y;
				if (result == 0)
				{
					result = System.Math.Max(x.X - y.X, 0);
				}
				else
				{
					result = System.Math.Max(result, 0);
				}

				return result;
			}
		}

		partial class DisplayWrapComparer
			: System.Collections.Generic.IComparer<System.Drawing.Point>
		{
			public DisplayWrapComparer(WrapPointList wrapList)
			{
				list = wrapList;
			}

			public int Compare(System.Drawing.Point x, System.Drawing.Point y)
			{
				// Compares the stored real line plus CompareIndex plus one against the searched
				// display line, clamping negative results to zero.
				return System.Math.Max(x.Y + list.CompareIndex + 1 - y.Y, 0);
			}
		}

		internal partial class WrapPointList : SortedItemList<System.Drawing.Point>
		{
			private void GetPosAndLen(int line, int index, ref int pos, ref int len)
			{
				if (index >= 0)
				{
					System.Drawing.Point point = this[index];
					// Subtracting the index+1 wraps before it from the display line gives the real
					// line; the wrap's offset counts only if it lies on that real line.
					if (point.Y == line - index - 1)
					{
						pos = point.X;
					}
				}

				if (index + 1 < Count)
				{
					System.Drawing.Point next = this[index + 1];
					// Length is set only when the next wrap is on the same real line; otherwise
					// len keeps the caller's value, such as int.MaxValue for the last piece of a
					// line.
					if (next.Y == line - index - 1)
					{
						len = next.X - pos;
					}
				}
			}

			public void GetWrapBounds(int line, ref int pos, ref int len)
			{
				if (Count > 0)
				{
					int index; if (!FindLast(new System.Drawing.Point(0, line), out index, displayWrapComparer)) { index = -1; }
					GetPosAndLen(line, index, ref pos, ref len);
				}
			}

			public void GetRealPoint(ref System.Drawing.Point point, bool clip, ref bool beyondEnd)
			{
				owner.EnsureWrapped(point.Y, true);
				int index, displayLine = point.Y;
				if (FindLast(new System.Drawing.Point(0, point.Y), out index, displayWrapComparer))
				{
					System.Drawing.Point wrap = this[index];
					// Turns the display line back into a real line; with the example above,
					// display (5,4) becomes real (45,3).
					point.Y -= index + 1;
					if (wrap.Y == point.Y && point.X != int.MaxValue)
					{
						point.X += wrap.X;
					}
				}
				else
				{
					index = -1;
				}

				beyondEnd = false;
				// len starts at int.MaxValue to mark a piece with no end, in which case beyondEnd
				// stays false and no clipping happens.
				int pos = 0, len = int.MaxValue;
				GetPosAndLen(displayLine, index, ref pos, ref len);
				if (len != int.MaxValue)
				{
					beyondEnd = point.X >= pos + len;
					if (clip && beyondEnd)
					{
						point.X = pos + len;
					}
				}
			}

			public void GetDisplayPoint(ref System.Drawing.Point point, bool keepOnPrevious)
			{
				owner.EnsureWrapped(point.Y, false);
				System.Drawing.Point wrap; int index;
				if (FindLast(point, out index, realWrapComparer))
				{
					wrap = this[index];
					// With keepOnPrevious, a point exactly on a wrap stays at the end of the
					// previous display piece: real (80,3) in the example becomes (40,4) instead of
					// (0,5).
					if (keepOnPrevious && wrap.X == point.X && wrap.Y == point.Y)
					{
						if (index > 0)
						{
							wrap = this[index - 1];
							if (wrap.Y == point.Y)
							{
								point.X -= wrap.X;
							}
						}

						point.Y += index;
					}
					else
					{
						if (wrap.Y == point.Y && point.X != int.MaxValue)
						{
							point.X -= wrap.X;
						}

						point.Y += index + 1;
					}
				}
			}

			public int LineToDisplayLine(int line)
			{
				int index; System.Drawing.Point point = new System.Drawing.Point(int.MaxValue, line);
				if (FindLast(point, out index, realWrapComparer))
				{
					return line + index + 1;
				}

				return line;
			}

			public System.Drawing.Point AddItem(int line, int pos)
			{
				int index; System.Drawing.Point point = new System.Drawing.Point(pos, line);
				// An existing point at the same line and offset is overwritten, so the list never
				// holds duplicates.
				if (FindExact(point, out index, wrapComparer))
				{
					this[index] = point;
				}
				else
				{
					Insert(index, point);
				}

				return point;
			}

			public void ClearLines(int first, int last)
			{
				// Scans backward from the last point on line `last` and stops at the first point
				// below `first`; this relies on the points being ordered by line.
				int index; FindLast(new System.Drawing.Point(0, last), out index, lineWrapComparer); int line; for (int i = System.Math.Min(index, Count - 1); i >= 0; i--)
				{
					line = this[i].Y; if (line >= first && line <= last)
					{
						RemoveAt(i);
					}
					else
					if (line < first)
					{
						break;
					}
				}
			}

			public WrapPointList(LineWrapIndex lineWrapIndex)
			{
				owner = lineWrapIndex;
				wrapComparer = new PointOrderComparer();
				lineWrapComparer = new LineComparer();
				realWrapComparer = new ClampedWrapComparer();
				// DisplayWrapComparer takes this list because it reads CompareIndex from it during
				// comparisons.
				displayWrapComparer = new DisplayWrapComparer(this);
			}
		}
	}
}
