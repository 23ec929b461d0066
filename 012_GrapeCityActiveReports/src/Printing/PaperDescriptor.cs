using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Describes a paper size: its kind, name and dimensions.
    /// </summary>
    public struct PaperDescriptor
    {
        /// <summary>
        /// Gets or sets the paper kind.
        /// </summary>
        public PaperKind PaperKind { get; set; }

        /// <summary>
        /// Gets or sets the paper width.
        /// </summary>
        public Length Width { get; set; }

        /// <summary>
        /// Gets or sets the paper height.
        /// </summary>
        public Length Height { get; set; }

        /// <summary>
        /// Gets or sets the paper name.
        /// </summary>
        public string PaperName { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="T:PaperDescriptor"/> structure.
        /// </summary>
        public PaperDescriptor(PaperKind paperKind, Length width, Length height)
            : this()
        {
            // The : this() call is required because, in this C# version, a struct's auto-property
            // setters cannot run until every field has been assigned.
            this.PaperKind = paperKind;
            // The name starts empty, not null. The constructor does not resolve a display name.
            PaperName = string.Empty;
            Width = width;
            Height = height;
        }
    }
}
