/*
 * Runs the standard designer commands for the report items that belong to one report item
 * designer: z-order, copy, cut, paste, delete, align, size, spacing and centering. The third
 * argument of each UICommand attribute names the status method that enables the command, and most
 * handlers pass callbacks to one of two Format overloads. Format reads an anchor value or a
 * spacing step, then writes one layout property on each child item inside a designer transaction.
 * Every computed Left or Top value goes through Validate, which applies the page limits of a
 * fixed-page report and replaces negative values with zero. Clipboard data is written by
 * SerializeSelected and read back by DeserializeClipboard, which places the pasted items with
 * PositionItems. Services are looked up lazily through GetService and cached in fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Handles commands for one composite designer; the base class is built on that designer's
    /// Component, and the constructor accepts only a ReportComponentDesigner.
    /// </summary>
    internal class ReportItemCommandHandler : TextFormatCommandsBase
    {
        /// <summary>
        /// Defines the scope of most commands: a selected item is changed only when
        /// _designer.Contains reports that the item's designer belongs to it.
        /// </summary>
        private readonly IReportItemCompositeDesigner _designer;
        /// <summary>
        /// These four caches are filled by the properties of the same names. A null result from
        /// GetService is not remembered, so the lookup runs again on the next access.
        /// </summary>
        private IDesignerHost _host;
        private ICoreSelectionTrackService _selectionService;
        private ClipboardDataService _dataObjectService;
        private DesignerTransactionService _transactionService;

        /// <summary>
        /// These strings serve both as property names for TypeDescriptor lookups and as the case
        /// labels in Validate, so they must match the ReportItem property names exactly.
        /// </summary>
        private const string Left = "Left";
        private const string Top = "Top";

        /// <summary>
        /// Every command ID below is registered in this one command group through the UICommand
        /// attributes.
        /// </summary>
        private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
        /// <summary>
        /// Each ID is bound to exactly one handler method in this class.
        /// </summary>
        private const int AlignBottomId = 1;
        private const int AlignHorizontalCentersId = 2;
        private const int AlignLeftId = 3;
        private const int AlignRightId = 4;
        private const int AlignTopId = 6;
        private const int AlignVerticalCentersId = 7;
        private const int BringToFrontId = 11;
        private const int CenterHorizontallyId = 12;
        private const int CenterVerticallyId = 13;
        private const int CopyId = 15;
        private const int CutId = 16;
        private const int DeleteId = 17;
        private const int HorizontalSpaceConcatenateId = 21;
        private const int HorizontalSpaceDecreaseId = 22;
        private const int HorizontalSpaceIncreaseId = 23;
        private const int HorizontalSpaceMakeEqualId = 24;
        private const int PasteId = 26;
        private const int SendToBackId = 33;
        private const int SizeToControlId = 35;
        private const int SizeToControlHeightId = 36;
        private const int SizeToControlWidthId = 37;
        private const int VerticalSpaceConcatenateId = 46;
        private const int VerticalSpaceDecreaseId = 47;
        private const int VerticalSpaceIncreaseId = 48;
        private const int VerticalSpaceMakeEqualId = 49;

        /// <summary>
        /// Supplies the reference value for an align or size command, read from the primary
        /// selection.
        /// </summary>
        private delegate Length GetAnchorValue();

        /// <summary>
        /// Turns the reference value into the property value for one item. For example, SetBottom
        /// subtracts the item's height from a bottom edge.
        /// </summary>
        private delegate Length AdjustValue(ReportItem item, Length newValue);

        /// <summary>
        /// Returns the items in processing order and puts the step or gap that the second Format
        /// overload applies into newValue.
        /// </summary>
        private delegate IList<ReportItem> GetSpacingValues(out Length newValue);

        // itemAnchor - item used as reference point for moved element
        private delegate Length IncrementValue(ReportItem itemAnchor, ReportItem item, Length newValue);

        /// <summary>
        /// Step used by the increase and decrease spacing commands when the report designer gives
        /// no usable minimal sizing increment.
        /// </summary>
        private static readonly Length DefaultIncrease = new Length("0.125in");

        /// <summary>
        /// The base constructor runs first and receives designer?.Component, which is null when
        /// designer is null; the check below then throws.
        /// </summary>
        public ReportItemCommandHandler(IReportItemCompositeDesigner designer)
            : base(designer?.Component)
        {
            // Because _designer is readonly and set only here, each later "_designer as
            // ReportComponentDesigner" cast in this class yields a non-null designer.
            if (designer == null || !(designer is ReportComponentDesigner))
            {
                throw new ArgumentException("Invalid report item designer", nameof(designer));
            }

            _designer = designer;
        }

        /// <summary>
        /// Reorders the selected items to the top of their own parent's z-order. The same parent
        /// grouping is used by OnSendToBack.
        /// </summary>
        [UICommand(StandardCommandSet, BringToFrontId, "UpdateChangeZindexStatus")]
        protected CommandStatus OnBringToFront(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            MoveInZorder(true);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, SendToBackId, "UpdateChangeZindexStatus")]
        protected CommandStatus OnSendToBack(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            MoveInZorder(false);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Copy only serializes the selection; the bool result of SerializeSelected is ignored
        /// because nothing has to be rolled back.
        /// </summary>
        [UICommand(StandardCommandSet, CopyId, "UpdateCopyCutStatus")]
        protected CommandStatus OnCopy(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            SerializeSelected(false);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Cut serializes each item and deletes it inside one transaction.
        /// </summary>
        [UICommand(StandardCommandSet, CutId, "UpdateCopyCutStatus")]
        protected CommandStatus OnCut(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;

            var designer = _designer as ReportComponentDesigner;
            if (designer == null) return CommandStatus.NoError;
            designer.StartTransaction();
            var commit = false;
            try
            {
                // commit stays false when nothing could be serialized or a delete failed. In that
                // case EndTransaction receives false even though earlier items may already have
                // been deleted in this transaction.
                commit = SerializeSelected(true);
            }
            finally
            {
                designer.EndTransaction(commit);
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Paste wraps DeserializeClipboard in an outer transaction, and DeserializeClipboard opens
        /// its own transaction as well.
        /// </summary>
        [UICommand(StandardCommandSet, PasteId, "UpdatePasteStatus")]
        protected CommandStatus OnPaste(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            var designerTransaction = _designer as ReportComponentDesigner;
            if (designerTransaction != null)
            {
                var commit = false;
                designerTransaction.StartTransaction();
                try
                {
                    // commit becomes true whenever DeserializeClipboard returns without throwing,
                    // including its early returns when nothing is pasted; only an exception ends
                    // the transaction with false.
                    DeserializeClipboard();
                    commit = true;
                }
                finally
                {
                    designerTransaction.EndTransaction(commit);
                }
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Deletes the selected child items. If none of them could be deleted, it falls back to
        /// deleting this designer's own component through the parent container.
        /// </summary>
        [UICommand(StandardCommandSet, DeleteId, "UpdateOnDelete")]
        protected CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            var designer = _designer as ReportComponentDesigner;
            // The deletion prompt receives the site names of the selected components; components
            // without a site are left out of that list.
            if (designer == null || DesignerHost == null || SelectionService == null)
                return CommandStatus.NoError;
            //Dialog to check deletion
            if (DeletePromptDialog.CheckIfUserCancelledDeletion(designer, SelectionService.GetSelectedComponents().Cast<IComponent>().Where(c => c.Site != null).Select(c => c.Site.Name).ToArray()))
                return CommandStatus.NoError;

            // Records whether any child was actually removed; this decides between resetting the
            // selection and trying the fallback below.
            var deleted = false;
            var masterContentService = GetService(typeof(IMasterContentService)) as IMasterContentService;
            designer.StartTransaction();
            try
            {
                // Only items allowed by CanDeleteComponent are considered, using the master
                // content service when one is available. Of those, only items whose designer
                // belongs to this designer are deleted and then destroyed recursively.
                foreach (var item in SelectionService.GetSelectedComponents().OfType<ReportItem>()
                    .Where(item => DesignerUtilities.CanDeleteComponent(masterContentService, item)))
                {
                    var itemDesigner = DesignerHost.GetDesigner(item) as ReportItemDesigner;
                    if (itemDesigner != null && _designer.Contains(itemDesigner) && _designer.Delete(item))
                    {
                        deleted = true;
                        DesignerUtilities.DestroyRecursively(DesignerHost, item, (FixedPageDesigner)null, true);
                    }
                }
            }
            finally
            {
                // This EndTransaction call passes no commit flag, unlike the calls in OnCut and
                // OnPaste.
                designer.EndTransaction();
            }

            // After a successful delete, the replacement selection from GetComponentForSelection
            // is applied, and it may be null.
            if (deleted)
            {
                var componentForSelection = GetComponentForSelection();
                SelectionService.SetSelectedComponents(new[] { componentForSelection }, SelectionTypes.Replace);
            }
            else
            {
                // The fallback applies only when exactly one component is selected, that component
                // is this designer's own item, and the item may be deleted.
                var item = _designer.Component as ReportItem;
                if (SelectionService.SelectionCount == 1 && 
                    SelectionService.PrimarySelection == item &&
                    DesignerUtilities.CanDeleteComponent(masterContentService, item))
                {
                    var parentComponent = ((ReportComponent)item).Parent;
                    var parentDesigner = DesignerHost.GetDesigner(parentComponent) as IReportItemContainerDesigner;
                    var parentReportDesigner = parentDesigner as ReportComponentDesigner;
                    // A transaction is opened only when the parent designer is also a
                    // ReportComponentDesigner; other container designers delete without one.
                    if (parentReportDesigner != null)
                        parentReportDesigner.StartTransaction();
                    try
                    {
                        // Returning from inside the try still runs the finally block, so an opened
                        // parent transaction is always ended.
                        if (parentDesigner == null)
                            return CommandStatus.CreateExecutionError("Cannot delete item with no parent container designer");
                        parentDesigner.Delete(item);

                        DesignerUtilities.DestroyRecursively(DesignerHost, item, (FixedPageDesigner)null, true);
                    }
                    finally
                    {
                        if (parentReportDesigner != null)
                            parentReportDesigner.EndTransaction();
                    }
                }
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Align bottom anchors on the primary item's bottom edge and sets Top. For example, a
        /// primary at Top 1in with Height 0.5in gives 1.5in, so an item 0.25in tall gets Top
        /// 1.25in.
        /// </summary>
        [UICommand(StandardCommandSet, AlignBottomId, "UpdateOnAlign")]
        protected CommandStatus OnAlignBottom(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetBottom, SetBottom);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Align top and align left use Self, so every item, the primary included, receives the
        /// anchor value unchanged.
        /// </summary>
        [UICommand(StandardCommandSet, AlignTopId, "UpdateOnAlign")]
        protected CommandStatus OnAlignTop(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetTop, Self);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, AlignLeftId, "UpdateOnAlign")]
        protected CommandStatus OnAlignLeft(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetLeft, Self);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Align right: an anchor right edge of 4in and an item width of 1in give Left 3in.
        /// </summary>
        [UICommand(StandardCommandSet, AlignRightId, "UpdateOnAlign")]
        protected CommandStatus OnAlignRight(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetRight, SetRight);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Despite the handler's name, this command aligns vertical midpoints by setting Top. A
        /// primary at Top 1in with Height 0.5in anchors at 1.25in, so an item 0.25in tall gets Top
        /// 1.125in.
        /// </summary>
        [UICommand(StandardCommandSet, AlignHorizontalCentersId, "UpdateOnAlign")]
        protected CommandStatus OnAlignMiddles(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetMiddle, SetMiddle);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Aligns horizontal midpoints by setting Left from the primary's center minus half of each
        /// item's width.
        /// </summary>
        [UICommand(StandardCommandSet, AlignVerticalCentersId, "UpdateOnAlign")]
        protected CommandStatus OnAlignCenter(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetCenter, SetCenter);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Gives every item the primary's width, clamped by RestrictWidth to each item designer's
        /// maximal and then minimal size. OnSizeToHeight does the same for height.
        /// </summary>
        [UICommand(StandardCommandSet, SizeToControlWidthId, "UpdateOnAlign")]
        protected CommandStatus OnSizeToWidth(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format("Width", GetWidth, RestrictWidth);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, SizeToControlHeightId, "UpdateOnAlign")]
        protected CommandStatus OnSizeToHeight(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format("Height", GetHeight, RestrictHeight);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Sets the size of every child item to the primary's width and height through the
        /// "ComponentSize" shadow property. The command needs at least two selected components.
        /// </summary>
        [UICommand(StandardCommandSet, SizeToControlId, "UpdateOnAlign")]
        protected CommandStatus OnControlSize(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;

            var designer = _designer as ReportComponentDesigner;
            if (DesignerHost == null || SelectionService == null || designer == null)
                return CommandStatus.NoError;

            var components = SelectionService.GetSelectedComponents();
            if (components.Count <= 1)
                return CommandStatus.NoError;

            var primaryItem = SelectionService.PrimarySelection as ReportItem;
            if (primaryItem == null) return CommandStatus.NoError;
            // The size is read before the transaction starts, so the primary item keeps its own
            // size when it is also processed in the loop.
            var size = new DesignSize(primaryItem.Width, primaryItem.Height);

            designer.StartTransaction();
            try
            {
                foreach (var item in components.OfType<ReportItem>())
                {
                    var itemDesigner = DesignerHost.GetDesigner(item) as ReportItemDesigner;
                    if (itemDesigner != null && _designer.Contains(itemDesigner))
                        itemDesigner.SetShadowProperty("ComponentSize", size);
                }
            }
            finally
            {
                designer.EndTransaction();
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Spreads the items sorted by Left so that the gaps between neighbours are equal, keeping
        /// the first item fixed. See GetEqualHorizontalSpace and the second Format overload.
        /// </summary>
        [UICommand(StandardCommandSet, HorizontalSpaceMakeEqualId, "UpdateOnAlign")]
        protected CommandStatus OnMakeHorizontalSpaceEqual(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetEqualHorizontalSpace, RestrictLeft, UpdateHorizontalSpace);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, VerticalSpaceMakeEqualId, "UpdateOnAlign")]
        protected CommandStatus OnMakeVerticalSpaceEqual(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetEqualVerticalSpace, RestrictTop, UpdateVerticalSpace);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Moves every item except the anchor (the primary, sorted first) one step away from the
        /// anchor along Top. The step comes from GetSpaceEnum.
        /// </summary>
        [UICommand(StandardCommandSet, VerticalSpaceIncreaseId, "UpdateOnAlign")]
        protected CommandStatus OnMakeVerticalSpaceIncrease(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetSpaceEnum, IncreaseVerticalSpace, Self);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, HorizontalSpaceIncreaseId, "UpdateOnAlign")]
        protected CommandStatus OnMakeHorizontalSpaceIncrease(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetSpaceEnum, IncreaseHorizontalSpace, Self);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Moves every item except the anchor one step toward it. Items that share the anchor's
        /// coordinate stay where they are.
        /// </summary>
        [UICommand(StandardCommandSet, VerticalSpaceDecreaseId, "UpdateOnAlign")]
        protected CommandStatus OnMakeVerticalSpaceDecrease(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetSpaceEnum, DecreaseVerticalSpace, Self);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, HorizontalSpaceDecreaseId, "UpdateOnAlign")]
        protected CommandStatus OnMakeHorizontalSpaceDecrease(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetSpaceEnum, DecreaseHorizontalSpace, Self);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Packs the items sorted by Left edge to edge. Each item's Left becomes the previous
        /// item's right edge; only the first item keeps its place.
        /// </summary>
        [UICommand(StandardCommandSet, HorizontalSpaceConcatenateId, "UpdateOnAlign")]
        protected CommandStatus OnRemoveHorizontalSpace(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Left, GetEqualHorizontalSpace, RestrictLeft, RemoveHorizontalSpace);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, VerticalSpaceConcatenateId, "UpdateOnAlign")]
        protected CommandStatus OnRemoveVerticalSpace(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            Format(Top, GetEqualVerticalSpace, RestrictTop, RemoveVerticalSpace);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Moves the filtered items as one block so that their combined horizontal extent is
        /// centered in the component width.
        /// </summary>
        [UICommand(StandardCommandSet, CenterHorizontallyId, "UpdateOnCenter")]
        protected CommandStatus OnCenterHorizontally(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;

            var designer = _designer as ReportComponentDesigner;
            if (DesignerHost == null || SelectionService == null || designer == null)
                return CommandStatus.NoError;

            if (SelectionService.GetSelectedComponents().Count < 1)
                return CommandStatus.NoError;

            var primaryItem = SelectionService.PrimarySelection as ReportItem;
            if (primaryItem == null) return CommandStatus.NoError;

            designer.StartTransaction();
            try
            {
                // Items are sorted by LeftComparer, and sortedItems[0] then serves as the block's
                // reference item in the offset below.
                var sortedItems = GetSortedItems(LeftComparer.Instance);
                if (sortedItems == null || sortedItems.Count == 0)
                    return CommandStatus.NoError;

                // Minus one acts as a "not yet set" marker for both extremes, so the first item
                // always initialises them.
                var left = -1f;
                var right = -1f;
                foreach (var item in sortedItems)
                {
                    if (left < 0 || left > item.Left.ToTwips())
                        left = item.Left.ToTwips();
                    var curRight = item.Left.ToTwips() + item.Width.ToTwips();
                    if (right < 0 || right < curRight)
                        right = curRight;
                }

                // The extent runs from the smallest Left to the largest right edge, measured in
                // twips.
                var width = right - left;
                if (width < 0) return CommandStatus.NoError;
                var componentWidth = GetComponentSize().Width;
                // The offset is half the free space minus the first item's Left. For example, a
                // 6in container and items spanning 1in to 3in give (6 − 2) / 2 − 1 = 1in, so the
                // block moves to 2in–4in.
                var leftOffset = Length.FromTwips((componentWidth.ToTwips() - width) / 2 - sortedItems[0].Left.ToTwips(), componentWidth.OriginalUnit);
                var isFplReport = DesignerUtilities.IsFplReport(designer.Component);
                foreach (var item in sortedItems)
                {
                    var descriptor = TypeDescriptor.GetProperties(item.GetType())[Left];
                    if (descriptor == null) return CommandStatus.NoError;
                    descriptor.SetValue(item, Validate(item, item.Left + leftOffset, Left, isFplReport));
                }
            }
            finally
            {
                designer.EndTransaction();
            }

            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, CenterVerticallyId, "UpdateOnCenter")]
        protected CommandStatus OnCenterVertically(ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;

            var designer = _designer as ReportComponentDesigner;
            if (DesignerHost == null || SelectionService == null || designer == null)
                return CommandStatus.NoError;

            if (SelectionService.GetSelectedComponents().Count < 1)
                return CommandStatus.NoError;

            var primaryItem = SelectionService.PrimarySelection as ReportItem;
            if (primaryItem == null) return CommandStatus.NoError;

            designer.StartTransaction();
            try
            {
                var sortedItems = GetSortedItems(TopComparer.Instance);
                if (sortedItems == null || sortedItems.Count == 0)
                    return CommandStatus.NoError;

                var top = -1f;
                var bottom = -1f;
                foreach (var item in sortedItems)
                {
                    if (top < 0 || top > item.Top.ToTwips())
                        top = item.Top.ToTwips();
                    var curBottom = item.Top.ToTwips() + item.Height.ToTwips();
                    if (bottom < 0 || bottom < curBottom)
                        bottom = curBottom;
                }

                var height = bottom - top;
                if (height < 0) return CommandStatus.NoError;
                var componentHeight = GetComponentSize().Height;
                // Same as the horizontal case along Top. A 4in height and items spanning 0.5in to
                // 1.5in give (4 − 1) / 2 − 0.5 = 1in.
                var topOffset = Length.FromTwips((componentHeight.ToTwips() - height) / 2 - sortedItems[0].Top.ToTwips(), componentHeight.OriginalUnit);
                var isFplReport = DesignerUtilities.IsFplReport(designer.Component);
                foreach (var item in sortedItems)
                {
                    var descriptor = TypeDescriptor.GetProperties(item.GetType())[Top];
                    if (descriptor == null) return CommandStatus.NoError;
                    descriptor.SetValue(item, Validate(item, item.Top + topOffset, Top, isFplReport));
                }
            }
            finally
            {
                designer.EndTransaction();
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Overridable source of the area used for centering; the base returns the designer's
        /// component width and height.
        /// </summary>
        protected virtual DesignSize GetComponentSize()
        {
            var designer = _designer as ReportComponentDesigner;
            return designer != null ? new DesignSize(designer.ComponentWidth, designer.ComponentHeight) : default(DesignSize);
        }

        /// <summary>
        /// Align, size and spacing commands need more than one selected component and a primary
        /// selection that is not this designer's own component.
        /// </summary>
        private CommandState UpdateOnAlign(int cookie)
        {
            var enabled = false;
            if (SelectionService != null)
            {
                if (SelectionService.SelectionCount > 1 && SelectionService.PrimarySelection != Component)
                    enabled = true;
            }

            // Each status method returns a CommandState whose first argument is true and third
            // argument is false; only the middle enabled flag varies.
            return new CommandState(true, enabled, false);
        }

        /// <summary>
        /// Delete is enabled only when every selected component may be deleted and none of them is
        /// this designer's own component.
        /// </summary>
        private CommandState UpdateOnDelete(int cookie)
        {
            var enabled = false;
            if (SelectionService != null && SelectionService.SelectionCount > 0)
            {
                var masterContentService = GetService(typeof(IMasterContentService)) as IMasterContentService;
                enabled = SelectionService.GetSelectedComponents().Cast<object>().All(
                    item => DesignerUtilities.CanDeleteComponent(masterContentService, item) && item != _designer.Component);
            }
            return new CommandState(true, enabled, false);
        }

        /// <summary>
        /// Centering needs at least one selection, a primary that is not this designer's component,
        /// and every selected component to be a ReportItem.
        /// </summary>
        private CommandState UpdateOnCenter(int cookie)
        {
            var enabled = false;
            if (SelectionService != null)
            {
                if (SelectionService.SelectionCount > 0)
                {
                    if (SelectionService.PrimarySelection != Component)
                    {
                        enabled = true;
                        foreach (var item in SelectionService.GetSelectedComponents())
                        {
                            if (!(item is ReportItem))
                            {
                                enabled = false;
                                break;
                            }
                        }
                    }
                }
            }
            return new CommandState(true, enabled, false);
        }

        /// <summary>
        /// Copy and cut need a non-empty selection whose primary is not this designer's component,
        /// and every selected object must pass CanCutCopyComponent.
        /// </summary>
        private CommandState UpdateCopyCutStatus(int cookie)
        {
            var enabled = false;
            if (SelectionService != null)
            {
                if (SelectionService.SelectionCount > 0)
                {
                    if (SelectionService.PrimarySelection != Component)
                    {
                        var masterContentService = GetService(typeof(IMasterContentService)) as IMasterContentService;
                        enabled = SelectionService.GetSelectedComponents().Cast<object>()
                            .All(item => DesignerUtilities.CanCutCopyComponent(masterContentService, item));
                    }
                }
            }
            return new CommandState(true, enabled, false);
        }

        /// <summary>
        /// Z-order commands are enabled only if every selected component is a ReportItem with a
        /// parent whose designer is an IReportItemContainerDesigner.
        /// </summary>
        private CommandState UpdateChangeZindexStatus(int cookie)
        {
            var enabled = false;
            if (SelectionService != null)
            {
                if (SelectionService.SelectionCount > 0)
                {
                    if (DesignerHost != null)
                    {
                        enabled = true;
                        foreach (var item in SelectionService.GetSelectedComponents())
                        {
                            var reportItem = item as ReportItem;
                            if (reportItem == null || ((ReportComponent)reportItem).Parent == null ||
                                !(DesignerHost.GetDesigner(((ReportComponent)reportItem).Parent) is IReportItemContainerDesigner))
                            {
                                enabled = false;
                                break;
                            }
                        }
                    }
                }
            }
            return new CommandState(true, enabled, false);
        }

        /// <summary>
        /// Paste is enabled when the clipboard's current data object is classified in the
        /// ReportItem category by the clipboard data service.
        /// </summary>
        private CommandState UpdatePasteStatus(int cookie)
        {
            var enabled = DataObjectService != null &&
                          DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(),
                              DataObjectNavigator.Category.ReportItem);
            return new CommandState(true, enabled, false);
        }

        protected IDesignerHost DesignerHost
        {
            // The ?? form caches the first non-null service. When GetService returns null, the
            // lookup is simply repeated on the next access.
            get { return _host ?? (_host = GetService(typeof(IDesignerHost)) as IDesignerHost); }
        }

        protected ICoreSelectionTrackService SelectionService
        {
            get { return _selectionService ?? (_selectionService = GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService); }
        }

        protected ClipboardDataService DataObjectService
        {
            get { return _dataObjectService ?? (_dataObjectService = GetService(typeof(ClipboardDataService)) as ClipboardDataService); }
        }

        protected DesignerTransactionService TransactionService
        {
            get { return _transactionService ?? (_transactionService = GetService(typeof(DesignerTransactionService)) as DesignerTransactionService); }
        }

        /// <summary>
        /// Groups the selected items by parent and asks each container to move its own items to the
        /// front or back, all inside one transaction.
        /// </summary>
        private void MoveInZorder(bool front)
        {
            if (SelectionService == null ||
                SelectionService.SelectionCount == 0 || DesignerHost == null)
                return;

            // Keyed by parent container, so selected items from several containers are reordered
            // separately, each within its own children.
            var containers = new Hashtable();
            var selection = SelectionService.GetSelectedComponents();
            DesignerTransaction transaction = null;
            // When no transaction service is available, the reorder still runs but is not wrapped
            // in a transaction.
            if (TransactionService != null)
                transaction = TransactionService.CreateTransaction(Guid.NewGuid().ToString());
            var commit = false;
            try
            {
                // Items without a parent have no z-order list to change and are skipped.
                foreach (var item in selection.OfType<ReportItem>().Where(item => ((ReportComponent)item).Parent != null))
                {
                    var parent = ((ReportComponent)item).Parent;
                    var designerSelection = containers[parent] as ContainerSelection;
                    if (designerSelection == null)
                    {
                        designerSelection = new ContainerSelection(parent);
                        containers.Add(parent, designerSelection);
                    }

                    designerSelection.SelectedItems.Add(item);
                }
                // The transaction is committed if at least one container reports a change;
                // otherwise it is cancelled.
                foreach (ContainerSelection designerSelection in containers.Values)
                {
                    if (MoveDesignerItems(designerSelection, front))
                        commit = true;
                }
            }
            finally
            {
                if (transaction != null && commit)
                    transaction.Commit();
                else if (transaction != null)
                    transaction.Cancel();
            }
        }

        /// <summary>
        /// Holds one parent container and the selected items that belong to it, in selection order.
        /// </summary>
        private sealed class ContainerSelection
        {
            public ContainerSelection(IReportComponentContainer container)
            {
                Container = container;
                SelectedItems = new List<ReportItem>();
            }

            public IReportComponentContainer Container { get; private set; }
            public List<ReportItem> SelectedItems { get; private set; }
        }

        /// <summary>
        /// Returns true only when ReportItemDesignerCollection.MoveItems reports a change for this
        /// container. The container is passed as IRdlContainer, which yields null when it does not
        /// implement that interface.
        /// </summary>
        private bool MoveDesignerItems(ContainerSelection designerSelection, bool front)
        {
            if (designerSelection == null || designerSelection.Container == null)
                return false;

            var result = false;
            var designer = _designer as ReportComponentDesigner;
            if (designer != null)
            {
                result = ReportItemDesignerCollection.MoveItems(designerSelection.Container as IRdlContainer, designerSelection.SelectedItems, front);
                // After a change, the glyph bounds of this designer are invalidated so that the
                // new stacking order is repainted.
                if (result && designer.BehaviorService != null)
                    designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
            }
            return result;
        }

        /// <summary>
        /// Sorts the selected ReportItems based on a comparer and returns the sorted collection.
        /// </summary>
        private IList<ReportItem> GetSortedItems(IComparer<ReportItem> comparer)
        {
            return GetSortedItems(comparer, SelectionService.GetSelectedComponents());
        }

        /// <summary>
        /// Keeps only the ReportItems whose designer belongs to this designer, so items from other
        /// containers never take part. The list is sorted in place when a comparer is given, and
        /// List.Sort does not keep the order of items that compare equal.
        /// </summary>
        protected IList<ReportItem> GetSortedItems(IComparer<ReportItem> comparer, ICollection items)
        {
            var result = new List<ReportItem>();

            // filter selected components
            foreach (var item in items.OfType<ReportItem>())
            {
                if (DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner &&
                    _designer.Contains(itemDesigner))
                {
                    result.Add(item);
                }
            }

            if (comparer != null)
                result.Sort(comparer);

            return result;
        }

        /// <summary>
        /// Returns true only when at least one item was serialized and put on the clipboard. A
        /// failed delete during cut returns false before the clipboard is touched.
        /// </summary>
        private bool SerializeSelected(bool deleteAfterSerialization)
        {
            if (SelectionService == null)
                return false;
            // Despite its name, this is the SerializedReportItemCollection that goes onto the
            // clipboard.
            var stringBuilder = new SerializedReportItemCollection();
            var masterContentService = GetService(typeof(IMasterContentService)) as IMasterContentService;
            foreach (var item in
                SelectionService.GetSelectedComponents().OfType<ReportItem>().Where(item => DesignerUtilities.CanCutCopyComponent(masterContentService, item)))
            {
                var serializedReportItem = new SerializedReportItem(item, (IComponentSerializationProvider)null);
                stringBuilder.Add(serializedReportItem);
                // Records which serialized entry was the primary selection, so that paste can
                // restore it as primary and position around it.
                if (item == SelectionService.PrimarySelection)
                {
                    stringBuilder.PrimarySelection = serializedReportItem;
                }

                // For cut, each item is deleted right after it is serialized, and the selection is
                // replaced by GetComponentForSelection after every single deletion.
                if (deleteAfterSerialization)
                {
                    if (!_designer.Delete(item))
                    {
                        return false;
                    }

                    DesignerUtilities.DestroyRecursively(DesignerHost, item, (FixedPageDesigner)null, true);
                    var componentForSelection = GetComponentForSelection();
                    SelectionService.SetSelectedComponents(new[] { componentForSelection }, SelectionTypes.Replace);
                }
            }

            // When nothing passed the filter, the clipboard keeps its previous contents.
            if (stringBuilder.Count == 0)
            {
                return false;
            }

            // The data is stored twice: as bytes under a custom format name and as the collection
            // object keyed by its type.
            var dataObject = new DataObject();
            dataObject.SetData("application/x-activereports-clipboard", stringBuilder.ToBytes());
            dataObject.SetData(typeof(SerializedReportItemCollection), stringBuilder);
            Clipboard.SetDataObject(dataObject);
            return true;
        }

        /// <summary>
        /// Picks the component to select after a delete, trying the candidates in order.
        /// </summary>
        private IComponent GetComponentForSelection()
        {
            // For a container designer with at least one child designer, this returns the first
            // active child component, or null if none is active. An empty child list falls through
            // to the checks below.
            if (_designer is IReportItemContainerDesigner && (_designer as IReportItemContainerDesigner).Designers != null)
            {
                if ((_designer as IReportItemContainerDesigner).Designers.Count > 0)
                    return (_designer as IReportItemContainerDesigner).Designers.OfType<ReportItemDesigner>()
                        .Select(y => y.Component)
                        .FirstOrDefault(x => DesignerUtilities.IsActiveItem(x as ReportItem));
            }

            // For composite designers, the last active item found across all container glyphs is
            // preferred. Without one, a fixed page designer falls back to its active page
            // descriptor, and any other composite designer falls back to its own component.
            if (_designer is CompositeReportItemDesignerBase compositeDesigner)
            {
                var activeItems = compositeDesigner.ContainerGlyphs.OfType<ContainerGlyph>()
                    .SelectMany(g => g.Container.ReportItems)
                    .Where(x => DesignerUtilities.IsActiveItem(x))
                    .ToList();
                if (activeItems.Count > 0)
                    return activeItems[activeItems.Count - 1];

                var fixedPageDesigner = _designer as FixedPageDesigner;
                if (fixedPageDesigner != null)
                    return fixedPageDesigner.ActivePageDescriptor;
                return compositeDesigner.Component;
            }

            // Otherwise this designer's own component is chosen if it is active, or null is
            // returned.
            return DesignerUtilities.IsActiveItem(_designer.Component as ReportItem)
                ? _designer.Component
                : null;
        }

        /// <summary>
        /// Rebuilds the clipboard items inside this designer's component, positions them, selects
        /// them and, for container designers, grows the bounds so that they fit.
        /// </summary>
        private void DeserializeClipboard()
        {
            if (!(_designer is ReportComponentDesigner designer))
            {
                return;
            }

            if (!(_designer.Component is IRdlContainer designerParent))
            {
                return;
            }

            if (DataObjectService == null ||
                !DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
            {
                return;
            }

            var navigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
            if (navigator == null || navigator.ObjectType != typeof(SerializedReportItemCollection))
            {
                return;
            }

            var serializedData = navigator.SerializedData as SerializedReportItemCollection;
            if (serializedData == null)
            {
                return;
            }

            // Validation is suppressed while items are inserted. The previous setting is restored
            // in the finally block even if deserialization throws.
            var commit = false;
            designer.StartTransaction();
            var suppress = designer.SuppressValidation;
            designer.SuppressValidation = true;
            var reportItems = new List<ReportItem>();
            try
            {
                ReportItem primary = null;
                var index = 0;
                for (var i = 0; i < serializedData.Count; i++)
                {
                    var item = serializedData[i];
                    // The entry that was primary when copied is tracked here, and primary is
                    // assigned before the null check, so it may remain null.
                    var deserialized = item.Deserialize(designerParent);
                    if (item == serializedData.PrimarySelection)
                    {
                        primary = deserialized;
                    }

                    if (deserialized == null)
                        continue;

                    // A single content placeholder that this designer cannot accept discards the
                    // whole batch: the list is cleared and nothing is committed.
                    if ((DesignerHost.GetDesigner(deserialized) is ContentPlaceHolderDesigner) &&
                        !DesignerUtilities.CanAcceptContentPlaceHolders(DesignerHost, designer))
                    {
                        reportItems.Clear();
                        break;
                    }

                    reportItems.Add(deserialized);
                }

                if (primary != null)
                {
                    // The primary's index is passed to PositionItems; when there is no primary,
                    // index stays 0.
                    index = reportItems.IndexOf(primary);
                }

                if (reportItems.Count > 0)
                {
                    // Items are positioned first and then selected: all pasted items replace the
                    // selection, and the primary is selected again with MouseDown.
                    PositionItems(reportItems, index, null);
                    designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
                    SelectionService.SetSelectedComponents(reportItems, SelectionTypes.Replace);
                    SelectionService.SetSelectedComponents(new[] { primary }, SelectionTypes.MouseDown);
                    commit = true;
                }
            }
            finally
            {
                designer.SuppressValidation = suppress;
                designer.EndTransaction(commit);
            }

            if (!commit)
            {
                return;
            }

            // For container designers, the bounds are enlarged to the largest right and bottom
            // edges of the pasted items. An item at Left 1in and 2in wide reaches 1440 + 2880 =
            // 4320 twips.
            if (_designer is ReportItemContainerDesigner containerDesigner && (_designer as ReportItemContainerDesigner).Designers != null)
            {
                var maximumSpace = new SizeF();
                foreach (var reportItem in reportItems)
                {
                    // Items to which fixed sizing applies are measured by their fixed size instead
                    // of their stored Width and Height.
                    var preferredSize = DesignerUtilities.IsFixedSizeApplicable(reportItem) ? DesignerUtilities.GetFixedSize(reportItem, new DesignSize(reportItem.Width, reportItem.Height)) : new DesignSize(reportItem.Width, reportItem.Height);
                    maximumSpace = new SizeF(
                        Math.Max(maximumSpace.Width, reportItem.Left.ToTwips() + preferredSize.Width.ToTwips()),
                        Math.Max(maximumSpace.Height, reportItem.Top.ToTwips() + preferredSize.Height.ToTwips()));
                }

                // The extents in twips are converted back to Length values in the units of the
                // component's width and height.
                var size = new DesignSize(Length.FromTwips(maximumSpace.Width, designer.ComponentWidth.OriginalUnit),
                    Length.FromTwips(maximumSpace.Height, designer.ComponentHeight.OriginalUnit));

                containerDesigner.Designers.EnsureBounds(DesignPoint.Empty, size);
            }
        }

        /// <summary>
        /// Moves the given items by one common offset computed by PasteLayout.Paste. The layout
        /// considers the container's other children and the grid spacing. In a banded list, the
        /// vertical result is limited to the active band.
        /// </summary>
        public void PositionItems(ICollection<ReportItem> items, int primarySelectionIndex, Glyph glyph)
        {
            if (!(_designer is ReportComponentDesigner designer))
            {
                return;
            }

            // Both rectangle sequences are lazy queries, so their positions are read only when
            // PasteLayout.Paste enumerates them.
            var newSelection = from item in items
                               select ItemToRectangleF(item);
            var originalPositions = from item in GetContainerChildren(glyph).Except(items)
                                   select ItemToRectangleF(item);

            // Grid spacing is used as both the horizontal and the vertical snap size, in twips.
            var gridSpacing = designer.ReportDesigner.GridSpacing.ToTwips();

            // The visible area is preferred. When it is empty, the whole container size is used,
            // and the band adjustment below is skipped.
            var containerSize = designer.GetVisibleArea();
            var targetSpace = true;
            if (containerSize.IsEmpty)
            {
                containerSize = GetContainerSize(glyph);
                targetSpace = false;
            }

            // The returned Width and Height are used as the left and top offsets, in twips,
            // applied to every item.
            var suggestedGroupSize = PasteLayout.Paste(newSelection, primarySelectionIndex, containerSize, originalPositions, new SizeF(gridSpacing, gridSpacing), 0.001f);
            var leftOffset = Length.FromTwips(suggestedGroupSize.Width, designer.ComponentWidth.OriginalUnit);
            var topOffset = Length.FromTwips(suggestedGroupSize.Height, designer.ComponentHeight.OriginalUnit);
            var maxLength = Length.FromTwips(float.MaxValue, designer.ComponentHeight.OriginalUnit);

            if (targetSpace)
            {
                // The designer's top offset includes the bands above the active band, so that
                // height is subtracted after converting from display to design units. The active
                // band's height becomes the upper limit for Top.
                if (designer is BandedListDesigner bandedListDesigner)
                {
                    var activeBandDesigner = bandedListDesigner.GetActiveBand();
                    maxLength = activeBandDesigner.Height;
                    //Amount of the page above the current band
                    var bandOffset = designer.ConversionService.DisplayYToDesignY(bandedListDesigner.GetBandVerticalOffset(activeBandDesigner), designer.ComponentHeight.OriginalUnit);
                    topOffset -= bandOffset;
                }
            }

            var isFplReport = DesignerUtilities.IsFplReport(designer.Component);
            foreach (var selectedItem in items.Where(item => item != null))
            {
                var properties = TypeDescriptor.GetProperties(selectedItem.GetType());
                var property = properties[Left];
                if (property != null)
                {
                    property.SetValue(selectedItem, Validate(selectedItem, selectedItem.Left + leftOffset, Left, isFplReport));
                }
                property = properties[Top];
                if (property != null)
                {
                    // If an item would start below maxLength, topOffset is recomputed so that the
                    // item's bottom sits on maxLength, and that new offset is kept for the items
                    // that follow. For example, maxLength 2in, Top 1.5in, Height 0.5in and offset
                    // 1in give offset 0, so Top stays 1.5in.
                    if ((selectedItem.Top + topOffset) > maxLength)
                    {
                        topOffset = maxLength - selectedItem.Top - selectedItem.Height;
                    }
                    property.SetValue(selectedItem, Validate(selectedItem, selectedItem.Top + topOffset, Top, isFplReport));
                }
            }
        }

        /// <summary>
        /// Builds the rectangle in twips, the unit PasteLayout works in.
        /// </summary>
        private static RectangleF ItemToRectangleF(ReportItem item)
        {
            return new RectangleF(item.Left.ToTwips(), item.Top.ToTwips(), item.Width.ToTwips(), item.Height.ToTwips());
        }

        /// <summary>
        /// Overridable fallback area for PositionItems; the base ignores the glyph and returns the
        /// component size in twips.
        /// </summary>
        protected virtual SizeF GetContainerSize(Glyph glyph)
        {
            if (!(_designer is ReportComponentDesigner designer))
            {
                return SizeF.Empty;
            }

            return new SizeF(designer.ComponentWidth.ToTwips(), designer.ComponentHeight.ToTwips());
        }

        /// <summary>
        /// Overridable source of the existing children that pasted items must avoid. The base
        /// returns all ReportItems of this designer's component container, and an empty array for
        /// any other component.
        /// </summary>
        protected virtual IEnumerable<ReportItem> GetContainerChildren(Glyph glyph)
        {
            if (!(_designer is ReportComponentDesigner designer))
            {
                return new ReportItem[0];
            }

            if (!(designer.Component is IReportComponentContainer container))
            {
                return new ReportItem[0];
            }

            return container.Components.OfType<ReportItem>();
        }

        /// <summary>
        /// Each anchor getter reads the primary selection and returns default(Length) when the
        /// primary is not a ReportItem. Format stops early only if that value reports IsUndefined.
        /// </summary>
        private Length GetBottom()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Top + primaryItem.Height;
            }

            return default(Length);
        }

        private Length GetTop()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Top;
            }

            return default(Length);
        }

        private Length GetLeft()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Left;
            }

            return default(Length);
        }

        private Length GetRight()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Left + primaryItem.Width;
            }

            return default(Length);
        }

        /// <summary>
        /// The midpoint is Top plus half the height, computed in twips and converted back in the
        /// height's own unit. For example, Top 1in and Height 0.5in give 1.25in.
        /// </summary>
        private Length GetMiddle()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Top + Length.FromTwips(primaryItem.Height.ToTwips() / 2, primaryItem.Height.OriginalUnit);
            }

            return default(Length);
        }

        /// <summary>
        /// Same as GetMiddle on the horizontal axis: Left plus half of Width.
        /// </summary>
        private Length GetCenter()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Left + Length.FromTwips(primaryItem.Width.ToTwips() / 2, primaryItem.Width.OriginalUnit);
            }

            return default(Length);
        }

        private Length GetWidth()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Width;
            }

            return default(Length);
        }

        private Length GetHeight()
        {
            if (SelectionService.PrimarySelection is ReportItem primaryItem)
            {
                return primaryItem.Height;
            }

            return default(Length);
        }

        /// <summary>
        /// Computes the equal gap for items sorted by Left and returns them. With fewer than two
        /// items it returns an empty array, which makes Format stop.
        /// </summary>
        private IList<ReportItem> GetEqualHorizontalSpace(out Length newValue)
        {
            newValue = default(Length);
            var sortedItems = GetSortedItems(LeftComparer.Instance);
            if (sortedItems.Count <= 1)
                return new ReportItem[0];

            var sumOfWidth = 0f;
            for (var i = 0; i < sortedItems.Count; i++)
            {
                if (i == sortedItems.Count - 1)
                    continue;

                sumOfWidth += sortedItems[i].Width.ToTwips();
            }

            // The span is measured from the first Left to the last Left, minus the widths of every
            // item except the last. Items at 0in, 2in and 6in, each 1in wide, give 6 − 0 − 2 =
            // 4in.
            var newLength = (sortedItems[sortedItems.Count - 1].Left.ToTwips() -
                             sortedItems[0].Left.ToTwips() - sumOfWidth);
            // The span is divided among count − 1 gaps (4in / 2 = 2in in the example) and clamped
            // at zero, so overlapping items end up edge to edge instead of receiving a negative
            // gap.
            newValue = Length.FromTwips(Math.Max(0, newLength / (sortedItems.Count - 1)), sortedItems[0].Left.OriginalUnit);

            return sortedItems;
        }

        /// <summary>
        /// Vertical version of GetEqualHorizontalSpace; the variable sumOfWidth here adds up
        /// heights.
        /// </summary>
        private IList<ReportItem> GetEqualVerticalSpace(out Length newValue)
        {
            newValue = default(Length);
            var sortedItems = GetSortedItems(TopComparer.Instance);
            if (sortedItems.Count <= 1)
                return new ReportItem[0];

            var sumOfWidth = 0f;
            for (var i = 0; i < sortedItems.Count; i++)
            {
                if (i == sortedItems.Count - 1)
                    continue;

                sumOfWidth += sortedItems[i].Height.ToTwips();
            }

            var newLength = (sortedItems[sortedItems.Count - 1].Top.ToTwips() -
                             sortedItems[0].Top.ToTwips() - sumOfWidth);
            newValue = Length.FromTwips(Math.Max(0, newLength / (sortedItems.Count - 1)), sortedItems[0].Top.OriginalUnit);

            return sortedItems;
        }

        /// <summary>
        /// Orders the primary selection before all other items and treats every other pair as
        /// equal.
        /// </summary>
        private sealed class PrimarySelectionComparer : IComparer<ReportItem>
        {
            private readonly object selectedItem;

            public PrimarySelectionComparer(ISelectionService SelectionService)
            {
                selectedItem = SelectionService.PrimarySelection;
            }

            /// <summary>
            /// The primary is matched by reference against the selection service's
            /// PrimarySelection, captured when the comparer is created.
            /// </summary>
            public int Compare(ReportItem x, ReportItem y)
            {
                if (x.Equals(y))
                    return 0;

                if (x == selectedItem)
                    return -1;

                if (y == selectedItem)
                    return 1;

                return 0;
            }
        }

        /// <summary>
        /// Returns the filtered items with the primary first, so it becomes selection[0] and serves
        /// as the anchor for the increase and decrease spacing commands.
        /// </summary>
        private IList<ReportItem> GetSpaceEnum(out Length newValue)
        {
            var componentDesigner = _designer as ReportComponentDesigner;
            // The step is the report designer's minimal sizing increment. When the resulting value
            // reports IsUndefined, DefaultIncrease (0.125in) is used instead.
            newValue = componentDesigner != null ? componentDesigner.ReportDesigner.MinimalSizingIncrement : (Length)(string)null;
            if (newValue.IsUndefined)
                newValue = DefaultIncrease;

            return GetSortedItems(new PrimarySelectionComparer(SelectionService));
        }

        // item - current(target) item passed as parameter to the command or group of items (align command)
        // newValue - value for all item
        private static Length UpdateHorizontalSpace(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            // Gives the next item's Left: the gap plus this item's right edge. With a gap of 2in,
            // an item at Left 0in and 1in wide puts the next item at 3in.
            return newValue + item.Left + item.Width;
        }

        /// <summary>
        /// Vertical version of UpdateHorizontalSpace: the gap plus this item's bottom edge.
        /// </summary>
        private static Length UpdateVerticalSpace(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return newValue + item.Top + item.Height;
        }

        /// <summary>
        /// Turns a bottom edge into a Top value by subtracting the item's own height.
        /// </summary>
        private static Length SetBottom(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return newValue - item.Height;
        }

        /// <summary>
        /// Turns a right edge into a Left value by subtracting the item's width.
        /// </summary>
        private static Length SetRight(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return newValue - item.Width;
        }

        /// <summary>
        /// Turns a vertical midpoint into a Top value by subtracting half the height; the half is
        /// computed in twips and kept in the height's unit.
        /// </summary>
        private static Length SetMiddle(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return newValue - Length.FromTwips(item.Height.ToTwips() / 2, item.Height.OriginalUnit);
        }

        /// <summary>
        /// Turns a horizontal center into a Left value by subtracting half the width.
        /// </summary>
        private static Length SetCenter(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return newValue - Length.FromTwips(item.Width.ToTwips() / 2, item.Width.OriginalUnit);
        }

        /// <summary>
        /// Returns the value unchanged. Align top and align left use it, and in spacing steps it
        /// keeps the step constant for every item.
        /// </summary>
        private static Length Self(ReportItem item, Length newValue)
        {
            return newValue;
        }

        /// <summary>
        /// Items without a ReportItemDesigner get the requested width unchanged. For the others,
        /// the height stays as it is and only the width is clamped.
        /// </summary>
        private Length RestrictWidth(ReportItem item, Length newValue)
        {
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return newValue;
            }

            var newSize = new DesignSize(newValue, item.Height);
            newSize = DesignerUtilities.RestrictAtMaxSize((ReportComponentDesigner)itemDesigner, newSize, itemDesigner.MaximalSize);
            // The minimum is applied after the maximum, so when the two limits conflict the
            // minimal size decides.
            newSize = DesignerUtilities.RestrictAtMinSize(newSize, itemDesigner.MinimalSize);
            return newSize.Width;
        }

        private Length RestrictHeight(ReportItem item, Length newValue)
        {
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return newValue;
            }

            var newSize = new DesignSize(item.Width, newValue);
            newSize = DesignerUtilities.RestrictAtMaxSize((ReportComponentDesigner)itemDesigner, newSize, itemDesigner.MaximalSize);
            newSize = DesignerUtilities.RestrictAtMinSize(newSize, itemDesigner.MinimalSize);
            return newSize.Height;
        }

        /// <summary>
        /// The anchor is not used here. Only the designer's maximal location limits Left; negative
        /// values are handled afterwards by Validate.
        /// </summary>
        private Length RestrictLeft(ReportItem itemAnchor, ReportItem item, Length newValue)
        {
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return newValue;
            }

            var newPoint = new DesignPoint(newValue, item.Top);
            newPoint = DesignerUtilities.RestrictAtMaxLocation(newPoint, itemDesigner.MaximalLocation);
            return newPoint.Left;
        }

        /// <summary>
        /// Vertical version of RestrictLeft, clamping Top against the maximal location.
        /// </summary>
        private Length RestrictTop(ReportItem itemAnchor, ReportItem item, Length newValue)
        {
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return newValue;
            }

            var newPoint = new DesignPoint(item.Left, newValue);
            newPoint = DesignerUtilities.RestrictAtMaxLocation(newPoint, itemDesigner.MaximalLocation);
            return newPoint.Top;
        }

        /// <summary>
        /// Items above the anchor move up by the step and all others move down. With a step of
        /// 0.125in and the anchor at Top 2in, an item at 1in goes to 0.875in and one at 3in goes to
        /// 3.125in.
        /// </summary>
        private Length IncreaseVerticalSpace(ReportItem itemAnchor, ReportItem item, Length newValue)
        {
            if (itemAnchor == null || item == null)
            {
                return default(Length);
            }

            var result = item.Top < itemAnchor.Top ? Length.Subtract(item.Top, newValue) : item.Top + newValue;
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return result;
            }

            var newPoint = new DesignPoint(item.Left, result);
            newPoint = DesignerUtilities.RestrictAtMaxLocation(newPoint, itemDesigner.MaximalLocation);
            return newPoint.Top;
        }

        /// <summary>
        /// Horizontal version: items left of the anchor move left by the step, and items at or
        /// right of the anchor move right, limited by the maximal location.
        /// </summary>
        private Length IncreaseHorizontalSpace(ReportItem itemAnchor, ReportItem item, Length newValue)
        {
            if (itemAnchor == null || item == null)
            {
                return default(Length);
            }

            var result = item.Left < itemAnchor.Left ? Length.Subtract(item.Left, newValue) : item.Left + newValue;
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return result;
            }

            var newPoint = new DesignPoint(result, item.Top);
            newPoint = DesignerUtilities.RestrictAtMaxLocation(newPoint, itemDesigner.MaximalLocation);
            return newPoint.Left;
        }

        /// <summary>
        /// Moves items toward the anchor by one step. An item level with the anchor keeps its Top,
        /// so the anchor itself never moves.
        /// </summary>
        private Length DecreaseVerticalSpace(ReportItem itemAnchor, ReportItem item, Length newValue)
        {
            if (itemAnchor == null || item == null)
            {
                return default(Length);
            }

            if (item.Top == itemAnchor.Top)
            {
                return item.Top;
            }

            // With a step of 0.125in and the anchor at Top 2in, an item at 1in goes to 1.125in and
            // one at 3in goes to 2.875in. The step does not stop at the anchor, so an item closer
            // than the step passes it.
            var result = item.Top < itemAnchor.Top ? item.Top + newValue : Length.Subtract(item.Top, newValue);
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return result;
            }

            var newPoint = new DesignPoint(item.Left, result);
            newPoint = DesignerUtilities.RestrictAtMaxLocation(newPoint, itemDesigner.MaximalLocation);
            return newPoint.Top;
        }

        /// <summary>
        /// Horizontal version of DecreaseVerticalSpace, applied to Left and limited by the maximal
        /// location.
        /// </summary>
        private Length DecreaseHorizontalSpace(ReportItem itemAnchor, ReportItem item, Length newValue)
        {
            if (itemAnchor == null || item == null)
            {
                return default(Length);
            }

            if (item.Left == itemAnchor.Left)
            {
                return item.Left;
            }

            var result = item.Left < itemAnchor.Left ? item.Left + newValue : Length.Subtract(item.Left, newValue);
            if (!(DesignerHost.GetDesigner(item) is ReportItemDesigner itemDesigner))
            {
                return result;
            }

            var newPoint = new DesignPoint(result, item.Top);
            newPoint = DesignerUtilities.RestrictAtMaxLocation(newPoint, itemDesigner.MaximalLocation);
            return newPoint.Left;
        }

        /// <summary>
        /// The gap value is ignored, so the next item starts exactly at this item's right edge.
        /// </summary>
        private static Length RemoveHorizontalSpace(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return item.Left + item.Width;
        }

        /// <summary>
        /// Vertical version of RemoveHorizontalSpace: the next item starts at this item's bottom
        /// edge.
        /// </summary>
        private static Length RemoveVerticalSpace(ReportItem item, Length newValue)
        {
            if (item == null)
                return default(Length);

            return item.Top + item.Height;
        }

        /// <summary>
        /// Final check for every computed Left or Top, and also applied by the size commands to
        /// Width or Height.
        /// </summary>
        private Length Validate(ReportItem item, Length suggestedValue, string propertyName, bool isFplReport)
        {
            // In a fixed-page report, Left and Top are capped so the item stays inside the page
            // area minus margins. For an 8.5in page with 1in margins and a 2in-wide item, Left is
            // capped at 4.5in. Other property names pass through this switch unchanged.
            if (isFplReport)
            {
                var report = GetReportDesigner();
                switch (propertyName)
                {
                    case Left:
                        Length deltaWidth = report.PageSizeInternal.Width - report.Margins.Left - report.Margins.Right - item.Width;
                        if (suggestedValue > deltaWidth)
                        {
                            suggestedValue = deltaWidth;
                        }
                        break;
                    case Top:
                        Length deltaHeight = report.PageSizeInternal.Height - report.Margins.Top - report.Margins.Bottom - item.Height;
                        if (suggestedValue > deltaHeight)
                        {
                            suggestedValue = deltaHeight;
                        }
                        break;
                }
            }

            // Any negative result becomes zero, taken from the designer's culture service or
            // Length.Zero.
            if (suggestedValue.ToTwips() < 0)
            {
                var designer = _designer as ReportComponentDesigner;
                return designer == null ? Length.Zero : designer.DesignerCultureService.ZeroLength;
            }

            return suggestedValue;
        }

        /// <summary>
        /// Finds the designer of the Report inside the root PageReport, or returns null when the
        /// root is not a PageReport.
        /// </summary>
        private ReportDesigner GetReportDesigner()
        {
            var pageReport = (DesignerHost.RootComponent as PageReport);
            if (pageReport == null)
            {
                return null;
            }

            return (DesignerHost.GetDesigner(pageReport.Report) as ReportDesigner);
        }

        /// <summary>
        /// Takes one anchor from the primary selection and writes adjust(item, anchor), after
        /// Validate, to the named property of each selected child item, the primary included.
        /// </summary>
        private void Format(string propertyName, GetAnchorValue newValueCallback, AdjustValue getAdjustedValueCallback)
        {
            var designer = _designer as ReportComponentDesigner;
            if (DesignerHost == null || SelectionService == null || designer == null)
                return;

            var components = SelectionService.GetSelectedComponents();
            // Needs at least two selected components; a single selection has nothing to align
            // against.
            if (components.Count <= 1)
                return;

            // The anchor is read once, before any item changes, so moving the primary in the loop
            // does not affect the other items.
            var newValue = newValueCallback();
            if (newValue.IsUndefined)
                return;

            designer.StartTransaction();
            try
            {
                var isFplReport = DesignerUtilities.IsFplReport(designer.Component);
                // Items whose designer is missing or not owned by this designer are skipped, as
                // are items without the named property.
                foreach (var item in components.OfType<ReportItem>())
                {
                    var itemDesigner = DesignerHost.GetDesigner(item) as ReportItemDesigner;
                    if (itemDesigner == null || !_designer.Contains(itemDesigner))
                        continue;
                    var properties = TypeDescriptor.GetProperties(item.GetType());
                    var property = properties[propertyName];
                    if (property == null) continue;
                    property.SetValue(item, Validate(item, getAdjustedValueCallback(item, newValue), propertyName, isFplReport));
                }
            }
            finally
            {
                designer.EndTransaction();
            }
        }

        /// <summary>
        /// Walks the ordered list that newValueCallback returns. The first item is left unchanged,
        /// and each later item is placed using a value derived from the item before it, with
        /// selection[0] passed as the anchor.
        /// </summary>
        private void Format(string propertyName, GetSpacingValues newValueCallback, IncrementValue incrementCallback, AdjustValue adjustedValueCallback)
        {
            var designer = _designer as ReportComponentDesigner;
            if (DesignerHost == null || SelectionService == null || designer == null)
                return;

            if (SelectionService.GetSelectedComponents().Count <= 1)
                return;

            // Only read when i > 0, by which time the first loop pass has replaced it.
            var adjustedValue = new Length();
            Length currentValue;
            var selection = newValueCallback(out currentValue);
            if (currentValue.IsUndefined || selection == null || selection.Count == 0)
                return;

            designer.StartTransaction();
            try
            {
                var isFplReport = DesignerUtilities.IsFplReport(designer.Component);
                // For equal spacing with a 2in gap and items at 0in, 2in and 6in, each 1in wide:
                // item 0 yields 3in, item 1 is set to 3in and yields 6in, and item 2 is set to
                // 6in.
                for (var i = 0; i < selection.Count; i++)
                {
                    var itemProperty = TypeDescriptor.GetProperties(selection[i].GetType())[propertyName];
                    if (itemProperty == null)
                    {
                        // A missing property ends the whole command; items already changed stay
                        // changed, and the transaction is still ended by the finally block.
                        return;
                    }

                    // The anchor item at index 0 is never written, only used to compute the first
                    // carried value.
                    if (i > 0)
                    {
                        itemProperty.SetValue(selection[i], Validate(selection[i], incrementCallback(selection[0], selection[i], adjustedValue), propertyName, isFplReport));
                    }

                    // Computed after this item's property was written, so chained commands such as
                    // equal spacing and space removal build on the item's new position.
                    adjustedValue = adjustedValueCallback(selection[i], currentValue);
                }
            }
            finally
            {
                designer.EndTransaction();
            }
        }
    }
}
