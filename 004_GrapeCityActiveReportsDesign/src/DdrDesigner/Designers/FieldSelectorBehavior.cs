/*
 * Handles mouse events on a report item's field selector glyph. Entering the glyph turns the
 * designer's ShowFieldSelector flag on when the selector is enabled, and leaving turns it off. A
 * right click inside the selector bounds while it is shown opens a context menu: a field list for
 * items in the body, a global selector otherwise. Choosing a field first offers the data object to
 * the parent item's behavior. Failing that, it resolves the field through the data object service
 * and writes an expression and DataElementName back to the designer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Util;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class FieldSelectorBehavior : DesignerGlyphBehavior
    {
        #region Constructors (1) 

        public FieldSelectorBehavior(ReportItemDesigner designer)
            : base(designer)
        {
            // On a null designer or component both fields stay unset.
            if (designer == null || designer.Component == null)
                return;
            _designer = designer;

            // The as-cast yields null when the designer does not implement IFieldSelectorDesigner.
            _fieldSelectorDesigner = designer as IFieldSelectorDesigner;
        }

        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (4) 

        public override bool OnMouseDown(Glyph behavior, MouseButtons button, Point mouseLoc)
        {
            var rowGlyph = behavior as FieldSelectorGlyph;
            if (rowGlyph != null)
            {
                // All four conditions must hold: the point is inside the icon, the button is
                // right, the selector is currently shown and it is enabled.
                if (rowGlyph.FieldSelectorBounds.Contains(mouseLoc)
                    && button == MouseButtons.Right
                    && _fieldSelectorDesigner.ShowFieldSelector
                    && _fieldSelectorDesigner.FieldSelectorEnabled)
                {
                    ContextMenuStrip fieldSelector;
                    if (_designer.ParentSectionIsBody)
                    {
                        fieldSelector = FieldSelectorHelper.BuildFieldSelector(_designer, OnFieldSelectorItemClick);
                    }
                    else
                    {
                        fieldSelector = FieldSelectorHelper.BuildGlobalSelector(_fieldSelectorDesigner);
                    }

                    // Forces layout so that fieldSelector.Size reflects its items before it is
                    // used to compute x.
                    fieldSelector.PerformLayout();
                    var area = _designer.BehaviorService.ControlRectInAdornerWindow(_designer);
                    // Example with area Left 100, Width 200 (Right 300), icon Left 280 and menu
                    // width 150: left-to-right gives 280-100=180, right-to-left gives
                    // 280-300+200+150=330.
                    var x = _designer.RightToLeft == RightToLeft.Yes
                        ? rowGlyph.FieldSelectorBounds.Left - area.Right + area.Width + fieldSelector.Size.Width
                        : rowGlyph.FieldSelectorBounds.Left - area.Left;
                    // The menu opens just below the icon, two pixels under its height, in
                    // coordinates relative to the designer control.
                    var p = new Point(x, rowGlyph.FieldSelectorBounds.Height + 2);
                    fieldSelector.Show(_designer, p);
                    //make the click on field selector redraw the selector on the next match (after the selection happened) - SS-126616
                    _designer.BehaviorService.Invalidate(_designer.BehaviorService.ControlRectInAdornerWindow(_designer));
                }
            }
            // Every call reaches the base handler, whose result is returned.
            return base.OnMouseDown(behavior, button, mouseLoc);
        }

        public override bool OnMouseEnter(Glyph behavior)
        {
            if (_fieldSelectorDesigner.FieldSelectorEnabled)
            {
                _fieldSelectorDesigner.ShowFieldSelector = true;
            }
            return base.OnMouseEnter(behavior);
        }

        public override bool OnMouseLeave(Glyph behavior)
        {
            _fieldSelectorDesigner.ShowFieldSelector = false;
            return base.OnMouseLeave(behavior);
        }

        private void OnFieldSelectorItemClick(object sender, EventArgs e)
        {
            // Items built by the field selector carry their IDataObject in Tag; any other sender
            // or an empty Tag is ignored.
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null || menuItem.Tag == null)
            {
                return;
            }
            IDataObject dataObject = (IDataObject)menuItem.Tag;
            // When the parent is a ReportItemDesigner whose behavior accepts the field (returns
            // true), that handling replaces the rest of this method.
            if (_designer.Parent != null && _designer.Parent is ReportItemDesigner &&
                _designer.Parent.ControlGlyph.Behavior.OnFieldSelected(_designer.ControlGlyph, dataObject))
                return;
            if (_fieldSelectorDesigner.DataObjectService == null)
            {
                return;
            }
            DataObjectNavigator nav = _fieldSelectorDesigner.DataObjectService.GetDataObjectNavigator(dataObject);

            // The first navigator node is taken as the chosen schema field.
            ISchemaField field = nav.Nodes[0].GetObject() as ISchemaField;

            // Both must hold: the navigator itself points at a data set and its first node is a
            // field.
            if (nav.GetObject() as IDataSet == null || field == null)
            {
                return;
            }
            ExpressionInfo exp;
            string dataElementName;

            // Items nested in a custom report item data region get their expression from the
            // custom report item variant of the helper.
            if (IsInCri())
                exp = DesignerHelper.GetFieldValueForCustomReportItem(_designer.ReportItem, nav, true, false, out _,
                    out dataElementName);
            else
                exp = DesignerHelper.GetFieldValue(_designer.ReportItem, nav, true, false, out _, out _,
                    out dataElementName);

            _fieldSelectorDesigner.OnFieldSelectorSetValue(field, exp);
            _designer.SetShadowProperty("DataElementName", dataElementName);
        }

        /// <summary>
        /// Walks up the parent chain from the report item, stopping at Body or a null parent.
        /// Returns true at the first CustomReportItem that is a data region.
        /// </summary>
        private bool IsInCri()
        {
            IReportComponentContainer parentContainer = (_designer.ReportItem as ReportComponent)?.Parent;
            while (parentContainer != null && !(parentContainer is Body))
            {
                if (parentContainer is CustomReportItem && (parentContainer as CustomReportItem).IsDataRegion)
                    return true;
                parentContainer = (parentContainer as IReportComponent)?.Parent;
            }
            return false;
        }
        #endregion Methods 
    }
}
