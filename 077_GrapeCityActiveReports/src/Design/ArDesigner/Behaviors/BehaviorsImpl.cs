/*
 * Static helpers shared by designer behaviors. They build the list of selected report controls,
 * highlight rulers for a section rectangle, and normalize a rectangle from two drag points. They
 * also wrap designer changes in designer transactions, decide which sections accept cross-section
 * controls, and resolve a toolbox item's type and default size. The class keeps no state: each
 * method works only on its arguments and the designer host's services.
 */
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal static class BehaviorsImpl
    {
        /// <summary>
        /// Collects the selected control items that have a ReportControlDesigner, closing in-place
        /// editing on each one. When isChange is true, the selection is replaced by exactly this
        /// filtered list, which drops items without such a designer. If the hit item is selected,
        /// it is moved to the front, and the result is read-only.
        /// </summary>
        public static IEnumerable<IControlItem> PrepareSelectionList(
            IDesignerHost host, SelectionServiceAdapter selection, IControlItem hitItem, bool isChange)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));


            List<IControlItem> selectedItems = new List<IControlItem>();

            foreach (IReportItem selItem in selection.SelectedItems)
            {
                if (selItem is IControlItem)
                {
                    //close designer for the item
                    IControlItem selNoSubReport = (IControlItem)selItem;
                    ReportControlDesigner design = host.GetDesigner(selNoSubReport.ReportItem) as ReportControlDesigner;
                    if (design != null)
                    {
                        if (design is ISupportsActivation)
                            ((ISupportsActivation)design).CloseDesigner();
                        selectedItems.Add(selNoSubReport);
                    }
                }
            }

            if (isChange)
                selection.SetSelected(selectedItems, SelectionTypes.Replace);

            // Example: a selection of A, B, C with hit item C gives C, A, B.
            if (hitItem != null && selectedItems.Contains(hitItem))
            {
                selectedItems.Remove(hitItem);
                selectedItems.Insert(0, hitItem);
            }

            return selectedItems.AsReadOnly();
        }

        public static IEnumerable<IControlItem> PrepareSelectionList(
            IDesignerHost host, SelectionServiceAdapter selection, bool isChange)
        {
            // Picks the first selected control item that the selection service marks as primary.
            // If there is none, the result is null and the list order is left unchanged.
            var controlItem = selection.SelectedItems.Select(item => item as IControlItem).FirstOrDefault(i => i != null && selection.IsPrimary(i));
            return PrepareSelectionList(host, selection, controlItem, isChange);
        }


        /// <summary>
        /// Sets a property by name through its TypeDescriptor property descriptor. An unknown name
        /// makes the indexer return null, so the call throws NullReferenceException.
        /// </summary>
        internal static void SetProperty<T>(object component, string property, T value)
        {
            TypeDescriptor.GetProperties(component)[property].SetValue(component, value);
        }

        /// <summary>
        /// Shows highlight based on rect for section `sectionSurface`
        /// </summary>
        /// <param name="sectionSurface">section to show highlight against</param>
        /// <param name="rect"></param>
        public static void ShowRulersHighlight(SectionSurface sectionSurface, RectangleF rect)
        {
            if (sectionSurface == null)
                throw new ArgumentNullException(nameof(sectionSurface));

            DesignSurfaceView design = sectionSurface.DesignSurfaceView;
            GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesignerView missingDesignerView = design.DesignerView;
            // Without a designer view or a report there is nothing to highlight, so the method
            // returns quietly.
            if (missingDesignerView == null)
                return;

            if (design.Report == null)
                return;

            // The section's index in the report tells each ruler which band the highlight belongs
            // to.
            int sectIndex = design.Report.Sections.IndexOf(sectionSurface.Section);

            // The vertical ruler gets the rectangle's top and height, and the horizontal ruler
            // gets its left and width. Either ruler may be absent.
            if (missingDesignerView.VerticalRuler != null)
                missingDesignerView.VerticalRuler.ShowHighlight(sectIndex, rect.Top, rect.Height);

            if (missingDesignerView.HorizontalRuler != null)
                missingDesignerView.HorizontalRuler.ShowHighlight(sectIndex, rect.Left, rect.Width);
        }


        /// <summary>
        /// Hide both rulers highlight
        /// </summary>
        /// <param name="hostControl"></param>
        public static void HideRulersHighlight(DesignSurfaceView hostControl)
        {
            if (hostControl == null)
                throw new ArgumentNullException(nameof(hostControl));

            ReportDesignerView missingDesignerView = hostControl.DesignerView;
            if (missingDesignerView == null)
                return;

            if (missingDesignerView.HorizontalRuler != null)
                missingDesignerView.HorizontalRuler.HideHighlight();

            if (missingDesignerView.VerticalRuler != null)
                missingDesignerView.VerticalRuler.HideHighlight();
        }

        /// <summary>
        /// Normalizes two drag corners into a rectangle with non-negative size, whichever way the
        /// drag went. Example: start (10, 40) and finish (4, 25) give X 4, Y 25, Width 6, Height
        /// 15.
        /// </summary>
        public static Rectangle GetBoundingRectangle(Point start, Point finish)
        {
            Rectangle result = Rectangle.Empty;

            result.X = Math.Min(start.X, finish.X);
            result.Y = Math.Min(start.Y, finish.Y);

            result.Width = Math.Abs(finish.X - start.X);
            result.Height = Math.Abs(finish.Y - start.Y);

            return result;
        }

        /// <summary>
        /// Floating-point version of the integer overload, with the same normalization.
        /// </summary>
        public static RectangleF GetBoundingRectangle(PointF start, PointF finish)
        {
            RectangleF result = Rectangle.Empty;

            result.X = Math.Min(start.X, finish.X);
            result.Y = Math.Min(start.Y, finish.Y);

            result.Width = Math.Abs(finish.X - start.X);
            result.Height = Math.Abs(finish.Y - start.Y);
            return result;
        }

        /// <summary>
        /// Some designers (like TabControl) will handle mouse movement
        /// by changing the selected tab, so we use drag size to avoid those
        /// "generous" controls from accidentally receiving a MouseMove.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static Rectangle GetDragDelayRect(Point p)
        {
            Rectangle dragRect = new Rectangle(p, Size.Empty);
            // Adding one before halving rounds odd drag sizes up. Example: a 5x5 drag size becomes
            // 6x6 and halves to 3, so Inflate gives a 6x6 rect starting at p minus 3. Without the
            // extra pixel, integer division would give 2 and a 4x4 rect.
            Size dragSize = SystemInformation.DragSize + new Size(1, 1);
            dragRect.Inflate(dragSize.Width / 2, dragSize.Height / 2);
            return dragRect;
        }

        /// <summary>
        /// Both overloads are compiled out unless DEBUG_BEHAVIORS is defined, so their call sites
        /// and argument evaluation disappear in other builds.
        /// </summary>
        [Conditional("DEBUG_BEHAVIORS")]
        internal static void LogStr(string msg)
        {
        }

        [Conditional("DEBUG_BEHAVIORS")]
        internal static void LogStr(string msg, string logfile)
        {
            // Each message appends one line to the file, which is opened and closed on every call.
            FileStream fs = new FileStream(logfile, FileMode.Append);
            StreamWriter w = new StreamWriter(fs);
            w.WriteLine(msg);
            w.Close();
            fs.Close();
        }

        /// <summary>
        /// Same as the four-argument overload, with no success callback.
        /// </summary>
        public static void DoTransaction(IDesignerHost host, string transactionName, Action<object> action)
        {
            DoTransaction(host, transactionName, action, null);
        }

        /// <summary>
        /// Performs many operations wrapped into one transaction
        /// </summary>
        public static void DoTransaction(IDesignerHost host, string transactionName, Action<object> action, Action<object> whenSucceed)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));

            if (string.IsNullOrEmpty(transactionName))
                throw new ArgumentNullException(nameof(transactionName));

            if (action == null)
                throw new ArgumentNullException(nameof(action));

            bool success = false;
            // The action runs inside the transaction, and on success the transaction commits. Any
            // exception, including one from Commit, cancels the transaction and is shown through
            // IUIService when that service exists; it is never rethrown. whenSucceed runs only
            // after a commit, once the transaction has been disposed.
            using (DesignerTransaction t = host.CreateTransaction(transactionName))
            {
                try
                {
                    // Both callbacks always receive null.
                    action(null);
                    t.Commit();
                    success = true;
                }
                catch (System.Exception ex)
                {
                    t.Cancel();
                    IUIService ui = host.GetService(typeof(IUIService)) as IUIService;
                    if (ui != null)
                        ui.ShowError(ex);
                }
            }

            if (whenSucceed != null && success)
                whenSucceed(null);
        }


        public static void DoWrappedTransaction(
            IDesignerHost host, string transactionName, Predicate<object> action, Action<object> whenSucceed)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));

            if (string.IsNullOrEmpty(transactionName))
                throw new ArgumentNullException(nameof(transactionName));

            if (action == null)
                throw new ArgumentNullException(nameof(action));

            bool success = false;
            using (DesignerTransaction t = host.CreateTransaction(transactionName))
            {
                try
                {
                    // Unlike DoTransaction, the predicate can veto. Returning false cancels the
                    // transaction without an error and skips whenSucceed.
                    if (action(null))
                    {
                        t.Commit();
                        success = true;
                    }
                    else
                        t.Cancel();
                }
                catch (System.Exception ex)
                {
                    t.Cancel();
                    IUIService ui = host.GetService(typeof(IUIService)) as IUIService;
                    if (ui != null)
                        ui.ShowError(ex);
                }
            }

            if (whenSucceed != null && success)
                whenSucceed(null);
        }

        internal static bool AcceptItem(ISectionItem surface, Type reportItemType)
        {
            return AcceptItem(surface.ReportItem, reportItemType);
        }

        internal static bool AcceptItem(Section section, ARControl item)
        {
            if (section == null || item == null)
                return false;
            return AcceptItem(section, item.GetType());
        }

        /// <summary>
        /// Null inputs are rejected. Otherwise every type is accepted except subclasses of
        /// CrossSectionControl on the Detail section. Example: such a subclass returns true for a
        /// GroupHeader and false for Detail.
        /// </summary>
        internal static bool AcceptItem(Section section, Type type)
        {
            if (section == null || type == null)
                return false;

            // IsSubclassOf is strict, so CrossSectionControl itself does not count, only types
            // derived from it.
            var isCrossSection = type.IsSubclassOf(typeof(CrossSectionControl));

            return !(isCrossSection && section.Type == SectionType.Detail);
        }

        internal static bool AcceptItemByPaste(Section section, ARControl item)
        {
            return AcceptItemByPaste(section, item.GetType());
        }

        /// <summary>
        /// Paste is stricter than a drop. Cross-section subclasses are allowed only in group,
        /// report or page headers, while other types pass everywhere. Example: pasting one into a
        /// PageFooter returns false.
        /// </summary>
        internal static bool AcceptItemByPaste(Section section, Type type)
        {
            if (section == null || type == null)
                return false;

            var isHeader = section.Type == SectionType.GroupHeader ||
                section.Type == SectionType.ReportHeader ||
                section.Type == SectionType.PageHeader;

            var isCrossSection = type.IsSubclassOf(typeof(CrossSectionControl));

            return !(isCrossSection && !isHeader);
        }


        /// <summary>
        /// Resolves the toolbox item's type from its type and assembly names and reads its
        /// DefaultSizeAttribute. If the attribute is absent or gives an empty size, the result
        /// falls back to 1 wide and 0.2 high. A type that cannot be resolved throws.
        /// </summary>
        public static SizeF GetDefaultControlSize(ToolboxItem toolboxItem)
        {
            SizeF result = SizeF.Empty;
            var _TypeName = string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName);

            Type itemType = Type.GetType(_TypeName);

            if (itemType == null)
                throw new System.Exception("Unknown control");

            var att = TypeDescriptor.GetAttributes(itemType)[typeof(DefaultSizeAttribute)] as DefaultSizeAttribute;

            if (att != null)
                result = att.Size;

            if (result == SizeF.Empty)
                result = new SizeF(1, 0.2f);

            return result;
        }

        /// <summary>
        /// Tries Type.GetType on the assembly-qualified name first. If that fails, it creates the
        /// item's components through the designer host, takes the type of the first one and
        /// disposes it. It returns null when no components are created.
        /// </summary>
        public static Type GetToolboxItemType(ToolboxItem toolboxItem, IDesignerHost dh)
        {
            if (toolboxItem == null)
                throw new ArgumentNullException(nameof(toolboxItem));


            var _TypeName = string.Format("{0},{1}", toolboxItem.TypeName, toolboxItem.AssemblyName.FullName);

            Type itemType = Type.GetType(_TypeName);

            if (itemType == null)
            {
                //first create control
                IComponent[] comp = toolboxItem.CreateComponents(dh);

                if (comp != null && comp.Length > 0)
                {
                    try
                    {
                        itemType = comp[0].GetType();
                        // The probe component is disposed at once, since only its type is needed.
                        // Errors from reading the type or disposing are ignored.
                        comp[0].Dispose();
                    }
                    catch (Exception )
                    { }
                }
            }

            return itemType;
        }

        /// <summary>
        /// Every hit point other than none and move counts as a resize handle.
        /// </summary>
        public static bool IsResize(HitTestPoints point)
        {
            return point != HitTestPoints.HitNone && point != HitTestPoints.HitMove;
        }


    }
}
