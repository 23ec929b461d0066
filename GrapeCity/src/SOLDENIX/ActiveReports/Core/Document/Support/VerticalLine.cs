/*
 * Represents one vertical line of a table layout: its bounds, links to the previous and next lines
 * forming a chain, and two lazily created lists of the cells on either side. Reset empties the
 * line for reuse, while Dispose releases the lists and links once.
 */
namespace GrapeCity.ActiveReports.Core.Document.Support
{
    using System.Drawing;
    using System.Text;
    using System.Collections;

    internal sealed class VerticalLine : System.IDisposable
    {
        private RectangleF bounds;
        private bool disposed;
        /// <summary>
        /// Stays null until LeftCells or RightCells is first read; ToString omits the count of a
        /// list that was never created.
        /// </summary>
        private ArrayList leftCells;
        /// <summary>
        /// This class does not keep NextLine and PrevLine symmetric, so callers must set both
        /// directions of a link.
        /// </summary>
        private VerticalLine nextLine; //Next Line
        private VerticalLine prevLine; //Prev Line
        private ArrayList rightCells;

        /// <summary>
        /// Holds Cells directed from right to left.
        /// </summary>
        public ArrayList LeftCells
        {
            // Created on demand, so reading it even after Dispose yields a fresh empty list.
            get
            {
                if (leftCells == null)
                {
                    leftCells = new ArrayList();
                }
                return leftCells;
            }
        }

        /// <summary>
        /// Holds Cells directed from left to right.
        /// </summary>
        public ArrayList RightCells
        {
            get
            {
                if (rightCells == null)
                {
                    rightCells = new ArrayList();
                }
                return rightCells;
            }
        }

        public RectangleF Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }

        public VerticalLine PrevLine
        {
            get
            {
                return prevLine;
            }
            set
            {
                prevLine = value;
            }
        }

        public VerticalLine NextLine
        {
            get
            {
                return nextLine;
            }
            set
            {
                nextLine = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeat calls no-ops. The lists are emptied and dropped and the
        /// links cleared, but neither neighbouring lines nor the cells are disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!disposed)
                {
                    if (leftCells != null)
                    {
                        leftCells.Clear();
                        leftCells = null;
                    }

                    if (rightCells != null)
                    {
                        rightCells.Clear();
                        rightCells = null;
                    }

                    prevLine = null;
                    nextLine = null;

                    disposed = true;
                }
            }
        }

        /// <summary>
        /// Unlike Dispose, keeps the list objects for reuse and leaves the disposed flag unchanged.
        /// </summary>
        public void Reset()
        {
            if (leftCells != null)
            {
                leftCells.Clear();
            }

            if (rightCells != null)
            {
                rightCells.Clear();
            }

            bounds = RectangleF.Empty;
            prevLine = null;
            nextLine = null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("\tVertical Line, Bounds {0}\r\n", bounds);
            if (leftCells != null) sb.AppendFormat("\tLeft Cells Count: {0}\r\n", leftCells.Count);
            if (rightCells != null) sb.AppendFormat("\tRight Cells Count: {0}\r\n", rightCells.Count);
            return sb.ToString();
        }
    }
}
