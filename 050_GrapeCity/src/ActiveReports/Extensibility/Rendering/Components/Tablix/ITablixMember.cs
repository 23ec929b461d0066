using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixMember interface. This interface defines properties that return a
    ///  ITablixMember object.
    /// </summary>
    public interface ITablixMember : IToggleReceiver, ISectionRegion, IDocumentMapItem
    {
        /// <summary>
        /// Returns the child members.
        /// </summary>
        IItemCollection<ITablixMember> Children { get; }

        /// <summary>
        /// Returns the name of the data element.
        /// </summary>
        string DataElementName { get; }

        /// <summary>
        /// Returns the data element style.
        /// </summary>
        DataElementOutput DataElementOutput { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the members are fixed
        /// data elements. This property is true, the members are fixed data elements.
        /// </summary>
        bool FixedData { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the members are hidden.
        /// This property is true, the members are hidden.
        /// </summary>
        bool HideIfNoRows { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the members are columns.
        /// This property is true, the members are columns.
        /// </summary>
        bool IsColumn { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the group is static.
        /// This property is true, the group is static.
        /// </summary>
        bool IsStatic { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the group is collection member.
        /// This property is true, the group is collection member.
        /// </summary>
        bool IsCollection { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the group members will be rendered.
        /// This property is true, the group members will be rendered.
        /// </summary>
        bool RenderMembers { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the member will be kept together.
        /// This property is true, the member will be kept together.
        /// </summary>
        bool KeepTogether { get; }

        /// <summary>
        /// Returns a boolean value that determines whether the member will be repeated on each new page.
        /// This property is true,the member will be repeated on each new page.
        /// </summary>
        bool RepeatOnNewPage { get; }

        /// <summary>
        /// Returns the KeepWithGroup property value.
        /// </summary>
        KeepWithGroup KeepWithGroup { get; }

        /// <summary>
        /// Returns the ITablixHeader object to get the properties of the header.
        /// </summary>
        ITablixHeader TablixHeader { get; }

        /// <summary>
        /// Returns an index value that represents the child index within the parent.
        /// </summary>
        int MemberCellIndex { get; }

        /// <summary>
        /// Returns the page break location.
        /// </summary>
        PageBreakLocation PageBreak { get; }

        /// <summary>
        /// Returns the EndSection property value.
        /// </summary>
        EndSection EndSection { get; }

        /// <summary>
        /// These four flags are get-only like the rest of this interface, so through it a caller
        /// can only read what the implementation reports for each member.
        /// </summary>
        bool IsAlwaysVisible { get; }
        bool IsExtraTotal { get; }
        bool IsZeroSpan { get; }
        bool PrintFooterAtBottom { get; }
    }
}
