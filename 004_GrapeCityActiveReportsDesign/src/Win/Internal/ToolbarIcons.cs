/*
 * Supplies the designer's toolbar with shared icon objects, one public static field per command.
 * Each field is built by a collection initializer that pairs the three IconSize keys with
 * delegates returning ToolbarImages resources. Every field maps Small to the resource suffixed
 * _16px, Medium to _24px and Large to _32px. The delegates only name a resource; its property is
 * read when a consumer calls the delegate, not when the field is set. No call order is needed,
 * since the fields are ready once the type initializes.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// The class holds only static fields, so an instance would carry no state. Every caller
    /// reading a field gets the same Icon object, and any change made to that object is seen by all
    /// of them.
    /// </summary>
    internal class ToolbarIcons
    {

        /// <summary>
        /// The initializer becomes a new Icon followed by three Add calls, each with a size and a
        /// delegate, in the listed order. For this to compile, Icon must expose a matching Add and
        /// be enumerable. Static initializers run in the order the fields appear, and an exception
        /// from any of them surfaces as a TypeInitializationException on first use of the class.
        /// </summary>
        public static Icon CmdNoBorders = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdNoBorders_16px },
            { IconSize.Medium, () => ToolbarImages.CmdNoBorders_24px },
            { IconSize.Large, () => ToolbarImages.CmdNoBorders_32px }
        };

        /// <summary>
        /// The lambda body runs again on each call of the delegate. Whether the returned image is
        /// reused or rebuilt depends on ToolbarImages and Icon, not on this field.
        /// </summary>
        public static Icon CmdOutBorders = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdOutBorders_16px },
            { IconSize.Medium, () => ToolbarImages.CmdOutBorders_24px },
            { IconSize.Large, () => ToolbarImages.CmdOutBorders_32px }
        };

        /// <summary>
        /// The Top, Bottom, Left and Right border entries form a set of four with the same
        /// three-size shape. A new side-specific entry should copy that shape exactly; a misspelled
        /// resource name fails at compile time, not at run time.
        /// </summary>
        public static Icon CmdTopBorder = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdTopBorder_16px },
            { IconSize.Medium, () => ToolbarImages.CmdTopBorder_24px },
            { IconSize.Large, () => ToolbarImages.CmdTopBorder_32px }
        };

        public static Icon CmdBottomBorder = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdBottomBorder_16px },
            { IconSize.Medium, () => ToolbarImages.CmdBottomBorder_24px },
            { IconSize.Large, () => ToolbarImages.CmdBottomBorder_32px }
        };

        public static Icon CmdLeftBorder = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdLeftBorder_16px },
            { IconSize.Medium, () => ToolbarImages.CmdLeftBorder_24px },
            { IconSize.Large, () => ToolbarImages.CmdLeftBorder_32px }
        };

        /// <summary>
        /// Right closes the four side entries; together with NoBorders and OutBorders above, that
        /// makes six border-related fields, each registering Small, Medium and Large.
        /// </summary>
        public static Icon CmdRightBorder = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdRightBorder_16px },
            { IconSize.Medium, () => ToolbarImages.CmdRightBorder_24px },
            { IconSize.Large, () => ToolbarImages.CmdRightBorder_32px }
        };

        /// <summary>
        /// Consumers bind to the field name, not to the image. Renaming this or any field breaks
        /// every reference to it outside this class.
        /// </summary>
        public static Icon CmdNewReport = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdNewReport_16px },
            { IconSize.Medium, () => ToolbarImages.CmdNewReport_24px },
            { IconSize.Large, () => ToolbarImages.CmdNewReport_32px }
        };

        /// <summary>
        /// ZoomOut and ZoomIn come as a pair. The 24px variant is keyed as Medium, so a consumer
        /// asking for Medium gets the middle image of the three.
        /// </summary>
        public static Icon CmdZoomOut = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdZoomOut_16px },
            { IconSize.Medium, () => ToolbarImages.CmdZoomOut_24px },
            { IconSize.Large, () => ToolbarImages.CmdZoomOut_32px }
        };

        public static Icon CmdZoomIn = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdZoomIn_16px },
            { IconSize.Medium, () => ToolbarImages.CmdZoomIn_24px },
            { IconSize.Large, () => ToolbarImages.CmdZoomIn_32px }
        };

        /// <summary>
        /// This entry has no paired counterpart like the zoom fields, but it still registers all
        /// three sizes.
        /// </summary>
        public static Icon CmdActualSize = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdActualSize_16px },
            { IconSize.Medium, () => ToolbarImages.CmdActualSize_24px },
            { IconSize.Large, () => ToolbarImages.CmdActualSize_32px }
        };

        /// <summary>
        /// The grid entry sits apart from the six alignment fields that follow. Those run left,
        /// vertical centers, right, then top, horizontal centers, bottom.
        /// </summary>
        public static Icon CmdAlignToGrid = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignToGrid_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignToGrid_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignToGrid_32px }
        };

        public static Icon CmdAlignLeft = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignLeft_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignLeft_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignLeft_32px }
        };

        public static Icon CmdAlignVerticalCenters = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignVerticalCenters_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignVerticalCenters_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignVerticalCenters_32px }
        };

        public static Icon CmdAlignRight = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignRight_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignRight_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignRight_32px }
        };

        public static Icon CmdAlignTop = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignTop_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignTop_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignTop_32px }
        };

        public static Icon CmdAlignHorizontalCenters = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignHorizontalCenters_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignHorizontalCenters_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignHorizontalCenters_32px }
        };

        public static Icon CmdAlignBottom = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdAlignBottom_16px },
            { IconSize.Medium, () => ToolbarImages.CmdAlignBottom_24px },
            { IconSize.Large, () => ToolbarImages.CmdAlignBottom_32px }
        };

        /// <summary>
        /// The three control-size entries cover width, height and both. CmdSizeToGrid after them
        /// follows the same pattern with its own resources.
        /// </summary>
        public static Icon CmdSizeToControlWidth = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdSizeToControlWidth_16px },
            { IconSize.Medium, () => ToolbarImages.CmdSizeToControlWidth_24px },
            { IconSize.Large, () => ToolbarImages.CmdSizeToControlWidth_32px }
        };

        public static Icon CmdSizeToControlHeight = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdSizeToControlHeight_16px },
            { IconSize.Medium, () => ToolbarImages.CmdSizeToControlHeight_24px },
            { IconSize.Large, () => ToolbarImages.CmdSizeToControlHeight_32px }
        };

        public static Icon CmdSizeToControl = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdSizeToControl_16px },
            { IconSize.Medium, () => ToolbarImages.CmdSizeToControl_24px },
            { IconSize.Large, () => ToolbarImages.CmdSizeToControl_32px }
        };

        public static Icon CmdSizeToGrid = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdSizeToGrid_16px },
            { IconSize.Medium, () => ToolbarImages.CmdSizeToGrid_24px },
            { IconSize.Large, () => ToolbarImages.CmdSizeToGrid_32px }
        };

        /// <summary>
        /// Horizontal spacing has four entries: MakeEqual, Increase, Decrease and Concatenate. The
        /// vertical block starting at CmdVertSpaceMakeEqual mirrors them name for name, so the
        /// matching icon is found by swapping the Horiz prefix for Vert.
        /// </summary>
        public static Icon CmdHorizSpaceMakeEqual = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdHorizSpaceMakeEqual_16px },
            { IconSize.Medium, () => ToolbarImages.CmdHorizSpaceMakeEqual_24px },
            { IconSize.Large, () => ToolbarImages.CmdHorizSpaceMakeEqual_32px }
        };

        public static Icon CmdHorizSpaceIncrease = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdHorizSpaceIncrease_16px },
            { IconSize.Medium, () => ToolbarImages.CmdHorizSpaceIncrease_24px },
            { IconSize.Large, () => ToolbarImages.CmdHorizSpaceIncrease_32px }
        };

        public static Icon CmdHorizSpaceDecrease = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdHorizSpaceDecrease_16px },
            { IconSize.Medium, () => ToolbarImages.CmdHorizSpaceDecrease_24px },
            { IconSize.Large, () => ToolbarImages.CmdHorizSpaceDecrease_32px }
        };

        public static Icon CmdHorizSpaceConcatenate = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdHorizSpaceConcatenate_16px },
            { IconSize.Medium, () => ToolbarImages.CmdHorizSpaceConcatenate_24px },
            { IconSize.Large, () => ToolbarImages.CmdHorizSpaceConcatenate_32px }
        };

        /// <summary>
        /// The vertical block keeps the same member order as the horizontal one. An entry added to
        /// one block should get its counterpart in the other to keep them aligned.
        /// </summary>
        public static Icon CmdVertSpaceMakeEqual = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdVertSpaceMakeEqual_16px },
            { IconSize.Medium, () => ToolbarImages.CmdVertSpaceMakeEqual_24px },
            { IconSize.Large, () => ToolbarImages.CmdVertSpaceMakeEqual_32px }
        };

        public static Icon CmdVertSpaceIncrease = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdVertSpaceIncrease_16px },
            { IconSize.Medium, () => ToolbarImages.CmdVertSpaceIncrease_24px },
            { IconSize.Large, () => ToolbarImages.CmdVertSpaceIncrease_32px }
        };

        public static Icon CmdVertSpaceDecrease = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdVertSpaceDecrease_16px },
            { IconSize.Medium, () => ToolbarImages.CmdVertSpaceDecrease_24px },
            { IconSize.Large, () => ToolbarImages.CmdVertSpaceDecrease_32px }
        };

        public static Icon CmdVertSpaceConcatenate = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdVertSpaceConcatenate_16px },
            { IconSize.Medium, () => ToolbarImages.CmdVertSpaceConcatenate_24px },
            { IconSize.Large, () => ToolbarImages.CmdVertSpaceConcatenate_32px }
        };

        /// <summary>
        /// Bold, Italic and Underline are plain fields like the rest. Nothing here marks them as
        /// toggles, so any checked state must come from the code that uses them.
        /// </summary>
        public static Icon CmdBold = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdBold_16px },
            { IconSize.Medium, () => ToolbarImages.CmdBold_24px },
            { IconSize.Large, () => ToolbarImages.CmdBold_32px }
        };

        public static Icon CmdItalic = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdItalic_16px },
            { IconSize.Medium, () => ToolbarImages.CmdItalic_24px },
            { IconSize.Large, () => ToolbarImages.CmdItalic_32px }
        };

        public static Icon CmdUnderline = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdUnderline_16px },
            { IconSize.Medium, () => ToolbarImages.CmdUnderline_24px },
            { IconSize.Large, () => ToolbarImages.CmdUnderline_32px }
        };

        /// <summary>
        /// The fore and back color icons are fixed images. Nothing in this class ties them to a
        /// chosen color.
        /// </summary>
        public static Icon CmdForeColor = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdForeColor_16px },
            { IconSize.Medium, () => ToolbarImages.CmdForeColor_24px },
            { IconSize.Large, () => ToolbarImages.CmdForeColor_32px }
        };

        public static Icon CmdBackColor = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdBackColor_16px },
            { IconSize.Medium, () => ToolbarImages.CmdBackColor_24px },
            { IconSize.Large, () => ToolbarImages.CmdBackColor_32px }
        };

        /// <summary>
        /// The four text alignment entries are separate from the control alignment fields above
        /// even where the names overlap. CmdTextAlignLeft and CmdAlignLeft refer to different
        /// resources.
        /// </summary>
        public static Icon CmdTextAlignLeft = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdTextAlignLeft_16px },
            { IconSize.Medium, () => ToolbarImages.CmdTextAlignLeft_24px },
            { IconSize.Large, () => ToolbarImages.CmdTextAlignLeft_32px }
        };

        public static Icon CmdTextAlignCenter = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdTextAlignCenter_16px },
            { IconSize.Medium, () => ToolbarImages.CmdTextAlignCenter_24px },
            { IconSize.Large, () => ToolbarImages.CmdTextAlignCenter_32px }
        };

        public static Icon CmdTextAlignRight = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdTextAlignRight_16px },
            { IconSize.Medium, () => ToolbarImages.CmdTextAlignRight_24px },
            { IconSize.Large, () => ToolbarImages.CmdTextAlignRight_32px }
        };

        public static Icon CmdTextAlignJustify = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdTextAlignJustify_16px },
            { IconSize.Medium, () => ToolbarImages.CmdTextAlignJustify_24px },
            { IconSize.Large, () => ToolbarImages.CmdTextAlignJustify_32px }
        };

        /// <summary>
        /// Bullets, Indent and Outdent close the list. Because the fields are not readonly,
        /// assigning a new Icon to any of them replaces it for every later reader.
        /// </summary>
        public static Icon CmdBullets = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdBullets_16px },
            { IconSize.Medium, () => ToolbarImages.CmdBullets_24px },
            { IconSize.Large, () => ToolbarImages.CmdBullets_32px }
        };

        public static Icon CmdIndent = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdIndent_16px },
            { IconSize.Medium, () => ToolbarImages.CmdIndent_24px },
            { IconSize.Large, () => ToolbarImages.CmdIndent_32px }
        };

        /// <summary>
        /// Outdent pairs with Indent above, each with its own three resources. This is the last
        /// initializer, so it runs after all the others when the type initializes.
        /// </summary>
        public static Icon CmdOutdent = new Icon
        {
            { IconSize.Small, () => ToolbarImages.CmdOutdent_16px },
            { IconSize.Medium, () => ToolbarImages.CmdOutdent_24px },
            { IconSize.Large, () => ToolbarImages.CmdOutdent_32px }
        };
    }
}
