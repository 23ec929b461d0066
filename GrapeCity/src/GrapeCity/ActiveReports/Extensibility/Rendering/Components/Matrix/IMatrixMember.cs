using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
    /// <summary>
    /// Property values of MatrixMember report item.
    /// </summary>
    public interface IMatrixMember : IGroup, ISectionRegion
    {
        /// <summary>
        /// Gets Width.
        /// </summary>
        Length Width { get; }

        /// <summary>
        /// Gets Height.
        /// </summary>
        Length Height { get; }

        /// <summary>
        /// Gets Parent.
        /// </summary>
        IMatrixMember Parent { get; }

        /// <summary>
        /// Gets Children.
        /// </summary>
        IItemCollection<IMatrixMember> Children { get; }

        /// <summary>
        /// Gets value indicating whether this is static member.
        /// </summary>
        bool IsStatic { get; }

        /// <summary>
        /// Gets value indicating whether this is total member.
        /// </summary>
        bool IsTotal { get; }

        /// <summary>
        /// Gets MemberCellIndex.
        /// </summary>
        int MemberCellIndex { get; }

        /// <summary>
        /// Gets RowSpan.
        /// </summary>
        int RowSpan { get; }

        /// <summary>
        /// Gets ColumnSpan.
        /// </summary>
        int ColumnSpan { get; }

        /// <summary>
        /// Gets ReportItem.
        /// </summary>
        IReportItem ReportItem { get; }

        /// <summary>
        /// Gets StaticIndex.
        /// </summary>
        int StaticIndex { get; }

        /// <summary>
        /// Gets GroupingIndex.
        /// </summary>
        int GroupingIndex { get; }

        /// <summary>
        /// Gets AllChildren.
        /// </summary>
        IItemCollection<IMatrixMember> AllChildren { get; }

        /// <summary>
        /// Gets DataMemberId.
        /// </summary>
        int DataMemberId { get; }
    }
}
