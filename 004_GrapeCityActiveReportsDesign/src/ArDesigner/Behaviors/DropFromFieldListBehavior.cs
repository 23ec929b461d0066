/*
 * Turns field names dragged from the field list into text boxes bound to those fields, placed
 * where they are dropped in a section. OnDragEnter takes the drag only when the data carries a
 * list of names. It then starts a move of a hidden placeholder, so OnDragOver can snap the pointer
 * offset and draw an outline. OnDragDrop creates one control per name inside a single designer
 * transaction and selects the new controls. OnDragLeave and OnDragDrop both call Cleanup to undo
 * what OnDragEnter set up, then clear the name list that marks an active drag.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    using System;
    using System.Collections;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
    using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.SectionReportModel;
    using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;

    internal sealed class DropFromFieldListBehavior : SectionBehaviorBase
    {
        private const string PARAM = "param:";
        private const string DOT = ".";
        private const string COLON = ":";
        private const string HYPHEN = "-";
        private const string UNDERSCORE = "_";

        /// <summary>
        /// Holds the dragged field names; it is non-null only from an accepted drag entry until the
        /// drop or leave, and every other handler checks it to know whether this behavior owns the
        /// drag.
        /// </summary>
        private ArrayList _fieldListDataObject;
        /// <summary>
        /// _ptStart is the report point where the drag entered; _ptEnd is the snapped point from
        /// the latest drag-over and becomes the location of each created control.
        /// </summary>
        private PointF _ptStart, _ptEnd;
        /// <summary>
        /// Hidden placeholder text box that only gives the surface something to move and snap
        /// during the drag; it is never added to the section.
        /// </summary>
        private ARControl _fakeControl;
        private IDecorationLayer _decorationLayer;
        /// <summary>
        /// Fixed placeholder size of 1 by 0.2 in report units, used for the outline and the ruler
        /// highlight.
        /// </summary>
        private SizeF _size;

        public DropFromFieldListBehavior(SectionSurface surface)
            : base(surface)
        {
        }

        public override void OnDragEnter(BehaviorDragEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            // Only data stored under this format as an ArrayList is taken; anything else leaves
            // the field null, so this behavior ignores the rest of the drag.
            _fieldListDataObject = e.Data.GetData("{FCED4213-77BB-42ec-8358-0482CEDDA500}") as ArrayList;

            if (_fieldListDataObject != null)
            {
                DesignSurfaceView view = HostControl;
                SectionSurface surfaceItem = (SectionSurface)SurfaceItem;
                IDecorationLayerSite decorationLayerSite = view;

                if (decorationLayerSite == null)
                {
                    throw new InvalidOperationException("Host control must implement IDecorationLayerSite");
                }

                _decorationLayer = decorationLayerSite.CreateDecorationLayer();
                _size = new SizeF(1, .2f);
                _ptStart = surfaceItem.LocalToReport(e.Location);

                _fakeControl = new TextBox() { Visible = false, Bounds = new RectangleF(_ptStart, _size) };
                BehaviorsImpl.ShowRulersHighlight(surfaceItem, _fakeControl.Bounds);

                // Begins a move with the placeholder's view so that MoveControls in OnDragOver can
                // snap the offset; Cleanup ends this move.
                HostControl.ContainerSurface.BeginMove(new IControlItemView[] { surfaceItem.GetControlView(surfaceItem.GetControlItem(_fakeControl)) }, HitTestPoints.HitMove);
                e.Effect = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        public override void OnDragOver(BehaviorDragEventArgs drgevent)
        {
            if (_fieldListDataObject == null)
            {
                return;
            }

            _ = HostControl;
            SectionSurface surfaceItem = (SectionSurface)SurfaceItem;

            _ptEnd = surfaceItem.LocalToReport(drgevent.Location);

            // The offset is measured from the entry point, not from the previous event: entering
            // at (1, 1) and hovering at (1.53, 1.02) gives a delta of (0.53, 0.02).
            SizeF delta = new SizeF(_ptEnd.X - _ptStart.X, _ptEnd.Y - _ptStart.Y);
            // Holding Shift asks the surface to align to neighbouring controls while snapping.
            MoveControlsOptions options = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) ? MoveControlsOptions.AlignToNeighbor : MoveControlsOptions.None;
            SizeF snappedDelta = HostControl.ContainerSurface.MoveControls(delta, options);
            // When the surface changes the delta, say to (0.5, 0), the end point follows the
            // snapped value, here (1.5, 1), so the outline and the drop use the snapped spot.
            if (!delta.Equals(snappedDelta))
            {
                _ptEnd = _ptStart + snappedDelta;
            }

            RectangleF rect = new RectangleF(_ptEnd, _size);
            // Clearing first keeps only one outline on screen as the pointer moves.
            _decorationLayer.Clear();
            _decorationLayer.Add(new BoundsRectangle(surfaceItem.ToDesigner(rect)));

            HostControl.ContainerSurface.PaintDecoration(snappedDelta, options);
            BehaviorsImpl.ShowRulersHighlight(surfaceItem, rect);
            drgevent.Effect = DragDropEffects.Copy;
            drgevent.Handled = true;
        }

        public override void OnDragLeave(BehaviorEventArgs e)
        {
            if (_fieldListDataObject != null)
            {
                // Removes the outline layer and ruler highlight and ends the move; clearing the
                // name list afterwards makes later drag-over and drop calls return at once.
                Cleanup();
                _fieldListDataObject = null;
                e.Handled = true;
            }
        }

        public override void OnDragDrop(BehaviorDragEventArgs drgevent)
        {
            if (_fieldListDataObject == null)
            {
                return;
            }

            DesignSurfaceView view = HostControl;
            IDesignerHost host = DesignerHost;
            SectionSurface surfaceItem = (SectionSurface)SurfaceItem;
            Section section = surfaceItem.Section;
            IARDesignerService dsnService = view.EUDService;

            bool newControlsCreated = false;

            // The drop uses _ptEnd from the last drag-over, not the drop event's location; it is
            // converted to local here and back to report coordinates per control, so all dropped
            // fields share one location.
            PointF point = SurfaceItem.ReportToLocalNoRound(_ptEnd);

            IContainer container = host.GetService(typeof(IContainer)) as IContainer;

            //Track changes for transaction
            PropertyDescriptor controlsProp = TypeDescriptor.GetProperties(section)["Controls"];
            IComponentChangeService changeService = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            TextBox newControl = null;
            List<TextBox> newlyAddedControls = new List<TextBox>();

            // The whole drop runs in one designer transaction, and the Controls change
            // notifications bracket the loop, so the additions are recorded as one change to the
            // section.
            using (DesignerTransaction trans = host.CreateTransaction("Creating Datafields"))
            {
                if (changeService != null && controlsProp != null)
                {
                    changeService.OnComponentChanging(section, controlsProp);
                }

                foreach (String fieldName in _fieldListDataObject)
                {
                    String generatedName = String.Empty;

                    String fieldNameInternal = fieldName;
                    bool isParameter = false;
                    bool isDot = false;

                    //Try create control
                    try
                    {
                        // Names prefixed with "param:" are parameters; the prefix is stripped to
                        // build the control name, so "param:Year" gives the base "txtYear".
                        if (fieldNameInternal.StartsWith(PARAM))
                        {
                            isParameter = true;
                            fieldNameInternal = fieldNameInternal.Substring(PARAM.Length);
                        }
                        else
                        {
                            // A lone "." or any name containing '/' or '@' is taken as-is: it is
                            // not sanitized, the component gets a host-assigned name, and the raw
                            // text becomes its Text.
                            isDot = (fieldNameInternal.Length == 1 && fieldNameInternal[0] == '.');
                            if (!isDot && fieldNameInternal.IndexOfAny(new char[] {'/', '@'}) != -1)
                                isDot = true;
                        }

                        if (!isDot)
                            fieldNameInternal = MakeValidFieldName(fieldNameInternal);

                        // For a field "City" the base is "txtCity", and CreateUniqueName turns it
                        // into "txtCity1" when no component already has that name.
                        string uniqueName = $"txt{fieldNameInternal}";
                        generatedName = CreateUniqueName(container, uniqueName);
                        if (isDot)
                            newControl = host.CreateComponent(typeof(TextBox)) as TextBox;
                        else
                            newControl = host.CreateComponent(typeof(TextBox), generatedName) as TextBox;
                    }
                    catch (Exception ex)
                    {
                        // A failure is reported and this field is skipped; the loop goes on with
                        // the next field.
                        System.Windows.Forms.MessageBox.Show(view, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }

                    //Set properties
                    BehaviorsImpl.SetProperty(newControl, "Text", isDot ? fieldNameInternal : generatedName);

                    // For non-dot fields the next step restores the original dragged text anyway,
                    // so DataField keeps e.g. "param:Year" exactly, while the sanitized form only
                    // appears in the control name and Text.
                    if (isParameter)
                        fieldNameInternal = PARAM + fieldNameInternal;
                    if (!isDot)
                        fieldNameInternal = fieldName;

                    BehaviorsImpl.SetProperty(newControl, "DataField", fieldNameInternal);
                    // Every control gets the same location, the snapped drop point.
                    BehaviorsImpl.SetProperty(newControl, "Location", surfaceItem.LocalToReportNoRound(point));

                    //Do designer initialize
                    System.ComponentModel.Design.ComponentDesigner newDesigner = host.GetDesigner(newControl) as ComponentDesigner;
                    if (newDesigner != null)
                    {
                        // Lets the control's designer apply its defaults before the control is
                        // added.
                        newDesigner.InitializeNewComponent(null);
                    }

                    //Notify EUD
                    bool acceptChange = true;
                    // The end-user designer service may veto the addition by clearing
                    // acceptChange; a vetoed control is neither added to the section nor selected.
                    if (dsnService != null)
                        dsnService.OnLayoutChanging(LayoutChangeType.ControlAdd, SelectionType.Control, newControl.Name, newControl, null, null, section.Name, ref acceptChange);

                    if (acceptChange)
                    {
                        section.Controls.Add(newControl);
                        view.Invalidate();//Invalidate to paint the new control now
                        newlyAddedControls.Add(newControl);
                        newControlsCreated = true;

                        if (dsnService != null)
                            dsnService.OnLayoutChanged(LayoutChangeType.ControlAdd);
                    }
                }

                if (changeService != null && controlsProp != null)
                {
                    changeService.OnComponentChanged(section, controlsProp, null, null);
                }

                // Committed after the changed notification, so the transaction covers every
                // control added in the loop.
                trans.Commit();

                ISelectionService selectionService = host.GetService(typeof(ISelectionService)) as ISelectionService;
                if (selectionService != null)
                {
                    // Selects exactly the controls added by this drop.
                    selectionService.SetSelectedComponents(newlyAddedControls);
                }
            }

            // Activation and focus happen only when at least one control was added.
            if (newControlsCreated)
            {
                host.Activate();
                view.Focus();
            }

            Cleanup();
            _fieldListDataObject = null;
        }

        [System.ComponentModel.Browsable(false)]
        internal static string CreateUniqueNameForTests(IContainer container, string baseName)
        {
            return CreateUniqueName(container, baseName);
        }

        /// <summary>
        /// Collects every existing site name and tries baseName followed by 1, 2, 3, ... until a
        /// name matches none of them, ignoring case; with "txtCity1" and "TXTCITY2" present,
        /// "txtCity" yields "txtCity3".
        /// </summary>
        private static string CreateUniqueName(IContainer container, string baseName)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));
            if (string.IsNullOrEmpty(baseName))
                throw new ArgumentNullException(nameof(baseName));

            var allNames = new HashSet<string>();
            foreach (IComponent c in container.Components)
                allNames.Add(c.Site.Name);

            for (int i = 1; ; ++i)
            {
                string result = string.Format(CultureInfo.InvariantCulture, "{0}{1}", baseName, i);
                if (!allNames.Contains(result, StringComparer.InvariantCultureIgnoreCase))
                    return result;
            }
        }

        [System.ComponentModel.Browsable(false)]
        internal static string MakeValidFieldNameForTests(string fieldName)
        {
            return MakeValidFieldName(fieldName);
        }

        /// <summary>
        /// Replaces dots, colons, hyphens and spaces with underscores, so "Order.Date" becomes
        /// "Order_Date"; a result that is still not a valid identifier, such as "1st" or an empty
        /// or null name, becomes "Field".
        /// </summary>
        private static string MakeValidFieldName(string fieldName)
        {
            fieldName = fieldName ?? "";
            fieldName = fieldName.Replace(DOT, UNDERSCORE).Replace(COLON, UNDERSCORE).Replace(HYPHEN, UNDERSCORE).Replace(" ", UNDERSCORE);
            if (!CodeGenerator.IsValidLanguageIndependentIdentifier(fieldName))
            {
                fieldName = "Field";
            }
            return fieldName;
        }

        /// <summary>
        /// Undoes OnDragEnter's setup: removes the outline layer, hides the ruler highlight and
        /// ends the placeholder move.
        /// </summary>
        private void Cleanup()
        {
            HostControl.RemoveDecorationLayer(_decorationLayer);
            BehaviorsImpl.HideRulersHighlight(HostControl);
            HostControl.ContainerSurface.EndMove();
        }
    }
}
