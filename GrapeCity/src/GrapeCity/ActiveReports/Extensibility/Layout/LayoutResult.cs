using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Represents result of layout
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1815:OverrideEqualsAndOperatorEqualsOnMedStructs",
        Justification = "Not used as map key or compared")]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    public struct LayoutResult
    {
        private readonly IContentRange contentRange;
        private LayoutStatus layoutStatus;
        private readonly SizeF actualSize;
        private readonly ILayoutArea area;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutResult"/> structure
        /// </summary>
        /// <param name="contentRange">Content range</param>
        /// <param name="layoutStatus">Details of layout status</param>
        /// <param name="actualSize">Actual size</param>
        public LayoutResult(IContentRange contentRange, LayoutStatus layoutStatus, SizeF actualSize)
            : this(null, contentRange, layoutStatus, actualSize)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutResult"/> structure
        /// </summary>
        /// <param name="area">Layout area</param>
        /// <param name="contentRange">Content range</param>
        /// <param name="layoutStatus">Details of layout status</param>
        /// <param name="actualSize">Actual size</param>

        public LayoutResult(ILayoutArea area, IContentRange contentRange, LayoutStatus layoutStatus, SizeF actualSize)
        {
            // Only layoutStatus stays mutable, so that SetLayoutStatus and the Continue setters
            // can change it. Because this is a struct, those changes affect only the copy they are
            // called on.
            this.area = area;
            this.contentRange = contentRange;
            this.layoutStatus = layoutStatus;
            this.actualSize = actualSize;
        }

        /// <summary>
        /// Gets content range of laid out content
        /// </summary>
        /// <remarks>
        /// Content range can be <em>null</em> if there's no content left after the layout. In this case layout status has to be
        /// <see cref="GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent"/>.
        /// </remarks>
        public IContentRange ContentRange
        {
            get
            {
                return contentRange;
            }
        }

        /// <summary>
        /// Gets layout status of this result
        /// </summary>
        /// <seealso cref="GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus"/>
        public LayoutStatus LayoutStatus
        {
            get { return layoutStatus; }
        }

        /// <summary>
        /// Sets the layout status.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetLayoutStatus(LayoutStatus value)
        {
            // The status changes only on this copy, so a result held in a readonly field or
            // returned by value will not see the change.
            layoutStatus = value;
        }

        /// <summary>
        /// Gets the actual size of layout performed.
        /// </summary>
        /// <remarks><para>Actual size is the size of the content that was laid out.</para>
        /// <para>Components should return actual size of the widest/tallest content preset in the area, since
        /// this information is used for determining indirect page breaks</para>
        /// </remarks>
        public SizeF ActualSize
        {
            get { return this.actualSize; }
        }

        /// <summary>
        /// Gets the area that contains result of this layout.
        /// </summary>
        public ILayoutArea LayoutArea
        {
            get { return this.area; }
        }

        /// <summary>
        /// Returns an empty <see cref="LayoutResult"/> instance.
        /// </summary>
        /// <returns>Empty layout result with <see cref="LayoutStatus"/> set to NoContent.
        /// Layout status is set to <see cref="GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent"/></returns>
        public static LayoutResult EmptyResult()
        {
            // The range is null and the size is zero. NoContent is the status the ContentRange
            // remarks pair with a null range.
            return new LayoutResult(null, GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent, new SizeF());
        }

        /// <summary>
        /// Returns an empty <see cref="LayoutResult"/> instance.
        /// </summary>
        /// <returns>Empty layout result with <see cref="LayoutStatus"/> set to NoContent
        /// and <see cref="ActualSize"/> set to provided value.</returns>
        public static LayoutResult EmptyResult(SizeF actualSize)
        {
            return new LayoutResult(null, GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent, actualSize);
        }


        /// <summary>
        /// Returns a complete <see cref="LayoutResult"/> instance.
        /// </summary>
        /// <returns>Complete layout result with layout status set to Complete.</returns>
        public static LayoutResult CompleteResult()
        {
            return new LayoutResult(null, GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete, new SizeF());
        }

        /// <summary>
        /// Gets a value indicating whether layout result contains any content.
        /// </summary>
        public bool HasContent
        {
            // A result has content when either the SomeContent flag or the Complete flag is set.
            get { return ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.SomeContent) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.SomeContent) || ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete); }
        }

        /// <summary>
        /// Gets or sets a value indicating horizontal continuation of layout result.
        /// </summary>
        public bool ContinueHorizontally
        {
            get { return (layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueHorizontally) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueHorizontally; }
            set
            {
                // Continuing on an axis means the layout is no longer complete. Complete is
                // swapped for SomeContent so that HasContent stays true.
                if (value)
                {
                    if ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete)
                    {
                        layoutStatus &= ~LayoutStatus.Complete;
                        layoutStatus |= LayoutStatus.SomeContent;
                    }
                    layoutStatus |= GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueHorizontally;
                }
                else
                {
                    // Clearing the flag does not put back a Complete flag that the setter removed
                    // earlier.
                    layoutStatus &= ~LayoutStatus.ContinueHorizontally;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating vertical continuation of layout result.
        /// </summary>
        public bool ContinueVertically
        {
            get { return (layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueVertically) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueVertically; }
            set
            {
                if (value)
                {
                    // The same Complete-to-SomeContent swap is made here as for horizontal
                    // continuation.
                    if ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete)
                    {
                        layoutStatus &= ~LayoutStatus.Complete;
                        layoutStatus |= LayoutStatus.SomeContent;
                    }
                    layoutStatus |= GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueVertically;
                }
                else
                {
                    layoutStatus &= ~GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueVertically;
                }
            }
        }

        /// <summary>
        /// Gets vertical implied page break
        /// </summary>
        /// <remarks>
        /// Implied page break happens when layout is not forced yet there still content. This usually happens when a table
        /// returns result that has some content therefore breaking the page.
        /// </remarks>
        public bool ImpliedVerticalBreak
        {
            get
            {
                // An implied break needs NoContent and ContinueVertically to be set together,
                // without a forced vertical page break.
                return ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent) &&
                       ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueVertically) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ContinueVertically) && !((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ForcedVerticalPageBreak) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ForcedVerticalPageBreak);
            }
        }

        /// <summary>
        /// Indicates whether the forced vertical break occurred.
        /// </summary>
        /// <seealso cref="LayoutStatus.ForcedVerticalPageBreak"/>
        public bool ForcedVerticalBreak
        {
            get
            {
                return ((layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ForcedVerticalPageBreak) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.ForcedVerticalPageBreak);
            }
        }

        /// <summary>
        /// Gets a value indicating whether layout has been completed ie no content left to lay out.
        /// </summary>
        public bool Complete
        {
            get { return (layoutStatus & GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete) == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.Complete; }
        }

        /// <summary>
        /// Is this result empty - no content
        /// </summary>
        public bool IsEmpty
        {
            // This needs an exact match, so NoContent combined with any continuation flag does not
            // count as empty.
            get { return layoutStatus == GrapeCity.ActiveReports.Extensibility.Layout.LayoutStatus.NoContent; }
        }

        ///<summary>
        ///Returns a copy of this layout result with the specified content range.
        /// </summary>
        public LayoutResult SetRange(ContentRange range)
        {
            // The layout area is dropped here, since the three-argument constructor sets it to
            // null.
            return new LayoutResult(range, this.LayoutStatus, ActualSize);
        }
    }
}
