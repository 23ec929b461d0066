/*
 * Routes designer menu commands for a page report definition to the host's command target, and
 * moves the selection between items with Tab and Shift+Tab. The constructor looks up the command
 * target and the selection-track service from the designer host, then registers one handler per
 * command. Commands go through one of three paths: forwarded as is, forwarded with a fixed
 * argument, or translated to a report designer command first. For Tab, the code builds a candidate
 * list from the primary selection and selects the next entry, wrapping at the ends. That list
 * holds either the root sections or the item's siblings, filtered to the active layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class ReportDefinitionDesignerCommandProcessor : StandardCommandProcessor
    {
        /// <summary>
        /// Forwarded unchanged to the command target, with no arguments.
        /// </summary>
        private static readonly IEnumerable<CommandID> _passThroughCommands = new[]
        {
            StandardCommands.Cut,
            StandardCommands.Copy,
            StandardCommands.Paste,
            StandardCommands.Delete,
            StandardCommands.SelectAll,
            StandardCommands.Undo,
            StandardCommands.Redo
        };

        /// <summary>
        /// Forwarded under the same ID, with the mapped value as the only argument; InsertFixedPage
        /// therefore receives a one-element array holding true.
        /// </summary>
        private static readonly IDictionary<CommandID, object> _passThroughParametrizedCommands = new Dictionary<CommandID, object>
        {
            [ReportDesignerCommands.InsertFixedPage] = true
        };

        /// <summary>
        /// Maps each menu command to the report designer command actually executed; FullJustify
        /// maps to itself, so it is forwarded under its own ID.
        /// </summary>
        private static readonly IDictionary<CommandID, CommandID> _translateCommands = new Dictionary<CommandID, CommandID>
        {
            [ARMenuCommands.ZoomIn] = ReportDesignerCommands.ZoomIn,
            [ARMenuCommands.ZoomOut] = ReportDesignerCommands.ZoomOut,
            [ARMenuCommands.ZoomActual] = ReportDesignerCommands.ZoomReset,
            [ARMenuCommands.Bold] = ReportDesignerCommands.Bold,
            [ARMenuCommands.Italic] = ReportDesignerCommands.Italic,
            [ARMenuCommands.Underline] = ReportDesignerCommands.Underline,

            [ARMenuCommands.LeftJustify] = ReportDesignerCommands.JustifyLeft,
            [ARMenuCommands.CenterJustify] = ReportDesignerCommands.JustifyCenter,
            [ARMenuCommands.RightJustify] = ReportDesignerCommands.JustifyRight,
            [ARMenuCommands.FullJustify] = ARMenuCommands.FullJustify,
            [ARMenuCommands.TopJustify] = ReportDesignerCommands.JustifyTop,
            [ARMenuCommands.MiddleJustify] = ReportDesignerCommands.JustifyMiddle,
            [ARMenuCommands.BottomJustify] = ReportDesignerCommands.JustifyBottom,
        };


        private readonly ReportDefinitionDesigner _designer;
        private readonly ICommandTarget _commandTarget;
        private readonly ICoreSelectionTrackService _selectionService;

        public ReportDefinitionDesignerCommandProcessor(ReportDefinitionDesigner designer)
        {
            _designer = designer;
            // Both services are cast with as, and ExecuteCommand and SwitchSelection use them
            // without null checks, so the host must provide them before this constructor runs.
            _commandTarget = designer.DesignerHost.GetService(typeof(ICommandTarget)) as ICommandTarget;
            _selectionService = designer.DesignerHost.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
            InitializeHandlersMap();
        }

        private void InitializeHandlersMap()
        {
            // The handler's value is cast to Keys, so this command must be raised with a Keys
            // value.
            AddMenuCommandHandler(ARMenuCommands.ChangeSelection, value => ChangeSelection((Keys)value));

            // Each lambda captures its own command and ignores the handler's argument.
            _passThroughCommands.ForEach(cmd =>
                AddMenuCommandHandler(cmd, by => ExecuteCommand(cmd)));

            _passThroughParametrizedCommands.ForEach(pair =>
                AddMenuCommandHandler(pair.Key, by => ExecuteCommand(pair.Key, new[] { pair.Value })));

            _translateCommands.ForEach(pair =>
                AddMenuCommandHandler(pair.Key, by => ExecuteCommand(pair.Value)));
        }

        private void ExecuteCommand(CommandID command)
        {
            ExecuteCommand(command, null);
        }

        private void ExecuteCommand(CommandID command, System.Collections.ICollection args)
        {
            // Querying status first means an unsupported or disabled command is dropped silently
            // instead of being executed.
            var status = _commandTarget.QueryStatus(command);
            if (!status.IsSupported || !status.IsEnabled)
            {
                return;
            }

            _commandTarget.Execute(command, args, out var _);
        }

        private void ChangeSelection(Keys keys)
        {
            // Only plain Tab or Shift+Tab pass: KeyCode isolates the key, and any Control or Alt
            // modifier rejects it; Keys.Tab|Keys.Shift gives backward true, while
            // Keys.Tab|Keys.Control does nothing.
            if ((keys & Keys.KeyCode) == Keys.Tab && (keys & (Keys.Control | Keys.Alt)) == 0)
            {
                SwitchSelection((keys & Keys.Shift) != 0);
            }
        }

        private void SwitchSelection(bool backward)
        {
            var primary = _selectionService.PrimarySelection;
            // With nothing selected, or a FixedPage itself selected, the selection is left as it
            // is.
            if (primary == null || primary is GrapeCity.ActiveReports.PageReportModel.FixedPage)
                return;
            IList<object> candidates;
            if (primary is Body || primary is PageHeaderFooter)
            {
                // root containers - Page Header, Footer, Body next only
                candidates = new object[] { _designer.CurrentReportSection.Page.PageHeader, _designer.CurrentReportSection.Body, _designer.CurrentReportSection.Page.PageFooter }.Where(item => item != null && ReportDesignHelpers.IsActiveLayerItem(item as ReportItem)).ToList();
            }
            else
            {
                // regular item in container - cyclic next
                var siblings = GetSiblings(primary, _designer.DesignerHost);
                // Candidates keep their container order, and items outside the active layer are
                // removed before the next one is picked.
                candidates = siblings.Where(item => ReportDesignHelpers.IsActiveLayerItem(item as ReportItem)).ToList();
            }
            var next = GetCyclicNext(candidates, primary, backward);
            // GetCyclicNext hands back the primary item when it cannot move, so next != primary
            // stops a needless reselect of the same item.
            if (next != null && next != primary && ReportDesignHelpers.IsActiveLayerItem(next as ReportItem))
            {
                _selectionService.SetSelectedComponents(new object[] { next }, SelectionTypes.Replace);
                // Focus moves only when the new item's designer is a Control; otherwise only the
                // selection changes.
                var nextDesigner = next as IComponent;
                if (nextDesigner != null)
                    (_designer.DesignerHost.GetDesigner(nextDesigner) as Control)?.Focus();
            }
        }

        private static IList<object> GetSiblings(object item, IDesignerHost host)
        {
            // An unrecognized item, or a parent that matches no case, yields an empty list, and
            // SwitchSelection then leaves the selection unchanged.
            IEnumerable<object> siblings = new object[0];
            if (item is BandDescriptor bandDescriptor)
            {
                // Band Designer => case 1. Section
                siblings = bandDescriptor.BandedListDesigner.GetBandDescriptors().Cast<object>();
            }
            else if (item is Table.TableRow || item is Matrix.MatrixRow)
            {
                // Table Designer => case 2. Table Row
                if (((GridRowColumn)item).Designer is IGridDesigner tableDesigner1)
                    siblings = Enumerable.Range(0, tableDesigner1.RowHeights.Count).Select(tableDesigner1.GetComponentForRow);
            }
            else if (item is Table.TableColumn || item is Matrix.MatrixColumn)
            {
                // Table Designer => case 3. Table Column
                if (((GridRowColumn)item).Designer is IGridDesigner tableDesigner2)
                    siblings = Enumerable.Range(0, tableDesigner2.ColumnWidths.Count).Select(tableDesigner2.GetComponentForColumn);
            }
            else if (item is IReportComponent reportComponent)
            {
                // 4. Return all components of the main layer
                var reportComponentParent = GetParentItem(reportComponent);
                // With no parent found, the sibling list stays empty.
                if (reportComponentParent != null)
                {
                    // Band Designer => case 4.1 Band child
                    if (host.GetDesigner(reportComponentParent) is BandedListDesigner bandedListDesigner)
                        siblings = bandedListDesigner.GetActiveBand().ReportItems.Cast<object>();
                    // FixedPage Designer => case 4.2 FixedPage child
                    else if (reportComponentParent is GrapeCity.ActiveReports.PageReportModel.FixedPage)
                    {
                        if (host.GetDesigner(reportComponentParent) is FixedPageDesigner fixedPageDesigner)
                            siblings = fixedPageDesigner.ActivePage.ReportItems.Cast<object>();
                    }
                    // Table Designer => case 4.3 Table child
                    else if (reportComponentParent is GrapeCity.ActiveReports.PageReportModel.Table || reportComponentParent is GrapeCity.ActiveReports.PageReportModel.Matrix)
                    {
                        if (host.GetDesigner(reportComponentParent) is IGridDesigner tableDesigner)
                            siblings = tableDesigner.Cells.Select(cell => cell.Designer.ReportItem).Cast<object>();
                    }
                    // Common => Get all main layer components
                    else if (reportComponentParent is IReportComponentContainer container)
                        siblings = container.Components.Cast<object>();
                }
            }
            // Materialized into a list so GetCyclicNext can index into it and use IndexOf.
            return siblings.ToList();
        }

        /// <summary>
        /// Wraps around at both ends: for [A, B, C], forward from C gives index 3, which wraps to 0
        /// and returns A; backward from A gives -1, which wraps to 2 and returns C.
        /// </summary>
        private static T GetCyclicNext<T>(IList<T> items, T current, bool backward)
        {
            // A null list, an empty list or a single item gives no move, so the current item comes
            // back.
            if (items == null || items.Count <= 1)
                return current;

            var index = items.IndexOf(current);

            // If the current item is not in the list, nothing moves.
            if (index < 0)
                return current;

            if (backward)  // backward
            {
                if ((index = index - 1) < 0)
                    index = items.Count - 1;
            }
            else    // forward
            {
                if ((index = index + 1) >= items.Count)
                    index = 0;
            }

            return items[index];
        }

        /// <summary>
        /// Walks up the Parent chain until it reaches a ReportItem, Body, PageHeaderFooter or
        /// PageDescriptor, or the chain ends; the do loop runs at least once, so the item itself is
        /// never returned.
        /// </summary>
        private static IComponent GetParentItem(object item)
        {
            object current = item;

            do
            {
                // IReportItemChild is tested before IReportComponent, so an object that implements
                // both follows child.Parent.
                if (current is IReportItemChild child)
                {
                    current = child.Parent;
                }
                else if (current is IReportComponent component)
                {
                    current = component.Parent;
                }
                else
                {
                    // An object with neither parent interface ends the walk, and the method
                    // returns null.
                    current = null;
                }
            } while (current != null && !(current is ReportItem) && !(current is Body) && !(current is PageHeaderFooter) && !(current is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.PageDescriptor));

            // If the object where the walk stopped is not an IComponent, the result is null, and
            // GetSiblings leaves the list empty.
            return current as IComponent;
        }
    }
}
