/*
 * Carries out the alignment, sizing, spacing, centering, z-order, clipboard and delete commands
 * for a composite report-item designer. Each handler is bound through UICommand to a command in
 * StandardCommandSet and to a status method that enables it from the current selection. Handlers
 * read the selection from a lazily fetched selection service and keep only report items whose
 * designers the wrapped designer contains. They compute new Left, Top, Width or Height values
 * through small delegates, clamp them in Validate and write them through property descriptors
 * inside a designer transaction. Cut and copy serialize the selection to the clipboard, and paste
 * deserializes it into this container and places it with PositionItems.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports;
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
    /// Wraps an IReportItemCompositeDesigner that must also be a ReportComponentDesigner. That
    /// designer supplies transactions, the Contains membership check and item deletion, and its
    /// component is handed to the base text-formatting designer.
    /// </summary>
    internal class ReportItemCompositeCommands : TextFormattingDesigner
    {
        public ReportItemCompositeCommands(IReportItemCompositeDesigner designer) : base(designer != null ? designer.Component : null)
        {
            // The base constructor runs before this check. A null designer therefore passes a null
            // component to the base and then fails here with ArgumentException, and a designer
            // that is not a ReportComponentDesigner fails the same way.
            if (designer is null || !(designer is ReportComponentDesigner))
            {
                throw new ArgumentException("Invalid report item designer", "designer");
            }
            this._designer = designer;
        }

        [UICommand(StandardCommandSet, 11, "UpdateChangeZindexStatus")]
        protected CommandStatus OnBringToFront(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Moves every selected item forward within its own parent container.
            // UpdateChangeZindexStatus enables this only when each selected object is a report
            // item whose parent has a container designer.
            this.MoveInZorder(true);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 33, "UpdateChangeZindexStatus")]
        protected CommandStatus OnSendToBack(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Uses the same per-container grouping as bring-to-front and moves each group the
            // other way.
            this.MoveInZorder(false);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 15, "UpdateCopyCutStatus")]
        protected CommandStatus OnCopy(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Copy serializes the selected items that may be cut or copied and deletes nothing;
            // the bool result is not used here.
            this.SerializeSelected(false);
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 16, "UpdateCopyCutStatus")]
        protected CommandStatus OnCut(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (designer is null)
            {
                return CommandStatus.NoError;
            }
            // The deletions and the clipboard write share one transaction. success is false both
            // when nothing could be serialized and when the composite refused a Delete, and
            // EndTransaction receives that flag.
            designer.StartTransaction();
            bool success = false;
            try
            {
                success = this.SerializeSelected(true);
            }
            finally
            {
                designer.EndTransaction(success);
            }
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 26, "UpdatePasteStatus")]
        protected CommandStatus OnPaste(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            // Paste is skipped silently unless the wrapped designer is a ReportComponentDesigner.
            // DeserializeClipboard starts a further transaction on the same designer inside this
            // one.
            if (designer is not null)
            {
                bool success = false;
                designer.StartTransaction();
                try
                {
                    this.DeserializeClipboard();
                    // success only means that no exception escaped. An empty or rejected clipboard
                    // still counts as success for this outer transaction.
                    success = true;
                }
                finally
                {
                    designer.EndTransaction(success);
                }
            }
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 17, "UpdateOnDelete")]
        protected CommandStatus OnDelete(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Without the host or the selection service there is nothing to delete against, so the
            // command does nothing.
            if (!(this._designer is ReportComponentDesigner designer) || this.DesignerHost is null || this.SelectionService is null)
                return CommandStatus.NoError;

            // Shows the delete confirmation with the site names of the selected components and
            // leaves unsited components out of the prompt. A cancel stops before any transaction
            // is opened.
            if (DeletePrompt.CheckIfUserCancelledDeletion((from ce in this.SelectionService.GetSelectedComponents().Cast<IComponent>()
                                                           where ce.Site is not null
                                                           select ce.Site.Name).ToArray()))
                return CommandStatus.NoError;

            bool anyDeleted = false;
            IMasterContentService masterContentService = this.GetService(typeof(IMasterContentService)) as IMasterContentService;
            designer.StartTransaction();
            try
            {
                // Only report items that the master-content rules allow to be deleted are tried.
                // Of those, only items whose designer the composite contains and whose Delete it
                // accepts are destroyed together with their children.
                foreach (ReportItem reportItem in from dc in this.SelectionService.GetSelectedComponents().OfType<ReportItem>()
                                                  where ReportDesignHelpers.CanDeleteComponent(masterContentService, dc)
                                                  select dc)
                {
                    ReportItemDesigner designer2 = this.DesignerHost.GetDesigner(reportItem) as ReportItemDesigner;
                    if (designer2 != null && this._designer.Contains(designer2) && this._designer.Delete(reportItem))
                    {
                        anyDeleted = true;
                        ReportDesignHelpers.DestroyRecursively(this.DesignerHost, reportItem, null, true);
                    }
                }
            }
            finally
            {
                designer.EndTransaction();
            }
            // After a successful delete the selection moves to the component chosen by
            // GetComponentForSelection, which may be null when no active item remains.
            if (anyDeleted)
            {
                IComponent componentForSelection = this.GetComponentForSelection();
                this.SelectionService.SetSelectedComponents(new IComponent[]
                {
                    componentForSelection
                }, SelectionTypes.Replace);
            }
            else
            {
                // When none of the selected items were children of this composite, the command
                // falls back to deleting the composite's own component. This happens only if that
                // component is the single, primary selection and may be deleted. The parent
                // container's designer performs the removal under its own transaction.
                ReportItem reportItem2 = this._designer.Component as ReportItem;
                if (this.SelectionService.SelectionCount == 1 && this.SelectionService.PrimarySelection == reportItem2 && ReportDesignHelpers.CanDeleteComponent(masterContentService, reportItem2))
                {
                    IComponent parent = reportItem2.Parent;

                    IReportItemContainerDesigner designer3 = this.DesignerHost.GetDesigner(parent) as IReportItemContainerDesigner;

                    ReportComponentDesigner rd = designer3 as ReportComponentDesigner;
                    if (rd != null)
                    {
                        rd.StartTransaction();
                    }
                    try
                    {
                        // This check sits inside the try so that the finally block still runs. rd
                        // is also null in this case, because it was cast from the same value.
                        if (designer3 is null)
                        {
                            return CommandStatus.CreateExecutionError("Cannot delete item with no parent container designer");
                        }
                        designer3.Delete(reportItem2);
                        ReportDesignHelpers.DestroyRecursively(this.DesignerHost, reportItem2, null, true);
                    }
                    finally
                    {
                        if (rd != null)
                        {
                            rd.EndTransaction();
                        }
                    }
                }
            }
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 1, "UpdateOnAlign")]
        protected CommandStatus OnAlignBottom(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Bottom alignment writes Top. GetBottom gives the primary's Top + Height, and
            // SetBottom subtracts each item's own height. Example: a primary at Top 1000 twips
            // with Height 500 gives 1500, so an item 200 high gets Top 1300.
            this.Format(Top, new LengthProvider(this.GetBottom), new ItemLengthAdjuster(SetBottom));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 6, "UpdateOnAlign")]
        protected CommandStatus OnAlignTop(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Top and left alignment copy the primary item's value unchanged, and Self passes it
            // straight through.
            this.Format(Top, new LengthProvider(this.GetTop), new ItemLengthAdjuster(Self));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 3, "UpdateOnAlign")]
        protected CommandStatus OnAlignLeft(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            this.Format(Left, new LengthProvider(this.GetLeft), new ItemLengthAdjuster(Self));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 4, "UpdateOnAlign")]
        protected CommandStatus OnAlignRight(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Right alignment also writes Left: the primary's Left + Width minus each item's own
            // width, so all right edges meet.
            this.Format(Left, new LengthProvider(this.GetRight), new ItemLengthAdjuster(SetRight));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 2, "UpdateOnAlign")]
        protected CommandStatus OnAlignMiddles(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // GetMiddle is the primary's Top plus half its height, and SetMiddle subtracts half of
            // each item's height. Example: a primary at Top 1000 with Height 400 gives 1200, so an
            // item 100 high gets Top 1150.
            this.Format(Top, new LengthProvider(this.GetMiddle), new ItemLengthAdjuster(SetMiddle));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 7, "UpdateOnAlign")]
        protected CommandStatus OnAlignCenter(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Centers apply the same halving to Left and Width.
            this.Format(Left, new LengthProvider(this.GetCenter), new ItemLengthAdjuster(SetCenter));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 37, "UpdateOnAlign")]
        protected CommandStatus OnSizeToWidth(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Width is copied from the primary. RestrictWidth then clamps it to each item
            // designer's maximal and minimal size, so an item can end up narrower or wider than
            // the primary.
            this.Format("Width", new LengthProvider(this.GetWidth), new ItemLengthAdjuster(this.RestrictWidth));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 36, "UpdateOnAlign")]
        protected CommandStatus OnSizeToHeight(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Height counterpart of size-to-width, clamped by RestrictHeight.
            this.Format("Height", new LengthProvider(this.GetHeight), new ItemLengthAdjuster(this.RestrictHeight));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 35, "UpdateOnAlign")]
        protected CommandStatus OnControlSize(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Copies the primary item's width and height to every selected report item in this
            // composite. It sets the ComponentSize shadow property on each item's designer rather
            // than the item's own properties. Nothing happens with one or no selected component,
            // or when the primary is not a report item.
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (this.DesignerHost is null || this.SelectionService is null || designer is null)
            {
                return CommandStatus.NoError;
            }
            ICollection selectedComponents = this.SelectionService.GetSelectedComponents();
            if (selectedComponents.Count <= 1)
            {
                return CommandStatus.NoError;
            }
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is null)
            {
                return CommandStatus.NoError;
            }
            DesignSize designSize = new DesignSize(reportItem.Width, reportItem.Height);
            designer.StartTransaction();
            try
            {
                foreach (ReportItem reportItem2 in selectedComponents.OfType<ReportItem>())
                {
                    ReportItemDesigner designer2 = this.DesignerHost.GetDesigner(reportItem2) as ReportItemDesigner;
                    if (designer2 != null && this._designer.Contains(designer2))
                    {
                        designer2.SetShadowProperty("ComponentSize", designSize);
                    }
                }
            }
            finally
            {
                designer.EndTransaction();
            }
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 24, "UpdateOnAlign")]
        protected CommandStatus OnMakeHorizontalSpaceEqual(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Equal spacing: GetEqualHorizontalSpace sorts by Left and computes the gap. The
            // spacing Format walks the list and places each item at the previous item's right edge
            // plus the gap (UpdateHorizontalSpace), after RestrictLeft clamps that value to the
            // item's maximal location.
            this.Format(Left, new SpaceListProvider(this.GetEqualHorizontalSpace), new PairLengthAdjuster(this.RestrictLeft), new ItemLengthAdjuster(UpdateHorizontalSpace));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 49, "UpdateOnAlign")]
        protected CommandStatus OnMakeVerticalSpaceEqual(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            this.Format(Top, new SpaceListProvider(this.GetEqualVerticalSpace), new PairLengthAdjuster(this.RestrictTop), new ItemLengthAdjuster(UpdateVerticalSpace));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 48, "UpdateOnAlign")]
        protected CommandStatus OnMakeVerticalSpaceIncrease(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Increase and decrease use GetSpaceEnum, which puts the primary first and supplies
            // one sizing step. Self makes that step the value passed to every later anchor call,
            // so each non-primary item moves by the fixed step relative to the primary.
            this.Format(Top, new SpaceListProvider(this.GetSpaceEnum), new PairLengthAdjuster(this.IncreaseVerticalSpace), new ItemLengthAdjuster(Self));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 23, "UpdateOnAlign")]
        protected CommandStatus OnMakeHorizontalSpaceIncrease(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            this.Format(Left, new SpaceListProvider(this.GetSpaceEnum), new PairLengthAdjuster(this.IncreaseHorizontalSpace), new ItemLengthAdjuster(Self));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 47, "UpdateOnAlign")]
        protected CommandStatus OnMakeVerticalSpaceDecrease(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            this.Format(Top, new SpaceListProvider(this.GetSpaceEnum), new PairLengthAdjuster(this.DecreaseVerticalSpace), new ItemLengthAdjuster(Self));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 22, "UpdateOnAlign")]
        protected CommandStatus OnMakeHorizontalSpaceDecrease(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            this.Format(Left, new SpaceListProvider(this.GetSpaceEnum), new PairLengthAdjuster(this.DecreaseHorizontalSpace), new ItemLengthAdjuster(Self));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 21, "UpdateOnAlign")]
        protected CommandStatus OnRemoveHorizontalSpace(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Removing space reuses the equal-space list, but RemoveHorizontalSpace ignores the
            // gap, so each item starts exactly at the previous item's right edge. Example: with
            // widths of 500 and the first item at Left 0, the next items land at 500 and 1000.
            this.Format(Left, new SpaceListProvider(this.GetEqualHorizontalSpace), new PairLengthAdjuster(this.RestrictLeft), new ItemLengthAdjuster(RemoveHorizontalSpace));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 46, "UpdateOnAlign")]
        protected CommandStatus OnRemoveVerticalSpace(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Vertical counterpart of removing space, using Top and Height.
            this.Format(Top, new SpaceListProvider(this.GetEqualVerticalSpace), new PairLengthAdjuster(this.RestrictTop), new ItemLengthAdjuster(RemoveVerticalSpace));
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 12, "UpdateOnCenter")]
        protected CommandStatus OnCenterHorizontally(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Centers the selected items as one block within the composite's width and keeps their
            // spacing. Unlike the align commands, it also works with a single selected item.
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (this.DesignerHost is null || this.SelectionService is null || designer is null)
            {
                return CommandStatus.NoError;
            }
            if (this.SelectionService.GetSelectedComponents().Count < 1)
            {
                return CommandStatus.NoError;
            }
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is null)
            {
                return CommandStatus.NoError;
            }
            DesignSize size = new DesignSize(reportItem.Width, reportItem.Height);
            designer.StartTransaction();
            try
            {
                // Items are sorted by Left, so sortedItems[0].Left equals the left edge of the
                // block used below.
                IList<ReportItem> sortedItems = this.GetSortedItems(LeftComparer.Instance);
                if (sortedItems == null || sortedItems.Count == 0)
                {
                    return CommandStatus.NoError;
                }
                // -1 marks an edge that is not yet set. The loop keeps the smallest Left and the
                // largest Left + Width in twips.
                float boxLeft = -1f;
                float boxRight = -1f;
                foreach (ReportItem reportItem2 in sortedItems)
                {
                    if (boxLeft < 0f || boxLeft > reportItem2.Left.ToTwips())
                    {
                        boxLeft = reportItem2.Left.ToTwips();
                    }
                    float itemRight = reportItem2.Left.ToTwips() + reportItem2.Width.ToTwips();
                    if (boxRight < 0f || boxRight < itemRight)
                    {
                        boxRight = itemRight;
                    }
                }
                float boxWidth = boxRight - boxLeft;
                if (boxWidth < 0f)
                {
                    return CommandStatus.NoError;
                }
                // Shift = (container width - block width) / 2 - block left. Example: width 10000
                // twips and a block from 1000 to 4000 give (10000 - 3000) / 2 - 1000 = 2500. The
                // block then runs from 3500 to 6500, with 3500 free on each side.
                Length width = this.GetComponentSize().Width;
                Length length = Length.FromTwips((width.ToTwips() - boxWidth) / 2f - sortedItems[0].Left.ToTwips(), width.OriginalUnit);
                bool fplReport = ReportDesignHelpers.IsFplReport(designer.Component);
                foreach (ReportItem reportItem3 in sortedItems)
                {
                    // If an item has no Left property the method returns. Items already moved keep
                    // their new Left, and the finally block still ends the transaction.
                    PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(reportItem3.GetType())[Left];
                    if (propertyDescriptor is null)
                    {
                        return CommandStatus.NoError;
                    }
                    // Each new Left goes through Validate, so a fixed-page report caps it at the
                    // printable width and a negative result becomes zero. This capping can change
                    // the items' relative spacing.
                    propertyDescriptor.SetValue(reportItem3, this.Validate(reportItem3, reportItem3.Left + length, Left, fplReport));
                }
            }
            finally
            {
                designer.EndTransaction();
            }
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, 13, "UpdateOnCenter")]
        protected CommandStatus OnCenterVertically(ICollection args, out ICollection returnArgs)
        {
            returnArgs = null;
            // Vertical counterpart of centering horizontally, working on Top and Height against
            // the composite's height.
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (this.DesignerHost is null || this.SelectionService is null || designer is null)
            {
                return CommandStatus.NoError;
            }
            if (this.SelectionService.GetSelectedComponents().Count < 1)
            {
                return CommandStatus.NoError;
            }
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is null)
            {
                return CommandStatus.NoError;
            }
            DesignSize size = new DesignSize(reportItem.Width, reportItem.Height);
            designer.StartTransaction();
            try
            {
                IList<ReportItem> sortedItems = this.GetSortedItems(TopComparer.Instance);
                if (sortedItems == null || sortedItems.Count == 0)
                {
                    return CommandStatus.NoError;
                }
                float boxTop = -1f;
                float boxBottom = -1f;
                foreach (ReportItem reportItem2 in sortedItems)
                {
                    if (boxTop < 0f || boxTop > reportItem2.Top.ToTwips())
                    {
                        boxTop = reportItem2.Top.ToTwips();
                    }
                    float itemBottom = reportItem2.Top.ToTwips() + reportItem2.Height.ToTwips();
                    if (boxBottom < 0f || boxBottom < itemBottom)
                    {
                        boxBottom = itemBottom;
                    }
                }
                float boxHeight = boxBottom - boxTop;
                if (boxHeight < 0f)
                {
                    return CommandStatus.NoError;
                }
                Length height = this.GetComponentSize().Height;
                // Same shift formula as the horizontal case, applied to the block's top edge and
                // the composite's height.
                Length length = Length.FromTwips((height.ToTwips() - boxHeight) / 2f - sortedItems[0].Top.ToTwips(), height.OriginalUnit);
                bool fplReport = ReportDesignHelpers.IsFplReport(designer.Component);
                foreach (ReportItem reportItem3 in sortedItems)
                {
                    PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(reportItem3.GetType())[Top];
                    if (propertyDescriptor is null)
                    {
                        return CommandStatus.NoError;
                    }
                    propertyDescriptor.SetValue(reportItem3, this.Validate(reportItem3, reportItem3.Top + length, Top, fplReport));
                }
            }
            finally
            {
                designer.EndTransaction();
            }
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Area used for centering: the wrapped designer's component width and height, or a default
        /// DesignSize when it is not a ReportComponentDesigner. Derived classes may override it.
        /// </summary>
        protected virtual DesignSize GetComponentSize()
        {
            ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
            if (reportComponentDesigner is null)
            {
                return default(DesignSize);
            }
            return new DesignSize(reportComponentDesigner.ComponentWidth, reportComponentDesigner.ComponentHeight);
        }

        private CommandState UpdateOnAlign(int _)
        {
            // Align, size and spacing commands are enabled only with at least two selected
            // components and a primary that is not this composite's own component. Every item is
            // measured against that primary.
            bool enabled = false;
            if (this.SelectionService != null && this.SelectionService.SelectionCount > 1 && this.SelectionService.PrimarySelection != this.Component)
            {
                enabled = true;
            }
            return new CommandState(true, enabled, false);
        }

        private CommandState UpdateOnDelete(int _)
        {
            // Delete is enabled only if every selected object may be deleted under the
            // master-content rules and none of them is the wrapped designer's own component.
            bool enabled = false;
            if (this.SelectionService != null && this.SelectionService.SelectionCount > 0)
            {
                IMasterContentService masterService = this.GetService(typeof(IMasterContentService)) as IMasterContentService;
                enabled = this.SelectionService.GetSelectedComponents().Cast<object>().All((object o) => ReportDesignHelpers.CanDeleteComponent(masterService, o) && o != this._designer.Component);
            }
            return new CommandState(true, enabled, false);
        }

        private CommandState UpdateOnCenter(int _)
        {
            // Centering needs at least one selected object, every selected object must be a report
            // item, and the primary must not be this composite's component.
            bool enabled = false;
            if (this.SelectionService != null && this.SelectionService.SelectionCount > 0 && this.SelectionService.PrimarySelection != this.Component)
            {
                enabled = true;
                foreach (object obj in this.SelectionService.GetSelectedComponents())
                {
                    if (!(obj is ReportItem))
                    {
                        enabled = false;
                        break;
                    }
                }
            }
            return new CommandState(true, enabled, false);
        }

        private CommandState UpdateCopyCutStatus(int _)
        {
            // Cut and copy require every selected object to pass CanCutCopyComponent, so a single
            // refused object disables both commands.
            bool enabled = false;
            if (this.SelectionService != null && this.SelectionService.SelectionCount > 0 && this.SelectionService.PrimarySelection != this.Component)
            {
                IMasterContentService masterContentService = this.GetService(typeof(IMasterContentService)) as IMasterContentService;
                enabled = this.SelectionService.GetSelectedComponents().Cast<object>().All((object cb) => ReportDesignHelpers.CanCutCopyComponent(masterContentService, cb));
            }
            return new CommandState(true, enabled, false);
        }

        private CommandState UpdateChangeZindexStatus(int _)
        {
            // Z-order commands need every selected object to be a report item whose parent has an
            // IReportItemContainerDesigner in this host.
            bool enabled = false;
            if (this.SelectionService is not null && this.SelectionService.SelectionCount > 0 && this.DesignerHost is not null)
            {
                enabled = true;
                foreach (object obj in this.SelectionService.GetSelectedComponents())
                {
                    ReportItem reportItem = obj as ReportItem;
                    if (reportItem is null || reportItem.Parent is null || !(this.DesignerHost.GetDesigner(reportItem.Parent) is IReportItemContainerDesigner))
                    {
                        enabled = false;
                        break;
                    }
                }
            }
            return new CommandState(true, enabled, false);
        }

        private CommandState UpdatePasteStatus(int _)
        {
            // Paste is enabled when the clipboard holds data of the ReportItem category. The
            // clipboard is read on every status query.
            bool enabled = this.DataObjectService != null && this.DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem);
            return new CommandState(true, enabled, false);
        }

        protected IDesignerHost DesignerHost
        {
            // This service property and the three below it look up their service on first use and
            // cache it. A null result is not cached, so the lookup is retried on the next access.
            get
            {
                IDesignerHost reference;
                if ((reference = this._host) == null)
                {
                    reference = (this._host = (this.GetService(typeof(IDesignerHost)) as IDesignerHost));
                }
                return reference;
            }
        }

        protected ICoreSelectionTrackService SelectionService
        {
            get
            {
                ICoreSelectionTrackService reference;
                if ((reference = this._selectionService) == null)
                {
                    reference = (this._selectionService = (this.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService));
                }
                return reference;
            }
        }

        protected DataObjectNavigatorService2 DataObjectService
        {
            get
            {
                DataObjectNavigatorService2 reference;
                if ((reference = this._dataObjectService) == null)
                {
                    reference = (this._dataObjectService = (this.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2));
                }
                return reference;
            }
        }

        protected DesignerTransactionService TransactionService
        {
            get
            {
                DesignerTransactionService reference;
                if ((reference = this._transactionService) == null)
                {
                    reference = (this._transactionService = (this.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService));
                }
                return reference;
            }
        }

        private void MoveInZorder(bool moveUp)
        {
            // Groups the selected report items by parent container, because MoveItems reorders
            // items within a single container's collection.
            if (this.SelectionService == null || this.SelectionService.SelectionCount == 0 || this.DesignerHost == null)
            {
                return;
            }
            Hashtable hashtable = new Hashtable();
            ICollection selectedComponents = this.SelectionService.GetSelectedComponents();
            DesignerTransaction designerTransaction = null;
            if (this.TransactionService != null)
            {
                // A new GUID string gives the transaction a unique description.
                designerTransaction = this.TransactionService.CreateTransaction(Guid.NewGuid().ToString());
            }
            bool anyMoved = false;
            try
            {
                // Items without a parent are skipped. A Hashtable keyed by the parent collects one
                // ContainerSelection per container.
                foreach (ReportItem reportItem in from cs in selectedComponents.OfType<ReportItem>()
                                                  where cs.Parent != null
                                                  select cs)
                {
                    ContainerSelection selection = hashtable[reportItem.Parent] as ContainerSelection;
                    if (selection == null)
                    {
                        selection = new ContainerSelection(reportItem.Parent);
                        hashtable.Add(reportItem.Parent, selection);
                    }
                    selection.SelectedItems.Add(reportItem);
                }
                foreach (object obj in hashtable.Values)
                {
                    ContainerSelection items = (ContainerSelection)obj;
                    if (this.MoveDesignerItems(items, moveUp))
                    {
                        anyMoved = true;
                    }
                }
            }
            finally
            {
                // The transaction is committed only if at least one group actually moved;
                // otherwise it is cancelled.
                if (designerTransaction is not null && anyMoved)
                {
                    designerTransaction.Commit();
                }
                else if (designerTransaction is not null)
                {
                    designerTransaction.Cancel();
                }
            }
        }

        private bool MoveDesignerItems(ContainerSelection reportItems, bool moveUp)
        {
            // Reorders one container's selected items through
            // ReportItemDesignerCollection.MoveItems. When something moved, it invalidates the
            // composite's glyph bounds so the new stacking is repainted. It returns false for a
            // null group, a null container or a wrapped designer that is not a
            // ReportComponentDesigner.
            if (reportItems is null || reportItems.Container is null)
            {
                return false;
            }
            bool result = false;
            ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
            if (reportComponentDesigner is not null)
            {
                result = ReportItemDesignerCollection.MoveItems(reportItems.Container as IRdlContainer, reportItems.SelectedItems, moveUp);
                if (result && reportComponentDesigner.BehaviorService != null)
                {
                    reportComponentDesigner.BehaviorService.Invalidate(reportComponentDesigner.ControlGlyph.Bounds);
                }
            }
            return result;
        }

        protected IList<ReportItem> GetSortedItems(IComparer<ReportItem> sorter, ICollection components)
        {
            // Keeps only report items whose designer the composite contains, so items selected
            // elsewhere in the report are ignored. The list is then sorted with the given
            // comparer; a null comparer keeps the selection order.
            List<ReportItem> list = new List<ReportItem>();
            foreach (ReportItem reportItem in components.OfType<ReportItem>())
            {
                ReportItemDesigner designer = this.DesignerHost.GetDesigner(reportItem) as ReportItemDesigner;
                if (designer != null && this._designer.Contains(designer))
                {
                    list.Add(reportItem);
                }
            }
            if (sorter != null)
            {
                list.Sort(sorter);
            }
            return list;
        }

        private IList<ReportItem> GetSortedItems(IComparer<ReportItem> sorter)
        {
            // Applies the filter and sort to the current selection.
            return this.GetSortedItems(sorter, this.SelectionService.GetSelectedComponents());
        }

        private bool SerializeSelected(bool delete)
        {
            // Builds a SerializedReportItemCollection from the selected items that may be cut or
            // copied and records which entry is the primary selection. It then puts the collection
            // on the clipboard. With delete set, each item is removed right after it is
            // serialized.
            if (this.SelectionService is null)
            {
                return false;
            }
            SerializedReportItemCollection serialized = new SerializedReportItemCollection();
            IMasterContentService masterContentService = this.GetService(typeof(IMasterContentService)) as IMasterContentService;
            foreach (ReportItem reportItem in this.SelectionService.GetSelectedComponents().OfType<ReportItem>().Where((ReportItem by) => ReportDesignHelpers.CanCutCopyComponent(masterContentService, by)))
            {
                SerializedReportItem serializedReportItem = new SerializedReportItem(reportItem, null);
                serialized.Add(serializedReportItem);
                if (reportItem == this.SelectionService.PrimarySelection)
                {
                    serialized.PrimarySelection = serializedReportItem;
                }
                if (delete)
                {
                    // If the composite refuses to delete an item, the method stops at once and
                    // nothing is placed on the clipboard. Items deleted earlier in the loop are
                    // not restored here.
                    if (!this._designer.Delete(reportItem))
                    {
                        return false;
                    }
                    ReportDesignHelpers.DestroyRecursively(this.DesignerHost, reportItem, null, true);
                    // The selection is reset after each deletion so that it no longer holds the
                    // destroyed component.
                    IComponent componentForSelection = this.GetComponentForSelection();
                    this.SelectionService.SetSelectedComponents(new IComponent[]
                    {
                        componentForSelection
                    }, SelectionTypes.Replace);
                }
            }
            // When nothing eligible was selected the method returns false and leaves the clipboard
            // unchanged, so Cut ends its transaction with success false.
            if (serialized.Count == 0)
            {
                return false;
            }
            // Passing false as the copy argument of Clipboard.SetDataObject means the data does
            // not stay on the clipboard after the application exits.
            Clipboard.SetDataObject(serialized, false);
            return true;
        }

        private IComponent GetComponentForSelection()
        {
            IComponent result;
            // Picks what to select after items are removed. A container designer yields its first
            // child component that IsActiveItem accepts. A composite designer yields the last
            // active item across its container glyphs, or else the active page descriptor of a
            // fixed page designer, or else its own component. Any other designer yields its own
            // component if active, otherwise null.
            if (this._designer is IReportItemContainerDesigner && ((IReportItemContainerDesigner)this._designer).Designers is not null && ((IReportItemContainerDesigner)this._designer).Designers.Count > 0)
            {
                result = ((IReportItemContainerDesigner)this._designer).Designers.OfType<ReportItemDesigner>().Select((ReportItemDesigner d) => d.Component).FirstOrDefault((IComponent c) => ReportDesignHelpers.IsActiveItem(c as ReportItem));
            }
            else if (this._designer is CompositeReportItemDesignerBase)
            {
                CompositeReportItemDesignerBase compositeReportItemDesignerBase = this._designer as CompositeReportItemDesignerBase;
                List<ReportItem> list = compositeReportItemDesignerBase.ContainerGlyphs.OfType<ContainerGlyph>()
                    .SelectMany((ContainerGlyph g) => g.Container.ReportItems)
                    .Where((ReportItem item) => ReportDesignHelpers.IsActiveItem(item))
                    .ToList<ReportItem>();
                int count = list.Count;
                if (count > 0)
                {
                    result = list[count - 1];
                }
                else
                {
                    FixedPageDesigner fixedPageDesigner = compositeReportItemDesignerBase as FixedPageDesigner;
                    result = ((fixedPageDesigner is null) ? ((IComponent)compositeReportItemDesignerBase.Component) : fixedPageDesigner.ActivePageDescriptor);
                }
            }
            else
            {
                result = (ReportDesignHelpers.IsActiveItem(this._designer.Component as ReportItem) ? this._designer.Component : null);
            }
            return result;
        }

        private void DeserializeClipboard()
        {
            // Pastes clipboard report items into this composite's component, which must be an
            // IRdlContainer. Each guard below returns without changing anything.
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (designer is null)
            {
                return;
            }
            IRdlContainer rdlContainer = this._designer.Component as IRdlContainer;
            if (rdlContainer is null)
            {
                return;
            }
            if (this.DataObjectService is null || !this.DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
            {
                return;
            }
            DataObjectNavigator dataObjectNavigator = this.DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
            if (dataObjectNavigator is null || dataObjectNavigator.ObjectType != typeof(SerializedReportItemCollection))
            {
                return;
            }
            SerializedReportItemCollection serializedReportItemCollection = dataObjectNavigator.SerializedData as SerializedReportItemCollection;
            if (serializedReportItemCollection is null)
            {
                return;
            }
            bool success = false;
            designer.StartTransaction();
            // Validation is suppressed while items are recreated and positioned. The previous flag
            // is restored in finally, even on failure.
            bool suppressValidation = designer.SuppressValidation;
            designer.SuppressValidation = true;
            List<ReportItem> list = new List<ReportItem>();
            try
            {
                ReportItem reportItem = null;
                int index = 0;
                foreach (SerializedReportItem serializedReportItem in serializedReportItemCollection)
                {
                    // Every serialized item is deserialized into the container, and the entry
                    // marked as primary at copy time becomes the primary after the paste.
                    ReportItem rdlObject = serializedReportItem.Deserialize(rdlContainer);
                    if (serializedReportItem == serializedReportItemCollection.PrimarySelection)
                    {
                        reportItem = rdlObject;
                    }
                    if (rdlObject != null)
                    {
                        // A content placeholder can be pasted only where
                        // CanAcceptContentPlaceHolders allows it. One rejected placeholder clears
                        // the list and ends the loop, so nothing is positioned or selected and
                        // success stays false.
                        if (this.DesignerHost.GetDesigner(rdlObject) is ContentPlaceHolderDesigner && !ReportDesignHelpers.CanAcceptContentPlaceHolders(this.DesignerHost, designer))
                        {
                            list.Clear();
                            break;
                        }
                        list.Add(rdlObject);
                    }
                }
                // index stays 0, the first pasted item, when no primary entry was deserialized.
                if (reportItem != null)
                {
                    index = list.IndexOf(reportItem);
                }
                if (list.Count > 0)
                {
                    // Items are positioned before the selection changes. The whole list is
                    // selected first, and the primary is then selected with MouseDown so that it
                    // becomes the primary selection.
                    this.PositionItems(list, index, null);
                    designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
                    this.SelectionService.SetSelectedComponents(list, SelectionTypes.Replace);
                    this.SelectionService.SetSelectedComponents(new ReportItem[]
                    {
                        reportItem
                    }, SelectionTypes.MouseDown);
                    success = true;
                }
            }
            finally
            {
                designer.SuppressValidation = suppressValidation;
                designer.EndTransaction(success);
            }
            // The container bounds below are updated only after a successful paste, outside the
            // transaction.
            if (!success)
            {
                return;
            }
            // Hands EnsureBounds the extent of the pasted items: their largest right and bottom
            // edges, using the fixed size where one applies. Example: items at (100, 200) sized
            // 500 by 300 and at (1000, 0) sized 200 by 100 twips give 1200 by 500.
            ReportItemContainerDesigner reportItemContainerDesigner = this._designer as ReportItemContainerDesigner;
            if (reportItemContainerDesigner is not null && reportItemContainerDesigner.Designers is not null)
            {
                SizeF empty = default;
                foreach (ReportItem reportItem2 in list)
                {
                    DesignSize designSize = (ReportDesignHelpers.IsFixedSizeApplicable(reportItem2) ? ReportDesignHelpers.GetFixedSize(reportItem2, new DesignSize(reportItem2.Width, reportItem2.Height)) : new DesignSize(reportItem2.Width, reportItem2.Height));
                    empty = new SizeF(Math.Max(empty.Width, reportItem2.Left.ToTwips() + designSize.Width.ToTwips()), Math.Max(empty.Height, reportItem2.Top.ToTwips() + designSize.Height.ToTwips()));
                }
                DesignSize size = new DesignSize(Length.FromTwips(empty.Width, designer.ComponentWidth.OriginalUnit), Length.FromTwips(empty.Height, designer.ComponentHeight.OriginalUnit));
                reportItemContainerDesigner.Designers.EnsureBounds(DesignPoint.Empty, size);
            }
        }

        /// <summary>
        /// Moves freshly pasted items as a group into free space. The offset comes from
        /// PasteLayout, which takes the primary item's index, the space that is already occupied,
        /// and a step of one grid spacing.
        /// </summary>
        public void PositionItems(ICollection<ReportItem> items, int primaryIndex, Glyph skipOver)
        {
            ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
            if (reportComponentDesigner is null)
            {
                return;
            }
            // The pasted items' own rectangles, and separately the rectangles of the other
            // children, are the inputs PasteLayout uses to find free space.
            IEnumerable<RectangleF> cannotPositionOver = from dx in items
                                                         select ReportItemCompositeCommands.ItemToRectangleF(dx);
            IEnumerable<RectangleF> enumerable = from dy in this.GetContainerChildren(skipOver).Except(items)
                                                 select ReportItemCompositeCommands.ItemToRectangleF(dy);
            // The step PasteLayout uses in both directions is one grid spacing, in twips.
            float defaultIncrement = reportComponentDesigner.ReportDesigner.GridSpacing.ToTwips();
            bool hasVisibleArea = true;
            // The designer's visible area is preferred. When it is empty, the full container size
            // is used and the band adjustment below is skipped.
            SizeF containerSize = reportComponentDesigner.GetVisibleArea();
            if (containerSize.IsEmpty)
            {
                containerSize = this.GetContainerSize(skipOver);
                hasVisibleArea = false;
            }
            // The returned SizeF is one offset in twips for every pasted item. It is converted
            // below into lengths in the designer's own units.
            SizeF sizeF = PasteLayout.Paste(cannotPositionOver, primaryIndex, containerSize, enumerable, new SizeF(defaultIncrement, defaultIncrement), 0.001f);
            Length length = Length.FromTwips(sizeF.Width, reportComponentDesigner.ComponentWidth.OriginalUnit);
            Length length2 = Length.FromTwips(sizeF.Height, reportComponentDesigner.ComponentHeight.OriginalUnit);
            // Upper bound for the new Top. It is effectively unlimited unless a banded list
            // supplies its active band's height.
            Length length3 = Length.FromTwips(float.MaxValue, reportComponentDesigner.ComponentHeight.OriginalUnit);
            if (hasVisibleArea)
            {
                BandedListDesigner bandedListDesigner = reportComponentDesigner as BandedListDesigner;
                if (bandedListDesigner is not null)
                {
                    ReportComponentDesigner reportComponentDesigner2 = reportComponentDesigner;
                    var activeBand = bandedListDesigner.GetActiveBand();
                    length3 = activeBand.Height;
                    Length length4 = reportComponentDesigner2.ConversionService.DisplayYToDesignY(bandedListDesigner.GetBandVerticalOffset(activeBand), reportComponentDesigner.ComponentHeight.OriginalUnit);
                    // The offset from PasteLayout includes the band's vertical position in
                    // display space, so that position is taken away here to give a value relative
                    // to the band.
                    length2 -= length4;
                }
            }
            bool fplReport = ReportDesignHelpers.IsFplReport(reportComponentDesigner.Component);
            // Every item gets the same Left offset. The Top offset is shared: it shrinks for the
            // first item whose new Top would pass the bound and stays shrunk for later items.
            // Example: band height 2000, item Top 1500, Height 300 and offset 800 give 2300 >
            // 2000, so the offset becomes 200 and the item ends at Top 1700 with its bottom at
            // 2000.
            foreach (ReportItem reportItem in from el in items
                                              where el != null
                                              select el)
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(reportItem.GetType());
                PropertyDescriptor propertyDescriptor = properties[Left];
                if (propertyDescriptor != null)
                {
                    propertyDescriptor.SetValue(reportItem, this.Validate(reportItem, reportItem.Left + length, Left, fplReport));
                }
                propertyDescriptor = properties[Top];
                if (propertyDescriptor != null)
                {
                    if (reportItem.Top + length2 > length3)
                    {
                        length2 = length3 - reportItem.Top - reportItem.Height;
                    }
                    propertyDescriptor.SetValue(reportItem, this.Validate(reportItem, reportItem.Top + length2, Top, fplReport));
                }
            }
        }

        /// <summary>
        /// Report item bounds in twips, the unit PasteLayout works in.
        /// </summary>
        private static RectangleF ItemToRectangleF(ReportItem item)
        {
            return new RectangleF(item.Left.ToTwips(), item.Top.ToTwips(), item.Width.ToTwips(), item.Height.ToTwips());
        }

        /// <summary>
        /// Fallback layout area when the designer reports no visible area: the component's full
        /// width and height in twips, or empty for a designer that is not a
        /// ReportComponentDesigner. skipOver is not read here, but overrides receive it.
        /// </summary>
        protected virtual SizeF GetContainerSize(Glyph skipOver)
        {
            ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
            if (reportComponentDesigner is null)
            {
                return SizeF.Empty;
            }
            return new SizeF(reportComponentDesigner.ComponentWidth.ToTwips(), reportComponentDesigner.ComponentHeight.ToTwips());
        }

        /// <summary>
        /// Existing children of this composite's component that pasted items should avoid;
        /// PositionItems removes the pasted items from this set. Returns an empty sequence when the
        /// component is not an IReportComponentContainer.
        /// </summary>
        protected virtual IEnumerable<ReportItem> GetContainerChildren(Glyph skipOver)
        {
            ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
            if (reportComponentDesigner is null)
            {
                return Array.Empty<ReportItem>();
            }
            IReportComponentContainer reportComponentContainer = reportComponentDesigner.Component as IReportComponentContainer;
            if (reportComponentContainer is null)
            {
                return Array.Empty<ReportItem>();
            }
            return reportComponentContainer.Components.OfType<ReportItem>();
        }

        /// <summary>
        /// Each provider here measures the primary selection and returns default(Length) when the
        /// primary is not a report item. Format checks the provided value with IsUndefined before
        /// changing anything.
        /// </summary>
        private Length GetBottom()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is not null)
            {
                return reportItem.Top + reportItem.Height;
            }
            return default(Length);
        }

        private Length GetTop()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is not null)
            {
                return reportItem.Top;
            }
            return default(Length);
        }

        private Length GetLeft()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is not null)
            {
                return reportItem.Left;
            }
            return default(Length);
        }

        private Length GetRight()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is not null)
            {
                return reportItem.Left + reportItem.Width;
            }
            return default(Length);
        }

        private Length GetMiddle()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is null)
            {
                return default(Length);
            }
            // Half the height is computed in twips and converted back using the height's original
            // unit before it is added to Top.
            return reportItem.Top + Length.FromTwips(reportItem.Height.ToTwips() / 2f, reportItem.Height.OriginalUnit);
        }

        private Length GetCenter()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is null)
            {
                return default(Length);
            }
            return reportItem.Left + Length.FromTwips(reportItem.Width.ToTwips() / 2f, reportItem.Width.OriginalUnit);
        }

        private Length GetWidth()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is not null)
            {
                return reportItem.Width;
            }
            return default(Length);
        }

        private Length GetHeight()
        {
            ReportItem reportItem = this.SelectionService.PrimarySelection as ReportItem;
            if (reportItem is not null)
            {
                return reportItem.Height;
            }
            return default(Length);
        }

        /// <summary>
        /// Gap = (last Left - first Left - widths of every item but the last) / (count - 1),
        /// floored at zero. Example: Lefts 0, 1000 and 3000 with widths of 500 give (3000 - 0 -
        /// 1000) / 2 = 1000, so the middle item moves to 1500 and the last stays at 3000. Fewer
        /// than two items give an empty list.
        /// </summary>
        private IList<ReportItem> GetEqualHorizontalSpace(out Length increment)
        {
            increment = default;
            IList<ReportItem> sortedItems = this.GetSortedItems(LeftComparer.Instance);
            if (sortedItems.Count <= 1)
            {
                return Array.Empty<ReportItem>();
            }
            float totalWidth = 0f;
            for (int i = 0; i < sortedItems.Count; i++)
            {
                // The last item's width is left out because only the span from the first Left to
                // the last Left is divided.
                if (i != sortedItems.Count - 1)
                {
                    totalWidth += sortedItems[i].Width.ToTwips();
                }
            }
            float freeSpace = sortedItems[sortedItems.Count - 1].Left.ToTwips() - sortedItems[0].Left.ToTwips() - totalWidth;
            increment = Length.FromTwips(Math.Max(0f, freeSpace / (float)(sortedItems.Count - 1)), sortedItems[0].Left.OriginalUnit);
            return sortedItems;
        }

        /// <summary>
        /// Vertical counterpart of the equal-gap calculation, using Top and Height.
        /// </summary>
        private IList<ReportItem> GetEqualVerticalSpace(out Length increment)
        {
            increment = default;
            IList<ReportItem> sortedItems = this.GetSortedItems(TopComparer.Instance);
            if (sortedItems.Count <= 1)
            {
                return Array.Empty<ReportItem>();
            }
            float totalHeight = 0f;
            for (int i = 0; i < sortedItems.Count; i++)
            {
                if (i != sortedItems.Count - 1)
                {
                    totalHeight += sortedItems[i].Height.ToTwips();
                }
            }
            float freeSpace = sortedItems[sortedItems.Count - 1].Top.ToTwips() - sortedItems[0].Top.ToTwips() - totalHeight;
            increment = Length.FromTwips(Math.Max(0f, freeSpace / (float)(sortedItems.Count - 1)), sortedItems[0].Top.OriginalUnit);
            return sortedItems;
        }

        /// <summary>
        /// The step is the report designer's MinimalSizingIncrement, or DefaultIncrease when that
        /// value is undefined. The list is the selection inside this composite with the primary
        /// first, as SelectedItemComparer orders it.
        /// </summary>
        private IList<ReportItem> GetSpaceEnum(out Length increment)
        {
            ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
            increment = ((reportComponentDesigner != null) ? reportComponentDesigner.ReportDesigner.MinimalSizingIncrement : (Length)(string)null);
            if (increment.IsUndefined)
            {
                increment = ReportItemCompositeCommands.DefaultIncrease;
            }
            return this.GetSortedItems(new SelectedItemComparer(this.SelectionService));
        }

        /// <summary>
        /// Right edge of the item just placed plus the gap. Format calls this after setting the
        /// item's Left, so the next item starts one gap after that item's new position.
        /// </summary>
        private static Length UpdateHorizontalSpace(ReportItem item, Length space)
        {
            if (item == null)
            {
                return default(Length);
            }
            return space + item.Left + item.Width;
        }

        private static Length UpdateVerticalSpace(ReportItem item, Length space)
        {
            if (item == null)
            {
                return default(Length);
            }
            return space + item.Top + item.Height;
        }

        /// <summary>
        /// Converts a target bottom edge into a Top by subtracting the item's height.
        /// </summary>
        private static Length SetBottom(ReportItem item, Length bottom)
        {
            if (item == null)
            {
                return default(Length);
            }
            return bottom - item.Height;
        }

        /// <summary>
        /// Converts a target right edge into a Left by subtracting the item's width.
        /// </summary>
        private static Length SetRight(ReportItem item, Length right)
        {
            if (item == null)
            {
                return default(Length);
            }
            return right - item.Width;
        }

        private static Length SetMiddle(ReportItem item, Length middle)
        {
            if (item == null)
            {
                return default(Length);
            }
            return middle - Length.FromTwips(item.Height.ToTwips() / 2f, item.Height.OriginalUnit);
        }

        private static Length SetCenter(ReportItem item, Length center)
        {
            if (item == null)
            {
                return default(Length);
            }
            return center - Length.FromTwips(item.Width.ToTwips() / 2f, item.Width.OriginalUnit);
        }

        /// <summary>
        /// Passes the value through. For alignment it copies the primary's value, and for increase
        /// or decrease it makes the step itself the carried value for the next anchor call.
        /// </summary>
        private static Length Self(ReportItem item, Length length)
        {
            return length;
        }

        /// <summary>
        /// Clamps the requested width first to the item designer's MaximalSize and then to its
        /// MinimalSize, keeping the item's height. The minimum is applied last, so it wins if the
        /// two limits conflict. Without a ReportItemDesigner the value is used as is.
        /// </summary>
        private Length RestrictWidth(ReportItem item, Length container)
        {
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner is null)
            {
                return container;
            }
            DesignSize size = new DesignSize(container, item.Height);
            size = ReportDesignHelpers.RestrictAtMaxSize(reportItemDesigner, size, reportItemDesigner.MaximalSize);
            size = ReportDesignHelpers.RestrictAtMinSize(size, reportItemDesigner.MinimalSize);
            return size.Width;
        }

        /// <summary>
        /// Height counterpart of RestrictWidth, keeping the item's width.
        /// </summary>
        private Length RestrictHeight(ReportItem item, Length container)
        {
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner is null)
            {
                return container;
            }
            DesignSize size = new DesignSize(item.Width, container);
            size = ReportDesignHelpers.RestrictAtMaxSize(reportItemDesigner, size, reportItemDesigner.MaximalSize);
            size = ReportDesignHelpers.RestrictAtMinSize(size, reportItemDesigner.MinimalSize);
            return size.Height;
        }

        /// <summary>
        /// Clamps a proposed Left against the item designer's MaximalLocation. first is not read
        /// here but is part of the PairLengthAdjuster signature.
        /// </summary>
        private Length RestrictLeft(ReportItem first, ReportItem item, Length container)
        {
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner is null)
            {
                return container;
            }
            return ReportDesignHelpers.RestrictAtMaxLocation(new DesignPoint(container, item.Top), reportItemDesigner.MaximalLocation).Left;
        }

        private Length RestrictTop(ReportItem first, ReportItem item, Length container)
        {
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner is null)
            {
                return container;
            }
            return ReportDesignHelpers.RestrictAtMaxLocation(new DesignPoint(item.Left, container), reportItemDesigner.MaximalLocation).Top;
        }

        /// <summary>
        /// Moves an item one step further from the primary (first). Items above it move up, items
        /// level with or below it move down, and the Top is then clamped to the maximal location.
        /// Example: primary Top 1000 and a step of 180 twips: an item at 400 goes to 220, and one
        /// at 1600 goes to 1780.
        /// </summary>
        private Length IncreaseVerticalSpace(ReportItem first, ReportItem item, Length increment)
        {
            if (first == null || item == null)
            {
                return default(Length);
            }
            Length length = (item.Top < first.Top) ? Length.Subtract(item.Top, increment) : (item.Top + increment);
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner == null)
            {
                return length;
            }
            return ReportDesignHelpers.RestrictAtMaxLocation(new DesignPoint(item.Left, length), reportItemDesigner.MaximalLocation).Top;
        }

        /// <summary>
        /// Horizontal counterpart: items left of the primary move further left, others move right.
        /// </summary>
        private Length IncreaseHorizontalSpace(ReportItem first, ReportItem item, Length increment)
        {
            if (first == null || item == null)
            {
                return default(Length);
            }
            Length length = (item.Left < first.Left) ? Length.Subtract(item.Left, increment) : (item.Left + increment);
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner == null)
            {
                return length;
            }
            return ReportDesignHelpers.RestrictAtMaxLocation(new DesignPoint(length, item.Top), reportItemDesigner.MaximalLocation).Left;
        }

        /// <summary>
        /// Moves an item one step toward the primary. Items above it move down, items below it move
        /// up, and an item level with it stays put. Example: primary Top 1000 and a step of 180:
        /// 400 becomes 580, and 1600 becomes 1420.
        /// </summary>
        private Length DecreaseVerticalSpace(ReportItem first, ReportItem item, Length decrement)
        {
            if (first == null || item == null)
            {
                return default(Length);
            }
            if (item.Top == first.Top)
            {
                return item.Top;
            }
            Length length = (item.Top < first.Top) ? (item.Top + decrement) : Length.Subtract(item.Top, decrement);
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner == null)
            {
                return length;
            }
            return ReportDesignHelpers.RestrictAtMaxLocation(new DesignPoint(item.Left, length), reportItemDesigner.MaximalLocation).Top;
        }

        /// <summary>
        /// Horizontal counterpart of decreasing space, comparing Left values with the primary's.
        /// </summary>
        private Length DecreaseHorizontalSpace(ReportItem first, ReportItem item, Length increment)
        {
            if (first == null || item == null)
            {
                return default(Length);
            }
            if (item.Left == first.Left)
            {
                return item.Left;
            }
            Length length = (item.Left < first.Left) ? (item.Left + increment) : Length.Subtract(item.Left, increment);
            ReportItemDesigner reportItemDesigner = this.DesignerHost.GetDesigner(item) as ReportItemDesigner;
            if (reportItemDesigner == null)
            {
                return length;
            }
            return ReportDesignHelpers.RestrictAtMaxLocation(new DesignPoint(length, item.Top), reportItemDesigner.MaximalLocation).Left;
        }

        /// <summary>
        /// Ignores the computed gap and returns the item's right edge, so the next item abuts it.
        /// </summary>
        private static Length RemoveHorizontalSpace(ReportItem item, Length dummy)
        {
            if (item == null)
            {
                return default(Length);
            }
            return item.Left + item.Width;
        }

        private static Length RemoveVerticalSpace(ReportItem item, Length dummy)
        {
            if (item == null)
            {
                return default(Length);
            }
            return item.Top + item.Height;
        }

        /// <summary>
        /// Clamps a Left or Top value. For fixed-page reports the value is capped so the item stays
        /// inside the page minus its margins, and in any report a negative result becomes zero.
        /// Example: page width 8.5 in, margins of 1 in on each side and an item width of 2 in cap
        /// Left at 4.5 in. Width and Height values only get the negative check.
        /// </summary>
        private Length Validate(ReportItem reportItem, Length value, string name, bool fplReport)
        {
            if (fplReport)
            {
                ReportDesigner reportDesigner = this.GetReportDesigner();
                switch (name)
                {
                    case Left:
                        {
                            Length length = reportDesigner.PageSizeInternal.Width - reportDesigner.Margins.Left - reportDesigner.Margins.Right - reportItem.Width;
                            if (value > length)
                            {
                                value = length;
                            }
                            break;
                        }
                    case Top:
                        {
                            Length length2 = reportDesigner.PageSizeInternal.Height - reportDesigner.Margins.Top - reportDesigner.Margins.Bottom - reportItem.Height;
                            if (value > length2)
                            {
                                value = length2;
                            }
                            break;
                        }
                }
            }
            // Zero comes from the designer culture service when the wrapped designer is a
            // ReportComponentDesigner, otherwise from Length.Zero.
            if (value.ToTwips() < 0f)
            {
                ReportComponentDesigner reportComponentDesigner = this._designer as ReportComponentDesigner;
                if (reportComponentDesigner is null)
                {
                    return Length.Zero;
                }
                return reportComponentDesigner.DesignerCultureService.ZeroLength;
            }
            return value;
        }

        /// <summary>
        /// Finds the ReportDesigner of the root PageReport's Report. Returns null when the root
        /// component is not a PageReport.
        /// </summary>
        private ReportDesigner GetReportDesigner()
        {
            PageReport pageReport = this.DesignerHost.RootComponent as PageReport;
            if (pageReport is null)
            {
                return null;
            }
            return this.DesignerHost.GetDesigner(pageReport.Report) as ReportDesigner;
        }

        /// <summary>
        /// Shared engine for the align and size-to commands. It takes one reference value from the
        /// primary, then gives each selected report item in this composite a new value from
        /// setAction, validates it and writes propertyName, all in one transaction. Items without
        /// that property are skipped, and the primary receives its own value.
        /// </summary>
        private void Format(string propertyName, LengthProvider getAction, ItemLengthAdjuster setAction)
        {
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (this.DesignerHost is null || this.SelectionService is null || designer is null)
            {
                return;
            }
            ICollection selectedComponents = this.SelectionService.GetSelectedComponents();
            // At least two selected components are needed, since a single item has nothing to
            // align to.
            if (selectedComponents.Count <= 1)
            {
                return;
            }
            Length length = getAction();
            if (length.IsUndefined)
            {
                return;
            }
            designer.StartTransaction();
            try
            {
                bool fplReport = ReportDesignHelpers.IsFplReport(designer.Component);
                foreach (ReportItem reportItem in selectedComponents.OfType<ReportItem>())
                {
                    ReportItemDesigner designer2 = this.DesignerHost.GetDesigner(reportItem) as ReportItemDesigner;
                    if (designer2 != null && this._designer.Contains(designer2))
                    {
                        PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(reportItem.GetType())[propertyName];
                        if (propertyDescriptor != null)
                        {
                            propertyDescriptor.SetValue(reportItem, this.Validate(reportItem, setAction(reportItem, length), propertyName, fplReport));
                        }
                    }
                }
            }
            finally
            {
                designer.EndTransaction();
            }
        }

        /// <summary>
        /// Shared engine for the spacing commands. getCommand returns the ordered items and a step,
        /// and the first item never moves. For each later item, anchor computes the new value from
        /// the first item, the item and the value carried from the previous iteration. After each
        /// item, action produces the value carried to the next one.
        /// </summary>
        private void Format(string propertyName, SpaceListProvider getCommand, PairLengthAdjuster anchor, ItemLengthAdjuster action)
        {
            ReportComponentDesigner designer = this._designer as ReportComponentDesigner;
            if (this.DesignerHost is null || this.SelectionService is null || designer is null)
            {
                return;
            }
            if (this.SelectionService.GetSelectedComponents().Count <= 1)
            {
                return;
            }
            // container starts as default and is overwritten when i is 0, before it is first read
            // when i is 1.
            Length container = default;
            Length increment;
            IList<ReportItem> list = getCommand(out increment);
            if (increment.IsUndefined || list is null || list.Count == 0)
            {
                return;
            }
            designer.StartTransaction();
            try
            {
                bool fplReport = ReportDesignHelpers.IsFplReport(designer.Component);
                for (int i = 0; i < list.Count; i++)
                {
                    PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(list[i].GetType())[propertyName];
                    if (propertyDescriptor is null)
                    {
                        // A missing property ends the whole walk, and items already moved keep
                        // their new values.
                        break;
                    }
                    if (i > 0)
                    {
                        propertyDescriptor.SetValue(list[i], this.Validate(list[i], anchor(list[0], list[i], container), propertyName, fplReport));
                    }
                    // action runs after the property is set, so it sees the item's updated
                    // position.
                    container = action(list[i], increment);
                }
            }
            finally
            {
                designer.EndTransaction();
            }
        }

        /// <summary>
        /// Fallback step for the increase and decrease spacing commands when no minimal sizing
        /// increment is defined.
        /// </summary>
        private static readonly Length DefaultIncrease = new Length("0.125in");

        /// <summary>
        /// The wrapped composite. It answers Contains and Delete for child designers and is cast to
        /// ReportComponentDesigner for transactions and measurements.
        /// </summary>
        private readonly IReportItemCompositeDesigner _designer;

        /// <summary>
        /// Cached service references, filled on first use by the matching properties.
        /// </summary>
        private IDesignerHost _host;

        private ICoreSelectionTrackService _selectionService;

        private DataObjectNavigatorService2 _dataObjectService;

        private DesignerTransactionService _transactionService;

        /// <summary>
        /// Command-set GUID named in every UICommand attribute in this class.
        /// </summary>
        private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";

        /// <summary>
        /// Property names passed to TypeDescriptor and matched in Validate's switch.
        /// </summary>
        private const string Left = "Left";

        private const string Top = "Top";

        /// <summary>
        /// One parent container and the selected items inside it, built by MoveInZorder.
        /// </summary>
        private sealed class ContainerSelection
        {
            public ContainerSelection(IReportComponentContainer container)
            {
                this.Container = container;
                this.SelectedItems = new List<ReportItem>();
            }

            public IReportComponentContainer Container { get; }

            public List<ReportItem> SelectedItems { get; }
        }

        /// <summary>
        /// Orders the primary selection before every other item and treats any two other items as
        /// equal, so their relative order is whatever List.Sort produces. The primary is read once,
        /// when the comparer is built.
        /// </summary>
        private sealed class SelectedItemComparer : IComparer<ReportItem>
        {
            public SelectedItemComparer(ISelectionService service)
            {
                this.selectedItem = service.PrimarySelection;
            }

            public int Compare(ReportItem x, ReportItem y)
            {
                if (x.Equals(y))
                {
                    return 0;
                }
                if (x == this.selectedItem)
                {
                    return -1;
                }
                if (y == this.selectedItem)
                {
                    return 1;
                }
                return 0;
            }

            private readonly object selectedItem;
        }

        /// <summary>
        /// Supplies the reference value taken from the primary selection.
        /// </summary>
        private delegate Length LengthProvider();

        /// <summary>
        /// Computes an item's new value from a reference value, or in spacing the value to carry
        /// forward after an item is placed.
        /// </summary>
        private delegate Length ItemLengthAdjuster(ReportItem item, Length value);

        /// <summary>
        /// Returns the ordered items to space and the step between them.
        /// </summary>
        private delegate IList<ReportItem> SpaceListProvider(out Length increment);

        /// <summary>
        /// Computes an item's new value from the list's first item, the item itself and the carried
        /// value.
        /// </summary>
        private delegate Length PairLengthAdjuster(ReportItem first, ReportItem item, Length container);
    }
}
