/*
 * Immutable value types that group barcode settings for the designer: quiet-zone margins,
 * supplement options, and the row count for stacked expanded symbols. Each struct takes all its
 * values in its constructor and exposes them only through get-only properties. The Description
 * attributes on those properties carry resource-style keys rather than display text.
 * LayoutKind.Auto lets the runtime choose the field order, so these structs have no fixed memory
 * layout to rely on when passing them to unmanaged code.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	[StructLayout(LayoutKind.Auto)]
	internal struct DesignQuietZone
    {
        private readonly Length left;
        private readonly Length right;
        private readonly Length _top;
        private readonly Length _bottom;

        /// <summary>
        /// The parameters come in left, right, top, bottom order, not top-first, so callers must
        /// pass the margins in that sequence.
        /// </summary>
        public DesignQuietZone(Length left, Length right, Length top, Length bottom)
        {
            this.left = left;
            this.right = right;
            _top = top;
            _bottom = bottom;
        }

		[Description("Desc_Barcode_QuietZoneLeft")]
        public Length Left { get => left; }

        [Description("Desc_Barcode_QuietZoneRight")]
        public Length Right { get => right; }

        [Description("Desc_Barcode_QuietZoneTop")]
        public Length Top { get => _top; }

        [Description("Desc_Barcode_QuietZoneBottom")]
        public Length Bottom { get => _bottom; }
    }

	[StructLayout(LayoutKind.Auto)]
    internal struct DesignSupplementOptions
    {
        private readonly ExpressionInfo _value;
        private readonly BarCodeCaptionPosition _captionLocation;
        private readonly Length _barHeight;
        private readonly Length _spacing;

        /// <summary>
        /// The arguments are stored unchanged; nothing checks or normalises the expression or the
        /// lengths.
        /// </summary>
        public DesignSupplementOptions(ExpressionInfo value, BarCodeCaptionPosition captionLocation, Length barHeight, Length spacing)
        {
            _value = value;
            _captionLocation = captionLocation;
            _barHeight = barHeight;
            _spacing = spacing;
        }

        [Description("Desc_Barcode_SupplementText")]
        public ExpressionInfo Value { get => _value; }

        [Description("Desc_Barcode_SupplementCaptionPosition")]
        public BarCodeCaptionPosition CaptionLocation { get => _captionLocation; }

        [Description("Desc_Barcode_SupplementBarHeight")]
        public Length BarHeight { get => _barHeight; }

        [Description("Desc_Barcode_SupplementSpacing")]
        public Length Spacing { get => _spacing; }
    }

	[StructLayout(LayoutKind.Auto)]
    internal struct DesignRssExpandedStackedOptions
    {
        private readonly int _rowCount;

        /// <summary>
        /// No range check is done, so zero or negative row counts are stored as given.
        /// </summary>
        public DesignRssExpandedStackedOptions(int rowCount)
        {
            _rowCount = rowCount;
        }

        [Description("Desc_RssExpandedStackedOptions_RowCount")]
        public int RowCount { get => _rowCount; }
    }
}
