/*
 * Supplies the context and smart-panel commands of a banded-list designer. These commands toggle
 * the list header and footer, toggle group headers and footers, insert, edit and delete groups,
 * open smart-panel pages, and rebuild the designer. Structural commands change the banded-list
 * model inside a ComponentUpdate scope and release localized resources of report items before
 * removing them. They then call SynchronizeBandedListWithBands under RunActionWithLockResource so
 * the designer bands follow the model. Panel commands share one sequence: set SmartPanelTarget,
 * drop band and list adorners, select the component, show the action UI, notify the component, and
 * restore adorners. Status callbacks named in the UICommand attributes supply each command's
 * enabled and checked state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using DesignerHelper = GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelper;
using DesignerNameAttribute = GrapeCity.ActiveReports.Design.Win.Internal.DesignerNameAttribute;
using ComponentActionList = GrapeCity.ActiveReports.Design.Win.Internal.ComponentActionList;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Runtime.InteropServices.Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
    [ToolboxItem(false)]
    [DesignerName("BandedList")]
    [ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp")]
    internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, Tools.ComponentUpdate.IComponentUpdateProvider, IFixedSizeDesigner, DesignerActionUI.IWizardProvider, IDataSetItemDropHost, ILocalizationResources
    {
        private partial struct BandInfo
        {
            /// <summary>
            /// Stored exactly as assigned; the setter does no range or consistency check against
            /// Height or the descriptor.
            /// </summary>
            internal int VerticalOffset
            {
                get
                {
                    return _verticalOffset;
                }
                set
                {
                    _verticalOffset = value;
                }
            }

            internal BandDescriptor BandDescriptor
            {
                get
                {
                    return _bandDescriptor;
                }
                set
                {
                    _bandDescriptor = value;
                }
            }

            internal Length Height
            {
                get
                {
                    return _height;
                }
                set
                {
                    _height = value;
                }
            }
        }

        internal sealed partial class BandedListActionList : ComponentActionList
        {
            /// <summary>
            /// Toggles the list header, creating it when absent and destroying it otherwise;
            /// UpdateHeaderStatus, named in the attribute, decides whether the command is enabled
            /// and checked.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 348, "UpdateHeaderStatus")]
            CommandStatus OnHeader(ICollection args, out ICollection results)
            {
                results = null;

                // The model change and the band resync share one ComponentUpdate scope, which the
                // using block disposes even if a step throws.
                using (new Tools.ComponentUpdate.ComponentUpdate((IComponent)_designer.Component))
                {
                    // Captured before the model changes, because Header flips between null and
                    // non-null below and the flag later chooses whether to refit the list.
                    var createNewHeader = (_designer._bandedListComponent.Header == null);
                    if (createNewHeader)
                        _designer._bandedListComponent.CreateHeader();
                    else
                    {
                        // Localized resources are released while the header's items are still
                        // reachable through Header.ReportItems; after DestroyHeader they can no
                        // longer be enumerated from here.
                        foreach(var element in _designer._bandedListComponent.Header.ReportItems.Cast<ReportItem>())
                        {
                            DesignerHelper.RemoveLocalizedResources(element);
                        }
                        _designer._bandedListComponent.DestroyHeader();
                    }
                    // Rebuilds the designer's bands from the updated model under the resource
                    // lock, so the header band appears or disappears on the design surface.
                    _designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
                    // Only the creation path refits the list to its parent container; removing the
                    // header skips AdjustForParentContainer.
                    if (createNewHeader)
                    {
                        AdjustForParentContainer();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Checked when a header exists; enabled only if a detail or footer exists. For
            /// example, with only a header present the command shows checked but disabled, so the
            /// last remaining band cannot be toggled away.
            /// </summary>
            CommandState UpdateHeaderStatus(int commandID)
            {
                var headerExists = (_designer._bandedListComponent.Header != null);
                var enabled = (_designer._bandedListComponent.Detail != null ||
                    _designer._bandedListComponent.Footer != null);
                return new CommandState(enabled, headerExists);
            }

            /// <summary>
            /// Mirror of OnHeader for the list footer: creates it when absent, otherwise releases
            /// its items' localized resources and destroys it, then resyncs bands and refits only
            /// after creation.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 349, "UpdateFooterStatus")]
            CommandStatus OnFooter(ICollection args, out ICollection results)
            {
                results = null;

                using (new Tools.ComponentUpdate.ComponentUpdate((IComponent)_designer.Component))
                {
                    var createNewFooter = (_designer._bandedListComponent.Footer == null);
                    if (createNewFooter)
                        _designer._bandedListComponent.CreateFooter();
                    else
                    {
                        foreach(var element in _designer._bandedListComponent.Footer.ReportItems.Cast<ReportItem>())
                        {
                            DesignerHelper.RemoveLocalizedResources(element);
                        }
                        _designer._bandedListComponent.DestroyFooter();
                    }
                    _designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
                    if (createNewFooter)
                    {
                        AdjustForParentContainer();
                    }
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Checked when a footer exists; enabled only if a header or detail exists, so a footer
            /// that is the sole band cannot be removed.
            /// </summary>
            CommandState UpdateFooterStatus(int commandID)
            {
                var footerExists = (_designer._bandedListComponent.Footer != null);
                var enabled = (_designer._bandedListComponent.Header != null ||
                    _designer._bandedListComponent.Detail != null);
                return new CommandState(enabled, footerExists);
            }

            /// <summary>
            /// Opens the Groups smart-panel page with the group that owns the active band
            /// preselected, then returns the target page to HomePage.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 351, "UpdateEditGroupStatus")]
            CommandStatus OnEditGroup(ICollection args, out ICollection results)
            {
                results = null;
                _designer.SmartPanelTarget = SmartPanelPage.Groups;
                var group = _designer.FindGroup(_designer.ActiveBand);
                var index = _bandedListComponent.Groups.IndexOf(group);
                _designer.SelectedGroupIndex = index;
                // Resolves the action UI service from the component's site; with no component or
                // site the service is null.
                var service = (Component != null && Component.Site != null) ? Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService : null;
                // Band and list adorners are removed before selection and ShowUI, and
                // UpdateAdorners puts them back once the panel has been shown and the component
                // notified.
                _designer.RemoveBandAdorners(true);
                _designer.RemoveBandedListAdorner(true);
                _designer.SelectionService.SetSelectedComponents(new IComponent[] { Component }, SelectionTypes.Replace);
                service.ShowUI(Component);
                _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                _designer.UpdateAdorners();
                // Resetting to HomePage after ShowUI means a later plain panel open does not land
                // on the Groups page.
                _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Enabled only when the active band belongs to a group; the command is never shown
            /// checked.
            /// </summary>
            CommandState UpdateEditGroupStatus(int commandID)
            {
                return new CommandState(_designer.IsGroupBand(_designer.ActiveBand), false);
            }

            /// <summary>
            /// Inserts a group, and args choose how much surrounding work runs. With args null,
            /// both flags are true: the call opens its own component update and shows the Groups
            /// panel on the new group. With an empty int[] or a non-int[] collection, only the
            /// update scope runs. With a non-empty int[], neither runs, leaving the update scope
            /// and the panel to the caller.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 350, "UpdateInsertGroupStatus")]
            internal CommandStatus OnInsertGroup(ICollection args, out ICollection results)
            {
                var isSingleGroupCreatingI = (args == null || !(args is int[]) || (args as int[]).Length == 0);
                var isSingleGroupCreatingII =  (args == null);
                results = null;

                // Returns an execution error before StartComponentUpdate, so no unmatched
                // EndComponentUpdate is left behind.
                if (_designer == null || _designer.ReportItem == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                // Paired with EndComponentUpdate in the finally block under the same flag, so the
                // update closes even when creation or resync throws.
                if (isSingleGroupCreatingI)
                    _designer.StartComponentUpdate();
                try
                {
                    _bandedListComponent.CreateGroup();
                    _designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
                    // Unlike the header and footer toggles, every insert refits the list, since a
                    // new group adds bands.
                    AdjustForParentContainer();
                    if (isSingleGroupCreatingII)
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.Groups;
                        // Selects the last group in the collection; with three groups, Count - 1
                        // gives index 2.
                        _designer.SelectedGroupIndex = _bandedListComponent.Groups.Count - 1;
                        var service = (Component != null && Component.Site != null) ? Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService : null;
                        _designer.RemoveBandAdorners(true);
                        _designer.RemoveBandedListAdorner(true);
                        _designer.SelectionService.SetSelectedComponents(new IComponent[] { Component }, SelectionTypes.Replace);
                        service.ShowUI(Component);
                        _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                        _designer.UpdateAdorners();
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                finally
                {
                    if (isSingleGroupCreatingI)
                        _designer.EndComponentUpdate();
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Always enabled and never checked, independent of the active band.
            /// </summary>
            CommandState UpdateInsertGroupStatus(int commandID)
            {
                return new CommandState(true, false);
            }

            /// <summary>
            /// Deletes the group that owns the active band after releasing the localized resources
            /// of its header and footer items. A missing designer or report item returns NoError
            /// without doing anything.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 352, "UpdateDeleteGroupStatus")]
            CommandStatus OnDeleteGroup(ICollection args, out ICollection results)
            {
                results = null;
                if (_designer == null || _designer.ReportItem == null)
                {
                    return CommandStatus.NoError;
                }

                // Holds at most one group here; the Contains check keeps it free of duplicates if
                // more groups are added to it.
                List<Group> groupsToDelete = new List<Group>();
                Group group = _designer.FindGroup(_designer.ActiveBand);
                if (group != null && !groupsToDelete.Contains(group))
                    groupsToDelete.Add(group);

                // Header and footer items are copied into a list before deletion so their
                // resources can still be released; a group without a header or footer contributes
                // nothing for that band.
                var itemsToBeDestroyed = groupsToDelete.
                    SelectMany(c => c.Header != null ? c.Header.ReportItems : Enumerable.Empty<ReportItem>()).
                    Concat(groupsToDelete.SelectMany(f => f.Footer != null ? f.Footer.ReportItems : Enumerable.Empty<ReportItem>())).
                    ToList();
                using (new Tools.ComponentUpdate.ComponentUpdate((IComponent)_designer.Component))
                {
                    foreach (var element in itemsToBeDestroyed)
                    {
                        DesignerHelper.RemoveLocalizedResources(element);
                    }

                    // When the active band belongs to no group, the list is empty and DeleteGroups
                    // receives it empty.
                    _designer.RunActionWithLockResource(() => _designer.DeleteGroups(groupsToDelete));
                }
                return CommandStatus.NoError;
            }

            CommandState UpdateDeleteGroupStatus(int commandID)
            {
                return new CommandState(_designer.IsGroupBand(_designer.ActiveBand), false);
            }

            /// <summary>
            /// Toggles the header of the group whose index is the single element of args; no status
            /// method is named, so availability comes from elsewhere.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61473)]
            CommandStatus OnGroupHeader(ICollection args, out ICollection results)
            {
                results = null;
                using (new Tools.ComponentUpdate.ComponentUpdate((IComponent)_designer.Component))
                {
                    // Any argument count other than one returns NoError; returning inside the
                    // using block still disposes the ComponentUpdate.
                    if (args == null || args.Count != 1)
                    {
                        return CommandStatus.NoError;
                    }

                    // Indexes beyond the collection are ignored: with 2 groups, index 2 gives 1 <
                    // 2 and the call returns without change.
                    int groupIndex = (args as int[])[0];
                    if (_designer.BandedListComponent.Groups.Count - 1 < groupIndex)
                    {
                        return CommandStatus.NoError;
                    }
                    Group group = _designer.BandedListComponent.Groups[groupIndex];
                    if (group == null)
                    {
                        return CommandStatus.NoError;
                    }
                    // An existing header has its items' localized resources released and is
                    // destroyed; an absent one is created.
                    if (group.Header != null)
                    {
                        foreach(var element in group.Header.ReportItems.Cast<ReportItem>())
                        {
                            DesignerHelper.RemoveLocalizedResources(element);
                        }
                        group.DestroyHeader();
                    }
                    else
                    {
                        group.CreateHeader();
                    }
                    _designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Mirror of OnGroupHeader for the group footer, with the same argument and index
            /// checks and the same resync afterwards.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61474)]
            CommandStatus OnGroupFooter(ICollection args, out ICollection results)
            {
                results = null;

                using (new Tools.ComponentUpdate.ComponentUpdate((IComponent)_designer.Component))
                {
                    if (args == null || args.Count != 1)
                    {
                        return CommandStatus.NoError;
                    }

                    int groupIndex = (args as int[])[0];
                    if (_designer.BandedListComponent.Groups.Count - 1 < groupIndex)
                    {
                        return CommandStatus.NoError;
                    }
                    Group group = _designer.BandedListComponent.Groups[groupIndex];
                    if (group == null)
                    {
                        return CommandStatus.NoError;
                    }
                    if (group.Footer != null)
                    {
                        foreach(var element in group.Footer.ReportItems.Cast<ReportItem>())
                        {
                            DesignerHelper.RemoveLocalizedResources(element);
                        }
                        group.DestroyFooter();
                    }
                    else
                    {
                        group.CreateFooter();
                    }
                    _designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// One handler serves three command IDs and reads which one fired to pick the panel
            /// page: IDs 397 and 28 select HomePage, and 61463 selects Filters.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 28)]
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463, "UpdateGridItemsPropertiesStatus")]
            CommandStatus OnInvokeSmartPanels(ICollection args, out ICollection results)
            {
                // PeekExecutionContext supplies the CommandID of the command being executed, which
                // is the only way this handler can tell its three bindings apart.
                var commandID = PeekExecutionContext() as CommandID;
                results = null;

                if (_designer == null || _designer.ReportItem == null)
                {
                    return CommandStatus.NoError;
                }

                if (commandID.ID == 397 || commandID.ID == 28)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                }
                else if (commandID.ID == 61463)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.Filters;
                }

                // The panel is shown only when the component is sited; otherwise only
                // SmartPanelTarget has changed.
                if (Component != null && Component.Site != null)
                {
                    _designer.RemoveBandAdorners(true);
                    _designer.RemoveBandedListAdorner(true);

                    var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                    _designer.SelectionService.SetSelectedComponents(new IComponent[] { Component }, SelectionTypes.Replace);
                    service.ShowUI(Component);
                    _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                    _designer.UpdateAdorners();
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the Action page of the smart panel; with no CommandID in the execution context
            /// it reports UnsupportedCommand.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61472)]
            CommandStatus OnEditAction(ICollection args, out ICollection results)
            {
                var commandID = PeekExecutionContext() as CommandID;
                results = null;
                if (commandID == null)
                {
                    return CommandStatus.UnsupportedCommand;
                }

                if (commandID.ID == 61472)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.ActionPage;
                    if (Component != null && Component.Site != null)
                    {
                        var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                        // The null-conditional call skips ShowUI when no action UI service is
                        // registered, but the component is still notified, adorners are updated
                        // and the target returns to HomePage.
                        service?.ShowUI(Component);
                        _designer.BandedListComponent.UpdateCustomReportItemAndNotify();
                        _designer.UpdateAdorners();
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Rebuilds the whole designer and ignores args.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61475)]
            CommandStatus OnUpdate(ICollection args, out ICollection results)
            {
                results = null;
                _designer.RebuildDesigner();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// For band glyphs, keeps the base container width but uses the band's own height in
            /// twips; any other glyph gets the base size unchanged.
            /// </summary>
            protected override SizeF GetContainerSize(Glyph glyph)
            {
                SizeF size = base.GetContainerSize(glyph);
                var bandGlyph = glyph as BandGlyph;
                if (bandGlyph == null)
                {
                    return size;
                }

                return new SizeF(size.Width, bandGlyph.Band.Height.ToTwips());
            }

            /// <summary>
            /// For band glyphs, the container's children are that band's report items instead of
            /// the base result; other glyphs keep the base list.
            /// </summary>
            protected override IEnumerable<ReportItem> GetContainerChildren(Glyph glyph)
            {
                IEnumerable<ReportItem> items = base.GetContainerChildren(glyph);
                var bandGlyph = glyph as BandGlyph;
                if (bandGlyph == null)
                {
                    return items;
                }

                var band = bandGlyph.Band;
                return band.ReportItems;
            }

            /// <summary>
            /// Refits the list after it grows. If the parent has a composite designer, that
            /// designer receives the list's current display bounds converted to design units with
            /// grid spacing. If the parent is a Page, the list is kept within the page height
            /// between the margins. It returns early when no designer host is available.
            /// </summary>
            void AdjustForParentContainer()
            {
                var host = ((System.ComponentModel.Component)_designer.Component).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host == null)
                {
                    return;
                }

                var designer = host.GetDesigner(((ReportComponent)_designer.Component).Parent) as IReportItemCompositeDesigner;
                if (designer != null)
                {
                    // Location and size are converted in the units of the item's Left and Width,
                    // so the stored values keep the units the user entered.
                    designer.SetBounds(_designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(_designer.Bounds.Location, _designer.ReportItem.Left.OriginalUnit), _designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_designer.Bounds.Size, _designer.ReportItem.Width.OriginalUnit));
                }
                else if (((ReportComponent)_designer.Component).Parent is Page)
                {
                    var conversionService = _designer.ConversionService;
                    var itemUnit = _designer.ReportItem.Height.OriginalUnit;
                    var reportDesigner = _designer.GetReportDesigner();
                    var margins = reportDesigner.Margins;
                    var designSize = reportDesigner.PageSizeInternal;
                    // Printable height is page height minus top and bottom margins, and the bottom
                    // edge is page height minus the bottom margin. Example: an 11 in page with 1
                    // in margins gives a printable height of 9 in and a bottom edge at 10 in, both
                    // converted to display units.
                    var displayDesignHeight = conversionService.ToDisplayHeight(designSize.Height - margins.Bottom - margins.Top);
                    var designBottomEdge = conversionService.ToDisplayHeight(designSize.Height - margins.Bottom);
                    var designLeftEdge = conversionService.ToDisplayWidth(margins.Left);
                    // A list whose bottom is at or above the bottom edge keeps its position and
                    // size.
                    if (_designer.Bottom <= designBottomEdge)
                    {
                        // report item fits
                        return;
                    }
                    // A list shorter than the printable height is moved up so its bottom sits on
                    // the bottom edge. Example: a height of 3 in with the edge at 10 in gives Y =
                    // 7 in. X is taken relative to the left margin.
                    if (_designer.Height < displayDesignHeight)
                    {
                        // move to bottom edge
                        var displayDesignY = designBottomEdge - _designer.Height;
                        _designer.SetShadowProperty("ComponentLocation", conversionService.DisplayPointToDesignPointWithGridSpacing(new Point(_designer.Left - designLeftEdge, displayDesignY), itemUnit));
                    }
                    else
                    {
                        // A list at least as tall as the printable height is moved to Y 0 and cut
                        // to that height, keeping its width. Example: a 12 in list becomes 9 in
                        // tall.
                        _designer.SetShadowProperty("ComponentLocation", conversionService.DisplayPointToDesignPointWithGridSpacing(new Point(_designer.Left - designLeftEdge, 0), itemUnit));
                        _designer.SetShadowProperty("ComponentSize", conversionService.DisplaySizeToDesignSizeWithGridSpacing(new Size(_designer.Width, displayDesignHeight), itemUnit));
                    }
                }
            }
        }
    }
}
