/*
 * Describes a cell border as five edges (left, top, right, bottom, diagonal) plus two diagonal
 * direction flags, with value equality over all seven parts. The edges are created once and have
 * no setters, so callers change them in place through the returned BorderEdge objects; Equals and
 * GetHashCode see those changes, so a record changed after it is stored as a hash key no longer
 * hashes to where it was stored.
 */
using System;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal sealed class BorderRecord
    {
        private bool diagonalDown;
        private bool diagonalUp;
        private BorderEdge left;
        private BorderEdge top;
        private BorderEdge right;
        private BorderEdge bottom;
        private BorderEdge diagonal;

        /// <summary>
        /// All five edges exist from construction, so Equals and GetHashCode can call into them
        /// without null checks.
        /// </summary>
        public BorderRecord()
        {
            left = new BorderEdge();
            top = new BorderEdge();
            right = new BorderEdge();
            bottom = new BorderEdge();
            diagonal = new BorderEdge();
        }

        public bool DiagonalDown
        {
            get
            {
                return diagonalDown;
            }

            set
            {
                diagonalDown = value;
            }
        }

        public bool DiagonalUp
        {
            get
            {
                return diagonalUp;
            }

            set
            {
                diagonalUp = value;
            }
        }

        public BorderEdge Left
        {
            get
            {
                return left;
            }
        }

        public BorderEdge Top
        {
            get
            {
                return top;
            }
        }

        public BorderEdge Right
        {
            get
            {
                return right;
            }
        }

        public BorderEdge Bottom
        {
            get
            {
                return bottom;
            }
        }

        public BorderEdge Diagonal
        {
            get
            {
                return diagonal;
            }
        }

        /// <summary>
        /// Equal only when every edge matches by BorderEdge value equality and both diagonal flags
        /// match; any argument that is not a BorderRecord, null included, gives false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var border = obj as BorderRecord;
            if (border == null) return false;
            if (left.Equals(border.Left))
                if (top.Equals(border.Top) && right.Equals(border.Right) && bottom.Equals(border.Bottom) &&
                    diagonal.Equals(border.Diagonal) && diagonalDown == border.DiagonalDown)
                    return diagonalUp == border.DiagonalUp;
            return false;
        }

        public override int GetHashCode()
        {
            // XOR of every part's hash; two records that Equals accepts always hash alike, since
            // each part Equals checks is included.
            return left.GetHashCode() ^ top.GetHashCode() ^ right.GetHashCode() ^ bottom.GetHashCode() ^ diagonal.GetHashCode() ^ diagonalDown.GetHashCode() ^ diagonalUp.GetHashCode();
        }
    }
}
